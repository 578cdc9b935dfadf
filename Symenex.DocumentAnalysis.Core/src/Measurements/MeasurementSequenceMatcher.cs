/*
 * Supplies the measurement pattern strings and turns each named placeholder in them into a
 * comparer that tests a token's category, with every other pattern element handled by the base
 * class. The category names must match the ones tokens actually carry, such as those
 * MeasurementPatternMatcher assigns in BuildTriggers, or the placeholders never match.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Measurements
{
  internal class MeasurementSequenceMatcher : SequenceMatcherBase
  {
    protected override IEnumerable<string> Patterns => Shared.Measurements;
    /// <summary>
    /// Maps each pattern placeholder name, ignoring case, to a comparer on the matching token
    /// category. MeasurementMagnitudeModifier maps to "MagnitudeModifier", the category set in
    /// BuildTriggers, not to its own name. Any other text falls back to the base comparer.
    /// </summary>
    protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
    {
      ITokenComparerPlus comparer;
      if (string.Compare(tokenCondition.Text, "WrittenNumber", StringComparison.OrdinalIgnoreCase) == 0)
      {
        comparer = new TokenComparerPlus(false, "WrittenNumber", Optional, true, false);
      }
      else if (string.Compare(tokenCondition.Text, "MathNumber", StringComparison.OrdinalIgnoreCase) == 0)
      {
        comparer = new TokenComparerPlus(false, "MathNumber", Optional, true, false);
      }
      else if (string.Compare(tokenCondition.Text, "Integer", StringComparison.OrdinalIgnoreCase) == 0)
      {
        // Built the same way as the Integer comparer in FractionSequenceMatcher, so fraction and
        // measurement patterns test integers alike.
        comparer = new TokenComparerPlus(false, "Integer", Optional, true, false);
      }
      else if (string.Compare(tokenCondition.Text, "Fraction", StringComparison.OrdinalIgnoreCase) == 0)
      {
        // Lets a measurement pattern include a token already tagged "Fraction" as its number.
        comparer = new TokenComparerPlus(false, "Fraction", Optional, true, false);
      }
      else if (string.Compare(tokenCondition.Text, "MeasurementMagnitudeModifier", StringComparison.OrdinalIgnoreCase) == 0)
      {
        comparer = new TokenComparerPlus(false, "MagnitudeModifier", Optional, true, false);
      }
      else if (string.Compare(tokenCondition.Text, "UnitOfMeasurement", StringComparison.OrdinalIgnoreCase) == 0)
      {
        comparer = new TokenComparerPlus(false, "UnitOfMeasurement", Optional, true, false);
      }
      else
      {
        // comparerCount is passed on only here; the category comparers above do not use it.
        comparer = base.GetComparer(tokenCondition, comparerCount);
      }
      return comparer;
    }
  }
}
