/*
 * Matches one list item made of a mixed letter-and-digit or hyphenated-number word, with hyphens
 * allowed between its parts; the sequence matchers create it for the "FreeTextNumber" condition.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    /// <summary>
    /// Matches mixed letter-and-digit or hyphenated-number words as one list item, joined by
    /// hyphens where present. Trigger words are excluded.
    /// </summary>
    internal class OxfordCommaFreeTextNumber : GroupedTypeComparer
    {
        private static readonly TokenComparerPlus WordComparer;
        private static readonly TokenComparerPlus HyphonComparer;

        static OxfordCommaFreeTextNumber()
        {
            // A token must be a word, is checked against the four listed categories, and must lack
            // the "OCT" trigger tag; the "OCH" exclusion that the sequence matchers add sits on
            // the outer instance, not on this shared comparer.
            WordComparer = new TokenComparerPlus(false, NaturalLanguageProcessor.TokenCategory.Word, false, false, false) { NotCategories = new HashSet<string> { "OCT" }, Categories = new HashSet<string> { NaturalLanguageProcessor.TokenCategory.HyphenatedNumber, NaturalLanguageProcessor.TokenCategory.MixedLettersAndDigits, NaturalLanguageProcessor.TokenCategory.MixedLettersAndDigitsHyphenated, NaturalLanguageProcessor.TokenCategory.LetterFollowedByDigitsAndLetters } };
            HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
        }

        /// <summary>
        /// Both comparers are static, so every instance shares the same pair.
        /// </summary>
        internal OxfordCommaFreeTextNumber(bool optional)
            : base(WordComparer, new List<ITokenComparerPlus> { HyphonComparer }, optional)
        {
            Optional = optional;
        }
    }
}
