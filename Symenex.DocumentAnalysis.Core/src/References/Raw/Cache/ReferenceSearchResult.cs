using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// Search reqult for matching <see cref="Reference"/> given starting with a given direction. Holds all the references
    /// matched by a given <see cref="ReferenceSearchCriteria"/>. If name or label is not provided as part of the search
    /// criteria will match any name or label. In addition, if the category is not provided as part of the search criteria
    /// will match any reference.<br/>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ReferenceToFind.Description} {Count} {ComparisonResult}")]
    public class ReferenceSearchResult : List<ReferenceComparisonResult>
    {
        /// <summary>
        /// Enumeration holding possible search results.
        /// </summary>
        public enum Result
        {
            /// <summary>
            /// Default state for search result. If not changed after a search then target was not found.
            /// </summary>
            None,

            /// <summary>
            /// It is possible that more than one reference was found that meets the search criteria.
            /// </summary>
            Ambiguous,

            /// <summary>
            /// Reference has been found.
            /// </summary>
            Found,

            /// <summary>
            /// Insufficient directions to find the reference. For example, not given the number of steps or in the correct direction to get 
            /// a reference.
            /// </summary>
            InsufficientDirections,

            /// <summary>
            /// Search criteria given is invalid and thus the search for the reference couldn't be performed.
            /// </summary>
            Invalid,

            /// <summary>
            /// Reference sent to be found is the target.   
            /// </summary>
            ReferenceIsTarget,
        };

        #region Fields

        /// <summary>
        /// Field for <see cref="ComparisonResult"/> property.
        /// </summary>
        private Reference.ComparisonResult? _comparisonResult;

        /// <summary>
        /// Field for <see cref="ReferenceToFind"/> property.
        /// </summary>
        private Reference _referenceToFind;

        /// <summary>
        /// Field for <see cref="ResultsByComparisonResult"/> property.
        /// </summary>
        private ReferenceComparisonResultsByResult _resultsByComparisonResult;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Get the comparison result.
        /// </summary>
        public Reference.ComparisonResult? ComparisonResult
        {
            get
            {
                bool found = TargetFound;
                // Reports None while nothing was assigned and no single target was found.
                if (_comparisonResult == null && found == false)
                {
                    return Reference.ComparisonResult.None;
                }

                if (found == true)
                {
                    // A single found target always takes priority over any value assigned through
                    // the setter.
                    return this[0].Result;
                }

                return _comparisonResult;
            }
            set
            {
                _comparisonResult = value;
            }
        } // ComparisonResult

        /// <summary>
        /// Reference object found as a result of searching based on the search criteria provided when the search was initiated.
        /// </summary>
        public Reference ReferenceTarget
        {
            get
            {
                if (TargetFound == true)
                {
                    return this[0].ReferenceTarget;
                }

                return null;
            }
        } // ReferenceTarget

        /// <summary>
        /// The reference object to find. This could be derived from the object the search was initiated upon <see cref="ReferenceSearchResult"/> or
        /// defined by the <see cref="SearchRequest"/>.<see cref="ReferenceSearchRequest.ReferenceToFind"/> property.
        /// </summary>
        public Reference ReferenceToFind
        {
            // When a search request is present its ReferenceToFind wins, and the value stored by
            // the setter is ignored.
            get { return SearchRequest != null ? SearchRequest.ReferenceToFind : _referenceToFind; }
            set { _referenceToFind = value; }
        } // ReferenceToFind

        /// <summary>
        /// The search criteria to use if one needs to be built based on the search requested. 
        /// </summary>
        public ReferenceSearchCriteria SearchCriteria { get; set; }

        /// <summary>
        /// Current search request.
        /// </summary>
        public ReferenceSearchRequest SearchRequest { get; set; }

        /// <summary>
        /// The <see cref="ReferenceCluster"/> that the search took place in to find the <see cref="ReferenceTarget"/>.
        /// </summary>
        public ReferenceCluster Cluster { get; set; }
        
        /// <summary>
        /// The overall result of the search.
        /// </summary>
        public Result OverallResult { get; set; }

        /// <summary>
        /// Collection of references sorted by <see cref="Reference.ComparisonResult"/> value.
        /// </summary>
        public ReferenceComparisonResultsByResult ResultsByComparisonResult
        {
            // Created lazily so every result has a grouping dictionary without allocating one up
            // front.
            get { return _resultsByComparisonResult ?? ( _resultsByComparisonResult = new ReferenceComparisonResultsByResult() ); }
            set { _resultsByComparisonResult = value; }
        } // ResultsByComparisonResult

        #endregion // Properties

        #region Constructors

        #region ReferenceSearchResult(Reference referenceToFind)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="referenceToFind">Reference to find</param>
        public ReferenceSearchResult(Reference referenceToFind)
        {
            if (referenceToFind == null)
            {
                throw new ArgumentNullException("referenceToFind");
            }

            ReferenceToFind = referenceToFind;
        } // ReferenceSearchResult(Reference)

        #endregion // ReferenceSearchResult(Reference referenceToFind)

        #region ReferenceSearchResult(ReferenceSearchRequest searchRequest)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="searchRequest">Search criteria to use to find a reference.</param>
        public ReferenceSearchResult( ReferenceSearchRequest searchRequest)
        {
            if (searchRequest == null)
            {
                throw new ArgumentNullException("searchRequest");
            }

            SearchRequest = searchRequest;
        } // ReferenceSearchResult(ReferenceSearchRequest)

        #endregion // ReferenceSearchResult(ReferenceSearchRequest searchRequest)

        #endregion // Constructors
        
        #region Methods

        /// <summary>
        /// Add a search result to collection of search results.
        /// </summary>
        /// <param name="referenceComparisonResult">Result to add to collection.</param>
        public bool Add(ReferenceComparisonResult referenceComparisonResult)
        {
            if (referenceComparisonResult != null)
            {
                // Each result goes both into the grouping dictionary and into the list itself, so
                // both views stay in step; results added through the base List methods skip the
                // dictionary.
                ResultsByComparisonResult.Add(referenceComparisonResult);
                base.Add(referenceComparisonResult);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add a list of search results to collection of search results.
        /// </summary>
        /// <param name="searchResults">List of search results to add to collection.</param>
        public bool Add(List<ReferenceComparisonResult> searchResults)
        {
            if (searchResults != null)
            {
                foreach (ReferenceComparisonResult searchResult in searchResults)
                {
                    Add(searchResult);
                }

                // Returns true for any non-null list, even if some entries were null and were
                // skipped.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the search results based on the requested comparison result.
        /// </summary>
        /// <param name="comparisonResult">Search type to get results of.</param>
        /// <returns>List of <see cref="ReferenceComparisonResult"/> objects.</returns>
        public List<ReferenceComparisonResult> Get(Reference.ComparisonResult comparisonResult)
        {
            return ResultsByComparisonResult.Get(comparisonResult);
        }

        /// <summary>
        /// Used to determine a valid result based by comparing begin and end tokens. The first token needs to match the 
        /// beginning token and the last token needs to match the ending token. This would occur only when a reference
        /// is for a definition that consisted of the entire document. In this case the entire document is a document 
        /// belonging to or being referenced by a document.
        /// </summary>
        public bool SearchCriteriaToEndMatchMet { get; set; }

        /// <summary>
        /// True if one reference was found that matches the criteria set in <see cref="SearchRequest"/>
        /// </summary>
        public bool TargetFound
        {
            get
            {
                // Exactly one result with a non-null target counts as found; two or more, even if
                // only one has a target, do not.
                if (this.Count == 1 &&
                    this[0].ReferenceTarget != null)
                {
                    return true;
                }

                return false;
            }
        } // TargetFound

        /// <summary>
        /// The comparison result of the first result, or <see cref="Reference.ComparisonResult.None"/> if there are no results.
        /// </summary>
        public Reference.ComparisonResult FirstResult
        {
            get
            {
                if (this.Count > 0)
                {
                    return this[0].Result;
                }

                return Reference.ComparisonResult.None;
            }
        } // FirstResult

        public Reference FirstResultReference
        {
            get
            {
                if (this.Count > 0)
                {
                    return this[0].ReferenceTarget;
                }

                return null;
            }
        } // FirstResultReference

        #endregion // Methods

        #region Properties

        #region Method Helpers

        /// <summary>
        /// True if the seaerch result is ambiguous.
        /// </summary>
        private bool AreResultsAmbiguous()
        {
            // With more than one result, a single non-null target is enough to call the search
            // ambiguous.
            if (Count > 1)
            {
                foreach (ReferenceComparisonResult comparisonResult in this)
                {
                    if (comparisonResult != null &&
                        comparisonResult.ReferenceTarget != null)
                    {
                        // Two or more reference objects were found that resulted in more than one comparison result.
                        return true;
                    }
                }
            }

            return false;
        } // AreResultsAmbiguous()

        #endregion // Method Helpers

        /// <summary>
        /// True if two or more reference objects were found that resulted in more than one comparison result.
        /// </summary>
        public bool ResultAmbiguous
        {
            get { return AreResultsAmbiguous(); }
        } // ResultAmbiguous

        /// <summary>
        /// Get the reference objects that were found within the search direction. This method will do filtering
        /// which may result in no references being found. In that case null will be returned.
        /// </summary>
        /// <param name="requirementsMet">Requirements a reference needs to meet so that it can be returned.</param>
        /// <returns></returns>
        public References GetReferences( Reference.RequirementsMet requirementsMet = null )
        {
            // Returns null unless the search was found or ambiguous; otherwise it returns a list
            // that the filter may leave empty.
            if ( TargetFound == true || ResultAmbiguous == true )
            {
                References resultsReferences = new References();
                foreach (ReferenceComparisonResult comparisonResult in this)
                {
                    if (comparisonResult != null && 
                        comparisonResult.ReferenceTarget != null)
                    {
                        if (requirementsMet == null ||
                            requirementsMet(comparisonResult.ReferenceTarget) == true)
                        {
                            resultsReferences.Add(comparisonResult.ReferenceTarget);
                        }
                    }
                }

                return resultsReferences;
            }

            return null;
        } // GetReferences()

        /// <summary>
        /// Determine if the the ReferenceToFind given the ReferenceTarget and <see cref="ReferenceCluster"/> found follows the 
        /// <see cref="ReferenceSearchDirections"/>. For example when SearchRequest.Directions.ReferenceDirection equals
        ///  <see cref="ReferenceNavigation.Direction.Above"/> ReferenceToFind should be above ReferenceTarget.
        /// </summary>
        /// <returns>True if the search results matches the search criteria.<br/></returns>
        /// <remarks>If the direction is <see cref="ReferenceNavigation.Direction.None"/> Then True will be returned.</remarks>
        public bool SearchResultsMatchDirections()
        {
            if (TargetFound == true &&
                SearchRequest != null &&
                ReferenceToFind != null)
            {
                // Ids give document order, so Above needs a target id lower than the id being
                // searched for. For example, to find 12 searching Above, a target of 5 passes and
                // 20 fails.
                if (SearchRequest.Directions.ReferenceDirection == ReferenceNavigation.Direction.None ||
                    SearchRequest.Directions.ReferenceDirection == ReferenceNavigation.Direction.CurrentLocation ||
                   (SearchRequest.Directions.ReferenceDirection == ReferenceNavigation.Direction.Above && ReferenceTarget.Id < ReferenceToFind.Id) ||
                   (SearchRequest.Directions.ReferenceDirection == ReferenceNavigation.Direction.Below && ReferenceTarget.Id > ReferenceToFind.Id))
                {
                    return true;
                }
            }

            return false;
        } // SearchResultsMatchDirections

        /// <summary>
        /// Duplicate a search result.
        /// </summary>
        public ReferenceSearchResult DuplicateReferenceSearchResult(ReferenceSearchRequest searchRequest)
        {
            if (searchRequest != null)
            {
                // The copy gets its own results list and grouping dictionary; it shares the cluster
                // and result objects with this instance, and only SearchRequest is replaced.
                ReferenceSearchResult searchResult = new ReferenceSearchResult(searchRequest);
                searchResult._comparisonResult = _comparisonResult;
                searchResult._referenceToFind = _referenceToFind;
                searchResult.SearchCriteria = SearchCriteria;
                searchResult.Cluster = Cluster;
                searchResult.OverallResult = OverallResult;
                searchResult.SearchCriteriaToEndMatchMet = SearchCriteriaToEndMatchMet;
                searchResult.Add(this);
                return searchResult;
            }

            return null;
        } // DuplicateReferenceSearchResult()

        public void SetSearchResultReferenceSearchStartingPoint(Reference startingSearchReference)
        {
            if (startingSearchReference != null)
            {
                foreach (ReferenceComparisonResult comparisonResult in this)
                {
                    if (comparisonResult != null)
                    {
                        comparisonResult.ReferenceSearchStartingPoint = startingSearchReference;
                    }
                }
            }
        }
        #region Object Overrides

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The description is read with no null check on ReferenceToFind.
            builder.AppendFormat("{0}={1}", ReferenceToFind.Description, OverallResult);

            return builder.ToString();
        } // ToString() override

        #endregion // Object Overrides

        #endregion // Properties
    } // ReferenceSearchResult class
}
