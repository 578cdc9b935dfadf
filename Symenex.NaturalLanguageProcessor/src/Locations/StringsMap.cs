/*
 * Maps each string key to a set of strings, creating the set on first use with the same comparer
 * as the keys, so values match the way keys do. Get returns the stored set itself, or null when
 * the key is missing.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor.Locations
{
    public class StringsMap : Dictionary<string, HashSet<string>>
    {
        private readonly StringComparer _comparisonType;

        public StringsMap(StringComparer stringComparer)
            : base(stringComparer)
        {
            _comparisonType = stringComparer;
        }

        /// <summary>
        /// Returns true only when the value was new to the key's set; an empty key or value adds
        /// nothing.
        /// </summary>
        public bool Add(string key, string value)
        {
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                HashSet<string> strings;
                if (!TryGetValue(key, out strings))
                {
                    // add if not exists
                    strings = new HashSet<string>(_comparisonType);
                    base.Add(key, strings);
                }
                return strings.Add(value);
            }
            return false;
        }

        /// <summary>
        /// Creates the key's set even for an empty array. Returns true whenever the key is
        /// non-empty and the array is non-null, whether or not any value was new.
        /// </summary>
        public bool Add(string key, string[] strings)
        {
            if (!string.IsNullOrEmpty(key) && strings != null)
            {
                HashSet<string> stringSet;
                if (!TryGetValue(key, out stringSet))
                {
                    // add if not exists
                    stringSet = new HashSet<string>(_comparisonType);
                    base.Add(key, stringSet);
                }
                foreach (var value in strings)
                {
                    stringSet.Add(value);
                }
                return true;
            }
            return false;
        }

        public HashSet<string> Get(string key)
        {
            HashSet<string> returnValue;
            if (TryGetValue(key, out returnValue))
            {
                return returnValue;
            }
            return null;
        }
    }
}
