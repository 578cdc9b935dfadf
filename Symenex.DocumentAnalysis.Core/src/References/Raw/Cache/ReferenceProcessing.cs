/*
 * Turns reference wording into navigation hints and tracks, for each reference, the instructions
 * used to find its target. ReferenceCompass looks a token's text up in the shared
 * MicroDictionaries keyword sets. From the matches it builds a ReferenceNavigation holding
 * direction, distance, keywords and a child relationship. ReferenceSearchRequest carries one
 * reference's search state: keyword, directions, context path, range and sequence flags, and the
 * comparison result. ReferenceSearchRequests groups the requests of one ReferenceCluster and
 * spreads information across them, walking forward when handing out navigation and backward when
 * handing out context paths.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region "ReferenceCompass"

	public static class ReferenceCompass
	{
		#region "Methods"

		/// <summary>
		/// Checks the proximity sets in the order here, near, far and returns the first hit, so a
		/// word in several sets gets the closest distance: here gives Sentence, near gives
		/// Paragraph and far gives Page. A null or empty keyword, or one found in no set, yields
		/// None.
		/// </summary>
		public static ReferenceNavigation.Distance GetDistanceFromKeyword(string keyword, bool removePluralAndPossessive = true)
		{
			ReferenceNavigation.Distance returnValue = ReferenceNavigation.Distance.None;
			if (!string.IsNullOrEmpty(keyword))
			{
				string wordToProcess = keyword;
				if (removePluralAndPossessive) wordToProcess = NaturalWordHelper.RemovePluralAndPossessive(keyword);
				if (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceProximityHereKeywords, wordToProcess))
				{
					returnValue = ReferenceNavigation.Distance.Sentence;
				}
				else if (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceProximityNearKeywords, wordToProcess))
				{
					returnValue = ReferenceNavigation.Distance.Paragraph;
				}
				else if (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceProximityFarKeywords, wordToProcess))
				{
					returnValue = ReferenceNavigation.Distance.Page;
				}
			}
			return(returnValue);
		}

		/// <summary>
		/// Builds navigation from one token; a null token or one already tagged as a reference
		/// clause gives an empty navigation. Above wins over current location, which wins over
		/// below. Only near and far proximity are checked here, so here-words set no distance. With
		/// getAsKeyword the token text as written is stored as a keyword instead of a distance
		/// being set.
		/// </summary>
		public static ReferenceNavigation GetDirections(this ISequentialToken token, bool getAsKeyword, bool removePluralAndPossessive)
		{
			ReferenceNavigation returnValue = new ReferenceNavigation();
			if ((token != null) && (!token.HasCategory("ReferenceClause")))
			{
				string wordToProcess = token.Text;
				// Stripping plural and possessive forms lets inflected words match the dictionary
				// entries; callers that want the raw form pass false.
				if (removePluralAndPossessive) wordToProcess = NaturalWordHelper.RemovePluralAndPossessive(token.Text);
				if (MicroDictionaries.Shared.ReferenceDirectionIndependentAboveKeywords.Contains(wordToProcess) || MicroDictionaries.Shared.ReferenceDirectionDependentAboveKeywords.Contains(wordToProcess))
				{
					returnValue.SetDirection(ReferenceNavigation.Direction.Above, false);
				}
				else if (MicroDictionaries.Shared.ReferenceDirectionCurrentKeywords.Contains(wordToProcess))
				{
					returnValue.SetDirection(ReferenceNavigation.Direction.CurrentLocation, false);
				}
				else if ((MicroDictionaries.Shared.ReferenceDirectionIndependentBelowKeywords.Contains(wordToProcess)) || (MicroDictionaries.Shared.ReferenceDirectionDependentBelowKeywords.Contains(wordToProcess)))
				{
					returnValue.SetDirection(ReferenceNavigation.Direction.Below, false);
				}
				if (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceProximityNearKeywords, wordToProcess))
				{
					if (getAsKeyword)
					{
						returnValue.AddKeyword(token.Text);
					}
					else
					{
						returnValue.SetDistance(ReferenceNavigation.Distance.Paragraph, false);
					}
				}
				else if (ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceProximityFarKeywords, wordToProcess))
				{
					if (getAsKeyword)
					{
						returnValue.AddKeyword(token.Text);
					}
					else
					{
						returnValue.SetDistance(ReferenceNavigation.Distance.Page, false);
					}
				}
				// All three conditions are needed: the unstripped text is a child keyword, the
				// token is tagged as a cluster conjunction or separator, and the next token
				// carries one of the categories Reference lists as following a relationship.
				if ((MicroDictionaries.Shared.ReferenceRelativeChildKeywords.Contains(token.Text)) && (token.HasCategory("ReferenceClusterConjunctionKeyword", "ReferenceClusterSeparatorKeyword")) && (token.Next != null) && (token.Next.HasCategory(Reference.ReferenceRelationshipFollowingCategories)))
				{
					returnValue.ReferenceRelationship = ReferenceNavigation.Relationship.Child;
				}
			}
			return (returnValue);
		}

		/// <summary>
		/// Reads the token both as written and with plural and possessive stripped, and merges the
		/// stripped reading into the raw one. That result is then merged into currentDirections.
		/// When currentDirections is null the new navigation is returned instead, and a null token
		/// returns currentDirections unchanged, possibly null.
		/// </summary>
		public static ReferenceNavigation GetDirections(this ISequentialToken token, ReferenceNavigation currentDirections, bool getAsKeyword)
		{
			if (token != null)
			{
				ReferenceNavigation primaryDirection = token.GetDirections(getAsKeyword, false);
				ReferenceNavigation secondaryDirection = token.GetDirections(getAsKeyword, true);
				primaryDirection.UpdateDirections(secondaryDirection, false);
				if (currentDirections == null)
				{
					currentDirections = primaryDirection;
				}
				else
				{
					currentDirections.UpdateDirections(primaryDirection, false);
				}
			}
			return (currentDirections);
		}

		/// <summary>
		/// Accumulates the directions of every token into one navigation. The inner call's return
		/// value can be ignored because returnValue is never null, so each token updates that same
		/// instance in place.
		/// </summary>
		public static ReferenceNavigation GetDirections(this List<ISequentialTokenPlus> tokens, bool getAsKeyword)
		{
			ReferenceNavigation returnValue = new ReferenceNavigation();
			if (tokens != null)
			{
				foreach (ISequentialTokenPlus token in tokens)
				{
					token.GetDirections(returnValue, getAsKeyword);
				}
			}
			return(returnValue);
		}


		#endregion
	}

	#endregion
	#region "class ReferenceSearchRequest"

	[DebuggerDisplay("{ReferenceToFind.Description} {Type} {Directions} {Result}")]
	public class ReferenceSearchRequest
	{
		#region "Embedded Classes and Enumerations"

		public enum SearchType
		{
			None = 0,
			PreviousAsParent = 1,
			ContextPath = 2,
			Directions = 3
		}

		#endregion
		#region "Constants, local variables and other declarations"

		/// <summary>
		/// Sentinel keyword that HasKeyword treats the same as having no keyword.
		/// </summary>
		public const string KeywordNone = "None";
		private ReferenceNavigation _directions = null;
		private References _contextPath = null;

		private List<ReferenceSearchRequest> _searchRequestSequence = null;

		#endregion
		#region "Properties"

		public string Keyword
		{
			get;
			set;
		}

		/// <summary>
		/// Directions, ContextPath and SearchRequestSequence are created on first read, so these
		/// getters never return null; assigning null just makes the next read create a fresh empty
		/// instance.
		/// </summary>
		public ReferenceNavigation Directions
		{
			get { return _directions ?? (_directions = new ReferenceNavigation()); }
			set { _directions = value; }
		}

		public References ContextPath
		{
			get { return _contextPath ?? (_contextPath = new References()); }
			set { _contextPath = value; }
		}

		public bool DirectionsInherited
		{
			get;
			set;
		}

		public int ElementIndex
		{
			get;
			set;
		}

		public List<ReferenceSearchRequest> SearchRequestSequence
		{
			get { return _searchRequestSequence ?? (_searchRequestSequence = new List<ReferenceSearchRequest>()); }
			set { _searchRequestSequence = value; }
		}

		public bool IsRange
		{
			get { return (IsRangeStart || IsRangeEnd); }
		}

		public bool IsRangeEnd
		{
			get;
			set;
		}

		public bool IsRangeStart
		{
			get;
			set;
		}

		public bool IsSequence
		{
			get;
			set;
		}

		public bool IsSequenceEnd
		{
			get;
			set;
		}

		public bool IsSequenceStart
		{
			get;
			set;
		}

		public Reference ReferenceToFind
		{
			get;
			set;
		}

		public Reference ReferenceTarget
		{
			get;
			set;
		}

		public SearchType Type
		{
			get;
			set;
		}

		public bool PreviousRequestHasSufficientDirections
		{
			get;
			set;
		}

		public Reference.ComparisonResult Result
		{
			get;
			set;
		}

		#endregion
		#region "Constructors"

		/// <summary>
		/// The reference to find is required, so null is rejected at construction.
		/// </summary>
		public ReferenceSearchRequest (Reference reference)
		{
			if (reference == null) throw new ArgumentNullException();
			ReferenceToFind = reference;
		}

		#endregion
		#region "Methods"

		/// <summary>
		/// An empty keyword leaves both Keyword and Type untouched; a real one switches the request
		/// to a directions search.
		/// </summary>
		public void SetKeywordForSearch(string keyword)
		{
			if (!string.IsNullOrEmpty(keyword))
			{
				Keyword = keyword;
				Type = SearchType.Directions;
			}
		}

		/// <summary>
		/// Clears the context path, the sequence and the inherited flag, but keeps Directions,
		/// Keyword and Type.
		/// </summary>
		public void ResetDirections()
		{
			ContextPath.Clear();
			SearchRequestSequence.Clear();
			DirectionsInherited = false;
		}

		/// <summary>
		/// Directions are taken only by a standalone request or by the last member of a sequence.
		/// The reference must also have a cluster and must not be followed there by another
		/// reference or clause. Returns what UpdateDirections reports, or false when the update is
		/// skipped.
		/// </summary>
		public bool UpdateDirectionsForSearch(ReferenceNavigation directions, bool updateOnlyIfNoneExists)
		{
			if ((directions != null) && (!IsSequence || IsSequenceEnd) && (ReferenceToFind != null) && (ReferenceToFind.Cluster != null) && (!ReferenceToFind.Cluster.IsReferenceFollowedByReferenceOrClause(ReferenceToFind)))
			{
				return (Directions.UpdateDirections(directions, updateOnlyIfNoneExists));
			}
			return (false);
		}

		public void UpdateKeywordsForSearch(ReferenceNavigation directions)
		{
			if (directions != null)
			{
				Directions.UpdateKeywords(directions);
			}
		}

		/// <summary>
		/// Appends one reference to the end of the context path.
		/// </summary>
		public void SetParentForSearch(Reference reference)
		{
			if (reference != null)
			{
				ContextPath.Add(reference);
				Type = SearchType.ContextPath;
			}
		}

		/// <summary>
		/// Inserts the given path before the existing entries, so it sits ahead of any parent added
		/// earlier; a null or empty list changes nothing.
		/// </summary>
		public void SetContextPathForSearch(References references)
		{
			if ((references != null) && (references.Count > 0))
			{
				ContextPath.InsertRange(0, references);
				Type = SearchType.ContextPath;
			}
		}

		/// <summary>
		/// Compares the keyword with plural and possessive forms stripped; the None sentinel counts
		/// as absent, and a null set accepts any other keyword.
		/// </summary>
		public bool HasKeyword(HashSet<string> acceptableTargetKeywords = null)
		{
			string wordToProcess = NaturalWordHelper.RemovePluralAndPossessive(Keyword);
			if (!string.IsNullOrEmpty(wordToProcess) && (wordToProcess != KeywordNone))
			{
				if ((acceptableTargetKeywords == null) || (acceptableTargetKeywords.Contains(wordToProcess)))
				{
					return(true);
				}
			}
			return(false);
		}

		/// <summary>
		/// Checks sources of guidance in this order: an acceptable keyword (if includeKeyword),
		/// then a previous-as-parent request whose predecessor had enough directions, then
		/// sufficient directions, then a context path (if includeContextPath). Sufficient
		/// directions with a Child relationship count only when includeContextPath is set and the
		/// context path is not empty.
		/// </summary>
		public bool HasCompleteInstructionSet(HashSet<string> acceptableTargetKeywords, bool includeKeyword, bool includeContextPath)
		{
			if (includeKeyword && HasKeyword(acceptableTargetKeywords))
			{
				return(true);
			}
			else if ((Type == SearchType.PreviousAsParent) && (PreviousRequestHasSufficientDirections))
			{
				return(true);
			}
			else if ((Directions != null) && (Directions.HasSufficientDirections()))
			{
				if ((Directions.ReferenceRelationship != ReferenceNavigation.Relationship.Child) || (includeContextPath && (ContextPath.Count > 0)))
				{
					return(true);
				}
			}
			else if ((includeContextPath) && (ContextPath.Count > 0))
			{
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// True for a directions search that asks for a child relationship but has an empty context
		/// path.
		/// </summary>
		public bool HasIncompleteRelationship()
		{
			if ((Type == SearchType.Directions) && (Directions.ReferenceRelationship == ReferenceNavigation.Relationship.Child) && (ContextPath.Count == 0))
			{
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Sequence members are never reported as insufficient. Any other request is insufficient
		/// when it has no search type and no directions, or an incomplete child relationship.
		/// </summary>
		public bool HasInsufficientInformationForSearch()
		{
			if (!IsSequence)
			{
				if (((Type == SearchType.None) && (Directions.HasNoDirections())) || (HasIncompleteRelationship()))
				{
					return(true);
				}
			}
			return(false);
		}

		public override string ToString()
		{
			StringBuilder values = new StringBuilder();
			// Relies on ReferenceToFind being set, which the constructor ensures unless the
			// property is later set to null.
			values.AppendFormat("{0}={1}", ReferenceToFind.Description, Result);
			return(values.ToString());
		}

		#endregion
	}

	#endregion
	#region "class ReferenceSearchRequests"

	/// <summary>
	/// List of the search requests belonging to one reference cluster, which the constructor
	/// requires.
	/// </summary>
	public class ReferenceSearchRequests : List<ReferenceSearchRequest>
	{
		#region "Constants, local variables and other declarations"

		#endregion
		#region "Properties"

		public ReferenceCluster Cluster
		{
			get;
			set;
		}

		#endregion
		#region "Constructors"

		public ReferenceSearchRequests(ReferenceCluster referenceCluster)
			: base()
		{
			if (referenceCluster == null) throw new ArgumentNullException("referenceCluster");
			Cluster = referenceCluster;
		}

		#endregion
		#region "Methods"

		/// <summary>
		/// Offers the navigation to requests before indexLimit (exclusive), filling only the
		/// directions they lack. A request that accepted them is marked inherited when it sits more
		/// than one element before elementIndex. With elementIndex 5, a request at 3 is inherited
		/// and one at 4 is not. Requests with no search type become directions searches.
		/// </summary>
		public void UpdateSearchRequests(ReferenceNavigation navigation, int elementIndex, HashSet<string> acceptableTargetKeywords, int indexLimit = int.MaxValue)
		{
			for (int loop = 0; loop < this.Count; loop++)
			{
				if (loop >= indexLimit) break;
				ReferenceSearchRequest request = this[loop];
				if (request != null)
				{
					if (request.UpdateDirectionsForSearch(navigation, true))
					{
						if (request.ElementIndex < (elementIndex - 1))
						{
							request.DirectionsInherited = true;
						}
						if (request.Type == ReferenceSearchRequest.SearchType.None)
						{
							request.Type = ReferenceSearchRequest.SearchType.Directions;
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the reference providing the path requires a keyword and the request has an
		/// acceptable keyword of its own.
		/// </summary>
		protected bool ContextPathParentAndChildHaveTargetKeywords(Reference referenceProvidingPath, ReferenceSearchRequest searchRequest, HashSet<string> acceptableTargetKeywords)
		{
			if ((referenceProvidingPath != null) && (searchRequest != null) && (referenceProvidingPath.KeywordIsRequired) && (searchRequest.HasKeyword(acceptableTargetKeywords)))
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// True when any reference on the request's context path was already given a path earlier
		/// in the same backward pass.
		/// </summary>
		protected bool ContextPathHasInheritedReference(ReferenceSearchRequest searchRequest, HashSet<Reference> inheritedReferences)
		{
			if ((searchRequest != null) && (inheritedReferences != null) && (searchRequest.ContextPath.Count > 0))
			{
				foreach (Reference reference in searchRequest.ContextPath)
				{
					if (inheritedReferences.Contains(reference))
					{
						return(true);
					} 
				}
			}
			return(false);
		}

		/// <summary>
		/// Walks backward from indexLimit, here inclusive and clamped to the last index; an empty
		/// list or a negative limit does nothing. A request gets the path when it lacks a complete
		/// instruction set (keywords ignored), depends on a reference that already got it, or
		/// shares target keywords with the provider. Walking backward records later requests before
		/// the earlier ones whose context paths point at them.
		/// </summary>
		public void UpdateSearchRequests(Reference referenceProvidingPath, References referenceContextPath, HashSet<string> acceptableTargetKeywords, int indexLimit = int.MaxValue)
		{
			int resolvedIndexLimit = indexLimit;
			if (resolvedIndexLimit > (this.Count - 1)) resolvedIndexLimit = this.Count - 1;
			HashSet<Reference> inheritedReferences = new HashSet<Reference>();
			for (int loop = resolvedIndexLimit; loop >= 0; loop--)
			{
				ReferenceSearchRequest request = this[loop];
				if (request != null)
				{
					if ((!request.HasCompleteInstructionSet(acceptableTargetKeywords, false, true)) || (ContextPathHasInheritedReference(request, inheritedReferences)) || (ContextPathParentAndChildHaveTargetKeywords(referenceProvidingPath, request, acceptableTargetKeywords)))
					{
						// The keyword is left out of the format comparison unless the provider
						// actually has the request's keyword.
						bool ignoreKeyword = ((referenceProvidingPath == null) || (!referenceProvidingPath.HasKeyword(request.Keyword, false, StringComparison.OrdinalIgnoreCase)));
						// The path is withheld only when the provider matches the target in both
						// format and primitive format; a null provider always hands it on.
						if ((referenceProvidingPath == null) || (!referenceProvidingPath.HasSameFormat(request.ReferenceToFind, ignoreKeyword, false, StringComparison.OrdinalIgnoreCase)) || !referenceProvidingPath.HasSamePrimitiveFormat(request.ReferenceToFind, ignoreKeyword, false, false, StringComparison.OrdinalIgnoreCase))
						{
							request.SetContextPathForSearch(referenceContextPath);
							inheritedReferences.Add(request.ReferenceToFind);
						}
					}
				}
			}
		}

		public override string ToString()
		{
			StringBuilder values = new StringBuilder();
			foreach (ReferenceSearchRequest request in this)
			{
				if (values.Length > 0)
				{
					values.Append(" | ");
				}
				values.AppendFormat("{0}", request);
			}
			return(values.ToString());
		}

		/// <summary>
		/// Returns null for an empty list instead of throwing.
		/// </summary>
		public ReferenceSearchRequest GetLastSearchRequest()
		{
			if (this.Count > 0)
			{
				return(this[this.Count - 1]);
			}
			return(null);
		}

		/// <summary>
		/// Negative or out-of-range indexes give null instead of an exception.
		/// </summary>
		public ReferenceSearchRequest GetSearchRequestAt(int index)
		{
			if ((this.Count > 0) && (index >= 0) && (index < this.Count))
			{
				return(this[index]);
			}
			return(null);
		}

		#endregion
	}

	#endregion
}
