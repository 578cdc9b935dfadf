/*
 * Collects static checks and builders used to judge where a subject's tokens sit in a document:
 * outside tables or tables of contents, in a heading, at a sentence start, as a list marker, or as
 * punctuation only. Most checks read only the first non-null token, using its categories, font
 * style, position fields or its Previous and Next neighbours. The builders make a merged token
 * from two tokens and a TokenResult tree anchored on a token sequence with one child per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    internal class SubjectHelpers
    {
        //******************************************************************************************************************
        internal static ISequentialToken CreateNewConcatenated(ISequentialToken baseToken, ISequentialToken concatenateThis)
        {
            // Both tokens are needed, otherwise null is returned. The base is merged into a fresh
            // token first and the second token is appended after it, so the combined text reads
            // base then appended, and the new token is the only target ConcatenateTo writes to.
            if (baseToken != null && concatenateThis != null)
            {
                var formCombined = SequentialTokenPlus.CreateSequentialTokenPlus();
                baseToken.MergeTo(formCombined, true);
                concatenateThis.ConcatenateTo(formCombined, true);
                return formCombined;
            }
            return null;
        }


        //******************************************************************************************************************
        internal static bool IsOutsideOfTable(ISubject tokenBag)
        {
            if (tokenBag != null)
            {
                return (SubjectHelpers.IsOutsideOfTable(tokenBag.Tokens));
            }
            return false;
        }
        /// <summary>
        /// Only the first non-null token decides the result for the whole sequence; an empty or
        /// all-null sequence gives false.
        /// </summary>
        internal static bool IsOutsideOfTable(IEnumerable<IToken> tokens)
        {
            if (tokens != null)
            {
                return (IsOutsideOfTable(tokens.FirstOrDefault(token => token != null)));
            }
            return false;
        }
        internal static bool IsOutsideOfTable(IToken token)
        {
            // Tokens tagged as table of contents or table footnote count as inside a table even
            // when Table.InTable does not say so.
            return (token != null && !token.HasCategory("Toc", "TocTyped", "TableFootnote") && !Symenex.DocumentAnalysis.Core.Common.Shared.Table.InTable(token));
        }

        internal static bool IsOutsideOfToc(IToken token)
        {
            // Unlike IsOutsideOfTable, table footnotes and table membership are not checked here.
            return (token != null && !token.HasCategory("Toc", "TocTyped"));
        }

        internal static ITokenResult CreateAnchoredTokenResult<TInstance>(IEnumerable<IToken> anchorSource, IEnumerable<TInstance> instances, string groupName, string text = null) where TInstance : ISubject
        {
            TokenResult result = null;

            result = new TokenResult(new List<IToken>(anchorSource), groupName);
            // Null is returned when the result has no text sources or its first source is null.
            if (result.TextSources != null && result.TextSources[0] != null)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    result.Text = text;
                }
                if (instances != null && instances.Any())
                {
                    // The first text source is marked as the anchor only when at least one
                    // instance exists; each non-null instance then becomes a child result under
                    // the same group name, built from a copy of its tokens.
                    result.TextSources[0].Anchor = true;
                    if (result.Children == null)
                    {
                        result.Children = new List<ITokenResult>();
                    }
                    foreach (var instance in instances)
                    {
                        if (instance != null)
                        {
                            var subResult = new TokenResult(new List<IToken>(instance.Tokens), groupName);
                            result.Children.Add(subResult);
                        }
                    }
                }
                return result;
            }
            return null;
        }

        internal static bool IsLikelyAtStartOfSentence(Instances.ISubjectInstance instance)
        {
            if (instance != null)
            {
                // The first non-null token must be an ISequentialTokenPlus with WordNumber 1; any
                // other token type gives false.
                var first = instance.Tokens.FirstOrDefault(token => token != null) as ISequentialTokenPlus;
                return ((first != null) && first.WordNumber == 1);
            }
            return false;
        }
        internal static bool IsLikelyInHeading(Instances.ISubjectInstance instance)
        {
            if (instance != null && instance.Tokens != null)
            {
                var first = instance.Tokens.FirstOrDefault(token => token != null) as ISequentialTokenPlus;
                if (first != null)
                {
                    return IsLikelyInHeading(first);
                }
            }
            return false;
        }
        internal static bool IsLikelyInHeading(ISequentialTokenPlus token)
        {
            if (token != null)
            {
                Predicate<ISequentialToken> meetsCriteria = (tok) => ((tok as ISequentialTokenPlus).FontStyle.HasFlag(Symenex.DocumentAnalysis.Core.Common.EFontStyle.Bold));
                var sentenceExclude = new string[] { ".", "!", "?", ":", ";", "," };
                var tokenFirstInLine = Symenex.DocumentAnalysis.Core.Common.Shared.FindFirstTokenInLine(token);
                var tokenLastInLine = Symenex.DocumentAnalysis.Core.Common.Shared.FindLastTokenInLine(token);
                var text = tokenFirstInLine.Text;
                // A paragraph longer than 225 characters never counts as a heading.
                var paraUnder225chars = Symenex.DocumentAnalysis.Core.Common.Shared.GetParagraphCharacterCount(token, true) <= 225;
                // The last token of the line is compared by exact text, so a line ending in a
                // period, colon or comma is rejected.
                var lastWordNotInExcludeList = !sentenceExclude.Contains(tokenLastInLine.Text);
                var isManualNumberedList = tokenFirstInLine.HasCategory("ReferenceNumbering");
                var noNonexcludedWordIsLowercase = !Symenex.DocumentAnalysis.Core.Common.Shared.AnyNonExcludedSentenceWordIsLowercase(token);
                var allParaTokensMeetCriteria = Symenex.DocumentAnalysis.Core.Common.Shared.AllParagraphTokensMeetCriteria(token, meetsCriteria);
                // For a manually numbered line whose first token is a single character, that
                // character must not be a bullet, geometric shape, hyphen, private-use character
                // or the letter "o", so bullet-style markers are rejected.
                var notManualNumbereListOrNotBullet = !isManualNumberedList || (text.Length != 1 || (!StringHelper.IsBullet(text) && !StringHelper.IsGeometricShape(text) && !StringHelper.IsHyphen(text) && !StringHelper.IsPrivateUseAreaCharacter(text) && text != "o"));
                // After those gates, the line passes if it is manually numbered, has no lowercase
                // non-excluded word, or satisfies the bold predicate across the paragraph.
                // Example: a 40-character line that ends in "Terms", is not numbered and has a
                // lowercase word can pass only through the bold check.
                return (paraUnder225chars && lastWordNotInExcludeList && notManualNumbereListOrNotBullet && (isManualNumberedList || noNonexcludedWordIsLowercase || allParaTokensMeetCriteria));
            }
            return false;
        }
        internal static int GetTextLengthFromTo(ISequentialToken from, ISequentialToken to)
        {
            // Starts at -1, so the result is one less than the summed text length, and null
            // endpoints return -1. Example: from "ab" to the next token "cde" gives -1 + 2 + 3 =
            // 4.
            var length = -1;
            if (from != null && to != null)
            {
                var current = from;
                var loopCounter = 0;
                while (current != null)
                {
                    length += current.Text.Length;
                    loopCounter++;
                    if (current == to)
                    {
                        break;
                    }
                    else if (loopCounter > 1024)
                    {
                        break;
                    }
                    current = current.Next;
                }
            }
            return length;
        }
        internal static bool IsLikelyAlphaNumberingScheme<TToken>(List<TToken> instanceTokens) where TToken : IToken
        {
            // Matches a lone one-character token that either has a manual or list numbering
            // category or comes directly after a numbering keyword token.
            if (instanceTokens?.Count == 1 && instanceTokens[0] != null)
            {
                var token = instanceTokens[0];
                if (!string.IsNullOrWhiteSpace(token.Text) && token.Text.Length == 1)
                {
                    if (token.HasCategory("ReferenceListnumManual", "ListnumList"))
                    {
                        return true;
                    }
                    else if ((token as ISequentialToken)?.Previous?.HasCategory("ReferenceNumberingKeyword") == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        internal static bool SpansMultipleTableCells<TToken>(IEnumerable<TToken> instanceTokens) where TToken : IToken
        {
            if (instanceTokens != null)
            {
                bool first = true;

                foreach (TToken token in instanceTokens)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        // The first token is skipped; the result is true as soon as any later
                        // token has a table cell.
                        if ((token as ISequentialTokenPlus)?.TableCell != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one of the given collections holds only punctuation; null or empty
        /// input gives false.
        /// </summary>
        internal static bool HasSolelyPunctuationCollection(params IReadOnlyCollection<IToken>[] tokenCollections)
        {
            bool result = false;

            if (tokenCollections != null)
            {
                foreach (var collection in tokenCollections)
                {
                    if (IsSolelyPunctuationCollection(collection))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
        private static bool IsSolelyPunctuationCollection(IReadOnlyCollection<IToken> collection)
        {
            bool result = false;


            if (collection != null)
            {
                // The flag records that a non-null token has been seen, so an empty or all-null
                // collection stays false; any non-null token whose text is not punctuation ends
                // the scan with false.
                bool first = false;
                foreach (var token in collection)
                {
                    if (!first && token != null)
                    {
                        result = first = true;
                    }
                    if (token != null && !StringHelper.IsPunctuation(token.Text))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }
        internal static bool IsRomanNumeralPrecededByNumberingKeyword(List<IToken> instanceTokens)
        {
            ISequentialToken first = null;
            if (instanceTokens != null)
            {
                foreach (var token in instanceTokens)
                {
                    if (token != null)
                    {
                        // Every non-null token must carry RomanNumeral, and the first non-null one
                        // must be a sequential token whose previous token has
                        // ReferenceNumberingKeyword; an empty list gives false.
                        if (first == null)
                        {
                            first = token as ISequentialToken;
                        }
                        if (!token.HasCategory("RomanNumeral"))
                        {
                            return false;
                        }
                    }
                }
            }
            return (first?.Previous?.HasCategory("ReferenceNumberingKeyword")) == true;
        }

        internal static IEnumerable<IToken> GetTokensWithCategory(IEnumerable<IToken> tokens, string category)
        {
            // The filter is deferred, so categories are read only when the result is enumerated; a
            // null sequence makes Where throw ArgumentNullException.
            return tokens.Where(x => x.HasCategory(category));
        }

    }
}
