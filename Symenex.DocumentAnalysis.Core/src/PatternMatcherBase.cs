/*
 * Base for matchers that find token sequences fitting a tree of patterns. PopulateTokensToProcess
 * gathers candidate tokens by the texts and categories that can start a pattern, then marks
 * trigger tokens. Process tries a match from each token in turn; on a hit, OnPatternMatch builds
 * the result and the scan jumps ahead. Subclasses supply the pattern tree and search criteria, and
 * may override the category hooks used during marking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using ECategory = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core
{
    public abstract class PatternMatcherBase:MatcherBase
    {
        /// <summary>
        /// Default exclusions are every hyphen string from StringHelper plus ".".
        /// </summary>
        public static readonly HashSet<string> ExcludedPunctuationsFromGroupSequence = new HashSet<string>(Symenex.Common.StringHelper.HyphenStrings)
        {
            "."
        };

        protected abstract SequenceMatcherBase SequenceMatchers { get; }

        protected abstract SearchCriteria SearchCriteria { get; }



        /// <summary>
        /// Null by default, so no group-sequence categories are passed to marking unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual HashSet<string> ApplyGroupSequenceCategories
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the group sequence punctuations.
        /// </summary>
        /// <value>
        /// The group sequence punctuations.
        /// </value>
        protected virtual HashSet<string> GroupSequenceExcludedPunctuations
        {
            get
            {
                return ExcludedPunctuationsFromGroupSequence;
            }
        }

        /// <summary>
        /// Gets the can not contains categories.
        /// </summary>
        /// <value>
        /// The can not contains categories.
        /// </value>
        protected virtual HashSet<string> CanNotContainsCategories
        {
            get
            {
                return null;
            }
        }

        protected override void PopulateTokensToProcess(
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
            List<ISequentialTokenPlus> tokens, ref int categoryId)
        {

            // Collects every category that can start a pattern. The set is later handed to both
            // PopulateTokens and MarkTriggersAndPopulateTokens.
            HashSet<string> categories = new HashSet<string>();

            // Each starting comparer may contribute texts, categories, both or neither. A null
            // list is simply skipped.
            foreach (ITokenComparer itemStart in SequenceMatchers.RootMatcherTreeNode.MatcherStartingComparers)
            {
                //Texts
                if (itemStart.Texts != null)
                {
                    foreach (string text in itemStart.Texts)
                    {
                        TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, text, null, tokens);
                    }
                }
                //Categories
                if (itemStart.Categories != null)
                {
                    foreach (string category in itemStart.Categories)
                    {
                        TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, category, null, null, tokens);
                        categories.Add(category);
                    }
                }
            }
            // Trigger tokens are found via Triggers limited to the collected categories. They are
            // then marked together with the main tokens list, the counter and the three hook
            // values.
            List<ISequentialTokenPlus> tokensToProcess = new List<ISequentialTokenPlus>();
            var triggerTokens = TokenSequenceMatcherPlus.PopulateTokens(sortedTokensByText, Triggers, categories, tokensToProcess);
            TokenSequenceMatcherPlus.MarkTriggersAndPopulateTokens(triggerTokens, Triggers, tokens, false, ref categoryId, categories, ApplyGroupSequenceCategories, GroupSequenceExcludedPunctuations, CanNotContainsCategories);
        }

        protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            List<TokenResult> tokenResults = new List<TokenResult>();
            MatcherTreeNode rootMatcherTreeNode = SequenceMatchers.RootMatcherTreeNode;
            /***
             * When there are no triggers, there aren't any tokens with categories to process
             */
            if (tokens == null || tokens.Count <= 0 || rootMatcherTreeNode == null || rootMatcherTreeNode.Children.Count == 0)
                return tokenResults;
            // A single SearchContext is shared by every FindMatch call in this pass and is handed
            // on to OnPatternMatch.
            SearchContext searchContext = new SearchContext();
            for (int index = 0; index < tokens.Count; index++)
            {
                ISequentialTokenPlus token = tokens[index];
                SearchResults searchResults = MatcherTreeNode.FindMatch(rootMatcherTreeNode, token, SearchCriteria, searchContext);
                if (searchResults != null && searchResults.MatchFound)
                {
                    TokenResult tokenResult = OnPatternMatch(searchResults, searchContext);
                    if (tokenResult != null)
                    {
                        tokenResults.Add(tokenResult);
                        // Index is replaced by the value from GetNextStartingIndex, and the loop's
                        // increment then applies on top of it. When OnPatternMatch returns null,
                        // the scan moves on by one token only.
                        index = searchResults.GetNextStartingIndex(tokens, index);
                    }
                }
            }
            return tokenResults;
        }

        /// <summary>
        /// Adds this matcher's categories to every matched token. It returns a result holding a
        /// copy of the match list, an empty string and the combined text of the match.
        /// </summary>
        protected virtual TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            Token.AddCategory(searchResults.Match, MatcherCategories);
            return new TokenResult(new List<IToken>(searchResults.Match), string.Empty, TokenHelper.GetCombinedText(searchResults.Match));
        }

        /// <summary>
        /// Calls to this hook are dropped from builds without DEBUG defined. The base version does
        /// nothing.
        /// </summary>
        [Conditional("DEBUG")]
        protected virtual void PopulatePatternHitPath(SearchResults searchResults, TokenResult tokenResult)
        {
        }

        /// <summary>
        /// Token categories that count as capitalized for ContainsCapitalizedWord.
        /// </summary>
        private static readonly HashSet<string> CapitalizedWordCategories = new HashSet<string>
        {
            ECategory.Capitalized,
            ECategory.MixedCase,
            ECategory.Uppercase
        };

        protected static bool ContainsCapitalizedWord(List<ISequentialToken> longestMatch)
        {
            return ContainsCapitalizedWord(longestMatch, CapitalizedWordCategories);
        }

        /// <summary>
        /// Stops at the first token that passes HasCategory for the given set and also has the Word
        /// category. A token marked Uppercase but not Word does not count, and an empty list gives
        /// false.
        /// </summary>
        protected static bool ContainsCapitalizedWord(List<ISequentialToken> longestMatch, HashSet<string> capitalizedCategories)
        {
            var result = false;
            foreach (var token in longestMatch)
                if (token.HasCategory(capitalizedCategories)
                    && token.HasCategory(ECategory.Word))
                {
                    result = true;
                    break;
                }
            return result;
        }
    }
}
