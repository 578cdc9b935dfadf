using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TaCodes
{
  /// <summary>
  /// An implementation of <see cref="SequenceMatcherBase" /> used to match document sequences for TaCode.
  /// </summary>
  internal class TaCodeSequenceMatcher : SequenceMatcherBase
  {
    /// <summary>
    /// The expressions used to match against document tokens.
    /// </summary>
    protected override IEnumerable<string> Patterns
    {
      get
      {
        // The set holds the ten Ta pattern names; each has a matching branch in GetComparer, so a
        // name added here without a branch falls through to the base comparer.
        return new HashSet<string>
        {
          "TaCustom",
          "TaCitationState",
          "TaCitationFederal",
          "TaCitation",
          "TaLegislation",
          "TaLegislationFederal",
          "TaLegislationState",
          "TaRule",
          "TaRuleFederal",
          "TaRuleState",
        };
      }
    }

    /// <summary>
    /// Gets the token comparer logic for a given sequence pattern and comparer count index.
    /// </summary>
    /// <param name="patternToken">The token to compare against document sequences based on its text.</param>
    /// <param name="comparerCount">The comparer number or count. This is the nth comparer being processed when a pattern has multiple tokens.</param>
    /// <returns>
    /// <see cref="ITokenComparerPlus" />.
    /// </returns>
    protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
    {
      // This bit of code just makes sure that abbreviations are suppressed in the same manner for all TA processing.
      // This code can be expanded to other tokens or patterns as needed.
      if (string.Compare(patternToken.Text, "TaCitation", StringComparison.OrdinalIgnoreCase) == 0)
      {
        // Every Ta pattern gets the same comparer arguments, differing only in the pattern name,
        // so abbreviation handling stays uniform across citation, legislation, rule and custom
        // patterns.
        return new TokenComparerPlus(false, "TaCitation", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaCitationState", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaCitationState", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaCitationFederal", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaCitationFederal", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaLegislation", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaLegislation", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaLegislationFederal", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaLegislationFederal", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaLegislationState", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaLegislationState", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaRule", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaRule", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaRuleFederal", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaRuleFederal", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaRuleState", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaRuleState", Optional, true, false);
      }
      if (string.Compare(patternToken.Text, "TaCustom", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new TokenComparerPlus(false, "TaCustom", Optional, true, false);
      }

      // Pattern text that matches none of the Ta names falls back to the base comparer; the
      // comparisons above ignore case, so "tacitation" takes the Ta branch too.
      return base.GetComparer(patternToken, comparerCount);
    }
  }
}
