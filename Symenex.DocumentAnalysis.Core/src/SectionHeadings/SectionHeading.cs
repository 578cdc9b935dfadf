/*
 * Holds the tokens of one section heading together with comparers grouped by category and then by
 * comparer style, and answers whether those comparers apply to the heading's level. The comparer
 * cache is created on first use, so a heading with no added comparers reports no categories and no
 * styles. Level starts at LevelNotAvailable in both constructors. The two
 * HasComparerSpecifiedLevel overloads treat that value as a match only when the caller asks for
 * it; otherwise they test each comparer against the level.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings
{
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
    using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
    using Symenex.NaturalLanguageProcessor;
    using System.Collections.Generic;

    public class SectionHeading : RetrievedTokens
    {
        public const string CategoryNone = "None";
        public const int LevelNotAvailable = -1;

        private SectionHeadingComparersByCategoryCache _comparersByCategoryCache;

        /// <summary>
        /// Falls back to 0 when the heading holds no tokens, so this value alone does not tell an
        /// empty heading from one whose first token has id 0.
        /// </summary>
        public int FirstTokenId
        {
            get
            {
                return Count > 0 ? this[0].Id : 0;
            }
        }

        /// <summary>
        /// Specifies the level of a section heading, do not confuse the level with the key. The key refers to a unique
        /// key belonging to a rule set for references. The level is used internally to read/write from a deserialized file
        /// xml and is serialized for SectionHeadingCache types.
        /// </summary>
        public int Level
        { get; set; }

        /// <summary>
        /// Created lazily, so asking for categories or styles on a heading with no comparers gets
        /// an empty cache rather than a null field.
        /// </summary>
        private SectionHeadingComparersByCategoryCache ComparersByCategoryCache
        {
            get
            {
                return _comparersByCategoryCache ?? (_comparersByCategoryCache = new SectionHeadingComparersByCategoryCache());
            }
        }

        public SectionHeading() { Level = LevelNotAvailable; }
        public SectionHeading(List<ISequentialToken> tokens) : base(tokens) { Level = LevelNotAvailable; }

        /// <summary>
        /// Copies the cache keys into a new set, so adding to or removing from the returned set
        /// does not change the heading's categories.
        /// </summary>
        public HashSet<string> GetCategories()
        {
            return new HashSet<string>(ComparersByCategoryCache.Keys);
        }

        /// <summary>
        /// A null or empty category, or one with no cached comparers, yields false without reaching
        /// the style lookup.
        /// </summary>
        public bool HasComparerStyle(string sectionCategory, SectionHeadingsComparer.ComparerStyle comparerStyle)
        {
            if (!string.IsNullOrEmpty(sectionCategory))
            {
                var comparersByCategory = ComparersByCategoryCache.Get(sectionCategory);

                if (comparersByCategory != null)
                {
                    return comparersByCategory.ContainsKey(comparerStyle);
                }
            }
            return false;
        }

        public void AddComparer(string sectionCategory, SectionHeadingsComparer comparer)
        {
            ComparersByCategoryCache.Add(sectionCategory, comparer);
        }

        /// <summary>
        /// Searches the comparers of every category. The unavailable-level shortcut here needs no
        /// comparer at all, so a heading at level -1 with an empty cache still returns true when
        /// includeUnavailableLevel is set. Otherwise a non-null comparer matches if it declares no
        /// levels or supports Level.
        /// </summary>
        public bool HasComparerSpecifiedLevel(bool includeUnavailableLevel)
        {
            if (includeUnavailableLevel && this.Level == LevelNotAvailable)
            {
                return true;
            }

            foreach (var comparersByCategory in ComparersByCategoryCache.Values)
            {
                if (comparersByCategory != null)
                {
                    foreach (var comparers in comparersByCategory.Values)
                    {
                        foreach (var comparer in comparers)
                        {
                            if (comparer != null)
                            {
                                if (comparer.HasNoLevels())
                                {
                                    return true;
                                }
                                if (comparer.SupportsLevel(this.Level))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the overload above, the unavailable-level shortcut applies only after the
        /// category is found. With Level -1 and includeUnavailableLevel true, an empty or uncached
        /// category still returns false.
        /// </summary>
        public bool HasComparerSpecifiedLevel(string sectionCategory, bool includeUnavailableLevel)
        {
            var foundLevel = false;
            if (!string.IsNullOrEmpty(sectionCategory))
            {
                var comparersByCategory = ComparersByCategoryCache.Get(sectionCategory);

                if (comparersByCategory != null)
                {
                    if (includeUnavailableLevel && this.Level == LevelNotAvailable)
                    {
                        foundLevel = true;
                    }

                    if (!foundLevel)
                    {
                        foreach (var comparers in comparersByCategory.Values)
                        {
                            foreach (var comparer in comparers)
                            {
                                if (comparer != null)
                                {
                                    if (comparer.HasNoLevels())
                                    {
                                        return true;
                                    }
                                    if (comparer.SupportsLevel(this.Level))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return foundLevel;
        }

        /// <summary>
        /// Predicate type for testing a heading against caller-defined conditions.
        /// </summary>
        public delegate bool MeetsSectionHeadingCriteria(SectionHeading sectionHeading);
    }
}
