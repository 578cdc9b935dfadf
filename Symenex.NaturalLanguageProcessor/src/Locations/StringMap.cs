/*
 * String dictionary whose Add keeps the first value for a key and ignores empty keys or values
 * instead of throwing. Its Get returns null for a missing key.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor.Locations
{
    public class StringMap : Dictionary<string, string>
    {
        public StringMap(StringComparer stringComparer)
            : base(stringComparer)
        { }


        /// <summary>
        /// Hides Dictionary.Add, so only calls made through a StringMap get this behavior.
        /// </summary>
        public bool Add(string key, string value)
        {
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value) && !ContainsKey(key))
            {
                base.Add(key, value);
                return true;
            }
            return false;
        }

        public bool AddOrReplace(string key, string value)
        {
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                // Overwrites any existing value for the key.
                this[key] = value;
            }
            return false;
        }

        public string Get(string key)
        {
            string returnValue;
            if (TryGetValue(key, out returnValue))
            {
                return returnValue;
            }
            return null;
        }
    }
}
