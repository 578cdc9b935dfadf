/*
 * Tells the shared sequence-matching logic how to compare each token of the patterns in
 * Shared.RawNumberingPatterns. Keyword tokens become category comparers for NumberingKeyWord or
 * ReferenceKeyWord. The placeholders N, A, AA and R become comparers for number, letter or roman
 * numeral categories. Any other pattern token falls through to the base class, and hyphen tokens
 * get a comparer built from the whole hyphen set.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using static Symenex.Common.StringHelper;

namespace Symenex.DocumentAnalysis.Core.Numbering.Raw
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectRawNumberingSequenceMatchers : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get { return Shared.RawNumberingPatterns; }
        }

        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            // When the token text is one of HyphenStrings, the comparer is given the whole
            // HyphenStrings set rather than this one text; all other tokens use the base comparer.
            if (HyphenStrings.Contains(token.Text))
            {
                return (new TokenComparerPlus(
                    true, HyphenStrings, false));
            }

            return base.GetEnforcedTextComparer(token);
        }

        /// <summary>
        /// The checks run in order and the first hit wins: numbering keyword, reference keyword,
        /// then N, A, AA and R. The placeholders are compared ignoring case, so "n" in a pattern
        /// acts like "N". Because the keyword lists are checked first, a keyword whose text equals
        /// a placeholder would be treated as a keyword.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
        {
            ITokenComparerPlus comparer;

            if (Shared.NumberingKeyWords.Contains(patternToken.Text))
            {
                comparer =
                    new TokenComparerPlus(
                        false, "NumberingKeyWord", Optional, true, false);
            }
            else if (Shared.ReferenceKeyWords.Contains(patternToken.Text))
            {
                comparer =
                    new TokenComparerPlus(
                        false, "ReferenceKeyWord", Optional, false, false);
            }
            else if (string.Compare(patternToken.Text, "N", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // N accepts any of four number-like categories, such as a plain Integer or a
                // HyphenatedNumber.
                comparer =
                    new TokenComparerPlus(
                        false, Optional, false, false,
                        "Integer", "DotNumber", "HyphenatedNumber", "MixedLettersAndDigits");
            }
            else if (string.Compare(patternToken.Text, "A", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer =
                    new TokenComparerPlus(
                        false, "SingleLetter", Optional, false, false);
            }
            else if (string.Compare(patternToken.Text, "AA", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer =
                    new TokenComparerPlus(
                        false, "RepeatingLetter", Optional, false, false);
            }
            else if (string.Compare(patternToken.Text, "R", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer =
                    new TokenComparerPlus(
                        false, "RomanNumeral", Optional, false, false);
            }
            else
            {
                comparer = base.GetComparer(patternToken, comparerCount);
            }

            return (comparer);
        }
    }
}
