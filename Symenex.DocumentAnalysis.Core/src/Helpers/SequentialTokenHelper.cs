/*
 * Navigation helpers over the doubly linked token list: bounded searches in either direction,
 * bracket matching, tokens strictly between two tokens, and hyphenated word groups. For
 * hyphenation, GetFirstTokenInHyphenation walks back to the group's start, jumping over
 * parenthesized parts through FindMatchingDelimiter. GatherHyphenation then walks forward, using
 * HasHyphenatedToken to decide whether a word, a hyphen and the next word are joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Helpers
{
    internal static class SequentialTokenHelper
    {
        /// <summary>
        /// Tests start first, then each following token, with end included in the search; a null
        /// end searches to the end of the list. Returns null when end or the list end is passed
        /// without a match.
        /// </summary>
        public static ISequentialToken FindNextTokenWhere(Predicate<ISequentialToken> predicate, ISequentialToken start, ISequentialToken end = null)
        {
            var token = start;

            while (token != null)
            {
                if (predicate(token)) break;

                if (token == end)
                {
                    token = null;
                    break;
                }

                token = token.Next;
            }

            return token;
        }

        /// <summary>
        /// Mirror of FindNextTokenWhere that walks back from end to start, both included; a null
        /// end returns null at once.
        /// </summary>
        public static ISequentialToken FindLastTokenWhere(Predicate<ISequentialToken> predicate, ISequentialToken start, ISequentialToken end)
        {
            var token = end;

            while (token != null)
            {
                if (predicate(token)) break;

                if (token == start)
                {
                    token = null;
                    break;
                }

                token = token.Previous;
            }

            return token;
        }

        /// <summary>
        /// Parentheses and brackets feed one combined count, and the walk stops where the sum
        /// returns to zero. Example from "(": ( a [ b ] ) counts 1, 1, 2, 2, 1, 0 and returns the
        /// ")". Starting at a closing token walks backward instead. Returns null when exit is
        /// reached, the paragraph rule triggers, or maxTokensToCheck tokens are checked without
        /// balance.
        /// </summary>
        public static ISequentialToken FindMatchingDelimiter(this ISequentialToken tokenToMatch, ISequentialToken exit = null, int maxTokensToCheck = int.MaxValue, bool confineToParagraph = true)
        {
            var openParenCount = 0;
            var openBracketCount = 0;

            // Delimiters already tagged as missing their partner are not matched.
            if (tokenToMatch == null || tokenToMatch.HasCategory("MissingClosing") || tokenToMatch.HasCategory("MissingOpening")) return null;

            if (!tokenToMatch.IsTextEqual("(") && !tokenToMatch.IsTextEqual("[") && !tokenToMatch.IsTextEqual(")") && !tokenToMatch.IsTextEqual("]")) return null;

            var findClosing = tokenToMatch.IsTextEqual("(") || tokenToMatch.IsTextEqual("[");
            var nextToken = tokenToMatch;
            var step = 0;
            var originalLineNumber = tokenToMatch.LineNumber;

            while (nextToken != null && step < maxTokensToCheck)
            {
                if (nextToken.IsTextEqual("(")) openParenCount++;
                if (nextToken.IsTextEqual(")")) openParenCount--;

                if (nextToken.IsTextEqual("[")) openBracketCount++;
                if (nextToken.IsTextEqual("]")) openBracketCount--;

                if (openParenCount + openBracketCount == 0) break;

                if (nextToken == exit)
                {
                    nextToken = null;
                    break;
                }

                // The starting token is exempt; any other token on another line or after a line
                // break ends the search.
                if (confineToParagraph && nextToken != tokenToMatch && (nextToken.LineNumber != originalLineNumber || nextToken.LineBreakBefore))
                {
                    nextToken = null;
                    break;
                }


                nextToken = findClosing ? nextToken.Next : nextToken.Previous;
                step++;
            }

            // Also covers a maxTokensToCheck of zero, where the loop never runs.
            if (step == maxTokensToCheck) nextToken = null;

            return nextToken;
        }

        /// <summary>
        /// Returns the tokens strictly after first and strictly before last, so last must lie after
        /// first in the list. Adjacent tokens give an empty list.
        /// </summary>
        public static IEnumerable<ISequentialToken> GetTokensInBetween(this ISequentialToken first, ISequentialToken last)
        {
            var list = new List<ISequentialToken>();

            if (first != null && last != null)
            {
                var lastToken = first.Next;

                while (lastToken != last)
                {
                    list.Add(lastToken);
                    lastToken = lastToken.Next;
                }
            }

            return list;
        }

        public static IEnumerable<ISequentialToken> GetFullHyphenatedTokenGroup(this ISequentialToken token)
        {
            var tokens = new List<ISequentialToken>();

            var firstToken = GetFirstTokenInHyphenation(token);
            if (firstToken == null) return tokens;

            // A leading hyphen at the group's start is skipped, so the group begins on a word.
            if (StringHelper.IsHyphen(firstToken.Text) && firstToken.Next != null)
            {
                firstToken = firstToken.Next;
            }

            tokens.AddRange(GatherHyphenation(firstToken));

            return tokens;
        }

        /// <summary>
        /// Collects the group from its first token, adding each joined hyphen and following word. A
        /// "(" opens a nested gather, kept only when a ")" directly follows it. For
        /// "state-of-the-art" this yields seven tokens. If the ")" is missing, the tokens collected
        /// so far are returned without the parenthesized part.
        /// </summary>
        private static IEnumerable<ISequentialToken> GatherHyphenation(ISequentialToken token)
        {
            var tokens = new List<ISequentialToken> {token};

            while (token != null)
            {
                if (HasHyphenatedToken(token))
                {
                    tokens.Add(token.Next);
                    tokens.Add(token.Next.Next);

                    token = tokens.Last();
                }
                else if (token.IsTextEqual("(") && token.Next != null)
                {
                    var subTokens = GatherHyphenation(token.Next);

                    if (subTokens.Any())
                    {
                        var parenthesisEnding = subTokens.Last().Next;
                        if (parenthesisEnding != null && parenthesisEnding.IsTextEqual(")"))
                        {
                            tokens.AddRange(subTokens);
                            tokens.Add(parenthesisEnding);

                            token = tokens.Last();
                        }
                        else
                        {
                            return tokens;
                        }
                    }
                }
                else
                    break;
            }

            return tokens;
        }

        /// <summary>
        /// Steps back while a hyphen and a non-hyphen touch with no white space between them, so
        /// from "art" in "state-of-the-art" it reaches "state". A ")" jumps to its matching "("; if
        /// none is found the result is null.
        /// </summary>
        public static ISequentialToken GetFirstTokenInHyphenation(ISequentialToken token)
        {
            var firstToken = token;

            while (firstToken != null)
            {
                if (firstToken.Previous == null) break;

                if (StringHelper.IsHyphen(firstToken.Text) != StringHelper.IsHyphen(firstToken.Previous.Text) && !firstToken.HasWhiteSpaceBefore && !firstToken.Previous.HasWhiteSpaceAfter)
                {
                    firstToken = firstToken.Previous;
                    continue;
                }

                if (firstToken.IsTextEqual(")"))
                {
                    firstToken = FindMatchingDelimiter(firstToken);
                    continue;
                }

                break;
            }

            return firstToken;
        }

        /// <summary>
        /// True only when token, a hyphen and a second token form one unbroken run on one line.
        /// </summary>
        public static bool HasHyphenatedToken(this ISequentialToken token)
        {
            var maybeHyphen = token?.Next;

            if (maybeHyphen == null || !StringHelper.IsHyphen(maybeHyphen.Text)) return false;

            var secondToken = maybeHyphen.Next;

            if (secondToken == null) return false;

            // Rejects runs such as "--x" where either end is itself a hyphen.
            if (StringHelper.IsHyphen(token.Text) || StringHelper.IsHyphen(secondToken.Text)) return false;

            // Sandwiched white-space invalidates hyphenation
            if (token.HasWhiteSpaceAfter || maybeHyphen.HasWhiteSpaceBefore || maybeHyphen.HasWhiteSpaceAfter || secondToken.HasWhiteSpaceBefore)
                return false;

            // Line Number contingency check
            if (token.LineNumber != maybeHyphen.LineNumber || token.LineNumber != secondToken.LineNumber
                || maybeHyphen.LineBreakBefore || secondToken.LineBreakBefore)
                return false;


            return true;
        }

        public static ISequentialToken GetHyphenatedToken(ISequentialToken token)
        {
            ISequentialToken hypToken = null;

            if (HasHyphenatedToken(token))
            {
                hypToken = token.Next.Next; // Always call HasHyphenatedToken first.
            }

            return hypToken;
        }
    }
}
