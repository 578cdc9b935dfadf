using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// List of search results.
    /// </summary>
    public class ReferenceSearchResultCache : Dictionary<Reference, ReferenceSearchResult>
    {
        /// <summary>
        /// Method used to load dictionary. Dictionary is keyed by the reference being searched for.
        /// </summary>
        /// <param name="reference">Reference object to add to the list of results.</param>
        /// <param name="referenceSearchResult">Search result associated with <paramref name="reference"/>.</param>
        /// <returns>True if successfull in adding the reference to the dictionary.</returns>
        public bool Add(Reference reference, ReferenceSearchResult referenceSearchResult)
        {
            bool added = false;
            try
            {
                if (reference != null && referenceSearchResult != null)
                {
                    // The indexer replaces any earlier result for the same reference, so the
                    // latest search for a reference wins.
                    this[reference] = referenceSearchResult;
                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        /// <summary>
        /// Get <see cref="ReferenceSearchResult"/> matching the given <paramref name="reference"/> object.
        /// </summary>
        /// <param name="reference">Reference object to match <see cref="ReferenceSearchResult"/> with.</param>
        /// <returns>A <see cref="ReferenceSearchResult"/> if found, else null.</returns>
        public virtual ReferenceSearchResult Get(Reference reference)
        {
            ReferenceSearchResult searchResult;
            // TryGetValue throws on a null key, so callers must not pass a null reference.
            if (TryGetValue(reference, out searchResult))
            {
                return searchResult;
            }

            return null;
        }
    }
}
