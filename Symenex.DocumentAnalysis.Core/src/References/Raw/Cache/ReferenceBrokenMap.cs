/*
 * Indexes broken references by their Description text, keeping every entry with the same
 * description in a list ordered by Id. Load builds one ReferenceBroken per non-null token list and
 * stores it through Add. Get then returns the group for a description wrapped in a new
 * ReferencesBroken, or null for empty or unknown text.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceBrokenMap : Dictionary<string, SortedList<int, ReferenceBroken>>
    {
        #region Public Methods

        public new void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Returns true for any non-null input, even when an entry with the same Id already sits
        /// under that description; in that case the stored entry is kept and the new one is
        /// dropped.
        /// </summary>
        public bool Add(ReferenceBroken referenceBroken)
        {
            if (referenceBroken != null)
            {
                SortedList<int, ReferenceBroken> sortedList;
                if (TryGetValue(referenceBroken.Description, out sortedList))
                {
                    if (!sortedList.ContainsKey(referenceBroken.Id))
                    {
                        sortedList.Add(referenceBroken.Id, referenceBroken);
                    }
                }
                else
                {
                    sortedList = new SortedList<int, ReferenceBroken>();
                    Add(referenceBroken.Description, sortedList);

                    sortedList.Add(referenceBroken.Id, referenceBroken);
                }

                return true;
            }

            return false;
        }

        public ReferencesBroken Get(string referenceBrokenText)
        {
            SortedList<int, ReferenceBroken> sortedList;
            if ((!string.IsNullOrEmpty(referenceBrokenText)) && (TryGetValue(referenceBrokenText, out sortedList)))
            {
                // SortedList.Values yields entries in ascending Id order, so the wrapper receives
                // them sorted.
                return new ReferencesBroken(sortedList.Values);
            }

            return null;
        }

        public int Load(List<List<ISequentialTokenPlus>> brokenReferences)
        {
            var count = 0;
            if (brokenReferences != null)
            {
                foreach (List<ISequentialTokenPlus> tokens in brokenReferences)
                {
                    if (tokens != null)
                    {
                        Add(new ReferenceBroken(tokens));

                        // Counts non-null token lists read, not distinct entries stored.
                        count++;
                    }
                }
            }

            return count;
        }

        #endregion
    }
}
