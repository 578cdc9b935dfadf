/*
 * Finds defined terms in one token list and every place each term is used. The constructor indexes
 * all source tokens by text, ignoring case. GetTerms then runs each matcher through AddTerms,
 * which picks either a search between delimiter words or a search for a describing phrase before
 * or after the term. Each search adds its terms to one shared list and then gathers usages for
 * every term in that list. Definitions and usages are tagged with the matchers' categories, and
 * every search skips tokens that already carry any matcher's category, so earlier matchers and
 * longer terms claim tokens first. Problems are returned as strings, and an empty string means
 * success.
 */
using System;
using System.Collections.Generic;

using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using TokensLookup = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    /// <summary>
    /// <para>Contains the entry points to add a <see cref="DefinedTerm"/> to a <see cref="List{DefinedTerm}"/>.</para>
    /// </summary>
    public class DefinedTerms
    {
        /// <summary>
        /// <para>Each word that might start a defined term, organized by text as the dictionary key</para>
        /// </summary>
        private readonly Dictionary<string, List<ISequentialToken>> _indexToAllSourceTokens;

        /// <summary>
        /// Source tokens that every Range, Next and Previous call walks; the text index built in
        /// the constructor points into this same list.
        /// </summary>
        private readonly TokenLinkedList _allSourceTokens;

        public DefinedTerms(TokenLinkedList sourceTokens)
        {
            _allSourceTokens = sourceTokens;
            // Index keys ignore case, so a lookup returns candidates of any casing; the matcher's
            // own Comparison later decides which of them really match.
            _indexToAllSourceTokens = sourceTokens.GetAllTokensOrganizedByText(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Runs every non-null matcher, in list order, against one result list and returns that
        /// list; the strings from AddTerms are discarded, so a failing matcher simply adds nothing.
        /// </summary>
        public List<DefinedTerm> GetTerms(List<TermMatcher> termMatchers)
        {
            List<DefinedTerm> definedTermsSoFar = new List<DefinedTerm>();
            // The reserved set holds the categories of all matchers before any matching starts, so
            // tokens tagged by an earlier matcher count as taken for every later one.
            var categoriesAlreadyMatched = new HashSet<string>();

            foreach (var termMatcher in termMatchers)
            {
                if (termMatcher != null)
                {
                    categoriesAlreadyMatched.AddAllNotNullOrWhitespace(termMatcher.TermDefinitionCategories);
                    categoriesAlreadyMatched.AddAllNotNullOrWhitespace(termMatcher.UsageCategories);
                }
            }

            foreach (var termMatcher in termMatchers)
            {
                if (termMatcher != null)
                {
                    AddTerms(definedTermsSoFar, termMatcher, categoriesAlreadyMatched);
                }
            }

            return definedTermsSoFar;
        }

        /// <summary>
        /// Returns an empty string on success or a message otherwise; the PrecedingText and
        /// FollowingText types share one path, which picks its direction from the tree the matcher
        /// carries.
        /// </summary>
        public string AddTerms(List<DefinedTerm> definedTermsSoFar, TermMatcher termMatcher, HashSet<string> alreadyMatchedCategories)
        {
            switch (termMatcher.Type)
            {
                case DefinedTermCommon.TermMatcherType.Delimited:
                    return AddTermsDelimited(definedTermsSoFar, termMatcher, alreadyMatchedCategories);
                case DefinedTermCommon.TermMatcherType.PrecedingText:
                case DefinedTermCommon.TermMatcherType.FollowingText:
                    return AddTermsDescribed(definedTermsSoFar, termMatcher, alreadyMatchedCategories);
                default:
                    return string.Format("Unknown matcher type {0} ", termMatcher.Type);
            }
        }

        /// <summary>
        /// Finds terms written between a start word sequence and an end word sequence on one line,
        /// optionally requiring a phrase tree to match before the start or after the end.
        /// </summary>
        private string AddTermsDelimited(List<DefinedTerm> definedTermsSoFar, TermMatcher termMatcher, HashSet<string> alreadyMatchedCategories)
        {
            if (definedTermsSoFar == null)
            {
                return "Internal error: no storage";
            }

            if (termMatcher == null || (!termMatcher.IsValid))
            {
                return "Invalid matcher";
            }

            // Only the first word of each delimiter is looked up in the index; the remaining
            // delimiter words are checked by MatchSequence at each candidate. If either first word
            // never occurs in the source, no term is possible and a message is returned.
            string firstWord = termMatcher.TermStartsWith.First.Text;

            List<ISequentialToken> firstTextMatchedTokens;

            if (string.IsNullOrEmpty(firstWord) || !_indexToAllSourceTokens.TryGetValue(firstWord, out firstTextMatchedTokens) || firstTextMatchedTokens == null || firstTextMatchedTokens.Count <= 0)
            {
                return string.Format("Source does not contain text that start with \"{0}\"", firstWord);
            }

            string lastWord = termMatcher.TermEndsWith.First.Text;

            List<ISequentialToken> lastTextMatchedTokens;

            if (string.IsNullOrEmpty(lastWord) || !_indexToAllSourceTokens.TryGetValue(lastWord, out lastTextMatchedTokens) || lastTextMatchedTokens == null || lastTextMatchedTokens.Count <= 0)
            {
                return string.Format("Source does not contain text that ends with \"{0}\"", lastWord);
            }

            // Cursor into the end-word candidates; it is kept across start candidates and moved
            // back or forward from where it last stopped, instead of rescanning from zero.
            int lastWordIndex = 0;

            foreach (var firstWordSourceToken in firstTextMatchedTokens)
            {
                if (firstWordSourceToken == null)
                {
                    continue;
                }

                // MatchSequence returns the source token that matched the last start-delimiter
                // token, so the definition begins with the token after it.
                var firstWordTokenAfterFirstTokensInMatcher = MatchSequence(termMatcher.TermStartsWith, _allSourceTokens, firstWordSourceToken, termMatcher.Comparison);

                var startOfDefinition = _allSourceTokens.Next(firstWordTokenAfterFirstTokensInMatcher);

                if (startOfDefinition == null)
                {
                    continue;
                }

                // A definition that would begin on a token already tagged by a matcher is skipped.
                if (startOfDefinition.HasCategory(alreadyMatchedCategories))
                {
                    continue;
                }

                if (termMatcher.PrecedingText != null)
                {
                    // The preceding-text tree is walked backwards from the token just before the
                    // start delimiter; if it does not match, this start candidate is dropped.
                    var precedingTextAndAligned = MatchTree(termMatcher.PrecedingText, _allSourceTokens, _allSourceTokens.Previous(firstWordSourceToken), termMatcher.Comparison, true);

                    if (precedingTextAndAligned == null)
                    {
                        continue;
                    }
                }

                // Moves the cursor back until it sits on an end candidate at or before the
                // definition start, then forward past all such candidates. For example, with end
                // TextIndex values 5, 20 and 31, the cursor at 2 and the definition starting at
                // 12, the first loop moves the cursor 2 to 1 to 0, and the second loop moves it 0
                // to 1, leaving it on 20.
                while (lastWordIndex > 0 && (lastWordIndex >= lastTextMatchedTokens.Count || lastTextMatchedTokens[lastWordIndex].TextIndex > startOfDefinition.TextIndex))
                {
                    lastWordIndex--;
                }

                while (lastWordIndex < lastTextMatchedTokens.Count && lastTextMatchedTokens[lastWordIndex].TextIndex <= startOfDefinition.TextIndex)
                {
                    lastWordIndex++;
                }

                while (lastWordIndex < lastTextMatchedTokens.Count)
                {
                    var lastWordSourceToken = lastTextMatchedTokens[lastWordIndex];

                    if (lastWordSourceToken == null)
                    {
                        lastWordIndex++;

                        continue;
                    }

                    // An end word on a later line than the start word ends the search for this
                    // start, so a definition never spans lines.
                    if (lastWordSourceToken.LineNumber > firstWordSourceToken.LineNumber)
                    {
                        break;
                    }

                    // If the rest of the end delimiter does not follow this candidate, the next
                    // candidate is tried.
                    var lastWordTokenAfterFirstTokensInMatcher = MatchSequence(termMatcher.TermEndsWith, _allSourceTokens, lastWordSourceToken, termMatcher.Comparison);

                    if (lastWordTokenAfterFirstTokensInMatcher != null)
                    {
                        var endOfDefiniton = _allSourceTokens.Next(lastWordTokenAfterFirstTokensInMatcher);

                        if (termMatcher.FollowingText != null)
                        {
                            // The following-text tree must match starting right after the end
                            // delimiter; otherwise the next end candidate is tried.
                            var followingTextAndAligned = MatchTree(termMatcher.FollowingText, _allSourceTokens, endOfDefiniton, termMatcher.Comparison);

                            if (followingTextAndAligned == null)
                            {
                                lastWordIndex++;

                                continue;
                            }
                        }

                        // The range runs from the token after the start delimiter to the token
                        // before the end delimiter, so neither delimiter is part of the
                        // definition.
                        var definitionTokens = _allSourceTokens.Range(startOfDefinition, _allSourceTokens.Previous(lastWordSourceToken));

                        // If the definition overlaps tokens that are already taken, this start
                        // candidate is abandoned instead of trying a later end word.
                        if (definitionTokens.FindFirstTokenWithCategory(alreadyMatchedCategories) != null)
                        {
                            break;
                        }

                        definitionTokens.AddCategories(termMatcher.TermDefinitionCategories);

                        // Setting Definition also fills ExactText from the tokens.
                        var currentDefinedTerm = new DefinedTerm()
                                                     {
                                                         WhatFoundIt = termMatcher,
                                                         Definition = definitionTokens,
                                                     };

                        definedTermsSoFar.Add(currentDefinedTerm);

                        // Only the nearest acceptable end word is used for each start.
                        break;
                    }

                    lastWordIndex++;
                }
            }

            if (definedTermsSoFar.Count > 0)
            {
                // The whole shared list is sorted longest first, including terms from earlier
                // matchers, and usages are gathered for all of them. Longer terms therefore tag
                // their usages first, so a shorter term contained in a longer one does not claim
                // the same words. Usages found in an earlier pass already carry usage categories,
                // when the matcher has any, and are skipped.
                definedTermsSoFar.Sort(DefinedTerm.DefinitionLongestToShortestLengthComparison);

                foreach (var definedTerm in definedTermsSoFar)
                {
                    AddUsages(definedTerm, alreadyMatchedCategories);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A matcher that has a preceding-text tree is always handled as preceding, whatever its
        /// Type says; a message is returned when neither tree is set.
        /// </summary>
        private string AddTermsDescribed(List<DefinedTerm> definedTermsSoFar, TermMatcher termMatcher, HashSet<string> alreadyMatchedCategories)
        {
            if (definedTermsSoFar == null)
            {
                return "Internal error: no storage";
            }

            if (termMatcher == null || (!termMatcher.IsValid))
            {
                return "Invalid matcher";
            }

            if (termMatcher.PrecedingText != null)
            {
                return AddTermsDescribedPreceding(definedTermsSoFar, termMatcher, alreadyMatchedCategories);
            }

            if (termMatcher.FollowingText != null)
            {
                return AddTermsDescribedFollowing(definedTermsSoFar, termMatcher, alreadyMatchedCategories);
            }

            return ("Unknown matcher");
        }

        /// <summary>
        /// Finds terms introduced by a phrase placed before them. Each place where the phrase tree
        /// matches, read backwards, supplies a start token from which TermMatcher.GetDefinition
        /// collects the term's tokens.
        /// </summary>
        private string AddTermsDescribedPreceding(List<DefinedTerm> definedTermsSoFar, TermMatcher termMatcher, HashSet<string> alreadyMatchedCategories)
        {
            // With firstMatch, each walk stops at the shortest phrase. sequentialDefinition[0] is
            // the token the backward walk started from, which is the phrase word nearest the term.
            foreach (var sequentialDefinition in GetTokens(_allSourceTokens, termMatcher.PrecedingText, firstMatch: true, inReverseOrder: true))
            {
                var definitions = TermMatcher.GetDefinition(sequentialDefinition[0], InitialCategories, AllowedCategories, false);

                if (definitions != null && definitions.Count > 0)
                {
                    // The returned tokens are used first to last as the range bounds; a term that
                    // overlaps taken tokens is skipped.
                    var definitionTokens = _allSourceTokens.Range(definitions[0], definitions[definitions.Count - 1]);

                    if (definitionTokens.FindFirstTokenWithCategory(alreadyMatchedCategories) != null)
                    {
                        continue;
                    }

                    definitionTokens.AddCategories(termMatcher.TermDefinitionCategories);

                    var currentDefinedTerm = new DefinedTerm()
                    {
                        WhatFoundIt = termMatcher,
                        Definition = definitionTokens,
                    };

                    definedTermsSoFar.Add(currentDefinedTerm);
                }
            }

            if (definedTermsSoFar.Count > 0)
            {
                definedTermsSoFar.Sort(DefinedTerm.DefinitionLongestToShortestLengthComparison);

                foreach (var definedTerm in definedTermsSoFar)
                {
                    AddUsages(definedTerm, alreadyMatchedCategories);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Mirrors the preceding case: the phrase tree is walked forward, and GetDefinition
        /// receives true.
        /// </summary>
        private string AddTermsDescribedFollowing(List<DefinedTerm> definedTermsSoFar, TermMatcher termMatcher, HashSet<string> alreadyMatchedCategories)
        {
            foreach (var sequentialDefinition in GetTokens(_allSourceTokens, termMatcher.FollowingText, firstMatch: true, inReverseOrder: false))
            {
                var definitions = TermMatcher.GetDefinition(sequentialDefinition[0], InitialCategories, AllowedCategories, true);

                if (definitions != null && definitions.Count > 0)
                {
                    // The range is bounded from the last returned token to the first, the reverse
                    // of the preceding case.
                    var definitionTokens = _allSourceTokens.Range(definitions[definitions.Count - 1], definitions[0]);

                    if (definitionTokens.FindFirstTokenWithCategory(alreadyMatchedCategories) != null)
                    {
                        continue;
                    }

                    definitionTokens.AddCategories(termMatcher.TermDefinitionCategories);

                    var currentDefinedTerm = new DefinedTerm()
                    {
                        WhatFoundIt = termMatcher,
                        Definition = definitionTokens,
                    };

                    definedTermsSoFar.Add(currentDefinedTerm);
                }
            }

            if (definedTermsSoFar.Count > 0)
            {
                definedTermsSoFar.Sort(DefinedTerm.DefinitionLongestToShortestLengthComparison);

                foreach (var definedTerm in definedTermsSoFar)
                {
                    AddUsages(definedTerm, alreadyMatchedCategories);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries the tree at every token, walking from the end of the list when inReverseOrder is
        /// set, and keeps each non-empty match; matches from neighbouring starts may overlap.
        /// </summary>
        private static List<List<ISequentialToken>> GetTokens(TokenLinkedList tokens, DictionaryStringTreeNode dictionaryStringTreeNode, bool firstMatch, bool inReverseOrder)
        {
            var retList = new List<List<ISequentialToken>>();
            for (var tokenCursor = inReverseOrder ? tokens.Last : tokens.First; tokenCursor != null; tokenCursor = inReverseOrder ? tokens.Previous(tokenCursor) : tokens.Next(tokenCursor))
            {
                var seqTokens = GetTokens(tokens, tokenCursor, dictionaryStringTreeNode, firstMatch, inReverseOrder);
                if (seqTokens.Count > 0)
                {
                    retList.Add(seqTokens);
                }
            }

            return retList;
        }

        /// <summary>
        /// Walks the tree one token at a time from startingToken and returns only the tokens up to
        /// the last node valid as a leaf; tokens matched beyond it are dropped. For example, with
        /// tree A, B (leaf), C and source A B C D, firstMatch gives A B. Without firstMatch, C is
        /// held back, D has no child, and the result is still A B.
        /// </summary>
        private static List<ISequentialToken> GetTokens(TokenLinkedList tokens, ISequentialToken startingToken, DictionaryStringTreeNode decisionTree, bool firstMatch, bool inReverseOrder)
        {
            var currentDictionaryStringTreeNode = decisionTree;
            ISequentialToken currentSourceToken = startingToken;
            List<ISequentialToken> acceptedTokens = new List<ISequentialToken>();
            List<ISequentialToken> currentTokens = new List<ISequentialToken>();
            DictionaryStringTreeNode childDictionaryStringTreeNode;

            while (currentSourceToken != null)
            {
                if (!currentDictionaryStringTreeNode.TryGetChild(currentSourceToken.Text, out childDictionaryStringTreeNode) || null == childDictionaryStringTreeNode)
                {
                    break;
                }

                currentTokens.Add(currentSourceToken);

                if (childDictionaryStringTreeNode.IsValidAsLeaf)
                {
                    acceptedTokens.AddRange(currentTokens);
                    currentTokens.Clear();

                    if (firstMatch)
                    {
                        break;
                    }
                }

                currentDictionaryStringTreeNode = childDictionaryStringTreeNode;

                currentSourceToken = inReverseOrder ? tokens.Previous(currentSourceToken) : tokens.Next(currentSourceToken);
            }

            return acceptedTokens;
        }

        /// <summary>
        /// Finds every other place where the definition's exact token sequence occurs, records each
        /// as a usage tagged with the matcher's usage categories, and sets error flags on the term
        /// and its usages.
        /// </summary>
        public void AddUsages(DefinedTerm definedTerm, HashSet<string> alreadyMatchedCategories)
        {
            if (definedTerm == null || definedTerm.Definition == null || definedTerm.Definition.IsEmpty || definedTerm.WhatFoundIt == null)
            {
                return;
            }

            List<ISequentialToken> listOfFirstTokens;

            // Candidates come from the case-ignoring index by the definition's first word;
            // MatchSequence then checks the full sequence and its spacing with the matcher's
            // Comparison.
            if (_indexToAllSourceTokens.TryGetValue(definedTerm.Definition.First.Text, out listOfFirstTokens))
            {
                foreach (var sourceTokenToBeChecked in listOfFirstTokens)
                {
                    // The definition itself is not a usage.
                    if (sourceTokenToBeChecked == definedTerm.Definition.First)
                    {
                        continue;
                    }

                    var lastWordTokenAfterFirstTokensInMatcher = MatchSequence(definedTerm.Definition, _allSourceTokens, sourceTokenToBeChecked, definedTerm.WhatFoundIt.Comparison);

                    if (lastWordTokenAfterFirstTokensInMatcher == null)
                    {
                        continue;
                    }

                    var usageTokens = _allSourceTokens.Range(sourceTokenToBeChecked, lastWordTokenAfterFirstTokensInMatcher);

                    // Candidates that overlap a definition or an already claimed usage are
                    // skipped, which is why the longest-first order matters.
                    if (usageTokens.FindFirstTokenWithCategory(alreadyMatchedCategories) != null)
                    {
                        continue;
                    }

                    usageTokens.AddCategories(definedTerm.WhatFoundIt.UsageCategories);

                    var currentUsage = new DefinedTermUsage()
                    {
                        Definition = definedTerm.Definition,
                        Usage = usageTokens,
                    };

                    definedTerm.Usages.Add(currentUsage);
                }
            }

            // A term with no usages is flagged, and the order check below is skipped.
            if (definedTerm.Usages.Count == 0)
            {
                definedTerm.Errors |= DefinedTermCommon.DefinedTermErrorFlags.DefinedButNotUsed;

                return;
            }

            // After sorting by position, all usages placed before the definition come first, so
            // the loop flags them and stops at the first usage at or after it. For example, with
            // the definition at 100 and usages at 40, 70 and 150, the usages at 40 and 70 are
            // flagged and the loop stops at 150.
            definedTerm.Usages.Sort(DefinedTermUsage.TextIndexComparison);

            var definitionStartingTextIndex = definedTerm.Definition.First.TextIndex;

            foreach (var usage in definedTerm.Usages)
            {
                var usageFirstToken = usage.Usage.First;
                if (usageFirstToken == null || usageFirstToken.TextIndex >= definitionStartingTextIndex)
                {
                    break;
                }

                definedTerm.Errors |= DefinedTermCommon.DefinedTermErrorFlags.UsedBeforeDefined;
                usage.Errors |= DefinedTermCommon.DefinedTermErrorFlags.UsedBeforeDefined;
            }
        }

        /// <summary>
        /// <para>Match a sequence of tokens</para>
        /// </summary>
        public static ISequentialToken MatchSequence(TokenLinkedList matcherTokens, TokenLinkedList tokens, ISequentialToken startOfSourceTokens, StringComparison comparison, bool matchFirstAndLastWhiteSpace = false)
        {
            // Returns the source token matched by the last matcher token, or null when any text
            // differs, the source runs out, or an input is null or empty.
            ISequentialToken lastTokenMatched = null;

            if (matcherTokens != null && !matcherTokens.IsEmpty && tokens != null && startOfSourceTokens != null)
            {
                ISequentialToken startToken = startOfSourceTokens;

                foreach (var matcherToken in matcherTokens)
                {
                    // check for end of sequence
                    if (matcherToken == null || startToken == null || (!matcherToken.Text.Equals(startToken.Text, comparison)))
                    {
                        return null;
                    }

                    // unless this is invoked with 'matchFirstAndLastWhiteSpace = true', intervening white spaces are not significant always
                    if (matcherToken.HasWhiteSpaceBefore != startToken.HasWhiteSpaceBefore)
                    {
                        // Spacing before the first matcher token, and after the last, may differ
                        // from the source unless matchFirstAndLastWhiteSpace is set; inner tokens
                        // must match spacing exactly. For example, a definition ending in Price
                        // followed directly by a quote still matches a use of Price followed by a
                        // space.
                        if (matchFirstAndLastWhiteSpace || matcherToken != matcherTokens.First)
                        {
                            return null;
                        }
                    }
                    else if (matcherToken.HasWhiteSpaceAfter != startToken.HasWhiteSpaceAfter)
                    {
                        // This check is reached only when the spacing before the token agrees, so
                        // a one-token matcher whose spacing before differs has its spacing after
                        // left unchecked.
                        if (matchFirstAndLastWhiteSpace || matcherToken != matcherTokens.Last)
                        {
                            return null;
                        }
                    }

                    lastTokenMatched = startToken;

                    startToken = tokens.Next(startToken);
                }
            }

            return lastTokenMatched;
        }

        /// <summary>
        /// <para>Match the tokens against a decision tree</para>
        /// </summary>
        public static ISequentialToken MatchTree(DictionaryStringTreeNode root, TokenLinkedList tokens, ISequentialToken startOfSourceToken, StringComparison comparison, bool inReverseOrder = false)
        {
            // Unlike GetTokens, the walk continues past leaves and returns the last token at which
            // a leaf was reached, which is the longest match, or null if no leaf was reached.
            ISequentialToken acceptedToken = null;

            // A root without children matches nothing.
            if (root != null && root.HasChildren && tokens != null && startOfSourceToken != null)
            {
                DictionaryStringTreeNode currentDictionaryStringTreeNode = root;
                ISequentialToken currentSourceToken = startOfSourceToken;
                DictionaryStringTreeNode childDictionaryStringTreeNode;

                do
                {
                    if (!currentDictionaryStringTreeNode.TryGetChild(currentSourceToken.Text, out childDictionaryStringTreeNode) || null == childDictionaryStringTreeNode)
                    {
                        break;
                    }

                    if (childDictionaryStringTreeNode.IsValidAsLeaf)
                    {
                        acceptedToken = currentSourceToken;
                    }

                    currentDictionaryStringTreeNode = childDictionaryStringTreeNode;

                    if (inReverseOrder)
                    {
                        currentSourceToken = tokens.Previous(currentSourceToken);
                    }
                    else
                    {
                        currentSourceToken = tokens.Next(currentSourceToken);
                    }
                }
                while (currentSourceToken != null);
            }

            return acceptedToken;
        }

        #region fields

        /// <summary>
        /// Passed to TermMatcher.GetDefinition as its initial category list; the allowed list below
        /// adds Preposition to these two categories.
        /// </summary>
        private static readonly List<string> InitialCategories = new List<string>() { TokensLookup.Capitalized, TokensLookup.MixedCase };

        private static readonly List<string> AllowedCategories = new List<string>() { TokensLookup.Capitalized, TokensLookup.MixedCase, TokensLookup.Preposition };

        #endregion
    }
}
