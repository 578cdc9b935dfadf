/*
 * Static helpers that work on a linked token stream. Each token links to Previous and Next and
 * carries a LineNumber, which is treated as the paragraph, and a SentenceNumber. The FindFirst and
 * FindLast walkers locate paragraph and sentence boundaries by following neighbours until one of
 * those numbers changes. The case, style, character-count and table tests build on those walkers.
 * Text builders rebuild strings from tokens, putting numbering and list elements in place of the
 * token text, and string helpers normalize or strip special characters. The category arrays and
 * the FieldCodes map are filled once by the static constructor and are then shared by the
 * predicates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System.Drawing;
using System.IO.Compression;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public static class Shared
    {
        /// <summary>
        /// Categories that make a word count as not uppercased. IsParagraphUppercased rejects a
        /// paragraph when any of its tokens, the last one included, has one of them.
        /// </summary>
        public static readonly String[] NotUppercaseCategories;
        /// <summary>
        /// Categories of numbering tokens. FindFirstNonNumberingTokenInLine and
        /// AnyNonExcludedSentenceWordIsLowercase skip leading tokens that have any of them, so
        /// leading numbering is not taken as the first word.
        /// </summary>
        public static readonly String[] NumberingCategories;
        /// <summary>
        /// Reference categories, which IsParagraphCapitalized lets stay lowercase inside a
        /// capitalized paragraph.
        /// </summary>
        public static readonly String[] ReferenceCategories;
        public static readonly String[] UbndCategories;
        public static readonly String[] DefinitionCategories;
        /// <summary>
        /// Holds the numbering and definition categories as its own literal, so a change to either
        /// of those arrays must be repeated here.
        /// </summary>
        public static readonly String[] NumberingAndDefinitionCategories;
        public static readonly String[] PotentialReferenceCategories;

        /// <summary>
        /// Whether paragraph is capitalized: Paragraph starts with a non-lowercased word, and no later word is lowercased, except prepositions, references and words allowed lowercase in titles</summary>
        /// <remarks>For paragraph defn, see <see cref="IsParagraphUppercased"/></remarks>
        public static bool IsParagraphCapitalized(ISequentialTokenPlus token)
        {
            if (token == null) return false;
            var firstToken = FindFirstNonNumberingTokenInLine(token);
            // FindFirstNonNumberingTokenInLine returns null when the line holds only numbering, so
            // such a paragraph is not capitalized.
            if (firstToken == null) return false;
            var lastToken = FindLastTokenInLine(token);
            // A one-token paragraph only needs that token not to be Lowercase; a token with no
            // case category passes.
            if (firstToken == lastToken)
            {
                return !firstToken.HasCategory("Lowercase");
            }
            if (firstToken.HasCategory("Lowercase")) return false;
            // Scans from the first word up to, but not including, the last token. A lowercase word
            // passes only as a preposition, a reference or a title-allowed word. Example: in "1.
            // Terms of Use", "1." is skipped as numbering, and "of" passes if it carries
            // Preposition.
            while (firstToken != null && firstToken != lastToken)
            {
                if (firstToken.HasCategory("Lowercase") && !firstToken.HasCategory("Preposition") && !firstToken.HasCategory(ReferenceCategories) && !firstToken.HasCategory("TitleAllowedLowercase"))
                {
                    return false;
                }
                firstToken = firstToken.Next as ISequentialTokenPlus;
            }
            // The last token gets no exception, so a trailing lowercase preposition fails. If a
            // Next link is not a plus token, the cast leaves firstToken null and the result is
            // true.
            return (firstToken == null || !firstToken.HasCategory("Lowercase"));
        }

        /// <summary>
        /// Whether paragraph is uppercased: Paragraph starts with an uppercased word, and all words after that are uppercased, except phrases <see cref="NotUppercaseCategories"/></summary>
        public static bool IsParagraphUppercased(ISequentialTokenPlus token)
        {
            if (token == null) return false;
            var firstToken = FindFirstNonNumberingTokenInLine(token);
            if (firstToken == null) return false;
            var lastToken = FindLastTokenInLine(token);
            // A single token must positively carry Uppercase. Longer paragraphs are only checked
            // for the absence of NotUppercaseCategories, so tokens that have none of those
            // categories pass.
            if (firstToken == lastToken)
            {
                return firstToken.HasCategory("Uppercase");
            }
            while (firstToken != null && firstToken != lastToken)
            {
                if (firstToken.HasCategory(NotUppercaseCategories)) return false;
                firstToken = firstToken.Next as ISequentialTokenPlus;
            }
            // The last token is checked like the rest. A Next link that is not a plus token leaves
            // firstToken null, and the result is then true.
            return (firstToken == null || !firstToken.HasCategory(NotUppercaseCategories));
        }

        /// <summary>
        /// Predicate over a single token. A null instance passed to
        /// GetParagraphIfAllTokensMeetPlusCriteria accepts every token.
        /// </summary>
        public delegate bool MeetsCriteria(ISequentialToken token);
        /// <summary>
        /// Returns every token on the given token's line in document order. It returns null when
        /// any token fails the criteria, and also when the start token is null. The backward walk
        /// gathers earlier tokens nearest-first, so that list is reversed before the start token
        /// and the forward tokens are appended. Both walks also stop at a neighbour that is not a
        /// plus token.
        /// </summary>
        public static List<ISequentialToken> GetParagraphIfAllTokensMeetPlusCriteria(ISequentialTokenPlus token, MeetsCriteria tokenMeetsCriteria)
        {
            List<ISequentialToken> tokens = null;
            if (token != null)
            {
                if (tokenMeetsCriteria != null && !tokenMeetsCriteria(token)) return null;
                tokens = new List<ISequentialToken>();
                for (var current = token.Previous as ISequentialTokenPlus; current != null; current = current.Previous as ISequentialTokenPlus)
                {
                    if (current.LineNumber != token.LineNumber) break;
                    if (tokenMeetsCriteria != null && !tokenMeetsCriteria(current)) return null;
                    tokens.Add(current);
                }
                tokens.Reverse();
                tokens.Add(token);
                for (var current = token.Next as ISequentialTokenPlus; current != null; current = current.Next as ISequentialTokenPlus)
                {
                    if (current.LineNumber != token.LineNumber) break;
                    if (tokenMeetsCriteria != null && !tokenMeetsCriteria(current)) return null;
                    tokens.Add(current);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Lowercase words that have any of these categories are ignored by the sentence scan in
        /// AnyNonExcludedSentenceWordIsLowercase.
        /// </summary>
        private static readonly String[] SentenceCapitalizationExclusions = { "Preposition", "TitleAllowedLowercase", "ReferenceList", "ReferenceTyped", "NumberingList", "NumberingTyped" };
        /// <summary>
        /// Whether the first sentence in this paragraph contains any non-lowercased words at the beginning
        /// </summary>
        public static bool AnyNonExcludedSentenceWordIsLowercase(ISequentialTokenPlus token)
        {
            if (token == null) return false;
            // The sentence start is searched only within the token's line and past leading
            // numbering. It is null when the sentence holds only numbering or the walk leaves the
            // line, and the result is then false.
            var firstToken = FindFirstTokenInSentence(token, NumberingCategories);
            if (firstToken == null) return false;
            // A lowercase first word decides at once; otherwise the whole sentence is scanned.
            // That scan matches by SentenceNumber only, not LineNumber. It ignores lowercase words
            // that have an excluded category and any token lacking Word.
            if (firstToken.HasCategories("Lowercase"))
            {
                return true;
            }
            return AnySentenceWordHasCategories(token, SentenceCapitalizationExclusions, "Lowercase");
        }

        public static bool IsCandidateInGoodPlace(ISequentialTokenPlus token)
        {
            if (token == null) return false;
            var firstToken = FindFirstNonNumberingTokenInLine(token);
            // Outside a table, meaning the line has no first word or that word has no TableCell,
            // the answer is just the sentence-case test.
            if (firstToken == null || firstToken.TableCell == null) return AnyNonExcludedSentenceWordIsLowercase(token);
            // Candidates in a header row are always rejected.
            if (firstToken.TableCell.HeaderRow) return false;
            var lastWordOfSentence = FindLastTokenInSentence(token);
            // Only a sentence ending in a colon, as in a cell reading "Term: meaning", gets the
            // special handling; any other sentence falls back to the sentence-case test.
            if (lastWordOfSentence == null || lastWordOfSentence.Text != ":")
            {
                return AnyNonExcludedSentenceWordIsLowercase(token);
            }
            // The colon rule applies only to the first sentence of the line; later sentences fall
            // back to the sentence-case test.
            if (token.LineSentenceIndex != 0)
            {
                return AnyNonExcludedSentenceWordIsLowercase(token);
            }
            // Some token must follow the colon; at the end of the stream the candidate is
            // rejected.
            var nextToken = lastWordOfSentence.Next;
            if (nextToken == null) return false;
            // Skips non-Word tokens after the colon, and stops at the stream's last token even if
            // it is not a Word.
            while (nextToken.Next != null && !nextToken.HasCategory(new[] { "Word" }))
            {
                nextToken = nextToken.Next;
            }
            // If the next word is on another line, no word follows the colon on this line and the
            // candidate is rejected. A word in a later sentence of the same line accepts the
            // candidate.
            if (token.LineNumber != nextToken.LineNumber) return false;
            if (token.SentenceNumber < nextToken.SentenceNumber) return true;
            return AnyNonExcludedSentenceWordIsLowercase(token);
        }

        /// <summary>
        /// Sums Text lengths over the whole line of the token. With includeWhiteSpace, each token
        /// flagged HasWhiteSpaceAfter adds one more, the last token included. Example: "Hello"
        /// (space after), "world", "." gives 11, or 12 with whitespace. The token must not be null,
        /// because FindLastTokenInLine reads its LineNumber.
        /// </summary>
        public static int GetParagraphCharacterCount(ISequentialTokenPlus token, bool includeWhiteSpace = false)
        {
            var firstToken = FindFirstTokenInLine(token);
            var lastToken = FindLastTokenInLine(token);
            var processingToken = firstToken;
            var count = 0;
            // Comparing with lastToken.Next makes the last token inclusive. The null check ends
            // the walk if a Next link is not a plus token.
            while (processingToken != null && processingToken != lastToken.Next)
            {
                // Text.Count() counts the string's chars, the same value as Text.Length.
                count += processingToken.Text.Count();
                if (includeWhiteSpace && processingToken.HasWhiteSpaceAfter) count++;
                processingToken = processingToken.Next as ISequentialTokenPlus;
            }
            return count;
        }

        /// <summary>
        /// True when every Word token of the sentence carries Uppercase. Tokens without Word pass,
        /// and a null token gives false.
        /// </summary>
        public static bool SentenceIsUppercase(ISequentialToken token)
        {
            return SentenceWordsHaveCategory(token, null, "Uppercase");
        }

        public static bool AllParagraphTokensMeetCriteria(ISequentialToken token, Predicate<ISequentialToken> MeetsCriteria)
        {
            // A token that is not a plus token casts to null here, so the method returns false. A
            // null criterion also gives false, at the first sentence check.
            token = FindFirstTokenInLine(token as ISequentialTokenPlus);
            if (token == null) return false;
            var tokenLineNumber = token.LineNumber;
            do
            {
                // AllSentenceTokensMeetCriteria scans the whole sentence in both directions, so
                // starting at any token of it is enough.
                if (!AllSentenceTokensMeetCriteria(token, MeetsCriteria)) return false;

                // Move onto next sentence.
                var tokenSentenceNumber = token.SentenceNumber;
                // Skips ahead to the first token with a different SentenceNumber. That token
                // starts the next sentence, and the outer loop ends once it lies on another line.
                while (token != null && token.SentenceNumber == tokenSentenceNumber)
                {
                    token = token.Next;
                }
            } while (token != null && token.LineNumber == tokenLineNumber);
            return true;
        }

        /// <summary>
        /// Each Word token must pass HasCategory for categories or for excludedCategories; tokens
        /// lacking Word always pass.
        /// </summary>
        private static bool SentenceWordsHaveCategory(ISequentialToken token, string[] excludedCategories,
            params string[] categories)
        {
            return AllSentenceTokensMeetCriteria(token, tok =>
                (tok.HasCategory(categories) ||
                 (excludedCategories != null && tok.HasCategory(excludedCategories)) ||
                 !tok.HasCategory("Word")));
        }

        /// <summary>
        /// Whether any word in a sentence has a set of categories and none of the excluded categories.
        /// </summary>
        /// <param name="token">A token of the sentence</param>
        /// <param name="excludedCategories">Categories the word must not have</param>
        /// <param name="categories">Categories the word must have</param>
        /// <returns> True if a word in a sentence has a set of categories and none of the excluded categories.</returns>
        private static bool AnySentenceWordHasCategories(ISequentialToken token, string[] excludedCategories, params string[] categories)
        {
            // A token matches when it carries Word, passes HasCategories for categories and has
            // none of excludedCategories; a null exclusion list excludes nothing.
            return AnySentenceTokenMeetsCriteria(token,
                tok => (tok.HasCategories(categories) &&
                        (excludedCategories == null || !tok.HasCategory(excludedCategories)) && tok.HasCategory("Word")));
        }

        private static bool AllSentenceTokensMeetCriteria(ISequentialToken token, Predicate<ISequentialToken> MeetsCriteria)
        {
            // The start token is tested first, so a null token, a null criterion or a failing
            // start returns false before any walk.
            if (MeetsCriteria == null || token == null || !MeetsCriteria(token)) return false;
            var original = token;
            // Walks forward from the start token, testing it again, while SentenceNumber matches,
            // then backward from its Previous. LineNumber is not consulted in either walk.
            while (token != null && token.SentenceNumber == original.SentenceNumber)
            {
                if (!MeetsCriteria(token)) return false;
                token = token.Next;
            }

            // Now process preceding tokens in sentence
            token = original.Previous;
            while (token != null && token.SentenceNumber == original.SentenceNumber)
            {
                if (!MeetsCriteria(token)) return false;
                token = token.Previous;
            }
            return true;
        }

        /// <summary>
        /// Whether the token's sentence has a token that meets the specified criteria
        /// </summary>
        private static bool AnySentenceTokenMeetsCriteria(ISequentialToken token, Predicate<ISequentialToken> MeetsCriteria)
        {
            // Same two-way walk as AllSentenceTokensMeetCriteria, but it stops at the first match.
            // A null token or criterion gives false.
            if (MeetsCriteria != null && token != null)
            {
                var original = token;
                while (token != null && token.SentenceNumber == original.SentenceNumber)
                {
                    if (MeetsCriteria(token)) return true;
                    token = token.Next;
                }

                // Now process preceding tokens in sentence
                token = original.Previous;
                while (token != null && token.SentenceNumber == original.SentenceNumber)
                {
                    if (MeetsCriteria(token)) return true;
                    token = token.Previous;
                }
            }
            return false;
        }


        /// <summary>
        /// Matches Text exactly under the set's own comparer. Null entries are skipped, and a null
        /// list or set gives false.
        /// </summary>
        public static bool HasAny(this List<ISequentialToken> tokens, HashSet<string> words)
        {
            if (tokens != null && words != null)
            {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var token in tokens)
                {
                    if (token != null && words.Contains(token.Text)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty list returns true since no token fails, while a null list or set returns false.
        /// Null entries are skipped rather than failing.
        /// </summary>
        public static bool HasAll(this List<ISequentialToken> tokens, HashSet<string> words)
        {
            if (tokens != null && words != null)
            {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var token in tokens)
                {
                    if (token != null && !words.Contains(token.Text)) return false;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns null when every token of the line is numbering.
        /// </summary>
        public static ISequentialTokenPlus FindFirstNonNumberingTokenInLine(ISequentialTokenPlus token)
        {
            return FindFirstTokenInLine(token, NumberingCategories);
        }


        public static ISequentialTokenPlus FindFirstTokenInLine(ISequentialTokenPlus token)
        {
            return FindFirstTokenInLine(token, null);
        }

        /// <summary>
        /// Rewinds to the line's first token, then moves forward past tokens with excluded
        /// categories. Null means the skip ran onto another line or reached a Next link that is not
        /// a plus token. Example: with NumberingCategories, a line holding "1." then "Scope"
        /// returns "Scope", while a line holding only "1." returns null.
        /// </summary>
        public static ISequentialTokenPlus FindFirstTokenInLine(ISequentialTokenPlus token, String[] excludedCategories)
        {
            if (token == null) return null;
            var lineNumber = token.LineNumber;
            while (token != null && token.Previous != null && token.Previous.LineNumber == lineNumber)
            {
                token = token.Previous as ISequentialTokenPlus;
            }
            while (token != null && token.HasCategory(excludedCategories))
            {
                token = token.Next as ISequentialTokenPlus;
            }
            if (token != null && token.LineNumber != lineNumber) return null;
            return token;
        }

        /// <summary>
        /// Walks forward while Next stays on the same line. A null token throws on the LineNumber
        /// read, and a Next that is not a plus token makes the result null.
        /// </summary>
        public static ISequentialTokenPlus FindLastTokenInLine(ISequentialTokenPlus token)
        {
            var lineNumber = token.LineNumber;
            while (token != null && token.Next != null && token.Next.LineNumber == lineNumber)
            {
                token = token.Next as ISequentialTokenPlus;
            }
            return token;
        }

        /// <summary>
        /// Like FindFirstTokenInLine but bounded by both line and sentence. A sentence carried over
        /// from the previous line therefore starts at this line's first token.
        /// </summary>
        public static ISequentialTokenPlus FindFirstTokenInSentence(ISequentialTokenPlus token, String[] excludedCategories)
        {
            var lineNumber = token.LineNumber;
            var sentenceNumber = token.SentenceNumber;
            while (token != null && token.Previous != null && token.Previous.LineNumber == lineNumber && token.Previous.SentenceNumber == sentenceNumber)
            {
                token = token.Previous as ISequentialTokenPlus;
            }
            while (token != null && token.HasCategory(excludedCategories))
            {
                token = token.Next as ISequentialTokenPlus;
            }
            if (token != null && (token.LineNumber != lineNumber || token.SentenceNumber != sentenceNumber)) return null;
            return token;
        }

        /// <summary>
        /// Forward counterpart bounded by both line and sentence; a null token throws on the
        /// LineNumber read.
        /// </summary>
        public static ISequentialTokenPlus FindLastTokenInSentence(ISequentialTokenPlus token)
        {
            var lineNumber = token.LineNumber;
            var sentenceNumber = token.SentenceNumber;
            while (token != null && token.Next != null && token.Next.LineNumber == lineNumber && token.Next.SentenceNumber == sentenceNumber)
            {
                token = token.Next as ISequentialTokenPlus;
            }
            return token;
        }

        /// <summary>
        /// Finds the first preceding Plus token with a NumberingElement that is two lines out or less.
        /// Returns null if no Plus token is found.
        /// </summary>
        /// <param name="token">A Plus token</param>
        /// <returns>The first preceding Plus token with a NumberingElement that is two lines out or less.
        /// Returns null if no Plus token is found.</returns>
        public static ISequentialTokenPlus FindFirstPreviousTokenWithNumberingElement(ISequentialTokenPlus token)
        {
            int lineTolerance = 2;
            var lineNumber = token.LineNumber;
            // lineNumber - Previous.LineNumber is the distance back to the earlier line, so the
            // walk stops once that distance exceeds the tolerance. The loop ends at a token with a
            // NumberingElement, at the tolerance bound, or at the list head.
            while (token != null && token.Previous != null && lineNumber - token.Previous.LineNumber <= lineTolerance)
            {
                if (token.NumberingElement != null) break;
                token = token.Previous as ISequentialTokenPlus;
            }
            // When no token within the tolerance has a NumberingElement, the earliest token within
            // it is returned, not null; callers check its NumberingElement. A null argument throws
            // on the LineNumber read.
            return token;
        }

        /// <summary>
        /// Collects the tokens of the first anchored text source only. An empty list means no
        /// source is anchored, for example after ResetAnchorIfNoInstances cleared the flag.
        /// </summary>
        public static List<IToken> GetDefinitionTokens(TokenResult tokenResult)
        {
            var definitionResults = new List<IToken>();
            foreach (var phrase in tokenResult.TextSources)
            {
                if (phrase.Anchor)
                {
                    definitionResults.AddRange(phrase.Tokens);
                    break;
                }
            }
            return definitionResults;
        }

        /// <summary>
        /// Joins the cell's Tokens with the same rules as the sequence overload.
        /// </summary>
        public static String GenerateText(Cell cell)
        {
            return GenerateText(cell.Tokens);
        }

        /// <summary>
        /// Rebuilds readable text from plus tokens; all other tokens are ignored.
        /// </summary>
        public static String GenerateText(IEnumerable<ISequentialToken> tokens)
        {
            if (tokens == null) return String.Empty;
            var sb = new StringBuilder();
            // Reuses a List argument instead of copying it; any other sequence is materialized
            // once, so Count and iteration agree.
            var tokensList = tokens as List<ISequentialToken> ?? tokens.ToList();
            var lastTokenIndex = tokensList.Count - 1;
            var tokenCount = 0;
            foreach (var token in tokensList)
            {
                var tokenPlus = token as ISequentialTokenPlus;
                if (tokenPlus != null)
                {
                    // A space goes in only between tokens, never at the start, and only where the
                    // source had whitespace before the token.
                    if (sb.Length > 0 && tokenPlus.HasWhiteSpaceBefore)
                    {
                        sb.Append(Characters.Space);
                    }
                    // A numbering element, or failing that a list-number element, puts its own
                    // Text in place of the token's text.
                    if (tokenPlus.NumberingElement != null)
                    {
                        sb.Append(tokenPlus.NumberingElement.Text);
                    }
                    else if (tokenPlus.ListNumElement != null)
                    {
                        sb.Append(tokenPlus.ListNumElement.Text);
                    }
                    else if (lastTokenIndex == tokenCount && tokenPlus.Anchor != null)
                    {
                        continue;
                    }
                    else if (tokenPlus.Text.Length != 1 || char.GetUnicodeCategory(tokenPlus.Text[0]) != UnicodeCategory.Control)
                    {
                        sb.Append(tokenPlus.Text);
                    }

                    tokenCount++;
                }
            }
            // Trim removes only the plain space character, not other whitespace.
            return sb.ToString().Trim(Characters.Space);
        }

        /// <summary>
        /// Same joining rules as GenerateText, except that tokens with a NumberingElement are
        /// dropped. They are still counted, so the trailing-anchor check uses the same positions.
        /// </summary>
        public static String GenerateTextForReferences(IEnumerable<ISequentialToken> tokens)
        {
            // We want to self detect reference without counting the listNumber!
            if (tokens == null) return String.Empty;
            var sb = new StringBuilder();
            var tokensList = tokens as List<ISequentialToken> ?? tokens.ToList();
            var lastTokenIndex = tokensList.Count - 1;
            var tokenCount = 0;
            foreach (var token in tokensList)
            {
                var tokenPlus = token as ISequentialTokenPlus;
                if (tokenPlus != null)
                {
                    // The skip comes before the space step, so no space is added for the numbering
                    // token itself.
                    if (tokenPlus.NumberingElement != null)
                    {
                        tokenCount++;
                        continue;
                    }

                    if (sb.Length > 0 && tokenPlus.HasWhiteSpaceBefore)
                    {
                        sb.Append(Characters.Space);
                    }
                    if (tokenPlus.ListNumElement != null)
                    {
                        sb.Append(tokenPlus.ListNumElement.Text);
                    }
                    else if (lastTokenIndex == tokenCount && tokenPlus.Anchor != null)
                    {
                        continue;
                    }
                    else if (tokenPlus.Text.Length != 1 || char.GetUnicodeCategory(tokenPlus.Text[0]) != UnicodeCategory.Control)
                    {
                        sb.Append(tokenPlus.Text);
                    }

                    tokenCount++;
                }
            }
            string result = sb.ToString().Trim(Characters.Space);
            // Leading dots and hyphens are trimmed only from results longer than one character:
            // "-12" becomes "12", while a lone "-" is kept.
            if (result.Length > 1)
            {
                result = result.TrimStart(Characters.Dot, Characters.Hyphen);
            }
            return result;
        }

        /// <summary>
        /// Populates a list with the tokens of the specified token's paragraph, from left to right, starting at that token.
        /// Selection stops at a sentence boundary once more than minCharactersCountIfPossible characters are selected,
        /// and never exceeds maxCharactersCount characters.
        /// </summary>
        /// <param name="targetToken">The token to start from</param>
        /// <param name="minCharactersCountIfPossible">Character count after which selection stops at the next sentence boundary</param>
        /// <param name="maxCharactersCount">Maximum number of selected characters</param>
        /// <returns>The selected tokens</returns>
        public static List<ISequentialTokenPlus> SelectFirstSentenceOrUpToNCharacters(ISequentialTokenPlus targetToken, int minCharactersCountIfPossible = 50, int maxCharactersCount = 50)
        {
            List<ISequentialTokenPlus> selectionList = new List<ISequentialTokenPlus>();
            
            if (targetToken != null)
            {
                var lineNumber = targetToken.LineNumber;
                var sentenceNumber = targetToken.SentenceNumber;
                int characterCount = 0;

                // Only Text lengths add to characterCount; whitespace between tokens is not
                // counted.
                while (targetToken != null && targetToken.LineNumber == lineNumber)
                {
                    if (targetToken.SentenceNumber != sentenceNumber)
                    {
                        // At a sentence change, the selection ends only if more than
                        // minCharactersCountIfPossible characters are already taken. Otherwise it
                        // carries on and the new sentence becomes current for the next boundary.
                        if (characterCount > minCharactersCountIfPossible)
                        {
                            break;
                        }

                        sentenceNumber = targetToken.SentenceNumber;
                    }

                    // The maximum is checked before adding, so no token is split, and a first
                    // token longer than maxCharactersCount yields an empty list. With both
                    // defaults at 50, characterCount cannot pass 50, so only this check or the end
                    // of the line ends the selection. Example with min 10, max 50: "The"(3),
                    // "term"(4), "."(1) total 8, which is not over 10, so the next sentence is
                    // taken too.
                    if (characterCount + targetToken.Text.Length > maxCharactersCount)
                    {
                        break;
                    }

                    characterCount += targetToken.Text.Length;

                    selectionList.Add(targetToken);
                    targetToken = targetToken.Next as ISequentialTokenPlus;
                }
            }

            return selectionList;

        }

        public static bool IsUppercase(this TokenResult tokenResult)
        {
            // Null or empty results give false, and a result with tokens but no Word tokens gives
            // true. Each Word token must pass HasCategory for Uppercase and DotNumber.
            if (tokenResult == null) return false;
            if (tokenResult.Tokens == null || tokenResult.Tokens.Count == 0) return false;
            foreach (var token in tokenResult.Tokens)
            {
                if (token.HasCategory("Word"))
                {
                    if (!token.HasCategory("Uppercase", "DotNumber")) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects the result if any one token's Text is longer than maxTextLength; with 3, "ABC"
        /// passes and "ABCD" fails. Null or empty results give false.
        /// </summary>
        public static bool CandidatesBasedOnLength(this TokenResult tokenResult, int maxTextLength)
        {
            if (tokenResult == null) return false;
            if (tokenResult.Tokens == null || tokenResult.Tokens.Count == 0) return false;
            foreach (var token in tokenResult.Tokens)
            {
                if (token.Text.Length > maxTextLength) return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsUppercase with Lowercase in place of Uppercase: null or empty gives false, and
        /// Word tokens must pass HasCategory for Lowercase and DotNumber.
        /// </summary>
        public static bool IsLowercase(this TokenResult tokenResult)
        {
            if (tokenResult == null) return false;
            if (tokenResult.Tokens == null || tokenResult.Tokens.Count == 0) return false;
            foreach (var token in tokenResult.Tokens)
            {
                if (token.HasCategory("Word"))
                {
                    if (!token.HasCategory("Lowercase", "DotNumber")) return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Token-list form of the same test: false for a null or empty list, true when no Word
        /// token fails.
        /// </summary>
        public static bool IsLowercase(this List<ISequentialToken> tokens)
        {
            if (tokens == null) return false;
            if (tokens.Count == 0) return false;
            foreach (var token in tokens)
            {
                if (token.HasCategory("Word"))
                {
                    if (!token.HasCategory("Lowercase", "DotNumber")) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps space variants to a plain space and hyphen and dash variants to a plain hyphen.
        /// Each is one character for another, so length and positions are kept. Null or empty input
        /// is returned unchanged.
        /// </summary>
        public static string GetNormalizedText(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            text = text.Replace(Characters.SpaceNonbreaking, Characters.Space);
            text = text.Replace(Characters.SpaceM, Characters.Space);
            text = text.Replace(Characters.SpaceN, Characters.Space);
            text = text.Replace(Characters.Space14M, Characters.Space);
            text = text.Replace(Characters.SpaceH, Characters.Space);
            text = text.Replace(Characters.HyphenH, Characters.Hyphen);
            text = text.Replace(Characters.HyphenM, Characters.Hyphen);
            text = text.Replace(Characters.HyphenN, Characters.Hyphen);
            text = text.Replace(Characters.HyphenEn, Characters.Hyphen);
            text = text.Replace(Characters.HyphenSoft, Characters.Hyphen);
            text = text.Replace(Characters.HyphenHh, Characters.Hyphen);
            text = text.Replace(Characters.HyphenNonBreaking, Characters.Hyphen);
            return text;
        }

        /// <summary>
        /// Applies GetNormalizedText first, then replaces the quote variants on its result.
        /// </summary>
        public static string GetNormalizedTextSpacesHyphensApostrophes(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            text = GetNormalizedText(text);
            text = text.Replace(Characters.QuoteQClose, Characters.Quote);
            text = text.Replace(Characters.QuoteQOpen, Characters.Quote);
            text = text.Replace(Characters.QuoteH, Characters.Quote);
            text = text.Replace(Characters.QuoteQOpen, Characters.QuoteDblOpen);
            text = text.Replace(Characters.QuoteQClose, Characters.QuoteDblClose);
            return text;
        }

        /// <summary>
        /// Removes only the plain space character; other space variants stay unless
        /// GetNormalizedText is applied first. A null argument throws.
        /// </summary>
        public static String RemoveSpaceCharacters(string text)
        {
            text = text.Replace(Characters.Space.ToString(), string.Empty);
            return text;
        }

        /// <summary>
        /// Replaces the footnote character with a space rather than deleting it, so string length
        /// and offsets stay the same.
        /// </summary>
        public static String RemoveFootnoteEndnoteCharacters(string text)
        {
            text = text.Replace(Characters.Footnote, Characters.Space);
            return text;
        }

        /// <summary>
        /// Replaces the mark with a space rather than deleting it, so length and offsets stay the
        /// same.
        /// </summary>
        public static String RemoveLeftToRightMark(string text)
        {
            text = text.Replace(Characters.LeftToRightMark, Characters.Space);
            return text;
        }

        /// <summary>
        /// These messages return literal text; the comment after each string carries a note for
        /// translation.
        /// </summary>
        public static string InconsistentCurlyQuotesMessage
        {
            get
            {
                return
                   "Straight quote is used more often than curly quote."; /* i18nd([cmt:"Straight and curly quotes are typographical characters"]) */
            }
        }

        public static string InconsistentStraightQuotesMessage
        {
            get
            {
                return
                   "Curly quote is used more often than straight quote."; /* i18nd([cmt:"Straight and curly quotes are typographical characters"]) */
            }
        }

        public static string InconsistentBulletsMessage
        {
            get
            {
                return
                   "A variety of bullets are used in the document."; /* i18nd([cmt:"To alert detector that many different types of bullets are used in the document"]) */
            }
        }

        /// <summary>
        /// Cached as a string because deleting a character needs the string overload of Replace
        /// with String.Empty. The char overload can only swap one character for another.
        /// </summary>
        static private readonly string NoWidthOptionalBreakString = Characters.NoWidthOptionalBreak.ToString();

        public static string RemoveNoWidthOptionalBreak(string text)
        {
            text = text.Replace(NoWidthOptionalBreakString, string.Empty);
            return text;
        }

        /// <summary>
        /// Same cached-string approach, for the non-breaking zero-width character.
        /// </summary>
        static private readonly string NoWidthNonBreakString = Characters.NoWidthNonBreak.ToString();

        public static string RemoveNoWidthNonBreak(string text)
        {
            text = text.Replace(NoWidthNonBreakString, string.Empty);
            return text;
        }

        /// <summary>
        /// Can only be called on final, complete document
        /// </summary>
        /// <param name="tokenLinkedList">The tokens to filter</param>
        /// <param name="filteredOutCategories">Categories whose tokens are left out</param>
        /// <returns>A new list without the tokens that have any of the filtered out categories</returns>
        public static TokenLinkedList GetFilteredList(this TokenLinkedList tokenLinkedList, HashSet<String> filteredOutCategories)
        {
            // ToList takes a snapshot before the loop, so the source list is only read. Tokens
            // with any filtered-out category are left out of the new list.
            var filteredList = new TokenLinkedList();
            foreach (var token in tokenLinkedList.ToList())
            {
                if (!token.HasCategory(filteredOutCategories)) filteredList.Add(token);
            }
            return filteredList;
        }

        /// <summary>
        /// Case-insensitive lookup from each EFieldCode member name to its value; the static
        /// constructor fills it.
        /// </summary>
        public static Dictionary<string, EFieldCode> FieldCodes { get; private set; }

        /// <summary>
        /// Runs once, before Shared is first used; the private static field initializers have
        /// already run by then.
        /// </summary>
        static Shared()
        {
            NotUppercaseCategories = new String[] {"Lowercase", "MixedCase", "Capitalized"};
            NumberingCategories = new String[] {"NumberingList", "NumberingTyped"};
            ReferenceCategories = new String[] { "ReferenceList", "ReferenceTyped" };
            UbndCategories = new String[] { "Uppercase", "MixedCase", "Capitalized", "Preposition" };
            DefinitionCategories = new String[] { "TermDefinition", "TermDefinitionALike" };
            NumberingAndDefinitionCategories = new String[] { "NumberingList", "NumberingTyped", "TermDefinition", "TermDefinitionALike" };
            PotentialReferenceCategories = new string[]
            {
                "HyphenatedNumber",
                "BracketNumber",
                "PhoneNumber",
                "MathNumber",
                "DotNumber",
                "DotXNumber",
                "NumberingKeyWord",
                "Preposition",
                "ReferenceTyped",
                "ReferenceList",
                "NumberingList",
                "NumberingTyped"
            };
            FieldCodes = new Dictionary<string, EFieldCode>(StringComparer.OrdinalIgnoreCase);
            // The indexer assignment lets a name produced twice overwrite its entry, where Add
            // would throw.
            foreach (var enumValue in Enum.GetValues(typeof(EFieldCode)))
            {
                FieldCodes[enumValue.ToString()] = (EFieldCode)enumValue;
            }
        }

        /// <summary>
        /// Builds a result whose Text comes from the start token's ReferenceElement. It then
        /// appends following tokens that carry ReferenceList and have no ReferenceElement of their
        /// own, so the next token with its own element begins another reference. It needs
        /// TextSources[0] to exist after construction, and a null ReferenceElement on the start
        /// token throws.
        /// </summary>
        public static TokenResult GetReferenceListTokenResult(ISequentialTokenPlus sequentialTokenPlus, String groupNameId)
        {
            TokenResult tokenResult = new TokenResult(new List<IToken>(), groupNameId, null, null) { Text = sequentialTokenPlus.ReferenceElement.Text };
            tokenResult.TextSources[0].Tokens.Add(sequentialTokenPlus);
            for (ISequentialTokenPlus nextToken = sequentialTokenPlus.Next as ISequentialTokenPlus; nextToken != null && nextToken.ReferenceElement == null && nextToken.HasCategory("ReferenceList"); nextToken = nextToken.Next as ISequentialTokenPlus)
            {
                tokenResult.TextSources[0].Tokens.Add(nextToken);
            }
            return tokenResult;
        }

        public static void ResetAnchorIfNoInstances(List<TokenResult> termDefinitions)
        {
            // A null list is ignored; each entry goes through the single-definition overload.
            if (termDefinitions == null) return;
            foreach (var termDefinition in termDefinitions)
            {
                ResetAnchorIfNoInstances(termDefinition);
            }
        }

        public static void ResetAnchorIfNoInstances(TokenResult termDefinition)
        {
            if (termDefinition == null) return;
            // A definition with any children keeps its anchor. Only one with no children and at
            // least one text source has its first source unanchored, which also makes
            // GetDefinitionTokens return nothing for it.
            if (termDefinition.Children != null && termDefinition.Children.Count > 0) return;
            if (termDefinition.TextSources != null && termDefinition.TextSources.Count > 0)
            {
                termDefinition.TextSources[0].Anchor = false;
            }
        }

        public static bool ShouldBePartOfAutoNumbering(ISequentialToken tokenPlus)
        {
            if (tokenPlus != null)
            {
                if (tokenPlus.HasCategory("NumberingTyped"))
                {
                    return true;
                }
                // NumberingTyped always qualifies; MathNumber qualifies only when the token opens
                // its line, with no Previous or a Previous on another line. Example: a MathNumber
                // token "3.2" at the start of a paragraph qualifies, and the same token mid-line
                // does not.
                if (tokenPlus.Previous == null || tokenPlus.LineNumber != tokenPlus.Previous.LineNumber ? tokenPlus.HasCategory("MathNumber") : false)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsParagraphConsistentlyStyled(ISequentialTokenPlus tokenPlusStart, ISequentialToken tokenPlusEnd, EFontStyle fontStyle, EFontUnderlineStyle fontUnderlineStyle)
        {
            // Scans the whole line of tokenPlusStart, backward from and including it, then forward
            // from its Next. The result is true only when every token shares one FontStyle value
            // and one underline value, and none fails CountStyles. tokenPlusStart and tokenPlusEnd
            // must not be null.
            var currentToken = tokenPlusStart;
            var currentLineNumber = currentToken.LineNumber;
            var falseCount = 0;
            var endId = tokenPlusEnd.Id;
            var startId = tokenPlusStart.Id;
            var styleSorter = new Dictionary<EFontStyle, int>();
            var underlineSorter = new Dictionary<EFontUnderlineStyle, int>();

            while (currentToken != null && currentToken.LineNumber == currentLineNumber)
            {
                CountStyles(fontStyle, fontUnderlineStyle, styleSorter, currentToken, ref falseCount, underlineSorter);
                currentToken = currentToken.Previous as ISequentialTokenPlus;
            }

            currentToken = tokenPlusStart.Next as ISequentialTokenPlus;
            while (currentToken != null && currentToken.LineNumber == currentLineNumber)
            {
                CountStyles(fontStyle, fontUnderlineStyle, styleSorter, currentToken, ref falseCount, underlineSorter);
                currentToken = currentToken.Next as ISequentialTokenPlus;
            }

            // Needing exactly one key per dictionary matters here. A token whose style includes
            // fontStyle plus another flag passes the flag test in CountStyles, but it adds a
            // second FontStyle key, so the line is not consistent.
            if (styleSorter.Count == 1 && underlineSorter.Count == 1 && falseCount == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tallies each token's FontStyle and underline. falseCount rises when FontStyle shares no
        /// flag with fontStyle or when the underline differs; the caller only compares falseCount
        /// with zero.
        /// </summary>
        static void CountStyles(EFontStyle fontStyle, EFontUnderlineStyle fontUnderlineStyle, Dictionary<EFontStyle, int> styleSorter, ISequentialTokenPlus processingToken, ref int falseCount, Dictionary<EFontUnderlineStyle, int> underlineSorter)
        {
            if (!styleSorter.ContainsKey(processingToken.FontStyle))
            {
                styleSorter[processingToken.FontStyle] = 1;
            }
            else
            {
                styleSorter[processingToken.FontStyle]++;
            }

            if ((processingToken.FontStyle & fontStyle) == EFontStyle.None)
            {
                falseCount++;
            }

            if (!underlineSorter.ContainsKey(processingToken.FontUnderlineStyle))
            {
                underlineSorter[processingToken.FontUnderlineStyle] = 1;
            }
            else
            {
                underlineSorter[processingToken.FontUnderlineStyle]++;
            }
            if ((processingToken.FontStyle & fontStyle) == EFontStyle.None || processingToken.FontUnderlineStyle != fontUnderlineStyle)
            {
                falseCount++;
            }
        }

        /// <summary>
        /// Table lookups that find a token's cell through the first token of its line.
        /// </summary>
        public static class Table
        {
            public static bool InTable(IEnumerable<IToken> tokens)
            {
                if (tokens != null)
                {
                    // Only the first non-null token decides, since the loop returns on its first
                    // pass. A null or all-null sequence gives false.
                    foreach (var token in tokens.Where(tok => tok != null))
                    {
                        return GetTableCell(token) != null;
                    }
                }
                return false;
            }

            public static bool InTable(IToken token)
            {
                return GetTableCell(token) != null;
            }

            /// <summary>
            /// Reads TableCell from the line's first token, so any token of a paragraph inside a
            /// cell maps to that cell. Tokens that are not plus tokens give null.
            /// </summary>
            public static TableCell GetTableCell(IToken token)
            {
                if (token is ISequentialTokenPlus)
                {
                    var firstToken = Shared.FindFirstTokenInLine(token as ISequentialTokenPlus);
                    if (firstToken != null) return firstToken.TableCell;
                }
                return null;
            }
        }
    }
}
