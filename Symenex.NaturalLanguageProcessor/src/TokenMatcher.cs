using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// A character-by-character recognizer used by Tokenizer.Tokenize, MetaTokenize and
    /// Recategorize. Start resets it; IsMatchSoFar is then fed one character at a time from index
    /// 0 until it answers None. LongestIndexExactMatch is the last index answered Exact (-1 for
    /// none), so the token is the text up to and including that index. Matched adds the
    /// categories to the token built from that text.
    /// </summary>
    public abstract class TokenMatcher
    {
        /// <summary>
        /// A suppressed match advances the tokenizer without adding a token.
        /// </summary>
        protected bool _supressToken;
        /// <summary>
        /// The categories Matched may add; RemoveCategories takes them off again.
        /// </summary>
        protected readonly HashSet<string> MatchedCategories = new HashSet<string>();

        public TokenMatcherStartsWithFilter StartsWithFilter { get; set; }
        public TokenMatcherContext Context { get; set; }
        public bool SuppressToken => _supressToken;
        public int LongestIndexExactMatch { get; protected set; } = -1;

        public virtual void Start()
        {
            LongestIndexExactMatch = -1;
        }

        public TokenMatch IsMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            TokenMatch match = CheckMatchSoFar(indexSoFar, mostRecentCharacter);
            if (match == TokenMatch.Exact)
            {
                LongestIndexExactMatch = indexSoFar;
            }
            return match;
        }

        protected abstract TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter);

        public abstract void Matched(IToken token);

        public void RemoveCategories(IToken token)
        {
            token?.RemoveCategories(MatchedCategories);
        }
    }
}
