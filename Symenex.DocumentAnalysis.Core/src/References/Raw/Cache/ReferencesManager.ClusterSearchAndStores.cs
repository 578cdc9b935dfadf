namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Common.Plus;
  using Symenex.NaturalLanguageProcessor;
  using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

  public partial class ReferencesManager
  {
    /// <summary>
    /// Gets the most recent search result, if available.
    /// </summary>
    /// <param name="referenceSearchResults">Previously completed search results.</param>
    /// <returns>The most recent search result, if there is one, or a null reference, otherwise.</returns>
    protected ReferenceSearchResult GetLastSearchResult(ReferenceSearchResults referenceSearchResults)
    {
      if (referenceSearchResults != null && referenceSearchResults.Count > 0)
      {
        // The last result added is the most recent, because results are only ever appended.
        return referenceSearchResults[referenceSearchResults.Count - 1];
      }
      return null;
    }

    /// <summary>
    /// Duplicates the last search result, if there is one.
    /// </summary>
    /// <param name="searchRequest">A search request.</param>
    /// <param name="referenceSearchResults">References by keyword and number.</param>
    /// <returns>Returns the duplicated reference search result, if there is one; otherwise a null reference.</returns>
    protected ReferenceSearchResult DuplicateLastSearchResultIfAvailable(
      ReferenceSearchRequest searchRequest,
      ReferenceSearchResults referenceSearchResults
      )
    {
      if (searchRequest != null)
      {
        ReferenceSearchResult lastSearchResult = GetLastSearchResult(referenceSearchResults);
        if (lastSearchResult != null)
        {
          return lastSearchResult.DuplicateReferenceSearchResult(searchRequest);
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the search type.
    /// </summary>
    /// <param name="searchRequest">The search request.</param>
    /// <returns>The search type.</returns>
    protected ReferenceSearchRequest.SearchType GetSearchType(ReferenceSearchRequest searchRequest)
    {
      // A request with no explicit type is treated as a directions search when it is part of a
      // sequence or carries any direction. Otherwise None is returned unchanged and falls to the
      // default branch.
      if (searchRequest.Type == ReferenceSearchRequest.SearchType.None)
      {
        if ((searchRequest.IsSequence) || (!searchRequest.Directions.HasNoDirections()))
        {
          return ReferenceSearchRequest.SearchType.Directions;
        }
      }
      return searchRequest.Type;
    }

    private ReferenceSearchResult ProcessAnyAmbiguousSearchResults(
     ReferenceCluster referenceCluster,
     ReferenceSearchRequests searchRequests,
     int requestIndex,
     ReferenceSearchResult referenceSearchResult
     )
    {
      ReferenceSearchResult result = ResolveAmbiguityIfNeededOrPossible(searchRequests, requestIndex, referenceSearchResult);
      if (ReferenceFormatAmbiguityResolved(result))
      {
        // Once a format ambiguity is settled, the cluster's remaining requests are rewritten using
        // the target keywords. Requests after requestIndex are then searched with the updated
        // keywords.
        referenceCluster.UpdateSearchRequests(MicroDictionaries.Shared.ReferenceTargetKeywords);
      }
      return result;
    }
    
    /// <summary>
    /// Determines whether there is a keyword substitute.
    /// </summary>
    /// <param name="reference">A reference.</param>
    /// <param name="specifiedKeyword">The keyword specified in a cross reference.</param>
    /// <returns>Return true if there is a keyword substitute; otherwise false.</returns>
    public bool HasKeywordSubstitutes(
      Reference reference,
      string specifiedKeyword
      )
    {
      // False when no substitutions have been recorded yet. This keeps the first pass from
      // treating any keyword as substitutable.
      return ((reference != null) &&
          (ReferenceKeywordSubstitutions != null) &&
          (ReferenceKeywordSubstitutions.Count > 0) &&
          (ReferenceKeywordSubstitutions.HasSubstitute(reference.Keyword, specifiedKeyword, reference.Number.Format)));
    }

    private bool ReferenceTargetPreviouslyFound(
     ReferenceCluster referenceCluster,
     ReferenceSearchRequest searchRequest,
     ReferenceSearchResults previousSearchResults,
     ReferenceSearchResults referenceSearchResults,
     ref ReferenceNode lastReferenceNodeFound
     )
    {
      if ((searchRequest != null) && (previousSearchResults != null))
      {
        Reference referenceToFind = searchRequest.ReferenceToFind;
        ReferenceSearchResult previousReferenceSearchResult = previousSearchResults.GetSearchResult(referenceToFind);
        if (previousReferenceSearchResult != null)
        {
          // Reuse the earlier result when it found a target, or when the keyword neither matters
          // nor has a substitute. In that case a second search could not turn out differently. A
          // reference whose keyword is required, or that has a substitute, is always searched
          // again.
          if ((previousReferenceSearchResult.TargetFound) || ((!referenceToFind.KeywordIsRequired) && (!HasKeywordSubstitutes(referenceToFind, searchRequest.Keyword))))
          {
            // Carry the reused target forward so that a following PreviousAsParent request in this
            // cluster searches beneath it, just as it would after a fresh search.
            lastReferenceNodeFound = ReferenceTargetFound(previousReferenceSearchResult);
            // The reused result is appended here, which is why the caller must not append anything
            // for this request when this returns true.
            referenceSearchResults.Add(previousReferenceSearchResult, referenceCluster, searchRequest);
            return true;
          }
        }
      }
      return false;
    }

    public ReferenceSearchResults FindReferencesInCluster(
      ReferenceCluster referenceCluster,
      ReferenceSearchResults previousSearchResults
      )
    {
      ReferenceSearchResults referenceSearchResults = null;
      if (referenceCluster != null)
      {
        referenceSearchResults = new ReferenceSearchResults();
        ReferenceSearchRequests searchRequests = referenceCluster.SearchRequests;
        if (searchRequests != null)
        {
          ReferenceNode lastReferenceNodeFound = null;
          for (int requestIndex = 0; requestIndex < searchRequests.Count; requestIndex++)
          {
            ReferenceSearchRequest searchRequest = searchRequests[requestIndex];
            // The order of these checks matters. Both validity checks run before the reuse check,
            // so an invalid request never reuses an earlier result. Because && short-circuits, the
            // body only runs for requests that need a new search, and it is the only place those
            // results are appended.
            if ((searchRequest != null) &&
              (!IsInvalidReferenceQuery(referenceCluster, searchRequest.ReferenceToFind, searchRequest, referenceSearchResults)) &&
              (!IsInvalidReferenceSource(referenceCluster, searchRequest.ReferenceToFind, searchRequest, referenceSearchResults)) &&
              (!ReferenceTargetPreviouslyFound(referenceCluster, searchRequest, previousSearchResults, referenceSearchResults, ref lastReferenceNodeFound))
              )
            {
              Reference referenceToFind = searchRequest.ReferenceToFind;
              ReferenceSearchResult searchResult;
              ReferenceSearchRequest.SearchType searchType = GetSearchType(searchRequest);
              switch (searchType)
              {
                // PreviousAsParent resolves this reference relative to the request before it, for
                // example a "(b)" that follows "Section 5".
                case ReferenceSearchRequest.SearchType.PreviousAsParent:
                  // Prefer the node found by the previous request in this cluster, or the node
                  // carried over from a reused result.
                  if (lastReferenceNodeFound != null)
                  {
                    searchResult = FindReferenceTargetFromParent(lastReferenceNodeFound, referenceToFind);
                  }
                  else
                  {
                    ReferenceSearchResult lastSearchResult = GetLastSearchResult(referenceSearchResults);
                    // If the previous request gave several possible targets, search among all of
                    // them rather than copying one.
                    if ((lastSearchResult != null) && lastSearchResult.ResultAmbiguous)
                    {
                      searchResult = FindReferenceTargetFromAmbiguousSearchResult(referenceSearchResults, referenceToFind, false);
                    }
                    else
                    {
                      // Otherwise copy the previous result for this request. This gives null when
                      // the request is first in the cluster and nothing was found before it.
                      searchResult = DuplicateLastSearchResultIfAvailable(searchRequest, referenceSearchResults);
                    }
                  }
                  break;
                case ReferenceSearchRequest.SearchType.ContextPath:
                  searchResult = FindReferenceTargetFromContextPath(searchRequest.ContextPath, referenceToFind, searchRequest.IsSequenceStart, searchRequest.Keyword);
                  // Sequence requests get a single attempt. A lone reference whose first
                  // context-path search fails is retried once with the extra flag set.
                  if ((!searchRequest.IsSequence) && (!ReferenceTargetWasFound(searchResult, searchRequest, false)))
                  {
                    searchResult = FindReferenceTargetFromContextPath(searchRequest.ContextPath, referenceToFind, searchRequest.IsSequenceStart, searchRequest.Keyword, true);
                  }
                  break;
                case ReferenceSearchRequest.SearchType.Directions:
                default:
                  searchResult = FindReferenceFromDirections(referenceToFind, searchRequest);
                  break;
              }
              // Resolve ambiguity before testing for a target, because an ambiguous result has no
              // single node to carry forward.
              searchResult = ProcessAnyAmbiguousSearchResults(referenceCluster, searchRequests, requestIndex, searchResult);
              lastReferenceNodeFound = ReferenceTargetFound(searchResult);
              // The section-heading search is only a fallback. It runs after the normal search has
              // failed, and its result passes through ambiguity resolution again, so it is held to
              // the same rules.
              if (lastReferenceNodeFound == null)
              {
                searchResult = FindReferenceUsingSectionHeading(referenceToFind, searchRequest, searchResult);
                searchResult = ProcessAnyAmbiguousSearchResults(referenceCluster, searchRequests, requestIndex, searchResult);
                lastReferenceNodeFound = ReferenceTargetFound(searchResult);
              }
              // One result is appended for each request that reaches this point, so the results
              // stay in the same order as the requests.
              referenceSearchResults.Add(searchResult, referenceCluster, searchRequest);
            }
          }
          // Runs once per cluster, after every request has been resolved, so the post-processing
          // can see the whole set.
          ProcessSearchRequestResults(referenceSearchResults);
        }
      }
      return referenceSearchResults;
    }

    /// <summary>
    /// Finds the cross references in a set of clusters.
    /// </summary>
    /// <param name="referenceClusters">A set of reference clusters.</param>
    /// <returns>The cross reference search results.</returns>
    public ReferenceSearchResults FindCrossReferences(List<ReferenceCluster> referenceClusters)
    {
      ReferenceSearchResults crossReferenceSearchResults = null;
      if (referenceClusters != null)
      {
        ReferenceSearchResults previousCrossReferenceSearchResults = null;
        // The first pass has no earlier results, so every request is searched from scratch.
        crossReferenceSearchResults = ProcessReferenceClusters(referenceClusters, null, null);
        // The results are searched a second time only if keyword substitutes were recorded. The
        // second pass reuses first-pass results through ReferenceTargetPreviouslyFound and
        // re-searches only the references whose keyword matters.
        if (FindReferenceKeywordSubstitutes(crossReferenceSearchResults))
        {
          crossReferenceSearchResults = ProcessReferenceClusters(referenceClusters, crossReferenceSearchResults, previousCrossReferenceSearchResults);
        }
      }
      return crossReferenceSearchResults;
    }

    protected List<ReferenceCluster> ReferenceClustersWithInsufficientDirections
    {
      // This and the properties below create an empty store on first read, so callers never
      // receive null. Assigning null discards the store, and the next read creates a new one.
      get { return _referenceClustersWithInsufficientDirections ?? (_referenceClustersWithInsufficientDirections = new List<ReferenceCluster>()); }
      set { _referenceClustersWithInsufficientDirections = value; }
    }

    protected References ReferencesWithKeywordSubstitutes
    {
      get { return _referencesWithKeywordSubstitutes ?? (_referencesWithKeywordSubstitutes = new References()); }
      set { _referencesWithKeywordSubstitutes = value; }
    }

    /// <summary>
    /// Sorts references with required keywords, and those that do not have a target, into two sorted collections.
    /// </summary>
    /// <param name="crossReferenceSearchResults">Previously completed search results with and without a target.</param>
    /// <param name="referencesFound">References with keywords plus cross reference number found.</param>
    /// <param name="referencesNotFound">References with keywords plus cross reference number not found.</param>
    protected void SortReferencesWithRequiredKeywordsAndNoTarget(
      ReferenceSearchResults crossReferenceSearchResults,
      ReferenceSearchResultsByKeywordThenFormat referencesFound,
      ReferenceSearchResultsByKeywordThenFormat referencesNotFound
      )
    {
      if (crossReferenceSearchResults != null)
      {
        if ((referencesFound != null) || (referencesNotFound != null))
        {
          foreach (ReferenceSearchResult searchResult in crossReferenceSearchResults)
          {
            if (searchResult != null)
            {
              // Only references whose keyword is significant are considered: either the keyword is
              // required, or it is one of the shared target keywords in singular, plural or
              // possessive form.
              if ((searchResult.ReferenceToFind.KeywordIsRequired) || (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceTargetKeywords, searchResult.SearchRequest.Keyword)))
              {
                ReferencesById referenceTargets = GetReferenceTargetsWithKeyword(searchResult.SearchRequest.Keyword);
                // A keyword that already has targets in the document needs no substitute. Only
                // keywords with no known targets are sorted into found and not found.
                if ((referenceTargets == null) || (referenceTargets.Count == 0))
                {
                  if (!searchResult.TargetFound)
                  {
                    if (referencesNotFound != null)
                    {
                      referencesNotFound.Add(searchResult);
                    }
                  }
                  else if (referencesFound != null)
                  {
                    referencesFound.Add(searchResult);
                  }
                }
              }
            }
          }
        }
      }
    }

    private void ProcessReferenceFoundSearchResultsForKeywordSubstitutes(
      ReferenceSearchResultsByKeywordThenFormat referencesFound,
      ReferenceSearchResultsByKeywordThenFormat referencesNotFound
      )
    {
      if ((referencesFound != null) && (referencesNotFound != null))
      {
        foreach (KeyValuePair<string, ReferenceSearchResultsByFormat> pair in referencesFound)
        {
          foreach (KeyValuePair<string, ReferenceSearchResults> numberPair in pair.Value)
          {
            foreach (ReferenceSearchResult searchResult in numberPair.Value)
            {
              if (searchResult != null)
              {
                // A target found by ordinary matching, not by section heading, shows that this
                // keyword and number format do work. Any not-found entry for the same pair is
                // therefore dropped and will not get a "None" substitute.
                if ((searchResult.TargetFound) &&
                  ((searchResult.ComparisonResult & Reference.ComparisonResult.SectionHeading) == Reference.ComparisonResult.None))
                {
                  ReferenceSearchCriteria searchCriteria = searchResult.SearchCriteria;
                  // The keyword actually written in the text is used first. The reference's own
                  // keyword is used only when none was specified.
                  if (!string.IsNullOrEmpty(searchCriteria.SpecifiedKeyword))
                  {
                    referencesNotFound.Remove(searchCriteria.SpecifiedKeyword, searchResult.ReferenceToFind.Number.Format);
                  }
                  else if (searchResult.ReferenceToFind.HasKeyword())
                  {
                    referencesNotFound.Remove(searchResult.ReferenceToFind.Keyword, searchResult.ReferenceToFind.Number.Format);
                  }
                }
                else if (!searchResult.ReferenceTarget.HasKeyword())
                {
                  ReferenceKeywordSubstitutions.Add(searchResult.ReferenceToFind.Keyword, searchResult.ReferenceToFind.Number.Format, searchResult.ReferenceTarget.Keyword);
                }
              }
            }
          }
        }
      }
    }

    private void ProcessReferenceNotFoundSearchResultsForKeywordSubstitutes(
      ReferenceSearchResultsByKeywordThenFormat referencesNotFound,
      ReferenceSearchResultsByFormatThenKeyword referencesNotFoundByFormat
      )
    {
      if ((referencesNotFound != null) && (referencesNotFoundByFormat != null))
      {
        // A number format that is missing under more than one keyword is ambiguous. None of its
        // keywords gets a substitute.
        HashSet<string> excludeFormats = new HashSet<string>();
        foreach (KeyValuePair<string, ReferenceSearchResultsByKeyword> pair in referencesNotFoundByFormat)
        {
          // For example, if "Schedule" and "Annex" both fail with the same format, that format is
          // excluded. If only "Schedule" fails, it is mapped.
          if (pair.Value.Count > 1)
          {
            excludeFormats.Add(pair.Key);
          }
        }

        foreach (KeyValuePair<string, ReferenceSearchResultsByFormat> pair in referencesNotFound)
        {
          foreach (KeyValuePair<string, ReferenceSearchResults> numberPair in pair.Value)
          {
            foreach (ReferenceSearchResult searchResult in numberPair.Value)
            {
              if ((searchResult != null) && !excludeFormats.Contains(searchResult.ReferenceToFind.Number.Format))
              {
                // The literal "None" records that this keyword with this format has no target
                // keyword.
                ReferenceKeywordSubstitutions.Add(searchResult.ReferenceToFind.Keyword, searchResult.ReferenceToFind.Number.Format, "None");
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Find reference keyword substitutes.
    /// </summary>
    /// <param name="crossReferenceSearchResults">Previously completed search results.</param>
    /// <returns>Returns true there was a change; otherwise false.</returns>
    public bool FindReferenceKeywordSubstitutes(ReferenceSearchResults crossReferenceSearchResults)
    {
      ReferenceSearchResultsByKeywordThenFormat referencesFound = new ReferenceSearchResultsByKeywordThenFormat(StringComparer.OrdinalIgnoreCase);
      ReferenceSearchResultsByKeywordThenFormat referencesNotFound = new ReferenceSearchResultsByKeywordThenFormat(StringComparer.OrdinalIgnoreCase);
      SortReferencesWithRequiredKeywordsAndNoTarget(crossReferenceSearchResults, referencesFound, referencesNotFound);
      // This must run before the not-found pass, because it removes pairs that were shown to work
      // from referencesNotFound.
      ProcessReferenceFoundSearchResultsForKeywordSubstitutes(referencesFound, referencesNotFound);
      ReferenceSearchResultsByFormatThenKeyword referencesNotFoundByFormat = new ReferenceSearchResultsByFormatThenKeyword(StringComparer.OrdinalIgnoreCase, crossReferenceSearchResults);
      ProcessReferenceNotFoundSearchResultsForKeywordSubstitutes(referencesNotFound, referencesNotFoundByFormat);
      // Counts every substitution held by the manager, so substitutions recorded by earlier calls
      // also make this return true.
      return (ReferenceKeywordSubstitutions.Count > 0);
    }

    /// <summary>
    /// Processes a set of reference clusters.
    /// </summary>
    /// <param name="referenceClusters">A set of reference clusters.</param>
    /// <param name="previousCrossReferenceSearchResults">Previous cross reference searches results.</param>
    /// <param name="crossReferencesNotFound">Cross references not found in previous searches.</param>
    /// <returns>Search results.</returns>
    public ReferenceSearchResults ProcessReferenceClusters(
      List<ReferenceCluster> referenceClusters,
      ReferenceSearchResults previousCrossReferenceSearchResults,
      ReferenceSearchResults crossReferencesNotFound
      )
    {
      ReferenceSearchResults crossReferenceSearchResults = new ReferenceSearchResults();
      if (referenceClusters != null)
      {
        foreach (ReferenceCluster referenceCluster in referenceClusters)
        {
          if (referenceCluster != null)
          {
            ReferenceSearchResults searchResults = FindReferencesInCluster(referenceCluster, previousCrossReferenceSearchResults);
            if (searchResults != null)
            {
              crossReferenceSearchResults.AddRange(searchResults);
              // Results are only copied into crossReferencesNotFound when the cluster has at least
              // one reference that was not found. The whole cluster's results are copied, not just
              // the failures.
              if ((crossReferencesNotFound != null) &&
                (searchResults.HasReferenceNotFound(true))
                )
              {
                crossReferencesNotFound.AddRange(searchResults);
              }
            }
          }
        }
      }
      return crossReferenceSearchResults;
    }

    #region Primary referencing data stores.

    public ReferenceNode ReferencesHierarchy
    {
      // Created on first use as a root node for the shared nested-level keywords. Setting it to
      // null makes the next read create a fresh root.
      get { return _referencesHierarchy ?? (_referencesHierarchy = ReferenceNode.CreateRootReferenceNode(MicroDictionaries.Shared.ReferenceNestedLevelKeywords)); }
      protected set { _referencesHierarchy = value; }
    }

    protected ReferencesByKeywordCache ReferencesByKeyword
    {
      // Keywords are compared ignoring case, so "Section" and "section" share one entry. Formats
      // and undecorated numbers below use ordinal comparison and stay case-sensitive.
      get { return _referencesByKeyword ?? (_referencesByKeyword = new ReferencesByKeywordCache(StringComparer.OrdinalIgnoreCase)); }
      set { _referencesByKeyword = value; }
    }

    protected ReferencesByFormat ReferencesByFormat
    {
      get { return _referencesByFormat ?? (_referencesByFormat = new ReferencesByFormat(StringComparer.Ordinal)); }
      set { _referencesByFormat = value; }
    }

    protected ReferencesByPrimitiveFormatCache ReferencesByPrimitiveFormat
    {
      get { return _referencesByPrimitiveFormat ?? (_referencesByPrimitiveFormat = new ReferencesByPrimitiveFormatCache()); }
      set { _referencesByPrimitiveFormat = value; }
    }

    protected ReferencesByFormat ReferencesByFormatInDocument
    {
      get { return _referencesByFormatInDocument ?? (_referencesByFormatInDocument = new ReferencesByFormat(StringComparer.Ordinal)); }
      set { _referencesByFormatInDocument = value; }
    }

    protected ReferencesByKeywordThenFormatThenNumberCache ReferencesByKeywordThenFormatThenNumber
    {
      get { return _referencesByKeywordThenFormatThenNumber ?? (_referencesByKeywordThenFormatThenNumber = new ReferencesByKeywordThenFormatThenNumberCache(StringComparer.OrdinalIgnoreCase)); }
      set { _referencesByKeywordThenFormatThenNumber = value; }
    }

    protected ReferencesByNumberUndecoratedCache ReferencesByNumberUndecorated
    {
      get { return _referencesByNumberUndecorated ?? (_referencesByNumberUndecorated = new ReferencesByNumberUndecoratedCache(StringComparer.Ordinal)); }
      set { _referencesByNumberUndecorated = value; }
    }

    protected ReferencesByStoryLineNumberCache ReferencesByStoryLineNumber
    {
      get { return _referencesByStoryLineNumber ?? (_referencesByStoryLineNumber = new ReferencesByStoryLineNumberCache()); }
      set { _referencesByStoryLineNumber = value; }
    }

    protected ReferencesByKeywordThenFormatThenNumberCache ReferencesOnOutline
    {
      get { return _referencesOnOutline ?? (_referencesOnOutline = new ReferencesByKeywordThenFormatThenNumberCache(StringComparer.OrdinalIgnoreCase)); }
      set { _referencesOnOutline = value; }
    }

    protected TermInstancesByStoryLineNumberCache TermInstancesByStoryLineNumber
    {
      get { return _termInstancesByStoryLineNumber ?? (_termInstancesByStoryLineNumber = new TermInstancesByStoryLineNumberCache()); }
      set { _termInstancesByStoryLineNumber = value; }
    }

    protected ReferencesBySectionHeadingCache ReferenceSectionHeadings
    {
      // The outline test is passed in so the cache can decide which headings count as outline
      // entries.
      get { return _referenceSectionHeadings ?? (_referenceSectionHeadings = new ReferencesBySectionHeadingCache(StringComparer.OrdinalIgnoreCase, IsReferenceOutline, false, false)); }
      set { _referenceSectionHeadings = value; }
    }

    private ReferenceNodePlusCache ReferenceNodePlusCache
    {
      get { return _referenceNodePlusCache ?? (_referenceNodePlusCache = new ReferenceNodePlusCache()); }
    }

    #endregion

    #region Mapping classes.

    /// <summary>
    /// Gets or sets the token to reference map.
    /// </summary>
    protected TokenToReferenceMap TokenReferenceMap
    {
      get { return _tokenReferenceMap ?? (_tokenReferenceMap = new TokenToReferenceMap()); }
      set { _tokenReferenceMap = value; }
    }

    /// <summary>
    /// Gets or sets the reference to reference cluster map.
    /// </summary>
    protected ReferenceToReferenceClusterMap ReferenceToClusterMap
    {
      get { return _referenceToClusterMap ?? (_referenceToClusterMap = new ReferenceToReferenceClusterMap()); }
      set { _referenceToClusterMap = value; }
    }

    /// <summary>
    /// Gets or sets the reference to definition reference cluster map.
    /// </summary>
    protected ReferenceToDefinitionReferenceClusterMap ReferenceToDefinitionClusterMap
    {
      get { return _referenceToDefinitionClusterMap ?? (_referenceToDefinitionClusterMap = new ReferenceToDefinitionReferenceClusterMap()); }
      set { _referenceToDefinitionClusterMap = value; }
    }

    /// <summary>
    /// Gets or sets the reference definitions map.
    /// </summary>
    protected List<List<ISequentialTokenPlus>> ReferenceDefinitions
    {
      get { return _referenceDefinitions ?? (_referenceDefinitions = new List<List<ISequentialTokenPlus>>()); }
      set { _referenceDefinitions = value; }
    }

    /// <summary>
    /// Gets or sets the reference clause map.
    /// </summary>
    protected ReferenceClauseMap ReferenceClauseMap
    {
      get { return _referenceClauseMap ?? (_referenceClauseMap = new ReferenceClauseMap()); }
      set { _referenceClauseMap = value; }
    }

    /// <summary>
    /// Gets or sets the reference broken map.
    /// </summary>
    protected ReferenceBrokenMap ReferenceBrokenMap
    {
      get { return _referenceBrokenMap ?? (_referenceBrokenMap = new ReferenceBrokenMap()); }
      set { _referenceBrokenMap = value; }
    }

    /// <summary>
    /// Gets or sets the reference external token map.
    /// </summary>
    protected TokenToReferenceExternalMap ReferenceExternalTokenMap
    {
      get { return _referenceExternalTokenMap ?? (_referenceExternalTokenMap = new TokenToReferenceExternalMap()); }
      set { _referenceExternalTokenMap = value; }
    }

    /// <summary>
    /// Gets or sets the term instance reference map.
    /// </summary>
    protected TermInstanceToReferenceMap TermInstanceToReferenceMap
    {
      get { return _termInstanceToReferenceMap ?? (_termInstanceToReferenceMap = new TermInstanceToReferenceMap()); }
      set { _termInstanceToReferenceMap = value; }
    }

    #endregion

    #region Mutable special purpose frequently updated stores.

    /// <summary>
    /// Gets or sets the index of references in the document.
    /// </summary>
    protected ReferenceIndex ReferencesInDocument
    {
      get { return _referencesInDocument ?? (_referencesInDocument = new ReferenceIndex(false)); }
      set { _referencesInDocument = value; }
    }

    /// <summary>
    /// Gets or sets the set of references in the document that are of unknown types.
    /// </summary>
    protected References ReferencesInDocumentUnknown
    {
      get { return _referencesInDocumentUnknown ?? (_referencesInDocumentUnknown = new References()); }
      set { _referencesInDocumentUnknown = value; }
    }

    /// <summary>
    /// Gets or sets a set of references ignored by the dictionary.
    /// </summary>
    /// <remarks>These are references to text that satisfies a reference to something defined by UCTA.</remarks>
    protected References ReferencesIgnored
    {
      get { return _referencesIgnored ?? (_referencesIgnored = new References()); }
      set { _referencesIgnored = value; }
    }

    /// <summary>
    /// Gets or sets the references with insufficient directions.
    /// </summary>
    protected References ReferencesInsufficientDirections
    {
      get { return _referencesInsufficientDirections ?? (_referencesInsufficientDirections = new References()); }
      set { _referencesInsufficientDirections = value; }
    }

    /// <summary>
    /// Gets or sets the set of filtered references in the document.
    /// </summary>
    /// <remarks>
    /// References may have been filtered because:
    /// 1) they are not in a cluster; 
    /// 2) the reference number is obscure; or
    /// 3) the reference number has other issues.
    /// </remarks>
    protected References ReferencesInDocumentFiltered
    {
      get { return _referencesInDocumentFiltered ?? (_referencesInDocumentFiltered = new References()); }
      set { _referencesInDocumentFiltered = value; }
    }

    /// <summary>
    /// Gets or sets the set of rejected references in the document.
    /// </summary>
    protected ReferencesById ReferencesInDocumentRejected
    {
      get { return _referencesInDocumentRejected ?? (_referencesInDocumentRejected = new ReferencesById()); }
      set { _referencesInDocumentRejected = value; }
    }

    /// <summary>
    /// Gets or sets the set of reference clusters.
    /// </summary>
    protected List<ReferenceCluster> ReferenceClustersLoaded
    {
      get { return _referenceClustersLoaded ?? (_referenceClustersLoaded = new List<ReferenceCluster>()); }
      set { _referenceClustersLoaded = value; }
    }

    #endregion

    public int ReferenceNotFoundIgnoredTextFollowingLongestLength
    {
      get
      {
        // A negative value means not yet computed. The longest length is worked out once and
        // cached, and 0 means there are no non-null entries.
        if (_referenceNotFoundIgnoredTextFollowingLongestLength < 0)
        {
          _referenceNotFoundIgnoredTextFollowingLongestLength = 0;
          foreach (string str in MicroDictionaries.Shared.ReferenceNotFoundIgnoredTextFollowing)
          {
            if ((str != null) && (str.Length > _referenceNotFoundIgnoredTextFollowingLongestLength))
            {
              _referenceNotFoundIgnoredTextFollowingLongestLength = str.Length;
            }
          }
        }
        return _referenceNotFoundIgnoredTextFollowingLongestLength;
      }
    }

    #region General support.

    /// <summary>
    /// Gets the reference a token is in, if there is one.
    /// </summary>
    /// <param name="token">A token.</param>
    /// <returns>Returns the reference a token is in, if there is one; otherwise a null reference.</returns>
    public Reference GetReferenceFromToken(ISequentialToken token)
    {
      return TokenReferenceMap.Get(token);
    }

    /// <summary>
    /// Gets the set of cross reference candidates.
    /// </summary>
    /// <param name="references">The set of references to be tested.</param>
    /// <returns>A set of cross references.</returns>
    public References GetCrossReferenceCandidates(List<Reference> references)
    {
      References crossReferences = new References();
      if (references != null)
      {
        if (references.Count > 0)
        {
          foreach (Reference reference in references)
          {
            if ((reference != null) && (reference.Type != Reference.ReferenceType.TermDefinition))
            {
              // A reference is a cross-reference candidate unless it is both in the hierarchy and
              // a possible target. Outline entries that act as targets are therefore excluded.
              if ((!ReferencesHierarchy.HasReference(reference)) || (!IsReferenceTargetCandidate(reference)))
              {
                crossReferences.Add(reference);
              }
            }
          }
        }
      }
      return crossReferences;
    }

    /// <summary>
    /// Groups references into sets.
    /// </summary>
    /// <param name="references">References to group.</param>
    /// <param name="tokenToReferenceMap">Token to reference map.</param>
    /// <returns>References as clusters.</returns>
    /// <remarks>The references passed in must be sorted by token number.</remarks>
    public static List<ReferenceCluster> GetReferencesAsClusters(List<Reference> references, TokenToReferenceMap tokenToReferenceMap)
    {
      List<ReferenceCluster> referenceClusters = null;
      if ((references != null) && (references.Count > 0))
      {
        referenceClusters = new List<ReferenceCluster>();
        ReferenceCluster referenceCluster = null;
        foreach (Reference reference in references)
        {
          // Only possible references that are not term definitions are grouped into clusters.
          if ((reference != null) && (reference.ReferencePossible) && (reference.Type != Reference.ReferenceType.TermDefinition))
          {
            // A reference without a cluster gets a new cluster of its own. It becomes the current
            // cluster so that later references can be compared against it.
            if (reference.Cluster == null)
            {
              ReferenceCluster rc = new ReferenceCluster(reference);
              referenceClusters.Add(rc);
              referenceCluster = rc;
            }
            else if (!reference.Cluster.Equals(referenceCluster))
            {
              referenceClusters.Add(reference.Cluster);
              referenceCluster = reference.Cluster;
            }
          }
        }
      }
      return referenceClusters;
    }

    /// <summary>
    /// Gets references keyed by the story line number.
    /// </summary>
    /// <param name="referencesToSearch">The set of references to search.</param>
    /// <param name="includeItemsWithoutKeywords">If true, include items without keywords.</param>
    /// <param name="includeTermDefinitions">If true, include term definitions.</param>
    /// <remarks>The reference list passed in must be sorted by token number.</remarks>
    public List<References> GetReferencesByStoryLineNumber(
      References referencesToSearch,
      bool includeItemsWithoutKeywords = false,
      bool includeTermDefinitions = false
      )
    {
      List<References> byStoryLineNumberReferences = null;
      // Returns null, not an empty list, for null or empty input.
      if ((referencesToSearch != null) && (referencesToSearch.Count > 0)) // Do not offer this function when the set is null or empty.
      {
        byStoryLineNumberReferences = new List<References>();
        int storyLineNumber = referencesToSearch[0].StoryLineNumber;
        // The first reference always opens the first group and skips the keyword and
        // term-definition filter applied to the rest.
        References collector = new References(){ referencesToSearch[0] };
        byStoryLineNumberReferences.Add(collector);
        for (int refIndex = 1; refIndex < referencesToSearch.Count; refIndex++)
        {
          Reference reference = referencesToSearch[refIndex];
          // Other references are kept only if they have a keyword, or if the flags allow
          // references without keywords or term definitions.
          if ((includeItemsWithoutKeywords) || (reference.HasKeyword()) || (includeTermDefinitions && (reference.Type == Reference.ReferenceType.TermDefinition)))
          {
            if (storyLineNumber == reference.StoryLineNumber)
            {
              collector.Add(reference);
            }
            else
            {
              storyLineNumber = reference.StoryLineNumber;
              collector = new References(){ reference };
              byStoryLineNumberReferences.Add(collector);
            }
          }
        }
      }
      return byStoryLineNumberReferences;
    }

    /// <summary>
    /// Gets all the reference targets that match a reference number without key term extension and without parenthesized text. 
    /// </summary>
    /// <param name="referenceToFind">The reference whose reference number must be matched.</param>
    /// <param name="maximumNumberToGet">The maximum number of reference targets to return.</param>
    /// <returns>References that match the reference number of a reference.</returns>
    public References GetReferenceTargetsMatchingUndecoratedNumber(Reference referenceToFind, int maximumNumberToGet = Int16.MaxValue)
    {
      References referenceTargetsToReturn = null;
      if (referenceToFind != null)
      {
        ReferencesById referenceTargetsMatched = ReferencesByNumberUndecorated.GetMatchingUndecoratedNumbers(referenceToFind);
        if (referenceTargetsMatched != null)
        {
          referenceTargetsToReturn = new References(referenceTargetsMatched.Values);
        }
      }
      return referenceTargetsToReturn;
    }

    /// <summary>
    /// Gets the reference targets with a keyword.
    /// </summary>
    /// <param name="keyword">The keyword to find.</param>
    /// <param name="maximumNumberToGet">The maximum number to get.</param>
    /// <returns>References referring to the indicated keyword.</returns>
    public ReferencesById GetReferenceTargetsWithKeyword(string keyword, int maximumNumberToGet = Int16.MaxValue)
    {
      ReferencesById referenceTargetsKeyWithMatch = null;
      if (!string.IsNullOrEmpty(keyword))
      {
        referenceTargetsKeyWithMatch = ReferencesByKeyword.Get(keyword);
        // The exact keyword is tried first. The plural and possessive forms are stripped only when
        // the exact keyword has no targets, so "Sections" falls back to "Section".
        if ((referenceTargetsKeyWithMatch == null) || (referenceTargetsKeyWithMatch.Count == 0))
        {
          string testKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
          referenceTargetsKeyWithMatch = ReferencesByKeyword.Get(testKeyword);
        }
      }
      return referenceTargetsKeyWithMatch;
    }

    /// <summary>
    /// Gets the reference targets with a keyword.
    /// </summary>
    /// <param name="referenceToFind">A reference to find.</param>
    /// <param name="maximumNumberToGet">The maximum number to get.</param>
    /// <returns>References referring to the indicated keyword.</returns>
    public References GetReferenceTargetsWithKeyword(Reference referenceToFind, int maximumNumberToGet = Int16.MaxValue)
    {
      References referenceTargetsWithKeyword = null;
      if ((referenceToFind != null) && (referenceToFind.HasKeyword()))
      {
        ReferencesById referenceTargetsKeyWithMatch = GetReferenceTargetsWithKeyword(referenceToFind.Keyword, maximumNumberToGet);
        if (referenceTargetsKeyWithMatch != null)
        {
          referenceTargetsWithKeyword = new References(referenceTargetsKeyWithMatch.Values);
        }
      }
      return referenceTargetsWithKeyword;
    }

    /// <summary>
    /// Gets the reference limit ceiling.
    /// </summary>
    /// <param name="currentReference">The current reference.</param>
    /// <param name="referenceToFind">A reference to find.</param>
    /// <param name="referenceToFindLimitFor">A reference to find to limit for.</param>
    /// <param name="stopOnKeyword">Indicates whether to stop on keyword.</param>
    /// <returns>The reference limit ceiling.</returns>
    protected Reference GetReferenceLimitCeiling(
      Reference currentReference,
      Reference referenceToFind,
      ref Reference referenceToFindLimitFor,
      bool stopOnKeyword
      )
    {
      Reference referenceLimitCeiling = null;

      // Do not limit the search at a Term Definition.
      if (currentReference.Type == Reference.ReferenceType.TermDefinition)
      {
        return null;
      }

      // A reference to a keyword encountered while searching backwards is a ceiling limit.
      if ((stopOnKeyword) && (currentReference.HasKeyword()) && (currentReference.IsNumberLessThan(referenceToFind)))
      {
        referenceLimitCeiling = currentReference;
      }

      // Check to see whether this reference is relative to the one at the limit.
      Reference.ComparisonResult result = currentReference.CompareTo(referenceToFindLimitFor, true); // Forward Cross Reference search, so this is forward comparison method.
      if (result != Reference.ComparisonResult.None)
      {
        // When the format matches, the ceiling moves up to the parent, and the limit level moves
        // with it for later calls through the ref parameter.
        if (((result & Reference.ComparisonResult.Format) != 0) || 
          ((result & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0))
        {
          // This reference has an outline type as the referenceToFindLimitFor.
          referenceLimitCeiling = ReferenceNode.GetParentReference(currentReference);
          referenceToFindLimitFor = referenceLimitCeiling;  // Indicate the limit is now at this new level.
          if (referenceLimitCeiling != null)
          {
            referenceToFindLimitFor = referenceLimitCeiling;  // Indicate the limit is now at this new level.
            // Check for end boundary cases associated with a reference with a keyword.
            if ((stopOnKeyword) && (referenceLimitCeiling.HasKeyword()))
            {
              if (referenceLimitCeiling.Type != Reference.ReferenceType.TermDefinition)
              {
                // Except for the term definition case, if the limit reference is greater than the reference to find, then no limit needed.
                if (!referenceLimitCeiling.IsNumberLessThan(referenceToFind))
                {
                  referenceLimitCeiling = null;
                }
              }
              // If the limit is a term definition, then if the current reference being evaluated being a term definition,
              // or a descendant, then the limit stands, otherwise, no limit.
              else if (currentReference.TypeInherited != Reference.ReferenceType.TermDefinition)
              {
                referenceLimitCeiling = null;
              }
            }
            // Else, check for end boundary cases associated with a reference without a keyword.
            else
            {
              // Still not been descendants of the reference to find as those must be preceded by a limit.
              // Moving downwards into the hierarchy does not imply a limit on the backward search.
              // Compare to see whether still a descendant of the reference at the limit.
              // Forward Cross Reference search, so this is forward comparison method.
              result = currentReference.CompareTo(referenceToFindLimitFor, true);
              if (((result & Reference.ComparisonResult.Format) != 0) ||
                ((result & (Reference.ComparisonResult.NumberPartial | Reference.ComparisonResult.Number)) != 0) ||
                ((result & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0))
              {
                referenceLimitCeiling = null;
              }
            }
          }
        }
      }
      return referenceLimitCeiling;
    }

    /// <summary>
    /// Gets the reference limit floor.
    /// </summary>
    /// <param name="currentReference">The current reference.</param>
    /// <param name="referenceToFind">A reference to find.</param>
    /// <param name="referenceToFindLimitFor">A reference to find to limit for.</param>
    /// <param name="stopOnKeyword">Indicates whether to stop on keyword.</param>
    /// <returns>The reference limit floor.</returns>
    protected Reference GetReferenceLimitFloor(
      Reference currentReference,
      Reference referenceToFind,
      ref Reference referenceToFindLimitFor,
      bool stopOnKeyword
      )
    {
      Reference referenceLimitFloor = null;

      // Do not limit the search at a Term Definition.
      if (currentReference.Type == Reference.ReferenceType.TermDefinition)
      {
        return null;
      }

      // A reference to a keyword encountered while searching forwards is a floor limit.
      if ((stopOnKeyword) && (currentReference.HasKeyword()) && (!currentReference.IsNumberLessThan(referenceToFind)))
      {
        referenceLimitFloor = currentReference;
      }

      // Check to see whether this reference is relative to the one at the limit.
      Reference.ComparisonResult result = currentReference.CompareTo(referenceToFindLimitFor, false);
      if (result != Reference.ComparisonResult.None)
      {
        if (((result & Reference.ComparisonResult.Format) != 0) || 
          ((result & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0))
        {
          // This reference has an outline type as the referenceToFindLimitAt.
          Reference parentReference = ReferenceNode.GetParentReference(currentReference);
          // Under the root there is no parent sibling to use, so the next sibling of the limit
          // reference becomes the floor. Otherwise the floor is the next sibling of the parent.
          if (ReferenceNode.IsRootReference(parentReference))
          {
            referenceLimitFloor = ReferenceNode.GetReference(referenceToFindLimitFor.Node.GetSibling(1));
          }
          else
          {
            referenceLimitFloor = ReferenceNode.GetReference(parentReference.Node.GetSibling(1));
          }
          if (referenceLimitFloor != null)
          {
            referenceToFindLimitFor = referenceLimitFloor;  // Indicate the limit is now at this new level.
            // Check for end boundary cases associated with a reference with a keyword.
            if ((stopOnKeyword) && (referenceLimitFloor.HasKeyword()))
            {
              if (referenceLimitFloor.Type != Reference.ReferenceType.TermDefinition)
              {
                // Except for the term definition case, if the limit reference is less than the reference to find, then no limit needed.
                if (referenceLimitFloor.IsNumberLessThan(referenceToFind))
                {
                  referenceLimitFloor = null;
                }
              }
              // If the limit is a term definition, then if the current reference being evaluated being a term definition,
              // or a descendant, then the limit stands, otherwise, no limit.
              else if (currentReference.TypeInherited != Reference.ReferenceType.TermDefinition)
              {
                referenceLimitFloor = null;
              }
            }
            // Else, check for end boundary cases associated with a reference without a keyword.
            else
            {
              // Still not been descendants of the reference to find as those must be preceded by a limit.
              // Moving downwards into the hierarchy does not imply a limit on the backward search.
              // Compare to see whether still a descendant of the reference at the limit.
              result = currentReference.CompareTo(referenceToFindLimitFor, false);
              if (((result & Reference.ComparisonResult.Format) != 0) || 
                ((result & (Reference.ComparisonResult.NumberPartial | Reference.ComparisonResult.Number)) != 0) || 
                ((result & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0))
              {
                referenceLimitFloor = null;
              }
            }
          }
        }
      }
      return referenceLimitFloor;
    }

    /// <summary>
    /// Determines whether the reference is in the hierarchy.
    /// </summary>
    /// <param name="reference">The reference to be tested.</param>
    public bool IsInHierarchy(Reference reference)
    {
      return ReferencesHierarchy.HasReference(reference);
    }

    /// <summary>
    /// Gets the next reference target.
    /// </summary>
    /// <param name="reference">The reference for which to find it's immediate sibling.</param>
    /// <returns>A reference if there is an immediate sibling; otherwise a null reference.</returns>
    /// <remarks>A sibling is an item at any level with a common parent, i.e., an item on this level.</remarks>
    public Reference GetNextReferenceTarget(Reference reference)
    {
      // Only references that are in the hierarchy count as the next target.
      return ReferencesInDocument.GetNextReference(reference, IsInHierarchy);
    }

    /// <summary>
    /// Gets the next outline reference target.
    /// </summary>
    /// <param name="reference">The reference for which to find it's immediate sibling.</param>
    /// <returns>A reference if there is an immediate sibling; otherwise a null reference.</returns>
    /// <remarks>A sibling is an item at any level with a common parent, i.e., an item on this level.</remarks>
    public Reference GetNextOutlineReferenceTarget(Reference reference)
    {
      // Only outline targets count as the next target. This can skip references that
      // GetNextReferenceTarget would return.
      return ReferencesInDocument.GetNextReference(reference, ReferenceIsOutlineTarget);
    }

    #endregion

    #region Term definition support.

    protected Reference GetParentIfInTermDefinition(Reference reference)
    {
      References referenceTargets = GetReferenceTargetsInParagraph(reference, ReferenceNavigation.Direction.None);
      // Only the first target in the paragraph is tested. The result is the top of its
      // term-definition lineage, or null when the paragraph is not in a term definition.
      if ((referenceTargets != null) && (referenceTargets.Count > 0) && (IsTermDefinitionOrDescendant(referenceTargets[0])))
      {
        return ReferenceNode.TraverseLineageWhile(referenceTargets[0], IsTermDefinitionOrDescendant);
      }
      return null;
    }

    protected List<Reference> GetTermDefinitionTargets(
      Reference referenceToFind,
      bool enforceRange
      )
    {
      HashSet<Reference> referenceDefinitions = new HashSet<Reference>();
      if (referenceToFind != null)
      {
        // The enclosing targets bound which term instances on the line are accepted when the range
        // is enforced.
        Tuple<Reference, Reference> limitTuple = GetEnclosingReferenceTargets(referenceToFind);
        List<TermInstance> termInstances = TermInstancesByStoryLineNumber.Get(referenceToFind.StoryLineNumber);
        if (termInstances != null)
        {
          referenceDefinitions = new HashSet<Reference>();
          foreach (TermInstance termInstance in termInstances)
          {
            // With enforceRange false, every term instance on the reference's story line is
            // accepted, whatever the bounds.
            if ((IsBetweenReferenceTargets(limitTuple, termInstance)) || (!enforceRange))
            {
              Reference definitionReference = this.TermInstanceToReferenceMap.Get(termInstance);
              // Each definition appears once, and only definitions present in the hierarchy are
              // returned.
              if ((definitionReference != null) && (!referenceDefinitions.Contains(definitionReference)) &&
                ReferencesHierarchy.HasReference(definitionReference))
              {
                referenceDefinitions.Add(definitionReference);
              }
            }
          }
        }
      }
      // Returns an empty list, never null, including when there is no reference or no term
      // instance on the line.
      return referenceDefinitions.ToList();
    }

    #endregion
  }
}
