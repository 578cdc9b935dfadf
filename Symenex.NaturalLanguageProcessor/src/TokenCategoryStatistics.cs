/*
 * Keeps a process-wide tally, per category string, of four kinds of requests (has, add, merge and
 * remove) and prints it as a table sorted by total activity. Each single-category method
 * normalizes the name, fetches or creates its entry in the shared static dictionary, and adds one
 * to one counter. Each collection overload forwards its elements one by one, and
 * ClearCategoryRequests empties the tally.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
    public class TokenCategoryStatistics
    {
        /// <summary>
        /// Keyed by the normalized category, so null and empty inputs get their own rows; entries
        /// persist until ClearCategoryRequests.
        /// </summary>
        private static readonly Dictionary<string, TokenCategoryStatistics> Counts = new Dictionary<string, TokenCategoryStatistics>();

        public int Add;
        public string Category;
        public int Merge;
        public int Remove;
        public int Has;

        public int Activity
        {
            // Sum of the four counters, e.g. Add 2, Merge 1, Remove 0, Has 3 gives 6; used as the
            // sort key when dumping.
            get { return Add + Merge + Remove + Has; }
        }

        public TokenCategoryStatistics(string category) 
        {
            Category = FixCategory(category);
        }
        
        /// <summary>
        /// Null becomes "[null]" and "" becomes "[empty]", so both can serve as dictionary keys (a
        /// null key would throw) and print readably; any other string is returned unchanged.
        /// </summary>
        public static string FixCategory(string category) 
        {
            if (category == null)
                category = "[null]";
            else 
            if (string.IsNullOrEmpty(category))
                category = "[empty]";

            return category;
        }

        public static void ClearCategoryRequests() {   Counts.Clear();         }
        
        public static void DumpCategoryRequests()
        {
            // Sorting a copy leaves the dictionary itself untouched.
            List<KeyValuePair<string, TokenCategoryStatistics>> list = new List<KeyValuePair<string, TokenCategoryStatistics>>(Counts);
            // Comparing y to x gives descending order, most active first; entries with equal
            // activity have no guaranteed order.
            list.Sort((x, y) => y.Value.Activity.CompareTo(x.Value.Activity));

            StringBuilder sb = new StringBuilder();
            // Tab-separated header whose columns match the AppendFormat arguments below.
            sb.AppendLine("Category\tActivity\tAdd\tMerge\tRemove\tHas");
            foreach (KeyValuePair<string, TokenCategoryStatistics> kvp in list) 
            {
                var stats = kvp.Value;
                sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", kvp.Key, stats.Activity, stats.Add, stats.Merge, stats.Remove, stats.Has);
                sb.AppendLine();
            }
            Console.Write(sb.ToString());
        }

        private static TokenCategoryStatistics GetOrCreate(string category) 
        {
            // Normalizing before the lookup keeps the key equal to the Category the constructor
            // stores.
            category = FixCategory(category);

            TokenCategoryStatistics stats;
            // A missing key or a null stored value both lead to a fresh entry with all counters at
            // zero.
            if (Counts.TryGetValue(category, out stats) == false || stats == null) {
                stats = new TokenCategoryStatistics(category);
                Counts[category] = stats;
            }

            return stats;
        }

        public static void HasCategoryRequest(IEnumerable<string> categories)
        {
            // A null collection is ignored; every element, duplicates and nulls included, is
            // counted separately.
            if (categories != null)
                foreach (string c in categories)
                    HasCategoryRequest(c);
        }
        public static void HasCategoryRequest(string category)
        {
            var stats = GetOrCreate(category);
            stats.Has += 1;
        }

        public static void AddCategoryRequest(IEnumerable<string> categories)
        {
            if (categories != null)
            foreach (string c in categories)
                AddCategoryRequest(c);
        }
        public static void AddCategoryRequest(string category)
        {
            var stats = GetOrCreate(category);
            stats.Add += 1;
        }        

        public static void RemoveCategoryRequest(IEnumerable<string> categories)
        {
            if (categories != null)
                foreach (string c in categories)
                    RemoveCategoryRequest(c);
        }
        public static void RemoveCategoryRequest(string category)
        {
            var stats = GetOrCreate(category);
            stats.Remove += 1;
        }

        public static void MergeCategoryRequest(IEnumerable<string> categories)
        {
            if (categories != null)
                foreach (string c in categories)
                    MergeCategoryRequest(c);
        }

        public static void MergeCategoryRequest(string category)
        {
            var stats = GetOrCreate(category);
            stats.Merge += 1;
        }
    }       
}
