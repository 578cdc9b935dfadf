/*
 * Indexes reference clauses by their Clause text, with each text mapping to its clauses ordered by
 * Id. It also keeps ReferenceClauseGroups, a flat list of every clause stored, in the order the
 * clauses were stored. Load filters each token list through TokenResult.GetMatchingTypes, wraps
 * the result in a ReferenceClause and passes it to Add, which keeps the two structures in step.
 * Clear must empty both, and Get returns a new ReferenceClauses wrapper or null.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceClauseMap : Dictionary<string, SortedList<int, ReferenceClause>>
    {
        #region Fields

        private List<TokenGroup<ISequentialTokenPlus>> _referenceClauseGroups;

        #endregion

        #region Public Properties

        /// <summary>
        /// The list is created empty on first read; assigning null makes the next read create a
        /// fresh list.
        /// </summary>
        public List<TokenGroup<ISequentialTokenPlus>> ReferenceClauseGroups
        {
            get { return _referenceClauseGroups ?? (_referenceClauseGroups = new List<TokenGroup<ISequentialTokenPlus>>()); }
            set { _referenceClauseGroups = value; }
        }

        #endregion

        #region Public Methods

        public new void Clear()
        {
            ReferenceClauseGroups.Clear();
            base.Clear();
        }

        /// <summary>
        /// A clause joins ReferenceClauseGroups only when its Id is new under its text, so a
        /// repeated Id adds nothing to either structure. The method still returns true for any
        /// non-null clause.
        /// </summary>
        public bool Add(ReferenceClause referenceClause)
        {
            if (referenceClause != null)
            {
                SortedList<int, ReferenceClause> sortedList;
                if (TryGetValue(referenceClause.Clause, out sortedList))
                {
                    if (!sortedList.ContainsKey(referenceClause.Id))
                    {
                        sortedList.Add(referenceClause.Id, referenceClause);
                        ReferenceClauseGroups.Add(referenceClause);
                    }
                }
                else
                {
                    sortedList = new SortedList<int, ReferenceClause>();
                    Add(referenceClause.Clause, sortedList);

                    sortedList.Add(referenceClause.Id, referenceClause);
                    ReferenceClauseGroups.Add(referenceClause);
                }

                return true;
            }

            return false;
        }

        public ReferenceClauses Get(string clause)
        {
            SortedList<int, ReferenceClause> sortedList;
            if ((!string.IsNullOrEmpty(clause)) && (TryGetValue(clause, out sortedList)))
            {
                return new ReferenceClauses(sortedList.Values);
            }

            return null;
        }

        public int Load(List<List<ISequentialTokenPlus>> referenceClauses)
        {
            var count = 0;
            if (referenceClauses != null)
            {
                foreach (List<ISequentialTokenPlus> tokens in referenceClauses)
                {
                    if (tokens != null)
                    {
                        // The filtered list, not the raw tokens, becomes the clause. A list that
                        // filters down to empty still yields a clause and is counted.
                        List<ISequentialTokenPlus> filteredTokens = TokenResult.GetMatchingTypes<ISequentialTokenPlus, ISequentialTokenPlus>(tokens);
                        Add(new ReferenceClause(filteredTokens));

                        count++;
                    }
                }
            }

            return count;
        }

        #endregion
    }
}
