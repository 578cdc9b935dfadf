/*
 * Keeps search results in the order they were added and also indexes each one by the reference it
 * searched for, so a lookup by reference returns the latest result for it. Every add path ends in
 * Add(ReferenceSearchResult), which appends to the list and writes the cache. The list keeps
 * repeats, but the cache keeps only one result per reference. Merging another collection with Add
 * also counts it as one unfound request when its AllReferencesFound flag is false.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// List of results from many a search of references. Results are sorted by type
    /// of <see cref="ReferenceSearchResult" />.
    /// </summary>
    public class ReferenceSearchResults : List<ReferenceSearchResult>
    {
        /// <summary>
        /// Field for <see cref="SearchResultsCache"/> property.
        /// </summary>
        private ReferenceSearchResultCache _searchResultsCache;

        /// <summary>
        /// Results to quick determine the status of a search.
        /// </summary>
        protected ReferenceSearchResultCache SearchResultsCache
        {
            // Created on first use, so reads never see null even after the setter clears it.
            get { return _searchResultsCache ?? ( _searchResultsCache = new ReferenceSearchResultCache() ); }
            set { _searchResultsCache = value; }
        } // SearchResultsCache

        /// <summary>
        /// The number of queries not found.
        /// </summary>
        public int SearchRequestsNotFound { get; set; }

        public ReferenceSearchResult GetSearchResult(Reference reference)
        {
            return SearchResultsCache.Get(reference);
        }

        public bool HasReferenceNotFound(bool includeResultNone)
        {
            foreach (ReferenceSearchResult result in this)
            {
                // The && binds tighter than ||. A result whose single target has ComparisonResult
                // None counts as not found only when includeResultNone is true.
                if (result.TargetFound == false ||
                    includeResultNone == true && result.ComparisonResult == Reference.ComparisonResult.None)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Add(ReferenceSearchResult referenceSearchResult)
        {
            if (referenceSearchResult != null)
            {
                // The list append runs before the cache write. A result whose ReferenceToFind is
                // null stays in the list even though the cache rejects it and this returns false.
                base.Add(referenceSearchResult);
                return SearchResultsCache.Add(referenceSearchResult?.ReferenceToFind, referenceSearchResult);
            }

            return false;
        }

        public bool AddRange(ReferenceSearchResults referenceSearchResults)
        {
            if (referenceSearchResults != null)
            {
                // Add each references since results go to multiple areas.
                foreach (ReferenceSearchResult searchResult in referenceSearchResults)
                {
                    // Unlike Add for a collection, this leaves SearchRequestsNotFound unchanged.
                    Add(searchResult);
                }
            }

            return false;
        }

        public bool Add(ReferenceSearchResults referenceSearchResults)
        {
            if (referenceSearchResults != null)
            {
                // Add each references since results go to multiple areas.
                foreach (ReferenceSearchResult searchResult in referenceSearchResults)
                {
                    Add(searchResult);
                }

                // The whole merged collection counts once. For example, merging three results with
                // the flag false adds 1, not 3.
                if (referenceSearchResults.AllReferencesFound == false)
                {
                    SearchRequestsNotFound++;
                }

                return true;
            }

            return false;
        }

        public void Add(ReferenceSearchResult referenceSearchResult, ReferenceCluster referenceCluster, ReferenceSearchRequest searchRequest)
        {
            ReferenceSearchResult result = referenceSearchResult;
            if (referenceSearchResult == null)
            {
                // The constructor throws ArgumentNullException when searchRequest is also null.
                result = new ReferenceSearchResult(searchRequest);
            }

            // Only missing values are filled, so a request or cluster already set on the given
            // result is kept.
            if (result.SearchRequest == null)
            {
                result.SearchRequest = searchRequest;
            }

            if (result.Cluster == null)
            {
                result.Cluster = referenceCluster;
            }

            this.Add(result);
        }

        public void Add(ReferenceCluster referenceCluster, ReferenceSearchRequest searchRequest, ReferenceSearchResult.Result result)
        {
            // No comparison results are added, so TargetFound is false for this entry and only
            // OverallResult carries the outcome.
            ReferenceSearchResult searchResult = new ReferenceSearchResult(searchRequest)
            {
                Cluster = referenceCluster,
                OverallResult = result
            };

            this.Add(searchResult);
        }

        /// <summary>
        /// True if all references searched for were found.
        /// </summary>
        public bool AllReferencesFound { get; set; }
    }
}
