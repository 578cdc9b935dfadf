using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches a run of whitespace and records how many line breaks it holds. Tokenize keeps no
    /// token for it: it only marks the neighbours and advances the line count.
    /// </summary>
    public sealed class TokenMatcherWhiteSpaceWithLineCounter : TokenMatcher
    {
        public int LineCount;

        public TokenMatcherWhiteSpaceWithLineCounter()
        {
            StartsWithFilter = TokenMatcherStartsWithFilter.WhiteSpace;
            _supressToken = true;
            MatchedCategories.Add(TokenCategory.WhiteSpace);
            MatchedCategories.Add(TokenCategory.Tab);
        }

        public override void Matched(IToken token)
        {
            token.AddCategories(TokenCategory.WhiteSpace);
            if (token.Text != " ")
            {
                if (Calculate(token.Text))
                {
                    token.AddCategories(TokenCategory.Tab);
                }
            }
            else
            {
                LineCount = 0;
            }
        }

        /// <summary>
        /// Sets LineCount to the number of line breaks in text and tells whether it holds a tab.
        /// </summary>
        public bool Calculate(string text)
        {
            LineCount = StringHelper.CountLines(text, 0, 0);
            return StringHelper.Contains(text, '\t');
        }

        protected override TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            return char.IsWhiteSpace(mostRecentCharacter) ? TokenMatch.Exact : TokenMatch.None;
        }
    }
}
