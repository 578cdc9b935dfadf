/*
 * Assigns each category name a single-bit value, separately for each trie root, and turns bit
 * masks back into sets of names. GetBitId hands out bits in the order 1, 2, 4 and so on for each
 * root and ORs them into one mask. GetCategories reverses a mask using the same per-root table and
 * caches the result per mask. Both methods share the static tables, the same lock and, when one
 * already exists, a named system mutex, so their calls run one at a time. A mask only decodes to
 * names that GetBitId has already assigned under the same root.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public static class CategoryBrooker
    {
        /// <summary>
        /// Guards all three static dictionaries; every read and write of them below happens inside
        /// this lock.
        /// </summary>
        static readonly Object LockingObject = new Object();

        // Int is the ID of the ROOT TextTreeNode's hashcode
        // The dictionary is the bit for each category: distinctlySet
        static readonly Dictionary<int, Dictionary<string, int>> DictionaryBitId = new Dictionary<int, Dictionary<string, int>>();
        /// <summary>
        /// Next unused single-bit value per root hash code, doubled after each assignment.
        /// </summary>
        static readonly Dictionary<int, int> NextValues = new Dictionary<int, int>();

        // Int is the ID of the ROOT TextTreeNode's hashcode
        // The dictionary is the numeric representation of everything found in a token's distinctlySet
        static readonly Dictionary<int, Dictionary<int, HashSet<string>>> DictionaryCategories = new Dictionary<int, Dictionary<int, HashSet<string>>>();

        /// <summary>
        /// Example: for a new root, categories {"A","B"} get A=1 and B=2 in the set's enumeration
        /// order and return 3; a later call with {"B","C"} reuses B, assigns C=4 and returns 6. An
        /// empty set returns 0, and once a name has a bit under a root, later calls return that
        /// same bit.
        /// </summary>
        public static int GetBitId(TextTreeNode rootTextTreeNode, HashSet<string> categories)
        {
            var returnValue = 0;

            Mutex mutex;
            // The mutex is only opened, never created; if none of that name exists, mutex stays
            // null and only the in-process lock applies.
            Mutex.TryOpenExisting("CC Integration Test", out mutex);
            try
            {
                // An AbandonedMutexException still grants ownership of the mutex, so it is ignored
                // and the release in finally stays matched.
                try { if (mutex != null) { mutex.WaitOne(); } } catch (AbandonedMutexException) { }
                lock (LockingObject)
                {
                    // Each TextTreeNode root has its own dictionary
                    var hashCode = rootTextTreeNode.GetHashCode();
                    // The root is keyed only by GetHashCode, so two roots with equal hash codes
                    // share one table and one bit sequence.
                    if (!DictionaryBitId.TryGetValue(hashCode, out Dictionary<string, int> distinctlySet))
                    {
                        DictionaryBitId[hashCode] = new Dictionary<string, int>();

                        NextValues[hashCode] = 1; // We don't ever use "0"
                        distinctlySet = DictionaryBitId[hashCode];
                    }

                    foreach (var category in categories)
                    {
                        if (!distinctlySet.TryGetValue(category, out int bitMask))
                        {
                            // After 31 names the next value would be 1 << 31, the int sign bit, so
                            // a 32nd distinct category under one root throws instead.
                            if (distinctlySet.Count >= 31)
                            {
                                // We will have a duplicate bit
                                throw new Exception($"CategoryBrooker[{category}] : exeeded quantity of available slots for bit logic operations." + Environment.NewLine + Environment.StackTrace);
                            }

                            bitMask = NextValues[hashCode];
                            distinctlySet.Add(category, bitMask);

                            NextValues[hashCode] = NextValues[hashCode] << 1; // Next Bit
                        }

                        // Names that already have a bit reuse their stored value, so repeated
                        // names OR in the same bit.
                        returnValue |= bitMask;
                    }
                }
            }
            finally
            {
                mutex?.ReleaseMutex();
                mutex?.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Decodes a mask into the names whose bits are set, using the table GetBitId built for the
        /// same root. Example: with A=1, B=2 and C=4, bitIds 5 gives {A, C}, and 0 gives an empty
        /// set.
        /// </summary>
        public static HashSet<string> GetCategories(TextTreeNode rootTextTreeNode, int bitIds)
        {
            HashSet<string> categories;

            Mutex mutex;
            Mutex.TryOpenExisting("CC Integration Test", out mutex);
            try
            {
                try { if (mutex != null) { mutex.WaitOne(); } } catch (AbandonedMutexException) { }
                lock (LockingObject)
                {
                    // Each TextTreeNode root has its own dictionary
                    var hashCode = rootTextTreeNode.GetHashCode();
                    if (!DictionaryCategories.TryGetValue(hashCode, out Dictionary<int, HashSet<string>> distinctlySet))
                    {
                        distinctlySet = new Dictionary<int, HashSet<string>>();
                        DictionaryCategories[hashCode] = distinctlySet;
                    }

                    // Results are cached per mask, and later calls return the same HashSet
                    // instance, so a caller that modifies it changes the cached result.
                    if (!distinctlySet.TryGetValue(bitIds, out categories))
                    {
                        categories = new HashSet<string>();

                        // From the mask, get the category Name
                        if (DictionaryBitId.TryGetValue(hashCode, out Dictionary<string, int> dictionary))
                        {
                            foreach (var kvp in dictionary)
                            {
                                // If there is an overlap between the category bit mask and the bits passed,
                                if ((kvp.Value & bitIds) == kvp.Value)
                                {
                                    categories.Add(kvp.Key);
                                }
                            }

                            distinctlySet[bitIds] = categories;
                        }
                    }
                }
            }
            finally
            {
                mutex?.ReleaseMutex();
                mutex?.Dispose();
            }

            return categories;
        }
    }
}
