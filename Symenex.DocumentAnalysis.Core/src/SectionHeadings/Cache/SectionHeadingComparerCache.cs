/*
 * Groups section heading comparers by the comparison style they perform, so callers can fetch
 * every comparer of one style at once. Each style maps to a list that is created on the first add
 * for that style. The single-argument overload files a comparer under its own ComparerStyleUsed.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{    
    using System.Collections.Generic;

    public class SectionHeadingComparerCache : Dictionary<SectionHeadingsComparer.ComparerStyle, List<SectionHeadingsComparer>>
    {
        /// <summary>
        /// Returns false for a null comparer or if any exception is thrown. Otherwise it appends,
        /// so a comparer added twice appears twice in the list.
        /// </summary>
        public bool Add(SectionHeadingsComparer.ComparerStyle comparerStyle, SectionHeadingsComparer comparer)
        {
            bool ret = false;

            try
            {
                if (comparer != null)
                {
                    List<SectionHeadingsComparer> listOfComparers;

                    if (!TryGetValue(comparerStyle, out listOfComparers))
                    {
                        listOfComparers = new List<SectionHeadingsComparer>();
                        // Resolves to the base Dictionary.Add, because a list does not convert to
                        // SectionHeadingsComparer.
                        Add(comparerStyle, listOfComparers);
                    }

                    listOfComparers.Add(comparer);
                    ret = true;
                }
            }
            catch { }

            return ret;
        }

        public bool Add(SectionHeadingsComparer comparer)
        {            
            return (comparer != null) ? Add(comparer.ComparerStyleUsed, comparer) : false;

        }

        /// <summary>
        /// Returns null, not an empty list, when no comparer of that style was ever added.
        /// </summary>
        public List<SectionHeadingsComparer> Get(SectionHeadingsComparer.ComparerStyle comparerStyle)
        {
            List<SectionHeadingsComparer> listOfComparers;
            if (TryGetValue(comparerStyle, out listOfComparers))
            {
                return listOfComparers;
            }

            return null;
        }
    }
}
