/*
 * Shared base for US citation matchers that maps each named placeholder in a citation pattern to a
 * token comparer. Most names become single-token type or category lookups, some get dedicated
 * comparer classes that receive only the Optional flag, and any other name goes to
 * CitationSequenceMatcherBase. The protected constructor and abstract declaration mean it is only
 * used through subclasses.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US
{
    internal abstract class DetectUsCitationSequenceMatchersBase : CitationSequenceMatcherBase
    {
        /// <summary>
        /// Names are compared ordinally, ignoring case, from top to bottom. Optional is the
        /// inherited flag as it stands when this method runs, and comparerCount is only passed on
        /// to the base.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(
            ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            if (string.Compare(tokenCondition.Text, "IdText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // IdText accepts a token of the Word kind rather than a fixed text.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "Word",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "Volume", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Volume, Issue, Section and Chapter are built identically, as Integer tokens that
                // follow Optional. The name only labels the position in the pattern, and changing
                // one branch does not change the others.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "Integer",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "Issue", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "Integer",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "Section", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "Integer",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "PatentNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // PatentNumber is the only TokenComparerPlus branch here with isSequence true, and
                // it accepts Integer or IntegerWithCommas.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, Optional, false /* isCategorized */,
                    true /* isSequence */, "Integer", "IntegerWithCommas");
            }
            else if (string.Compare(tokenCondition.Text, "Chapter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "Integer",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // NameOfAct, FullCodeName and TresRegKeyWord fix optional to false, so a pattern
                // containing any of them fails without that category match, regardless of
                // Optional.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsLegislationNameOfAct",
                    false /* optional */, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "FullCodeName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsLegislationFullCodeName",
                    false /* optional */, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfActReference", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // NameOfActReference uses a CategorySequenceComparer with exact match and no
                // regex. It takes no Optional argument, so the inherited flag does not reach it
                // here.
                comparer = new CategorySequenceComparer(
                    "UsLegislationNameOfActReference", null, true /* exactMatch */, false /* isRegex */, null);
            }
            else if (string.Compare(tokenCondition.Text, "DistrictAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                  false /* ignoreCase */, "UsCitationDistrictAbbreviation",
                  Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "DistrictName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationDistrictName",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "LegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsLegislationTitle",
                    Optional, false /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "TresRegKeyWord", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsLegislationTresRegKeyWord",
                    false /* optional */, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "RegulationNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, Optional, false /* isCategorized */,
                    false /* isSequence */, "Integer", "MixedLettersAndDigits");
            }
            else if (string.Compare(tokenCondition.Text, "CommaExDotArabicNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // From here on, each custom comparer receives only Optional, and its matching
                // rules live in its own class.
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
                // The five reporter placeholders map to separate categories, so which reporter
                // dictionary is consulted depends on the placeholder a pattern uses.
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationReporter",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterFederal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationFederalReporter",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterState", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationStateReporter",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationReporterAbbreviation",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationReporterName",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "PagePincite", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PagePinciteComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PageRange", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PageRangeCamparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CourtAndOrDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationCourt&Date",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "UsDbIdAndERN", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationDbIdAndERN",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "PageCombinations", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PageOptionsSequence(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "FreeText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new FreeText(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "DocketNbr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(
                    false /* ignoreCase */, "UsCitationDocketNbrCandidate",
                    Optional, true /* isCategorized */, false /* isSequence */);
            }
            else if (string.Compare(tokenCondition.Text, "UpperInsideHole", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new UpperInsideHoleComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "id", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // "id" and "ibid" are distinct from IdText, which is tested first. Because
                // comparison ignores case, "ID" or "Ibid" in a pattern also reach these branches.
                comparer = new IdComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ibid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new IbidComparer(Optional);
            }
            else
            {
                // Any name not listed above, including a misspelt one, falls through to the base
                // class, which decides what comparer it becomes.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }

        #region Constructor

        /// <summary>
        /// Protected and empty: the class is abstract, so only subclasses construct it, and the
        /// constructor adds no state.
        /// </summary>
        protected DetectUsCitationSequenceMatchersBase()
        { }

        #endregion
    }
}
