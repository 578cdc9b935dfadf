/*
 * Finds address-like token sequences by matching configured patterns, normally only within windows
 * that lead up to anchor tokens tagged as street type, unit, floor or street direction.
 * ProcessTokens gathers the candidate tokens and the anchors. It strips anchor categories from
 * anchors that open a line and builds one window start per remaining anchor by walking back up to
 * 30 non-punctuation tokens. It then runs the pattern tree from each candidate inside a window, or
 * from every candidate when the sequence matcher reports the post code as optional. The nested
 * sequence matcher turns pattern token names into comparer objects, and the nested comparer
 * classes recognise small token shapes such as number ranges, hyphenated pairs and number
 * indicators. The trigger tree, the lock object and the sequence matcher are static, so every
 * instance of the matcher shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.ALIKE
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Address matcher built on the ALike categories. It replaces the base single-list Process with
    /// an anchor-windowed pass driven from ProcessTokens.
    /// </summary>
    public class ALikeAddressMatcher : AddressMatcherBase
    {
        /// <summary>
        /// Pattern-to-comparer table for ALike addresses: pattern texts come from
        /// Shared.ALikeAddressPatterns, and any name not recognised here falls through to the base
        /// GetComparer.
        /// </summary>
        private class ALikeSequenceMatchers : AddressSequenceMatcherBase
        {
            protected override IEnumerable<string> Patterns => Shared.ALikeAddressPatterns;
            /// <summary>
            /// The floor and street-direction comparers are category-sequence comparers, so they
            /// can cover more than one token, while the street-type comparer is a plain
            /// TokenComparerPlus over its category.
            /// </summary>
            protected override ITokenComparerPlus GetFloorComparer()
            {
                return new CategorySequenceComparer("ALikeFloor");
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
                return "ALikeUnit";
            }
            protected override string GetStreetTypeComparerCategory()
            {
                return "ALikeStreetType";
            }
            protected override string GetStreetDirectionComparerCategory()
            {
                return "ALikeStreetDirection";
            }
            /// <summary>
            /// Passed as the allow-prepositions flag to each CapitalizedFollowedBy comparer that
            /// GetComparer builds.
            /// </summary>
            protected override bool AllowPrepositionsWithCapitalized => true;
            /// <summary>
            /// The tests run in order and the first hit wins. Prefix tests let a pattern name carry
            /// a suffix after the constant, which the helper receives through the full pattern
            /// text. Exact-name tests ignore case, so "upper" and "Upper" give the same comparer.
            /// </summary>
            protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
            {
                // Each CapitalizedFollowedBy prefix hands the full pattern text, the matched
                // prefix and a category name to GetCapitalizedFollowedByComparer. The ordinal
                // prefix passes "OrdinalNumber" and the other four pass "ALikeStreetType".
                if (patternToken.Text.StartsWith(CapitalizedFollowedByOrdinal, StringComparison.OrdinalIgnoreCase))
                    return GetCapitalizedFollowedByComparer(patternToken.Text, CapitalizedFollowedByOrdinal,
                        "OrdinalNumber", AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized,
                        comparerCount);
                if (patternToken.Text.StartsWith(CapitalizedFollowedByFloor, StringComparison.OrdinalIgnoreCase))
                    return GetCapitalizedFollowedByComparer(patternToken.Text, CapitalizedFollowedByFloor,
                        "ALikeStreetType",
                        AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
                if (patternToken.Text.StartsWith(CapitalizedFollowedByStreetDirection, StringComparison.OrdinalIgnoreCase))
                    return GetCapitalizedFollowedByComparer(patternToken.Text, CapitalizedFollowedByStreetDirection,
                        "ALikeStreetType",
                        AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
                if (patternToken.Text.StartsWith(CapitalizedFollowedByStreetType, StringComparison.OrdinalIgnoreCase))
                    return GetCapitalizedFollowedByComparer(patternToken.Text, CapitalizedFollowedByStreetType,
                        "ALikeStreetType",
                        AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
                if (patternToken.Text.StartsWith(CapitalizedFollowedByUnit, StringComparison.OrdinalIgnoreCase))
                    return GetCapitalizedFollowedByComparer(patternToken.Text, CapitalizedFollowedByUnit,
                        "ALikeStreetType",
                        AllowPrepositionsWithCapitalized, AllowFrenchPrepositionsWithCapitalized, comparerCount);
                // Exact name only; builds a required (non-optional)
                // AppartmentHouseLocationLocator.
                if (string.Compare(patternToken.Text, "AppartmentHouseLocationLocator",
                        StringComparison.OrdinalIgnoreCase) == 0)
                    return new AppartmentHouseLocationLocator(false);
                // A FreeTextWithNumbers name may end in a number, for example
                // FreeTextWithNumbersFloor3, which GetStartAndFollowedByTimesComparer reads as the
                // repeat count.
                if (patternToken.Text.StartsWith(FreeTextWithNumbersFloor, StringComparison.OrdinalIgnoreCase))
                    return GetFreeTextWithNumbersFloor(patternToken.Text);
                if (patternToken.Text.StartsWith(FreeTextWithNumbersStreetDirection, StringComparison.OrdinalIgnoreCase))
                    return GetFreeTextWithNumbersStreetDirection(patternToken.Text);
                if (patternToken.Text.StartsWith(FreeTextWithNumbersStreetType, StringComparison.OrdinalIgnoreCase))
                    return GetFreeTextWithNumbersStreetType(patternToken.Text);
                // FreeTextWithNumbersUnitType also starts with FreeTextWithNumbersUnit, so this
                // test has to exclude it. Without the second condition, a name such as
                // FreeTextWithNumbersUnitType3 would get an ALikeUnit follower instead of an
                // ALikeUnitType one.
                if (patternToken.Text.StartsWith(FreeTextWithNumbersUnit, StringComparison.OrdinalIgnoreCase)
                    && !patternToken.Text.StartsWith(FreeTextWithNumbersUnitType, StringComparison.OrdinalIgnoreCase))
                    return GetFreeTextWithNumbersUnit(patternToken.Text);
                if (patternToken.Text.StartsWith(FreeTextWithNumbersUnitType, StringComparison.OrdinalIgnoreCase))
                    return GetFreeTextWithNumbersUnitType(patternToken.Text);
                if (string.Compare(patternToken.Text, "FreeTextInteger", StringComparison.OrdinalIgnoreCase) == 0)
                    return new FreeTextInteger(false);
                if (string.Compare(patternToken.Text, "Upper", StringComparison.OrdinalIgnoreCase) == 0)
                    return new TokenComparerPlus(false, new[] { "Uppercase" }, false);
                if (string.Compare(patternToken.Text, "Capitalized", StringComparison.OrdinalIgnoreCase) == 0)
                    return new TokenComparerPlus(false, new[] { "Capitalized" }, false);
                if (string.Compare(patternToken.Text, "NumberRanges", StringComparison.OrdinalIgnoreCase) == 0)
                    return new NumberRanges(false);
                if (string.Compare(patternToken.Text, "HyphenatedNumbers", StringComparison.OrdinalIgnoreCase) == 0)
                    return new HyphenatedNumbers();
                if (string.Compare(patternToken.Text, "NumberIndicator", StringComparison.OrdinalIgnoreCase) == 0)
                    return new NumberIndicator();
                if (string.Compare(patternToken.Text, "HyphenatedCapitalizedLowercase", StringComparison.OrdinalIgnoreCase) == 0)
                    return new HyphenatedCapitalizedLowercase();
                if (string.Compare(patternToken.Text, "Co", StringComparison.OrdinalIgnoreCase) == 0)
                    return new Co(false);
                if (string.Compare(patternToken.Text, "UnitType", StringComparison.OrdinalIgnoreCase) == 0)
                    return new TokenComparerPlus(false, new[] { "ALikeUnitType" }, false);
                // AlphaNumeric accepts a token in any of eight categories. Unlike the default
                // start comparer of GetStartAndFollowedByTimesComparer, it enforces no category
                // pairs and has no Preposition entry.
                if (string.Compare(patternToken.Text, "AlphaNumeric", StringComparison.OrdinalIgnoreCase) == 0)
                    return new TokenComparerPlus(false, new [] {"Capitalized", "Uppercase", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "OrdinalNumber", "CardinalNumber", "Integer" }, false);
                if (string.Compare(patternToken.Text, "PersonsName", StringComparison.OrdinalIgnoreCase) == 0)
                    return new TokenComparerPlus(false, "PersonsName", Optional);
                return base.GetComparer(patternToken, comparerCount);
            }
        }
        /// <summary>
        /// Number of non-punctuation tokens GetPrecedingToken walks back from each anchor to find
        /// where that anchor's window starts.
        /// </summary>
        private const uint MaxAddressLengthBeforeAnchor = 30;
        private const string CapitalizedFollowedByStreetDirection = "CapitalizedFollowedByStreetDirection";
        private const string CapitalizedFollowedByStreetType = "CapitalizedFollowedByStreetType";
        private const string CapitalizedFollowedByUnit = "CapitalizedFollowedByUnit";
        private const string CapitalizedFollowedByFloor = "CapitalizedFollowedByFloor";
        private const string CapitalizedFollowedByOrdinal = "CapitalizedFollowedByOrdinal";
        private const string FreeTextWithNumbersStreetDirection = "FreeTextWithNumbersStreetDirection";
        private const string FreeTextWithNumbersStreetType = "FreeTextWithNumbersStreetType";
        private const string FreeTextWithNumbersUnit = "FreeTextWithNumbersUnit";
        private const string FreeTextWithNumbersUnitType = "FreeTextWithNumbersUnitType";
        private const string FreeTextWithNumbersFloor = "FreeTextWithNumbersFloor";
        private const int MIN_TEXT_LENGTH = 2;
        /// <summary>
        /// Each FreeTextWithNumbers helper pairs its own prefix constant with a single follower
        /// comparer for one ALike category. A pattern text that does not start with that prefix
        /// therefore yields null.
        /// </summary>
        internal static ITokenComparerPlus GetFreeTextWithNumbersFloor(string patternText)
        {
            var followingComparer = new TokenComparerPlus("ALikeFloor", false);
            return GetStartAndFollowedByTimesComparer(FreeTextWithNumbersFloor, patternText, followingComparer);
        }
        internal static ITokenComparerPlus GetFreeTextWithNumbersStreetDirection(string patternText)
        {
            var followingComparer = new TokenComparerPlus("ALikeStreetDirection", false);
            return GetStartAndFollowedByTimesComparer(FreeTextWithNumbersStreetDirection, patternText, followingComparer);
        }
        internal static ITokenComparerPlus GetFreeTextWithNumbersStreetType(string patternText)
        {
            var followingComparer = new TokenComparerPlus("ALikeStreetType", false);
            return GetStartAndFollowedByTimesComparer(FreeTextWithNumbersStreetType, patternText, followingComparer);
        }
        internal static ITokenComparerPlus GetFreeTextWithNumbersUnit(string patternText)
        {
            var followingComparer = new TokenComparerPlus("ALikeUnit", false);
            return GetStartAndFollowedByTimesComparer(FreeTextWithNumbersUnit, patternText, followingComparer);
        }
        internal static ITokenComparerPlus GetFreeTextWithNumbersUnitType(string patternText)
        {
            var followingComparer = new TokenComparerPlus("ALikeUnitType", false);
            return GetStartAndFollowedByTimesComparer(FreeTextWithNumbersUnitType, patternText, followingComparer);
        }
        /// <summary>
        /// Builds a StartAndFollowedByComparer from a list of start comparers, one follower and a
        /// count taken from the pattern text. It returns null when the follower is missing, either
        /// text is null or empty, or patternText does not begin with baseText. Callers may supply
        /// their own start comparers; otherwise the default list is built.
        /// </summary>
        internal static ITokenComparerPlus GetStartAndFollowedByTimesComparer(string baseText, string patternText, ITokenComparerPlus followingComparer, List<ITokenComparerPlus> startComparers = null)
        {
            if (followingComparer == null) return null;
            if (string.IsNullOrEmpty(baseText) || string.IsNullOrEmpty(patternText)) return null;
            if (!patternText.StartsWith(baseText)) return null;
            // Default start: a token in any of eight categories, with SingleLetter tied to
            // Uppercase and Preposition tied to Capitalized through EnforcedCategories.
            if (startComparers == null)
                startComparers = new List<ITokenComparerPlus>
                    {
                        new TokenComparerPlus(false, new[] { "Capitalized", "Uppercase", "MixedLettersAndDigits", "Hyphenated", "SingleLetter", "Preposition", "OrdinalNumber", "CardinalNumber" }, false) //AlphaNumeric
                            {
                                EnforcedCategories = new Dictionary<string, HashSet<string>>
                                {
                                    {"SingleLetter", new HashSet<string> {"Uppercase"}},
                                    {"Preposition", new HashSet<string> {"Capitalized"} }
                                }
                            }
                    };
            // The count is whatever integer follows baseText. For example,
            // "FreeTextWithNumbersStreetType3" gives 3. A bare prefix, a suffix that fails
            // int.TryParse such as "x", or a suffix of "0" all leave len at 0, which then becomes
            // 5.
            var len = 0;
            if (string.Compare(baseText, patternText, StringComparison.OrdinalIgnoreCase) != 0 && patternText.Length > baseText.Length)
                    int.TryParse(patternText.Substring(baseText.Length), out len);
            if (len == 0)
                               len = 5;
            return new StartAndFollowedByComparer(startComparers, new List<ITokenComparerPlus> { followingComparer }, len);
        }
        /// <summary>
        /// Returned to the base class through ApplyGroupSequenceCategories.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>
                {
                    "ALikeStreetDirection",
                    "ALikeStreetType",
                    "ALikeUnit",
                    "ALikeFloor"
                };
        /// <summary>
        /// Tokens with any of these categories become anchors. PurgeFalseAnchors and the filter in
        /// ProcessTokens use the same array to strip categories and drop anchors.
        /// </summary>
        private static string[] anchorCategories = { "ALikeStreetType", "ALikeUnit", "ALikeFloor", "ALikeStreetDirection" };
        /// <summary>
        /// Static, so every instance of this matcher gives the base class the same lock through
        /// LockingObject.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Categories added to each matched token: the base set plus ALikeAddress, which
        /// GetPrecedingToken treats as a boundary it does not cross.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>(BaseMatchCategories) { "ALikeAddress" };
        /// <summary>
        /// Categories the AppartmentHouseLocationLocator word comparer accepts.
        /// </summary>
        private static readonly HashSet<string> AppartmentHouseLocationLocationDelimiters = new HashSet<string> { "MixedLettersAndDigits", "SingleLetter", "Integer" };
        /// <summary>
        /// Static backing store for TextTriggers. A trigger tree stored by one instance is
        /// therefore seen by every other instance.
        /// </summary>
        private static TextTreeNode _textTriggers;
        protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;
        protected override object LockingObject => Lock;
        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }
        private static ALikeSequenceMatchers _matchers;
        /// <summary>
        /// Created on first access and then reused by all instances through the static field.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new ALikeSequenceMatchers());
        protected override HashSet<string> MatcherCategories => MatchCategories;
        /// <summary>
        /// Merges five word lists from Shared into Triggers. Each list has its own cache key and a
        /// fresh single-category set, so a list's words receive only that list's category.
        /// </summary>
        protected override void BuildTriggers()
        {
            var categories = new HashSet<string> { "ALikeUnit" };
            MatcherBase.MergeTriggers(CacheVersion, "ALikeAddressUnits", Triggers, Shared.ALikeAddressUnits,
                categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "ALikeUnitType" };
            MatcherBase.MergeTriggers(CacheVersion, "ALikeAddressUnitTypes", Triggers, Shared.ALikeAddressUnitTypes,
                categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "ALikeFloor" };
            MatcherBase.MergeTriggers(CacheVersion, "ALikeAddressFloors", Triggers, Shared.ALikeAddressFloors,
                categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "ALikeStreetType" };
            MatcherBase.MergeTriggers(CacheVersion, "ALikeAddressStreetTypes", Triggers, Shared.ALikeAddressStreetTypes,
                categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "ALikeStreetDirection" };
            MatcherBase.MergeTriggers(CacheVersion, "ALikeAddressStreetDirections", Triggers, Shared.ALikeAddressStreetDirections,
                categories, true, false, true, true, true, false);
        }
        /// <summary>
        /// Walks back from token through Previous and returns the earliest token reached within
        /// howFar counted steps. A null token comes back as null, and a token with no predecessor
        /// comes back unchanged.
        /// </summary>
        private static ISequentialToken GetPrecedingToken(ISequentialToken token, uint howFar)
        {
            var tkn = token;
            if (tkn != null)
            {
                var cnt = 0;
                while (cnt < howFar)
                {
                    // Stops before a token already tagged ALikeAddress, or at the start of the
                    // text. A window therefore never reaches back into an earlier address result;
                    // the returned token is the one just after it.
                    if (tkn.Previous == null || tkn.Previous.HasCategory("ALikeAddress"))
                        break;
                    // A step onto a one-character punctuation token such as "," is free, so ", 12
                    // , Oak" costs two steps, not four. A token with empty text is counted. A
                    // window can therefore span more than howFar tokens.
                    if (string.IsNullOrEmpty(tkn.Previous.Text) || tkn.Previous.Text.Length > 1 || !char.IsPunctuation(tkn.Previous.Text[0]))
                        cnt++;
                    tkn = tkn.Previous;
                }
            }
            return tkn;
        }
        /// <summary>
        /// Returns one window start per anchor in the same order, so the result can be indexed in
        /// parallel with the anchor list.
        /// </summary>
        private static List<ISequentialToken> GetRangeTokens(List<ISequentialTokenPlus> tokens, uint range)
        {
            var res = new List<ISequentialToken>(tokens.Count);
            foreach (var token in tokens)
            {
                res.Add(GetPrecedingToken(token, range));
            }
            return res;
        }
        /// <summary>
        /// Reports whether the token lies in the window of the first anchor after it, that is, from
        /// that anchor's start token up to but not including the anchor. The index is a
        /// forward-only cursor kept across calls by Process, so tokens must be passed in ascending
        /// Id order.
        /// </summary>
        private static bool IsTokenWithinRange(ISequentialToken token, List<ISequentialToken> startTokens, List<ISequentialTokenPlus> endTokens, ref int index)
        {
            if (token == null) return false;
            var res = false;
            // Skips every anchor at or before the token. For example, with anchors at Ids 50 and
            // 120 and starts at 20 and 90, token 50 moves the cursor to the second anchor.
            while (index < endTokens.Count && token.Id >= endTokens[index].Id)
            {
                index++;
            }
            // Continuing that example: token 30 is in range, because 30 ≥ 20 under the first
            // anchor. Token 60 is out of range, because 60 < 90. Token 130 pushes the cursor to
            // the end of the list and returns false.
            if (index < endTokens.Count && token.Id >= startTokens[index].Id)
                res = true;
            return res;
        }

        /// <summary>
        /// Runs the steps in a fixed order: collect and de-duplicate candidate tokens, collect
        /// anchors, purge anchors that open a line, drop anchors with no anchor category left, then
        /// run the windowed Process. The two lists are named tokensToProcess and postCodeTokens.
        /// </summary>
        public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, ref int categoryId, HashSet<string> excludedFromResults)
        {
            var tokensToProcess = new List<ISequentialTokenPlus>();
            PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokensToProcess, ref categoryId);
            PurgeDuplicateTokens(tokensToProcess, excludedFromResults);
            // Anchors are taken from the by-text index, not from tokensToProcess, so an anchor
            // need not be a candidate itself.
            var postCodeTokens = PopulateAnchorTokens(sortedTokensByText, anchorCategories);
            PurgeFalseAnchors(postCodeTokens);
            // PurgeFalseAnchors removes categories but leaves list entries in place. This filter
            // drops the anchors it emptied so they open no window, while tokens that still carry
            // another anchor category stay.
            postCodeTokens.RemoveAll(anchor => !anchor.HasCategory(anchorCategories));
            return Process(tokensToProcess, postCodeTokens);
        }

        /// <summary>
        /// An anchor that starts its line, with no token before it or the previous token on another
        /// line, is treated as false. That anchor and the run of tokens after it on the same line
        /// with the same category lose that category. This must run before Process; anchors left
        /// with no anchor category are then dropped from the list, so they open no window.
        /// </summary>
        private static void PurgeFalseAnchors(List<ISequentialTokenPlus> anchorTokens)
        {
            // Tokens to strip, grouped by the anchor category they will lose.
            var listToDelete = new Dictionary<string, List<ISequentialTokenPlus>>(anchorTokens.Count);
            foreach (var token in anchorTokens)
            {
                // An anchor counts as line-starting when it has no previous token or its previous
                // token has a different LineNumber. Only those anchors are collected.
                if (token.Previous == null || token.Previous.LineNumber != token.LineNumber)
                    foreach (var anchorCategory in anchorCategories)
                    {
                        if (token.HasCategory(anchorCategory))
                            CheckForFirstAnchorsElement(listToDelete, token, anchorCategory);
                    }
            }
            // Removal waits until every anchor has been inspected, so each HasCategory test in the
            // scan sees the categories as they were on entry.
            foreach (var categoryKeyValue in listToDelete)
            {
                foreach (var value in categoryKeyValue.Value)
                {
                    value.RemoveCategories(categoryKeyValue.Key);
                }
            }
        }

        /// <summary>
        /// Collects the token and each following token on the same line that still has
        /// anchorCategory, adding them to that category's list and creating the list on first use.
        /// </summary>
        private static void CheckForFirstAnchorsElement(Dictionary<string, List<ISequentialTokenPlus>> listToDelete, ISequentialTokenPlus token, string anchorCategory)
        {
            if (!listToDelete.ContainsKey(anchorCategory))
                listToDelete[anchorCategory] = new List<ISequentialTokenPlus>();
            // The run ends at the first token without the category, at a line change, at the end
            // of the text, or when Next is not an ISequentialTokenPlus, because the as-cast then
            // yields null.
            for (var tk = token; tk != null && tk.HasCategory(anchorCategory) && token.LineNumber == tk.LineNumber; tk = tk.Next as ISequentialTokenPlus)
            {
                listToDelete[anchorCategory].Add(tk);
            }
        }

        protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            return null; //We will not be using this interface
        }

        /// <summary>
        /// Returns every token that carries at least one of anchorCategories, in ascending Id
        /// order. An empty list comes back for a null or empty index. In that
        /// case Process returns no results unless the post code is optional.
        /// </summary>
        protected List<ISequentialTokenPlus> PopulateAnchorTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, string[] anchorCategories)
        {
            var res = new List<ISequentialTokenPlus>();
            if (sortedTokensByText == null || sortedTokensByText.Count == 0)
                return res;
            foreach (var textSequence in sortedTokensByText)
            {
                foreach (var token in textSequence.Value)
                {
                    if (token.HasCategory(anchorCategories))
                        res.Add(token);
                }
            }
            // Sorting by Id is required: IsTokenWithinRange moves its cursor only forward and
            // relies on anchors being in ascending Id order.
            res = res.OrderBy(t => t.Id).ToList();
            return res;
        }
        /// <summary>
        /// Runs the pattern tree from each candidate and records each match. Anchor windows
        /// restrict where matching may start unless the post code is optional.
        /// </summary>
        protected List<TokenResult> Process(List<ISequentialTokenPlus> tokens, List<ISequentialTokenPlus> postCodeTokens)
        {
            var results = new List<TokenResult>();
            var treeNode = SequenceMatchers.RootMatcherTreeNode;
            // With no candidates or an empty pattern tree, an empty list is returned, never null.
            if (tokens == null || tokens.Count <= 0 || treeNode == null || treeNode.Children.Count == 0) return results;
            var searchCriteria = new SearchCriteria(null, true, null, true, null);
            var searchContext = new SearchContext();
            var index = 0;
            // When OptionalPostCode is set, rangeTokens stays null and every candidate is tried.
            // Otherwise each anchor gets a window start 30 counted tokens back.
            var rangeTokens = ((AddressSequenceMatcherBase)SequenceMatchers).OptionalPostCode ? null : GetRangeTokens(postCodeTokens, MaxAddressLengthBeforeAnchor);
            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (rangeTokens != null && (!IsTokenWithinRange(token, rangeTokens, postCodeTokens, ref index)))
                {
                    // Once the cursor has passed the last anchor, no later token can fall in a
                    // window, so the loop ends. With no anchors at all, the first token already
                    // ends it and no results are produced.
                    if (index >= rangeTokens.Count)
                        break;
                    continue;
                }
                // Matching starts at this token and may run past it; the window only limits where
                // a match can start.
                var searchRes = MatcherTreeNode.FindMatch(treeNode, token, searchCriteria, searchContext, true);
                if (searchRes == null || !searchRes.MatchFound)
                    continue;
                // For example, a three-token match whose middle token is "Rd" or "St" is dropped,
                // while one whose middle is "Flat" is kept.
                if (searchRes.Match != null && searchRes.Match.Count == 3 && searchRes.Match[1].Text.Length <= 2) //To avoid some false positives - a Unit number has to occur between the street type and the post code 
                    continue;
                // The result holds the matched tokens and their combined text, with empty and null
                // for the other two arguments.
                var res = new TokenResult(new List<IToken>(searchRes.Match), string.Empty, TokenHelper.GetCombinedText(searchRes.Match), null);
                results.Add(res);
                // Tags the matched tokens with MatcherCategories, including ALikeAddress.
                Token.AddCategory(searchRes.Match, MatcherCategories);
                // Continues from the index GetNextStartingIndex returns for this match; the
                // for-loop increment then adds one.
                i = searchRes.GetNextStartingIndex(tokens, i);
            }
            return results;
        }

        /// <summary>
        /// Grouped comparer built from a word comparer (MixedLettersAndDigits, SingleLetter or
        /// Integer, but not OrdinalNumber or Lowercase) and two separator comparers: "/" and the
        /// hyphen characters.
        /// </summary>
        internal class AppartmentHouseLocationLocator : GroupedTypeComparer
        {
            /// <summary>
            /// Despite its name, this comparer matches "/", not a comma.
            /// </summary>
            private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, true, false);
            private static readonly TokenComparerPlus WordComparer = new TokenComparerPlus(AppartmentHouseLocationLocationDelimiters, false) { NotCategories = new HashSet<string> { "OrdinalNumber", "Lowercase" } };
            private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
            internal AppartmentHouseLocationLocator(bool optional) : base(WordComparer, new List<ITokenComparerPlus>
            {
                CommaTextComparer, HyphonComparer
            }, optional)
            {
                // The optional flag is passed to the base constructor and then assigned again to
                // Optional.
                Optional = optional;
            }
        }

        /// <summary>
        /// Grouped comparer built from a word comparer over capitalised, upper-case, mixed,
        /// hyphenated, single-letter and preposition tokens, with "," and hyphen characters as the
        /// separator comparers.
        /// </summary>
        internal class FreeTextInteger : GroupedTypeComparer
        {
            private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",", StringComparison.OrdinalIgnoreCase, true, false);
            private static readonly TokenComparerPlus WordComparer = new TokenComparerPlus(false, 
                                                                                            new[]
                                                                                            {
                                                                                                "Capitalized", 
                                                                                                "Uppercase", 
                                                                                                "MixedLettersAndDigits", 
                                                                                                "Hyphenated", 
                                                                                                "SingleLetter", 
                                                                                                "Preposition"
                                                                                            },
                                                                                            false) 
                                                                                            {
                                                                                                // Integer tokens are excluded from the words, and a
                                                                                                // single letter must also be Uppercase.
                                                                                                NotCategories = new HashSet<string> { "Integer" },
                                                                                                EnforcedCategories = new Dictionary<string, HashSet<string>>
                                                                                                {
                                                                                                    { "SingleLetter" , new HashSet<string> {"Uppercase"} }
                                                                                                }
                                                                                            };
            private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
            internal FreeTextInteger(bool optional) : base(WordComparer, new List<ITokenComparerPlus>
            {
                CommaTextComparer, HyphonComparer
            }, optional)
            {
                Optional = optional;
            }
        }

        /// <summary>
        /// Grouped comparer built from a number comparer and six separator comparers: "from", "to",
        /// "/", hyphens, "and" and "&amp;", each text compared ignoring case.
        /// </summary>
        internal class NumberRanges : GroupedTypeComparer
        {
            private static readonly TokenComparerPlus FromComparer = new TokenComparerPlus("from", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus ToComparer = new TokenComparerPlus("to", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus AndComparer = new TokenComparerPlus("and", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus AndSpecialComparer = new TokenComparerPlus("&", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus SlashComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus(false, false, false, false, Characters.Hyphens.ToArray());
            /// <summary>
            /// Accepts Integer or PhoneNumber tokens but rejects list numbering, measurements and
            /// IntegerWithCommas.
            /// </summary>
            private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, new[] { "Integer", "PhoneNumber" }, false) { NotCategories = new HashSet<string> { "NumberingList", "ListnumList", "NumberingTyped", "ListTyped", "Measurement", "IntegerWithCommas" } };
            internal NumberRanges(bool optional) : base(NumberComparer, new List<ITokenComparerPlus>
            {
                FromComparer, ToComparer, SlashComparer, HyphonComparer, AndComparer, AndSpecialComparer //Separators
            }, optional)
            {
                Optional = optional;
            }
        }
        /// <summary>
        /// Custom comparer for a Capitalized token, then a hyphen, then a Lowercase token. The step
        /// is chosen from GetResultsCount for the search context, and each step's result is
        /// recorded with PushResultIfMatch.
        /// </summary>
        internal class HyphenatedCapitalizedLowercase : CustomComparerBase
        {
            private static readonly HashSet<string> Separators = new HashSet<string>(StringHelper.HyphenStrings);
            private static readonly HashSet<string> FirstPartCategories = new HashSet<string> { "Capitalized" };
            private static readonly HashSet<string> SecondPartCategories = new HashSet<string> { "Lowercase" };
            private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, false, true, Separators);

            public HyphenatedCapitalizedLowercase() : base(FirstPartCategories, true)
            {
            }

            /// <summary>
            /// Describes the comparer as the base text plus its first-part categories, separators
            /// and second-part categories, under the labels HPFC, SEP and HPSC.
            /// </summary>
            public override string ToString(bool ignoreOptional)
            {
                var res = new StringBuilder(base.ToString(true));
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, FirstPartCategories, "HPFC", false);
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, Separators, "SEP", false);
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, SecondPartCategories, "HPSC", false);
                return base.ApplyOptionalFormattingIfRequired(res, ignoreOptional);
            }

            /// <summary>
            /// Before the first part has a result, no selection criteria apply. After that, the
            /// criteria built over the hyphen separators are used.
            /// </summary>
            public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
            {
                if (GetResultsCount(searchContext) <= 0)
                    return null;
                return TokenSelectCriteria;
            }

            /// <summary>
            /// Returns the step result unchanged. As a virtual method, it lets a derived comparer
            /// adjust each step's result before it is recorded.
            /// </summary>
            protected virtual CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                return initialResult;
            }
            /// <summary>
            /// For "Saint-denis": at count 0, "Saint" gives PartialMatch. At count 1, "-" gives
            /// PartialMatch, or "denis" directly after "-" gives FullMatch. At count 2, "denis"
            /// gives FullMatch. Any other count, or a token that fits no rule, gives NoMatch.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var comparerCount = GetResultsCount(searchContext);
                var res = CompareResult.NoMatch;
                switch (comparerCount)
                {
                    case 0:
                        if (token.HasCategory(FirstPartCategories))
                        {
                            res = CompareResult.PartialMatch;
                        }
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        break;
                    case 1:
                        // The second branch covers a lowercase token reached while the count is
                        // still 1; it requires the previous token's text to be a hyphen.
                        if (Separators.Contains(token.Text))
                            res = CompareResult.PartialMatch;
                        else
                            if (token.HasCategory(SecondPartCategories) && token.Previous != null && Separators.Contains(token.Previous.Text))
                                res = CompareResult.FullMatch;
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        // On a full match, all stored results for this search context are changed
                        // to NoMatch before the final result is pushed.
                        if (res == CompareResult.FullMatch)
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        break;
                    case 2:
                        if (token.HasCategory(SecondPartCategories))
                            res = CompareResult.FullMatch;
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        if (res == CompareResult.FullMatch)
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        break;
                }
                PushResultIfMatch(searchContext, res);
                return res;
            }
        }

        /// <summary>
        /// Same three-step shape as HyphenatedCapitalizedLowercase, but both parts must be Integer
        /// tokens. For "12-14": count 0 gives PartialMatch on "12", count 1 gives PartialMatch on
        /// "-", and "14" gives FullMatch.
        /// </summary>
        internal class HyphenatedNumbers : CustomComparerBase
        {
            private static readonly HashSet<string> Separators = new HashSet<string>(StringHelper.HyphenStrings);
            private static readonly HashSet<string> FirstPartCategories = new HashSet<string> { "Integer" };
            private static readonly HashSet<string> SecondPartCategories = new HashSet<string> { "Integer" };
            /// <summary>
            /// Numbers written with thousands commas cannot be either part. This check is also
            /// applied to the second part in the count-1 branch.
            /// </summary>
            private static readonly HashSet<string> FirstPartNotCategories = new HashSet<string> { "IntegerWithCommas" };
            private static readonly HashSet<string> SecondPartNotCategories = new HashSet<string> { "IntegerWithCommas" };
            private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, false, true, Separators);

            public HyphenatedNumbers() : base(FirstPartCategories, true)
            {
            }

            public override string ToString(bool ignoreOptional)
            {
                var res = new StringBuilder(base.ToString(true));
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, FirstPartCategories, "HPFC", false);
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, Separators, "SEP", false);
                NaturalLanguageProcessor.TokenComparer.GetCriteria(res, SecondPartCategories, "HPSC", false);
                return base.ApplyOptionalFormattingIfRequired(res, ignoreOptional);
            }

            public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
            {
                if (GetResultsCount(searchContext) <= 0)
                    return null;
                return TokenSelectCriteria;
            }

            protected virtual CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
            {
                return initialResult;
            }
            /// <summary>
            /// The step logic mirrors HyphenatedCapitalizedLowercase.EqualsPlus, with the
            /// IntegerWithCommas exclusion added to each part test.
            /// </summary>
            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                var comparerCount = GetResultsCount(searchContext);
                var res = CompareResult.NoMatch;
                switch (comparerCount)
                {
                    case 0:
                        if (token.HasCategory(FirstPartCategories) && !token.HasCategory(FirstPartNotCategories))
                        {
                            res = CompareResult.PartialMatch;
                        }
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        break;
                    case 1:
                        if (Separators.Contains(token.Text))
                            res = CompareResult.PartialMatch;
                        else
                            if (token.HasCategory(SecondPartCategories) && !token.HasCategory(SecondPartNotCategories) && token.Previous != null && Separators.Contains(token.Previous.Text))
                            res = CompareResult.FullMatch;
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        if (res == CompareResult.FullMatch)
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        break;
                    case 2:
                        if (token.HasCategory(SecondPartCategories) && !token.HasCategory(SecondPartNotCategories))
                            res = CompareResult.FullMatch;
                        res = PartsAdditionalProcessing(searchContext, token, res);
                        if (res == CompareResult.FullMatch)
                            ChangeAllResults(searchContext, CompareResult.NoMatch);
                        break;
                }
                PushResultIfMatch(searchContext, res);
                return res;
            }
        }

        /// <summary>
        /// Matches a single token whose text is "No", "N" or "No.", ignoring case, and is never
        /// optional.
        /// </summary>
        internal class NumberIndicator : AnySingleTokenComparer
        {
            private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
            {
                new TokenComparerPlus("No", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("N", StringComparison.OrdinalIgnoreCase, false, false),
                new TokenComparerPlus("No.", StringComparison.OrdinalIgnoreCase, false, false)
            };
            public NumberIndicator() : base(Comparers, false) {}
        }
        /// <summary>
        /// Group comparer built from three comparers in order, for the texts "C", "/" and "O", each
        /// compared ignoring case.
        /// </summary>
        internal class Co : GroupComparer
        {
            private static readonly TokenComparerPlus CComparer = new TokenComparerPlus("C", StringComparison.OrdinalIgnoreCase, false, false);
            private static readonly TokenComparerPlus CSlashComparer = new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, true, false);
            private static readonly TokenComparerPlus OComparer = new TokenComparerPlus("O", StringComparison.OrdinalIgnoreCase, false, false);
            public Co(bool optional) : base(new List<ITokenComparerPlus> { CComparer, CSlashComparer, OComparer }, optional)
            {
            }
        }
    }
}
