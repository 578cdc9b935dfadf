/*
 * Stores section headings keyed by the Id of their first token, kept sorted by SortedList, with a
 * secondary index from category name to that category's headings. Both Add overloads build a
 * SectionHeading from the tokens and reject a start Id already present. Only the categorized
 * overload also fills the category index and records the comparer on the heading.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    using System.Collections.Generic;
    using Symenex.NaturalLanguageProcessor;
    using Symenex.DocumentAnalysis.Core.Common.Plus;

    public class SectionsById : SortedList<int, SectionHeading>
    {
        private Dictionary<string, List<SectionHeading>> _sectionsByCategory;

        /// <summary>
        /// Lists in this index keep insertion order, unlike the Id-sorted base collection.
        /// </summary>
        private Dictionary<string, List<SectionHeading>> SectionsByCategory
        {
            get
            {
                return _sectionsByCategory ?? (_sectionsByCategory = new Dictionary<string, List<SectionHeading>>());
            }
        }

        /// <summary>
        /// Returns false for null or empty tokens, a duplicate start Id, or any thrown exception.
        /// With an empty category the heading is still stored by Id, but it is left out of the
        /// category index and no comparer is attached.
        /// </summary>
        public bool Add(List<ISequentialToken> tokens, string sectionCategory, int level, SectionHeadingsComparer comparer)
        {
            bool success = false;

            try
            {
                // A section heading is not added if it begins at the same token as another
                // section heading.
                if ((tokens != null) && (tokens.Count > 0) && (!ContainsKey(tokens[0].Id)))
                {
                    var sectionHeading = new SectionHeading();
                    sectionHeading.AddRange(tokens);
                    Add(tokens[0].Id, sectionHeading);

                    if (!string.IsNullOrEmpty(sectionCategory))
                    {
                        List<SectionHeading> listOfSectionHeadingsForCategory;
                        if (!SectionsByCategory.TryGetValue(sectionCategory, out listOfSectionHeadingsForCategory))
                        {
                            listOfSectionHeadingsForCategory = new List<SectionHeading>();
                            SectionsByCategory.Add(sectionCategory, listOfSectionHeadingsForCategory);
                        }

                        listOfSectionHeadingsForCategory.Add(sectionHeading);
                        sectionHeading.AddComparer(sectionCategory, comparer);
                    }

                    success = true;
                }
            }
            catch { }

            return success;
        }

        /// <summary>
        /// Stores the heading by Id only, so Get never returns it.
        /// </summary>
        public bool Add(List<ISequentialTokenPlus> tokens)
        {           
            bool success = false;

            try
            {
                // A section heading is not added if it begins at the same token as another
                // section heading.
                if ((tokens != null) && (tokens.Count > 0) && (!ContainsKey(tokens[0].Id)))
                {
                    var sectionHeading = new SectionHeading();
                    sectionHeading.AddRange(tokens);
                    Add(tokens[0].Id, sectionHeading);

                    success = true;
                }
            }
            catch { }

            return success;
        }

        /// <summary>
        /// Returns null for an empty or unknown category.
        /// </summary>
        public List<SectionHeading> Get(string sectionCategory)
        {
            List<SectionHeading> listOfSectionHeadingsForCategory;
            if (!string.IsNullOrEmpty(sectionCategory) && SectionsByCategory.TryGetValue(sectionCategory, out listOfSectionHeadingsForCategory))
            {
                return listOfSectionHeadingsForCategory;
            }

            return null;
        }
    }
}
