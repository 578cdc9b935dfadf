/*
 * Finds candidate cased phrases in a token stream. MatchCandidates walks the tokens once and opens
 * a run at a cased token. It extends the run over body tokens such as cased words, qualifying
 * prepositions, integers, hyphens and ampersands, then closes it at a tail token on the head's
 * line and emits a SemanticUnit from head to tail. The private extension predicates decide which
 * tokens can open, continue or end a run, looking ahead and behind through Next and Previous.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
    internal static class TermsUsedButNotDefinedMatcher
    {
        private static readonly string[] NotAllowedAfterPrepositionCategories = { "Toc", "Toa", "TermDefinition", "ReferenceTyped" };
        public static readonly HashSet<string> MathSymbols = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "+", "-", "*", "/", "^", "%", "×", "✕", "÷", "=", "<", ">", "±", "≤", "≥" };

        /// <summary>
        /// With stopAfterFirstMatch the list holds at most one unit. For example, in "Lessee shall
        /// pay", a Capitalized "Lessee" followed by a lowercase, non-body "shall" becomes a
        /// one-token unit, because the head can also be its own tail.
        /// </summary>
        public static List<SemanticUnit> MatchCandidates(TokenLinkedList tokens, bool stopAfterFirstMatch = false)
        {
            var returnList = new List<SemanticUnit>();

            ISequentialToken head = null;

            foreach (ISequentialToken token in tokens)
            {
                if (token.HasCategory("TocTyped"))
                {
                    continue;
                }

                if (head == null)
                {
                    head = token.IsCased() ? token : null;
                }

                // A tail must be on the head's line and, unless it is the head itself, must not
                // start after a line break.
                var tail = head != null && head.LineNumber == token.LineNumber && ((head.Id == token.Id || !token.LineBreakBefore) && token.IsTail()) ? token : null;

                if (head != null && tail != null)
                {
                    returnList.Add(new SemanticUnit(head, tail));

                    if (stopAfterFirstMatch)
                    {
                        return returnList;
                    }

                    head = null;
                    continue;
                }
                
                // Every cased token is also body, so a head is never reset on the token that
                // opened it. A non-body token ends the run without producing a unit.
                if (head != null && !token.IsBody())
                {
                    head = null;
                }
            }

            return returnList;
        }

        /// <summary>
        /// A lowercase token counts as cased when a valid hyphen joins it to a following cased
        /// token, checked recursively through Next.Next. Every cased token must also pass
        /// IsValidSymbol.
        /// </summary>
        private static bool IsCased(this ISequentialToken token)
        {
            return token != null
                && (token.HasCategory("Capitalized") || token.HasCategory("Uppercase") || token.HasCategory("MixedCase")
                || token.HasCategory("Lowercase") && token.Next != null && token.Next.IsValid("-", false) && token.Next.Next.IsCased())
                && token.IsValidSymbol();
        }

        private static bool IsBody(this ISequentialToken token)
        {
            return token != null
                && ((token.Text == "/" && token.HasCategory("TermInstance"))
                || token.IsCased() || token.IsValidPreposition() || token.HasCategory("Integer") || token.IsValid("-", false)
                || token.IsValid("&", true) || Characters.TrademarkCopyRightEtcStrings.Contains(token.Text));
        }

        /// <summary>
        /// A token ends a run when nothing follows it, the next token is not body, or the next
        /// token is on a later line or follows a line break.
        /// </summary>
        private static bool IsTail(this ISequentialToken token)
        {
            return token != null && (token.Next == null || !token.Next.IsBody() || token.LineNumber < token.Next.LineNumber
                || token.Next.LineBreakBefore);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true in two cases. The first is a
        /// token equal to text that is followed by a Word token with different text, with no space
        /// or tab around it unless allowWhiteSpace is set. The second is any token directly after
        /// one equal to text, so both a hyphen and the word after it pass.
        /// </summary>
        private static bool IsValid(this ISequentialToken token, string text, bool allowWhiteSpace)
        {
            return token.Next != null && token.Text == text && token.Next.Text != text
                && (allowWhiteSpace || !(token.HasWhiteSpaceAfter || token.HasWhiteSpaceBefore || token.HasTabAfter || token.HasTabBefore))
                && token.Next.HasCategory("Word")
                || token.Previous != null && token.Previous.Text == text;
        }

        /// <summary>
        /// A preposition counts as body only when a cased token follows on the same line, or a
        /// second preposition and then a cased token do, with no line break in between. HasCategory
        /// must also report false for NotAllowedAfterPrepositionCategories on that cased token. For
        /// example, the "of" in "Bill of Rights" keeps the run open.
        /// </summary>
        private static bool IsValidPreposition(this ISequentialToken token)
        {
            if (!token.HasCategory("Preposition") || token.Next == null)
            {
                return false;
            }

            if (token.LineNumber != token.Next.LineNumber || token.Next.LineBreakBefore)
            {
                return false;
            }

            return token.Next.IsCased() && !token.Next.HasCategory(NotAllowedAfterPrepositionCategories)
                || (token.Next.HasCategory("Preposition") && token.Next.Next != null && token.Next.Next.IsCased()
                && !token.Next.Next.HasCategory(NotAllowedAfterPrepositionCategories) && token.LineNumber == token.Next.Next.LineNumber && !token.Next.Next.LineBreakBefore);
        }

        /// <summary>
        /// Tokens outside the Symbol category always pass; symbols fail when they are punctuation
        /// or appear in MathSymbols.
        /// </summary>
        private static bool IsValidSymbol(this ISequentialToken token)
        {
            if(token == null)
            {
                return false;
            }

            if (!token.HasCategory("Symbol"))
            {
                return true;
            }

            if (StringHelper.IsPunctuation(token.Text) || MathSymbols.Contains(token.Text))
            {
                return false;
            }

            return true;
        }
    }
}
