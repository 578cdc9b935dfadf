/*
 * Turns each condition name written in the US citation patterns into a token comparer. Patterns
 * supplies the shared US pattern strings after their quotes are normalized, and GetComparer picks
 * a comparer for one condition token by comparing its whole text, ignoring case, against a fixed
 * chain of names. Most names become a category-based TokenComparerPlus, a few get dedicated
 * comparer classes, and any name not in the chain is passed to the base class. The category names
 * used here must match those added by the trigger builders and the court-and-date matcher, or the
 * comparers find nothing to match.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Maps the condition names used in the US citation patterns to comparers. Names are compared
    /// ignoring case, and any unknown name falls back to the base class.
    /// </summary>
    internal class DetectUsCitationSequenceMatchers : CitationSequenceMatcherBase
    {
        /// <summary>
        /// The quotes in the shared patterns are normalized before the patterns are parsed.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(Shared.UsCitationPatterns);

        /// <summary>
        /// comparerCount is not read by any named branch here; it only reaches the base class
        /// through the final fallback.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            // Every branch assigns this exactly once, so the single return at the end always has a
            // value.
            ITokenComparerPlus comparer;
            // The checks run in order and the first match wins, so a name must appear only once in
            // the chain.
            if (String.Compare(tokenCondition.Text, "IdText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches by the "Word" category, passing Optional as the third argument, as most
                // branches here do.
                comparer = new TokenComparerPlus(false, "Word", Optional);
            }
            else if (String.Compare(tokenCondition.Text, "Volume", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Volume, Issue, Section and Chapter all build the same integer comparer, so the
                // patterns can use whichever name reads best without changing what matches.
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (String.Compare(tokenCondition.Text, "Issue", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (String.Compare(tokenCondition.Text, "Section", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PatentNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Accepts either a plain integer or an integer with thousands separators, for
                // example "5,123,456".
                comparer = new TokenComparerPlus(false, Optional, false, true, "Integer", "IntegerWithCommas");
            }
            else if (String.Compare(tokenCondition.Text, "Chapter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Same comparer as Volume, Issue and Section above.
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (String.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Unlike most entries here this one passes false for the optional flag, so the
                // pattern fails if the name of the act is missing.
                comparer = new TokenComparerPlus(false, "UsLegislationNameOfAct", false, true);
            }
            else if (String.Compare(tokenCondition.Text, "FullCodeName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Takes the same argument form as NameOfAct, false and true in place of Optional
                // and nothing.
                comparer = new TokenComparerPlus(false, "UsLegislationFullCodeName", false, true);
            }
            else if (String.Compare(tokenCondition.Text, "NameOfActReference", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Compares against a run of tokens that share the category, not a single token.
                comparer = new CategorySequenceComparer("UsLegislationNameOfActReference");
            }
            else if (String.Compare(tokenCondition.Text, "DistrictAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches tokens that the US citation matcher's triggers tagged from the keys of
                // the district abbreviation table.
                comparer = new TokenComparerPlus(false, "UsCitationDistrictAbbreviation", Optional, true);
            }
            else if (String.Compare(tokenCondition.Text, "DistrictName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches tokens tagged from the values of the same district table, so one
                // district can be matched by either its abbreviation or its full name.
                comparer = new TokenComparerPlus(false, "UsCitationDistrictName", Optional, true);
            }
            else if (String.Compare(tokenCondition.Text, "LegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsLegislationTitle", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "TresRegKeyWord", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Uses the same false-and-true argument form as NameOfAct and FullCodeName.
                comparer = new TokenComparerPlus(false, "UsLegislationTresRegKeyWord", false, true);
            }
            else if (String.Compare(tokenCondition.Text, "RegulationNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Allows regulation numbers made of letters and digits as well as plain integers.
                comparer = new TokenComparerPlus(false, Optional, false, false, "Integer", "MixedLettersAndDigits");
            }
            else if (String.Compare(tokenCondition.Text, "CommaExDotArabicNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A dedicated comparer class, built with only the Optional flag like the other
                // class-based entries below.
                comparer = new ExDotArabicNumberComparer(Optional);
            }

            else if (string.Compare(tokenCondition.Text, "ArabicNumberFedRegPage", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new ArabicNumberFedRegPageComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CommaEtSeq", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CommaEtSeqComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "Reporter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The five reporter names each map to their own category, each with Optional
                // followed by true.
                comparer = new TokenComparerPlus(false, "UsCitationReporter", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterFederal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsCitationFederalReporter", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterState", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsCitationStateReporter", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsCitationReporterAbbreviation", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsCitationReporterName", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "PagePincite", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PagePinciteComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PageRange", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Page ranges get a dedicated class rather than a category lookup.
                comparer = new PageRangeCamparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CourtAndOrDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Depends on the "UsCitationCourt&Date" category that the court-and-date matcher
                // adds before this matcher runs.
                comparer = new TokenComparerPlus(false, "UsCitationCourt&Date", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "UsDbIdAndERN", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches the category whose name adds the "UsCitation" prefix to the condition
                // name.
                comparer = new TokenComparerPlus(false, "UsCitationDbIdAndERN", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "PageCombinations", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // PageCombinations is served by a sequence comparer rather than a single-token
                // comparer.
                comparer = new PageOptionsSequence(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "FreeText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Built with only the Optional flag.
                comparer = new FreeText(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "DocketNbr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only tokens already marked as docket candidates match. They become docket
                // numbers only once the citation is confirmed.
                comparer = new TokenComparerPlus(false, "UsCitationDocketNbrCandidate", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "UpperInsideHole", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Built with only the Optional flag.
                comparer = new UpperInsideHoleComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "id", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The comparison is on the whole text, so "id" here and "IdText" above never
                // select each other's comparer, while "Id" or "ID" both reach this branch.
                comparer = new IdComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ibid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // As with "id", case is ignored, so "Ibid" and "IBID" select this comparer too.
                comparer = new IbidComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CompanyName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The only branch here whose category name is the same as the condition name.
                comparer = new TokenComparerPlus(false, "CompanyName", Optional, true);
            }
            else
            {
                // Every name not listed above, including a misspelled one, reaches the base class,
                // so what happens to it depends entirely on the base implementation.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }
            // Returns the comparer chosen by the first name that matched; later names in the chain
            // are never checked once one matches.
            return comparer;
        }
    }
}
