/*
 * Builds a prefix tree from token sequence matchers and searches it from a start token. Each
 * comparer becomes a node, and nodes with the same comparer text, ignoring case, are shared under
 * one parent. Each matcher is recorded on the node where its path ends, and on ancestors reached
 * back through trailing optional comparers. FindMatch runs a depth-first search with an explicit
 * stack. Each frame passes through the Compare, FullMatchCheck and ReleaseAndOptional states, so
 * the matched count, the MatchedSequence and each comparer's result in SearchContext are undone in
 * reverse order when the search backtracks. Every match found goes to SearchResults, which keeps
 * only the longest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
#pragma warning disable 1591
namespace Symenex.DocumentAnalysis.Core.Common
{
    [DebuggerDisplay("Cmp: {Comparer}")]
    public class MatcherTreeNode
    {
        /// <summary>
        /// Order matters: ProcessChildren pushes children in reverse, so they are tried in the
        /// order they were added.
        /// </summary>
        public readonly List<MatcherTreeNode> Children = new List<MatcherTreeNode>();

        /// <summary>
        /// Holds the comparer's ToString text and is the key used to share nodes. It is set only on
        /// nodes made by AddPattern, so the root's is null.
        /// </summary>
        private string _id;

        /// <summary>
        /// Filled only on the root that AddPattern runs on. It maps the comparer id to a comparer
        /// that has Texts. When the same id is created under another parent, the later comparer
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, ITokenComparer> _comparersTexts;
        public Dictionary<string, ITokenComparer> ComparersTexts => _comparersTexts ?? (_comparersTexts = new Dictionary<string, ITokenComparer>());

        /// <summary>
        /// Lists the comparers that can open a pattern: leading optional ones plus the first
        /// required one. A comparer is added only when its node is newly created.
        /// </summary>
        private List<ITokenComparer> _matcherStartingComparers;
        public List<ITokenComparer> MatcherStartingComparers => _matcherStartingComparers ?? (_matcherStartingComparers = new List<ITokenComparer>());

        /// <summary>
        /// Null on the root. AddPattern climbs these links to spread a matcher to the ancestors of
        /// trailing optional nodes.
        /// </summary>
        public MatcherTreeNode Parent;

        public ITokenComparerPlus Comparer { get; set; }
        /// <summary>
        /// Marks a node where at least one pattern may end. FullMatchCheck reports a match only on
        /// such nodes.
        /// </summary>
        public bool IsValidAsLeaf { get; set; }

        /// <summary>
        /// Keyed by the matcher's ToString text. The first matcher with a given text is kept.
        /// </summary>
        private Dictionary<string, TokenSequenceMatcherPlus> _leafTokenSequenceMatcherPluses;
        public Dictionary<string, TokenSequenceMatcherPlus> LeafTokenSequenceMatcherPluses => 
            _leafTokenSequenceMatcherPluses ?? (_leafTokenSequenceMatcherPluses = new Dictionary<string, TokenSequenceMatcherPlus>());

        /// <summary>
        /// Collects the matchers on this node and on every descendant, recursively. A matcher can
        /// sit on several nodes, and the HashSet keeps one copy of each.
        /// </summary>
        public HashSet<TokenSequenceMatcherPlus> GetTokenSequenceMatcherPluses()
        {
            var matchers = new HashSet<TokenSequenceMatcherPlus>();
            foreach (var node in LeafTokenSequenceMatcherPluses.Values)
            {
                matchers.Add(node);
            }
            if (Children != null)
            {
                foreach (var node in Children)
                {
                    foreach (var match in node.GetTokenSequenceMatcherPluses())
                    {
                        matchers.Add(match);
                    }
                }
            }
            return matchers;
        }

        #region Constructor

        /// <summary>
        /// Root nodes have no comparer. FindMatch relies on this and starts from the root's
        /// children.
        /// </summary>
        protected MatcherTreeNode()
        {
            
        }

        private MatcherTreeNode(ITokenComparerPlus comparer, MatcherTreeNode parent)
        {
            Comparer = comparer;
            Parent = parent;
        }

        public static MatcherTreeNode CreateRootNode()
        {
            return new MatcherTreeNode();
        }

        /// <summary>
        /// Makes this node the root of a new tree and adds each non-null matcher as a path.
        /// </summary>
        public MatcherTreeNode(List<TokenSequenceMatcherPlus> matchers)
        {
            AddPattern(matchers);
        }

        #endregion //Constructor

        private void AddPattern(List<TokenSequenceMatcherPlus> matchers)
        {
            foreach (var matcher in matchers)
            {
                if (matcher != null)
                {
                    AddPattern(matcher);
                }
            }
        }

        /// <summary>
        /// Example: for comparers [A?, B, C?], the path root→A→B→C is built. A (optional) and B
        /// (the first required one) become starting comparers. The upward walk then marks C, and
        /// because C is optional it continues to B. B is required, so the walk stops there, and the
        /// matcher ends up on C and B.
        /// </summary>
        private void AddPattern(TokenSequenceMatcherPlus matcher)
        {
            var node = this;
            var rootNode = this;
            var addingStartingComparers = true;
            foreach (var comparer in matcher.Comparers)
            {
                if (comparer != null)
                {
                    var comparerId = comparer.ToString();
                    // Reuses an existing child with the same id, ignoring case, so patterns with a
                    // common prefix share nodes.
                    var childNode = node.Children.FirstOrDefault(nd => nd._id.Equals(comparerId, StringComparison.OrdinalIgnoreCase));
                    if (childNode == null)
                    {
                        childNode = new MatcherTreeNode(comparer as ITokenComparerPlus, node)
                        {
                            _id = comparerId
                        };

                        node.Children.Add(childNode);

                        if (comparer.Texts != null && comparer.Texts.Count > 0)
                        {
                            rootNode.ComparersTexts[comparerId] = comparer;
                        }

                        if (addingStartingComparers)
                        {
                            MatcherStartingComparers.Add(comparer);
                        }
                    }

                    // Once a required comparer is reached, later comparers of this pattern are no
                    // longer starting comparers. The flag changes even when an existing node is
                    // reused.
                    if (addingStartingComparers)
                    {
                        if (comparer.Optional == false)
                        {
                            addingStartingComparers = false;
                        }
                    }
                    node = childNode;
                }
            }

            // Starts at the last node of the path and climbs while nodes are optional. The root's
            // null Comparer always ends the walk, so a pattern with only null comparers marks the
            // root itself.
            bool ignoreNextComparer = true;
            for (; ignoreNextComparer && node != null; node = node.Parent)
            {
                node.IsValidAsLeaf = true;
                node.AddSequenceMatcher(matcher);
                if (node.Comparer == null || node.Comparer.Optional == false)
                {
                    ignoreNextComparer = false;
                }
            }
        }

        /// <summary>
        /// Ignores null input, and ignores a matcher whose ToString text is already stored on this
        /// node.
        /// </summary>
        private void AddSequenceMatcher(TokenSequenceMatcherPlus sequenceMatcher)
        {
            if (sequenceMatcher != null)
            {
                var sequenceMatcherId = sequenceMatcher.ToString();
                if (LeafTokenSequenceMatcherPluses.ContainsKey(sequenceMatcherId) == false)
                {
                    LeafTokenSequenceMatcherPluses.Add(sequenceMatcherId, sequenceMatcher);
                }
            }
        }

        #region Find match

        /// <summary>
        /// Finds the token sequence.
        /// </summary>
        /// <param name="rootMatcherTreeNode">The root matcher tree node.</param>
        /// <param name="token">The token.</param>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="searchContext">The search context.</param>
        /// <param name="getMatchingComparers">if set to <c>true</c> [get matching comparers].</param>
        public static SearchResults FindMatch(MatcherTreeNode rootMatcherTreeNode, ISequentialTokenPlus token, SearchCriteria searchCriteria, SearchContext searchContext, bool getMatchingComparers = false)
        {
            // Returns empty results when the root or the criteria is null. Each root child is
            // searched with a count of zero, and the results build up over all children, so the
            // longest match across every pattern wins.
            var searchResults = new SearchResults(token);
            if (rootMatcherTreeNode == null || token == null || searchCriteria == null)
            {
                return searchResults;
            }

            // When getMatchingComparers is false no sequence is tracked, and SetAsMatch records
            // matchers with null lists. The one shared instance is cleared between root children.
            var matchedSequence = getMatchingComparers ? new MatchedSequence(new List<ITokenComparerPlus>(), new List<ISequentialTokenPlus>()) : null;
            foreach (var matcherTreeNode in rootMatcherTreeNode.Children)
            {
                FindMatch(matcherTreeNode, token, 0, matchedSequence, searchCriteria, searchResults, searchContext);
                matchedSequence?.Clear();
            }
            return searchResults;
        }

        /// <summary>
        /// One stack frame. The same object is pushed again with the next state, so one comparison
        /// is carried through all three states.
        /// </summary>
        [DebuggerDisplay("{FindState}   {Token.Text}    {Node._id}")]
        private class Param
        {
            internal MatcherTreeNode Node;
            internal ISequentialTokenPlus Token;
            internal FindState FindState;
        }

        /// <summary>
        /// Compare tests a token and schedules FullMatchCheck. FullMatchCheck, after any further
        /// tokens for the same comparer, records leaf matches, schedules ReleaseAndOptional and
        /// pushes the children above it. ReleaseAndOptional runs after the whole subtree and undoes
        /// the comparison.
        /// </summary>
        private enum FindState
        {
            Compare,
            FullMatchCheck,
            ReleaseAndOptional
        }

        /// <summary>
        /// Finds the token sequence.
        /// </summary>
        /// <param name="startingNode">The starting node.</param>
        /// <param name="startingToken">The starting token.</param>
        /// <param name="numberOfMatchedTokens">The number of matched tokens.</param>
        /// <param name="matchedSequence">The matched sequence.</param>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="searchResults">The search result.</param>
        /// <param name="searchContext">The search context.</param>
        protected static void FindMatch(MatcherTreeNode startingNode, ISequentialTokenPlus startingToken, int numberOfMatchedTokens,
            MatchedSequence matchedSequence, SearchCriteria searchCriteria, SearchResults searchResults, SearchContext searchContext)
        {
            // Frames are popped last-in first-out. Work pushed after a frame's next state is
            // therefore finished before that state runs, which is what gives the undo its reverse
            // order.
            var stack = new Stack<Param>();
            stack.Push(new Param { Node = startingNode, Token = startingToken, FindState = FindState.Compare });

            while (stack.Count > 0)
            {
                var param = stack.Pop();
                var node = param.Node;
                var token = param.Token;
                switch (param.FindState)
                {
                    case FindState.Compare:
                        if (token != null && node != null && node.Comparer != null)
                        {
                            var comparer = node.Comparer;
                            var result = comparer.EqualsPlus(searchContext, token);

                            if (result != CompareResult.NoMatch)
                            {
                                // The token is rejected if the comparer's enforced categories
                                // fail, or if the comparer has no enforced categories and the
                                // required categories fail, or if the line rule fails. The
                                // comparer's result is then released, and an optional node may
                                // still be skipped using the same token.
                                if (comparer.MeetsEnforcedCategoriesCriteria(token, true) == false ||
                                    (comparer.HasEnforcedCategories == false && searchCriteria.HasRequiredCategories(node, token) == false) ||
                                    searchCriteria.MeetsLineRequirements(token, numberOfMatchedTokens) == false)
                                {
                                    comparer.ReleaseResult(searchContext);
                                    HandleOptional(node, token, stack, searchContext);
                                    break;
                                }

                                // This count is shared by all frames of the loop. It goes up on
                                // each accepted Compare and down in the matching
                                // ReleaseAndOptional, so it always equals the number of tokens
                                // accepted on the current path.
                                numberOfMatchedTokens++;

                                if (matchedSequence != null)
                                {
                                    matchedSequence.Add(comparer, token);
                                }

                                param.FindState = FindState.FullMatchCheck;
                                stack.Push(param);// Pop and Push same object on stack so don't try to reuse param above this point.
                                
                                var compareResult = comparer.GetCompareResult(searchContext);
                                // The comparer needs more tokens, or this token was a partial
                                // match that completed it. It is fed the next token on the same
                                // node. That frame sits above FullMatchCheck, so multi-token
                                // matches are explored first.
                                if ((compareResult & CompareResult.PartialMatch) > 0 ||
                                    ((result & CompareResult.PartialMatch) > 0 && (compareResult & CompareResult.FullMatch) > 0))
                                {
                                    var nextToken = GetNextToken(comparer, token, searchCriteria, searchContext);
                                    stack.Push(new Param { Node = node, FindState = FindState.Compare, Token = nextToken });
                                }
                            }
                            else
                            {
                                // No match: an optional comparer may be skipped, and its children
                                // are tried against this same token.
                                HandleOptional(node, token, stack, searchContext);
                            }
                        }
                        break;

                    case FindState.FullMatchCheck:
                        param.FindState = FindState.ReleaseAndOptional;
                        stack.Push(param); // Pop and Push same object on stack so don't try to reuse param above this point.
                        
                        // The comparer's stored result is used here, not the result of this token
                        // alone, so a comparer that is still partial yields no match and no
                        // children.
                        if (((node.Comparer.GetCompareResult(searchContext) & CompareResult.FullMatch) > 0))
                        {
                            if (param.Node.IsValidAsLeaf)
                            {
                                searchResults.SetAsMatch(param.Node, param.Token, numberOfMatchedTokens, matchedSequence);
                            }
                            // Children start at the token after the last one this comparer
                            // accepted.
                            ProcessChildren(param.Node, param.Token, searchCriteria, stack, searchContext);
                        }
                        break;

                    // Undoes the accepted Compare. The count goes down, the last pair is dropped
                    // and the comparer result is released. Then the option of skipping this
                    // comparer from the same token is also explored.
                    case FindState.ReleaseAndOptional:
                        numberOfMatchedTokens--;
                        if (matchedSequence != null)
                        {
                            matchedSequence.RemoveLast();
                        }

                        node.Comparer.ReleaseResult(searchContext);

                        HandleOptional(node, token, stack, searchContext);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Skipping is allowed only for optional comparers, and only when the comparer holds no
        /// results in the context or is marked Sequence. Children are pushed with the unchanged
        /// token because no criteria is passed.
        /// </summary>
        private static void HandleOptional(MatcherTreeNode node, ISequentialTokenPlus token, Stack<Param> stack, SearchContext searchContext)
        {
            if (node.Comparer.Optional)
            {
                if (node.Comparer.HasResults(searchContext) == false || node.Comparer.Sequence)
                {
                    ProcessChildren(node, token, null, stack, searchContext);
                }
            }
        }

        /// <summary>
        /// Pushing from last to first makes the first child pop first. Without criteria every child
        /// gets the same token. Otherwise each child gets the next token chosen for its own
        /// comparer, which may be null, and a null token makes that Compare frame do nothing.
        /// </summary>
        private static void ProcessChildren(MatcherTreeNode node, ISequentialTokenPlus token, SearchCriteria searchCriteria, Stack<Param> stack, SearchContext searchContext)
        {
            for (var idx = node.Children.Count - 1; idx >= 0; idx--)
            {
                var childNode = node.Children[idx];
                var nextToken = searchCriteria == null ? token : GetNextToken(childNode.Comparer, token, searchCriteria, searchContext);
                stack.Push(new Param { Node = childNode, Token = nextToken, FindState = FindState.Compare });
            }
        }

        /// <summary>
        /// A comparer's own selection criteria override the search's. The result is null when there
        /// is no comparer or no criteria.
        /// </summary>
        private static ISequentialTokenPlus GetNextToken(ITokenComparerPlus comparer, ISequentialTokenPlus token, SearchCriteria searchCriteria, SearchContext searchContext)
        {
            if (comparer != null && searchCriteria != null)
            {
                var criteria = comparer.GetTokenSelectionCriteria(searchContext);
                if (criteria == null)
                {
                    return searchCriteria.SelectNextToken(token);
                }
                return SearchCriteria.SelectNextToken(token, criteria);
            }
            return null;
        }

        #endregion //Find match
    }
}
