/*
 * Maps each named slot in the UK legislation patterns to the comparer that tests a token for it.
 * Named slots are matched to comparers that check token categories or multi-token groups, and any
 * other slot falls back to the base class. The category names used here are the ones
 * DetectUkLegislationsMatcher assigns when it builds its text triggers.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK
{
    internal class DetectUkLegislationSequenceMatchers : LegislationSequenceMatcherBase
    {
        /// <summary>
        /// The shared UK pattern strings are passed through ReplaceQuotes before use.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(Shared.UkLegislationPatterns);

        /// <summary>
        /// Checks the slot name case-insensitively, so "nameofact" and "NameOfAct" pick the same
        /// comparer. comparerCount is only used by the base fallback.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus tokenComparer;
            if (string.Compare(tokenCondition.Text, "NameOfAct", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Unlike the other category slots, the act name always gets a literal false where
                // the others pass Optional.
                tokenComparer = new TokenComparerPlus(false, "UkLegislationNameOfAct", false, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "CourtAbbreviation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "UkCourtAbbreviation", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "CourtName", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "UkCourtName", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "UkReporterAbbreviation", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterName", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "UkReporterName", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "RegnalYear", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "StatutoryNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A statutory number spans several tokens, so it uses a group comparer rather than
                // a single-category one.
                tokenComparer = new StatutoryNumberComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "StatutoryNumberAdditional", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new StatutoryNumberAdditionalComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This slot passes false as the fourth argument, where the other category
                // comparers pass true. OnPatternMatch later looks for this same category name.
                tokenComparer = new TokenComparerPlus(false, "UkAuthorAndLegislationTitle", Optional, false, false);
            }
            else
            {
                // Slot names not listed above, such as literal text in a pattern, are resolved by
                // the base class.
                tokenComparer = base.GetComparer(tokenCondition, comparerCount);
            }
            return tokenComparer;
        }
    }
}
