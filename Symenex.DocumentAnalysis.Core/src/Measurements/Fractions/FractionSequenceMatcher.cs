/*
 * Sequence matcher for fractions that reads its patterns from the shared fraction dictionary and
 * puts a dedicated comparer wherever a pattern condition is the word Integer.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Measurements.Fractions
{
  internal class FractionSequenceMatcher : SequenceMatcherBase
  {
    protected override IEnumerable<string> Patterns => Shared.Fractions;
    protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
    {
      ITokenComparerPlus comparer;
      // The check ignores case, so "integer" or "INTEGER" in a pattern also gets the fixed Integer
      // comparer. Every other condition falls back to the base comparer with the same comparer
      // count.
      if (string.Compare(tokenCondition.Text, "Integer", StringComparison.OrdinalIgnoreCase) == 0)
      {
        comparer = new TokenComparerPlus(false, "Integer", Optional, true, false);
      }
      else
      {
        comparer = base.GetComparer(tokenCondition, comparerCount);
      }
      return comparer;
    }
  }
}
