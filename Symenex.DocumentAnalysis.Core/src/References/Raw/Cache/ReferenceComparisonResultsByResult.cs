using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// List of results on a search of references. Results are sorted by type 
    /// of <see cref="Reference.ComparisonResult"/>.
    /// </summary>
    public class ReferenceComparisonResultsByResult : Dictionary<Reference.ComparisonResult, List<ReferenceComparisonResult>>
    {
        /// <summary>
        /// Method used to load dictionary. Dictionary is keyed by <see cref="ReferenceComparisonResult.Result"/>.
        /// </summary>
        /// <param name="referenceComparisonResult">Reference object to add to the list of results.</param>
        /// <returns>True if successfull in adding the reference to the dictionary.</returns>
        public virtual bool Add(ReferenceComparisonResult referenceComparisonResult)
        {
            bool added = false;
            try
            {
                if (referenceComparisonResult != null)
                {
                    List<ReferenceComparisonResult> searchResults;
                    // Results are grouped by their Result value, and each new key gets its own
                    // list the first time that value is seen.
                    if (TryGetValue(referenceComparisonResult.Result, out searchResults) == false)
                    {
                        searchResults = new List<ReferenceComparisonResult>();
                        Add(referenceComparisonResult.Result, searchResults);
                    }
                    searchResults.Add(referenceComparisonResult);
                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        /// <summary>
        /// Get list of search results that match the <paramref name="comparisonResult"/> value.
        /// </summary>
        /// <param name="comparisonResult">Result value to match results with.</param>
        /// <returns>List of <see cref="ReferenceComparisonResult"/> objects that match the <paramref name="comparisonResult"/> value.</returns>
        public virtual List<ReferenceComparisonResult> Get(Reference.ComparisonResult comparisonResult)
        {
            List<ReferenceComparisonResult> searchResults;
            if (TryGetValue(comparisonResult, out searchResults))
            {
                return searchResults;
            }

            // Returns null, not an empty list, when no result has that comparison value.
            return null;
        }
    }
}
