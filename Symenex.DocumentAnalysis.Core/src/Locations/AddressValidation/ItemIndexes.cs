/*
 * Summarises a list of comparers by category so that two comparer sequences can be checked for the
 * same shape. The constructor walks the comparers once and records, per relevant category, how
 * many separate runs of it occur and whether any of its comparers is required. Those counts sit in
 * ItemCount and are not recomputed if the stored Comparers list changes later.
 * HasCorrectItemSequenceCounts then tests another instance's counts against this one's.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    public class ItemIndexes<TComparer> where TComparer : class, ITokenComparer
    {
        private SortedList<string, ItemRequirements> _itemCount = null;

        public SortedList<string, ItemRequirements> ItemCount
        {
            get
            {
                return _itemCount ?? (_itemCount = new SortedList<string, ItemRequirements>());
            }
        }
        public List<TComparer> Comparers { get; set; }

        /// <summary>
        /// Returns the first category of relevantCategories, in that set's enumeration order, that
        /// the comparer carries. It returns an empty string when there is none or either input is
        /// null or empty, so a comparer with several relevant categories is reduced to one.
        /// </summary>
        public static string GetCategoryFromComparer(TComparer comparer, HashSet<string> relevantCategories)
        {
            string toReturn = string.Empty;
            if (relevantCategories != null && relevantCategories.Count > 0 && comparer != null && comparer.Categories != null && comparer.Categories.Count > 0)
            {
                foreach (string relevantCategory in relevantCategories)
                {
                    if (comparer.Categories.Contains(relevantCategory))
                    {
                        toReturn = relevantCategory;
                        break;
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Counts runs rather than comparers: a category's Sequences goes up only when it differs
        /// from the previous comparer's category. For example, relevant categories A, A, B, A give
        /// A two sequences and B one.
        /// </summary>
        private void GenerateItemSequenceCounts(List<TComparer> comparers, HashSet<string> items)
        {
            if (comparers != null && comparers.Count > 0 && items != null && items.Count > 0)
            {
                string lastParentCategory = null;

                foreach (TComparer comparer in comparers)
                {
                    // Comparers without categories are skipped without touching
                    // lastParentCategory, so they do not split a run. A comparer whose categories
                    // include none of the items sets it to empty, and that does split one.
                    if (comparer.Categories != null && comparer.Categories.Count > 0)
                    {
                        string parentCategory = ItemIndexes<TComparer>.GetCategoryFromComparer(comparer, items);

                        if (!string.IsNullOrEmpty(parentCategory) && parentCategory != lastParentCategory)
                        {
                            ItemRequirements itemRequirement;
                            if (!ItemCount.TryGetValue(parentCategory, out itemRequirement))
                            {
                                // New entries start at zero runs and optional; the increment below
                                // makes the first run count as one.
                                itemRequirement = new ItemRequirements(0, true);
                                ItemCount.Add(parentCategory, itemRequirement);
                            }

                            itemRequirement.Sequences++;
                        }

                        // One required comparer makes the whole category required, whatever its
                        // other comparers say.
                        if (!string.IsNullOrEmpty(parentCategory) && !comparer.Optional)
                        {
                            ItemCount[parentCategory].Optional = false;
                        }

                        lastParentCategory = parentCategory;
                    }
                }
            }
        }

        public ItemIndexes(List<TComparer> comparers, HashSet<string> relevantItems)
        {
            if (comparers == null)
            {
                throw new ArgumentNullException("comparers");
            }
            if (relevantItems == null)
            {
                throw new ArgumentNullException("relevantItems");
            }
            Comparers = comparers;
            GenerateItemSequenceCounts(comparers, relevantItems);
        }
        /// <summary>
        /// Returns the list stored for requiredItem, adding an empty one first if absent; returns
        /// null when the dictionary is null or the key is null or empty.
        /// </summary>
        protected static List<int> CreateOrGetItemSequenceIndexes(SortedList<string, List<int>> itemSequenceIndexes, string requiredItem)
        {
            List<int> sequenceIndexes = null;

            if (itemSequenceIndexes != null && !string.IsNullOrEmpty(requiredItem) && !itemSequenceIndexes.TryGetValue(requiredItem, out sequenceIndexes))
            {
                sequenceIndexes = new List<int>();
                itemSequenceIndexes.Add(requiredItem, sequenceIndexes);
            }

            return sequenceIndexes;
        }
        public string GetComparerAsString(HashSet<string> relevantItems)
        {
            return TokenComparer.GetComparersAsString(Comparers, true, relevantItems, "Irrelevant");
        }
        /// <summary>
        /// This instance acts as the requirement. A required category must exist in the other
        /// instance with the same run count, while optional ones pass either way. Categories only
        /// the other has are ignored; a null argument gives false, an empty ItemCount true.
        /// </summary>
        public bool HasCorrectItemSequenceCounts<TItemIndexComparer>(ItemIndexes<TItemIndexComparer> comparerItemIndexes) where TItemIndexComparer : class, TComparer
        {
            // Use to determine whether one sequence of comparer is contained with in this one
            // check the comparers against the required items
            bool toReturn = false;

            if (comparerItemIndexes != null)
            {
                toReturn = true;

                foreach (KeyValuePair<string, ItemRequirements> requiredSequenceItem in ItemCount)
                {
                    ItemRequirements comparerItemsSequenceItem;
                    ItemRequirements requiredSequenceItems = requiredSequenceItem.Value;

                    if (!comparerItemIndexes.ItemCount.TryGetValue(requiredSequenceItem.Key, out comparerItemsSequenceItem) && !requiredSequenceItems.Optional)
                    {
                        toReturn = false;
                        break;
                    }
                    else if (comparerItemsSequenceItem != null)
                    {
                        if (requiredSequenceItems.Sequences != comparerItemsSequenceItem.Sequences && !requiredSequenceItems.Optional)
                        {
                            toReturn = false;
                            break;
                        }
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// A null list or an index outside Comparers counts as optional, so callers can probe past
        /// the end without a range check.
        /// </summary>
        public bool IsItemIndexOptional(int itemIndex)
        {
            return Comparers == null || itemIndex < 0 || itemIndex >= Comparers.Count || Comparers[itemIndex].Optional;
        }
    }
}
