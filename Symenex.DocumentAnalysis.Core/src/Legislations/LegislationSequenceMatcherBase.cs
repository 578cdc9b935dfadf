/*
 * Turns the placeholder words written in legislation patterns into token comparers, so a pattern
 * word such as "Year" or "DateInParenthesis" matches tokens by category or by a small multi-token
 * comparer instead of by its literal text. LegislationSequenceMatcherBase overrides two comparer
 * factories of the sequence matcher: hyphens in a pattern are widened to every hyphen variant, and
 * each known placeholder gets its own comparer, with anything else handed back to the base. Most
 * branches pass the matcher's current Optional value into the comparer they build.
 * ReferenceTypedAdditionalComparer, built for the "ReferenceTypedAdditional" word, joins a
 * reference comparer with separator comparers through GroupedTypeComparer.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Common.Comparers;
    using NaturalLanguageProcessor;
    using StringHelper = Symenex.Common.StringHelper;

    /// <summary>
    /// Subclasses inherit this whole placeholder vocabulary, and a pattern word not listed here is
    /// matched however the base comparer handles it.
    /// </summary>
    public abstract class LegislationSequenceMatcherBase : SequenceMatcherBase
    {
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            // Any hyphen variant in a pattern matches any other hyphen variant in text.
            if (StringHelper.HyphenStrings.Contains(token.Text))
            {
                // The comparer holds the whole of StringHelper.HyphenStrings, so a pattern "-"
                // also accepts any other entry of that set in the text.
                return new TokenComparerPlus(true, StringHelper.HyphenStrings, false);
            }
            // Tokens that are not hyphens keep the base's enforced-text behaviour.
            return base.GetEnforcedTextComparer(token);
        }

        /// <summary>
        /// Maps placeholder words in a pattern, matched case-insensitively, to category comparers.
        /// Unknown words fall back to the base comparer.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // The branches are tested in order and the first equal word wins. Each word is
            // distinct and compared whole, so no placeholder can shadow another.
            if (string.Compare(tokenCondition.Text, "Page", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "Year", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Year", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "Date", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Date is built with the same trailing true argument that NameOfTheCase and the
                // date comparer inside DateInParenthesisComparer use.
                comparer = new TokenComparerPlus(false, "Date", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // "ArabicNumber" behaves the same as "Page"; both accept an "Integer" token.
                comparer = new TokenComparerPlus(false, "Integer", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumberDot", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "DotNumber", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumbersOrLetters", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Shares MixedLettersAndDigits with "MixedNumberLetter" below but adds Integer,
                // Word and SingleLetter to its category list.
                comparer = new TokenComparerPlus(false, Optional, false, false,
                    "MixedLettersAndDigits", "Integer", "Word", "SingleLetter");
            }
            else if (string.Compare(tokenCondition.Text, "RomanNumeral", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, Optional, false, true, "RomanNumeral");
            }
            else if (string.Compare(tokenCondition.Text, "UppercaseWord", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // An uppercase token matches only if it also carries "Word" or "SingleLetter", so
                // uppercase punctuation or numbers do not match.
                comparer = new TokenComparerPlus("Uppercase") { EnforcedCategories = new Dictionary<string, HashSet<string>>() };
                ((TokenComparerPlus)comparer).EnforcedCategories["Uppercase"] = new HashSet<string>(new[] { "Word", "SingleLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "UppercaseLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Same as "UppercaseWord" but restricted to single letters.
                comparer = new TokenComparerPlus("Uppercase") { EnforcedCategories = new Dictionary<string, HashSet<string>>() };
                ((TokenComparerPlus)comparer).EnforcedCategories["Uppercase"] = new HashSet<string>(new[] { "SingleLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "MixedNumberLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, Optional, false, false, "MixedLettersAndDigits");
            }
            else if (string.Compare(tokenCondition.Text, "SectionSign", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "SectionSign", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceTyped", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Lists the same three categories that ReferenceTypedAdditionalComparer uses for
                // each item of its list.
                comparer = new TokenComparerPlus(false, Optional, true, true, "ReferenceTyped",
                    "ReferenceList", "NumberingTyped");
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceTypedAdditional", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This and the other custom comparers below count the tokens they have accepted in
                // the search context. A new instance is made on every call, so separate pattern
                // words never share one comparer object.
                comparer = new ReferenceTypedAdditionalComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfTheCase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This branch does not read Optional, so the NameOfCase comparer is built the same
                // way whatever Optional holds.
                comparer = new TokenComparerPlus(false, "NameOfCase", false, true);
            }
            else if (string.Compare(tokenCondition.Text, "OfTheYear", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A single pattern word that can take two tokens, as in "of 1998", or one, as in a
                // bare "1998".
                comparer = new OfTheYearComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "DateInParenthesis", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Takes "(", then any date tokens, and ends at the first ")".
                comparer = new DateInParenthesisComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CommaPlusReference", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CommaPlusReferenceComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "LikeReferenceNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Delegates to the public static factory below, so the same category set can also
                // be built without a matcher instance.
                comparer =
                    GetLikeReferenceNumberComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "FootNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The pattern word "FootNumber" maps to the "FootnoteEndnote" category.
                comparer = new TokenComparerPlus(false, "FootnoteEndnote", Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PublicationInfo", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PublicationInfoComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AtFollowedByBracketedNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new AtFollowedByBracketedNumberComparer(Optional);
            }
            else
            {
                // Unrecognised words, including ordinary literal words, go to the base with
                // comparerCount passed through unchanged.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }

        /// <summary>
        /// Accepts any numbering form, from plain integers like "12" through dotted and hyphenated
        /// numbers to typed references and reference lists.
        /// </summary>
        public static ITokenComparerPlus GetLikeReferenceNumberComparer(bool optional)
        {
            return new TokenComparerPlus(false, optional, true, true, "Integer", "DotNumber",
                "HyphenatedNumber", "MixedLettersAndDigits", "MixedLettersAndDigitsHyphenated",
                "ReferenceTyped", "ReferenceList", "NumberingTyped");
        }

        public static ITokenComparerPlus GetHyphenTextComparer(bool optional)
        {
            // Builds the same hyphen-variant matcher that GetEnforcedTextComparer creates, but
            // lets the caller choose optional.
            return new TokenComparerPlus(true, optional, false, false, StringHelper.HyphenStrings.ToArray());
        }

        public static ITokenComparerPlus GetCommaTextComparer(bool optional)
        {
            // The case setting has no effect on ",", so this matches only a comma.
            return new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, optional, false);
        }
    }

    /// <summary>
    /// Matches a list of typed references joined by ",", "and" or "or". The separators are
    /// case-sensitive, so "And" does not join.
    /// </summary>
    public class ReferenceTypedAdditionalComparer : GroupedTypeComparer
    {
        /// <summary>
        /// Static, so every instance reuses these same separator comparer objects across searches.
        /// </summary>
        private static readonly List<ITokenComparerPlus> SeparatorComparers = new List<ITokenComparerPlus>
                {
                    new TokenComparerPlus(",", StringComparison.Ordinal, false, false),
                    new TokenComparerPlus("and", StringComparison.Ordinal, false, false),
                    new TokenComparerPlus("or", StringComparison.Ordinal, false, false)
                };

        private static readonly TokenComparerPlus ReferenceTypeComparer =
            new TokenComparerPlus(false, false, false, false, "ReferenceTyped", "ReferenceList", "NumberingTyped");

        /// <summary>
        /// Optional is handed to the base constructor here, whereas DateInParenthesisComparer and
        /// OfTheYearComparer set the Optional property in their constructor bodies.
        /// </summary>
        public ReferenceTypedAdditionalComparer(bool optional)
            : base(ReferenceTypeComparer, SeparatorComparers, optional)
        {
        }
    }
}
