using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;
using Symenex.Common;
using Symenex.DocumentAnalysis.DataLayer;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.DocumentAnalysis.Core.Properties;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	/// <summary>
	/// Provides functionality to perform cross reference analysis for a document.
	/// </summary>
	public partial class ReferencesManager
	{
		#region Autos

		/// <summary>
		/// Gets or sets the auto reference sources by keyword.
		/// </summary>
		/// <remarks>
		/// When an auto reference exists, it does not mean it will be substituted for its source, only that it
		/// can potentially be substituted.
		/// Auto reference keyword substitutes are keywords that will automatically be substituted in a 
		/// Table of Authorities and will also not be deemed as a keyword that needs substitution for a Table
		/// of Contents.
		/// </remarks>
		public ReferenceKeywordSubstitutes AutoReferenceSourcesByKeyword
		{
			// The collection is created on first read and compares keywords case-insensitively.
			// Assigning null makes the next read create a new empty collection.
			get { return _autoReferenceSourcesByKeyword ?? (_autoReferenceSourcesByKeyword = new ReferenceKeywordSubstitutes(StringComparer.OrdinalIgnoreCase)); }
			set { _autoReferenceSourcesByKeyword = value; }
		}
		private ReferenceKeywordSubstitutes _autoReferenceSourcesByKeyword;

		/// <summary>
		/// Gets or sets the reference keyword substitutions.
		/// </summary>
		public ReferenceKeywordSubstitutes ReferenceKeywordSubstitutions
		{
			// The collection is created on first read and compares keywords case-insensitively.
			// Assigning null makes the next read create a new empty collection.
			get { return _referenceKeywordSubstitutions ?? (_referenceKeywordSubstitutions = new ReferenceKeywordSubstitutes(StringComparer.OrdinalIgnoreCase)); }
			set { _referenceKeywordSubstitutions = value; }
		}
		private ReferenceKeywordSubstitutes _referenceKeywordSubstitutions;

		/// <summary>
		/// Gets or sets the section headings manager.
		/// </summary>
		public SectionHeadingsManager SectionHeadingsManager
		{
			// The first read without an assigned manager loads the keyword file named here. Assign
			// a manager beforehand to avoid that load.
			get { return _sectionHeadingsManager ?? (_sectionHeadingsManager = new SectionHeadingsManager("Section Heading Category Keywords.tsv")); }
			set { _sectionHeadingsManager = value; }
		}
		private SectionHeadingsManager _sectionHeadingsManager;

		#endregion

		#region Public properties

		public const string ReferenceTargetDescriptionSpacerText = "   ";
		public const string ReferenceContainerUnavailable = "Unavailable";
		public const int ReferenceNumberDecimalPlaceMaximumValue = 2;
		public const int ReferenceTextLengthMaximumValue = 2;
		public const double SiblingLevel = 1;
		public const double SiblingLevelThreshold = 0.5;
		public const double SiblingLevelWhitespaceThreshold = 360;

		#endregion


		#region Protected properties

		private ReferenceNode _referencesHierarchy;
		private ReferencesByKeywordCache _referencesByKeyword;
		private ReferencesByFormat _referencesByFormat;
		private ReferencesByPrimitiveFormatCache _referencesByPrimitiveFormat;
		private ReferencesByFormat _referencesByFormatInDocument;
		private ReferencesByKeywordThenFormatThenNumberCache _referencesByKeywordThenFormatThenNumber;
		private ReferencesByNumberUndecoratedCache _referencesByNumberUndecorated;
		private ReferencesByStoryLineNumberCache _referencesByStoryLineNumber;
		private ReferencesByKeywordThenFormatThenNumberCache _referencesOnOutline;
		private TermInstancesByStoryLineNumberCache _termInstancesByStoryLineNumber;
		private ReferencesBySectionHeadingCache _referenceSectionHeadings;
		private ReferenceNodePlusCache _referenceNodePlusCache;
		private TokenToReferenceMap _tokenReferenceMap;
		private ReferenceToReferenceClusterMap _referenceToClusterMap;
		private ReferenceToDefinitionReferenceClusterMap _referenceToDefinitionClusterMap;
		private List<List<ISequentialTokenPlus>> _referenceDefinitions;
		private ReferenceClauseMap _referenceClauseMap;
		private ReferenceBrokenMap _referenceBrokenMap;
		private TokenToReferenceExternalMap _referenceExternalTokenMap;
		private TermInstanceToReferenceMap _termInstanceToReferenceMap;
		private ReferenceIndex _referencesInDocument;
		private References _referencesInDocumentUnknown;
		private References _referencesIgnored;
		private References _referencesInsufficientDirections;
		private References _referencesInDocumentFiltered;
		private ReferencesById _referencesInDocumentRejected;
		private List<ReferenceCluster> _referenceClustersLoaded;
		private List<ReferenceCluster> _referenceClustersWithInsufficientDirections;
		private References _referencesWithKeywordSubstitutes;

		#endregion

		#region Public methods

		/// <summary>
		/// Determines if the reference target was found.
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="searchRequest">The search request.</param>
		/// <param name="considerAmbiguousAsFound">if set to <c>true</c> [consider ambiguous as found].</param>
		/// <returns></returns>
		private bool ReferenceTargetWasFound(ReferenceSearchResult searchResult, ReferenceSearchRequest searchRequest, bool considerAmbiguousAsFound)
		{
			bool referenceFound = false;
			// A request must be available from either the result or the caller. If the result has
			// none, the caller's request is copied onto it below, so later code can rely on
			// SearchRequest.
			if (searchResult != null && (searchResult.SearchRequest != null || searchRequest != null) && searchResult.ReferenceToFind != null)
			{
				if (searchResult.SearchRequest == null)
				{
					searchResult.SearchRequest = searchRequest;
				}
				// OverallResult is only changed here, never cleared. If the target was not found
				// and the result is neither ambiguous nor in the hierarchy, OverallResult keeps
				// whatever value it had.
				if (!searchResult.TargetFound)
				{
					if (searchResult.ResultAmbiguous)
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Ambiguous;
					}
					else if (ReferencesHierarchy != null && ReferencesHierarchy.HasReference(searchResult.ReferenceToFind))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.ReferenceIsTarget;
					}
				}
				else
				{
					if (searchResult.ReferenceToFind.Equals(searchResult.FirstResultReference))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.ReferenceIsTarget;
					}
					else if (searchResult.SearchRequest.Type != ReferenceSearchRequest.SearchType.Directions || searchResult.SearchResultsMatchDirections())
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Found;
					}
					// Whenever the target was found, true is returned, even when the result is the
					// reference itself.
					referenceFound = true;
				}
				// An ambiguous result counts as found only when the caller asks for that.
				// ProcessSearchRequestResults passes false, so an ambiguous result goes down the
				// source-only validation path.
				if (considerAmbiguousAsFound && searchResult.OverallResult == ReferenceSearchResult.Result.Ambiguous)
				{
					referenceFound = true;
				}
			}
			return referenceFound;
		}

		/// <summary>
		/// Determines whether [is ambiguous].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <returns></returns>
		public bool SearchResultsAreAmbiguous(ReferenceSearchResult searchResult)
		{
			if (searchResult != null && searchResult.ResultAmbiguous)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Processes the search request results.
		/// </summary>
		/// <param name="searchResults">The search results.</param>
		protected void ProcessSearchRequestResults(ReferenceSearchResults searchResults)
		{
			if (searchResults != null)
			{
				bool allReferencesFound = true;
				for (int searchResultIndex = 0; searchResultIndex < searchResults.Count; searchResultIndex++)
				{
					var searchResult = searchResults[searchResultIndex];
					// The previous result gives sequence and context checks the neighbouring
					// reference. It is null for the first result.
					ReferenceSearchResult previousSearchResult = null;
					if (searchResultIndex > 0)
					{
						previousSearchResult = searchResults[searchResultIndex - 1];
					}
					if (searchResult != null)
					{
						bool invalidReference;
						// Only an unambiguous found result also has its target validated. The
						// target check runs only after the source passes.
						if (ReferenceTargetWasFound(searchResult, null, false) && !SearchResultsAreAmbiguous(searchResult))
						{
							invalidReference = IsReferenceSourceInvalid(searchResult, previousSearchResult, false);
							if (!invalidReference)
							{
								invalidReference = IsReferenceTargetInvalid(searchResult, previousSearchResult, false);
							}
						}
						else
						{
							// Results that were not found, or were ambiguous, validate only the
							// source, and do so with ignoreIfInsufficientData set. This lets the
							// insufficient-directions heuristics reject weak candidates.
							invalidReference = IsReferenceSourceInvalid(searchResult, previousSearchResult, true);
						}
						allReferencesFound = allReferencesFound && !invalidReference;
						searchResults.AllReferencesFound = allReferencesFound;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether [is probably not a reference] [the specified search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="referenceToProcess">The reference to process.</param>
		/// <returns></returns>
		protected bool IsProbablyNotAReference(ReferenceSearchResult searchResult, Reference referenceToProcess)
		{
			// These rejections apply only when the request lacks enough information to search.
			// Each rejected reference is also recorded in ReferencesInDocumentRejected.
			if (searchResult != null && searchResult.SearchRequest != null && referenceToProcess != null && searchResult.SearchRequest.HasInsufficientInformationForSearch())
			{
				//The text may have looked like a reference that was part of a Roman numeral.
				if (referenceToProcess.HasCategory(CategoriesThatLookLikeReferences))
				{
					ReferencesInDocumentRejected.Add(referenceToProcess);
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					return true;
				}
				//Invalid single letter candidate that is between two tokens deemed invalid.  Should be more than enough evidence to invalidate the single letter.
				if (referenceToProcess.IsSingleLetter() && referenceToProcess.IsBetweenInvalidTokens())
				{
					ReferencesInDocumentRejected.Add(referenceToProcess);
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					return true;
				}
				//References that don't have a keyword and are not preceded by white space.
				if (!referenceToProcess.HasKeyword() && !referenceToProcess.IsPrecededByWhiteSpace())
				{
					ReferencesInDocumentRejected.Add(referenceToProcess);
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Determines whether [is invalid single letter result] [the specified search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="includeTrailingPeriods">if set to <c>true</c> [include trailing periods].</param>
		/// <returns></returns>
		protected bool IsInvalidSingleLetterResult(ReferenceSearchResult searchResult, bool includeTrailingPeriods)
		{
			// ReferenceToFind must not be null. An undecorated single letter is rejected unless
			// its request has a complete instruction set or its cluster found indicator keywords.
			if (searchResult != null && searchResult.SearchRequest != null && searchResult.ReferenceToFind.IsSingleLetterUndecorated(includeTrailingPeriods)
				&& !searchResult.SearchRequest.HasCompleteInstructionSet(null, true, true)
				//The single letter reference was probably part of a single letter list.
				&& (searchResult.Cluster == null || !searchResult.Cluster.ReferenceIndicatorKeywordsFound))
			{
				searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether [is insufficient directions result] [the specified search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="referenceToProcess">The reference to process.</param>
		/// <param name="ignoreIfInsufficientData">if set to <c>true</c> [ignore if insufficient data].</param>
		/// <returns></returns>
		protected bool IsInsufficientDirectionsResult(ReferenceSearchResult searchResult, Reference referenceToProcess, bool ignoreIfInsufficientData)
		{
			if (searchResult != null && searchResult.SearchRequest != null && searchResult.SearchRequest.HasInsufficientInformationForSearch())
			{
				if (ignoreIfInsufficientData)
				{
					// The heuristics run only when the caller allows ignoring and the cluster gave
					// no keyword evidence that these are references. An indicator keyword keeps
					// even weak candidates.
					if (searchResult.Cluster == null || !searchResult.Cluster.ReferenceIndicatorKeywordsFound)
					{
						// A missing target format invalidates the reference unless it sits next to
						// a section heading. A reference next to a heading is invalid only for the
						// listed categories; otherwise it falls through to the remaining
						// heuristics.
						if (TargetPrimitiveFormatDoesNotExist(referenceToProcess))
						{
							if (!IsAdjacentToSectionHeading(referenceToProcess))
							{
								searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
								return true;
							}
							if (referenceToProcess.HasCategory(ReferenceNoTargetFormatInvalidCategories))
							{
								searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
								return true;
							}
						}
						//The reference target doesn't exist because it's a section number too big for it's containing section.
						if (NumberValueExceedsMaximum(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						//The reference target doesn't exist because it's a section number too small for it's containing section.
						if (NumberValueBelowMinimum(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						//The reference target doesn't exist because it's a reference with too many decimal place values for the Number value
						//(number decimal place formatting can only go so deep.  The target does not exist).
						if (DecimalPlacesExceeds(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						//The reference may have actually been part of a list of two number references separated by additional text
						//(The cluster made it look like this reference was part of a proper list).
						if (ReferenceIsFollowedByIgnoredText(referenceToProcess, TokenNumber.NumberMathCategories))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						if (ReferenceIsProbablyNumbering(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						if (ReferenceIsProbablyAFraction(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						if (ReferenceIsProbablyRange(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						if (ReferenceIsProbablyPhoneNumber(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
						if (ReferenceIsProbablyPageNumber(referenceToProcess))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether [is solitary format in cluster result] [the specified search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <returns></returns>
		protected bool IsSolitaryFormatInClusterResult(ReferenceSearchResult searchResult)
		{
			// This applies only to a bare reference in a cluster of more than one request: one
			// with no keyword, no decorations and one of the listed categories.
			if (searchResult != null && searchResult.Cluster != null && searchResult.SearchRequest != null && searchResult.Cluster.SearchRequests.Count > 1
				&& !searchResult.ReferenceToFind.HasKeyword() && !searchResult.ReferenceToFind.HasDecorations(true, false) && searchResult.ReferenceToFind.HasCategory(CategoriesThatShouldBeIgnoredIfSolitarySearchFormat))
			{
				var searchRequestsWithSameFormat = searchResult.Cluster.GetSearchRequestsWithReferenceFormat(searchResult.ReferenceToFind, false, false, false, searchResult.SearchRequest.Keyword, StringComparison.OrdinalIgnoreCase);
				// Fewer than two requests with this format and keyword, compared
				// case-insensitively, means the reference does not form a list with its
				// neighbours, so it is invalid.
				if (searchRequestsWithSameFormat == null || searchRequestsWithSameFormat.Count < 2)
				{
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Processes the search result.
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="previousSearchResult">The previous search result.</param>
		/// <param name="ignoreIfInsufficientData">if set to <c>true</c> [ignore if insufficient data].</param>
		/// <param name="validateTarget">if set to <c>true</c> [validate target].</param>
		/// <returns></returns>
		protected bool ProcessSearchResult(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult, bool ignoreIfInsufficientData, bool validateTarget)
		{
			bool isInvalid = false;
			if (searchResult != null)
			{
				Reference referenceToProcess = searchResult.ReferenceToFind;
				// The target path runs only the shared checks above the validateTarget branch. The
				// remaining checks describe how the source sits in the text, so they only make
				// sense for the source.
				if (validateTarget)
				{
					referenceToProcess = searchResult.ReferenceTarget;
				}
				//Should never happen but done for safeguard.
				if (referenceToProcess.RemovedForInconsistency)
				{
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					isInvalid = true;
				}
				// Each check runs only while nothing earlier has marked the result invalid. Every
				// check that fires sets OverallResult to Invalid, so the first one that matches
				// decides the outcome.
				if (!isInvalid && IsProbablyNotAReference(searchResult, referenceToProcess))
				{
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					isInvalid = true;
				}
				//Is not reference since reference is just redundant numbering.
				if (!isInvalid && ReferenceIsRedundantNumbering(referenceToProcess, false))
				{
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					isInvalid = true;
				}
				//Reference is probably an address.
				if (!isInvalid && ReferenceIsProbablyAnAddress(referenceToProcess))
				{
					searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
					isInvalid = true;
				}
				if (!validateTarget)
				{
					if (referenceToProcess.Type == Reference.ReferenceType.TermDefinition)
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					// A source that is itself a node in the hierarchy is a heading or numbering,
					// not a cross reference. It is invalid unless it points at some other,
					// distinct target.
					if (!isInvalid && ReferencesHierarchy.HasReference(referenceToProcess))
					{
						if (searchResult.ReferenceTarget == null || searchResult.ReferenceToFind.Equals(searchResult.ReferenceTarget))
						{
							searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
							isInvalid = true;
						}
					}
					if (IsInvalidSingleLetterResult(searchResult, false))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && ReferenceIsProbablyAClause(referenceToProcess))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && IsInsufficientDirectionsResult(searchResult, referenceToProcess, ignoreIfInsufficientData))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && IsInvalidResultOrPreviousResult(searchResult, previousSearchResult))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && IsSolitaryFormatInClusterResult(searchResult))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && IsReferenceTextInvalidIfFormatNonexistent(searchResult.ReferenceToFind))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && DoesSequenceHaveInvalidText(searchResult, previousSearchResult))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
					if (!isInvalid && DoesReferenceHaveInvalidText(searchResult, previousSearchResult))
					{
						searchResult.OverallResult = ReferenceSearchResult.Result.Invalid;
						isInvalid = true;
					}
				}
			}
			return isInvalid;
		}

		/// <summary>
		/// Determines whether [is reference source invalid] [the specified reference search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="previousSearchResult">The previous search result.</param>
		/// <param name="ignoreIfInsufficientData">if set to <c>true</c> [ignore if insufficient data].</param>
		/// <returns>
		///   <c>true</c> if [is reference source invalid] [the specified reference search result]; otherwise, <c>false</c>.
		/// </returns>
		protected bool IsReferenceSourceInvalid(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult, bool ignoreIfInsufficientData)
		{
			return ProcessSearchResult(searchResult, previousSearchResult, ignoreIfInsufficientData, false);
		}

		/// <summary>
		/// Determines whether [is reference target invalid] [the specified search result].
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="previousSearchResult">The previous search result.</param>
		/// <param name="ignoreIfInsufficientData">if set to <c>true</c> [ignore if insufficient data].</param>
		/// <returns>
		///   <c>true</c> if [is reference target invalid] [the specified search result]; otherwise, <c>false</c>.
		/// </returns>
		protected bool IsReferenceTargetInvalid(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult, bool ignoreIfInsufficientData)
		{
			return ProcessSearchResult(searchResult, previousSearchResult, ignoreIfInsufficientData, true);
		}

		/// <summary>
		/// Removes the trailing punctuation from the token result text if needed.
		/// </summary>
		/// <param name="tokenResult">The token result.</param>
		/// <param name="reference">The reference.</param>
		protected void RemoveTrailingPunctuationFromTokenResultTextIfNeeded(TokenResult tokenResult, Reference reference)
		{
			// This only applies when the reference's own format has no target in the document. A
			// reference whose format exists keeps its text unchanged.
			if (tokenResult != null && reference != null && !TargetFormatExists(reference))
			{
				var originalReferencesWithFormat = ReferencesByFormatInDocument.Get(reference.Number.Format);
				string formatNoTrailingPunctuation = reference.Number.Format;
				int decorationsDetected = 0;
				// Walk the format from its last character backwards, stripping closing enclosing
				// punctuation one character at a time. Stop at the first character that is not
				// closing punctuation. Also stop when the character's pair matches the character
				// at the same depth from the start of the format, because that punctuation is
				// balanced and belongs to the format. For example, "a)" loses its ")", while "(a)"
				// is kept whole because ")" pairs with the leading "(".
				for (int formatIndex = formatNoTrailingPunctuation.Length - 1; formatIndex >= 0; formatIndex--)
				{
					char endPunctuationMatch;
					if (StringHelper.GetEnclosingPunctuationType(formatNoTrailingPunctuation[formatIndex], null) != StringHelper.EnclosingPunctuationType.Ending
						|| (StringHelper.EnclosingPunctuationPairCharacters.TryGetValue(formatNoTrailingPunctuation[formatIndex], out endPunctuationMatch) && decorationsDetected <= (reference.Number.Format.Length - 1) && endPunctuationMatch == reference.Number.Format[decorationsDetected])
						)
					{
						break;
					}
					formatNoTrailingPunctuation = formatNoTrailingPunctuation.RemoveAt(formatIndex);
					decorationsDetected++;
					var referencesWithFormatNoTrailingPunctuation = ReferencesByFormatInDocument.Get(formatNoTrailingPunctuation);
					if (referencesWithFormatNoTrailingPunctuation != null)
					{
						// Accept the shorter format only if the original format is absent from the
						// document, or the stripped format occurs more often. The stripped
						// punctuation is then taken to be sentence punctuation trailing the
						// reference, not part of its numbering.
						if (originalReferencesWithFormat == null || referencesWithFormatNoTrailingPunctuation.Count > originalReferencesWithFormat.Count)
						{
							// Trim exactly as many characters from the end of the displayed text
							// as were stripped from the format. Return at the first shorter format
							// that qualifies, so later, shorter candidates are never tried.
							tokenResult.Text = tokenResult.Text.SubstringSafe(0, tokenResult.Text.Length - decorationsDetected);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Processes the reference search results.
		/// </summary>
		/// <param name="crossReferenceSearchResults">The cross reference search results.</param>
		/// <param name="referenceTypedResults">The reference typed results.</param>
		/// <param name="requestSource">The request source.</param>
		/// <returns></returns>
		/// <remarks>
		/// does not handle reference sequences since sequences are dealt with in callers.
		/// Good place start when trying to track down and debugging reference searching.
		/// All ReferenceSearchResults are analyzed for validity, and for TokenResults that need to be added to the
		/// AnalyzeDocument results.
		/// The returned cache contains anchors to source that don't have a valid target, as well as references
		/// to valid targets, all keyed by the anchor.
		/// </remarks>
		protected ReferencesCache<Reference> ProcessReferenceSearchResults(ReferenceSearchResults crossReferenceSearchResults, ReferenceTypedResults referenceTypedResults, RequestSource requestSource)
		{
			var anchorReferences = new ReferencesCache<Reference>();
			foreach (ReferenceSearchResult searchResult in crossReferenceSearchResults)
			{
				// A result is reported only if it is typed and not invalid. For sequences, only
				// the last request is reported, so a sequence of several references yields at most
				// one result.
				if (searchResult.SearchRequest != null && searchResult.OverallResult != ReferenceSearchResult.Result.Invalid && searchResult.ReferenceToFind != null
					&& searchResult.ReferenceToFind.Typed && (!searchResult.SearchRequest.IsSequence || searchResult.SearchRequest.IsSequenceEnd))
				{
					var anchorReference = searchResult.ReferenceToFind;
					// A sequence end is reported against a container reference that spans the
					// whole sequence. If no container can be built, the end reference itself is
					// the anchor.
					if (searchResult.SearchRequest.IsSequenceEnd)
					{
						Reference sequenceContainerReference = CreateReferenceSequenceContainerReference(searchResult.SearchRequest, true);
						if (sequenceContainerReference != null)
						{
							anchorReference = sequenceContainerReference;
						}
					}
					// A typed source with no target type is marked SourceTyped. This happens
					// before the branches below, so it applies even when nothing is reported.
					if (!searchResult.ReferenceToFind.HasTargetType())
					{
						searchResult.ReferenceToFind.Type = Reference.ReferenceType.SourceTyped;
					}
					Reference.ReferenceType anchorSourceTokenResultType = Reference.ReferenceType.SourceTyped;
					if (anchorReference.HasInvalidFieldCodes())
					{
						anchorSourceTokenResultType = Reference.ReferenceType.SourceTypedWithInvalidFieldCode;
					}
					if (searchResult.TargetFound)
					{
						anchorReference.Tokens.AddCategory(ReferenceSectionManualCategories);
						// Found targets produce no token result here. The cache is keyed by the
						// target, so several anchors pointing at one target collect under the same
						// key.
						anchorReferences.Add(searchResult.ReferenceTarget, anchorReference);
					}
					else if (searchResult.ResultAmbiguous)
					{
						anchorReference.Tokens.AddCategory(ReferenceAmbiguousCategories);
						var tokenResult = CreateTokenResult(anchorReference, null, MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceAmbiguous].GroupNameId, false, (int)anchorSourceTokenResultType, TokenResultSeverity.Warning);
						tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceAmbiguousWebMessage : Resources.ReferenceAmbiguousMessage;
						referenceTypedResults.SectionReferencesAmbiguous.Add(tokenResult);
					}
					else if (searchResult.OverallResult == ReferenceSearchResult.Result.None || searchResult.OverallResult == ReferenceSearchResult.Result.InsufficientDirections)
					{
						anchorReference.Tokens.AddCategory(ReferenceNotFoundManualCategories);
						var tokenResult = CreateTokenResult(anchorReference, null, MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceNotFound].GroupNameId, false, (int)anchorSourceTokenResultType, TokenResultSeverity.Error);
						tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceNotFoundWebMessage : Resources.ReferenceNotFoundMessage;
						// Trailing punctuation is trimmed only in the not-found message, where the
						// text names a target that does not exist.
						RemoveTrailingPunctuationFromTokenResultTextIfNeeded(tokenResult, anchorReference);
						referenceTypedResults.SectionReferencesNotFound.Add(tokenResult);
					}
				}
			}
			return anchorReferences;
		}

		/// <summary>
		/// Trims the lineage.
		/// </summary>
		/// <param name="referenceNodes">The reference nodes.</param>
		/// <param name="includeRoot">if set to <c>true</c> [include root].</param>
		/// <returns></returns>
		protected ReferenceNodes TrimLineage(ReferenceNodes referenceNodes, bool includeRoot = false)
		{
			if (referenceNodes != null)
			{
				//Determine if there is a break in lower values lineage in the collection and start collection
				//from there onwards.  This will eliminate values that wander back into the building hierarchy.
				int referenceNodesEnd = 0;
				// Scan from the deepest node towards the root and keep the list from the first
				// break point found. If the root is reached first, or the scan finishes without a
				// break, the whole list from index 0 is returned.
				for (int referencesIndex = referenceNodes.Count - 1; referencesIndex >= 0; referencesIndex--)
				{
					// With includeRoot false, reaching the root stops the scan and keeps the full
					// list. With includeRoot true, the scan continues past the root.
					if (referenceNodes[referencesIndex].IsRoot && !includeRoot)
					{
						break;
					}
					// Dot numbering such as "1.2" already carries its parents' numbers, so the
					// path can start at that node without repeating its ancestors.
					if (IsDotNumbering(referenceNodes[referencesIndex].Reference))
					{
						referenceNodesEnd = referencesIndex;
						break;
					}
					//A discounted first level keyword such as Table can stop right away.
					if (referenceNodes[referencesIndex].Reference.KeywordIsFirstLevel)
					{
						referenceNodesEnd = referencesIndex;
						break;
					}
					if ((referencesIndex <= referenceNodes.Count - 1) && ((referencesIndex - 1) >= 0))
					{
						var nextReferenceNode = referenceNodes[referencesIndex - 1];
						var previousReferenceNode = referenceNodes[referencesIndex];
						// A cascading pair means the deeper node continues from the node above it,
						// so the lineage is cut at the deeper node.
						if (Reference.IsCascading(nextReferenceNode.Reference, previousReferenceNode.Reference, false, false, true) || Reference.IsCascadingValue(nextReferenceNode.Reference, previousReferenceNode.Reference)) 
						{
							referenceNodesEnd = referencesIndex;
							break;
						}
					}
				}
				// The trimmed list is a new collection. The caller's ReferenceNodes is never
				// modified.
				ReferenceNodes returnReferenceNodes = new ReferenceNodes();
				for (int referenceNodesIndex = referenceNodesEnd; referenceNodesIndex < referenceNodes.Count; referenceNodesIndex++)
				{
					returnReferenceNodes.Add(referenceNodes[referenceNodesIndex]);
				}
				return returnReferenceNodes;
			}
			return null;
		}

		/// <summary>
		/// Gets the lineage as component strings.
		/// </summary>
		/// <param name="referenceNodes">The reference nodes.</param>
		/// <param name="includeRoot">if set to <c>true</c> [include root].</param>
		/// <returns></returns>
		protected List<string> GetLineageAsComponentStrings(ReferenceNodes referenceNodes, bool includeRoot = false)
		{
			List<string> lineageComponents = null;
			if (referenceNodes != null && referenceNodes.Count > 0)
			{
				lineageComponents = new List<string>();
				foreach (var referenceNode in referenceNodes)
				{
					if (referenceNode != null && (!referenceNode.IsRoot || includeRoot))
					{
						lineageComponents.Add(referenceNode.Reference.Description);
					}
				}
			}
			return lineageComponents;
		}

		/// <summary>
		/// Gets the leading reference description.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns></returns>
		protected string GetLeadingReferenceDescription(Reference reference)
		{
			string leadingReferenceDescription = string.Empty;
			if (reference != null)
			{
				var stringBuilderLeadingReferenceDescription = new StringBuilder();
				leadingReferenceDescription = reference.Description;
				// Term definitions, and references without an undecorated number, keep their full
				// description. Other references become the optional keyword, a space and the
				// undecorated number, for example "Section 5".
				if (reference.Type != Reference.ReferenceType.TermDefinition && !String.IsNullOrEmpty(reference.Number.NumberUndecorated))
				{
					if (reference.HasKeyword())
					{
						stringBuilderLeadingReferenceDescription.AppendFormat("{0} ", reference.Keyword);
					}
					stringBuilderLeadingReferenceDescription.Append(reference.Number.NumberUndecorated);
					leadingReferenceDescription = stringBuilderLeadingReferenceDescription.ToString();
				}
			}
			return leadingReferenceDescription;
		}

		/// <summary>
		/// Gets the reference description as enclosed text.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns></returns>
		protected string GetReferenceDescriptionAsEnclosedText(Reference reference)
		{
			string leadingReferenceDescriptionAsEnclosedText = string.Empty;
			if (reference != null)
			{
				var stringBuilderReferenceDescriptionAsEnclosedText = new StringBuilder();
				string text = reference.Number.NumberUndecorated;
				// Term definitions enclose their description and never a keyword. Other references
				// enclose the keyword and the undecorated number, for example "(Section 5)".
				if (reference.Type == Reference.ReferenceType.TermDefinition)
				{
					text = reference.Description;
				}
				// With no text to enclose, the result is an empty string, not "()".
				if (!String.IsNullOrEmpty(text))
				{
					stringBuilderReferenceDescriptionAsEnclosedText.Append("(");
					if (reference.HasKeyword() && reference.Type != Reference.ReferenceType.TermDefinition)
					{
						stringBuilderReferenceDescriptionAsEnclosedText.AppendFormat("{0} ", reference.Keyword);
					}
					stringBuilderReferenceDescriptionAsEnclosedText.Append(text);
					stringBuilderReferenceDescriptionAsEnclosedText.Append(")");
				}
				leadingReferenceDescriptionAsEnclosedText = stringBuilderReferenceDescriptionAsEnclosedText.ToString();
			}
			return leadingReferenceDescriptionAsEnclosedText;
		}

		/// <summary>
		/// Gets the reference description without decorations.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns></returns>
		protected string GetReferenceDescriptionWithoutDecorations(Reference reference)
		{
			string leadingReferenceDescription = string.Empty;
			if (reference != null)
			{
				var stringBuilderLeadingReferenceDescription = new StringBuilder();
				leadingReferenceDescription = reference.Description;
				// Term definitions, and references without an undecorated number, keep their full
				// description. Other references become the optional keyword, a space and the
				// undecorated number, for example "Section 5" for a section whose number is
				// decorated as "5.".
				if (reference.Type != Reference.ReferenceType.TermDefinition && !String.IsNullOrEmpty(reference.Number.NumberUndecorated))
				{
					if (reference.HasKeyword())
					{
						stringBuilderLeadingReferenceDescription.AppendFormat("{0} ", reference.Keyword);
					}
					stringBuilderLeadingReferenceDescription.Append(reference.Number.NumberUndecorated);
					leadingReferenceDescription = stringBuilderLeadingReferenceDescription.ToString();
				}
			}
			return leadingReferenceDescription;
		}

		/// <summary>
		/// Gets the reference target display text.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <param name="displayFullPath">if set to <c>true</c> [display full path].</param>
		/// <param name="lineageOfPath">The lineage of path.</param>
		/// <param name="referenceShouldBeFilteredOut">The reference should be filtered out.</param>
		/// <returns></returns>
		protected string GetReferenceTargetDisplayText(Reference reference, bool displayFullPath, out ReferenceNodes lineageOfPath, Reference.RequirementsMet referenceShouldBeFilteredOut = null)
		{
			string displayText = string.Empty;
			lineageOfPath = null;
			if (reference != null)
			{
				if (!displayFullPath)
				{
					// Without the full path, the text is simply the reference's tokens joined by
					// single spaces.
					displayText = reference.Tokens.GetCombinedText(" ");
				}
				else
				{
					//Need lineage to include skipped section lineage.
					var referenceNodes = reference.Node.GetLineage(true, false, ReferencesHierarchy, null, referenceShouldBeFilteredOut);
					referenceNodes = TrimLineage(referenceNodes);
					lineageOfPath = referenceNodes;
					if (referenceNodes != null)
					{
						var displayTextBuilder = new StringBuilder();
						// A single remaining node uses its full description. Longer paths are
						// built from undecorated keyword and number text.
						if (referenceNodes.Count == 1)
						{
							displayText = referenceNodes[0].Reference.Description;
						}
						else
						{
							int referenceIndex = 0;
							ReferenceNode previousReferenceNode = null;
							foreach (var referenceNode in referenceNodes)
							{
								if (!referenceNode.IsRoot)
								{
									if (referenceIndex == 0)
									{
										displayTextBuilder.Append(GetReferenceDescriptionWithoutDecorations(referenceNode.Reference));
									}
									else
									{
										// A previous root node counts as no previous node, so the
										// first real node after it gets no separator. Roots are
										// also skipped without advancing referenceIndex.
										var hasPreviousReferenceNode = previousReferenceNode != null && !previousReferenceNode.IsRoot;
										var previousReferenceNodeHasKeyword = hasPreviousReferenceNode && previousReferenceNode.Reference.HasKeyword();
										switch (referenceNode.Reference.Type)
										{
											case Reference.ReferenceType.TermDefinition:
												// Term definitions are joined with a space, plus a
												// comma between consecutive definitions. For
												// example, "Section 3" followed by two terms gives
												// "Section 3,  TermA,  TermB", with the comma placed
												// before the space.
												if (hasPreviousReferenceNode && previousReferenceNode.Reference.Type == Reference.ReferenceType.TermDefinition)
												{
													displayTextBuilder.Append(", ");
												}
												displayTextBuilder.Append(" ");
												displayTextBuilder.Append(GetReferenceDescriptionWithoutDecorations(referenceNode.Reference));
												break;
											default:
												// Two keyword nodes in a row are joined with ", ",
												// and any other node is enclosed in parentheses. For
												// example, Article 2 > Section 2.1 > a > i gives
												// "Article 2, Section 2.1(a)(i)".
												if (previousReferenceNodeHasKeyword && referenceNode.Reference.HasKeyword())
												{
													displayTextBuilder.Append(", ");
													displayTextBuilder.Append(GetReferenceDescriptionWithoutDecorations(referenceNode.Reference));
												}
												else
												{
													displayTextBuilder.Append("(");
													displayTextBuilder.Append(GetReferenceDescriptionWithoutDecorations(referenceNode.Reference));
													displayTextBuilder.Append(")");
												}
												break;
										}
									}
									referenceIndex++;
									previousReferenceNode = referenceNode;
								}
							}
							displayText = displayTextBuilder.ToString();
						}	
					}
				}
			}
			return displayText;
		}

		/// <summary>
		/// Gets the reference target display text.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <param name="displayFullPath">if set to <c>true</c> [display full path].</param>
		/// <returns></returns>
		protected string GetReferenceTargetDisplayText(Reference reference, bool displayFullPath)
		{
			ReferenceNodes lineageOfPath = null;
			return GetReferenceTargetDisplayText(reference, displayFullPath, out lineageOfPath);
		}
		
		/// <summary>
		/// Sets the token result display text.
		/// </summary>
		/// <param name="tokenResult">The token result.</param>
		/// <param name="reference">The reference.</param>
		/// <param name="referenceTarget">The reference target.</param>
		/// <returns>true if success, false otherwise</returns>
		protected bool SetTokenResultDisplayText(TokenResult tokenResult, Reference reference, Reference referenceTarget)
		{
			bool success = false;
			bool displayFullPath = false;
			if (tokenResult != null)
			{
				displayFullPath = true;
				// The number 500 is passed straight to GetReferenceDescription as its third
				// argument.
				var referenceDescription = GetReferenceDescription(reference, referenceTarget, 500);
				// With no description, only the short token text is shown, not the full path.
				if (referenceDescription == null || referenceDescription.Count == 0)
				{
					tokenResult.Text = GetReferenceTargetDisplayText(referenceTarget, false);
				}
				else
				{
					// The token result must have at least one text source. The description tokens
					// are added to the first one so they are part of the result.
					tokenResult.TextSources[0].Tokens.AddRange(referenceDescription);
					var referenceTargetDescriptionText = referenceDescription.GetCombinedText(" ");
					var referenceTargetDisplayText = GetReferenceTargetDisplayText(referenceTarget, displayFullPath);
					// For example, a path of "Section 4(b)" and a description of "Payment Terms"
					// give "Section 4(b)   Payment Terms", using the three-space spacer.
					tokenResult.Text = String.Format("{0}{1}{2}", referenceTargetDisplayText, ReferenceTargetDescriptionSpacerText, referenceTargetDescriptionText);
				}
				success = true;
			}
			return success;
		}
		
		/// <summary>
		/// Creates the token result.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <param name="referenceTarget">The reference target.</param>
		/// <param name="groupName">The group name.</param>
		/// <param name="isAnchor">if set to <c>true</c> [is anchor].</param>
		/// <param name="referenceType">Type of the reference.</param>
		/// <param name="severity">The severity.</param>
		/// <returns>A <see cref="TokenResult"/> value.</returns>
		protected TokenResult CreateTokenResult(Reference reference, Reference referenceTarget, string groupName, bool isAnchor, int referenceType, TokenResultSeverity severity = TokenResultSeverity.None)
		{
			// A non-anchor result highlights the source's refined tokens and shows their text. An
			// anchor result highlights the target's tokens and shows its full path and
			// description, so referenceTarget must not be null when isAnchor is true.
			TokenResult tokenResult = !isAnchor ? new TokenResult(new List<IToken>(reference.TokensRefined), groupName) : new TokenResult(new List<IToken>(referenceTarget.TokensRefined), groupName);
			tokenResult.Severity = severity;
			// Only the first text source is marked as the anchor.
			tokenResult.TextSources[0].Anchor = isAnchor;
			tokenResult.Type = referenceType;
			if (!isAnchor)
			{
				tokenResult.Text = GetReferenceTargetDisplayText(reference, false);
			}
			else
			{
				SetTokenResultDisplayText(tokenResult, reference, referenceTarget);
			}
			return tokenResult;
		}

		/// <summary>
		/// Creates the numbering token result.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <param name="groupName">The group name.</param>
		/// <param name="referenceType">Type of the reference.</param>
		/// <param name="severity">The severity.</param>
		/// <returns>A <see cref="TokenResult"/> value.</returns>
		protected TokenResult CreateNumberingTokenResult(Reference reference, string groupName, int referenceType, TokenResultSeverity severity)
		{
			// Numbering results are always non-anchor, so only the reference's own token text is
			// shown and no target is needed.
			return CreateTokenResult(reference, null, groupName, false, referenceType, severity);
		}

		/// <summary>
		/// Gets the type of the reference target.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns></returns>
		public static Reference.ReferenceType GetReferenceTargetType(Reference reference)
		{
			if (reference != null)
			{
				return reference.Type;
			}
			// A null reference maps to Unknown rather than throwing.
			return Reference.ReferenceType.Unknown;
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Sets the section reference typed token result warnings.
		/// </summary>
		/// <param name="tokenResult">The token result.</param>
		/// <param name="requestSource">The request source.</param>
		/// <param name="referenceSource">The reference source.</param>
		/// <param name="referenceTarget">The reference target.</param>
		/// <param name="severity">The severity.</param>
		protected void SetSectionReferenceTypedTokenResultWarnings(TokenResult tokenResult, RequestSource requestSource, Reference referenceSource, Reference referenceTarget, TokenResultSeverity severity)
		{
			if (referenceSource != null && referenceTarget != null && tokenResult != null && referenceSource.Typed)
			{
				// Severity and message are set only for a typed source with both a target and a
				// token result; otherwise the token result is left unchanged. The message differs
				// depending on whether the target is typed or automatic.
				tokenResult.Severity = severity;
				if (referenceTarget.Typed)
				{
					tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceSectionTypedTargetTypedWebMessage : Resources.ReferenceSectionTypedTargetTypedMessage;
				}
				else
				{
					tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceSectionTypedTargetAutoWebMessage : Resources.ReferenceSectionTypedTargetAutoMessage;
				}
			} 
		}

		#endregion
	}
}
