/*
 * Maps each token of an address pattern to the token comparer that the base sequence matcher uses
 * at that position, and records whether the patterns parsed so far leave the postcode optional.
 * The comparer chosen depends on the keyword text and on comparerCount: a count of zero picks a
 * start variant for the Unit, UnitNumber and CapitalizedFollowedBy keywords. One flag is the only
 * per-pattern state. OnStartOfPatternParsing clears it, GetComparer sets it when it meets
 * PostCode, and OnEndOfPatternParsing reads it, so the three must run in that order for each
 * pattern. The nested comparers add address rules to hyphenated-part and start-and-follow
 * matching.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations
{
    using Symenex.Common;

    /// <summary>
    /// Turns address pattern keywords into token comparers. A derived class supplies the
    /// locale-specific comparers and categories by overriding the virtual getters. Each getter
    /// returns null by default, so that keyword yields no comparer.
    /// </summary>
    abstract class AddressSequenceMatcherBase : SequenceMatcherBase
    {
        #region private and protected fields and constants

        /// <summary>
        /// Fallback limit on how many tokens a capitalized run may match. Every construction in
        /// this class passes an explicit limit, so the constructors' own default of 12 is not used
        /// from here.
        /// </summary>
        protected const int DefaultMaxCapitalizedFollowedBy = 6;
        /// <summary>
        /// Keyword prefixes that GetComparer tests with StartsWith.
        /// GetCapitalizedFollowedByComparer removes exactly this many characters before it parses
        /// the rest of the keyword as a number, so a prefix and its keyword text must stay in step.
        /// </summary>
        private const string CapitalizedFollowedByStreetType = "CapitalizedFollowedByStreetType";
        private const string CapitalizedFollowedByStreetDirection = "CapitalizedFollowedByStreetDirection";
        private const string CapitalizedFollowedByCity = "CapitalizedFollowedByCity";
        private const string CapitalizedFollowedByAlphaNumeric = "CapitalizedFollowedByAlphaNumeric";
        private const string CapitalizedFollowedByInteger = "CapitalizedFollowedByInteger";
        private const string CapitalizedFollowedByOrdinalNumber = "CapitalizedFollowedByOrdinalNumber";
        private const string CapitalizedFollowedByCardinalNumber = "CapitalizedFollowedByCardinalNumber";
        private const string CapitalizedFollowedByUnit = "CapitalizedFollowedByUnit";
        /// <summary>
        /// Used twice: as the keyword prefix in GetComparer, and as the second argument of the
        /// TokenComparerPlus built for that keyword.
        /// </summary>
        private const string NumberLeading = "NumberLeading";
        /// <summary>
        /// True only between a PostCode keyword and the end of the same pattern. It lives on the
        /// instance, so one matcher parses one pattern at a time.
        /// </summary>
        private bool _postCodeIsPartOfCurrentPattern;

        /// <summary>
        /// Holds only "Integer". It is both part sets of HyphenatedNumberComparer and the seed for
        /// AlphaNumericCategories, so adding a category here widens both.
        /// </summary>
        protected static readonly HashSet<string> HyphantedNumericCategories =
            new HashSet<string>
                {
                    "Integer"
                };

        /// <summary>
        /// Built from HyphantedNumericCategories, so "Integer" is included as well.
        /// </summary>
        protected static readonly HashSet<string> AlphaNumericCategories =
            new HashSet<string>(HyphantedNumericCategories)
                {
                    "MixedLettersAndDigits", "SingleLetter"
                };

        /// <summary>
        /// Four categories: Integer, MixedLettersAndDigits, SingleLetter and
        /// PhoneNumberUnitedStatesNoAreaCode. Unit-number first parts use it, and so does the
        /// CapitalizedFollowedByAlphaNumeric keyword as the category that ends a run.
        /// </summary>
        protected static readonly HashSet<string> HyphenatedAlphaNumericFirstPartCategories =
            new HashSet<string>(AlphaNumericCategories)
                {
                    "PhoneNumberUnitedStatesNoAreaCode"
                };

        /// <summary>
        /// Passed to AddNotCategories on the capitalized comparer. It is meant to keep a postcode
        /// part or a mixed letter-digit token such as "B12" from counting as part of a capitalized
        /// name.
        /// </summary>
        private static readonly HashSet<string> CapitalizedExcludeCategories =
            new HashSet<string>
                {
                    "UkAddressPostCode", "MixedLettersAndDigits"
                };

        /// <summary>
        /// This is a separate copy, so one exclude set can change without changing the other.
        /// </summary>
        private static readonly HashSet<string> StartWithCapitalizedExcludeCategories =
            new HashSet<string>(CapitalizedExcludeCategories);

        #endregion private and protected fields and constants

        #region public methods, properties, and constructors

        #region GetComparer

        protected virtual ITokenComparerPlus GetCountryComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetStateComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetCountyComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetCityComparer()
        {
            return null;
        }

        /// <summary>
        /// Returning null still counts: GetComparer marks the pattern as naming a postcode before
        /// it calls this getter, so OptionalPostCode is affected either way.
        /// </summary>
        protected virtual ITokenComparerPlus GetPostCodeComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetPoBoxComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetFloorComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetStreetTypeComparer()
        {
            return null;
        }

        protected virtual ITokenComparerPlus GetStreetDirectionComparer()
        {
            return null;
        }

        /// <summary>
        /// The category getters differ from the comparer getters. The string is wrapped into a
        /// one-element set and ends a capitalized run. A null or empty value switches off the
        /// CapitalizedFollowedBy keyword that uses it.
        /// </summary>
        protected virtual string GetCityComparerCategory()
        {
            return null;
        }

        /// <summary>
        /// Feeds two keywords, Unit and CapitalizedFollowedByUnit. A null or empty value switches
        /// off both.
        /// </summary>
        protected virtual string GetUnitComparerCategory()
        {
            return null;
        }

        protected virtual string GetStreetTypeComparerCategory()
        {
            return null;
        }

        protected virtual string GetStreetDirectionComparerCategory()
        {
            return null;
        }

        /// <summary>
        /// This flag and the French one below go to every CapitalizedFollowedBy comparer. If either
        /// is true, the comparer gains a PrepositionComparer as an extra start comparer.
        /// </summary>
        protected virtual bool AllowPrepositionsWithCapitalized
        {
            get
            {
                return false;
            }
        }

        protected virtual bool AllowFrenchPrepositionsWithCapitalized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Keywords are compared case-insensitively. Order matters for the prefix checks, because
        /// each "CapitalizedFollowedBy..." keyword may carry a numeric suffix. comparerCount 0
        /// means the token is the first in the pattern, and a different comparer is then used for
        /// the start.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
        {
            // A recognised keyword whose derived getter returns null ends with null here and does
            // not reach the base class. Only text that matches no keyword falls through.
            ITokenComparerPlus comparer = null;

            // patternToken.Text is assumed non-null. string.Compare accepts null and simply does
            // not match, but the StartsWith checks further down would throw.
            if (string.Compare(patternToken.Text, "City", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetCityComparer();
            }
            else if (string.Compare(patternToken.Text, "County", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetCountyComparer();
            }
            else if (string.Compare(patternToken.Text, "PostCode", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Records that this pattern names a postcode. OnEndOfPatternParsing uses this flag
                // to decide whether OptionalPostCode is set.
                _postCodeIsPartOfCurrentPattern = true;
                comparer = GetPostCodeComparer();
                // Once OptionalPostCode is true it stays true. Any pattern with an optional
                // postcode, or with no postcode, makes it optional.
                if (!OptionalPostCode)
                {
                    OptionalPostCode = Optional;
                }
            }
            else if (string.Compare(patternToken.Text, "Country", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetCountryComparer();
            }
            else if (string.Compare(patternToken.Text, "State", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetStateComparer();
            }

            else if (string.Compare(patternToken.Text, "PoBox", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetPoBoxComparer();
            }
            else if (string.Compare(patternToken.Text, "Floor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetFloorComparer();
            }
            else if (string.Compare(patternToken.Text, "StreetType", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetStreetTypeComparer();
            }
            else if (string.Compare(patternToken.Text, "StreetDirection", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = GetStreetDirectionComparer();
            }
            else if (string.Compare(patternToken.Text, "UnitNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A unit number at the start of a pattern must not be a postcode part.
                // StartingUnitNumberComparer rejects those tokens.
                comparer = comparerCount == 0
                               ? new StartingUnitNumberComparer()
                               : new UnitNumberComparer();
            }
            else if (string.Compare(patternToken.Text, "AlphaNumeric", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A single-token comparer over the three alphanumeric categories, with no hyphen
                // or "/" joining.
                comparer = new TokenComparerPlus(AlphaNumericCategories);
            }
            else if (string.Compare(patternToken.Text, "HyphenatedNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Default matchFirstPartAlone of true, and only the standard separators, with no
                // "/". For example "12-14" or a lone "12".
                comparer = new HyphenatedNumberComparer();
            }
            else if (string.Compare(patternToken.Text, "HyphenatedOnlyNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Passes false for matchFirstPartAlone. That is the only difference from the
                // HyphenatedNumber keyword.
                comparer = new HyphenatedNumberComparer(false);
            }
            else if (string.Compare(patternToken.Text, "HyphenatedAlphaNumeric", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Derives from UnitNumberComparer, so it also accepts "/" as a separator and the
                // phone-number shortcut.
                comparer = new HyphenatedAlphaNumericComparer();
            }
            else if (string.Compare(patternToken.Text, "HyphenatedOnlyAlphaNumeric", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Same as HyphenatedAlphaNumeric except that it passes false for
                // matchFirstPartAlone.
                comparer = new HyphenatedAlphaNumericComparer(false);
            }
            else if (string.Compare(patternToken.Text, "Unit", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string unitCategory = GetUnitComparerCategory();
                // Without a unit category from the derived class, "Unit" yields no comparer.
                if (!string.IsNullOrEmpty(unitCategory))
                {
                    comparer = comparerCount == 0
                                   ? new StartingUnitComparer(unitCategory)
                                   : new CategorySequenceComparer(unitCategory);
                }
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByInteger,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                // The Integer, OrdinalNumber and CardinalNumber variants pass fixed category
                // names, so they work without help from the derived class. City, StreetType, Unit
                // and StreetDirection depend on the category getters.
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByInteger, "Integer",
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByOrdinalNumber,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByOrdinalNumber, "OrdinalNumber",
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByCardinalNumber,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByCardinalNumber, "CardinalNumber",
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByCity,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                // GetCityComparerCategory and GetCityComparer are separate hooks. The first names
                // the category that may end a capitalized run, and the second builds the comparer
                // for the City keyword itself.
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByCity, GetCityComparerCategory(),
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByStreetType,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByStreetType, GetStreetTypeComparerCategory(),
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByUnit,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByUnit, GetUnitComparerCategory(),
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByStreetDirection,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByStreetDirection,
                    GetStreetDirectionComparerCategory(),
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(CapitalizedFollowedByAlphaNumeric,
                                            StringComparison.OrdinalIgnoreCase))
            {
                // Passes a set, so this call goes straight to the private overload and skips the
                // string overload's empty check. The set holds four categories, so it is never
                // empty.
                comparer = GetCapitalizedFollowedByComparer(
                    patternToken.Text, CapitalizedFollowedByAlphaNumeric, HyphenatedAlphaNumericFirstPartCategories,
                    AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
            }
            else if (patternToken.Text.StartsWith(NumberLeading,
                                                  StringComparison.OrdinalIgnoreCase))
            {
                // Matched by prefix, so any text starting with "NumberLeading" gets this comparer.
                comparer = new TokenComparerPlus(false, NumberLeading, Optional, true);
            }
            else
            {
                // Reached for any text that is not one of the keywords above. This includes
                // literal words or punctuation written in the pattern.
                comparer = base.GetComparer(patternToken, comparerCount);
            }

            return comparer;
        }

        #endregion GetComparer

        /// <summary>
        /// Starts false and in this class only ever moves from false to true. It is never reset, so
        /// it sums up every pattern parsed by this instance.
        /// </summary>
        internal bool OptionalPostCode { get; private set; }

        #endregion public methods, properties, and constructors

        #region protected methods

        /// <summary>
        /// Clears the flag before any GetComparer call for the new pattern, so a PostCode seen in
        /// an earlier pattern does not carry over.
        /// </summary>
        protected override void OnStartOfPatternParsing()
        {
            _postCodeIsPartOfCurrentPattern = false;
            base.OnStartOfPatternParsing();
        }

        /// <summary>
        /// Stamps the source pattern text on every matcher built from it. A pattern without a
        /// PostCode keyword makes the postcode optional for this matcher.
        /// </summary>
        protected override void OnEndOfPatternParsing(List<TokenSequenceMatcherPlus> patternMatchers, string pattern, int patternLineNumber)
        {
            // Every matcher produced from one pattern line gets the same pattern text.
            foreach (TokenSequenceMatcherPlus patternMatcher in patternMatchers)
            {
                patternMatcher.Pattern = pattern;
            }

            // The result does not depend on pattern order. For example, with "UnitNumber City
            // PostCode" and "UnitNumber City", the second pattern sets OptionalPostCode to true
            // whether it is parsed first or last, and nothing sets it back.
            if (!_postCodeIsPartOfCurrentPattern)
            {
                this.OptionalPostCode = true;
            }
        }

        #endregion protected methods

        #region private methods

        /// <summary>
        /// Returns null when the category is null or empty, so a derived class without that
        /// category disables the keyword.
        /// </summary>
        public static ITokenComparerPlus GetCapitalizedFollowedByComparer(string patternToken, string keyword, string followingComparerCategory,
                                                                        bool allowPrepositions, bool allowFrenchPrepositions, int comparerCount)
        {
            if (string.IsNullOrEmpty(followingComparerCategory))
            {
                return null;
            }
            // Builds a new one-element set on each call, so no two comparers share a category set.
            return GetCapitalizedFollowedByComparer(patternToken, keyword, new HashSet<string>(new []{followingComparerCategory}),
                                                    allowPrepositions, allowFrenchPrepositions, comparerCount);
        }

        private static ITokenComparerPlus GetCapitalizedFollowedByComparer(string patternToken,
            string keyword, HashSet<string> followingComparerCategories, bool allowPrepositions, bool allowFrenchPrepositions, int comparerCount)
        {
            ITokenComparerPlus comparer;

            // Protects the set path used by CapitalizedFollowedByAlphaNumeric, which does not pass
            // through the string overload's null-or-empty check.
            if (followingComparerCategories == null || followingComparerCategories.Count <= 0)
            {
                return null;
            }
            int maxMatches;
            // A digit suffix after the keyword sets the match limit. For example
            // "CapitalizedFollowedByCity3" gives 3, and a bare keyword gives 6.
            if (!int.TryParse(patternToken.Substring(keyword.Length), out maxMatches))
            {
                // Reached for an empty suffix, as with a bare keyword, and for a non-numeric one
                // such as "CapitalizedFollowedByCityX". A suffix like "0" or "-1" parses, and that
                // value is passed on as the limit.
                maxMatches = DefaultMaxCapitalizedFollowedBy;
            }
            // A zero count picks the start variant. It uses the separate start exclude set and
            // changes its token selection once it has matched.
            if (comparerCount == 0)
            {
                comparer =
                    new StartWithCapitalizedFollowedBySomeCategoryComparer(
                        GetCapitalizedComparer(false, StartWithCapitalizedExcludeCategories),
                        followingComparerCategories, allowPrepositions, allowFrenchPrepositions, maxMatches);
            }
            else
            {
                comparer =
                    new CapitalizedFollowedBySomeCategoryComparer(
                        GetCapitalizedComparer(false, CapitalizedExcludeCategories),
                        followingComparerCategories, allowPrepositions, allowFrenchPrepositions, maxMatches);
            }

            return comparer;
        }

        /// <summary>
        /// Calls AddNotCategories with excludeCategories on a comparer over the base class's
        /// capitalized categories. Both callers here pass a set holding UkAddressPostCode and
        /// MixedLettersAndDigits.
        /// </summary>
        internal static TokenComparerPlus GetCapitalizedComparer(bool optional, HashSet<string> excludeCategories = null)
        {
            var comparer = new TokenComparerPlus(SequenceMatcherBase.CapitalizedCategories, false);
            comparer.AddNotCategories(excludeCategories);
            return comparer;
        }

        /// <summary>
        /// A unit number such as "12/3" or "4B-2". The first part may also be a phone-number-like
        /// token, and the parts are split by a hyphen or "/".
        /// </summary>
        internal class UnitNumberComparer : HyphenatedPartsComparer
        {
            /// <summary>
            /// The first part may come from the four-category set, the second only from the three
            /// alphanumeric categories. "/" is given as an extra separator, so "12/3" and "4B-2"
            /// are both candidates.
            /// </summary>
            internal UnitNumberComparer(bool matchFirstPartAlone = true)
                : base(HyphenatedAlphaNumericFirstPartCategories, AlphaNumericCategories, matchFirstPartAlone, "/")
            {
            }

            /// <summary>
            /// GetResultsCount of zero means this comparer has no earlier result in the search
            /// context, so the shortcut applies only to the first token it sees.
            /// </summary>
            protected override CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                // When nothing has matched yet, a token tagged as a phone number without area code
                // counts as a full match. This covers a token such as "123-4567" that was first
                // classified as a phone number.
                if (GetResultsCount(searchContext) == 0 && token.HasCategory("PhoneNumberUnitedStatesNoAreaCode"))
                {
                    return CompareResult.FullMatch;
                }
                return base.PartsAdditionalProcessing(searchContext, token, initialResult);
            }
        }

        /// <summary>
        /// Used only when UnitNumber is the first token of a pattern. Later positions use the plain
        /// UnitNumberComparer.
        /// </summary>
        internal class StartingUnitNumberComparer : UnitNumberComparer
        {
            /// <summary>
            /// Tokens carrying either postcode category are rejected as a starting unit number.
            /// </summary>
            private static readonly HashSet<string> ExcludeCategories =
                new HashSet<string>
                {
                    "UkAddressPostCode", "CaAddressPostCode"
                };
            /// <summary>
            /// If a one-token postcode carries a merged category as well as the postcode category,
            /// as PopulatePostCodeTokens does with its mergedPostCodeCategory, these names let it
            /// through when the categories passed there match.
            /// </summary>
            private static readonly HashSet<string> ExcludeCategoryExceptions =
                new HashSet<string>
                {
                    "UkAddressMergedPostCode", "CaAddressMergedPostCode"
                };

            internal StartingUnitNumberComparer(bool matchFirstPartAlone = true)
                : base(matchFirstPartAlone)
            {
            }
            /// <summary>
            /// For example, a token tagged only UkAddressPostCode gets NoMatch here. A token tagged
            /// both UkAddressPostCode and UkAddressMergedPostCode goes on to the unit-number check
            /// in the base class.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // A postcode part is rejected as a starting unit number, except when it is a
                // merged postcode, which is still allowed.
                if (token.HasCategory(ExcludeCategories) && !token.HasCategory(ExcludeCategoryExceptions))
                {
                    return CompareResult.NoMatch;
                }
                return base.EqualsPlus(searchContext, token);
            }
        }

        /// <summary>
        /// Both parts must be Integer, joined by the standard separators only, so "12-14" qualifies
        /// and "12/14" does not.
        /// </summary>
        internal class HyphenatedNumberComparer : HyphenatedPartsComparer
        {
            internal HyphenatedNumberComparer(bool matchFirstPartAlone = true)
                : base(HyphantedNumericCategories, HyphantedNumericCategories, matchFirstPartAlone)
            {
            }

            /// <summary>
            /// Same first-token phone-number shortcut as UnitNumberComparer, repeated because this
            /// class does not derive from it.
            /// </summary>
            protected override CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                if (GetResultsCount(searchContext) == 0 && token.HasCategory("PhoneNumberUnitedStatesNoAreaCode"))
                {
                    return CompareResult.FullMatch;
                }
                return base.PartsAdditionalProcessing(searchContext, token, initialResult);
            }
        }

        /// <summary>
        /// Its own single-letter check runs first, then UnitNumberComparer's phone-number check and
        /// the hyphenated-part logic through the base call.
        /// </summary>
        internal class HyphenatedAlphaNumericComparer : UnitNumberComparer
        {
            internal HyphenatedAlphaNumericComparer(bool matchFirstPartAlone = true)
                : base(matchFirstPartAlone)
            {
            }

            /// <summary>
            /// CompareResult is treated as flags here. The test needs the FullMatch bit set in
            /// initialResult, and a match returns plain FullMatch, dropping any other bits.
            /// </summary>
            protected override CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                // When the first part is a single letter, the next comparer is tried as an
                // alternate, so a lone letter does not take the whole sequence.
                if (GetResultsCount(searchContext) == 0 && token.Text != null && token.Text.Length == 1
                    && (initialResult & CompareResult.FullMatch) > 0 && token.HasCategory("SingleLetter"))
                {
                    return CompareResult.FullMatch;
                }
                return base.PartsAdditionalProcessing(searchContext, token, initialResult);
            }
        }

        /// <summary>
        /// Used only for the Unit keyword at the start of a pattern. Later positions use
        /// CategorySequenceComparer directly.
        /// </summary>
        internal class StartingUnitComparer : CategorySequenceComparer
        {
            internal StartingUnitComparer(string unitCategory) : base(unitCategory) { }

            /// <summary>
            /// At the start of a pattern, a complete unit followed directly by a comma is rejected
            /// and its result is released. A partial match lets the alternate comparer try.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                CompareResult result = base.EqualsPlus(searchContext, token);
                if (result != CompareResult.NoMatch)
                {
                    if (result == CompareResult.FullMatch)
                    {
                        // Only the next token's text is checked, so a unit with a separate comma
                        // token after it is rejected, while a unit with no following token keeps
                        // its match.
                        if (token.Next != null && token.Next.Text == ",")
                        {
                            // Releases what the base comparer holds in searchContext for this
                            // token before reporting NoMatch.
                            ReleaseResult(searchContext);
                            result = CompareResult.NoMatch;
                        }
                    }
                    else
                    {
                        // Any other non-NoMatch result, whatever flags it carries, becomes a plain
                        // FullMatch.
                        result = CompareResult.FullMatch;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// After the first match it selects tokens using the ":" entry in its selection criteria.
        /// Before any match it uses no criteria.
        /// </summary>
        internal class StartWithCapitalizedFollowedBySomeCategoryComparer : CapitalizedFollowedBySomeCategoryComparer
        {
            /// <summary>
            /// One static instance is returned to every comparer of this type. It carries a set
            /// holding ":".
            /// </summary>
            private static readonly TokenSelectionCriteria TokenSelectCriteria =
                new TokenSelectionCriteria(null, false, true, new HashSet<string> {":"});

            /// <summary>
            /// The default of 12 applies only to other callers. GetCapitalizedFollowedByComparer
            /// always passes its parsed limit or 6.
            /// </summary>
            internal StartWithCapitalizedFollowedBySomeCategoryComparer(TokenComparerPlus capitalizedComparer, 
                HashSet<string> someCategories, bool allowPrepositions, bool allowFrenchPrepositions, int maxMatches = 12)
                    : base(capitalizedComparer, someCategories, allowPrepositions, allowFrenchPrepositions, maxMatches)
            {
            }
            
            /// <summary>
            /// Returns null while this comparer has no result in the context, and the shared
            /// criteria afterwards.
            /// </summary>
            public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
            {
                return GetResultsCount(searchContext) > 0 ? TokenSelectCriteria : null;
            }
        }

        /// <summary>
        /// Start comparers are the capitalized comparer, plus a preposition comparer when enabled.
        /// The follow comparer is one TokenComparerPlus over someCategories, and maxMatches caps
        /// the run.
        /// </summary>
        internal class CapitalizedFollowedBySomeCategoryComparer : StartAndFollowedByComparer
        {
            internal CapitalizedFollowedBySomeCategoryComparer(TokenComparerPlus capitalizedComparer, 
                HashSet<string> someCategories, bool allowPrepositions = false, bool allowFrenchPrepositions = false, int maxMatches = 12)
                    : base(new List<ITokenComparerPlus> { capitalizedComparer, },
                    new List<ITokenComparerPlus> { new TokenComparerPlus(someCategories) }, maxMatches)
            {
                // Prepositions are added as further start comparers, so a name such as "Rue de la
                // Paix" can still be read as one capitalized run.
                if (allowPrepositions | allowFrenchPrepositions)
                {
                    // Receives both flags as passed in, and is added only when at least one of
                    // them is true.
                    AddStartComparer(new PrepositionComparer(allowPrepositions, allowFrenchPrepositions));
                }
            }
        }

        #endregion private methods
    }
}
