/*
 * Helpers over token sequences. GetCombinedText joins tokens into text, rebuilding the spacing
 * from each token's before and after whitespace flags and optionally converting case per token.
 * MostPopularText picks one phrase from a list: it keys each phrase by its text from
 * GetCombinedText and leaves the choice to MostPopular.GetMostPopular.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
    public static class TokenHelper
    {
        /// <summary>
        /// Returns null for a null or empty list, when GetMostPopular returns null, or when the
        /// chosen Source is not an ITokenResultPhrase. Null phrases are skipped. The ranking rule
        /// lives in MostPopular.GetMostPopular.
        /// </summary>
        public static ITokenResultPhrase MostPopularText(List<ITokenResultPhrase> phrases)
        {
            if (phrases != null && phrases.Count>0)
            {
                var popular = new List<MostPopular>();
                foreach (ITokenResultPhrase phrase in phrases)
                {
                    if (phrase != null)
                    {
                        // Each candidate carries its combined text, its lowest token id and the
                        // phrase itself, which comes back out through Source.
                        var pop = new MostPopular(GetCombinedText(phrase.Tokens), phrase.GetLowestTokenId(), phrase);
                        popular.Add(pop);
                    }
                }

                var mostPopular = MostPopular.GetMostPopular(popular);
                if (mostPopular != null)
                {
                    return mostPopular.Source as ITokenResultPhrase;
                }
            }
            return null;
        }

        /// <summary>
        /// Extension forms of Token.AddCategory for token lists.
        /// </summary>
        public static void AddCategory(this IEnumerable<IToken> tokens, string category) => Token.AddCategory(tokens, category);
        public static void AddCategory(this IEnumerable<IToken> tokens, HashSet<string> categories) => Token.AddCategory(tokens, categories);

        public static String GetCombinedText(this IEnumerable<IToken> tokens,
            String whiteSpace = " ",
            String convertToCase = null,
            List<String> convertToCases = null,
            Boolean casesDoesNotIncludeNonWords = true,
            Boolean convertTabToSpace = true,
            Func<IToken, String> getTokenText = null,
            Boolean retainNonBreaking = false)
        {

            // A null sequence gives an empty string. Null items inside the sequence are skipped
            // without changing any whitespace state.
            if (tokens == null) return string.Empty;

            var resultTokens = new StringBuilder();
            var anyFoundYet = false;
            var anyWhiteFoundYet = false;
            var hasNonBreakingWhiteAfter = false;
            var hasTabAfter = false;
            var i = 0;

            foreach (var token in tokens)
            {
                if (token != null)
                {
                    if (anyFoundYet)
                    {
                        // A separator is written only between two appended tokens, and only when
                        // the current token has whitespace before it or the previous one had
                        // whitespace after it. Leading and trailing whitespace is therefore never
                        // written, and each gap gets at most one separator.
                        if (token.HasWhiteSpaceBefore || anyWhiteFoundYet)
                        {
                            // Separator priority: a tab when tabs are kept and either side of the
                            // gap is a tab; then U+00A0 when non-breaking spaces are kept and the
                            // last token with whitespace after it had HasNonBreakingSpaceAfter;
                            // otherwise whiteSpace.
                            if (!convertTabToSpace && (token.HasTabBefore || (anyWhiteFoundYet && hasTabAfter)))
                            {
                                resultTokens.Append('\t');
                            }
                            else if (retainNonBreaking && hasNonBreakingWhiteAfter)
                            {
                                resultTokens.Append('\u00A0');
                            }
                            else
                            {
                                resultTokens.Append(whiteSpace);
                            }
                            anyWhiteFoundYet = false;
                        }
                    }
                    else
                    {
                        anyFoundYet = true;
                    }

                    String text;

                    // Text comes from getTokenText if given, then the non-breaking hyphen for
                    // NonBreakingHyphen tokens, then Text. The case conversion below applies to
                    // whichever one was chosen.
                    if (getTokenText != null)
                    {
                        text=getTokenText(token);
                    }
                    else if (retainNonBreaking && token.HasCategory("NonBreakingHyphen"))
                    {
                        text = StringHelper.NonBreakingHyphenString;
                    }
                    else
                    {
                        text=token.Text;
                    }

                    // convertToCases is used one entry per converted token. When
                    // casesDoesNotIncludeNonWords is true, only Word tokens take an entry and
                    // other tokens stay unchanged. For example, cases [A, B] over hello , world
                    // apply A to hello and B to world. Once the list runs out, later tokens use
                    // convertToCase if it is given.
                    if (convertToCases != null && i < convertToCases.Count)
                    {
                        if (!casesDoesNotIncludeNonWords || token.HasCategory("Word"))
                        {
                            text = NaturalWordHelper.ToCase(text, convertToCases[i++], NaturalWordHelper.Case(text));
                        }
                    }
                    else if (convertToCase != null)
                    {
                        text = NaturalWordHelper.ToCase(text, convertToCase, NaturalWordHelper.Case(text));
                    }
                    resultTokens.Append(text);

                    // The tab and non-breaking flags are updated only when a token has whitespace
                    // after it. They are read when the next separator is written.
                    if (token.HasWhiteSpaceAfter)
                    {
                        anyWhiteFoundYet = true;
                        hasTabAfter = token.HasTabAfter;
                        hasNonBreakingWhiteAfter = token.HasCategory("HasNonBreakingSpaceAfter");
                    }
                }
            }
            return resultTokens.ToString();
        }

    }
}
