/*
 * Supplies the extended legislation patterns and turns each named token condition in them into a
 * comparer. Pattern words are matched to comparers ignoring case. They choose category comparers
 * for single legislations of any or one country, keyword, number, free-text and rule-word
 * comparers. Any other word falls back to the base matcher's choice.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    internal class DetectExtendedLegislationSequenceMatchersBase : LegislationSequenceMatcherBase
    {
        /// <summary>
        /// The patterns come from the shared dictionary's extended legislation list and pass
        /// through ReplaceQuotes before use.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(MicroDictionaries.Shared.LegislationExtendedPatterns);


        /// <summary>
        /// Each call builds a new comparer. comparerCount is used only when the text matches none
        /// of the names below and the base method is called.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;

            // SingleLegislation accepts a token of any of the five country categories, and each
            // suffixed variant below narrows this to one country.
            if (string.Compare(tokenCondition.Text, "SingleLegislation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "UsLegislation", "UkLegislation", "CaLegislation", "AusLegislation", "NzLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "SingleLegislationUs", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "UsLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "SingleLegislationUk", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "UkLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "SingleLegislationCa", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "CaLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "SingleLegislationAus", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "AusLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "SingleLegislationNz", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, true, true, "NzLegislation");
            }
            else if (string.Compare(tokenCondition.Text, "LegislationExtendedKeyWord", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, false, true, "LegislationExtendedKeyWord");
            }
            else if (string.Compare(tokenCondition.Text, "MixedNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Unlike the category comparers above, this one takes the matcher's Optional flag
                // as its second argument, so how optional MixedNumber is follows the matcher.
                comparer = new TokenComparerPlus(false, Optional, false, false, "Integer", "MixedLettersAndDigits");
            }
            else if (string.Compare(tokenCondition.Text, "TextBeforeLegislation", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The free-text comparer also receives the matcher's Optional flag.
                comparer = new TextBeforeLegislationComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "RuleSpecifier", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The rule-word comparer takes no optional flag.
                comparer = new RuleSpecifierComparer();
            }
            else
            {
                // Unrecognised condition texts are resolved by the base matcher, so new names
                // added here take priority over the base ones.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }
    }
}
