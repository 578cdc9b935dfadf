/*
 * Maps placeholder names in the Canadian patterns from Shared.CaCitationPatterns to token
 * comparers. It uses the same case-insensitive chain as the Australian version, with Ca-prefixed
 * categories and without the page and paragraph comparers.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.CA
{
  internal class DetectCaCitationSequenceMatchers: CitationSequenceMatcherBase
  {
    protected override IEnumerable<string> Patterns => ReplaceQuotes(Shared.CaCitationPatterns);

    /// <summary>
    /// NameOfAct passes false where the other branches pass Optional, so the pattern's Optional
    /// setting never reaches it. RegnalYear reuses the UkRegnalYear category, and any text matching
    /// no branch goes to CitationSequenceMatcherBase.
    /// </summary>
    protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
    {
      ITokenComparerPlus comparer;
      if (String.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "CaLegislationNameOfAct", false, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "CaCourtAbbreviation", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "CaCourtName", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "CaReporterAbbreviation", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "CaReporterName", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
        {
          comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
        {
          // Unlike the other category branches, this one passes false in the fourth argument.
          comparer = new TokenComparerPlus(false, "CaAuthorAndLegislationTitle", Optional, false, false	);
        }
      else
        {

          comparer = base.GetComparer(tokenCondition, comparerCount);
        }
      return comparer;

    }
  }
}
