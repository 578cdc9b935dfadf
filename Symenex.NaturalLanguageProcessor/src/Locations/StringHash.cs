/*
 * String set whose Add ignores null or empty strings and returns false for duplicates.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor.Locations
{
    public class StringHash : HashSet<string>
    {
        public StringHash(StringComparer stringComparer)
            : base(stringComparer)
        { }

        /// <summary>
        /// Hides HashSet.Add rather than overriding it, so calls through a HashSet&lt;string&gt;
        /// reference skip the empty check.
        /// </summary>
        public bool Add(string key)
        {
            bool isAdded = false;
            if (!string.IsNullOrEmpty(key) && !Contains(key))
            {
                isAdded = base.Add(key);
            }
            return isAdded;
        }
    }
}
