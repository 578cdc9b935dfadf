namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches a run of underscores, the blank line of a form to be filled in.
    /// </summary>
    public class TokenMatcherUnderscoreField : TokenMatcher
    {
        public TokenMatcherUnderscoreField()
        {
            StartsWithFilter = TokenMatcherStartsWithFilter.Punctuation;
            MatchedCategories.Add(TokenCategory.Field);
            MatchedCategories.Add(TokenCategory.FieldUnderscore);
        }

        public override void Matched(IToken token)
        {
            token.AddCategories(TokenCategory.Field, TokenCategory.FieldUnderscore);
        }

        protected override TokenMatch CheckMatchSoFar(int indexSoFar, char mostRecentCharacter)
        {
            return mostRecentCharacter == '_' ? TokenMatch.Exact : TokenMatch.None;
        }
    }
}
