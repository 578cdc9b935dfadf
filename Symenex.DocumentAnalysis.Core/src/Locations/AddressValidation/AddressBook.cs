/*
 * Groups candidate Address layouts by the token sequence matcher that finds them. Add files each
 * Address under its matcher. When the book is built with uniqueOnly, Add rejects an Address whose
 * comparer string, built for the given relevant categories, is empty or already seen, so only the
 * first Address of each layout is kept. The first time a matcher is added, the categories its
 * comparers match are merged into RelevantCategories, which HasCategory then consults.
 * GetAddresses flattens all stored lists, and GetCategorySequenceCounts is a static helper that
 * counts category runs in a matcher's comparers.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    /// <summary>
    /// Map of address token comparer sequences to their corresponding matches.
    /// Optionally, zero, one or more of these comparer can be unique.
    /// In the case of address alike, unique compatible comparers from addresses
    /// are used.  Otherwise, unique original address comparers are used.
    /// </summary>
    public class AddressBook
    {
        private Dictionary<TokenSequenceMatcherPlus, List<Address>> _sequenceMatchers;

        public Dictionary<TokenSequenceMatcherPlus, List<Address>> SequenceMatchers
        {
            get
            {
                return _sequenceMatchers ?? (_sequenceMatchers = new Dictionary<TokenSequenceMatcherPlus, List<Address>> ());
            }
        }

        public bool UniqueOnly { get; private set; }

        /// <summary>
        /// Holds the comparer strings of accepted Addresses; it is filled only when UniqueOnly is
        /// set.
        /// </summary>
        protected readonly HashSet<string> UniqueComparers = new HashSet<string>();

        protected HashSet<string> RelevantCategories = new HashSet<string> ();

        public AddressBook(bool uniqueOnly)
        {
            UniqueOnly = uniqueOnly;
        }

        /// <summary>
        /// Add token comparers and matcher which will search for addresses.
        /// </summary>
        public bool Add(TokenSequenceMatcherPlus sequenceMatcher, Address categoryTokenSequences, HashSet<string> relevantCategories)
        {
            bool matcherAdded = false;

            if (sequenceMatcher != null && categoryTokenSequences != null)
            {
                bool uniqueOnlyPassed = true;
                if (UniqueOnly)
                {
                    var comparerAsString = categoryTokenSequences.GetComparerAsString(relevantCategories);
                    // An empty comparer string also fails the check, so in unique mode an Address
                    // whose comparers yield no string is never stored.
                    if (string.IsNullOrEmpty(comparerAsString) ||
                       UniqueComparers.Contains(comparerAsString))
                    {
                        uniqueOnlyPassed = false;
                    }
                    else
                    {
                        UniqueComparers.Add(comparerAsString);
                    }
                }

                if (uniqueOnlyPassed)
                {
                    List<Address> addresses;
                    // Relevant categories are merged only when the matcher is first seen; later
                    // Addresses for the same matcher reuse its list, and the relevantCategories
                    // passed with them are not merged.
                    if (!SequenceMatchers.TryGetValue(sequenceMatcher, out addresses))
                    {
                        addresses = new List<Address> ();
                        SequenceMatchers.Add(sequenceMatcher, addresses);
                        var categoriesMatched = sequenceMatcher.GetCategoriesMatchedByComparers(relevantCategories);
                        if (categoriesMatched != null)
                        {
                            RelevantCategories.UnionWith(categoriesMatched);
                        }
                    }

                    addresses.Add(categoryTokenSequences);
                    matcherAdded = true;
                }
            }
            
            return matcherAdded;
        }

        /// <summary>
        /// Counts, for each relevant category, how many separate runs of consecutive comparers
        /// select it; returns null if the matcher has no comparers or no relevant categories are
        /// given. Example: comparers tagged A, A, B, A give A = 2 and B = 1, since only a change
        /// from the previous category starts a new run.
        /// </summary>
        public static SortedList<string, int> GetCategorySequenceCounts(TokenSequenceMatcherPlus sequenceMatcher, HashSet<string> relevantCategories)
        {
            SortedList<string, int> categorySequenceCounts = null;

            if (sequenceMatcher?.Comparers != null &&
                sequenceMatcher.Comparers.Count > 0 &&
                relevantCategories != null &&
                relevantCategories.Count > 0)
            {
                categorySequenceCounts = new SortedList<string, int>();
                foreach (string category in relevantCategories)
                {
                    // Every relevant category starts at zero, so categories that no comparer
                    // selects still appear in the result.
                    categorySequenceCounts[category] = 0;
                }

                string previousCategory = null;
                foreach (ITokenComparer comparer in sequenceMatcher.Comparers)
                {
                    if (comparer.Categories != null && comparer.Categories.Count > 0)
                    {
                        string currentCategory = null;

                        // Keys are scanned in the sorted list's order, so a comparer carrying
                        // several relevant categories is counted only under the first of them in
                        // that order.
                        foreach (string category in categorySequenceCounts.Keys)
                        {
                            if (comparer.Categories.Contains(category))
                            {
                                currentCategory = category;
                                break;
                            }
                        }

                        if (currentCategory != null)
                        {
                            if (currentCategory != previousCategory)
                            {
                                categorySequenceCounts[currentCategory]++;
                            }
                        }

                        // A comparer that has categories but none relevant sets this to null and
                        // so breaks a run: A, irrelevant, A counts A twice. A comparer with no
                        // categories at all is skipped, leaves this unchanged and does not break a
                        // run.
                        previousCategory = currentCategory;
                    }
                }
            }

            return categorySequenceCounts;
        }

        /// <summary>
        /// GetAddresses for the specified address book
        /// </summary>
        public List<Address> GetAddresses()
        {
            List<Address> result = new List <Address>();
            // Matchers whose list is null are skipped; the result is a new list, so changing it
            // does not alter the book, though the Address objects are shared.
            foreach (List<Address> addresses in SequenceMatchers.Values.ToList())
            {
                if (addresses != null)
                {
                    result.AddRange(addresses);
                }
            }
            return result;
        }

        /// <summary>
        /// Only categories merged by Add are known here; a null or empty category returns false.
        /// </summary>
        public bool HasCategory(string category)
        {
            return !string.IsNullOrEmpty(category) && RelevantCategories.Contains(category);
        }
    }
}
