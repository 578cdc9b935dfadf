/*
 * Static helpers for reference parsing that walk linked token chains and merge parsed results.
 * Most walkers follow Next or Previous from a starting token and stop on a predicate, a text set,
 * a category set, a line change or the end of the chain. The Matches methods use GetPreviousToken
 * and GetNextToken to compare a stored token sequence against the tokens around a start token, all
 * within one line number. MergeTokenResults builds a TokenToTokenResultMap over the existing
 * results, so that new results and their children can be matched by token and only the unmatched
 * ones appended. Other helpers filter token lists by predicate or by font styling, and compare
 * words after stripping plural and possessive forms.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public static class ReferenceCommon
    {
        /// <summary>
        /// Token texts that can end a reference; the stylized set below accepts only the period.
        /// </summary>
        public static readonly HashSet<string> ReferenceEndingPunctuation = new HashSet<string> { ".", ";" };
        public static readonly HashSet<string> ReferenceEndingPunctuationStylized = new HashSet<string> { "." };

        /// <summary>
        /// Although we are trying to hash unique token ids for each document,
        /// some of the unique token ids are quite high (!100,000,000) due to reusing of tokens and clearing the UniqueTokenId
        /// That means the hashset can take up a lot of memory, so we are adjusting the tokenId merely to minimize
        /// the size of the hashset from a memory-perspective if the tokenId is high
        /// If the tokenId is not high, it is merely returned as is, without modification.
        /// </summary>
        public static int GetAdjustedId(this int tokenId)
        {
            // The bound is strict: 100000000 is returned unchanged, while 100000005 becomes 5.
            // Only one subtraction is made, so 250000000 becomes 150000000, and ids 100000000
            // apart give the same adjusted value.
            if (tokenId > 100000000)
            {
                return tokenId - 100000000;
            }
            return tokenId;
        }

        /// <summary>
        /// Returns the first token whose text is not in the set, or null if every remaining token's
        /// text is in it. A null set returns the start unchanged, and a null start returns null.
        /// The starting token itself is tested.
        /// </summary>
        public static ISequentialToken SkipWhile(
            ISequentialToken startingToken,
            HashSet<string> tokenTextToSkip)
        {
            ISequentialToken currentToken = startingToken;
            if (tokenTextToSkip != null)
            {
                while (currentToken != null)
                {
                    if (!tokenTextToSkip.Contains(currentToken.Text))
                        break;
                    currentToken = currentToken.Next;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// Takes an IToken, so any ISequentialToken can be passed to it, and IsPunctuation below
        /// fits this signature.
        /// </summary>
        public delegate bool TokenRequirementsMet(IToken sequentialToken);
        /// <summary>
        /// Same walk as the set-based overload, with the test supplied by the predicate: it returns
        /// the first failing token, or null when the chain runs out.
        /// </summary>
        public static ISequentialToken SkipWhile(
            ISequentialToken startingToken,
            TokenRequirementsMet requirementsMet)
        {
            ISequentialToken currentToken = startingToken;
            if (requirementsMet != null)
            {
                while (currentToken != null)
                {
                    if (!requirementsMet(currentToken))
                        break;
                    currentToken = currentToken.Next;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// Returns the last token of the run whose following tokens all pass. The start itself is
        /// never tested. For example, if B and C after start A pass and D fails, C is returned. The
        /// predicate receives Next as is, so at the end of the chain it is called with null and
        /// must return false for the loop to stop.
        /// </summary>
        public static ISequentialToken SkipWhileFollowedBy(
            ISequentialToken startingToken,
            TokenRequirementsMet requirementsMet)
        {
            if (startingToken == null || requirementsMet == null)
                return startingToken;
            ISequentialToken currentToken = startingToken;
            while (requirementsMet(currentToken.Next))
            {
                currentToken = currentToken.Next;
            }
            return currentToken;
        }

        /// <summary>
        /// Returns the first token that HasCategory rejects for the set, or null when the chain
        /// ends. A null set returns the start unchanged.
        /// </summary>
        public static ISequentialToken SkipWhileCategory(
            ISequentialToken startingToken,
            HashSet<string> tokenCategoriesToSkip)
        {
            ISequentialToken currentToken = startingToken;
            if (tokenCategoriesToSkip != null)
            {
                while (currentToken != null)
                {
                    if (!currentToken.HasCategory(tokenCategoriesToSkip))
                        break;
                    currentToken = currentToken.Next;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// A null token is not punctuation. The IToken parameter matches TokenRequirementsMet, so
        /// this method can serve as the predicate of SkipWhile or ReverseWhile.
        /// </summary>
        public static bool IsPunctuation(IToken token)
        {
            return token != null && token.Text.IsPunctuation();
        }

        /// <summary>
        /// Starting with a token, work backwards using the provided TokenRequirementsMet function detail.
        /// </summary>
        public static ISequentialToken ReverseWhile(
            ISequentialToken startingToken,
            TokenRequirementsMet requirementsMet)
        {
            // Unlike SkipWhile, the start is not tested: the walk begins at Previous and returns
            // the first earlier token that fails, or null if every earlier token passes. A null
            // predicate returns the start itself.
            ISequentialToken currentToken = startingToken;
            if (requirementsMet != null)
            {
                currentToken = startingToken.Previous;
                while (currentToken != null)
                {
                    if (!requirementsMet(currentToken))
                        break;
                    currentToken = currentToken.Previous;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// True for any non-null token other than a period. For a period, the answer comes from
        /// TokenLinkedList.IsTokenLikelyEndofSentencePeriod, called without a list and with the
        /// shared last-names dictionary. A null token gives false.
        /// </summary>
        public static bool IsNotPeriodOrIsProbablyEndOfSentence(this ISequentialToken tokenPlus)
        {
            if (tokenPlus != null)
            {
                if (tokenPlus.Text != "." || TokenLinkedList.IsTokenLikelyEndofSentencePeriod((TokenLinkedList)null, tokenPlus, MicroDictionaries.Shared.LastNamesInclusive))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches backwards from the token before the start for the nearest text in the shared
        /// reference keyword set, and returns that text or null.
        /// </summary>
        public static string GetPrecedingReferenceKeyword(
            ISequentialToken token,
            int maximumRewind = 5)
        {
            string referenceKeyword = null;
            if (token != null)
            {
                ISequentialToken currentToken = token.Previous;
                int count = 0;
                while (currentToken != null)
                {
                    // The keyword test runs before counting, so a keyword is found even when it is
                    // the token that would reach the limit.
                    if (MicroDictionaries.Shared.ReferenceKeyWords.Contains(currentToken.Text))
                    {
                        referenceKeyword = currentToken.Text;
                        break;
                    }
                    // Plain punctuation is stepped over without using up the window, while
                    // punctuation tagged ReferenceTyped or NumberingTyped counts. With
                    // maximumRewind 2 and the earlier tokens Y, ",", X, K, the counts are Y=1 and
                    // X=2, and the search stops before K is examined.
                    if (!currentToken.Text.IsPunctuation() || currentToken.HasCategory("ReferenceTyped", "NumberingTyped"))
                    {
                        count++;
                    }
                    currentToken = currentToken.Previous;
                    // The limit is checked after the step, so with maximumRewind 0 or below only
                    // the first earlier token is examined.
                    if (count >= maximumRewind)
                        break;
                }
            }
            return referenceKeyword;
        }

        /// <summary>
        /// This will learn the newTokenResults and incorporate it into existingResults.
        /// </summary>
        public static void MergeTokenResults(
            List<TokenResult> existingResults, 
            HashSet<string> existingCategoriesToFind,
            List<TokenResult> newTokenResults,
            HashSet<string> categoryToApplyToChildren = null)
        {
            // A null list on either side leaves existingResults unchanged.
            if (existingResults != null && newTokenResults != null)
            {
                // An empty existing list takes every new result as is, and
                // categoryToApplyToChildren is not applied on this path.
                if (existingResults.Count == 0)
                {
                    existingResults.AddRange(newTokenResults);
                    return;
                }

                // The map is built once from the existing results as they were on entry, so
                // results appended in this loop are not found by later new results sharing the
                // same token.
                ReferenceCommon.TokenToTokenResultMap existingTokenResultMap = new TokenToTokenResultMap(existingResults);

                foreach (var tokenResult in newTokenResults)
                {
                    if (tokenResult?.HeadToken != null)
                    {
                        // A match is found by head token first, then possibly by a later token of
                        // the new result; see the map's Get.
                        TokenResult existingTokenResult = existingTokenResultMap.Get(tokenResult, existingCategoriesToFind);
                        if (existingTokenResult == null)
                        {
                            // With no match, the whole new result, children included, is appended
                            // unchanged.
                            existingResults.Add(tokenResult);
                        }
                        else if (tokenResult.Children != null && tokenResult.Children.Count > 0)
                        {
                            // Existing children are keyed by the first token of their first text
                            // source, and new children are checked the same way. A new result
                            // without children adds nothing to a matched existing result.
                            ReferenceCommon.TokenToTokenResultMap existingChildTokenResultMap =
                                new TokenToTokenResultMap(existingTokenResult.Children);
                            foreach (var childTokenResult in tokenResult.Children)
                            {
                                // Only children whose first token is not already a key are added.
                                // The child map is not updated as children are added, so two new
                                // children with the same first token are both added.
                                if (childTokenResult?.TextSources?[0].Tokens != null &&
                                    childTokenResult.TextSources[0].Tokens.Count > 0 &&
                                    existingChildTokenResultMap.Get(childTokenResult.TextSources[0].Tokens[0]) == null)
                                {
                                    if (categoryToApplyToChildren != null)
                                    {
                                        // The category set is added to every token of the child's
                                        // first text source before the child joins the matched
                                        // result.
                                        Token.AddCategory(childTokenResult.TextSources[0].Tokens, categoryToApplyToChildren);
                                    }
                                    existingTokenResult.Children.Add(childTokenResult);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary from a token to the TokenResult it identifies. When several results share a
        /// token, the first one added keeps the entry.
        /// </summary>
        public class TokenToTokenResultMap : Dictionary<IToken, TokenResult>
        {
            /// <summary>
            /// Returns true only when a result with a head token was stored. It returns false when
            /// the head token is missing or already a key, and any exception thrown while adding is
            /// caught and also gives false.
            /// </summary>
            public virtual bool Add(TokenResult tokenResult)
            {
                bool result = false;
                try
                {
                    if (tokenResult?.HeadToken != null && !ContainsKey(tokenResult.HeadToken))
                    {
                        Add(tokenResult.HeadToken, tokenResult);
                        result = true;
                    }
                }
                catch { }
                return result;
            }

            /// <summary>
            /// Guards the null key, which Dictionary lookups reject with an exception, and returns
            /// null on a miss.
            /// </summary>
            public TokenResult Get(IToken token)
            {
                TokenResult tokenResult = null;
                if (token != null)
                {
                    TryGetValue(token, out tokenResult);
                }
                return tokenResult;
            }

            /// <summary>
            /// The goal here is to search a dictionary of TokenResults (ref parameter) to find if there is a TokenResult that
            /// matches the given tokenResult.  The match will consider the category in the dictionary.  Typically, we are
            /// TryGetValue to see if we find a match.  If we don't and none of the tokens in the given tokenResult has the 
            /// category, then there is no point in doing many iterations through the other tokens in other tokenResults in 
            /// the dictionary since none of these will match.  However, a potentially better match could be found when one of the
            /// tokens in the tokenResult has the category, but TryGetValue returns it not because it matched only the HeadToken,
            /// which could have be changed in this current reference parse.  If one of the other tokens does have the category,
            /// then TryGetValue will not find the match, so we then need to iterate through the tokens of the tokenResult to find
            /// the one with the proper category and then see if it has a match with TryGetValue.
            /// NOTE: One could argue that if TryGetValue returns null, then why not just iterate through the tokens of the tokenResult
            /// all of the time rather than conditionally based on the tokenResult.HeadToken first matching the category isn't null.
            /// However, the most common scenario will be when a parsed tokenResult really is new, and no additional logic is needed,
            /// so we save the loop for the less frequently occuring scenario where the potentially better match is not found by
            /// TryGetValue since it tries only the HeadToken.
            /// </summary>
            public TokenResult Get(TokenResult tokenResult, HashSet<string> categoriesToFind)
            {
                TokenResult existingTokenResult = null;
                if (tokenResult?.HeadToken != null)
                {
                    // The head token is always tried first, and a hit there returns without
                    // looking at the other tokens.
                    existingTokenResult = Get(tokenResult.HeadToken);
                    // The token scan runs only when the head token lacks every category in
                    // categoriesToFind. If the head already carries a category, a head miss is
                    // final.
                    if (existingTokenResult == null &&
                        !tokenResult.HeadToken.HasCategory(categoriesToFind) &&
                        tokenResult.Tokens != null &&
                        categoriesToFind != null)
                    {
                        // Look at the remaining Tokens in the tokenResult to see if we find a match this time based on
                        // a different token.
                        for( int i = 1; i < tokenResult.Tokens.Count; i++ )
                        {
                            // Index 0 is skipped because Tokens[0] is taken to be the head token
                            // that was just tried.
                            var token = tokenResult.Tokens[i];
                            if (token != null)
                            {
                                existingTokenResult = Get(token);
                                // The scan stops at the first token that has an entry, or at the
                                // first token carrying one of the categories even if that token
                                // had no entry. For tokens A, B, C with no entries, where only C
                                // has a category, the scan ends at C and returns null.
                                if (existingTokenResult != null || token.HasCategory(categoriesToFind))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                return existingTokenResult;
            }

            /// <summary>
            /// Keys each result by its head token. Null results and results without a head token
            /// are skipped, and for a repeated head token the earlier result is kept.
            /// </summary>
            public TokenToTokenResultMap(List<TokenResult> tokenResults)
            {
                if(tokenResults != null)
                {
                    foreach (var tokenResult in tokenResults)
                    {
                        if (tokenResult?.HeadToken != null && !ContainsKey(tokenResult.HeadToken))
                        {
                            Add(tokenResult.HeadToken, tokenResult);
                        }
                    }
                }
            }

            /// <summary>
            /// Keys each result by the first token of its first text source, which is how
            /// MergeTokenResults keys children. Entries that are not TokenResult instances are
            /// skipped, and the earliest result is kept for a repeated first token.
            /// </summary>
            public TokenToTokenResultMap(List<ITokenResult> tokenResults)
            {
                if (tokenResults != null)
                {
                    foreach (var tokenResult in tokenResults)
                    {
                        TokenResult tokenResultReal = tokenResult as TokenResult;
                        if (tokenResultReal?.TextSources?[0].Tokens != null &&
                            tokenResultReal.TextSources[0].Tokens.Count > 0 &&
                            !ContainsKey(tokenResult.TextSources[0].Tokens[0]))
                        {
                            Add(tokenResult.TextSources[0].Tokens[0], tokenResultReal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Predicate types for ISequentialTokenPlus tokens. The font variants also take the style
        /// or underline value that is required.
        /// </summary>
        public delegate bool RequirementsMet(ISequentialTokenPlus sequentialTokenPlus);
        public delegate bool FontStyleRequirementsMet(ISequentialTokenPlus sequentialTokenPlus, EFontStyle eFontStyleRequired);
        public delegate bool EFontUnderlineStyleRequirementsMet(ISequentialTokenPlus sequentialTokenPlus, EFontUnderlineStyle eFontUnderlineStyleRequired);

        /// <summary>
        /// Returns null for a null or empty input list. Otherwise it returns a list, empty when
        /// nothing passes or the predicate is null, holding the passing non-null tokens in input
        /// order.
        /// </summary>
        public static List<ISequentialTokenPlus> GetTokenMeetingRequirements(IList<ISequentialTokenPlus> tokens, RequirementsMet tokenRequirementsMet)
        {
            List<ISequentialTokenPlus> tokensMeetingRequirements = null;
            if (tokens != null && tokens.Count > 0)
            {
                tokensMeetingRequirements = new List<ISequentialTokenPlus>();
                foreach (var sequentialToken in tokens)
                {
                    if (sequentialToken != null)
                    {
                        if (tokenRequirementsMet != null && tokenRequirementsMet(sequentialToken))
                        {
                            tokensMeetingRequirements.Add(sequentialToken);
                        }
                    }
                }// foreach (var sequentialToken in tokens)
            }
            return tokensMeetingRequirements;
        }

        /// <summary>
        /// Splits the input into runs of consecutive passing tokens. Null entries are skipped
        /// without ending a run. For a✓ b✓ c✗ d✓ the result is [[a, b], [d]].
        /// </summary>
        public static List<List<ISequentialTokenPlus>> GetTokenListMeetingRequirements(IList<ISequentialTokenPlus> tokens, RequirementsMet tokenRequirementsMet)
        {
            List<List<ISequentialTokenPlus>> sequentialTokenListList = new List<List<ISequentialTokenPlus>>();
            if (tokens != null && tokens.Count > 0)
            {
                var sequentialTokenList = new List<ISequentialTokenPlus>();
                foreach (var sequentialToken in tokens)
                {
                    if (sequentialToken != null)
                    {
                        if (tokenRequirementsMet != null && tokenRequirementsMet(sequentialToken))
                        {
                            sequentialTokenList.Add(sequentialToken);
                        }
                        else if(sequentialTokenList.Count > 0)
                        {
                            // A failing token closes the current run, and a fresh list is started
                            // so the stored run is not changed later.
                            sequentialTokenListList.Add(sequentialTokenList);
                            sequentialTokenList = new List<ISequentialTokenPlus>();
                        }
                    }
                }// foreach (var sequentialToken in tokens)
                // A run that reaches the end of the input has no failing token to close it, so it
                // is added here.
                if(sequentialTokenList.Count > 0)
                {
                    sequentialTokenListList.Add(sequentialTokenList);
                }
            }
            // Null, not an empty list, signals that no token passed or the input was null or
            // empty.
            if (sequentialTokenListList.Count > 0)
                return sequentialTokenListList;
            return null;
        }

        /// <summary>
        /// Returns the span from the first styled token to the last styled token, inclusive, where
        /// styled means a non-default font effect, style or underline.
        /// </summary>
        public static List<ISequentialTokenPlus> GetStylizedTokensOnly(IList<ISequentialTokenPlus> tokens)
        {
            List<ISequentialTokenPlus> sequentialTokens = null;
            if (tokens != null && tokens.Count > 0)
            {
                sequentialTokens = new List<ISequentialTokenPlus>();
                int startIndex = -1;
                for (int i = 0; i < tokens.Count; i++)
                {
                    var plus = tokens[i];
                    if (plus != null)
                    {
                        if (plus.FontEffect != EFontEffect.None || plus.FontStyle != EFontStyle.Regular || plus.FontUnderlineStyle != EFontUnderlineStyle.None)
                        {
                            startIndex = i;
                            break;
                        }
                    }
                }
                if (startIndex >= 0)
                {
                    int lastEndIndex = startIndex;
                    // Scans backwards and stops above startIndex, so a single styled token gives a
                    // span of just that token.
                    for (int i = tokens.Count - 1; i > startIndex; i--)
                    {
                        var plus = tokens[i];
                        if (plus != null)
                        {
                            if (plus.FontEffect != EFontEffect.None || plus.FontStyle != EFontStyle.Regular || plus.FontUnderlineStyle != EFontUnderlineStyle.None)
                            {
                                lastEndIndex = i;
                                break;
                            }
                        }
                    }
                    for (int i = startIndex; i <= lastEndIndex; i++)
                    {
                        var plus = tokens[i];
                        if (plus != null)
                        {
                            sequentialTokens.Add(plus);
                        }
                    }
                }
            }
            return sequentialTokens;
        }

        /// <summary>
        /// Checks the exact word first, then the form returned by RemovePluralAndPossessive. Case
        /// sensitivity follows the set's own comparer, and a null set or an empty word gives false.
        /// </summary>
        public static bool HasSingularOrPluralOrPossessive(this HashSet<string> hashSet, string word)
        {
            if (hashSet != null && !string.IsNullOrEmpty(word))
            {
                if (hashSet.Contains(word))
                    return true;
                string wordWithoutPluralPossessive = NaturalWordHelper.RemovePluralAndPossessive(word);
                return hashSet.Contains(wordWithoutPluralPossessive);
            }
            return false;
        }

        /// <summary>
        /// Needs at least three entries, counting null entries. Tokens must alternate between one
        /// with the SingleLetter category and a period, starting with a letter. Null entries are
        /// skipped and do not break the alternation. For U . S the result is true, since a trailing
        /// period is not required, while U U . gives false at the second U.
        /// </summary>
        public static bool IsPossibleAbbreviation(List<ISequentialTokenPlus> tokens)
        {
            if (tokens == null || tokens.Count < 3)
                return false;

            bool isPossibleAbbreviation = true;
            bool expectingSingleLetter = true;

            foreach (var token in tokens)
            {
                if (token != null)
                {
                    if (expectingSingleLetter && token.HasCategory("SingleLetter"))
                    {
                        expectingSingleLetter = false;
                    }
                    else if (!expectingSingleLetter && token.Text == ".")
                    {
                        expectingSingleLetter = true;
                    }
                    else
                    {
                        isPossibleAbbreviation = false;
                        break;
                    }
                }
            }

            return isPossibleAbbreviation;
        }

        /// <summary>
        /// Null or empty input on either side gives false, even when both sides are empty.
        /// </summary>
        public static bool AreEqual(
            string firstString, 
            string secondString, 
            bool removePluralAndPossessives = true, 
            System.StringComparison stringComparisonForKeyword = System.StringComparison.OrdinalIgnoreCase)
        {
            if (!string.IsNullOrEmpty(firstString) && !string.IsNullOrEmpty(secondString))
            {
                if (string.Compare(firstString, secondString, stringComparisonForKeyword) == 0)
                {
                    return true;
                }
                else if(removePluralAndPossessives)
                {
                    // Runs only after the direct comparison fails. Both words are reduced with
                    // RemovePluralAndPossessive and compared again with the same StringComparison.
                    string firstStringSingular = NaturalWordHelper.RemovePluralAndPossessive(firstString);
                    string secondStringSingular = NaturalWordHelper.RemovePluralAndPossessive(secondString);
                    if (string.Compare(firstStringSingular, secondStringSingular, stringComparisonForKeyword) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// -1 stands for a missing result or head token.
        /// </summary>
        public static int GetStoryLineNumber(TokenResult tokenResult)
        {
            if (tokenResult?.HeadToken != null)
            {
                return tokenResult.HeadToken.LineNumber;
            }
            return -1;
        }

        /// <summary>
        /// Paragraphs are told apart by LineNumber. A null token counts as different, while a null
        /// token to compare against gives false.
        /// </summary>
        public static bool IsNullOrDifferentParagraph(this ISequentialToken token, ISequentialToken tokenToCompareTo)
        {
            if (token == null)
                return true;
            if (tokenToCompareTo != null)
            {
                if (token.LineNumber != tokenToCompareTo.LineNumber)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the start itself when it has no Previous, so callers detect that no move was
        /// made by checking reference equality with the start. Without skipPunctuation the
        /// immediate previous token is returned. With stopOnDifferentParagraph the walk returns the
        /// first token on another line, even punctuation, so callers must still check the line. If
        /// the walk runs off the chain the result is null.
        /// </summary>
        public static ISequentialToken GetPreviousToken(
            ISequentialToken startingToken,
            bool skipPunctuation,
            bool stopOnDifferentParagraph)
        {
            ISequentialToken currentToken = startingToken;
            if (startingToken?.Previous != null)
            {
                currentToken = startingToken.Previous;
                while (currentToken != null)
                {
                    if ((stopOnDifferentParagraph && currentToken.LineNumber != startingToken.LineNumber) ||
                       !skipPunctuation || !currentToken.Text.IsPunctuation())
                        break;
                    currentToken = currentToken.Previous;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// Mirror of GetPreviousToken, following Next.
        /// </summary>
        public static ISequentialToken GetNextToken(
            ISequentialToken startingToken,
            bool skipPunctuation,
            bool stopOnDifferentParagraph)
        {
            ISequentialToken currentToken = startingToken;
            if (startingToken?.Next != null)
            {
                currentToken = startingToken.Next;
                while (currentToken != null)
                {
                    if ((stopOnDifferentParagraph && currentToken.LineNumber != startingToken.LineNumber) ||
                       !skipPunctuation || !currentToken.Text.IsPunctuation())
                        break;
                    currentToken = currentToken.Next;
                }
            }
            return currentToken;
        }

        /// <summary>
        /// Compares tokensToMatch, from last to first, against the tokens before the start, walking
        /// backwards on the start's line. For tokensToMatch A , B and text A , B X with start X, B
        /// matches, the comma entry is skipped, A matches, and the result is true.
        /// </summary>
        public static bool MatchesPrecedingTokens(
            ISequentialToken startingToken,
            List<ISequentialToken> tokensToMatch,
            bool removePluralPossessiveOnFirstCheck,
            bool skipPunctuation = true,
            System.StringComparison stringComparison = System.StringComparison.OrdinalIgnoreCase)
        {
            if (startingToken != null && tokensToMatch != null && tokensToMatch.Count > 0)
            {
                ISequentialToken currentToken = GetPreviousToken(startingToken, skipPunctuation, true);
                // No earlier token, or only one on another line, means nothing can match.
                if (currentToken == startingToken || currentToken.IsNullOrDifferentParagraph(startingToken))
                    return false;
                // If the last entry is punctuation, the token before it in its own chain stands in
                // for it. This assumes tokensToMatch is a contiguous piece of a chain. Only that
                // entry gets the plural and possessive stripping.
                ISequentialToken lastTokenToMatch = tokensToMatch[tokensToMatch.Count - 1];
                if (skipPunctuation && lastTokenToMatch != null &&
                    lastTokenToMatch.Text.IsPunctuation())
                    lastTokenToMatch = GetPreviousToken(lastTokenToMatch, skipPunctuation, true);
                for (int i = tokensToMatch.Count - 1; i >= 0; i--)
                {
                    if (tokensToMatch[i] != null)
                    {
                        string tokenCompareText = currentToken.Text;
                        string tokenCompareTextStart = tokensToMatch[i].Text;
                        if (!skipPunctuation || !tokenCompareTextStart.IsPunctuation())
                        {
                            if (removePluralPossessiveOnFirstCheck && lastTokenToMatch != null &&
                                lastTokenToMatch.Equals(tokensToMatch[i]))
                            {
                                tokenCompareText = NaturalWordHelper.RemovePluralAndPossessive(currentToken.Text);
                                tokenCompareTextStart = NaturalWordHelper.RemovePluralAndPossessive(tokenCompareTextStart);
                            }
                            if (string.Compare(tokenCompareText, tokenCompareTextStart, stringComparison) != 0)
                            {
                                return false;
                            }
                            // A match on the first entry ends the search with success before any
                            // further step back is taken.
                            if (i == 0)
                            {
                                return true;
                            }
                            ISequentialToken previousToken = GetPreviousToken(currentToken, skipPunctuation, true);
                            if (previousToken == currentToken || previousToken.IsNullOrDifferentParagraph(startingToken))
                                return false;
                            currentToken = previousToken;
                        }
                    }
                }
                // Reached when the entries not yet compared were all null or skipped punctuation,
                // and that counts as a match.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares tokensToMatch, from first to last, against the tokens after the start on the
        /// start's line. Success is returned as soon as the entry recorded as lastTokenToMatch
        /// matches.
        /// </summary>
        public static bool MatchesFollowingTokens(
            ISequentialToken startingToken,
            List<ISequentialToken> tokensToMatch,
            bool removePluralPossessiveOnLastCheck,
            bool skipPunctuation = true,
            System.StringComparison stringComparison = System.StringComparison.OrdinalIgnoreCase)
        {
            if (startingToken != null && tokensToMatch != null && tokensToMatch.Count > 0)
            {
                ISequentialToken currentToken = GetNextToken(startingToken, skipPunctuation, true);
                if (currentToken == startingToken || currentToken.IsNullOrDifferentParagraph(startingToken))
                    return false;
                // As in MatchesPrecedingTokens, a punctuation last entry is replaced by the
                // earlier token in its own chain. That token becomes both the entry that is
                // stripped and the point where matching succeeds.
                ISequentialToken lastTokenToMatch = tokensToMatch[tokensToMatch.Count - 1];
                if (skipPunctuation && lastTokenToMatch != null &&
                    lastTokenToMatch.Text.IsPunctuation())
                    lastTokenToMatch = GetPreviousToken(lastTokenToMatch, skipPunctuation, true);
                foreach (ISequentialToken matchToken in tokensToMatch)
                {
                    if (matchToken != null)
                    {
                        string tokenCompareText = currentToken.Text;
                        string tokenCompareTextStart = matchToken.Text;
                        if (!skipPunctuation || !tokenCompareTextStart.IsPunctuation())
                        {
                            if (removePluralPossessiveOnLastCheck && lastTokenToMatch != null &&
                                lastTokenToMatch.Equals(matchToken))
                            {
                                tokenCompareText = NaturalWordHelper.RemovePluralAndPossessive(currentToken.Text);
                                tokenCompareTextStart = NaturalWordHelper.RemovePluralAndPossessive(tokenCompareTextStart);
                            }
                            if (string.Compare(tokenCompareText, tokenCompareTextStart, stringComparison) != 0)
                            {
                                return false;
                            }
                            // Reference equality is used here. Any entries after lastTokenToMatch,
                            // such as a trailing punctuation entry, are never compared.
                            if (matchToken == lastTokenToMatch)
                            {
                                return true;
                            }
                            ISequentialToken nextToken = GetNextToken(currentToken, skipPunctuation, true);
                            if (nextToken == currentToken || nextToken.IsNullOrDifferentParagraph(startingToken))
                                return false;
                            currentToken = nextToken;
                        }
                    }
                }
                // Reached only when no entry ever matched lastTokenToMatch, for example when every
                // entry was null or skipped punctuation.
                return true;
            }
            return false;
        }
    }
}
