/*
 * Forms the outer level of the comparer lookup: it maps a section category name to the style-keyed
 * comparer cache for that category. Null or empty category names are never found by Get, and they
 * make the comparer overload return false.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    using System.Collections.Generic;

    public class SectionHeadingComparersByCategoryCache : Dictionary<string, SectionHeadingComparerCache>
    {       
        /// <summary>
        /// Creates and registers a cache only when none exists. For a category already present it
        /// returns null rather than the existing cache, so callers such as the loader call Get
        /// first.
        /// </summary>
        public SectionHeadingComparerCache Add(string sectionCategory)
        {
            SectionHeadingComparerCache comparerCache = null;

            if (Get(sectionCategory) == null)
            {
                comparerCache = new SectionHeadingComparerCache();
                Add(sectionCategory, comparerCache);
            }

            return comparerCache;
        }

        public bool Add(string sectionCategory, SectionHeadingsComparer comparer)
        {
            bool ret = false;

            try
            {
                if(!string.IsNullOrEmpty(sectionCategory) && (comparer != null))
                {
                    SectionHeadingComparerCache comparerCache;

                    if (!TryGetValue(sectionCategory, out comparerCache))
                    {
                        comparerCache = new SectionHeadingComparerCache();
                        Add(sectionCategory, comparerCache);
                    }

                    // Files the comparer under its own ComparerStyleUsed inside the category's
                    // cache.
                    ret = comparerCache.Add(comparer);
                }
            }
            catch { }

            return ret;
        }

        public SectionHeadingComparerCache Get(string sectionCategory)
        {
            SectionHeadingComparerCache comparerCache;
            if (!string.IsNullOrEmpty(sectionCategory) && TryGetValue(sectionCategory, out comparerCache))
            {
                return comparerCache;
            }

            return null;
        }
    }
}
