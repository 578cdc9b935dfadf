/*
 * Static helpers that adjust a matched citation token list in place after sequence matching.
 * FindLegislationTitle and FindAuthor follow Previous links backwards on the first token's line.
 * The first prepends a quoted, underlined or italic title, and the second then prepends a
 * comma-separated author. TryToFindAuthorAndTitle picks which search to run from the category of
 * each matcher's first comparer. RemoveUnnecessaryTokenFromTheEnd trims a trailing period or
 * surplus ')' when a matcher ends with a reference comparer, and
 * ExtendTokensToProcessWithLegslationNamesOfCases collects the first token of each NameOfCase run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    class DetectCitationsMatcher
    {
        /// <summary>
        /// Adds to tokens each NameOfCase token whose previous token is null or not NameOfCase, so
        /// for a run A B C all tagged NameOfCase only A is added. categoryId goes up once per added
        /// token and reaches the caller through ref.
        /// </summary>
        public static void ExtendTokensToProcessWithLegslationNamesOfCases(
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            List<ISequentialTokenPlus> tokens,
            ref int categoryId)
        {
            foreach (var item in sortedTokensByText)
            {
                foreach (var t in item.Value)
                {
                    if (t.HasCategory("NameOfCase"))
                    {
                        if (t.Previous == null ||
                            !t.Previous.HasCategory("NameOfCase"))
                        {
                            tokens.Add(t);
                            categoryId++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepends a title that ends just before longestMatch[0] on the same line, either as a
        /// quoted span or as a run of underlined or italic tokens. It returns true and changes the
        /// list only when one of these is found, and the list must not be empty.
        /// </summary>
        internal static bool FindLegislationTitle(List<ISequentialToken> longestMatch)
        {
            var firstToken = longestMatch[0];

            if (firstToken.Previous != null &&
                firstToken.LineNumber == firstToken.Previous.LineNumber)
            {
                // Quoted form: the token right before the match is a closing double quote or ’.
                if (StringHelper.IsDoubleQuoteClose(firstToken.Previous.Text) ||
                    firstToken.Previous.Text == "’")
                {
                    List<ISequentialToken> tokensBetweenQuots = new List<ISequentialToken>();
                    ISequentialToken item = firstToken.Previous;
                    bool foundQuote = false;
                    tokensBetweenQuots.Add(item);
                    item = item.Previous;
                    // Walks left from the closing quote, stopping at an opening double quote or ‘
                    // on the same line; the tokens are gathered right to left, quotes included.
                    while (item != null && item.LineNumber == firstToken.LineNumber)
                    {
                        if (StringHelper.IsDoubleQuoteOpen(item.Text) ||
                            item.Text == "‘")
                        {
                            tokensBetweenQuots.Add(item);
                            foundQuote = true;
                            break;
                        }
                        tokensBetweenQuots.Add(item);
                        item = item.Previous;
                    }
                    // With no opening quote on the line nothing is inserted, and the underline or
                    // italic form is not tried either.
                    if (!foundQuote)
                        return false;
                    else
                    {
                        // Reversing restores document order before the span goes in front of the
                        // match.
                        tokensBetweenQuots.Reverse();
                        longestMatch.InsertRange(0, tokensBetweenQuots);
                        return true;
                    }
                }

                // The formatting test needs ISequentialTokenPlus, so a plain previous token ends
                // the search with false.
                var previous = firstToken.Previous as ISequentialTokenPlus;
                if (previous == null)
                    return false;
                if (previous.FontUnderlineStyle != Common.EFontUnderlineStyle.Undefined ||
                    previous.FontStyle.HasFlag(Common.EFontStyle.Italic))
                {
                    List<ISequentialToken> tokensBetweenUnderlines = new List<ISequentialToken>();
                    tokensBetweenUnderlines.Add(previous);
                    previous = previous.Previous as ISequentialTokenPlus;
                    // Extends the run while tokens stay on the same line and are underlined or
                    // italic; the token before the match is always in it, so the insert is never
                    // empty.
                    while (previous != null &&
                           previous.LineNumber == firstToken.LineNumber &&
                            (
                              previous.FontUnderlineStyle != Common.EFontUnderlineStyle.Undefined ||
                              previous.FontStyle.HasFlag(Common.EFontStyle.Italic)
                            ))
                    {
                        tokensBetweenUnderlines.Add(previous);
                        previous = previous.Previous as ISequentialTokenPlus;
                    }
                    tokensBetweenUnderlines.Reverse();
                    longestMatch.InsertRange(0, tokensBetweenUnderlines);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads Comparers[0], so the matcher must have at least one comparer.
        /// </summary>
        internal static bool IsFirstComparerHasCategory (Common.Plus.TokenSequenceMatcherPlus longestSequenceMatcher, string tokenCategory)
        {
            return IsComparerHasCategory(longestSequenceMatcher.Comparers[0], tokenCategory);
        }

        internal static bool IsLastComparerHasCategory (Common.Plus.TokenSequenceMatcherPlus longestSequenceMatcher, string tokenCategory)
        {
            return IsComparerHasCategory(longestSequenceMatcher.Comparers.Last(), tokenCategory);
        }

        /// <summary>
        /// Any null comparer or Categories, or an empty set, gives false instead of throwing.
        /// </summary>
        internal static bool IsComparerHasCategory (NaturalLanguageProcessor.ITokenComparer comparer, string tokenCategory)
        {
            if (comparer != null &&
                comparer.Categories != null &&
                comparer.Categories.Count > 0 &&
                comparer.Categories.Contains (tokenCategory))
                return true;
            return false;
        }

        /// <summary>
        /// Drops one trailing token when the list has at least three tokens, the last is tagged
        /// ReferenceTyped, and some matcher ends with a ReferenceTyped or
        /// CommaPlusReferenceComparer comparer. A trailing '.' is removed outright, and a trailing
        /// ')' only when ')' tokens outnumber '(' tokens. For example, "( A ) )" loses its last
        /// ')', while "( A )" stays whole.
        /// </summary>
        internal static void RemoveUnnecessaryTokenFromTheEnd(List<ISequentialToken> list, List<TokenSequenceMatcherPlus> sequenceMatchers)
        {
            int count = list.Count;
            if (count < 3)
                return;

            var lastToken = list.Last();

            if (lastToken.HasCategory("ReferenceTyped"))
            {
                bool containReferenceTypedCategory = ContainsReferenceTypedCategory(sequenceMatchers);

                if (lastToken.Text == ".")
                {
                    if (containReferenceTypedCategory)
                    {
                        list.RemoveAt(count - 1);
                        return;
                    }
                }
                else if (lastToken.Text == ")")
                {
                    if (containReferenceTypedCategory &&
                        IsMoreRightParenthesisThanLeft(list))
                    {
                        list.RemoveAt(count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Counts literal '(' and ')' tokens. One '(' and two ')' give 2 - 1 = 1 &gt; 0, so the
        /// result is true; equal counts give false.
        /// </summary>
        private static bool IsMoreRightParenthesisThanLeft(List<ISequentialToken> list)
        {
            int leftCount = 0;
            int rightCount = 0;

            foreach (var i in list)
            {
                if (i.Text == "(")
                    leftCount++;
                else if (i.Text == ")")
                    rightCount++;
            }

            return rightCount - leftCount > 0;
        }

        /// <summary>
        /// Stops at the first matcher whose last comparer has ReferenceTyped or is a
        /// CommaPlusReferenceComparer; an empty list gives false.
        /// </summary>
        private static bool ContainsReferenceTypedCategory(List<TokenSequenceMatcherPlus> sequenceMatchers)
        {
            bool contains = false;

            foreach (var matcher in sequenceMatchers)
            {
                if (IsLastComparerHasCategory(matcher, "ReferenceTyped") ||
                    matcher.Comparers.Last() is CommaPlusReferenceComparer)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// A matcher whose first comparer lacks tokenCategory stops the loop with true, and the
        /// match is kept as it is. The four Aus, Ca, Nz and Uk categories run
        /// FindAuthorAndLegislationTitle, and UsLegislationTitle runs FindLegislationTitle. Any
        /// other category keeps the starting true and breaks at once. The loop moves to the next
        /// matcher only after a failed search, and an empty matcher list returns true.
        /// </summary>
        public static bool TryToFindAuthorAndTitle
            (List<TokenSequenceMatcherPlus> sequenceMatchers, 
            List<ISequentialToken> matchedTokens,
            string tokenCategory)
        {
            bool tryFindFlag = true;

            foreach (var longestSequenceMatcher in sequenceMatchers)
            {
                bool firstComparerHasCategory = IsFirstComparerHasCategory(longestSequenceMatcher, tokenCategory);

                if (longestSequenceMatcher != null)
                {
                    if (!firstComparerHasCategory)
                    {
                        tryFindFlag = true;
                        break;
                    }

                    if (tokenCategory == "AusAuthorAndLegislationTitle" ||
                        tokenCategory == "CaAuthorAndLegislationTitle" ||
                        tokenCategory == "NzAuthorAndLegislationTitle" ||
                        tokenCategory == "UkAuthorAndLegislationTitle")
                    {
                        tryFindFlag = FindAuthorAndLegislationTitle(matchedTokens);
                    }
                    else if (tokenCategory == "UsLegislationTitle")
                    {
                        tryFindFlag = FindLegislationTitle(matchedTokens);
                    }

                    if (tryFindFlag)
                        break;
                }
            }
            return tryFindFlag;
        }

        /// <summary>
        /// The author search starts from the first token of the title just prepended. A title found
        /// without an author still returns false, and the inserted title stays in the list.
        /// </summary>
        internal static bool FindAuthorAndLegislationTitle(List<ISequentialToken> matchedTokens)
        {
            bool actionResult = FindLegislationTitle(matchedTokens);
            if (actionResult)
                actionResult = FindAuthor(matchedTokens);
            return actionResult;
        }

        /// <summary>
        /// Prepends an author written as "Author, Title". The token before matchedTokens[0] must be
        /// a comma in the same line and sentence.
        /// </summary>
        static bool FindAuthor(List<ISequentialToken> matchedTokens)
        {
            var firstToken = matchedTokens[0];
            var previousToken = firstToken.Previous;
            if (previousToken != null && 
                previousToken.Text == "," &&
                firstToken.LineNumber == previousToken.LineNumber &&
                firstToken.SentenceNumber == previousToken.SentenceNumber)
            {
                List<ISequentialToken> tokensTillAuthorStart = new List<ISequentialToken>();
                ISequentialToken item = previousToken;
                tokensTillAuthorStart.Add(item);
                item = item.Previous;
                bool findNext;
                // Walks left from the comma, stopping at a line change, at a token from another
                // sentence that is followed by a space or tab, at ':', or at a lowercase word not
                // tagged Preposition.
                while (item != null)
                {
                    if (item.LineNumber != firstToken.LineNumber)
                        break;
                    
                    if (item.SentenceNumber != firstToken.SentenceNumber &&
                        (item.HasWhiteSpaceAfter || item.HasTabAfter))
                    {
                        findNext = false;
                    }
                    else
                    {
                        findNext = !(item.Text == ":" ||
                                     (item.HasCategory("Word") &&
                                      item.HasCategory("Lowercase") &&
                                      !item.HasCategory("Preposition")));
                    }

                    if (findNext)
                    {
                        tokensTillAuthorStart.Add(item);
                        item = item.Previous;
                    }
                    else
                    {
                        break;
                    }
                }

                // The list runs right to left, so its end is the leftmost token. Leading tokens
                // that fail HasCategory("Word", "SingleLetter") are trimmed, and the comma itself
                // goes if nothing before it passes.
                while (tokensTillAuthorStart.Count > 0 &&
                       !tokensTillAuthorStart[tokensTillAuthorStart.Count - 1]
                        .HasCategory("Word", "SingleLetter")
                       )
                {
                    tokensTillAuthorStart.RemoveAt(tokensTillAuthorStart.Count - 1);
                }

                // With nothing left there is no author, so the match is not extended.
                if (tokensTillAuthorStart.Count == 0)
                    return false;

                tokensTillAuthorStart.Reverse();
                matchedTokens.InsertRange(0, tokensTillAuthorStart);
                return true;
            }

            return false;
        }
    }
}
