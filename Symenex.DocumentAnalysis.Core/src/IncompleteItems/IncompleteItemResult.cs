/*
 * Collects incomplete-item results and merges those whose token spans lie inside longer ones.
 * RememberResult files one shared item under every token it covers. MergeResults then goes through
 * each token's list, sorted longest first. It folds every contained result into the longer one,
 * marks the contained result deleted and removes it from the output list. The surviving result is
 * relabeled with the multiple group and given a message that lists each merged group's
 * description. The per-item _mergedGroups set keeps a group from being described twice across
 * merges made through different tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.IncompleteItems
{
    public class IncompleteItemResult
    {
        public TokenResult Result;
        public List<IToken> Tokens;
        public bool IsDeleted;
        public bool IsMerged;
        /// <summary>
        /// Lists the groups already described in this item's message; it is created on first use.
        /// </summary>
        private HashSet<string> _mergedGroups;
        
        private bool IsNewMergeGroup(string group)
        {
            // The empty group and the multiple group never count, so the combined label is never
            // listed as its own description.
            if (string.IsNullOrEmpty(group) || group.Equals(IncompleteItems.IncompleteMultipleGroup))
                return false;
            if (_mergedGroups == null)
                _mergedGroups = new HashSet<string>();
            // HashSet.Add returns true only the first time, which is how a group is reported as
            // new.
            return _mergedGroups.Add(group);
        }
        
        public static void RememberResult(Dictionary<IToken, List<IncompleteItemResult>> resultsByToken, TokenResult result, List<IToken> tokens)
        {
            // A null argument or empty token list records nothing.
            if (resultsByToken == null || result == null || tokens == null || tokens.Count <= 0)
                return;
            // One item object is shared by all of its tokens' lists, so IsDeleted set through one
            // token is seen through the others.
            var itemResult = new IncompleteItemResult
            {
                Result = result, 
                Tokens = tokens
            };
            foreach (var token in tokens)
            {
                List<IncompleteItemResult> itemResults;
                if (!resultsByToken.TryGetValue(token, out itemResults) || null == itemResults)
                {
                    itemResults = new List<IncompleteItemResult>();
                    resultsByToken[token] = itemResults;
                }
                itemResults.Add(itemResult);
            }
        }

        public static void MergeResults(Dictionary<IToken, List<IncompleteItemResult>> resultsByToken, List<TokenResult> results)
        {
            if (results == null || resultsByToken == null)
                return;

            foreach (var itemResults in resultsByToken.Values)
            {
                // A token with zero or one result has nothing to merge.
                if (itemResults == null || itemResults.Count <= 1) continue;
                // After sorting, longer results come first and deleted ones last, so a main result
                // can only contain results after it.
                itemResults.Sort(ByLongest);
                HashSet<string> mergeGroups = new HashSet<string>();
                for (int mainIndex = 0; mainIndex < itemResults.Count - 1; mainIndex++)
                {
                    IncompleteItemResult mainResult = itemResults[mainIndex];
                    if (mainResult == null || mainResult.IsDeleted) continue;
                    try
                    {
                        mergeGroups.Clear();
                        // The span is the TextIndex of the first and last token, and containment
                        // is inclusive at both ends. For example, main 10..14 absorbs sub 11..12
                        // but not sub 9..12.
                        int mainL = mainResult.Tokens[0].TextIndex;
                        int mainR = mainResult.Tokens[mainResult.Tokens.Count - 1].TextIndex;
                        for (int subIndex = mainIndex + 1; subIndex < itemResults.Count; subIndex++)
                        {
                            IncompleteItemResult subResult = itemResults[subIndex];
                            if (subResult == null || subResult.IsDeleted) continue;
                            int subL = subResult.Tokens[0].TextIndex;
                            int subR = subResult.Tokens[subResult.Tokens.Count - 1].TextIndex;
                            if (mainL > subL || mainR < subR)
                                continue;
                            // Once the main result is relabeled below, its group no longer counts
                            // as new, so its original group is recorded only on the first merge.
                            if (mainResult.IsNewMergeGroup(mainResult.Result.GroupNameId))
                                mergeGroups.Add(mainResult.Result.GroupNameId);
                            if (mainResult.IsNewMergeGroup(subResult.Result.GroupNameId))
                                mergeGroups.Add(subResult.Result.GroupNameId);
                            mainResult.Result.GroupNameId = IncompleteItems.IncompleteMultipleGroup;
                            subResult.IsDeleted = true;
                            // This removes the sub result's TokenResult from the output list.
                            results.Remove(subResult.Result);
                        }
                        if (mergeGroups.Count > 0)
                        {
                            List<string> groups = new List<string>(mergeGroups);
                            groups.Sort(StringComparer.CurrentCultureIgnoreCase);
                            string msg = mainResult.Result.Message;
                            // A main result already merged keeps its message, and new descriptions
                            // are appended; otherwise the message restarts with the header line.
                            if (string.IsNullOrEmpty(msg) || !mainResult.IsMerged)
                                msg = "This has multiple indications of being incomplete:";
                            foreach (string gr in groups)
                            {
                                // Groups are sorted case-insensitively, and a group with an empty
                                // description is left out of the message.
                                string description = IncompleteItems.GroupToString(gr, true);
                                if (string.IsNullOrEmpty(description))
                                    continue;
                                msg += Environment.NewLine + description;
                            }
                            mainResult.Result.Message = msg;
                            mainResult.IsMerged = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        } 

        /// <summary>
        /// Orders results so that nulls sort last, deleted items after live ones, and more tokens
        /// first. Ties go to longer Result.Text, then to the earlier first TextIndex. For example,
        /// 3 tokens against 2 gives CompareTo 1, times -1, which is -1, so the 3-token result sorts
        /// first. An exception leaves the result at 0, and the pair counts as equal.
        /// </summary>
        private static int ByLongest(IncompleteItemResult alpha, IncompleteItemResult beta)
        {
            if (alpha == beta)
                return 0;
            if (alpha == null)
                return 1;
            if (beta == null)
                return -1;
            if (alpha.IsDeleted != beta.IsDeleted)
            {
                if (alpha.IsDeleted)
                    return 1;
                if (beta.IsDeleted)
                    return -1;
            }
            int result = 0;
            try
            {
                result = alpha.Tokens.Count.CompareTo(beta.Tokens.Count) * -1;
                if (result == 0)
                {
                    result = alpha.Result.Text.Length.CompareTo(beta.Result.Text.Length) * -1;
                    if (result == 0)
                    {
                        result = alpha.Tokens[0].TextIndex.CompareTo(beta.Tokens[0].TextIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
