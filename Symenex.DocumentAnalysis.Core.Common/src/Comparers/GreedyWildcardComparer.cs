using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    /// <summary>
    /// TokenComparer for the match '*' criteria. '*' is a stand-in which matches any token text. This comparer by
    /// default is "greedy", which means that every token evaluated after this criteria will result in a match.
    /// </summary>
    public class GreedyWildcardComparer : CustomComparerBase
    {
        /// <summary>
        /// Used to look ahead: when it selects no next token, the pending trailing match is
        /// resolved now.
        /// </summary>
        public SearchCriteria SearchCriteria { get; set; }

        /// <summary>
        /// State contains the list of comparers that should come after this comparer, and their results
        /// </summary>
        private StateContext MatchState { get; set; }

        /// <summary>
        /// The wildcard never reaches past a line break; the previous token is remembered to
        /// compare line numbers.
        /// </summary>
        private ISequentialTokenPlus PreviousToken { get; set; }

        /// <summary>
        /// Constructs an instance with the criteria and catgeories you provide
        /// </summary>
        /// <param name="searchCriteria"></param>
        public GreedyWildcardComparer(SearchCriteria searchCriteria)
            : this(null, searchCriteria)
        {
        }

        /// <summary>
        /// Constructs an instance with the criteria and catgeories you provide
        /// </summary>
        /// <param name="trailingComparers"></param>
        /// <param name="searchCriteria"></param>
        public GreedyWildcardComparer(List<TokenComparerPlus> trailingComparers, SearchCriteria searchCriteria)
            : base("Irrelevant", true)
        {
            // With no trailing comparers the wildcard matches anything and may match nothing at
            // all.
            if (trailingComparers == null || trailingComparers.Count == 0)
            {
                Optional = true;
            }

            SearchCriteria = searchCriteria ?? new SearchCriteria();

            //We have to initialize this since we will use collection count below when calculating results.
            MatchState = new StateContext(trailingComparers);
        }

        /// <summary>
        /// Gets the result of the match
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;

            // A token on a new line is not matched, and the pending state is resolved below.
            if (OnSameLine(token))
            {
                PreviousToken = token;
                result = MatchState.EqualsPlus(searchContext, this, token);
            }

            PushResultIfMatch(searchContext, result);

            // Resolve at a line change, at the last selectable token, or once the last trailing
            // comparer has matched.
            if (!OnSameLine(token) || SearchCriteria.SelectNextToken(token) == null || MatchState.LastComparerWasMatched)
            {
                // A sequence not yet fully matched is replayed with no new token, so optional
                // trailing matches can be promoted or dropped.
                if (!MatchState.TokenSequenceFullMatch)
                {
                    MatchState.PromoteShiftAndMatch(searchContext, null, this);
                }

                MatchState.UpdateState(StateContext.State.Wildcard);

                // Clearing the previous token lets the next token start afresh on any line.
                PreviousToken = null;
            }

            return result;
        }

        /// <summary>
        /// Before passing to the base class method, release the result for each of the members of the composition - MatchState.Comparers
        /// </summary>
        /// <param name="searchContext"></param>
        public override void ReleaseResult(SearchContext searchContext)
        {
            base.ReleaseResult(searchContext);
            // The trailing comparers are clones owned by the state, so their results are released
            // here as well.
            foreach (TokenComparerPlus comparer in MatchState.Comparers)
            {
                if (comparer != null)
                {
                    comparer.ReleaseResult(searchContext);
                }
            }
            PreviousToken = null;
        }

        /// <summary>
        /// Returns a string representation of the object's criteria
        /// </summary>
        /// <param name="ignoreOptional"></param>
        /// <returns></returns>
        public override string ToString(bool ignoreOptional)
        {
            var builder = new StringBuilder(base.ToString(true));
            TokenComparer.GetCriteria(builder, " * ", "GWC");

            foreach (TokenComparerPlus comparer in MatchState.Comparers)
            {
                builder.Append(" ");
                TokenComparer.GetCriteria(builder, comparer.ToString(true));
            }

            return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
        }

        /// <summary>
        /// Clones this instance and returns the clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = (GreedyWildcardComparer)base.Clone();
            // The state clone copies only the comparer list; token sequence and match indexes
            // start empty.
            clone.MatchState = MatchState.Clone();
            return clone;
        }

        private bool OnSameLine(IToken token)
        {
            // With no previous token any token counts as on the same line; a null token then
            // counts too.
            return PreviousToken == null || (token != null && PreviousToken.LineNumber == token.LineNumber);
        }

        /// <summary>
        /// StateContext contains the list of trailingComparers that should come after this comparer, and their results
        /// </summary>
        private class StateContext
        {
            internal enum State { Wildcard, PartialMatch };

            /// <summary>
            /// Holds the handler of the current state, WildcardState or PartialMatchState, switched
            /// by UpdateState.
            /// </summary>
            public Func<SearchContext, GreedyWildcardComparer, ISequentialTokenPlus, CompareResult> EqualsPlus;

            private List<TokenSequenceEntry> _tokenSequence;
            private List<TokenComparerPlus> _comparers;

            private HashSet<int> _leafComparerIndexes;

            public StateContext(List<TokenComparerPlus> comparers)
            {
                if (comparers != null && comparers.Count > 0)
                {
                    // A list of only optional trailing comparers would never need a token to end,
                    // so it is refused.
                    if (comparers.All(comparer => comparer.Optional))
                    {
                        throw new NotSupportedException("Specifying a list of optional-only trailingComparers is functionally equivalent to a wildcard comparer with no internal trailingComparers. If you want that behavior, construct an instance of this class without any ending trailingComparers.");
                    }
                }
                EqualsPlus = WildcardState.EqualsPlus;
                TokenSequenceLastMatchIndex = -1;

                if (comparers != null)
                {
                    // Walk the comparers backward. Every comparer from the end of the list up to and including the
                    // last non-optional one is a leaf.
                    var leafNode = true;

                    // For [A, opt B, opt C] the leaf indexes are 2, 1 and 0: matching A can finish
                    // the sequence since B and C may be absent.
                    for (int index = comparers.Count - 1; index >= 0; index--)
                    {
                        if (leafNode && comparers[index] != null)
                        {
                            LeafComparerIndexes.Add(index);
                            if (!comparers[index].Optional)
                            {
                                leafNode = false;
                            }
                        }
                    }

                    foreach (var comparer in comparers)
                    {
                        if (comparer != null)
                        {
                            // Each trailing comparer is cloned so that its per-search results are
                            // not shared with the caller's instance.
                            Comparers.Add((TokenComparerPlus)comparer.Clone());
                        }
                    }
                }
            }

            public List<TokenSequenceEntry> TokenSequence
            {
                get { return _tokenSequence ?? (_tokenSequence = new List<TokenSequenceEntry>()); }
            }

            public List<TokenComparerPlus> Comparers
            {
                get { return _comparers ?? (_comparers = new List<TokenComparerPlus>()); }
            }

            private HashSet<int> LeafComparerIndexes
            {
                get { return _leafComparerIndexes ?? (_leafComparerIndexes = new HashSet<int>()); }
            }

            private int NextComparerIndex { get; set; }
            private int TokenSequenceLastMatchIndex { get; set; }

            private bool AllTokensMatched
            {
                // True when the last matched entry is the final entry; with an empty sequence and
                // index -1 it is also true.
                get { return TokenSequenceLastMatchIndex + 1 == TokenSequence.Count; }
            }

            public CompareResult MatchAndAdd(SearchContext searchContext, ISequentialTokenPlus token)
            {
                int matchedComparerIndex;
                var result = TryMatchAndUpdateNextComparer(searchContext, token, out matchedComparerIndex);

                if (result != CompareResult.NoMatch)
                {
                    var entry = new TokenSequenceEntry
                    {
                        Token = token,
                        ComparerIndex = matchedComparerIndex,
                        Result = result
                    };
                    TokenSequence.Add(entry);

                    // Every added entry is matched, so the last match index moves to the new last
                    // entry.
                    TokenSequenceLastMatchIndex++;
                }

                return result;
            }

            private CompareResult TryMatchAndUpdateNextComparer(SearchContext searchContext, ISequentialTokenPlus token, out int matchedComparerIndex)
            {
                var compareResult = CompareResult.NoMatch;
                // Matching resumes at the comparer after the last full match, so trailing
                // comparers are consumed in order.
                var comparerIndex = NextComparerIndex;
                matchedComparerIndex = -1;

                while (comparerIndex < Comparers.Count)
                {
                    var comparer = Comparers[comparerIndex];
                    compareResult = comparer.EqualsPlus(searchContext, token);

                    // If we don't match with this comparer but it is optional then
                    // move to the next one - no harm done and don't report a failure
                    if (compareResult == CompareResult.NoMatch && comparer.Optional)
                    {
                        comparerIndex++;
                        continue;
                    }

                    // If we have no match and the comparer is not optional then
                    // return NoMatch
                    if (compareResult == CompareResult.NoMatch)
                    {
                        break;
                    }

                    // We have something that matches the token, so it's
                    // either a full match or a partial match
                    matchedComparerIndex = comparerIndex;

                    // A partial result keeps the same comparer as next, so it can take further
                    // tokens.
                    if ((compareResult & CompareResult.FullMatch) == 0)
                    {
                        break;
                    }

                    // We have a full match, so update the next comparer to test
                    NextComparerIndex = comparerIndex + 1;

                    // A full match on a leaf means nothing more is required, so the full match is
                    // reported.
                    if (LeafComparerIndexes.Contains(matchedComparerIndex))
                    {
                        // It's a leaf node so count that also as a full match
                        break;
                    }

                    // It's an intermediate node, so we know the full match is a fluke as we need further tokens to validate
                    // that we have found something, so remove the full match result
                    compareResult &= ~CompareResult.FullMatch;
                    compareResult |= CompareResult.PartialMatch;

                    break;
                }

                return compareResult;
            }

            /// <summary>
            /// Promotes optionally matched tokens, drops unmatched leading tokens, reports a full match to the client
            /// and then tries to match the passed token
            /// </summary>
            /// <param name="searchContext"></param>
            /// <param name="token"></param>
            /// <param name="client"></param>
            /// <returns></returns>
            public CompareResult PromoteShiftAndMatch(SearchContext searchContext, ISequentialTokenPlus token, GreedyWildcardComparer client)
            {
                var result = CompareResult.NoMatch;

                while (TokenSequence.Count > 0)
                {
                    result = PromoteOptionallyMatchedTokens(searchContext);

                    if (result == CompareResult.NoMatch)
                    {
                        TokenSequence.RemoveAt(0);
                    }

                    else if ((result & CompareResult.FullMatch) > 0)
                    {
                        if (client != null)
                        {
                            // Entries past the last match are tokens that came after the trailing
                            // match; they are skipped when locating the result to upgrade. For 5
                            // entries with last match index 2, 3 results are skipped.
                            var matchedTokenCount = TokenSequence.Count - TokenSequenceLastMatchIndex;
                            var resultsCount = client.GetResultsCount(searchContext);
                            if (matchedTokenCount <= resultsCount)
                            {
                                var index = resultsCount - matchedTokenCount;
                                // Earlier stacked results are reduced to partial and the one at
                                // the located index takes the full result.
                                client.ChangeResultsUpTo(searchContext, index, CompareResult.PartialMatch);
                                client.ChangeResults(searchContext, index, index, result);
                            }
                        }

                        RemoveMatchedTokens();
                    }

                    // A new token is tried only after something matched or the sequence is empty;
                    // otherwise the loop keeps dropping leading tokens.
                    if (TokenSequenceLastMatchIndex >= 0 || TokenSequence.Count == 0)
                    {
                        if (token != null)
                        {
                            result = MatchAndAdd(searchContext, token);

                            if (result != CompareResult.NoMatch)
                            {
                                break;
                            }
                        }
                    }
                }

                return result;
            }

            public bool LastComparerWasMatched
            {
                get
                {
                    // With no trailing comparers the wildcard counts as complete on every token.
                    return Comparers.Count == 0 || (0 <= TokenSequenceLastMatchIndex
                            && TokenSequenceLastMatchIndex < TokenSequence.Count
                            && TokenSequence[TokenSequenceLastMatchIndex] != null
                            && TokenSequence[TokenSequenceLastMatchIndex].ComparerIndex == Comparers.Count - 1);
                }
            }

            public bool TokenSequenceFullMatch
            {
                get
                {
                    return 0 <= TokenSequenceLastMatchIndex && TokenSequenceLastMatchIndex < TokenSequence.Count
                        && (TokenSequence[TokenSequenceLastMatchIndex].Result & CompareResult.FullMatch) > 0;
                }
            }

            public void UpdateState(StateContext.State newstate)
            {
                switch (newstate)
                {
                    case State.Wildcard:
                        {
                            if (EqualsPlus == PartialMatchState.EqualsPlus)
                            {
                                EqualsPlus = WildcardState.EqualsPlus;

                                 // Leaving the partial state discards tokens already matched, so
                                 // they are not promoted a second time.
                                 RemoveMatchedTokens();
                            }

                            break;
                        }
                    case State.PartialMatch:
                        {
                            if (EqualsPlus == WildcardState.EqualsPlus)
                            {
                                EqualsPlus = PartialMatchState.EqualsPlus;
                            }

                            break;
                        }
                }
            }

            public StateContext Clone()
            {
                // Built from the current comparers, so the clone re-clones them and rebuilds the
                // leaf indexes.
                return new StateContext(new List<TokenComparerPlus>(Comparers));
            }

            private CompareResult PromoteOptionallyMatchedTokens(SearchContext searchContext)
            {
                var result = CompareResult.NoMatch;
                // Replay starts at the last matched entry, or at the first entry when nothing is
                // matched.
                var tokenIndex = TokenSequenceLastMatchIndex < 0 ? 0 : TokenSequenceLastMatchIndex;

                while (0 <= tokenIndex && tokenIndex < TokenSequence.Count)
                {
                    var matchedComparerIndex = -1;
                    var entry = TokenSequence[tokenIndex];

                    if (entry.ComparerIndex < 0)
                    {
                        result = TryMatchAndUpdateNextComparer(searchContext, entry.Token, out matchedComparerIndex);
                    }

                    else if (entry.ComparerIndex < Comparers.Count && Comparers[entry.ComparerIndex] != null && Comparers[entry.ComparerIndex].Optional)
                    {
                        // Reset to index past the last matched comparer - need to do this
                        // since we need to "replay" the comparers for a new sequence of tokens when 
                        // nothing followed the intermediate node match path.
                        NextComparerIndex = entry.ComparerIndex + 1;
                        result = TryMatchAndUpdateNextComparer(searchContext, entry.Token, out matchedComparerIndex);
                    }

                    // Reset the entry to the new result and matched index so if we reset to it later it's already promoted
                    entry.Result = result;

                    // An entry that cannot be promoted is marked unmatched and the replay steps
                    // back one entry.
                    if (result == CompareResult.NoMatch || matchedComparerIndex == -1)
                    {
                        entry.ComparerIndex = -1;
                        tokenIndex--;
                        TokenSequenceLastMatchIndex = tokenIndex;

                        if (tokenIndex < 0)
                        {
                            // With nothing matched, the trailing comparers start again from the
                            // first.
                            NextComparerIndex = 0;
                            break;
                        }

                        // Stepping back onto an entry that was already a full match ends the
                        // replay with that full match.
                        if (TokenSequence[tokenIndex].Result == CompareResult.FullMatch)
                        {
                            result = CompareResult.FullMatch;
                            break;
                        }

                        continue;
                    }

                    entry.ComparerIndex = matchedComparerIndex;
                    TokenSequenceLastMatchIndex = tokenIndex;

                    if (AllTokensMatched || LastComparerWasMatched)
                    {
                        break;
                    }

                    tokenIndex++;
                }

                return result;
            }

            private void RemoveMatchedTokens()
            {
                if (0 <= TokenSequenceLastMatchIndex)
                {
                    // The last match index is clamped so RemoveRange never runs past the end of
                    // the list.
                    if (TokenSequenceLastMatchIndex >= TokenSequence.Count)
                    {
                        TokenSequenceLastMatchIndex = TokenSequence.Count - 1;
                    }

                    TokenSequence.RemoveRange(0, TokenSequenceLastMatchIndex + 1);
                    NextComparerIndex = 0;
                    TokenSequenceLastMatchIndex = -1;
                }
            }
        }

        private class TokenSequenceEntry
        {
            public ISequentialTokenPlus Token { get; set; }
            public int ComparerIndex { get; set; }

            public CompareResult Result { get; set; }

            public override string ToString()
            {
                var builder = new StringBuilder(string.Format("Comparer[ {0} ]; ", ComparerIndex));
                builder.Append(string.Format("{0}; ", Result));
                builder.Append(Token);

                return builder.ToString();
            }
        }

        private static class WildcardState
        {
            /* 
             * We stay in this state for every token that does not match the trailing comparers, when
             * there are trailing comparers defined for this comparer.
             */
            internal static CompareResult EqualsPlus(
                SearchContext searchContext, GreedyWildcardComparer client, ISequentialTokenPlus token)
            {
                var result = CompareResult.NoMatch;
                var state = client.MatchState;

                // Without trailing comparers every token is a full and partial match, so the
                // wildcard can end on any token.
                if (state == null || state.Comparers.Count == 0)
                {
                    result = CompareResult.FullMatch | CompareResult.PartialMatch;
                }
                else
                {
                    result = state.MatchAndAdd(searchContext, token);

                    if (result == CompareResult.NoMatch)
                    {
                        // A token not matching the trailing comparers is still absorbed by the
                        // wildcard.
                        result = CompareResult.PartialMatch;
                    }
                    else
                    {
                        state.UpdateState(StateContext.State.PartialMatch);
                        if ((result & CompareResult.PartialMatch) == 0)
                        {
                            // We never return a full match unless all tokens match
                            result |= CompareResult.PartialMatch;
                        }
                    }
                }

                return result;
            }
        }

        private static class PartialMatchState
        {
            public static CompareResult EqualsPlus(SearchContext searchContext, GreedyWildcardComparer client, ISequentialTokenPlus token)
            {
                var result = CompareResult.NoMatch;

                if (client != null)
                {
                    var state = client.MatchState;
                    result = state.MatchAndAdd(searchContext, token);

                    if (result == CompareResult.NoMatch)
                    {
                        result = state.PromoteShiftAndMatch(searchContext, token, client);
                    }

                    if (state.TokenSequence.Count == 0)
                    {
                        state.UpdateState(StateContext.State.Wildcard);
                    }

                    // The wildcard itself never reports a bare full match from this state; the
                    // full result comes through PromoteShiftAndMatch.
                    result |= CompareResult.PartialMatch;
                }

                return result;
            }
        }
    }
}
