/*
 * Turns the placeholder words of the shared currency patterns into token comparers. Currency
 * symbols, names, codes, joined cardinal numbers and currency values get dedicated comparers, and
 * any other word falls back to the base class. Every comparer added also excludes
 * SpecializedTokenCategories.CurrencyNotCategories.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Currency
{
  internal class CurrencySequenceMatchers : NegotiablesSequenceMatchers
  {
    protected override IEnumerable<string> Patterns => MicroDictionaries.Shared.CurrencyPatterns;

    protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
    {
      ITokenComparerPlus matchToken;

      // Placeholder words compare ordinally and case-insensitively, so "currencysymbol" in a
      // pattern selects the same comparer.
      if (string.Compare(patternToken.Text, "CurrencySymbol", StringComparison.OrdinalIgnoreCase) == 0)
      {
        matchToken = new TokenComparerPlus("CurrencySymbol");
      }
      else if (string.Compare(patternToken.Text, "CurrencyName", StringComparison.OrdinalIgnoreCase) == 0)
      {
        matchToken = new CategorySequenceComparer("CurrencyName");
      }
      else if (string.Compare(patternToken.Text, "CurrencyShortName", StringComparison.OrdinalIgnoreCase) == 0)
      {
        matchToken = new TokenComparerPlus("CurrencyCode");
        // A code token tagged Lowercase, Capitalized or MixedCase, such as "usd" or "Usd", is
        // rejected by this comparer.
        matchToken.AddNotCategories("Lowercase", "Capitalized", "MixedCase");
      }
      else if (string.Compare(patternToken.Text, "AndCardinalNumbers", StringComparison.OrdinalIgnoreCase) == 0)
      {
        matchToken = new AndCardinalNumbersComparer(Optional);
      }
      else if (string.Compare(patternToken.Text, "CurrencyValue", StringComparison.OrdinalIgnoreCase) == 0)
      {
        matchToken = new CurrencyValueComparer();
      }
      else
      {
        matchToken = base.GetComparer(patternToken, comparerCount);
      }

      return matchToken;
    }

   protected override void OnComparerAdd(ITokenComparerPlus comparer, int comparersCount)
    {
      base.OnComparerAdd(comparer, comparersCount);

      // Runs after the base handling, so this exclusion is added to each comparer whatever
      // base.OnComparerAdd did.
      comparer.AddNotCategories(SpecializedTokenCategories.CurrencyNotCategories);
    }
  }
}
