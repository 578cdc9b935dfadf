/*
 * Finds UK addresses by anchoring them on post codes. ProcessTokens first collects post code
 * tokens and stops early when there are none and post codes are required. It then sorts them by
 * position and gathers and prunes the candidate tokens. Process gives each post code a window
 * reaching back up to 30 counted tokens, and it tries the sequence matcher tree only from tokens
 * inside a window, recording each match. Triggers, categories and the nested sequence matcher
 * follow the NZ matcher's layout and add a county category and comparer.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Locations.Uk
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    public class UkAddressMatcher: AddressMatcherBase
    {
        #region Synchronization objects
            /// <summary>
            /// Same kinds of categories as the NZ matcher, with UkAddressCounty added.
            /// </summary>
            private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>
                    {
                            "UkAddressPostTown",
                            "UkAddressCountry",
                            "UkAddressCounty",
                            "UkAddressPoBox",
                            "UkAddressUnit",
                            "UkAddressStreetDirection",
                            "UkAddressFloor"
                    };
            private static readonly object Lock = new object();
            private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories)
                    {
                            "UkAddress"
                    };
            protected override HashSet<string> ApplyGroupSequenceCategories
                { get { return GroupSequenceCategories; } }
            protected override object LockingObject{get{return Lock;}}
            protected override HashSet<string> MatcherCategories
                    { get { return MatchCategories; } }
        #endregion Synchronization objects
        #region Overridden MatcherBase implementation
            /// <summary>
            /// Same MergeTriggers layout as the NZ matcher, with an extra list for counties.
            /// </summary>
            protected override void BuildTriggers()
            {
                HashSet<string> FullMatchCategories = new HashSet<string> { "UkAddressPostTown" };
                MergeTriggers(CacheVersion, "UkAddressCities", Triggers, Shared.UkAddressCities, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "AddressPostCode", "UkAddressPostCode" };
                MergeTriggers(CacheVersion, "UkAddressPostCodes", Triggers, Shared.UkAddressPostCodes, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressCountry" };
                MergeTriggers(CacheVersion, "UkAddressCountries", Triggers, Shared.UkAddressCountries, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressCounty" };
                MergeTriggers(CacheVersion, "UkAddressCounties", Triggers, Shared.UkAddressCounties, FullMatchCategories);
                // The PO box list and its name are the unprefixed Shared.AddressPoBox and
                // AddressPoBox, yet tokens found from it still get the UK category.
                FullMatchCategories = new HashSet<string> { "UkAddressPoBox" };
                MergeTriggers(CacheVersion, "AddressPoBox", Triggers, Shared.AddressPoBox, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressUnit" };
                MergeTriggers(CacheVersion, "UkAddressUnits", Triggers, Shared.UkAddressUnits, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressFloor" };
                MergeTriggers(CacheVersion, "UkAddressFloors", Triggers, Shared.UkAddressFloors, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressStreetType" };
                MergeTriggers(CacheVersion, "UkAddressStreetTypes", Triggers, Shared.UkAddressStreetTypes, FullMatchCategories);
                FullMatchCategories = new HashSet<string> { "UkAddressStreetDirection" };
                MergeTriggers(CacheVersion, "UkAddressStreetDirections", Triggers, Shared.UkAddressStreetDirections,
                        FullMatchCategories);
            }
            /// <summary>
            /// Static, so shared by every UkAddressMatcher instance.
            /// </summary>
            private static TextTreeNode _textTriggers;
            protected override TextTreeNode TextTriggers
            {
                get { return _textTriggers; }
                set { _textTriggers = value; }
            }
        #endregion MatcherBase implementation
        #region Overridden AddressMatcherBase implementation
            /// <summary>
            /// UK version of the NZ sequence matcher with GetCountyComparer added; post codes here
            /// use CategorySequenceComparer rather than a single-token comparer.
            /// </summary>
            private class UkAddressSequenceMatchers : AddressSequenceMatcherBase
                {
                    protected override IEnumerable<string> Patterns
                        { get { return Shared.UkAddressPatterns; } }
                    protected override ITokenComparerPlus GetCountryComparer()
                    {
                        return new CategorySequenceComparer("UkAddressCountry");
                    }

                    protected override ITokenComparerPlus GetCountyComparer()
                    {
                        return new CategorySequenceComparer("UkAddressCounty");
                    }

                    protected override ITokenComparerPlus GetCityComparer()
                    {
                        return new CategorySequenceComparer(GetCityComparerCategory());
                    }

                    protected override string GetCityComparerCategory()
                    {
                        return "UkAddressPostTown";
                    }

                    protected override ITokenComparerPlus GetPostCodeComparer()
                    {
                        return new CategorySequenceComparer("UkAddressPostCode");
                    }

                    protected override ITokenComparerPlus GetPoBoxComparer()
                    {
                        return new CategorySequenceComparer("UkAddressPoBox");
                    }

                    protected override ITokenComparerPlus GetFloorComparer()
                    {
                        return new CategorySequenceComparer("UkAddressFloor");
                    }

                    protected override ITokenComparerPlus GetStreetTypeComparer()
                    {
                        return new TokenComparerPlus(GetStreetTypeComparerCategory(), false);
                    }

                    protected override ITokenComparerPlus GetStreetDirectionComparer()
                    {
                        return new CategorySequenceComparer(GetStreetDirectionComparerCategory());
                    }

                    protected override string GetUnitComparerCategory()
                    {
                        return "UkAddressUnit";
                    }

                    protected override string GetStreetTypeComparerCategory()
                    {
                        return "UkAddressStreetType";
                    }

                    protected override string GetStreetDirectionComparerCategory()
                    {
                        return "UkAddressStreetDirection";
                    }

                    protected override bool AllowPrepositionsWithCapitalized
                        { get { return true; } }
                }

            /// <summary>
            /// Outward maximum and minimum and inward length passed to PopulatePostCodeTokens in
            /// ProcessTokens.
            /// </summary>
            private const int PostCodeOutwardMaxLength = 4;
            private const int PostCodeOutwardMinLength = 2;
            private const int PostCodeInwardLength = 3;
            /// <summary>
            /// How many counted tokens GetPrecedingToken may walk back from a post code to find the
            /// start of its window.
            /// </summary>
            private const uint MaxAddressLengthBeforePostCode = 30;
            private static UkAddressSequenceMatchers _matchers;
            protected override SequenceMatcherBase SequenceMatchers
            {
                get
                {
                    if (_matchers == null)
                        _matchers = new UkAddressSequenceMatchers();
                    return _matchers;
                }
            }

            /// <summary>
            /// Steps back from token over up to howFar counted tokens. A previous token whose text
            /// is a single punctuation character is crossed without counting, while empty text does
            /// count. The walk stops early at the start of the chain or before a token tagged
            /// UkAddressPostCode, so a window never reaches back into the previous post code.
            /// Example with howFar 2 and the preceding texts High, ",", Road (Road nearest): Road
            /// counts 1, the comma is crossed, High counts 2, so High is returned. A null token is
            /// returned as it is.
            /// </summary>
            private static ISequentialToken GetPrecedingToken(ISequentialToken token, uint howFar)
            {
                var currentToken = token;
                if (currentToken != null)
                {
                    var currentIndex = 0;
                    while (currentIndex < howFar)
                    {
                        if (currentToken.Previous == null || currentToken.Previous.HasCategory("UkAddressPostCode"))
                            break;
                        if (string.IsNullOrEmpty(currentToken.Previous.Text) || currentToken.Previous.Text.Length > 1
                                || !char.IsPunctuation(currentToken.Previous.Text[0]))
                            ++currentIndex;
                        currentToken = currentToken.Previous;
                    }
                }
                return currentToken;
            }

            /// <summary>
            /// Builds one window start per post code in the same order, so startTokens[i] pairs
            /// with postCodeTokens[i] in IsTokenWithinRange.
            /// </summary>
            private static List<ISequentialToken> GetRangeTokens(List<ISequentialTokenPlus> tokens, uint range)
            {
                var results = new List<ISequentialToken>(tokens.Count);
                foreach (var token in tokens)
                    results.Add(GetPrecedingToken(token, range));
                return results;
            }

            /// <summary>
            /// Tests whether token lies in the window of the first post code after it by Id. index
            /// moves past every post code whose Id is at or below the token's, then the token must
            /// be at or after that post code's start. Example with post code Ids 50 and 120 and
            /// starts 25 and 95: token 60 passes 50, then fails 60 &gt;= 95; token 100 stops at 120
            /// and passes; token 130 runs index to the end and fails. index never moves back, so a
            /// later call with a smaller Id is still checked against the later window.
            /// </summary>
            private static bool IsTokenWithinRange(ISequentialToken token, List<ISequentialToken> startTokens, 
                    List<ISequentialTokenPlus> endTokens, ref int index)
            {
                if (token == null)
                    return false;
                var result = false;
                while (index < endTokens.Count && token.Id >= endTokens[index].Id)
                    ++index;
                if (index < endTokens.Count && token.Id >= startTokens[index].Id)
                    result = true;
                return result;
            }

            public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
                    Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, ref int categoryId,
                    HashSet<string> excludedFromResults)
            {
                // Collects the post code tokens using the UK length limits; categoryId is passed
                // by ref, so the call may change it.
                var postCodeTokens = PopulatePostCodeTokens(sortedTokensByCategory, PostCodeOutwardMaxLength,
                        PostCodeOutwardMinLength, PostCodeInwardLength, "UkAddressPostCode", "UkAddressMergedPostCode",
                        ref categoryId);
                // With no post codes and post codes not optional, no address can be anchored, so
                // an empty list is returned before any other work.
                if (!postCodeTokens.Any() && !((AddressSequenceMatcherBase)SequenceMatchers).OptionalPostCode)
                    return new List<TokenResult>();
                // Sorted by position only when windows will be used, because Process moves through
                // the post codes strictly forward.
                if (!((AddressSequenceMatcherBase)SequenceMatchers).OptionalPostCode)
                    postCodeTokens.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());
                var tokensToProcess = new List<ISequentialTokenPlus>();
                // Candidates come from both the text and category lookups; PurgeDuplicateTokens
                // then prunes the list, and it is also given excludedFromResults.
                PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokensToProcess, ref categoryId);
                PurgeDuplicateTokens(tokensToProcess, excludedFromResults);
                return Process(tokensToProcess, postCodeTokens);
            }

            /// <summary>
            /// ProcessTokens calls the overload below that takes post codes; this one-list override
            /// returns null.
            /// </summary>
            protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
            {
                return null;
            }

            protected List<TokenResult> Process(List<ISequentialTokenPlus> tokens, List<ISequentialTokenPlus> postCodeTokens)
            {
                var results = new List<TokenResult>();
                var rootMatcherTreeNode = SequenceMatchers.RootMatcherTreeNode;
                // Returns the empty list when there are no tokens or the matcher tree has no
                // children to try.
                if (tokens == null || tokens.Count <= 0 || rootMatcherTreeNode == null || rootMatcherTreeNode.Children.Count == 0)
                    return results;
                var criteria = new SearchCriteria(null, false, null, true, null);
                var context = new SearchContext();
                var currentPostCodeIndex = 0;
                List<ISequentialToken> tokenStartRange = null;
                // Window starts are computed only when post codes are required; otherwise
                // tokenStartRange stays null and every token is tried.
                if (!((AddressSequenceMatcherBase)SequenceMatchers).OptionalPostCode)
                    tokenStartRange = GetRangeTokens(postCodeTokens, MaxAddressLengthBeforePostCode);
                for (var index = 0; index < tokens.Count; ++index)
                {
                    var currentToken = tokens[index];
                    if (tokenStartRange != null && !IsTokenWithinRange(currentToken, tokenStartRange,
                            postCodeTokens, ref currentPostCodeIndex))
                    {
                        // Once index has passed the last post code, no later token can fall in a
                        // window, so the loop ends instead of checking the remaining tokens.
                        if (currentPostCodeIndex >= tokenStartRange.Count)
                            break;
                        continue;
                    }
                    // Tries the pattern tree from this token; a miss moves straight on to the next
                    // token.
                    var matchResults = MatcherTreeNode.FindMatch(rootMatcherTreeNode, currentToken, criteria, context, true);
                    if (null == matchResults || !matchResults.MatchFound)
                        continue;
                    // Each match becomes an Info result whose text joins the matched tokens, and
                    // those tokens are then tagged with MatcherCategories, the base categories
                    // plus UkAddress.
                    var current = new TokenResult(new List<IToken>(matchResults.Match), string.Empty,
                            TokenHelper.GetCombinedText(matchResults.Match), null, TokenResultSeverity.Info);
                    results.Add(current);
                    Token.AddCategory(matchResults.Match, MatcherCategories);
                    // index is reset to what GetNextStartingIndex returns for this match, and the
                    // loop's own ++index still runs after it.
                    index = matchResults.GetNextStartingIndex(tokens, index);
                }
                return results;
            }
        #endregion Overridden AddressMatcherBase implementation
    }
}
