/*
 * Collects the outcome of one search from a start token. Only the greatest matched-token count
 * seen is kept, and every matcher that reaches that count is recorded, optionally with snapshots
 * of its comparer/token pairs. Match lists every token from the start token to the end token,
 * punctuation included, and GetNextStartingIndex uses its last token to find where scanning should
 * resume.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    ///     Token sequence matching results
    /// </summary>
    public class SearchResults
    {
        /// <summary>
        /// Counts the tokens accepted by comparers in the best match, not the number of tokens
        /// between start and end. Zero means no match.
        /// </summary>
        public int MatchCount { get; protected set; }
        public bool MatchFound => MatchCount != 0;
        protected ISequentialToken TokenStart { get; set; }
        /// <summary>
        /// Set by the first match at a new greatest count. Later matches of equal count keep it.
        /// </summary>
        protected ISequentialToken TokenEnd { get; set; }
        private List<ISequentialToken> _match;

        /// <summary>
        /// Built on first read and cached. SetAsMatch clears the cache when a longer match replaces
        /// it. It is null while there is no match.
        /// </summary>
        public List<ISequentialToken> Match
        {
            get { if (_match == null) { _match = GetMatchWithPunctuation(); } return _match; }
            set { _match = value; }
        }

        /// <summary>
        /// A value list is null when the match was recorded without a MatchedSequence.
        /// </summary>
        private Dictionary<TokenSequenceMatcherPlus, List<MatchedSequence>> _matchedSequences;
        public Dictionary<TokenSequenceMatcherPlus, List<MatchedSequence>> MatchedSequences => _matchedSequences ?? (_matchedSequences = new Dictionary<TokenSequenceMatcherPlus, List<MatchedSequence>>());

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResults"/> class.
        /// </summary>
        /// <param name="tokenStart">The token starting the match.</param>
        /// <exception cref="System.ArgumentNullException">tokenStart</exception>
        public SearchResults(ISequentialToken tokenStart)
        {
            if (tokenStart == null)
            {
                throw new ArgumentNullException(nameof(tokenStart));
            }
            TokenStart = tokenStart;
        }

        /// <summary>
        /// Gets the tokens forming the match sequence, including punctuation.
        /// </summary>
        protected List<ISequentialToken> GetMatchWithPunctuation()
        {
            // Follows Next from the start token while Id is at most TokenEnd.Id, which relies on
            // Ids growing along the chain. Returns null when there is no match.
            List<ISequentialToken> list = null;
            if (TokenStart != null && TokenEnd != null && MatchCount > 0)
            {
                list = new List<ISequentialToken>();
                for (ISequentialToken tk = TokenStart; tk != null && tk.Id <= TokenEnd.Id; tk = tk.Next)
                {
                    list.Add(tk);
                }
            }

            return list;
        }

        /// <summary>
        /// Sets the as match.
        /// </summary>
        /// <param name="matcherTreeNode">The matcher tree node.</param>
        /// <param name="token">The token.</param>
        /// <param name="numberOfMatchedTokens">The number of matched tokens.</param>
        /// <param name="matchedSequence">The matched sequence.</param>
        public bool SetAsMatch(MatcherTreeNode matcherTreeNode, ISequentialToken token, int numberOfMatchedTokens, MatchedSequence matchedSequence)
        {
            // Example: a first call with 3 sets MatchCount to 3. A later call with 2 returns
            // false. Another with 3 adds to the existing entries. One with 4 clears all entries
            // and moves TokenEnd.
            var setTheMatch = false;

            if (matcherTreeNode != null && token != null && numberOfMatchedTokens >= MatchCount)
            {
                if (numberOfMatchedTokens > MatchCount)
                {
                    MatchCount = numberOfMatchedTokens;
                    MatchedSequences.Clear();
                    TokenEnd = token;
                    _match = null;
                }

                // Every matcher stored on the node gets an entry. Sequences are cloned because the
                // caller's instance keeps changing as the search backtracks.
                foreach (var node in matcherTreeNode.LeafTokenSequenceMatcherPluses.Values)
                {
                    List<MatchedSequence> list;
                    if (MatchedSequences.TryGetValue(node, out list))
                    {
                        if (matchedSequence != null)
                        {
                            // A matcher first recorded without a sequence gets a list when a later
                            // match brings one.
                            if (list == null)
                            {
                                list = new List<MatchedSequence>();
                                MatchedSequences[node] = list;
                            }
                            list.Add(matchedSequence.Clone());
                        }
                    }
                    else
                    {
                        if (matchedSequence != null)
                        {
                            list = new List<MatchedSequence> { matchedSequence.Clone() };
                        }
                        MatchedSequences.Add(node, list);
                    }
                }
                setTheMatch = true;
            }

            return setTheMatch;
        }

        /// <summary>
        /// Gets the sequence matchers.
        /// </summary>
        public List<TokenSequenceMatcherPlus> GetSequenceMatchers()
        {
            return MatchedSequences.Keys.ToList();
        }

        /// <summary>
        /// Gets the sequence matcher enumerator.
        /// </summary>
        public Dictionary<TokenSequenceMatcherPlus, List<MatchedSequence>>.Enumerator GetSequenceMatcherEnumerator()
        {
            return MatchedSequences.GetEnumerator();
        }

        /// <summary>
        /// Gets the starting index to continue the match search.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="startingIndex">Index of the starting.</param>
        public int GetNextStartingIndex<TTokenType>(List<TTokenType> tokens, int startingIndex) where TTokenType : ISequentialToken
        {
            // Returns the index of the last token, at or after startingIndex, whose Id does not
            // exceed the Id of the match's last token. Example: for Ids [10, 11, 12, 13], a start
            // of 0 and a match ending at 12, the result is 2. It is unchanged when there is no
            // match, the start is negative, or the first token is already past the match.
            int nextStartingIndex = startingIndex;
            if (MatchFound && startingIndex >= 0)
            {
                var matchFoundIds = Match.Last().Id;
                for (int index = startingIndex; index < tokens.Count; index++)
                {
                    if (tokens[index].Id > matchFoundIds)
                    {
                        break;
                    }
                    nextStartingIndex = index;
                }
            }
            return nextStartingIndex;
        }
    }
}
