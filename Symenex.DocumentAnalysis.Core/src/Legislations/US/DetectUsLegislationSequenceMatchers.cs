/*
 * Turns each placeholder in the shared US legislation patterns into a token comparer that the base
 * sequence matcher uses to test tokens. The base reads Patterns, whose quote characters are first
 * normalised by ReplaceQuotes, and calls GetComparer for each placeholder with the condition token
 * and a count. GetComparer checks the condition text against a fixed list of names in order and
 * builds a new comparer on every call. Any unrecognised text, plus the count, goes to the base
 * implementation. Most comparers take their optional flag from the Optional property, but a few
 * always pass false.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
    /// <summary>
    /// Maps US pattern placeholders to comparers. Placeholder names are matched case-insensitively,
    /// and any name not listed here falls through to the base class.
    /// </summary>
    internal class DetectUsLegislationSequenceMatchers : LegislationSequenceMatcherBase
    {
        #region Overrides

        /// <summary>
        /// Quotes in the shared pattern strings are normalised by ReplaceQuotes before parsing.
        /// </summary>
        protected override IEnumerable<string> Patterns { get { return ReplaceQuotes(Shared.UsLegislationPatterns); } }

        /// <summary>
        /// Called once per placeholder. comparerCount is not used here and is only forwarded to the
        /// base for names this class does not handle. A condition text of "volume" or "VOLUME"
        /// picks the same branch as "Volume" because every check uses OrdinalIgnoreCase.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus returnValue;
            if (string.Compare(tokenCondition.Text, "IdText", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // An IdText placeholder accepts a token of the Word category and honours the
                // Optional flag.
                returnValue = new TokenComparerPlus(false, "Word", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "Volume", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Volume, Issue, Section and Chapter all map to an Integer-category comparer with
                // identical arguments, so they differ only in the placeholder name the pattern
                // uses.
                returnValue = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "Issue", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "Section", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "PatentNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Patent numbers accept either a plain integer or an integer with thousands
                // commas, for example 1,234,567.
                returnValue = new TokenComparerPlus(false, Optional, false, true, new[] { "Integer", "IntegerWithCommas" });
            }
            else if (string.Compare(tokenCondition.Text, "Chapter", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfAct", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Name-of-act, full-code-name and treasury-regulation keyword ignore the Optional
                // flag and are always required.
                returnValue = new TokenComparerPlus(false, "UsLegislationNameOfAct", false, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "FullCodeName", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "UsLegislationFullCodeName", false, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfActReference", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A name-of-act reference is matched as a category sequence that may cover several
                // tokens, not as a single token.
                returnValue = new CategorySequenceComparer("UsLegislationNameOfActReference", null, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "DistrictAbbreviation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // District abbreviation and district name pass the Optional flag through, unlike
                // the name-of-act and full-code-name comparers, but otherwise use the same
                // argument settings as those comparers.
                returnValue = new TokenComparerPlus(false, "UsCitationDistrictAbbreviation", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "DistrictName", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "UsCitationDistrictName", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "LegislationTitle", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The title comparer honours Optional and passes false as its fourth argument, the
                // same setting as the integer placeholders rather than the district ones.
                returnValue = new TokenComparerPlus(false, "UsLegislationTitle", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "TresRegKeyWord", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new TokenComparerPlus(false, "UsLegislationTresRegKeyWord", false, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "RegulationNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Regulation numbers may mix letters and digits as well as being plain integers.
                returnValue = new TokenComparerPlus(false, Optional, false, false, new[] { "Integer", "MixedLettersAndDigits" });
            }
            else if (string.Compare(tokenCondition.Text, "CommaExDotArabicNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The three placeholders from here on are handled by dedicated comparer classes
                // that receive only the Optional flag. The token rules they apply live in those
                // classes.
                returnValue = new ExDotArabicNumberComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumberFedRegPage", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new ArabicNumberFedRegPageComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CommaEtSeq", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnValue = new CommaEtSeqComparer(Optional);
            }
            else
            {
                // Any other placeholder text is resolved by the base class, including a name that
                // differs from those above by more than letter case.
                returnValue = base.GetComparer(tokenCondition, comparerCount);
            }
            return returnValue;
        }
        #endregion
    }
}
