using System;
using System.Collections.Generic;


using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.CA
{
    // <RULE> RULE1085: Detect Canada Legilations </RULE>
    /// <summary>
    /// This is a collection of sequence matchers (patterns) to be used in searching for hierarchial
    /// acts of legislation within a document.
    /// </summary>
    /// <remarks>It is used by the class, <see cref="DetectCaLegislationsMatcher"/>.</remarks>
    internal class DetectCaLegislationSequenceMatchers : LegislationSequenceMatcherBase
    {
        #region Overriding SequenceMatcherBase.Pattern
        /// <summary>
        /// These are the sequence matcher condition strings, which are made up of tokens delimited by the space characters.
        /// The tokens make up the condition (or simple) sequence components, of which 1-n (0-n including optional) can exist
        /// to make up a pattern that is to be tested/compared against a sequence list of tokens.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(NaturalLanguageProcessor.MicroDictionaries.Shared.CaLegislationPatterns);
        /// <summary>
        /// Follows the New Zealand mapping with Ca-prefixed group ids, except that regnal years
        /// share the "UkRegnalYear" group. Block names, Maori Land Court names, cities,
        /// MixedLettersAndDigits and ReportedCaseAdditionalPart have no entry here and go to the
        /// base class.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // As in the New Zealand matchers, the act name passes false where the other entries
            // pass Optional.
            if (string.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaLegislationNameOfAct", false, true, false);
            else if (string.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaCourtAbbreviation", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaCourtName", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaReporterAbbreviation", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaReporterName", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
            else if (string.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "CaAuthorAndLegislationTitle", Optional, false, false);
            else
                comparer = base.GetComparer(tokenCondition, comparerCount);
            return comparer;
        }
        #endregion Overriding SequenceMatcherBase.Pattern
    }
}
