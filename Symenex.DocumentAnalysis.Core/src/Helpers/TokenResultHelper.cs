/*
 * Extension methods on TokenResult: a capitalization test over its tokens, and two comparisons of
 * the TextIndex spans from HeadToken to TailToken, both ends included.
 */
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Helpers
{
    public static class TokenResultHelper
    {
        /// <summary>
        /// Any Word token that is not Capitalized, MixedCase, DotNumber or Uppercase, and not in
        /// the localized IgnoreCapitalization set, gives false. Otherwise the last token decides:
        /// it gives false only when tagged Uppercase without Capitalized or MixedCase. Null or
        /// empty results are false.
        /// </summary>
        public static bool IsCapitalized(this TokenResult tokenResult)
        {
            if (tokenResult?.Tokens == null || tokenResult.Tokens.Count == 0) return false;

            var lastTokenIsUpperCase = false;
            var lastTokenIsCapitalized = false;
            var localizedTokens = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.IgnoreCapitalization);

            foreach (var token in tokenResult.Tokens)
            {
                if (token.CategoriesCount > 0 && token.HasCategory("Word") && !token.HasCategory("Capitalized", "MixedCase", "DotNumber", "Uppercase") && !localizedTokens.Contains(token.Text))
                    return false;

                lastTokenIsUpperCase = token.HasCategory("Uppercase");
                lastTokenIsCapitalized = token.HasCategory("Capitalized", "MixedCase");
            }

            return !lastTokenIsUpperCase || lastTokenIsCapitalized;
        }

        public static bool TokensOverlap(this TokenResult thisResult, TokenResult otherResult)
        {
            if (thisResult == null || otherResult == null) return false;

            var firstStart = thisResult.HeadToken.TextIndex;
            var firstEnd = thisResult.TailToken.TextIndex;
            var secondStart = otherResult.HeadToken.TextIndex;
            var secondEnd = otherResult.TailToken.TextIndex;

            // Spans that share even one index overlap: 10–20 and 20–30 give true.
            return firstStart <= secondEnd && !(secondStart > firstEnd);
        }

        public static bool Subsumes(this TokenResult thisResult, TokenResult otherResult)
        {
            if (thisResult == null || otherResult == null) return false;

            var firstStart = thisResult.HeadToken.TextIndex;
            var firstEnd = thisResult.TailToken.TextIndex;
            var secondStart = otherResult.HeadToken.TextIndex;
            var secondEnd = otherResult.TailToken.TextIndex;

            // True when the other span lies inside this one; equal spans subsume each other.
            return firstStart <= secondStart && !(firstEnd < secondEnd);
        }
    }
}
