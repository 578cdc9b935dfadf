/*
 * Matches tokens that carry a given category and follows multi-token groups of that category one
 * token at a time. The number of results already pushed for this comparer in the search context
 * serves as the 0-based index of the token being tested, and a token's group position must equal
 * that index plus one. A position before the group's end gives PartialMatch and the last position
 * gives FullMatch. Tokens without group data for the category match only when no results are
 * recorded yet, and then as a FullMatch.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class CategorySequenceComparer : CustomComparerBase
    {
        /// <summary>
        /// The category each matched token must carry; it is also passed to the base constructor.
        /// </summary>
        protected readonly string Category;

        #region Constructors

        public CategorySequenceComparer(string category)
            : base(category, true)
        {
            Category = category;
        }

        /// <summary>
        /// Also builds a TokenSelectionCriteria from the ignored categories, the single-line
        /// restriction and the punctuation options, and stores it in TokenSelectionCriteriaCustom.
        /// </summary>
        public CategorySequenceComparer(string category, HashSet<string> categoriesIgnored, bool singleLineRestriction, bool punctuationIgnored, HashSet<string> punctuationIgnoredExceptions = null)
            : base(category, true)
        {
            Category = category;
            TokenSelectionCriteriaCustom = new TokenSelectionCriteria(categoriesIgnored, singleLineRestriction, punctuationIgnored, punctuationIgnoredExceptions);
        }



        #endregion

        #region Overrides

        /// <summary>
        /// Example for a group of length 3: the first token has Position 1 at index 0 and gives
        /// PartialMatch, the second has Position 2 at index 1 and gives PartialMatch, and the third
        /// has Position 3 at index 2 and gives FullMatch.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            //Initialize
            CompareResult result = CompareResult.NoMatch;

            if (token == null)
            {
                return result;
            }

            if (token.HasCategory(Category))
            {
                // Results count
                int currentIndex = GetResultsCount(searchContext);

                // Start Check
                if (token.GroupIds != null && token.GroupPosition != null)
                {
                    HashSet<int> grpIdsSet;
                    if (token.GroupIds.TryGetValue(Category, out grpIdsSet) && grpIdsSet != null && grpIdsSet.Count > 0)
                    {
                        // A token in several groups of the category is checked against each of
                        // them, so the flags can combine into PartialMatch|FullMatch.
                        foreach (int grpId in grpIdsSet)
                        {
                            GroupSequence pos;
                            if (token.GroupPosition.TryGetValue(grpId, out pos) && pos != null)
                            {
                                // Length greater than Position means tokens of the group remain
                                // after this one.
                                if (pos.Position == (currentIndex + 1) && pos.Length > pos.Position)
                                {
                                    // Partial Match
                                    result |= CompareResult.PartialMatch;
                                }
                                else if (pos.Position == (currentIndex + 1))
                                {
                                    // Full Match
                                    result |= CompareResult.FullMatch;
                                }
                            }
                            else if (currentIndex == 0)
                            {
                                // A group id with no position entry is treated as a one-token
                                // match, accepted only at the start.
                                result |= CompareResult.FullMatch;
                            }
                        }
                    }
                    else if (currentIndex == 0)
                    {
                        result = CompareResult.FullMatch;
                    }
                }
                else if (currentIndex == 0)
                {
                    result = CompareResult.FullMatch;
                }
            }

            // Done
            PushResultIfMatch(searchContext, result);
            return result;
        }
        #endregion
    }
}
