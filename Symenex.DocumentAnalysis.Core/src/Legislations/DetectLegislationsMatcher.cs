/*
 * Static helpers used around legislation pattern matching. One collects tokens that begin a
 * NameOfCase run. Others extend a matched token list backwards with a title on the same line
 * (quoted, italic or underlined) and an author ending in a comma. Another drops a trailing "." or
 * unbalanced ")" from a ReferenceTyped match. Token lists are changed in place and prepended with
 * InsertRange at index 0, so FindAuthor starts from the title's first token. Category checks on a
 * sequence matcher look only at its first or last comparer.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations
{
    using Common;
    using Common.Comparers;
    using NaturalLanguageProcessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Plus;
    using StringHelper = Symenex.Common.StringHelper;

    public static class DetectLegislationsMatcher
    {
        /// <summary>
        /// Adds only the first token of each run of linked NameOfCase tokens, meaning one whose
        /// Previous is null or lacks the category, and counts each addition in categoryId. For
        /// example, linked NameOfCase tokens A, B, C add only A and raise categoryId by 1.
        /// </summary>
        public static void ExtendTokensToProcessWithLegslationNamesOfCases(
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, List<ISequentialTokenPlus> tokens,
            ref int categoryId)
        {
            foreach (var tokenPair in sortedTokensByText)
                foreach (var token in tokenPair.Value)
                    if (token.HasCategory("NameOfCase"))
                    {
                        if ((token.Previous == null) || !token.Previous.HasCategory("NameOfCase"))
                        {
                            tokens.Add(token);
                            categoryId++;
                        }
                    }
        }

        /// <summary>
        ///     Prepends to the match the title that precedes it on the same line,
        ///     either enclosed in quotes or written in italics or underlined.
        /// </summary>
        internal static bool FindLegislationTitle(List<ISequentialToken> longestMatch)
        {
            // The title must end right before the first matched token and lie on the same line.
            var tokenOffset = longestMatch[0];
            if ((tokenOffset.Previous != null) && (tokenOffset.LineNumber == tokenOffset.Previous.LineNumber))
            {
                // Quoted title: the previous token is a closing double quote or "’". The walk goes
                // backwards until an opening double quote or "‘" is found on the same line.
                if (StringHelper.IsDoubleQuoteClose(tokenOffset.Previous.Text) ||
                    (tokenOffset.Previous.Text == "’"))
                {
                    var collectedTitleTokens = new List<ISequentialToken>();
                    var titleToken = tokenOffset.Previous;
                    var isFound = false;
                    collectedTitleTokens.Add(titleToken);
                    titleToken = titleToken.Previous;
                    while ((titleToken != null) && (titleToken.LineNumber == tokenOffset.LineNumber))
                    {
                        if (StringHelper.IsDoubleQuoteOpen(titleToken.Text) || (titleToken.Text == "‘"))
                        {
                            collectedTitleTokens.Add(titleToken);
                            isFound = true;
                            break;
                        }

                        collectedTitleTokens.Add(titleToken);
                        titleToken = titleToken.Previous;
                    }
                    // Reaching another line or the start of the chain without an opening quote
                    // leaves the match unchanged.
                    if (!isFound)
                        return false;

                    // Tokens were collected right to left, so they are reversed before being
                    // prepended. For example, “Road Safety” before 1998 is collected as ”, Safety,
                    // Road, “ and inserted as “ Road Safety ”.
                    collectedTitleTokens.Reverse();
                    longestMatch.InsertRange(0, collectedTitleTokens);

                    return true;
                }
                // Formatted title: reached only when the previous token is not a closing quote and
                // carries font data.
                if (tokenOffset.Previous is ISequentialTokenPlus)
                {
                    var titleToken = tokenOffset.Previous as ISequentialTokenPlus;
                    if (titleToken == null) return false;

                    // The token right before the match must be underlined or italic. The walk
                    // stops at a plain token, another line, or a token without font data, because
                    // the "as" cast then gives null.
                    if ((titleToken.FontUnderlineStyle != EFontUnderlineStyle.None) ||
                        titleToken.FontStyle.HasFlag(EFontStyle.Italic))
                    {
                        var collectedTitleTokens = new List<ISequentialToken> { titleToken };
                        titleToken = titleToken.Previous as ISequentialTokenPlus;

                        while (titleToken != null
                            && (titleToken.LineNumber == tokenOffset.LineNumber)
                            && ((titleToken.FontUnderlineStyle != EFontUnderlineStyle.None) ||
                                titleToken.FontStyle.HasFlag(EFontStyle.Italic)))
                        {
                            collectedTitleTokens.Add(titleToken);
                            titleToken = titleToken.Previous as ISequentialTokenPlus;
                        }

                        collectedTitleTokens.Reverse();
                        longestMatch.InsertRange(0, collectedTitleTokens);
                        return true;
                    }
                }
            }

            // Returns false with the list untouched when no title directly precedes the match on
            // the same line.
            return false;
        }

        internal static bool IsFirstComparerHasCategory(TokenSequenceMatcherPlus longestSequenceMatcher,
            string tokenCategory)
        {
            // Precondition: the matcher has at least one comparer, here and in
            // IsLastComparerHasCategory.
            return IsComparerHasCategory(longestSequenceMatcher.Comparers[0], tokenCategory);
        }

        internal static bool IsLastComparerHasCategory(TokenSequenceMatcherPlus longestSequenceMatcher,
           string tokenCategory)
        {
            return IsComparerHasCategory(longestSequenceMatcher.Comparers.Last(), tokenCategory);
        }

        internal static bool IsComparerHasCategory(ITokenComparer comparer, string tokenCategory)
        {
            // Returns false for a null comparer or a null or empty category set.
            if ((comparer != null) && (comparer.Categories != null) && (comparer.Categories.Count > 0) &&
                comparer.Categories.Contains(tokenCategory))

                return true;

            return false;
        }

        /// <summary>
        /// Lists of fewer than three tokens are never trimmed. Otherwise the last token is removed
        /// only if it is ReferenceTyped and some sequence matcher ends in a ReferenceTyped comparer
        /// or a CommaPlusReferenceComparer.
        /// </summary>
        internal static void RemoveUnnecessaryTokenFromTheEnd(List<ISequentialToken> list, List<TokenSequenceMatcherPlus> sequenceMatchers)
        {
            var count = list.Count;
            if (count < 3)
                return;

            var upLastToken = list.Last();

            if (upLastToken.HasCategory("ReferenceTyped"))
            {
                var containsReferenceTypedCategory = ContainsReferenceTypedCategory(sequenceMatchers);
                if (upLastToken.Text == ".")
                {
                    if (containsReferenceTypedCategory)
                    {
                        list.RemoveAt(count - 1);
                    }
                }
                else if (upLastToken.Text == ")")
                {
                    // A ")" is removed only when closing parentheses outnumber opening ones in the
                    // whole list. "(No 2)" gives 1 against 1, so it stays.
                    if (containsReferenceTypedCategory && IsMoreRightParenthesisThanLeft(list))
                    {
                        list.RemoveAt(count - 1);
                    }
                }
            }
        }

        private static bool IsMoreRightParenthesisThanLeft(List<ISequentialToken> list)
        {
            var leftParenthesisCount = 0;
            var rightParenthesisCount = 0;

            foreach (var token in list)
            {
                if (token.Text == "(")
                {
                    leftParenthesisCount++;
                }
                else if (token.Text == ")")
                {
                    rightParenthesisCount++;
                }
            }
            return rightParenthesisCount - leftParenthesisCount > 0;
        }

        /// <summary>
        /// Stops at the first matcher whose last comparer qualifies.
        /// </summary>
        private static bool ContainsReferenceTypedCategory(List<TokenSequenceMatcherPlus> sequenceMatchers)
        {
            var containsReferenceTypedCategory = false;
            foreach (var sequenceMatcher in sequenceMatchers)
            {
                if (IsLastComparerHasCategory(sequenceMatcher, "ReferenceTyped") ||
                    (sequenceMatcher.Comparers.Last() is CommaPlusReferenceComparer))
                {
                    containsReferenceTypedCategory = true;
                    break;
                }
            }

            return containsReferenceTypedCategory;
        }

        /// <summary>
        /// Returns true, without a search, when the list is empty or when a matcher is reached
        /// whose first comparer lacks tokenCategory. A category outside the five handled also
        /// yields true. The result is false only when every matcher starts with the category and
        /// each search fails.
        /// </summary>
        public static bool TryToFindAuthorAndTitle(List<TokenSequenceMatcherPlus> sequenceMatchers, List<ISequentialToken> matchedTokens,
            string tokenCategory)
        {
            var isFound = true;
            foreach (var sequenceMatcher in sequenceMatchers)
            {
                var isMatch = IsFirstComparerHasCategory(sequenceMatcher, tokenCategory);
                if (sequenceMatcher != null)
                {
                    if (!isMatch)
                    {
                        isFound = true;
                        break;
                    }
                    if (tokenCategory == "AusAuthorAndLegislationTitle")
                    {
                        // The four author categories insert the title before looking for the
                        // author. If the author search fails, the title stays prepended, and the
                        // next matcher searches again from the new first token.
                        isFound = FindAuthorAndLegislationTitle(matchedTokens);
                    }
                    else if (tokenCategory == "CaAuthorAndLegislationTitle")
                    {
                        isFound = FindAuthorAndLegislationTitle(matchedTokens);
                    }
                    else if (tokenCategory == "NzAuthorAndLegislationTitle")
                    {
                        isFound = FindAuthorAndLegislationTitle(matchedTokens);
                    }
                    else if (tokenCategory == "UkAuthorAndLegislationTitle")
                    {
                        isFound = FindAuthorAndLegislationTitle(matchedTokens);
                    }
                    else if (tokenCategory == "UsLegislationTitle")
                    {
                        // The US category looks for a title only, with no author.
                        isFound = FindLegislationTitle(matchedTokens);
                    }

                    if (isFound)
                        break;
                }
            }
            return isFound;
        }

        internal static bool FindAuthorAndLegislationTitle(List<ISequentialToken> matchedTokens)
        {
            // The author is sought only after a title is found and prepended, so the comma must
            // precede the title.
            var isFound = FindLegislationTitle(matchedTokens);

            if (isFound)
            {
                isFound = FindAuthor(matchedTokens);
            }
            return isFound;
        }

        private static bool FindAuthor(List<ISequentialToken> matchedTokens)
        {
            var tokenOffset = matchedTokens[0];
            var token = tokenOffset.Previous;

            // The author must end with a comma right before the first matched token, in the same
            // line and sentence. The comma is collected first and the walk continues leftwards.
            if ((token != null) && (token.Text == ",") && (tokenOffset.LineNumber == token.LineNumber) &&
                (tokenOffset.SentenceNumber == token.SentenceNumber))
            {
                var collectedAuthorTokens = new List<ISequentialToken>();
                collectedAuthorTokens.Add(token);
                token = token.Previous;

                while (true)
                {
                    if (token == null) break;
                    if (token.LineNumber != tokenOffset.LineNumber) break;

                    // A token from another sentence stops the walk only if a space or tab follows
                    // it. One attached directly to the next token is still collected.
                    if (token.SentenceNumber != tokenOffset.SentenceNumber
                        && (token.HasWhiteSpaceAfter || token.HasTabAfter))
                        break;

                    // A colon, or a lowercase word that is not a preposition, stops the walk.
                    // Prepositions stay in the author.
                    if ((token.Text == ":") || (token.HasCategory("Word") && token.HasCategory("Lowercase")
                                            && !token.HasCategory("Preposition")))
                        break;

                    collectedAuthorTokens.Add(token);
                    token = token.Previous;
                }

                // The list runs right to left, so its end holds the leftmost tokens. Tokens there
                // that HasCategory("Word", "SingleLetter") rejects are trimmed. For "Smith, “Road
                // Act”" the list is ",", "Smith" and nothing is trimmed.
                while (collectedAuthorTokens.Count > 0
                       && (!collectedAuthorTokens[collectedAuthorTokens.Count - 1].HasCategory("Word", "SingleLetter")))
                {
                    collectedAuthorTokens.RemoveAt(collectedAuthorTokens.Count - 1);
                }

                // When only the comma and non-word tokens were collected, all of them are trimmed
                // and the list is left unchanged.
                if (collectedAuthorTokens.Count == 0)
                    return false;

                collectedAuthorTokens.Reverse();
                matchedTokens.InsertRange(0, collectedAuthorTokens);
                return true;
            }
            return false;
        }
    }
}
