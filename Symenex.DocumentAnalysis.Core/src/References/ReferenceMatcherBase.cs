/*
 * Runs the inherited pattern search for reference matchers and tags clause tokens inside each
 * match. The search starts from the tokens gathered by PopulateTokensToProcess, plus the head
 * token of each earlier numbering result, after duplicates are purged and the list is sorted by
 * position. Each match becomes a TokenResult, and its tokens may receive the matcher's categories.
 * Subclasses that supply clause categories also have them stamped on clause tokens. Clause tokens
 * are found by pairing matched tokens by position with the comparers of the first matched
 * sequence, then trimming balanced enclosing punctuation from each clause run.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.References
{
    public abstract class ReferenceMatcherBase : PatternMatcherBase
    {
        /// <summary>
        /// Returns null, so this class gives the base no punctuation set to exclude from group
        /// sequences.
        /// </summary>
        protected override HashSet<string> GroupSequenceExcludedPunctuations
        {
            get { return null; }
        }

        public List<TokenResult> ProcessTokens(List<TokenResult> rawNumberingResults,
                                               Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
                                               Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
                                               ref int categoryId)
        {
            var triggeredTokens = new List<ISequentialTokenPlus>();
            this.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, triggeredTokens, ref categoryId);
            // Only the first token of each numbering result is added, so earlier numbering hits
            // act as extra search starts; null results and results without tokens are skipped.
            var rawTokens = rawNumberingResults.Where(rawNumResult => rawNumResult != null && rawNumResult.Tokens != null && rawNumResult.Tokens.Count > 0)
                                               .Select(rawResult => rawResult.Tokens[0] as ISequentialTokenPlus);
            triggeredTokens.AddRange(rawTokens);

            // Trigger tokens and numbering heads can be the same token, so duplicates are purged
            // and the list is put in position order before Process walks it.
            TokenSequenceMatcherPlus.PurgeDuplicatesSortByPosition(triggeredTokens, SpecializedTokenCategories.ExcludedFromResultsEmpty);
            return this.Process(triggeredTokens);
        }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // MatcherCategories is null in this class, so matched tokens are tagged only when a
            // subclass overrides it.
            if (MatcherCategories != null)
            {
                Token.AddCategory(searchResults.Match, MatcherCategories);
            }

            // The result holds its own list of the matched tokens, and its text is the matched
            // tokens' text joined with single spaces.
            var seqRes = new TokenResult(new List<IToken>(searchResults.Match),
                                         string.Empty,
                                         TokenHelper.GetCombinedText(searchResults.Match, ' '.ToString()),
                                         null,
                                         TokenResultSeverity.None);

            // Clause tagging is a side effect on the tokens; the returned result is the same
            // whether or not a clause is found.
            var clauseCategories = this.ClauseCategories;
            if (clauseCategories != null)
            {
                var clauseText = GetClauseText(searchResults, SearchCriteria);
                if (clauseText != null)
                {
                    foreach (var token in clauseText)
                    {
                        token.AddCategories(clauseCategories);
                    }
                }
            }
            return seqRes;
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return null; }
        }

        /// <summary>
        /// A subclass that returns a set here turns on clause tagging in OnPatternMatch; null
        /// leaves clause tokens untouched.
        /// </summary>
        protected virtual HashSet<string> ClauseCategories { get { return null; } }

        protected override SearchCriteria SearchCriteria
        {
            // A new criteria object is built on every access, so no instance is shared between
            // callers.
            get { return new SearchCriteria(null, true, null, false, null); }
        }

        /*============================ Static Methods ================================*/

        /// <summary>
        /// Collects the tokens matched by reference clause comparers in the first matched sequence. Each contiguous run of
        /// such tokens is passed to GetTokensRange, which marks balanced enclosing paren/quote tokens at its ends as clause
        /// delimiters. Returns null when no clause tokens are found.
        /// </summary>
        protected static List<ISequentialToken> GetClauseText(SearchResults searchResults, SearchCriteria searchCriteria)
        {
            // Without the comparers of the match there is no way to tell which matched tokens were
            // clause tokens.
            var comparers = GetMatchComparers(searchResults);
            if (comparers == null)
            {
                return null;
            }

            var searchResultRange = new List<ISequentialToken>();
            int index = 0;
            int count = comparers.Count;
            // Tokens are paired with comparers by position, and the walk stops at the last matched
            // token or when the comparers run out. Example: comparers [X, Clause, Clause, Y] over
            // tokens t0..t3 give one clause run, t1..t2.
            ISequentialTokenPlus token = searchResults.Match[0] as ISequentialTokenPlus;
            var lastMatchedToken = searchResults.Match.Last();
            ISequentialToken beginToken = null;
            ISequentialToken lastCloseToken = null;
            while (token != null && token.Id <= lastMatchedToken.Id && index < count)
            {
                if (comparers[index] is ReferenceSequenceMatcherBase.ReferenceClauseComparer)
                {
                    if (beginToken == null)
                    {
                        beginToken = lastCloseToken = token;
                    }
                    else
                    {
                        lastCloseToken = token;
                    }
                }
                else if (beginToken != null)
                {
                    // A non-clause comparer closes the open run, which is flushed before the start
                    // marker is cleared.
                    searchResultRange.AddRange(GetTokensRange(beginToken, lastCloseToken));
                    beginToken = null;
                    lastCloseToken = null;
                }
                token = searchCriteria.SelectNextToken(token);
                index++;
            }

            if (beginToken != null)
            {
                // A run that reaches the end of the match is flushed here, since no later
                // non-clause comparer closes it.
                searchResultRange.AddRange(GetTokensRange(beginToken, lastCloseToken));
            }

            if (searchResultRange.Count <= 0)
            {
                return null;
            }
            return searchResultRange;
        }

        private static List<ITokenComparerPlus> GetMatchComparers(SearchResults searchResults)
        {
            List<ITokenComparerPlus> comparers = null;
            // The first matched sequence that has a comparer list wins, even when several sequence
            // matchers matched.
            var enumerator = searchResults.GetSequenceMatcherEnumerator();
            var matchFound = false;
            while (enumerator.MoveNext() && !matchFound)
            {
                var seqMatcher = enumerator.Current;
                var matchedSequences = seqMatcher.Value;
                if (matchedSequences != null && matchedSequences.Count > 0)
                {
                    foreach (var matchedSequence in matchedSequences)
                    {
                        if (matchedSequence != null && matchedSequence.Comparers != null)
                        {
                            comparers = matchedSequence.Comparers;
                            matchFound = true;
                            break;
                        }
                    }
                }
            }
            return comparers;
        }

        private static List<ISequentialToken> GetTokensRange(ISequentialToken startToken, ISequentialToken endToken)
        {
            var result = new List<ISequentialToken>();

            /*
             * Two Notes: 1) Count the number paren/quote open/close tokens. For reference-clauses, the number of
             *            paren/quote open/close tokens should both be 1 because the capturing process starts after finding
             *            the first open-paren/quote.
             *            2) Because GetTokensRange is invoked many times for the reference clause search (once for the front
             *            clause and once for the back clause), some logic is added to handle unmatched open- or close-paren
             *            tokens within the token range specified.
             */
            var parenTokens = new List<ISequentialToken>(); // List containing the balanced enclosed quote/paren tokens
            // The two ends move inward together, so a pair is peeled only while both ends are
            // enclosing punctuation; the two texts are not checked against each other.
            var frontToken = startToken;
            var backToken = endToken;

            // 1)
            while (frontToken != null && backToken != null && frontToken.Id <= backToken.Id)
            {
                if (!StringHelper.EnclosingPunctuationStrings.ContainsKey(frontToken.Text) || !StringHelper.EnclosingPunctuationStrings.ContainsKey(backToken.Text))
                {
                    break;
                }
                parenTokens.Add(frontToken);
                parenTokens.Add(backToken);

                frontToken = frontToken.Next;
                backToken = backToken.Previous;
            }

            // 2)
            if (frontToken == null || backToken == null || frontToken.Id > backToken.Id)
            {
                // If peeling met or crossed in the middle, nothing is left inside. The whole range
                // is then kept and nothing is marked: '(' ')' alone comes back unchanged. In
                // contrast, '(' 'a' 'b' ')' stops at 'a'/'b', marks the parens and returns
                // 'a','b'.
                frontToken = startToken;
                backToken = endToken;
                parenTokens.Clear();
            }

            foreach (var parenToken in parenTokens)
            {
                // The outer delimiters are tagged but left out of the returned list.
                parenToken.AddCategories("ReferenceClauseDelimiter");
            }

            // The returned range follows Next links from the first inner token to the last.
            for (; frontToken != null && frontToken.Id <= backToken.Id; frontToken = frontToken.Next)
            {
                result.Add(frontToken);
            }

            return result;
        }
    }
}
