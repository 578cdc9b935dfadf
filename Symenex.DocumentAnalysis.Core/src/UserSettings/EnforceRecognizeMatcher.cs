/*
 * Finds occurrences of a set of phrases among seed-data tokens and returns them as grouped
 * results. ProcessTokens first builds a trigger tree from the phrases with GetTriggers and uses it
 * to gather candidate tokens. Candidates that already carry the result category are skipped. It
 * then builds a matcher tree from the same phrases and scans the remaining tokens in position
 * order. Each match is returned as a TokenResult, and its tokens gain the result category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus; using Symenex.DocumentAnalysis.Core.Helpers;

namespace Symenex.DocumentAnalysis.Core.UserSettings
{
    internal class EnforceRecognizeMatcher
    {
        /// <summary>
        /// Merges every phrase into one trigger tree, tagging its nodes with the given token
        /// categories.
        /// </summary>
        public static TextTreeNode GetTriggers(HashSet<string> data, HashSet<string> tokenCategories)
        {
            TextTreeNode rootTreeNode = new TextTreeNode();
            foreach (string item in data)
            {
                MatcherBase.MergeTriggersWithProcessingHCharacters(rootTreeNode, item, tokenCategories,
                    true, true, false,
                    false, true, false);
            }
            return rootTreeNode;
        }

        internal static List<TokenResult> ProcessTokens(
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, HashSet<string> data,
            string categoryToMark, string engineName, string group, EGroupName groupName,
            string categoryResult, ref int categoryId)
        {
            List<TokenResult> res = new List<TokenResult>();
            List<ISequentialTokenPlus> tokens = new List<ISequentialTokenPlus>();
            TextTreeNode root = GetTriggers(data, new HashSet<string>() { categoryToMark });
            // Fills tokens with the candidates the trigger tree finds in the seed data; categoryId
            // is passed by reference, so the caller's counter may be advanced.
            TokenSequenceMatcherHelper.PopulateTokensToProcess(seedDataSortByText, root, tokens, false, ref categoryId, null, null, null);
            // With no candidates there is nothing to match, so an empty list is returned before
            // any matcher tree is built.
            if (tokens.Count == 0)
            {
                return res;
            }
            List<ISequentialTokenPlus> filtered = new List<ISequentialTokenPlus>();
            foreach (ISequentialTokenPlus token in tokens)
            {
                // A token already carrying categoryResult is not matched again; it only loses
                // categoryToMark, so the two categories do not sit on it together.
                if (token.HasCategory(categoryResult))
                {
                    token.RemoveCategories(categoryToMark);
                }
                else
                {
                    filtered.Add(token);
                }
            }
            // Matching walks tokens by index, so they must be in document position order for
            // GetNextStartingIndex to skip correctly.
            filtered.Sort(Comparisons.GetCompareITokenPosition());
            MatcherTreeNode root2 = GetRootMatcherTreeNode(data);
            SearchCriteria searchCriteria = new SearchCriteria(new Dictionary<string, List<string>>(), true, null, false, null);
            // One SearchContext is shared by every FindMatch call in this scan.
            SearchContext ctx = new SearchContext();
            for (int i = 0; i < filtered.Count; i++)
            {
                ISequentialTokenPlus itokenFutureTarget = filtered[i];
                SearchResults searchResult = MatcherTreeNode.FindMatch(root2, itokenFutureTarget, searchCriteria, ctx, false);
                if (searchResult.MatchFound)
                {
                    TokenResult tokenResult = new TokenResult(new List<IToken>(searchResult.Match), group)
                    {
                        EngineName = engineName
                    };
                    res.Add(tokenResult);
                    NaturalLanguageProcessor.Token.AddCategory(searchResult.Match, categoryResult);
                    // Moves the scan past the matched tokens using the index GetNextStartingIndex
                    // returns; the loop's i++ still runs after this assignment.
                    i = searchResult.GetNextStartingIndex(filtered, i);
                }
            }
            return res;
        }

        private static MatcherTreeNode GetRootMatcherTreeNode(HashSet<string> data)
        {
            List<TokenSequenceMatcherPlus> storeFilters = GetSequenceMatchers(data);
            // Sorts the matchers by comparer count, then reverses that order before building the
            // tree.
            storeFilters.Sort(Comparisons.GetCompareTokenSequenceMatcherPlusComparerCount());
            storeFilters.Reverse();
            return new MatcherTreeNode(storeFilters);
        }

        private static List<TokenSequenceMatcherPlus> GetSequenceMatchers(HashSet<string> data)
        {
            List<TokenSequenceMatcherPlus> res = new List<TokenSequenceMatcherPlus>();
            foreach (string textAll in data)
            {
                res.AddRange(ParsePatterns(textAll));
            }
            // Separate phrases can yield identical sequences, so duplicate matchers are removed
            // here.
            TokenSequenceMatcher.RemoveDuplicates(res);
            return res;
        }

        private static List<TokenSequenceMatcherPlus> ParsePatterns(string textAll)
        {
            List<TokenSequenceMatcherPlus> res = new List<TokenSequenceMatcherPlus>();
            // A phrase may expand into several token-string lists; each list becomes its own
            // sequence matcher.
            List<List<string>> texts = MatcherBase.GetStringListForTriggerMerge(textAll, true);
            foreach (List<string> tokenizedTextStrings in texts)
            {
                TokenSequenceMatcherPlus parser = new TokenSequenceMatcherPlus();
                res.Add(parser);
                foreach (string text in tokenizedTextStrings)
                {
                    // Adds one comparer per token string, compared with ordinal ignore-case.
                    parser.AddComparer(new Common.Comparers.TokenComparerPlus(text, StringComparison.OrdinalIgnoreCase, false, false));
                }
            }
            return res;
        }
    }
}
