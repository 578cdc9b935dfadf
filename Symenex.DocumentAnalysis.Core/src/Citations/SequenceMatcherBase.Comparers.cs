/*
 * Builds the token comparers that citation patterns use. The citation matcher turns each named
 * condition token of a pattern, such as OSB, Year or CommaPlusReference, into a comparer, and
 * hands any name it does not know to the base matcher. When a pattern's literal text is a hyphen,
 * it swaps in a comparer over the whole hyphen set. Several small comparers here keep state across
 * a match: each reads how many results the search context already holds, uses that step to decide
 * which token it may accept next, and records its own result so the next call moves on.
 * PartialMatch means a token was accepted but more are expected; FullMatch marks a complete form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Citations;

using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    /// <summary>
    /// Base class for all citation sequence matchers.
    /// </summary>
    public abstract class CitationSequenceMatcherBase : SequenceMatcherBase
    {
        /// <summary>
        /// When a pattern's text is one of the helper's hyphen strings, any string in that set will
        /// match, not just the exact character written in the pattern. All other text goes to the
        /// base matcher unchanged.
        /// </summary>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            if (StringHelper.HyphenStrings.Contains(token.Text))
            {
                return new TokenComparerPlus(true, StringHelper.HyphenStrings, false);
            }

            return base.GetEnforcedTextComparer(token);
        }

        /// <summary>
        /// Maps a condition token's text to a comparer. Names compare ordinally ignoring case, so
        /// "year" and "YEAR" both select the Year branch. The first matching branch wins, and an
        /// unrecognised name goes to the base implementation with comparerCount passed through
        /// untouched. Most branches pass the matcher's Optional setting on to the comparer they
        /// build.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus tokenComparer;

            // OSB and CSB select comparers for the literal "[" and "]" characters, compared
            // ordinally.
            if (string.Compare(tokenCondition.Text, "OSB", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(@"[", StringComparison.Ordinal, Optional, false);
            }
            else if (string.Compare(tokenCondition.Text, "CSB", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(@"]", StringComparison.Ordinal, Optional, false);
            }
            else if (string.Compare(tokenCondition.Text, "Capitalized", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "Capitalized", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "Page", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Page is built with the same arguments as ArabicNumber further down, so both
                // condition names accept the same Integer-tagged tokens.
                tokenComparer = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "Year", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "Year", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "Date", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "Date", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "Integer", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumberDot", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "DotNumber", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumbersOrLetters", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A token tagged with any one of these three categories satisfies the condition;
                // the array form lets one comparer test several categories at once.
                tokenComparer = new TokenComparerPlus(false, Optional, false, false, new[] { "MixedLettersAndDigits", "Integer", "SingleLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "RomanNumeral", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, Optional, false, true, new[] { "RomanNumeral" });
            }
            else if (string.Compare(tokenCondition.Text, "UppercaseWord", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The comparer is built for the Uppercase category and then given an
                // EnforcedCategories entry that ties Uppercase to Word and SingleLetter.
                // UppercaseLetter below is built the same way with SingleLetter alone, so the two
                // conditions differ only in that set.
                tokenComparer = new TokenComparerPlus("Uppercase", false)
                {
                    EnforcedCategories = new Dictionary<string, HashSet<string>>()
                };
                ((TokenComparerPlus)tokenComparer).EnforcedCategories["Uppercase"] = new HashSet<string>(new[] { "Word", "SingleLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "UppercaseLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus("Uppercase", false)
                {
                    EnforcedCategories = new Dictionary<string, HashSet<string>>()
                };
                ((TokenComparerPlus)tokenComparer).EnforcedCategories["Uppercase"] = new HashSet<string>(new[] { "SingleLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "MixedNumberLetter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, Optional, false, false, new[] { "MixedLettersAndDigits" });
            }
            // Added to support section in 21 day Aussie 9720
            // Test: SectionSign AfterMarkNumbers followed by Alphanumeric (eg “24-1(a), “14-3(ii)”)
            else if (string.Compare(tokenCondition.Text, "SectionSign", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "SectionSign", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceTyped", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Uses the same three reference categories as the ReferenceTypedAdditional
                // elements below. GetLikeReferenceNumberComparer accepts these three plus five
                // numeric ones.
                tokenComparer = new TokenComparerPlus(false, Optional, true, true, new[] { "ReferenceTyped", "ReferenceList", "NumberingTyped" });
            }
            // Similar to like reference number except requires two or more 
            // tokens where the last token is an enabling ReferenceTyped
            // Example: 
            //   "105(1)(b)(v), 107(2)(o), 113(2)(iv), 107(2)(o),  107(2)(zx), 113(2)(iv), 107(2)(o), 113(2)(iv)"
            //   Where offset of interest is "113(2)(iv)"
            //   => "113(2)(iv)" has a compatible count order of two or more tokens. TokenOne == Integer, TokenTwo == LeftParenthesis, 
            //   => e.g. "113(2)(zz)" will match even though the last token is zz as the zz token is a RightParenthesisIndentifier
            //   => "113(2)(10)" has incompatible order as it terminates in a RightParenthesis followed by an Integer
            //  TokenOne == Integer, TokenTwo == LeftParenthesis, TokenThree == LeftParenthesisIdentifier == "(2)", Token 4 == LeftParenthesisIdentifier == "(o)"
            else if (string.Compare(tokenCondition.Text, "ReferenceTypedAdditional", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Built from the three reference categories as group elements, with ",", "and" and
                // "or" as separators. The separators are compared ordinally, so capitalised "And"
                // or "OR" do not join a group.
                tokenComparer = new ReferenceTypedAdditionalComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "NameOfTheCase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "NameOfCase", false, true, false);
            }
            // Enforces font styling and underlining
            else if (string.Compare(tokenCondition.Text, "NameOfTheCaseParty", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The style arguments are fixed here: italic, the FontOnly underline style and no
                // font effect. Changing them changes what counts as a party name for every pattern
                // that uses this condition.
                tokenComparer = new NameOfTheCasePartyComparer(false,
                                                                  EFontStyle.Italic,
                                                                  EFontUnderlineStyle.FontOnly,
                                                                  EFontEffect.None);
            }
            else if (string.Compare(tokenCondition.Text, "InRe", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "InRe", Optional, true, false);
            }
            else if (string.Compare(tokenCondition.Text, "InReNameOfTheCase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new InReNameOfTheCase(Optional);
            }

            else if (string.Compare(tokenCondition.Text, "OfTheYear", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Accepts either a bare year or "of" followed by a year, as traced in the comparer
                // below.
                tokenComparer = new OfTheYearComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "DateInParenthesis", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new DateInParenthesisComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CommaPlusReference", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new CommaPlusReferenceComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "LikeReferenceNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Uses the public factory, so this condition and any other caller of the factory
                // get the same eight-category set.
                tokenComparer = GetLikeReferenceNumberComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "FootNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new TokenComparerPlus(false, "FootnoteEndnote", Optional, false, false);
            }
            else if (string.Compare(tokenCondition.Text, "PublicationInfo", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new PublicationInfoComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AtFollowedByBracketedNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tokenComparer = new AtFollowedByBracketedNumberComparer(Optional);
            }
            else
            {
                // Names not handled above, including any the base matcher defines, are resolved
                // there; this override adds names but does not remove any.
                tokenComparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return tokenComparer;
        }

        /// <summary>
        /// Gets the like reference number comparer.
        /// </summary>
        /// <param name="optional">if set to <c>true</c> [optional].</param>
        /// <returns>
        /// ITokenComparerPlus.
        /// </returns>
        /// <remarks>
        /// Alphanumeric item numbers are usually less than ten anyway adding a few letters doesn't affect performance
        /// 1. 'Rule 1(a): Example 1, See Article 4.3(b)(i): Example 1, See Article 8(b): Example 2, See Article 9(e)(i), Article 9(f):,
        /// 2. 'c.3(b), c.4(e)(ii); c.3 (cf)'
        ///</remarks>
        public static ITokenComparerPlus GetLikeReferenceNumberComparer(bool optional = false)
        {
            // Accepts a token tagged with any one of the eight listed categories. The last three
            // are the ReferenceTyped set, so by category this condition covers everything
            // ReferenceTyped accepts and the numeric forms besides.
            return new TokenComparerPlus(false, optional, true, true, new[]
                                            {
                                                "Integer",
                                                "DotNumber",
                                                "HyphenatedNumber",
                                                "MixedLettersAndDigits",
                                                "MixedLettersAndDigitsHyphenated",
                                                "ReferenceTyped",
                                                "ReferenceList",
                                                "NumberingTyped"
                                            });
        }

        public static ITokenComparerPlus GetHyphenTextComparer(bool optional)
        {
            // Copies the hyphen set into a new array on every call, so later changes to the set
            // only show in comparers built after them.
            return new TokenComparerPlus(true, optional, false, false, StringHelper.HyphenStrings.ToArray());
        }

        public static ITokenComparerPlus GetCommaTextComparer(bool optional)
        {
            // Matches a single comma, compared ordinally ignoring case; the optional flag comes
            // from the caller.
            return new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, optional, false);
        }
    }

    /// <summary>
    /// ReferencedTypedAdditionalComparer.
    /// </summary>
    public class ReferenceTypedAdditionalComparer : GroupedTypeComparer
    {
        /// <summary>
        /// The reference type comparer.
        /// </summary>
        static readonly TokenComparerPlus ReferenceTypeComparer = new TokenComparerPlus(false, false, false, false, new[]
                                            {
                                                "ReferenceTyped",
                                                "ReferenceList",
                                                "NumberingTyped"
                                            });

        /// <summary>
        /// The separator comparers
        /// </summary>
        static readonly List<ITokenComparerPlus> SeparatorComparers = new List<ITokenComparerPlus>
                                                                              {
                                                                                  new TokenComparerPlus(",", StringComparison.Ordinal, false, false),
                                                                                  new TokenComparerPlus("and", StringComparison.Ordinal, false, false),
                                                                                  new TokenComparerPlus("or", StringComparison.Ordinal, false, false)
                                                                              };

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceTypedAdditionalComparer"/> class.
        /// </summary>
        /// <param name="optional">if set to <c>true</c> [optional].</param>
        public ReferenceTypedAdditionalComparer(bool optional)
            : base(ReferenceTypeComparer, SeparatorComparers, optional)
        {
        }
    }

    /// <summary>
    /// Accepts a year, either alone or preceded by "of". The number of results already recorded in
    /// the search context tells it which step it is on.
    /// </summary>
    internal class OfTheYearComparer : CustomComparerBase
    {
        /// <summary>
        /// Shared by every instance; its Texts are also handed to the base constructor.
        /// </summary>
        static readonly TokenComparerPlus TextComparer = new TokenComparerPlus("of", StringComparison.OrdinalIgnoreCase, false, false);

        internal OfTheYearComparer(bool optional)
            : base(true, TextComparer.Texts, true)
        {
            // The base constructor takes no optional flag, so the caller's value is assigned here
            // after it runs.
            Optional = optional;
        }

        /// <summary>
        /// Example: for "of 1998", the token "of" arrives with no results and returns PartialMatch,
        /// which is recorded. "1998" then arrives with one result and, if tagged Year, returns
        /// FullMatch. A bare "1998" matches fully on the first call.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult result = CompareResult.NoMatch;
            // With two or more results the switch has no case, so the result stays NoMatch.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    // The "of" check runs first, so the word "of" is always taken as the lead word
                    // before any Year test is made on it.
                    if (TextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }
                    else if (token.HasCategory("Year"))
                    {
                        // A year with no lead word completes the match in one step; no "of" is
                        // required.
                        result = CompareResult.FullMatch;
                    }
                    break;
                // Once "of" has been pushed, only a year is accepted; any other token leaves the
                // result NoMatch.
                case 1:
                    if (token.HasCategory("Year"))
                    {
                        result = CompareResult.FullMatch;
                    }
                    break;
            }
            // Recording the result advances the count read on the next call. A NoMatch is not
            // recorded, so a rejected token leaves the step unchanged.
            PushResultIfMatch(searchContext, result);
            return result;
        }
    }

    /// <summary>
    /// Accepts a date wrapped in parentheses, one token per call, using the recorded result count
    /// to tell the opening "(" apart from the tokens that follow it.
    /// </summary>
    internal class DateInParenthesisComparer : CustomComparerBase
    {
        static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase, false, false);
        static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase, false, false);
        /// <summary>
        /// Shared by every instance and called with the same search context that this comparer
        /// uses.
        /// </summary>
        static readonly TokenComparerPlus DateComparer = new TokenComparerPlus(false, "Date", false, true, false);

        internal DateInParenthesisComparer(bool optional)
            : base(true, OpenParenthesisTextComparer.Texts, true)
        {
            // The base constructor takes no optional flag, so the caller's value is assigned here.
            Optional = optional;
        }

        /// <summary>
        /// Accepts "(" and then continues on every token the date comparer matches (a sequence
        /// comparer: FullMatch | PartialMatch), until ")" closes the instance.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult result = CompareResult.NoMatch;
            // After "(", each later token is tried as part of the date first and only then as ")".
            // The date result must equal the combined FullMatch | PartialMatch value, so a date
            // comparer reporting only one of those flags does not continue the match through that
            // branch.
            int count = GetResultsCount(searchContext);
            // With no results yet, only "(" can start the match; any other first token leaves the
            // result NoMatch.
            if (count == 0)
            {
                if (OpenParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    result = CompareResult.PartialMatch;
                }
            }
            else if (DateComparer.EqualsPlus(searchContext, token) == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                // Date tokens keep the match open, and each one is recorded, so any number of them
                // can sit between the parentheses.
                result = CompareResult.PartialMatch;
            }
            else if (CloseParenthesisTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
                // Only ")" yields FullMatch. Example "( 3 May 1999 )": "(" gives PartialMatch,
                // each date token for which the date comparer reports both flags gives
                // PartialMatch, and ")" gives FullMatch.
                result = CompareResult.FullMatch;
            }
            // Recorded results move the count past zero, so later calls skip the "(" test; a
            // NoMatch is not recorded.
            PushResultIfMatch(searchContext, result);
            return result;
        }
    }

    /// <summary>
    /// Accepts a comma, then one reference-part abbreviation, then reference tokens. Bare numbers
    /// after the abbreviation are refused.
    /// </summary>
    internal class CommaPlusReferenceComparer : CustomComparerBase
    {
        static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, false, false);
        /// <summary>
        /// Matches any one of these abbreviations, each compared ordinally ignoring case, so "S",
        /// "Para" and "SUB-CL" are accepted too. Singular and plural forms are listed separately
        /// because each entry matches whole text only.
        /// </summary>
        static readonly TokenComparerPlus AnyReferencePartsTextComparer = new AnySingleTokenComparer(new List<ITokenComparerPlus>{
                new TokenComparerPlus("s", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("ss", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("cl", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("cls", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("pt", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("pts", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("para", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("paras", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("subpara", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("subparas", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sch", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("schs", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("r", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("rr", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("reg", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("regs", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("art", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("arts", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("c", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("app", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("apps", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("ch", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("chs", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("div", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("divs", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-cl", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-cls", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-div", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-divs", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-para", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-paras", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-s", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("sub-ss", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("item", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("items", StringComparison.OrdinalIgnoreCase, false, false)
        }, false);
        /// <summary>
        /// Consulted only from the third token on, and only after LikeNumberComparer has refused
        /// the token.
        /// </summary>
        private static readonly TokenComparerPlus ReferenceTypedComparer = new TokenComparerPlus(false, false, true, true, new[]
                                            {
                                                "ReferenceTyped",
                                                "ReferenceList",
                                                "NumberingTyped"
                                            });
        /// <summary>
        /// Plain numeric categories. A token carrying any of them after the abbreviation makes the
        /// comparer return NoMatch.
        /// </summary>
        private static readonly TokenComparerPlus LikeNumberComparer = new TokenComparerPlus(false, false, false, true, new[] {
                                                "Integer",
                                                "DotNumber",
                                                "HyphenatedNumber",
                                                "MixedLettersAndDigits",
                                                "MixedLettersAndDigitsHyphenated"
                                            });


        internal CommaPlusReferenceComparer(bool optional)
            : base(true, CommaTextComparer.Texts, true)
        {
            // The base constructor takes no optional flag, so the caller's value is assigned here.
            Optional = optional;
        }

        /// <summary>
        /// Example ", s 12(3)": "," with no results gives PartialMatch, "s" at count one gives
        /// PartialMatch, and "12(3)" gets whatever the reference comparer returns, provided it
        /// carries no numeric category. For ", s 12", the match stops at "12" if that token is
        /// tagged Integer.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult result = CompareResult.NoMatch;
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }
                    break;
                case 1:
                    // The second token must be one of the listed abbreviations; a number directly
                    // after the comma returns NoMatch.
                    if (AnyReferencePartsTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.PartialMatch;
                    }
                    break;
                // Counts of two and above all land here, so reference tokens can keep following
                // the abbreviation as long as each one is accepted and recorded.
                default:
                    // The numeric check runs first, so a token tagged both Integer and
                    // ReferenceTyped is refused. Only tokens that the reference comparer accepts
                    // and that carry no numeric tag can follow.
                    if (LikeNumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                    {
                        result = CompareResult.NoMatch;
                    }
                    else
                    {
                        // The reference comparer's own result is returned as is, so its
                        // PartialMatch or FullMatch becomes this comparer's answer for the token.
                        result = ReferenceTypedComparer.EqualsPlus(searchContext, token);
                    }
                    break;
            }
            // Only matches are recorded, so a refused token does not advance the step that the
            // next call reads.
            PushResultIfMatch(searchContext, result);
            return result;
        }
    }
}
