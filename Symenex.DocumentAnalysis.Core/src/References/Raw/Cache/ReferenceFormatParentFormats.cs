/*
 * Records, for each reference format, the set of parent formats it has been paired with. Keys and
 * set members use default string comparison, so matching is case-sensitive. Add stores a pair, and
 * WasShiftedForFormat reports whether that exact pair was stored.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceFormatParentFormats : Dictionary<string, HashSet<string>>
    {
        #region Public Methods

        /// <summary>
        /// Returns true whenever both strings are non-empty, including when the pair is already
        /// stored. Any exception is swallowed and reported as false.
        /// </summary>
        public bool Add(string referenceFormat, string referenceParentFormat)
        {
            var added = false;

            try
            {
                if ((!string.IsNullOrEmpty(referenceFormat)) && (!string.IsNullOrEmpty(referenceParentFormat)))
                {
                    HashSet<string> parentFormats = null;
                    if (!TryGetValue(referenceFormat, out parentFormats))
                    {
                        parentFormats = new HashSet<string>();
                        Add(referenceFormat, parentFormats);
                    }

                    if (!parentFormats.Contains(referenceParentFormat))
                    {
                        parentFormats.Add(referenceParentFormat);
                    }

                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        public bool WasShiftedForFormat(string referenceFormat, string referenceParentFormat)
        {
            HashSet<string> parentFormats;
            // Empty strings or an unknown format give false before the set is consulted.
            return ((!string.IsNullOrEmpty(referenceFormat)) && (!string.IsNullOrEmpty(referenceParentFormat)) && (TryGetValue(referenceFormat, out parentFormats)) && (parentFormats.Contains(referenceParentFormat)));
        }

        #endregion
    }
}
