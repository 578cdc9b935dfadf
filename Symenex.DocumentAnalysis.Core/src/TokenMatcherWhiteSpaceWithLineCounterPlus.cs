/*
 * Matches runs of whitespace, including the left-to-right mark, and tags each match WhiteSpace,
 * adding Tab when the text contains a tab character. LineCount keeps the line count of the last
 * match that was not a single space, and is reset to 0 by a single space.
 */
using System;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    public sealed class TokenMatcherWhiteSpaceWithLineCounterPlus : TokenMatcher
    {
        private static readonly char LeftToRightMark = Convert.ToChar(8206);
        public int LineCount;
        public TokenMatcherWhiteSpaceWithLineCounterPlus()
        {
            StartsWithFilter = TokenMatcherStartsWithFilter.WhiteSpace;
            _supressToken = true;
        }
        public override void Matched(IToken token)
        {
            token.AddCategories("WhiteSpace");
            // A single space resets LineCount to 0 without counting; any other run, e.g. "\t" or
            // "\r\n ", is measured by Calculate.
            if (token.Text != " ")
            {
                if (Calculate(token.Text))
                {
                    token.AddCategories("Tab");
                }
            }
            else
            {
                LineCount = 0;
            }
        }
        /// <summary>
        /// Sets LineCount as a side effect before reporting whether the text holds a tab.
        /// </summary>
        public bool Calculate(string text)
        {
            LineCount = StringHelper.CountLines(text, 0, 0);
            return StringHelper.Contains(text, '\t');
        }
        protected override TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            // Any whitespace character or the left-to-right mark gives Exact; anything else gives
            // None.
            if (char.IsWhiteSpace(mostRecentCharacter) || mostRecentCharacter == LeftToRightMark)
            {
                return TokenMatch.Exact;
            }
            return TokenMatch.None;
        }
    }


}
