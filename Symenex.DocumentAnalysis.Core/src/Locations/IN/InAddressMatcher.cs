/*
 * Finds address-like token sequences for the In* categories, accepting a sequence only when it
 * starts within a bounded stretch before an anchor token on the same line. BuildTriggers loads one
 * word list per In* category into the shared trigger tree. ProcessTokens collects candidate tokens
 * and anchors, strips anchor categories judged false, and hands both lists to the two-argument
 * Process. Process walks the candidates with a forward-only cursor over the position-sorted
 * anchors, tries the pattern tree at each candidate in range, and tags accepted matches. The
 * nested InAddressSequenceMatchers turns pattern element names into comparers, and the nested
 * comparer classes define the multi-token shapes those patterns use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;

namespace Symenex.DocumentAnalysis.Core.Locations.IN
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
	/// <summary>
	/// Supplies the base matcher with In*-specific categories, trigger lists and patterns, and
	/// replaces its token processing with the anchor-bounded pass below. The trigger tree, matcher
	/// set and lock are static, so every instance shares them.
	/// </summary>
	public class InAddressMatcher : AddressMatcherBase
    {
        #region Fields

        /// <summary>
        /// Handed to the base through ApplyGroupSequenceCategories. InPinCode3 is in the set, but
        /// InPinCode, InPinCode32 and InPinCode2 are not.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>
                                                                          {
                                                                              "InPinCode3", "InCountry", "InPostOffice", "InDivision",
                                                                              "InRegion",
                                                                              "InCity", "InCircle", "InDistrict", "InState",
                                                                              "InPoBox",
                                                                              "InUnit", "InFloor", "InStreetType",
                                                                              "InStreetDirection"
                                                                          };

        /// <summary>
        /// Read by PurgeFalseAnchors. A two-character InPinCode2 anchor keeps that category only
        /// when the nearest preceding Word token on its line carries one of these categories.
        /// </summary>
        private static string[] pinCode2CharactersTriggers = new[] { "InDistrict", "InCircle" };
        /// <summary>
        /// Any token with one of these categories is an anchor. GetPrecedingToken also stops
        /// walking back when it reaches one, so one anchor's search window never reaches past an
        /// earlier anchor on the same line.
        /// </summary>
        private static string[] anchorCategories = new[] { "InPinCode", "InPinCode3", "InPinCode32", "InPinCode2", "InDistrict", "InCircle", "InCity" };

        /// <summary>
        /// One lock object for the whole class, exposed to the base through LockingObject.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// The base categories plus InAddress. Process adds all of them to every token of an
        /// accepted match.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories) { "InAddress" };
        private const int PostCodeOutwardMaxLength = 4;
        private const int PostCodeOutwardMinLength = 2;
        private const int PostCodeInwardLength = 3;
        /// <summary>
        /// The number of non-punctuation tokens GetPrecedingToken walks back from each anchor to
        /// find where a match may start. The walk ends sooner at a line change, at the first token,
        /// or at another anchor.
        /// </summary>
        private const uint MaxAddressLengthBeforePostCode = 30;
        /// <summary>
        /// The word categories that AppartmentHouseLocationLocator accepts.
        /// </summary>
        private static readonly HashSet<string> AppartmentHouseLocationLocationDelimiters = new HashSet<string> {"MixedLettersAndDigits", "SingleLetter", "Integer"};
        /// <summary>
        /// Pattern element names that begin with one of these prefixes are paired, in
        /// TryGetCapitalizedFollowedByComparer, with the category expected after the capitalized
        /// text. No prefix is the start of another, so a name matches at most one prefix.
        /// </summary>
        private const string CapitalizedFollowedByDistrict = "CapitalizedFollowedByDistrict";
        private const string CapitalizedFollowedByState = "CapitalizedFollowedByState";
        private const string CapitalizedFollowedByCircle = "CapitalizedFollowedByCircle";
        private const string CapitalizedFollowedByOrdinal = "CapitalizedFollowedByOrdinal";
        private const string CapitalizedFollowedByCountry = "CapitalizedFollowedByCountry";
        private const string CapitalizedFollowedByCity = "CapitalizedFollowedByCity";
        private const string CapitalizedFollowedByPostOffice = "CapitalizedFollowedByPostOffice";
        private const string CapitalizedFollowedByStreetType = "CapitalizedFollowedByStreetType";
        private const string CapitalizedFollowedByPostCode = "CapitalizedFollowedByPostCode";

        /// <summary>
        /// Static, so one trigger tree serves all instances; the base reads and writes it through
        /// TextTriggers.
        /// </summary>
        private static TextTreeNode _textTriggers;
        /// <summary>
        /// Created on the first read of SequenceMatchers and then reused by every instance.
        /// </summary>
        private static InAddressSequenceMatchers _matchers;

        #endregion

        #region Constructor

        #endregion

        #region Properties

        /// <summary>
        /// Exposes GroupSequenceCategories to the base.
        /// </summary>
        protected override HashSet<string> ApplyGroupSequenceCategories
        {
            get { return GroupSequenceCategories; }
        }

        /// <summary>
        /// Lets the base synchronise on the class-wide lock.
        /// </summary>
        protected override object LockingObject
        {
            get { return Lock; }
        }

        /// <summary>
        /// Backs the base's trigger tree with the static field, so a tree built once stays for
        /// later instances.
        /// </summary>
        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        /// <summary>
        /// Process reads RootMatcherTreeNode through this property, so the first Process call
        /// builds the matcher set.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                if (_matchers == null)
                {
                    _matchers = new InAddressSequenceMatchers();
                }
                return _matchers;
            }
        }

        /// <summary>
        /// The categories Process stamps on matched tokens.
        /// </summary>
        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        #endregion

        #region Load Triggers

        /// <summary>
        /// Each call passes CacheVersion, a distinct list name, the shared Triggers, one source
        /// list and the categories to give its entries. Every list has its own name, so the names
        /// do not collide.
        /// </summary>
        protected override void BuildTriggers()
        {
            var categoriesToMerge = new HashSet<string> { "InCountry" };
            MergeTriggers(CacheVersion, "InAddressCountries", Triggers, Shared.InAddressCountries, categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InPinCode" };
            MergeTriggers(CacheVersion, "InAddressPinCodes", Triggers, Shared.InAddressPinCodes.GetPins(), categoriesToMerge);
            // Entries from GetPins3 get InPinCode as well as InPinCode3, so the post code
            // comparer, which tests InPinCode, also accepts them.
            categoriesToMerge = new HashSet<string> { "InPinCode", "InPinCode3" };
            MergeTriggers(CacheVersion, "InAddressPinCodes3", Triggers, Shared.InAddressPinCodes.GetPins3(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InPinCode32" };
            MergeTriggers(CacheVersion, "InAddressPinCodes32", Triggers, Shared.InAddressPinCodes.GetPins32(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InPinCode2" };
            MergeTriggers(CacheVersion, "InAddressPinCodes2", Triggers, Shared.InAddressPinCodes.GetPins2(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InPostOffice" };
            MergeTriggers(CacheVersion, "InAddressPostOffices", Triggers, Shared.InAddressPinCodes.GetPostOfices(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InDivision" };
            MergeTriggers(CacheVersion, "InAddressDivisions", Triggers, Shared.InAddressPinCodes.GetDivisions(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InRegion" };
            MergeTriggers(CacheVersion, "InAddressRegions", Triggers, Shared.InAddressPinCodes.GetRegions(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InCity" };
            MergeTriggers(CacheVersion, "InAddressCities", Triggers, Shared.InAddressPinCodes.GetCities(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InCircle" };
            MergeTriggers(CacheVersion, "InAddressCircles", Triggers, Shared.InAddressPinCodes.GetCircles(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InDistrict" };
            MergeTriggers(CacheVersion, "InAddressDistricts", Triggers, Shared.InAddressPinCodes.GetDistricts(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InState" };
            MergeTriggers(CacheVersion, "InAddressStates", Triggers, Shared.InAddressPinCodes.GetStates(), categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InPoBox" };
            MergeTriggers(CacheVersion, "InAddressPoBox", Triggers, Shared.InAddressPostBox, categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InUnit" };
            MergeTriggers(CacheVersion, "InAddressUnits", Triggers, Shared.InAddressUnits, categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InFloor" };
            MergeTriggers(CacheVersion, "InAddressFloors", Triggers, Shared.InAddressFloors, categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InStreetType" };
            MergeTriggers(CacheVersion, "InAddressStreetTypes", Triggers, Shared.InAddressStreetTypes, categoriesToMerge);
            categoriesToMerge = new HashSet<string> { "InStreetDirection" };
            MergeTriggers(CacheVersion, "InAddressStreetDirections", Triggers, Shared.InAddressStreetDirections, categoriesToMerge);
        }

        #endregion

        #region Capture Related

        /// <summary>
        /// Steps back from token until howFar tokens have been counted. A single-character
        /// punctuation token is stepped over but not counted, while an empty text counts. Example
        /// with howFar 2 and the preceding tokens "MG" "," "Road" before the start token: "Road"
        /// counts 1, "," counts 0, "MG" counts 2, so "MG" is returned. A null token returns null.
        /// </summary>
        private static ISequentialToken GetPrecedingToken(ISequentialToken token, uint howFar)
        {
            ISequentialToken result = token;
            if (result != null)
            {
                uint countToken = 0;
                while (countToken < howFar)
                {
                    // The walk stops before a missing, anchor or other-line token, so the result
                    // is always on the start token's line and never an earlier anchor.
                    if (result.Previous == null || result.Previous.HasCategory(anchorCategories) || result.LineNumber != result.Previous.LineNumber)
                    {
                        break;
                    }
                    if (string.IsNullOrEmpty(result.Previous.Text) || result.Previous.Text.Length > 1 || !char.IsPunctuation(result.Previous.Text[0]))
                    {
                        ++countToken;
                    }
                    result = result.Previous;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one start token per anchor at the same index, so startTokens[i] and the anchor
        /// list's [i] together bound one window.
        /// </summary>
        private static List<ISequentialToken> GetRangeTokens(List<ISequentialTokenPlus> tokens, uint range)
        {
            List<ISequentialToken> result = new List<ISequentialToken>(tokens.Count);
            foreach (ISequentialTokenPlus token in tokens)
            {
                result.Add(GetPrecedingToken(token, range));
            }
            return result;
        }

        /// <summary>
        /// index is a cursor shared by all calls from one Process pass. It only moves forward, past
        /// every anchor whose Id is not above token.Id. The token is in range when it sits before
        /// that anchor and at or after its start token. Example: anchors with Id 50 and 120, start
        /// tokens 35 and 110. Token 40 keeps index 0 and is in range. Token 60 moves index to 1 and
        /// fails, since 60 &lt; 110. Token 130 moves index to 2, past the end, and fails. An anchor
        /// never opens a match itself, because the cursor steps past it first.
        /// </summary>
        private static bool IsTokenWithinRange(ISequentialToken token, List<ISequentialToken> startTokens, List<ISequentialTokenPlus> endTokens, ref int index)
        {
            if (token == null)
            {
                return false;
            }
            bool result = false;
            while (index < endTokens.Count && token.Id >= endTokens[index].Id) ++index;
            // Here index points at the first anchor after the token, so the matching start token
            // is the lower bound.
            if (index < endTokens.Count && token.Id >= startTokens[index].Id)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The order matters. Anchors come from sortedTokensByText, PurgeFalseAnchors removes
        /// categories from some of them, and the RemoveAll then drops any anchor left with no
        /// anchor category. Only after that does the two-argument Process run.
        /// </summary>
        public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
            ref int categoryId, HashSet<string> excludedFromResults)
        {
            List<ISequentialTokenPlus> tokensToProcess = new List<ISequentialTokenPlus>();
            PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokensToProcess, ref categoryId);
            PurgeDuplicateTokens(tokensToProcess, excludedFromResults);
            List<ISequentialTokenPlus> anchorTokens = PopulateAnchorTokens(sortedTokensByText, anchorCategories);
            PurgeFalseAnchors(anchorTokens);
            // Must follow PurgeFalseAnchors, which only removes categories; without this line a
            // stripped token would still bound a window.
            anchorTokens.RemoveAll(anchor => !anchor.HasCategory(anchorCategories));
            return Process(tokensToProcess, anchorTokens);
        }

        /// <summary>
        /// Decisions are collected in listToDelete and applied only after the loop. This way every
        /// check in the loop, including the run scan in CheckForFirstAnchorsElement, sees the
        /// categories as they were. Only the listed category is removed from a token; its other
        /// categories stay.
        /// </summary>
        private static void PurgeFalseAnchors(List<ISequentialTokenPlus> anchorTokens)
        {
            Dictionary<string, List<ISequentialTokenPlus>> listToDelete = new Dictionary<string, List<ISequentialTokenPlus>>();
            foreach (ISequentialTokenPlus anchorToken in anchorTokens)
            {
                // A two-character InPinCode2 anchor is judged only by this rule. Because of the
                // else-if, the line-start rule never applies to it.
                if (anchorToken.Text.Length == 2 && anchorToken.HasCategory("InPinCode2"))
                {
                    if (!listToDelete.ContainsKey("InPinCode2"))
                    {
                        listToDelete["InPinCode2"] = new List<ISequentialTokenPlus>();
                    }
                    // Skips back over non-Word tokens such as numbers and punctuation to the
                    // nearest Word. Example: in "X District, 12", if "District" is the nearest
                    // Word and has InDistrict or InCircle, "12" keeps InPinCode2; otherwise it
                    // loses it.
                    ISequentialToken previous = anchorToken.Previous;
                    while (previous != null && !previous.HasCategory("Word")) previous = previous.Previous;
                    // No Word before the anchor, or a Word only on an earlier line, also removes
                    // InPinCode2.
                    if (previous == null || previous.LineNumber != anchorToken.LineNumber)
                    {
                        listToDelete["InPinCode2"].Add(anchorToken);
                    }
                    else if (!previous.HasCategory(pinCode2CharactersTriggers))
                    {
                        listToDelete["InPinCode2"].Add(anchorToken);
                    }
                }
                else if (anchorToken.Previous == null || anchorToken.Previous.LineNumber != anchorToken.LineNumber)
                {
                    // An anchor opening a line loses each anchor category it has. So do the
                    // same-line tokens right after it that share that category.
                    foreach (string anchorCategory in anchorCategories)
                    {
                        if (anchorToken.HasCategory(anchorCategory))
                        {
                            CheckForFirstAnchorsElement(listToDelete, anchorToken, anchorCategory);
                        }
                    }
                }
            }
            // Removal happens here, after every anchor has been judged.
            foreach (KeyValuePair<string, List<ISequentialTokenPlus>> keyValuePair in listToDelete)
            {
                foreach (ISequentialTokenPlus token in keyValuePair.Value)
                {
                    token.RemoveCategories(keyValuePair.Key);
                }
            }
        }

        /// <summary>
        /// Adds token and each following token on the same line that has anchorCategory, stopping
        /// at the first token without it. Next is cast with "as", so a Next that is not
        /// ISequentialTokenPlus ends the run.
        /// </summary>
        private static void CheckForFirstAnchorsElement(Dictionary<string, List<ISequentialTokenPlus>> listToDelete, ISequentialTokenPlus token, string anchorCategory)
        {
            if (!listToDelete.ContainsKey(anchorCategory))
            {
                listToDelete[anchorCategory] = new List<ISequentialTokenPlus>();
            }
            for (ISequentialTokenPlus localToken = token; localToken != null && localToken.HasCategory(anchorCategory) && token.LineNumber == localToken.LineNumber; localToken = localToken.Next as ISequentialTokenPlus)
            {
                listToDelete[anchorCategory].Add(localToken);
            }
        }

        /// <summary>
        /// Returns null. The matching pass is the two-argument overload, which ProcessTokens calls.
        /// </summary>
        protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            return null;
        }

        /// <summary>
        /// Flattens every token list in the dictionary and keeps tokens with any of the given
        /// categories. The parameter hides the static field of the same name. The result follows
        /// dictionary order, not document order, which is why Process sorts it. A null or empty
        /// dictionary gives an empty list.
        /// </summary>
        protected List<ISequentialTokenPlus> PopulateAnchorTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, string[] anchorCategories)
        {
            List<ISequentialTokenPlus> result = new List<ISequentialTokenPlus>();
            if (sortedTokensByText == null || sortedTokensByText.Count == 0)
            {
                return result;
            }
            foreach (KeyValuePair<string, List<ISequentialTokenPlus>> keyValuePair in sortedTokensByText)
            {
                foreach (ISequentialTokenPlus token in keyValuePair.Value)
                {
                    if (token.HasCategory(anchorCategories))
                    {
                        result.Add(token);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// postCodeTokens holds the anchors, not only post codes. The result is empty when there
        /// are no tokens or the pattern tree has no children.
        /// </summary>
        protected List<TokenResult> Process(List<ISequentialTokenPlus> tokens, List<ISequentialTokenPlus> postCodeTokens)
        {
            List<TokenResult> results = new List<TokenResult>();
            MatcherTreeNode root = SequenceMatchers.RootMatcherTreeNode;
            if (tokens == null || tokens.Count <= 0 || root == null || root.Children.Count == 0)
            {
                return results;
            }
            // One criteria object and one context object are reused for every FindMatch call in
            // this pass.
            SearchCriteria searchCriteria = new SearchCriteria();
            SearchContext searchContext = new SearchContext();
            int index = 0;
            // Sorting by position gives the forward-only cursor in IsTokenWithinRange ascending
            // anchors. Without it, windows would be skipped.
            if (postCodeTokens != null) postCodeTokens.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());
            // The start tokens are built after sorting, so each index still pairs a start token
            // with its anchor.
            List<ISequentialToken> startingTokens = GetRangeTokens(postCodeTokens, MaxAddressLengthBeforePostCode);
            for (int a = 0; a < tokens.Count; ++a)
            {
                ISequentialTokenPlus token = tokens[a];
                // Tokens are expected in ascending Id order. Because the cursor never moves back,
                // a token that comes after a later one is judged against a later anchor.
                if (!IsTokenWithinRange(token, startingTokens, postCodeTokens, ref index))
                {
                    // Once the cursor has passed the last anchor, no later token can be in range,
                    // so the loop ends instead of skipping the rest one by one.
                    if (index >= startingTokens.Count)
                    {
                        break;
                    }
                    continue;
                }
                // The whole pattern tree is tried from this token; without a match, the next
                // candidate token is tried.
                SearchResults searchResults = MatcherTreeNode.FindMatch(root, token, searchCriteria, searchContext, true);
                if (searchResults == null || !searchResults.MatchFound)
                {
                    continue;
                }
                // A match made only of numbers, punctuation or prepositions is dropped. At least
                // one Word token that is not a Preposition must be in it.
                bool gotWord = false;
                foreach (ISequentialToken tok in searchResults.Match)
                {
                    if (tok.HasCategory("Word") && !tok.HasCategory("Preposition"))
                    {
                        gotWord = true;
                        break;
                    }
                }
                if (gotWord)
                {
                    // The result holds the matched tokens, an empty string, their texts joined by
                    // single spaces, no further data and Info severity.
                    TokenResult tokenResult = new TokenResult(new List<IToken>(searchResults.Match), string.Empty, TokenHelper.GetCombinedText(searchResults.Match, " ", null), null, TokenResultSeverity.Info);
                    results.Add(tokenResult);
                    Token.AddCategory(searchResults.Match, MatcherCategories);
                    // The loop's own ++a runs after this, so scanning resumes after the index the
                    // match returns instead of starting again inside the accepted match.
                    a = searchResults.GetNextStartingIndex(tokens, a);
                }
            }
            return results;
        }

        #endregion

        #region Sequence Matchers

        /// <summary>
        /// Resolves each pattern element of Shared.InAddressPatterns to a comparer. Names the In*
        /// code handles are resolved here and the rest go to AddressSequenceMatcherBase.
        /// </summary>
        private class InAddressSequenceMatchers : AddressSequenceMatcherBase
        {
            #region Properties

            protected override IEnumerable<string> Patterns
            {
                get { return Shared.InAddressPatterns; }
            }

            /// <summary>
            /// Passed on to every CapitalizedFollowedBy comparer built in
            /// TryGetCapitalizedFollowedByComparer.
            /// </summary>
            protected override bool AllowPrepositionsWithCapitalized
            {
                get { return true; }
            }

            #endregion

            #region Comparers

            protected override ITokenComparerPlus GetCountryComparer()
            {
                return new CategorySequenceComparer("InCountry");
            }

            protected override ITokenComparerPlus GetCityComparer()
            {
                return new CategorySequenceComparer(GetCityComparerCategory());
            }

            protected override string GetCityComparerCategory()
            {
                return "InCity";
            }

            /// <summary>
            /// The post code comparer tests InPinCode. It refuses a pin glued to a hyphen that is
            /// itself glued to the word before (see
            /// CategorySequenceComparerNotPreseededWithHyphon).
            /// </summary>
            protected override ITokenComparerPlus GetPostCodeComparer()
            {
                return new CategorySequenceComparerNotPreseededWithHyphon("InPinCode");
            }

            protected override ITokenComparerPlus GetStateComparer()
            {
                return new CategorySequenceComparer("InState");
            }

            protected override ITokenComparerPlus GetPoBoxComparer()
            {
                return new CategorySequenceComparer("InPoBox");
            }

            protected override ITokenComparerPlus GetFloorComparer()
            {
                return new CategorySequenceComparer("InFloor");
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
                return "InUnit";
            }

            protected override string GetStreetTypeComparerCategory()
            {
                return "InStreetType";
            }

            protected override string GetStreetDirectionComparerCategory()
            {
                return "InStreetDirection";
            }

            /// <summary>
            /// Not overrides. These feed the District, State and Circle entries of
            /// TryGetCapitalizedFollowedByComparer.
            /// </summary>
            protected string GetDistrictComparerCategory()
            {
                return "InDistrict";
            }

            protected string GetStateComparerCategory()
            {
                return "InState";
            }

            protected string GetCircleComparerCategory()
            {
                return "InCircle";
            }

            /// <summary>
            /// Checks run in a fixed order, and the first hit wins. All but the
            /// CapitalizedFollowedBy step compare the whole name. So "FreeTextWithNumbersPinCode"
            /// and "FreeTextWithNumbersPinCodeSix" never shadow each other, and plain "Capitalized"
            /// reaches its own check because it does not start with any CapitalizedFollowedBy
            /// prefix.
            /// </summary>
            protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
            {
                string text = patternToken.Text;
                // District, PostOffice and Circle use CreateCapitalizedCategoryComparer, so their
                // category is tied to Capitalized.
                if (IsPattern(text, "District"))
                {
                    return CreateCapitalizedCategoryComparer("InDistrict");
                }
                if (IsPattern(text, "PostCode2"))
                {
                    return new CategorySequenceComparer("InPinCode2");
                }
                // PostCode3 maps to InPinCode32, not InPinCode3. InPinCode3 is reached through
                // InPinCode, which BuildTriggers also gives to the GetPins3 entries.
                if (IsPattern(text, "PostCode3"))
                {
                    return new CategorySequenceComparer("InPinCode32");
                }
                if (IsPattern(text, "PostOffice"))
                {
                    return CreateCapitalizedCategoryComparer("InPostOffice");
                }
                if (IsPattern(text, "Circle"))
                {
                    return CreateCapitalizedCategoryComparer("InCircle");
                }
                // Prefix test: any name starting with a CapitalizedFollowedBy prefix is handled
                // here, with the full name passed on.
                ITokenComparerPlus capitalizedFollowedByComparer;
                if (TryGetCapitalizedFollowedByComparer(text, comparerCount, out capitalizedFollowedByComparer))
                {
                    return capitalizedFollowedByComparer;
                }
                if (IsPattern(text, "AppartmentHouseLocationLocator"))
                {
                    return new AppartmentHouseLocationLocator(false);
                }
                if (IsPattern(text, "FreeTextWithNumbersPinCode"))
                {
                    return new FreeTextWithNumbersPinCode(false);
                }
                if (IsPattern(text, "FreeTextWithNumbersPinCodeSix"))
                {
                    return new FreeTextWithNumbersPinCodeSix(false);
                }
                if (IsPattern(text, "FreeTextWithNumbersDistrict"))
                {
                    return new FreeTextWithNumbersDistrict(false);
                }
                if (IsPattern(text, "FreeTextWithNumbersCircle"))
                {
                    return new FreeTextWithNumbersCircle(false);
                }
                if (IsPattern(text, "FreeTextInteger"))
                {
                    return new FreeTextInteger(false);
                }
                if (IsPattern(text, "Upper"))
                {
                    return new TokenComparerPlus(false, new[] { "Uppercase" }, false);
                }
                if (IsPattern(text, "Capitalized"))
                {
                    return new TokenComparerPlus(false, new[] { "Capitalized" }, false);
                }
                if (IsPattern(text, "NumberRanges"))
                {
                    return new NumberRanges(false);
                }
                if (IsPattern(text, "FreeTextWithNumbersCity"))
                {
                    return new FreeTextWithNumbersCity(false);
                }
                if (IsPattern(text, "NumberIndicator"))
                {
                    return new NumberIndicator();
                }
                if (IsPattern(text, "HyphenatedCapitalizedLowercase"))
                {
                    return new HyphenatedCapitalizedLowercase();
                }
                if (IsPattern(text, "Co"))
                {
                    return new Co(false);
                }
                // Unknown names, including the generic Country, City, State and PoBox elements,
                // are left to the base, which uses the overrides above.
                return base.GetComparer(patternToken, comparerCount);
            }

            #endregion

            #region Helpers

            /// <summary>
            /// Whole-string, ordinal, case-insensitive equality: "district" matches "District", but
            /// "DistrictX" does not.
            /// </summary>
            private static bool IsPattern(string text, string patternName)
            {
                return string.Compare(text, patternName, StringComparison.OrdinalIgnoreCase) == 0;
            }

            /// <summary>
            /// Builds a category sequence comparer whose EnforcedCategories pairs the category with
            /// Capitalized.
            /// </summary>
            private static ITokenComparerPlus CreateCapitalizedCategoryComparer(string category)
            {
                return new CategorySequenceComparer(category)
                       {
                           EnforcedCategories = new Dictionary<string, HashSet<string>> { { category, new HashSet<string> { "Capitalized" } } }
                       };
            }

            /// <summary>
            /// The pair array is rebuilt on each call. Since no prefix starts another, the first
            /// hit is the only possible hit. comparer is null when false is returned.
            /// </summary>
            private bool TryGetCapitalizedFollowedByComparer(string text, int comparerCount, out ITokenComparerPlus comparer)
            {
                KeyValuePair<string, string>[] prefixCategories = new[]
                                                                  {
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByDistrict, GetDistrictComparerCategory()),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByState, GetStateComparerCategory()),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByCircle, GetCircleComparerCategory()),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByOrdinal, "OrdinalNumber"),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByCountry, "InCountry"),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByCity, "InCity"),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByPostOffice, "InPostOffice"),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByStreetType, "InStreetType"),
                                                                      new KeyValuePair<string, string>(CapitalizedFollowedByPostCode, "InPinCode")
                                                                  };
                foreach (KeyValuePair<string, string> prefixCategory in prefixCategories)
                {
                    if (text.StartsWith(prefixCategory.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The base builder gets the full element name, the matched prefix, the
                        // category expected after the capitalized text, both preposition flags and
                        // comparerCount.
                        comparer = GetCapitalizedFollowedByComparer(text, prefixCategory.Key, prefixCategory.Value, AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
                        return true;
                    }
                }
                comparer = null;
                return false;
            }

            #endregion
        }

        #endregion

        #region FalseTextInText

        /// <summary>
        /// Groups tokens whose main type is MixedLettersAndDigits, SingleLetter or Integer, but not
        /// OrdinalNumber or Lowercase, joined by "/" or hyphens. The comparers are static and
        /// shared by every instance.
        /// </summary>
        internal class AppartmentHouseLocationLocator : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static AppartmentHouseLocationLocator()
            {
                // Unlike the sibling classes, this CommaTextComparer holds "/" and not ",".
                CommaTextComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(InAddressMatcher.AppartmentHouseLocationLocationDelimiters, false);
                WordComparer.NotCategories = new HashSet<string>{"OrdinalNumber", "Lowercase"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
            }

            internal AppartmentHouseLocationLocator(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Word tokens may be capitalized, uppercase, numeric, mixed, hyphenated, single letters,
        /// prepositions, phone numbers, or carry InStreetType, InPostOffice, InCity or InDistrict.
        /// Any InPinCode or InPinCode2 token is excluded, and tokens are joined by commas or
        /// hyphens.
        /// </summary>
        internal class FreeTextWithNumbersPinCode : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextWithNumbersPinCode()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MathNumber", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "PhoneNumber", "InStreetType", "InPostOffice", "InCity", "InDistrict" });
                // This is the only difference from FreeTextWithNumbersPinCodeSix, which excludes
                // InPinCode but not InPinCode2.
                WordComparer.NotCategories = new HashSet<string>{"InPinCode", "InPinCode2"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                // A SingleLetter token is tied to Uppercase here, as in every FreeText comparer
                // below.
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>>{{"SingleLetter", new HashSet<string>{"Uppercase"}}};
            }

            internal FreeTextWithNumbersPinCode(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Same word list and separators as FreeTextWithNumbersPinCode, but only InPinCode is
        /// excluded. So a two-character InPinCode2 token can still be part of the free text.
        /// </summary>
        internal class FreeTextWithNumbersPinCodeSix : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextWithNumbersPinCodeSix()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MathNumber", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "PhoneNumber", "InStreetType", "InPostOffice", "InCity", "InDistrict" });
                WordComparer.NotCategories = new HashSet<string>{"InPinCode"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>>{{"SingleLetter", new HashSet<string>{"Uppercase"}}};
            }

            internal FreeTextWithNumbersPinCodeSix(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Drops InPostOffice, InCity and InDistrict from the accepted word types and excludes
        /// InDistrict, so the district token is not swallowed by the free text before it.
        /// </summary>
        internal class FreeTextWithNumbersDistrict : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextWithNumbersDistrict()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MathNumber", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "PhoneNumber", "InStreetType" });
                WordComparer.NotCategories = new HashSet<string>{"InDistrict"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>>{{"SingleLetter", new HashSet<string>{"Uppercase"}}};
            }

            internal FreeTextWithNumbersDistrict(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Same word list as FreeTextWithNumbersDistrict, but InCircle is the excluded category.
        /// </summary>
        internal class FreeTextWithNumbersCircle : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextWithNumbersCircle()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MathNumber", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "PhoneNumber", "InStreetType" });
                WordComparer.NotCategories = new HashSet<string>{"InCircle"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>> { { "SingleLetter", new HashSet<string> { "Uppercase" } } };
            }

            internal FreeTextWithNumbersCircle(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// A narrower word list, with no MathNumber, PhoneNumber or In* categories, and Integer
        /// tokens excluded.
        /// </summary>
        internal class FreeTextInteger : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextInteger()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition" });
                WordComparer.NotCategories = new HashSet<string>{"Integer"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>>{{"SingleLetter", new HashSet<string>{"Uppercase"}}};
            }

            internal FreeTextInteger(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Integer or PhoneNumber tokens joined by "from", "to", "/", a hyphen, "and" or "&amp;".
        /// Each connector is compared case-insensitively.
        /// </summary>
        internal class NumberRanges : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus FromComparer;
            private static readonly TokenComparerPlus ToComparer;
            private static readonly TokenComparerPlus AndComparer;
            private static readonly TokenComparerPlus AndSpecialComparer;
            private static readonly TokenComparerPlus SlashComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            private static readonly TokenComparerPlus NumberComparer;
            #endregion

            #region Constructors

            static NumberRanges()
            {
                FromComparer = new TokenComparerPlus("from", StringComparison.OrdinalIgnoreCase, false, false);
                ToComparer = new TokenComparerPlus("to", StringComparison.OrdinalIgnoreCase, false, false);
                AndComparer = new TokenComparerPlus("and", StringComparison.OrdinalIgnoreCase, false, false);
                AndSpecialComparer = new TokenComparerPlus("&", StringComparison.OrdinalIgnoreCase, false, false);
                SlashComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, false, false);
                HyphonComparer = new TokenComparerPlus(false, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                NumberComparer = new TokenComparerPlus(false, new[] { "Integer", "PhoneNumber" });
            }

            internal NumberRanges(bool optional)
                : base(NumberComparer, new List<ITokenComparerPlus> { FromComparer, ToComparer, SlashComparer, HyphonComparer, AndComparer, AndSpecialComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Accepts InStreetType but not PhoneNumber, InPostOffice, InCity or InDistrict, and
        /// excludes InCity.
        /// </summary>
        internal class FreeTextWithNumbersCity : GroupedTypeComparer
        {
            #region Fields

            private static readonly TokenComparerPlus CommaTextComparer;
            private static readonly TokenComparerPlus WordComparer;
            private static readonly TokenComparerPlus HyphonComparer;
            #endregion

            #region Constructors

            static FreeTextWithNumbersCity()
            {
                CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
                WordComparer = new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MathNumber", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "InStreetType" });
                WordComparer.NotCategories = new HashSet<string>{"InCity"};
                HyphonComparer = new TokenComparerPlus(true, false, false, false, Symenex.DocumentAnalysis.Core.Common.Characters.Hyphens.ToArray());
                WordComparer.EnforcedCategories = new Dictionary<string, HashSet<string>>{{"SingleLetter", new HashSet<string>{"Uppercase"}}};
            }

            internal FreeTextWithNumbersCity(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }

            #endregion
        }

        /// <summary>
        /// Matches a Capitalized token, a hyphen and a Lowercase token. EqualsPlus chooses the part
        /// to test from the number of results already pushed in the search context.
        /// </summary>
        internal class HyphenatedCapitalizedLowercase : CustomComparerBase
        {
            #region Fields

            private static readonly HashSet<string> Separators = new HashSet<string>(StringHelper.HyphenStrings);
            private static readonly HashSet<string> FirstPartCategories = new HashSet<string> { "Capitalized" };
            private static readonly HashSet<string> SecondPartCategories = new HashSet<string> { "Lowercase" };
            /// <summary>
            /// Given out only once the first part has matched, with Separators as its token set.
            /// </summary>
            private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, false, true, Separators);
            #endregion

            #region Constructor

            public HyphenatedCapitalizedLowercase()
                : base(FirstPartCategories, true)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Starts from the base text with optional marking ignored, appends the three criteria
            /// sets tagged HPFC, SEP and HPSC, and then applies optional formatting as asked.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                StringBuilder resultBuilder = new StringBuilder(base.ToString(true));
                TokenComparer.GetCriteria(resultBuilder, FirstPartCategories, "HPFC", false);
                TokenComparer.GetCriteria(resultBuilder, Separators, "SEP", false);
                TokenComparer.GetCriteria(resultBuilder, SecondPartCategories, "HPSC", false);
                return base.ApplyOptionalFormattingIfRequired(resultBuilder, ignoreOptional);
            }

            public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
            {
                if (GetResultsCount(searchContext) > 0)
                {
                    return TokenSelectCriteria;
                }
                return null;
            }

            /// <summary>
            /// A hook run after each part's own test. An override may change that part's result;
            /// this one keeps it.
            /// </summary>
            protected virtual CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                return initialResult;
            }

            /// <summary>
            /// Traced for "Abc-def": "Abc" is Capitalized at count 0, giving PartialMatch. "-" is a
            /// separator at count 1, giving PartialMatch. "def" is Lowercase at count 2, giving
            /// FullMatch. At a count above 2, no case applies and NoMatch is returned.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                CompareResult returnValue = CompareResult.NoMatch;
                switch (GetResultsCount(searchContext))
                {
                    // A first token that is not Capitalized gives NoMatch unless the hook changes
                    // it.
                    case 0:
                        if (token.HasCategory(FirstPartCategories))
                        {
                            returnValue = CompareResult.PartialMatch;
                        }
                        returnValue = PartsAdditionalProcessing(searchContext, token, returnValue);
                        break;
                    // A Lowercase token straight after a hyphen also completes at count 1, so the
                    // match ends whether or not the hyphen was recorded as its own result.
                    case 1:
                        if (Separators.Contains(token.Text))
                        {
                            returnValue = CompareResult.PartialMatch;
                        }
                        else if (token.HasCategory(SecondPartCategories) && token.Previous != null && Separators.Contains(token.Previous.Text))
                        {
                            returnValue = CompareResult.FullMatch;
                        }
                        returnValue = PartsAdditionalProcessing(searchContext, token, returnValue);
                        if (returnValue == CompareResult.FullMatch)
                        {
                            // On the final part, the earlier PartialMatch results are rewritten to NoMatch.
                            // This follows the base class's convention for closing a multi-token
                            // match.
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        }
                        break;
                    // At count 2, only the Lowercase test is made; the separator was already
                    // checked at count 1.
                    case 2:
                        if (token.HasCategory(SecondPartCategories))
                        {
                            returnValue = CompareResult.FullMatch;
                        }
                        returnValue = PartsAdditionalProcessing(searchContext, token, returnValue);
                        if (returnValue == CompareResult.FullMatch)
                        {
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        }
                        break;
                }
                // The result is recorded for the next call, unless PushResultIfMatch skips it.
                PushResultIfMatch(searchContext, returnValue);
                return returnValue;
            }

            #endregion
        }

        /// <summary>
        /// Matches one token that is "No", "N" or "No.", compared case-insensitively.
        /// </summary>
        internal class NumberIndicator : AnySingleTokenComparer
        {
            #region Fields

            private static readonly List<ITokenComparerPlus> Comparers= new List<ITokenComparerPlus> { new TokenComparerPlus("No", StringComparison.OrdinalIgnoreCase, false, false), new TokenComparerPlus("N", StringComparison.OrdinalIgnoreCase, false, false), new TokenComparerPlus("No.", StringComparison.OrdinalIgnoreCase, false, false) };
            #endregion

            #region Constructor

            public NumberIndicator()
                : base(Comparers, false)
            {
            }

            #endregion
        }

        /// <summary>
        /// Matches "C", slash and "O" in order.
        /// </summary>
        internal class Co : GroupComparer
        {
            #region Fields

            /// <summary>
            /// Each part is compared with OrdinalIgnoreCase, so lower-case "c" and "o" fit as well.
            /// </summary>
            private static readonly TokenComparerPlus CComparer = new TokenComparerPlus("C", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus CSlashComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, true, false);
            private static readonly TokenComparerPlus OComparer = new TokenComparerPlus("O", StringComparison.OrdinalIgnoreCase, false, false);
            #endregion

            #region Constructor

            public Co(bool optional)
                : base(new List<ITokenComparerPlus> { CComparer, CSlashComparer, OComparer }, optional)
            {
            }

            #endregion
        }

        #region Romanians

        /// <summary>
        /// A category sequence comparer that refuses a first token written right after a hyphen,
        /// with no whitespace before either of them. Only GetPostCodeComparer uses it, with
        /// InPinCode.
        /// </summary>
        internal class CategorySequenceComparerNotPreseededWithHyphon : CategorySequenceComparer
        {
            #region Constructor

            public CategorySequenceComparerNotPreseededWithHyphon(string category)
                : base(category)
            {
            }

            #endregion

            #region Methods

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                CompareResult result = base.EqualsPlus(searchContext, token);
                // The count is read after the base call, so 1 means this token was the first one
                // accepted. Example: in "word-<pin>", the pin is refused. In "word -<pin>" or
                // "word- <pin>", whitespace breaks the condition, and the pin is kept.
                if (result == CompareResult.FullMatch && GetResultsCount(searchContext) == 1 && token.Previous != null && Symenex.Common.StringHelper.HyphenStrings.Contains(token.Previous.Text)
                    && !token.HasWhiteSpaceBefore && !token.Previous.HasWhiteSpaceBefore)
                {
                    // ReleaseResult undoes the result the base recorded, so the refused token
                    // leaves nothing in the search context.
                    result=CompareResult.NoMatch;
                    ReleaseResult(searchContext);
                }
                return result;
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
