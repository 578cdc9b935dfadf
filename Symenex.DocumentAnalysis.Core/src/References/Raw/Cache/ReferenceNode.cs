#region using
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;
using Symenex.Common;
#endregion
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	[DebuggerDisplay("{Reference.Keyword} {Reference.DescriptionFromTokens} {Reference.Number.Format}")]
	public class ReferenceNode
	{
		#region public
		#region constants
		/// <summary>
		/// Root reference node's keyword.
		/// </summary>
		public const string RootKeyword = "Root";
		/// <summary>
		/// Root reference node's type.
		/// </summary>
		public const string RootType = "Root";
		/// <summary>
		/// Root reference node's id.
		/// </summary>
		public const int RootId = -1;
		/// <summary>
		/// Root reference node's level.
		/// </summary>
		public const int RootLevel = -1;
		#endregion
		#region data
		/// <summary>
		/// This field is created lazily, so reading CascadingNumberingFormats never returns null,
		/// but assigning null through the setter is allowed.
		/// </summary>
		private HashSet<string> _cascadingNumberingFormats;
		#endregion
		#region properties - public
		/// <summary>Holds
		/// List of child (not necessarily consecutive) numbering formats 
		/// that cascade to children one level down, and that children 
		/// are in effect instances of their parent that are incremented.
		/// </summary>
		/// <returns>List of child numbering formats.</returns>
		public HashSet<string> CascadingNumberingFormats
		{
			get { return _cascadingNumberingFormats ?? (_cascadingNumberingFormats = new HashSet<string>()); }
			set { _cascadingNumberingFormats = value; }
		}
		private SortedList<int, ReferenceNode> _children;
		/// <summary>
		/// Children of the current node referenced by respective node ids.
		/// </summary>
		/// <returns>Children of the calling node.</returns>
		protected SortedList<int, ReferenceNode> Children
		{
			get { return _children ?? (_children = new SortedList<int, ReferenceNode>()); }
			set { _children = value; } 
		}
		/// <summary>
		/// Number of children of the calling node.
		/// </summary>
		/// <returns>Count of children of the callign node.</returns>
		public int ChildCount
		{
			get { return Children.Count; }
		}
		private ReferenceNodesByFormat _childrenByFormat;
		public ReferenceNodesByFormat ChildrenByFormat
		{
			get { return _childrenByFormat ?? (_childrenByFormat = new ReferenceNodesByFormat()); }
			set { _childrenByFormat = value; }
		}
		public bool HasCascadingChildFormats
		{
			get { return CascadingNumberingFormats.Count > 0; }
		}
		protected ReferenceToReferenceNodeMap ReferenceToNodeMap { get; set; }
		protected ReferenceFormatsByLevel ReferenceFormatsByLevel { get; set; }
		protected ReferencesById References { get; set; }
		/// <summary>
		/// This property is static and is replaced whenever a root is created, so all nodes share
		/// the most recent root's nested index.
		/// </summary>
		protected static ReferencesNested ReferencesNested { get; set; }
		/// <summary>
		/// This property is static and shared. It is reset only by CreateRootReferenceNode, so
		/// shifts recorded during one tree's reconciliation persist until the next root is created.
		/// </summary>
		private static ReferenceFormatParentFormats ReferenceFormatsShifted { get; set; }
		/// <summary>
		/// Level of the calling node.
		/// </summary>
		/// <returns>Level of the calling node.</returns>
		public int Level
		{
			get { return Reference.Level; }
		}

		/// <summary>
		/// Level delta between the parent and child.
		/// </summary>
		/// <returns>Level delta.</returns>
		public int LevelDelta
		{
			// A positive delta means the node sits deeper in the tree than its reference level,
			// and a negative delta means it sits shallower. For example, a level-0 reference three
			// parents below the root has LevelForHierarchy 2, giving +2.
			get { return LevelForHierarchy - Level; }
		}
		public int LevelForHierarchy
		{
			get
			{
				if (Parent != null)
				{
					// Each ancestor adds one, and the topmost node, with no parent, is -1. A
					// direct child of the root is therefore at 0.
					return Parent.LevelForHierarchy + 1;
				}
				return -1;
			}
		}

		/// <summary>
		/// Parent of the calling node.
		/// </summary>
		/// <returns>Parent of the calling node.</returns>
		public ReferenceNode Parent { get; protected set; }
		/// <summary>
		/// Whether or not the calling node is the root node. 
		/// Root node's have an id of <see cref="RootId"/> and level of <see cref="RootLevel"/>.
		/// </summary>
		/// <returns>True, if root node; falses otherwise.</returns>
		public bool IsRoot
		{
			get
			{
				// Being the root depends only on the reference level equalling -1, not on the
				// parent being null.
				if (Level == RootLevel)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Id of the calling node.
		/// </summary>
		/// <returns>Id of the calling node</returns>
		public int Id
		{
			get
			{
				if (!IsRoot)
				{
					return Reference.Id;
				}
				return RootId;
			}
		}
		/// <summary>
		/// Reference contained by the calling node.
		/// </summary>
		/// <returns>Reference contained by the calling node.</returns>
		public Reference Reference { get; protected set; }
		#endregion
		#endregion
		#region protected
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="level">Level of reference node.</param>
		protected ReferenceNode(int level)
		{
			// The root holds a reference created for the given level and linked back to this node.
			Reference = Reference.CreateRootReference(level, this);
		}
		#endregion
		#region public
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="reference">Reference of reference node.</param>
		public ReferenceNode(Reference reference)
		{
			if(reference == null)
			{
				// Every non-root node must carry a reference. Id, Level and IsRoot all read it.
				throw new ArgumentNullException();
			}
			Reference = reference;
		}
		#region methods
		protected void CreateReferenceMaps(HashSet<string> nestedKeywords)
		{
			ReferenceToNodeMap = new ReferenceToReferenceNodeMap();
			ReferenceFormatsByLevel = new ReferenceFormatsByLevel();
			References = new ReferencesById();
			// The nested-keyword map is stored in a static property, so creating a root replaces
			// it for every existing node.
			ReferencesNested = new ReferencesNested(nestedKeywords);
		}

		private void CreateReferenceTrackers()
		{
			ReferenceFormatsShifted = new ReferenceFormatParentFormats();
		}
		public static ReferenceNode CreateRootReferenceNode(HashSet<string> nestedKeywords)
		{
			// A root node must be created through this method so its maps and the shared shift
			// tracker are initialised. Nodes built with the public constructor have null maps.
			var root = new ReferenceNode(RootLevel);
			root.CreateReferenceMaps(nestedKeywords);
			root.CreateReferenceTrackers();
			return root;
		}

		/// <summary>
		/// Adds child to calling reference node.
		/// </summary>
		/// <param name="referenceNode">Child to add to calling reference node.</param>
		/// <returns>True, if reference node child successfully added; false, otherwise.</returns>
		public bool AddChild(ReferenceNode referenceNode)
		{
			var added = false;

			if (referenceNode != null)
			{
				var referenceToAdd = referenceNode.Reference;
				// Children are keyed by reference id, so a second node with the same id is ignored
				// and AddChild returns false. Sorted keys mean the Children order is document
				// order by id.
				if (Children.ContainsKey(referenceToAdd.Id) == false)
				{
					//The parent was not being properly cleared when not added.
					//We need to remember the previous parent to re-instate it
					//if the current reference node's id is smaller that the
					//new parent.
					var previousParent = referenceNode.Parent;
					// The parent is set before the id check, because Id and IsRoot on this node
					// are read through the reference, and the check must see the assignment undone
					// when it fails.
					referenceNode.Parent = this;
					//The id of the current reference node is higher than the node we are trying to set it to.
					//That is not allowed.
					if (Id > referenceNode.Id)
					{
						referenceNode.Parent = previousParent;
					}
					else
					{
						Children.Add(referenceToAdd.Id, referenceNode);
						ChildrenByFormat.Add(referenceNode);
						// The child takes over the type this node passes on. The update must
						// follow the insertion so the child is already in the sorted list.
						referenceToAdd.UpdateInheritedType(Reference.TypeToPassOn, true);
						//Some numbered text may have expanded into inline
						//references, but the occurance of the first of these
						//still has limited children.
						if(Reference.InlineLeader && !referenceToAdd.Inline)
						{
							Reference.InlineButTreatedAsOutline = true;
						}
						added = true;
					}
				}
			}
			return added;
		}
		/// <summary>
		/// Adds children to the calling reference node.
		/// </summary>
		/// <param name="referenceNodes">Child reference nodes. </param>
		public void AddChildren(ReferenceNodes referenceNodes)
		{
			if (referenceNodes != null)
			{
				foreach (var node in referenceNodes)
				{
					AddChild(node);
				}
			}
		}

		/// <summary>
		/// Adds children to calling node.
		/// </summary>
		/// <param name="referenceNodes">Children to add to calling node.</param>
		public void AddChildren(IList<ReferenceNode> referenceNodes)
		{
			if (referenceNodes != null)
			{
				foreach (var node in referenceNodes)
				{
					AddChild(node);
				}
			}
		}

		/// <summary>
		/// Removes child from the caller.
		/// </summary>
		/// <param name="referenceNode">Child to remove.</param>
		/// <returns>True, if removed; false, otherwise.</returns>
		public bool RemoveChild(ReferenceNode referenceNode)
		{
			var removed = false;
			if (referenceNode != null)
			{
				if (Children.ContainsKey(referenceNode.Id))
				{
					Children.Remove(referenceNode.Id);
					ChildrenByFormat.Remove(referenceNode);
					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// Removes children from the caller.
		/// </summary>
		/// <param name="referenceNodes">Children to remove.</param>
		public void RemoveChildren(ReferenceNodes referenceNodes)
		{
			if (referenceNodes != null)
			{
				foreach(var node in referenceNodes)
				{
					RemoveChild(node);
				}
			}
		}
		
		/// <summary>
		/// Removes children from the caller.
		/// </summary>
		/// <param name="referenceNodes">Children to remove.</param>
		public void RemoveChildren(IList<ReferenceNode> referenceNodes)
		{
			if (referenceNodes != null)
			{
				foreach(var node in referenceNodes)
				{
					RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Removes all children from the caller.
		/// </summary>
		public void RemoveChildren()
		{
			// A copy is taken before removing, because RemoveChild changes Children.
			var childrenToRemove = Children.Values.ToList();
			RemoveChildren(childrenToRemove);
			ChildrenByFormat.Clear();
		}

		/// <summary>
		/// Gets reference contained in the reference node.
		/// </summary>
		/// <param name="referenceNode">Reference node containing reference to obtain.</param>
		/// <returns>Reference contained in the reference node.</returns>
		public static Reference GetReference(ReferenceNode referenceNode)
		{
			if (referenceNode != null)
			{
				return referenceNode.Reference;
			}
			return null;
		}

		/// <summary>
		/// Gets the reference node root.
		/// </summary>
		/// <param name="referenceNode">Reference node for which to get the root node of the branch in which it exists.</param>
		/// <returns>The reference node root.</returns>
		public ReferenceNode GetRoot(ReferenceNode referenceNode)
		{
			var root = referenceNode;
			while (root != null && root.IsRoot == false)
			{
				root = root.Parent;
			}
			return root;
		}

		/// <summary>
		/// Gets previous and next nodes relatve to specified node.
		/// </summary>
		/// <param name="centerNode">Node for which previous and next nodes will be acquired.</param>
		/// <returns></returns>
		protected Tuple<ReferenceNode, ReferenceNode> GetPreviousAndNextNodes(ReferenceNode centerNode)
		{
			Tuple<ReferenceNode, ReferenceNode> previousAndNextNodes = null;
			if (centerNode != null && Children.Count > 1)
			{
				var children = Children.Values;
				ReferenceNode previousNode = null, nextNode = null;
				// The search runs from the end, and the first match by Equals is used. The result
				// is null when there is one child or less, and either neighbour is null at the
				// edges.
				for (int index = children.Count - 1; index >= 0; --index)
				{
					if (children[index].Equals(centerNode))
					{
						if (index > 0)
						{
							previousNode = children[index - 1];
						}
						if ((index + 1) < children.Count)
						{
							nextNode = children[index + 1];
						}
						break;
					}
				}
				previousAndNextNodes = new Tuple<ReferenceNode, ReferenceNode>(previousNode, nextNode);
			}
			return previousAndNextNodes;
		}
		#region FindReference
		/// <summary>
		/// Compare reference to reference that the current node contains.
		/// </summary>
		/// <param name="reference">Reference to compare to the current reference object.</param>
		/// <param name="searchCriteria">Criteria to meet for the match to succeed.</param>
		/// <param name="referenceSearchResult">Search result object to add match to when conditions are met.</param>
		/// <returns>True, if match criteria is met; false otherwise. (If no search result is provided.)</returns>
		protected Reference.ComparisonResult CompareTo(Reference reference, ReferenceSearchCriteria searchCriteria, ReferenceSearchResult referenceSearchResult)
		{
			var comparisonValue = Reference.ComparisonResult.None;
			if(reference != null && searchCriteria != null)
			{
				var match = true;
				if (searchCriteria.MeetsKeywordCriteria != null)
				{
					match = searchCriteria.MeetsKeywordCriteria(reference, Reference, searchCriteria.SpecifiedKeyword);
				}
				if(match)
				{
					// A partial number match is allowed when either partial-number or
					// partial-primitive matching is requested. A partial primitive-format match is
					// allowed for either kind of primitive-format criterion.
					var numberPartialAllowed = ((searchCriteria.CriteriaForMatch & (Reference.ComparisonResult.NumberPartial | Reference.ComparisonResult.PrimitiveFormatPartial)) != 0);
					var primitiveFormatPartialAllowed = ((searchCriteria.CriteriaForMatch & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0);
					comparisonValue = Reference.CompareTo(reference, numberPartialAllowed, primitiveFormatPartialAllowed);
					// A keyword match is always added once the keyword criteria pass, or when no
					// keyword test is set.
					comparisonValue |= Reference.ComparisonResult.KeywordMatch;
					if ((referenceSearchResult != null) &&
						searchCriteria.MeetsSearchCriteria(comparisonValue))
					{
						var referenceComparisonResult = new ReferenceComparisonResult(comparisonValue, reference, Reference);
						referenceSearchResult.Add(referenceComparisonResult);
						if(referenceComparisonResult.MatchesResult(searchCriteria.CriteriaToEndMatch))
						{
							referenceSearchResult.SearchCriteriaToEndMatchMet = true;
						}
					}
				}
			}
			return comparisonValue;
		}

		/// <summary>
		/// Finds reference within the node's hierarchy that meets certain search criteria.
		/// </summary>
		/// <param name="reference">Reference for which to search.</param>
		/// <param name="searchCriteria">Critieria to use for matching and search depth.</param>
		/// <param name="currentSearchDepth">Search depth at time of running this method.</param>
		/// <param name="referenceSearchResult">Search result to add match to, if found.</param>
		/// <returns>True, if criteria met to stop searching; false, otherwise.</returns>
		protected bool Find(Reference reference, ref ReferenceSearchCriteria searchCriteria, int currentSearchDepth, ReferenceSearchResult referenceSearchResult)
		{
			var searchCriteriaToEndMatchMet = false;
			if (reference != null
				&& searchCriteria != null
				&& referenceSearchResult != null
				&& currentSearchDepth <= searchCriteria.SearchDepthMaximum)
			{
				if (searchCriteria.IncludeCurrentNodeInResult)
				{
					CompareTo(reference, searchCriteria, referenceSearchResult);
					// The criteria are copied before turning off the current-node flag, so the
					// caller's object is replaced and not modified. Because it is passed by ref,
					// later siblings see the copy.
					searchCriteria = searchCriteria.GetCopy();
					searchCriteria.IncludeCurrentNodeInResult = false;
				}
				currentSearchDepth += 1;

				if (referenceSearchResult.SearchCriteriaToEndMatchMet == false)
				{
					// All direct children are compared before any subtree is searched, so matches
					// are found breadth-first one level at a time.
					foreach (var node in Children.Values)
					{
						if (node != null)
						{
							node.CompareTo(reference, searchCriteria, referenceSearchResult);
							if (referenceSearchResult.SearchCriteriaToEndMatchMet)
							{
								break;
							}
						}
					}
					// Depth is checked again after incrementing, so children are compared at the
					// maximum depth but not descended into.
					if(currentSearchDepth <= searchCriteria.SearchDepthMaximum)
					{
						foreach (var node in Children.Values)
						{
							if (node != null)
							{
								node.Find(reference, ref searchCriteria, currentSearchDepth, referenceSearchResult);
								if (referenceSearchResult.SearchCriteriaToEndMatchMet)
								{
									break;
								}
							}
						}
					}
				}
				searchCriteriaToEndMatchMet = referenceSearchResult.SearchCriteriaToEndMatchMet;
			}
			return searchCriteriaToEndMatchMet;
		}

		/// <summary>
		/// Finds reference within the node's hierarchy.
		/// </summary>
		/// <param name="reference">Reference for which to search.</param>
		/// <param name="searchCriteria">Critieria to use for matching and search depth.</param>
		/// <returns></returns>
		public ReferenceSearchResult FindReference(Reference reference, ref ReferenceSearchCriteria searchCriteria)
		{
			var referenceSearchResult = new ReferenceSearchResult(reference);
			if(reference != null && searchCriteria != null)
			{
				//Depth starts at zero, since cloning search criteria is confusing and error prone.
				Find(reference, ref searchCriteria, 0, referenceSearchResult);
			}
			return referenceSearchResult;
		}
		#endregion
		#region GetLineage
		/// <summary>
		/// Gets lineage for calling model node.
		/// </summary>
		/// <param name="includeCurrentNode">Whether or not to include the calling node in lineage.</param>
		/// <param name="includeRootNode">Whether or not to include the root node in the lineage.</param>
		/// <param name="treeRootNode">Root node of tree within which to obtain the lineage; only ancestors contained in that tree, and the root node, are included.</param>
		/// <param name="endLineageTraversal">Requirements met to halt the traversal of the lineage; the node or reference that triggers this condition IS included in the lineage.</param>
		/// <param name="referenceShouldBeFilteredOut">Requirementss met to filter the node or reference that triggers this condition from the returned lineage; the criteria is NOT applied to the node that ends lineage traversal, because it must be included to indicate why traversal was ended; the idea is that if the reference is not worth including, traversal of the lineage may not be worth including either.</param>
		/// <returns></returns>
		public ReferenceNodes GetLineage(bool includeCurrentNode, bool includeRootNode, ReferenceNode treeRootNode, Reference.RequirementsMet endLineageTraversal = null, Reference.RequirementsMet referenceShouldBeFilteredOut = null)
		{
			var referenceNodes = new ReferenceNodes();
			var parent = this;
			if (includeCurrentNode)
			{
				// The current node is included unless it is the root and the root is excluded. The
				// stop condition is tested even when this node was filtered out.
				if (includeRootNode || IsRoot == false)
				{
					if(referenceShouldBeFilteredOut == null || (referenceShouldBeFilteredOut(Reference) == false))
					{
						referenceNodes.Add(this);
					}
				}
				if (endLineageTraversal != null && endLineageTraversal(Reference))
				{
					return referenceNodes;
				}
			}
			parent = parent.Parent;
			while (parent != null)
			{
				//Include nodes contained in the specified tree, and the root node.
				if ((treeRootNode != null && treeRootNode.HasReference(parent.Reference)) || parent.IsRoot)
				{
					if (includeRootNode || (parent.IsRoot == false))
					{
						if (referenceShouldBeFilteredOut == null || (referenceShouldBeFilteredOut(parent.Reference) == false))
						{
							referenceNodes.Add(parent);
						}
					}
				}
				if (endLineageTraversal != null && endLineageTraversal(parent.Reference))
				{
					break;
				}
				parent = parent.Parent;
			}
			// Nodes are gathered from child upwards, then reversed, so the result runs from the
			// top ancestor down to this node.
			referenceNodes.Reverse();
			return referenceNodes;
		}

		/// <summary>
		/// Gets children down a certain level.
		/// </summary>
		/// <param name="references">List of references representing children and their children.</param>
		/// <param name="currentDepth">Current depth level of the current child and its children.</param>
		/// <param name="maximumDepth">Maximum depth of children to go down to.</param>
		public void GetChildren(References references, int currentDepth, int maximumDepth = Int16.MaxValue)
		{
			if ((references != null) && (currentDepth <= maximumDepth))
			{
				// Depth increases before the children are visited, so a maximum of n includes n+1
				// levels below this node. References are added parent before child.
				currentDepth += 1;
				foreach (var child in Children.Values)
				{
					references.Add(child.Reference);
					child.GetChildren(references, currentDepth, maximumDepth);
				}
			}
		}

		/// <summary>
		/// Gets children down a certain level.
		/// </summary>
		/// <param name="maximumDepth"></param>
		/// <returns></returns>
		public References GetChildren(int maximumDepth = Int16.MaxValue)
		{
			var children = new References();
			GetChildren(children, 0, maximumDepth);
			return children;
		}
		#endregion
		#region GetNodesFormat
		public ReferenceNodesByLevel GetNodesWithFormat(string format)
		{
			if ((ReferenceFormatsByLevel != null) && (string.IsNullOrEmpty(format) == false))
			{
				return ReferenceFormatsByLevel.Get(format);
			}
			return null;
		}
		#endregion
		#region GetParentReference
		/// <summary>
		/// Gets parent reference of the reference specified.
		/// </summary>
		/// <param name="reference">Reference whose parent reference is to be obtained.</param>
		/// <returns>Parent reference of the reference specified.</returns>
		public static Reference GetParentReference(Reference reference)
		{
			Reference parentReference = null;
			if ((reference != null) && (reference.Node != null) && (reference.Node.Parent != null))
			{
				parentReference = reference.Node.Parent.Reference;
			}
			return parentReference;
		}
		#endregion
		#region TraverseReferenceLineage
		/// <summary>
		/// Traverses a reference's lineage using a predetermined set of requirements to meet in order to continue with the traversal, returning the lowest reference (lowest meaning closest to the top.
		/// </summary>
		/// <param name="reference">Reference by which to begin the traversal.</param>
		/// <param name="requirementsMet">Requirements to make to continue the traversal.</param>
		/// <returns>Lowest reference in the current reference's lineage that still meets the traversal requirements.</returns>
		public static Reference TraverseLineageWhile(Reference reference, Reference.RequirementsMet requirementsMet)
		{
			Reference lowestReferenceMeetingRequirements = reference;
			if (reference != null && requirementsMet != null)
			{
				// This returns the highest ancestor for which the condition still holds without a
				// break, starting at the reference itself. If the reference fails, it is returned
				// unchanged.
				for (var nextNode = reference.Node; nextNode != null && requirementsMet(nextNode.Reference); nextNode = nextNode.Parent)
				{
					lowestReferenceMeetingRequirements = nextNode.Reference;
				}
			}
			return lowestReferenceMeetingRequirements;
		}

		/// <summary>
		/// Traverses lineage until the requirements are no longer met. This method
		/// returns the reference of the first node reached that does not meet them.
		/// </summary>
		/// <param name="reference"></param>
		/// <param name="requirementsMet"></param>
		/// <returns></returns>
		public static Reference TraverseLineageUntil(Reference reference, Reference.RequirementsMet requirementsMet)
		{
			Reference firstReferenceMeetingRequirements = reference;
			if (reference != null && requirementsMet != null)
			{
				var current = reference.Node;
				// This climbs while the condition holds and returns the first ancestor that fails
				// it. The topmost node is returned when every node passes.
				while (current != null && requirementsMet(current.Reference))
				{
					current = current.Parent;
					if (current != null)
					{
						firstReferenceMeetingRequirements = current.Reference;
					}
				}
			}
			return firstReferenceMeetingRequirements;
		}
		#endregion
		#region Reference-specific functionality
		#region PromoteDeclarations
		/// <summary>
		/// Gets references by id.
		/// </summary>
		/// <returns>References by id.</returns>
		public List<Reference> GetReferencesById()
		{
            if (References != null)
            {
			    return References.Values.ToList();
            }
            return null;
		}

        /// <summary>
        /// Gets the reference immediately preceding the specified token id.
        /// </summary>
        /// <param name="tokenId"></param>
        /// <returns></returns>
	    public Reference GetReferencePrecedingTokenId(int tokenId)
	    {
	        // A negative index is the bitwise complement of the insertion point, as with
	        // List.BinarySearch. Stepping back one gives the reference just before the token, for
	        // example an insertion point of 3 gives index 2. An index of -1 means no earlier
	        // reference.
	        var index = References.GetNearestReferenceIndex(tokenId);
	        if (index < 0)
	        {
	            index = ~index;
	        }
	        --index;
            return References.GetReferenceAtIndex(index);
	    }
		#endregion
		#region IsRootReference
		public static bool IsRootReference(Reference reference)
		{
			if(reference != null)
			{
				if((reference.Node == null) || (reference.Node.IsRoot))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region GetEldestAndYoungestChildReferences
		/// <summary>
		/// Gets the youngest child node of the current node.
		/// </summary>
		/// <returns></returns>
		public ReferenceNode GetYoungestChild()
		{
			if (Children.Count > 0)
			{
				return Children.Values[Children.Count - 1];
			}
			return null;
		}

		/// <summary>
		/// Gets the oldest child node of the current node.
		/// </summary>
		/// <returns></returns>
		public ReferenceNode GetOldestChild()
		{
			if (Children.Count > 0)
			{
				return Children.Values[0];
			}
			return null;
		}
		#endregion
		#region HasCorrectParent
		/// <summary>
		/// Checks if a reference has the correct parent using auto-data numbering elements.
		/// </summary>
		/// <returns></returns>
		public bool HasCorrectParentUsingAutoData()
		{
			if ((Parent != null) && (Reference.NumberingElement != null) && (Reference.NumberingElement.Parent != null))
			{
				// The parent is correct when the numbering element's parent text equals the
				// parent's description exactly.
				if (Reference.NumberingElement.Parent.Text == Parent.Reference.Description)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region HasInconsistentHierarchyLevel
		/// <summary>
		/// Checks to see if the reference level is less than its hierarchy level.
		/// </summary>
		/// <returns></returns>
		public bool HasInconsistentHierarchyLevel()
		{
			// A mismatch is reported only for nodes whose tree position is deeper than the first
			// level.
			if ((LevelForHierarchy != Level)
				&& LevelForHierarchy > 0)
			{
				return true;
			}
			return false;
		}
		#endregion
		#region HasReference(Reference reference)
		/// <summary>
		/// Whether or not the node is a member of the specified reference node hierarchy.
		/// </summary>
		/// <param name="reference">Reference of node to check for hierarchy containment.</param>
		/// <returns>True, if node is a member of the hierarchy; false otherwise.</returns>
		public bool HasReference(Reference reference)
		{
			if ((ReferenceToNodeMap != null) && (reference != null))
			{
				if (ReferenceToNodeMap.ContainsKey(reference))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region HasSiblingsWithSameFormat
		public static bool HasSiblingsWithSameFormat(Reference reference)
		{
			if ((reference != null) && (reference.Node != null))
			{
				var parent = reference.Node.Parent;
				if (parent != null)
				{
					var count = parent.ChildrenByFormat.GetCountWithFormat(reference.Number.Format);
					return ((count > 1) ? true : false);
				}
			}
			return false;
		}
		#endregion
		#region IsOnlyChild
		public bool IsOnlyChild()
		{
			return (Parent != null) && (Parent.ChildCount == 1);
		}

		/// <summary>
		/// Whether or not the calling node is the only child of its parent node.
		/// </summary>
		/// <returns>True, if calling node is the only child of its parent node; false, otherwise.</returns>
		public static bool IsOnlyChild(Reference reference)
		{
			return (reference != null) && (reference.Node != null) && (reference.Node.IsOnlyChild());
		}
		#endregion
		#region IsChildOfInlineReference
		/// <summary>
		/// Whether or not the calling node is the child of an inline reference.
		/// </summary>
		/// <returns>True, if calling node is the child of an inline reference; false, otherwise.</returns>
		public static bool IsChildOfInlineReference(Reference reference)
		{
			if (reference != null && reference.Node != null)
			{
				var parentNode = reference.Node.Parent;
				if (parentNode != null)
				{
					return parentNode.Reference.Inline;
				}
			}
			return false;
		}
		#endregion
		#region IsChildOfInlineLeader
		/// <summary>
		/// Whether or not the calling node is the child of an inline leader.
		/// </summary>
		/// <returns>True, if calling node is the child of an inline leader; false, otherwise.</returns>
		public static bool IsChildOfInlineLeader(Reference reference)
		{
			if (reference != null && reference.Node != null)
			{
				var parentNode = reference.Node.Parent;
				if (parentNode != null)
				{
					return parentNode.Reference.InlineLeader;
				}
			}
			return false;
		}
		#endregion
		#region HasChildrenWithFormat(Reference reference)
		/// <summary>
		/// Whether or not a node has children with the specified reference's format.
		/// </summary>
		/// <param name="reference">Reference of which to know the format to check for children with the same format.</param>
		/// <returns>True, if node has children with the same format; false, otherwise.</returns>
		public bool HasChildrenWithFormat(Reference reference)
		{
			if (reference != null)
			{
				var sameFormatReferences = ChildrenByFormat.Get(reference.Number.Format);
				if (sameFormatReferences != null && sameFormatReferences.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region HasChildrenWithAlignment
		/// <summary>
		/// Whether or not the reference node has children with the same alignment (e.g. Inline vs Outline).
		/// </summary>
		/// <param name="isInline">Alignment of children.</param>
		/// <returns></returns>
		public bool HasChildrenWithAlignment(bool isInline)
		{
			foreach (var node in Children)
			{
				if(node.Value != null && node.Value.Reference != null && node.Value.Reference.Inline == isInline)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region GetCommonFormatWithChildren
		public string GetCommonFormatWithChildren(Reference reference)
		{
			if (reference != null)
			{
				// The first token number type found among this node's children is returned, in the
				// order of the reference's types.
				foreach (var numberType in reference.Number.TokenNumbersByType.Keys)
				{
					var sameFormatReferences = ChildrenByFormat.Get(numberType);
					if (sameFormatReferences != null && sameFormatReferences.Count > 0)
					{
						return numberType;
					}
				}
			}
			return null;
		}
		#endregion
		#region HasChildrenWithCommonFormat
		public bool HasChildrenWithCommonFormat(Reference reference)
		{
			return (string.IsNullOrEmpty(GetCommonFormatWithChildren(reference)) == false);
		}
		#endregion
		#region FindTermDefinitionSiblingNode
		public ReferenceNode FindTermDefinitionSiblingByFormat(ReferenceNode potentialParentNode, bool includeKeywordInComparison, bool restrictTermDefinitionsToOutlineParent = true)
		{
			ReferenceNode termDefinitionSibling = null;
			while (potentialParentNode != null)
			{
				// The search climbs ancestors, looking at each one's last child with this node's
				// format.
				var sameFormatReferences = potentialParentNode.ChildrenByFormat.Get(Reference.Number.Format);
				if (sameFormatReferences == null)
				{
					// A term definition does not look past an outline ancestor that is not a term
					// definition and has no same-format children.
					if (Reference.Type == Reference.ReferenceType.TermDefinition
						&& restrictTermDefinitionsToOutlineParent
						// Top term definition sections are never inline. However, if their parent section is inline,
						// term definitions are expected to be children.
						&&
						!potentialParentNode.Reference.Inline &&
						potentialParentNode.Reference.Type != Reference.ReferenceType.TermDefinition &&
						potentialParentNode.Reference.TypeInherited != Reference.ReferenceType.TermDefinition)
					{
						break;
					}
				}
				else if (sameFormatReferences.Count > 0)
				{
					var currentSibling = sameFormatReferences.Values.Last();

					// The search stops at a sibling candidate with a shallower level. Only a
					// same-format, outline candidate at an equal level, or any candidate for a
					// term definition, is returned.
					if (currentSibling.Reference.Level < Reference.Level)
					{
						break;
					}

					if (Reference.HasSameFormat(currentSibling.Reference, includeKeywordInComparison, false, StringComparison.OrdinalIgnoreCase))
					{
						if (Reference.Level == currentSibling.Level || Reference.Type == Reference.ReferenceType.TermDefinition)
						{
							if (!currentSibling.Reference.Inline)
							{
								termDefinitionSibling = currentSibling;
								break;
							}
						}
					}
				}
				potentialParentNode = potentialParentNode.Parent;
			}
			return termDefinitionSibling;
		}
		#endregion
		#region GetSibling(int difference)
		public ReferenceNode GetSibling(int difference)
		{
			ReferenceNode sibling = null;
			if (Parent != null)
			{
				// IndexOfKey gives -1 when the id is missing, so the result is then relative to
				// -1.
				var siblingIndex = Parent.Children.IndexOfKey(Id) + difference;
				if (siblingIndex >= 0 && siblingIndex < Parent.Children.Count)
				{
					sibling = Parent.Children.ElementAt(siblingIndex).Value;
				}
			}
			return sibling;
		}
		#endregion
		#region HasSibling
		/// <summary>
		/// Whether or not the current reference node has a sibling with the same format and number as the specified reference.
		/// </summary>
		/// <param name="reference">Reference with which to comprare a sibling reference.</param>
		/// <returns>True, if criteria matches sibling; false, othewise.</returns>
		public bool HasSibling(Reference reference)
		{
			if ((reference != null) && (Parent != null))
			{
				foreach (var node in Parent.Children)
				{
					var requiredForMatch = (Reference.ComparisonResult.Format | Reference.ComparisonResult.Number) ;
					var comparisonResult = node.Value.Reference.CompareTo(reference, false, false);
					if((comparisonResult & requiredForMatch) == requiredForMatch)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		#region HasYoungerSibling
		/// <summary>
		/// Checks to see if the current node has a younger sibling.
		/// </summary>
		/// <param name="mustBeSequential">Whether or not the younger sibling must be sequential (e.g., (a) and (f) in the list, (a), (c), (f), would return false.</param>
		/// <returns>True, if current node has a younger sibling; false, otherwise.</returns>
		public bool HasYoungerSibling(bool mustBeSequential)
		{
			if (Parent != null)
			{
				// start at the next younger sibling
				var siblingIndex = Parent.Children.IndexOfKey(Id) + 1;
				while (siblingIndex < Parent.ChildCount)
				{
					var sibling = Parent.Children.ElementAt(siblingIndex).Value;
					// Younger siblings are skipped until one with a compatible placement is found.
					// With mustBeSequential, the first compatible one must also be sequential, or
					// the result is false.
					var comparison = Reference.GetPlacement(Reference, sibling.Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
					if (TextComparison.IsCompatible(comparison))
					{
						if (mustBeSequential && !TextComparison.IsSequential(comparison)) break;
						return true;
					}
					++siblingIndex;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks to see if the current node has an older sibling.
		/// </summary>
		/// <param name="mustBeSequential">Whether or not the older sibling must be sequential (e.g., (a) and (d) in the list, (a), (d), (f), would return false.</param>
		/// <returns>True, if current node has a older sibling; false, otherwise.</returns>
		public bool HasOlderSibling(bool mustBeSequential)
		{
			if (Parent != null)
			{
				var siblingIndex = Parent.Children.IndexOfKey(Id) - 1;
				while (siblingIndex >= 0)
				{
					var sibling = Parent.Children.ElementAt(siblingIndex).Value;
					var comparison = Reference.GetPlacement(sibling.Reference, Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
					if (TextComparison.IsCompatible(comparison))
					{
						if (mustBeSequential && !TextComparison.IsSequential(comparison)) break;
						return true;
					}
					--siblingIndex;
				}
			}
			return false;
		}
		#endregion
		#region HasOlderSiblingWithSameFormat
		public bool HasOlderSiblingWithSameFormat(bool mustBeSequential)
		{
			if (Parent != null)
			{
				var siblingIndex = Parent.Children.IndexOfKey(Id);
				if (siblingIndex > 0)
				{
					var sibling = Parent.Children.ElementAt(siblingIndex - 1).Value;
					var comparison = Reference.GetPlacement(sibling.Reference, Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
					if (TextComparison.IsCompatible(comparison))
					{
						if (!mustBeSequential || TextComparison.IsSequential(comparison))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region HasYoungerSiblingWithSameFormat
		public bool HasYoungerSiblingWithSameFormat(bool mustBeSequential)
		{
			if (Parent != null)
			{
				var siblingIndex = Parent.Children.IndexOfKey(Id);
				if (siblingIndex < Parent.Children.Count - 1)
				{
					var sibling = Parent.Children.ElementAt(siblingIndex + 1).Value;
					var comparison = Reference.GetPlacement(sibling.Reference, Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
					if (TextComparison.IsCompatible(comparison))
					{
						if (!mustBeSequential || TextComparison.IsSequential(comparison))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region HasAdjacentSiblingWithSameFormat
		public bool HasAdjacentSiblingWithSameFormat(bool mustBeSequential)
		{
			if (HasOlderSiblingWithSameFormat(mustBeSequential))
			{
				return true;
			}
			if (HasYoungerSiblingWithSameFormat(mustBeSequential))
			{
				return true;
			}
			return false;
		}
		#endregion
		#region HasNextChild
		public bool IsNextChild(Reference reference, bool includeKeyword)
		{
			if (reference != null)
			{
				if (ChildCount > 0)
				{
					var child = Children.Values[ChildCount - 1];
					if (child != null && child.Reference != null)
					{
						return Reference.IsSibling(child.Reference, reference, includeKeyword, true);
					}
				}
			}
			return false;
		}
		#endregion
		#region FindParentNodeWithChildFormat
		public ReferenceNode FindParentNodeWithChildFormat(Reference reference, bool includeKeywordInComparison)
		{
			ReferenceNode nodeFound = null;

			if (reference != null)
			{
				var potentialParent = Parent;
				while ((potentialParent != null) && (potentialParent.IsRoot == false) && (nodeFound == null))
				{
					// A conclusive format must appear among an ancestor's children. An
					// inconclusive format matches any of its token number types. The root is never
					// returned.
					if (!reference.Number.FormatInconclusive)
					{
						if (!potentialParent.ChildrenByFormat.ContainsKey(reference.Number.Format))
						{
							potentialParent = potentialParent.Parent;
							continue;
						}
						nodeFound = potentialParent;
						break;
					}
					
					foreach (var numberType in reference.Number.TokenNumbersByType.Keys)
					{
						if(potentialParent.ChildrenByFormat.ContainsKey(numberType))
                        {
							nodeFound = potentialParent;
                            break;
						}
					}
					potentialParent = potentialParent.Parent;
				}
            }
			return nodeFound;
		}
		#endregion
		#region SetAs???(ReferenceNode node)
		/// <summary>
		/// Sets the calling node's parent.
		/// </summary>
		/// <param name="parentNode">Parent of calling node.</param>
		/// <param name="nodeToUseIfParentIsNull">Node specified when parent is null.</param>
		public void SetAsParent(ReferenceNode parentNode, ReferenceNode nodeToUseIfParentIsNull = null)
		{
			Parent = parentNode;
			if (parentNode == null)
			{
				// A null parent is replaced by the fallback node, which may also be null.
				Parent = nodeToUseIfParentIsNull;
			}
			else
			{
				if(parentNode.Reference.InlineLeader && !Reference.Inline)
				{
					parentNode.Reference.InlineButTreatedAsOutline = true;
				}
			}
		}
		/// <summary>
		/// Sets the calling node's sibling.
		/// </summary>
		/// <param name="siblingNode">Sibling of calling node.</param>
		/// <param name="nodeToUseIfSiblingOrParentIsNull">Node specified when sibling or parent is null.</param>
		public void SetAsSibling(ReferenceNode siblingNode, ReferenceNode nodeToUseIfSiblingOrParentIsNull = null)
		{
			if (siblingNode == null)
			{
				SetAsParent(nodeToUseIfSiblingOrParentIsNull);
			}
			else
			{
				// Sibling placement uses the sibling's parent. An inline leader sibling is flagged
				// as treated as outline when this node is outline.
				SetAsParent(siblingNode.Parent, nodeToUseIfSiblingOrParentIsNull);
				if(siblingNode.Reference.InlineLeader && !Reference.Inline)
				{
					siblingNode.Reference.InlineButTreatedAsOutline = true;
				}
			}
		}
		#endregion

        public static bool HasChildrenWithSameStartingNumber(Reference reference)
        {
            if (reference != null && reference.Node != null &&
                reference.Node.Parent != null)
			{
				// Depth 0 collects the direct children and their children one level down, because
				// GetChildren increments the depth before recursing. With maximum 0 it recurses
				// with depth 1, which stops.
				var children = reference.Node.GetChildren(0);
				if (children != null && children.Count > 0)
				{
					// A single child counts as starting the same way.
					if (children.Count == 1)
					{
						return true;
					}
					var childLast = children[0];
					for (var index = 1; index < children.Count; ++index)
					{
						var child = children[index];
						// The scan stops at the first change of format, so only the leading
						// same-format run decides the result.
						if (!childLast.HasSameFormat(child, false, false, StringComparison.OrdinalIgnoreCase))
						{
							break;
						}
						var comparison = childLast.CompareTo(child, true, true);
						if ((comparison & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0)
						{
							// Within that run, any pair of primitive-format neighbours whose
							// numbers differ by a whole unit or more fails the test. For example,
							// 1.1 and 1.2 differ by 0.1 and pass, but 1 and 2 fail.
							if (Math.Abs(childLast.Number.GetDifference(child.Number, false, false)) >= decimal.One)
							{
								return false;
							}
						}
						childLast = child;
					}
					return true;
				}
			}
            return false;
        }

		protected void SaveCascadingNumberingPrimitiveFormat(HashSet<string> cascadingNumberingFormats)
		{
			if(cascadingNumberingFormats != null && Reference != null)
			{
				if ((Parent != null) && (Parent.Reference != null))
				{
					var comparison = Reference.CompareTo(Parent.Reference, true, true);
					var isPrimitiveMatch = ((comparison & (Reference.ComparisonResult.PrimitiveFormatPartial | Reference.ComparisonResult.PrimitiveFormat)) != 0);
					if(isPrimitiveMatch)
					{
						// A fractional gap to the parent marks a cascading format. For example,
						// child 3.1 under parent 3 gives 0.1. A gap of 0 or of 1 or more does not
						// cascade, and neither does an inconclusive format.
						var difference = Math.Abs(Reference.Number.GetDifference(Parent.Reference.Number, false, true));
						if (difference > decimal.Zero && difference < decimal.One
							&& HasChildrenWithSameStartingNumber(Parent.Reference)
							&& !Reference.Number.FormatInconclusive
							)
						{
							// The primitive format is recorded both on this node and in the shared
							// set passed down the mapping. The keyword is then inherited from the
							// parent.
							CascadingNumberingFormats.Add(Reference.Number.FormatPrimitive);
							cascadingNumberingFormats.Add(Reference.Number.FormatPrimitive);
							Reference.SetInheritedKeyword(Parent.Reference);
						}
					}
				}
			}
		}

		#region Private - MapReferencesToNodes
		/// <summary>
		/// Recursive method to map references to nodes.
		/// </summary>
		/// <param name="referenceToNodeMap">Reference to node map to keep track of.</param>
		/// <param name="referenceFormatsByLevel">Reference to node map for all nodes to keep track of;</param>
		/// <param name="referencesById">References mapped by id.</param>
		/// <param name="referencesNested">Nested references to keep track of.</param>
		/// <param name="referenceNode">Current reference node.</param>
		/// <param name="cascadingNumberingFormats">Cascading number formats to check for starting at one and always having at least one child.</param>
		public static void MapReferencesToNodes
		(
			ReferenceToReferenceNodeMap referenceToNodeMap,
			ReferenceFormatsByLevel referenceFormatsByLevel,
			ReferencesById referencesById,
			ReferencesNested referencesNested,
			ReferenceNode referenceNode,
			HashSet<string> cascadingNumberingFormats = null
		)
		{
			if (referenceToNodeMap != null && referenceNode != null)
			{
				// Cascading formats are saved before the node is mapped, while walking from the
				// top down, so a parent is handled before its children.
				referenceNode.SaveCascadingNumberingPrimitiveFormat(cascadingNumberingFormats);
				if(referenceNode.Reference != null)
				{
					referenceToNodeMap.Add(referenceNode);
				}
				if(referenceFormatsByLevel != null)
				{
					referenceFormatsByLevel.Add(referenceNode);
				}
				if(referencesById != null)
				{
					referencesById.Add(referenceNode.Reference);
				}
				// ReferencesNested is static, so the last root created owns the nested index used
				// by every node.
				referencesNested?.Add(referenceNode.Reference);
				foreach (var child in referenceNode.Children)
				{
					MapReferencesToNodes(referenceToNodeMap, referenceFormatsByLevel, referencesById, referencesNested, child.Value, cascadingNumberingFormats);
				}
			}
		}
		#endregion
		public void ClearMapping()
		{
			if (ReferenceToNodeMap != null)
			{
				ReferenceToNodeMap.Clear();
			}
			if (ReferenceFormatsByLevel != null)
			{
				ReferenceFormatsByLevel.Clear();
			}
			if(References != null)
			{
				References.Clear();
			}
			ReferencesNested?.ClearReferenceIndexes();
		}
		public void MapReferencesToNodes()
		{
			// The maps are cleared and rebuilt from this node's children only. This node itself is
			// never added to its own maps.
			ClearMapping();
			foreach (var child in Children)
			{
				MapReferencesToNodes(ReferenceToNodeMap, ReferenceFormatsByLevel, References, ReferencesNested, child.Value, CascadingNumberingFormats);
			}
		}
		#region GroupReferencesByCommonality
		public static List<ReferenceNodes> GroupByFormat(IList<ReferenceNode> referenceNodes, Reference.FormatMatch typesAllowedForMatch)
		{
			List<ReferenceNodes> groups = null;
			if (referenceNodes != null && referenceNodes.Count > 0)
			{
				groups = new List<ReferenceNodes>();
				var group = new ReferenceNodes();
				groups.Add(group);
				foreach (var node in referenceNodes)
				{
					if (node != null)
					{
						if (group.Count == 0)
						{
							group.Add(node);
						}
						else
						{
							var lastNodeOfGroup = group[group.Count - 1];
							// A node joins the current group when its format match with the
							// group's last node includes any of the allowed match kinds. Otherwise
							// it starts a new group. Null nodes are skipped. An empty or null
							// input returns null rather than an empty list.
							if((lastNodeOfGroup.Reference.HasMatchingFormat(node.Reference, true, true, StringComparison.OrdinalIgnoreCase) & typesAllowedForMatch) != 0)
							{
								group.Add(node);
							}
							else
							{
								group = new ReferenceNodes() { node };
								groups.Add(group);
							}
						}
					}
				}
			}
			return groups;
		}

		/// <summary>
		/// This is true when there are three or more groups and the very first child is an inline
		/// leader that was flagged as treated as outline when a non-inline child was added under
		/// it.
		/// </summary>
		private bool HasMisalignedInlineButTreatedAsOutlineChildren(List<ReferenceNodes> childrenGroupedByFormat)
        {
			if (childrenGroupedByFormat != null)
            {
				if (childrenGroupedByFormat.Count >= 3)
				{
					var firsthildren = childrenGroupedByFormat[0];
					if (firsthildren != null && firsthildren.Count > 0)
					{
						return firsthildren[0].Reference.InlineButTreatedAsOutline;
					}
				}
			}
			return false;
        }
		/// <summary>
		/// This matches exactly two groups where the first is a single inline node and the second
		/// group starts with a node that has no keyword. Nothing in this file calls it.
		/// </summary>
		private bool HasMisalignedInlineNoSiblingButTreatedAsOutlineChildren(List<ReferenceNodes> childrenGroupedByFormat)
		{
			if (childrenGroupedByFormat != null)
			{
				if (childrenGroupedByFormat.Count == 2)
				{
					var firsthildren = childrenGroupedByFormat[0];
					if (firsthildren != null)
					{
						if(firsthildren.Count == 1)
						{
							if (firsthildren[0].Reference.Inline)
							{
								var secondChildren = childrenGroupedByFormat[1];
								if (secondChildren != null)
                                {
									if(secondChildren.Count > 0)
                                    {
										if (!secondChildren[0].Reference.HasKeyword())
                                        {
											return true;
                                        }
                                    }
                                }
							}
						}
					}
				}
			}
			return false;
		}

		bool IsOutlineAndSiblingOfInline(ReferenceNode possibleParent, ReferenceNode possibleChild)
        {
			if(possibleParent.Reference.Inline && !possibleParent.Reference.IsOutlineReferenceChildOfInline(possibleChild.Reference))
            {
				return true;
            }
			return false;
        }
		bool IsOutlineAndChildOfInline(ReferenceNode potentialParentNode, ReferenceNode possibleChildNode, bool requirePathFormatMatch)
		{
			if (potentialParentNode != null
				&& possibleChildNode != null
				&& possibleChildNode.FormatExistsAtNextLevel(potentialParentNode, requirePathFormatMatch, false)
				&& possibleChildNode.Reference.IsPrecededByTokensWithText
						(Reference.ReferenceChildOfInlineIndicationText, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Both neighbours of the group must exist, so the first and last groups never count as
		/// nested. For example, with groups [(a)], [i], [(b)], the middle group is nested because
		/// (a) and (b) share a format. When mustBeSequential is set, (b) must follow (a) in
		/// sequence or by rollover.
		/// </summary>
		private bool IsBetweenGroupsWithSameFormat(List<ReferenceNodes> childrenGroupedByFormat, int currentGroupIndex, bool mustBeSequential)
		{
			var nestedBetweenFormats = false;
            //We look ahead a group, if necessary, so we disallow the last group.
			if(childrenGroupedByFormat != null
			   && currentGroupIndex > 0
                && currentGroupIndex < childrenGroupedByFormat.Count-1)
			{
				var referencePreviousGroup = childrenGroupedByFormat[currentGroupIndex - 1].LastOrDefault();
				var referenceNextGroup = childrenGroupedByFormat[currentGroupIndex + 1].FirstOrDefault();
				if (referencePreviousGroup != null && referenceNextGroup != null)
				{
					if (referencePreviousGroup.Reference.HasSameFormat(referenceNextGroup.Reference, true, false, StringComparison.OrdinalIgnoreCase))
					{
						if (mustBeSequential)
						{
							var comparisonResult = Reference.GetPlacement(referencePreviousGroup.Reference, referenceNextGroup.Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
							if (TextComparison.IsCompatible(comparisonResult))
							{
								if (TextComparison.IsSequential(comparisonResult) || TextComparison.IsFollowingRollover(comparisonResult))
								{
									return true;
								}
							}
						}
						else
						{
							return true;
						}
					}
				}
			}
			return nestedBetweenFormats;
        }
		/// <summary>
		/// At least three groups are needed, since a nested group needs a group on each side.
		/// </summary>
		private bool HasChildrenNestedBetweenFormats(List<ReferenceNodes> childrenGroupedByFormat)
		{
			var nestedBetweenFormats = false;
			if(childrenGroupedByFormat != null && childrenGroupedByFormat.Count >= 3)
			{
				for(var index=1;index<childrenGroupedByFormat.Count-1;++index)
				{
                    if (IsBetweenGroupsWithSameFormat(childrenGroupedByFormat, index, true))
                    {
                        return true;
                    }
				}
			}
			return nestedBetweenFormats;
        }
		private static bool HasNonMatchingSpecialGroupValueAndNotNull(Reference firstReference, Reference secondReference)
		{
			return firstReference != null && secondReference != null && firstReference.IsSpecialGroupValue() != secondReference.IsSpecialGroupValue();
		}
		#endregion
		private static bool ReferenceIsInlineOrNull(Reference reference)
		{
			if(reference == null || reference.Inline)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The lookup uses the format-by-level map of the tree's root, so it only sees references
		/// mapped by the last MapReferencesToNodes call. A copy of the list returned by the map is
		/// filtered by RemoveIfCriteriaMet, so the map's contents stay as they were.
		/// </summary>
		public bool FormatExistsAtLevel(ReferenceNode potentialParentNode, int levelToCheck, bool requirePathFormatMatch, bool includeInline)
		{
			if (potentialParentNode != null)
			{
				var rootNode = GetRoot(this);
				var levelsForFormat = rootNode?.ReferenceFormatsByLevel;
				if (levelsForFormat != null && Reference != null)
				{
					var nodesForLevel = levelsForFormat.Get(Reference.Number.FormatSelected)?.Get(levelToCheck);
					if (nodesForLevel != null)
					{
						var referencesForLevel = new ReferenceNodes();
						referencesForLevel.AddRange(nodesForLevel);
						// Candidates whose special-group value disagrees with the potential
						// parent's are discarded before any further test.
						referencesForLevel.RemoveIfCriteriaMet(potentialParentNode, HasNonMatchingSpecialGroupValueAndNotNull);
						if(includeInline)
						{
							referencesForLevel.RemoveIfCriteriaMet(ReferenceIsInlineOrNull);
						}
						// Without a required path match, any remaining candidate at that level is
						// enough. With one, a candidate must have a parent of the same format as
						// the potential parent.
						if(requirePathFormatMatch == false && referencesForLevel.Count > 0)
						{
							return true;
						}
						return referencesForLevel.HasParentWithSameFormat(potentialParentNode);
					}
				}
			}
			return false;
		}
		public bool FormatExistsAtNextLevel(ReferenceNode potentialParentNode, bool requirePathFormatMatch, bool includeInline)
		{
			// The level checked is one deeper than this node's position in the tree, not its own
			// reference level.
			return FormatExistsAtLevel(potentialParentNode, this.LevelForHierarchy + 1, requirePathFormatMatch, includeInline);
		}
		/// <summary>
		/// The first node of each group is checked against the last node of the group before it.
		/// One match is enough to justify reconciliation.
		/// </summary>
		private bool HasChildrenWithFormatExistingAtNextLevel(List<ReferenceNodes> childrenGroupedByFormat, bool requirePathFormatMatch, bool includeInline)
		{
			if (childrenGroupedByFormat != null && childrenGroupedByFormat.Count > 1)
			{
				for (var groupIndex = 1; groupIndex < childrenGroupedByFormat.Count; ++groupIndex)
				{
					if (childrenGroupedByFormat[groupIndex] != null && childrenGroupedByFormat[groupIndex].Count > 0)
					{
						var firstNodeInGroup = childrenGroupedByFormat[groupIndex][0];
						var lastGroup = childrenGroupedByFormat[groupIndex - 1];
						var lastNodeOfPreviousGroup = lastGroup[lastGroup.Count - 1];

						if (firstNodeInGroup != null && firstNodeInGroup.FormatExistsAtNextLevel(lastNodeOfPreviousGroup, requirePathFormatMatch, includeInline))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		public bool IsSibling(List<ReferenceNodes> reconciledChildren, List<ReferenceNodes> childrenGroupedByFormat, int currentGroupIndex, ReferenceFormatParentFormats shiftedFirstLevelFormats)
		{
			if (reconciledChildren != null && childrenGroupedByFormat != null && currentGroupIndex >= 0 && currentGroupIndex < childrenGroupedByFormat.Count && shiftedFirstLevelFormats != null)
			{
				var currentReferenceNodes = childrenGroupedByFormat[currentGroupIndex];
				var parentReferenceNodes = reconciledChildren[reconciledChildren.Count - 1];
				var parentReferenceNode = parentReferenceNodes[parentReferenceNodes.Count - 1];
				var currentReferenceNode = currentReferenceNodes[0];

				// Format alignment is limited to the same type unless both nodes are term
				// definitions. Only when both are term definitions are they compared without that
				// restriction.
				var limitNumberingAligmentToSameType = parentReferenceNode.Reference.Type != Reference.ReferenceType.TermDefinition || !(currentReferenceNode.Reference.Type == Reference.ReferenceType.TermDefinition);
				if (parentReferenceNode.Reference.HasSameFormat(currentReferenceNode.Reference, limitNumberingAligmentToSameType, false, StringComparison.OrdinalIgnoreCase))
				{
					// A same-format group whose first node has a starting value, and whose format
					// is not an exact match, starts a new sequence. It is therefore not a sibling
					// of the previous node.
					if (currentReferenceNode.Reference.HasTypeWithStartingValue() && (parentReferenceNode.Reference.HasMatchingFormat(currentReferenceNode.Reference, true, true, StringComparison.OrdinalIgnoreCase) & Reference.FormatMatch.Exact) == 0)
						{
							return false;
						}
					return true;
				}
				if (!currentReferenceNode.Reference.Inline)
				{
					// An outline group is tested as a possible sibling in two cases: when it is a
					// heading, or when both nodes have valid levels and its level is not deeper
					// than the previous node's.
					if (currentReferenceNode.Reference.IsHeading() || ((currentReferenceNode.Reference.HasValidLevel() && parentReferenceNode.Reference.HasValidLevel() && currentReferenceNode.Level <= parentReferenceNode.Level)))
					{
						if (currentReferenceNode.Reference.KeywordIsFirstLevel)
						{
							// A first-level keyword format is pushed down when the previous node
							// still has a compatible younger sibling, or when this same format
							// pair was already pushed down in this pass. The pair is recorded so
							// later groups of the same shape are handled alike.
							if ((parentReferenceNode.HasYoungerSibling(false)) || shiftedFirstLevelFormats.WasShiftedForFormat(currentReferenceNode?.Reference?.Number.FormatWithKeyword, parentReferenceNode.Reference?.Number.FormatWithKeyword))
							{
								shiftedFirstLevelFormats.Add(currentReferenceNode?.Reference?.Number.FormatWithKeyword, parentReferenceNode.Reference?.Number.FormatWithKeyword);
								return false;
							}
						}
						// A format pair shifted earlier by any node keeps being shifted, so the
						// same formats nest the same way throughout the document.
						if (ReferenceFormatsShifted.WasShiftedForFormat(currentReferenceNode.Reference?.Number.FormatWithKeyword, parentReferenceNode.Reference?.Number.FormatWithKeyword))
						{
							return false;
						}
						// When the indentation of the current node is greater than or equal to the
						// previous node's, it is a sibling. The exception is when its format is
						// already seen one level below the previous node along a matching path,
						// which makes it a child.
						if ((Reference.HasGreaterOrEqualGuiIndent(parentReferenceNode.Reference, currentReferenceNode.Reference))
									&& !Reference.IgnoreGuiIndent(parentReferenceNode.Reference, currentReferenceNode.Reference))
						{
							if (currentReferenceNode.FormatExistsAtNextLevel(parentReferenceNode, true, false))
							{
								return false;
							}
							return true;
						}
					}
					// An outline node preceded by the text that marks a child of an inline
					// reference, and whose format exists one level down, becomes a child of the
					// inline node.
					if (IsOutlineAndChildOfInline(parentReferenceNode, currentReferenceNode, true))
                    {
						return false;
                    }
					if (IsOutlineAndSiblingOfInline(parentReferenceNode, currentReferenceNode))
                    {
						return true;
                    }
					// Any remaining outline group stays a sibling unless it sits between two
					// sequential groups of the same format. Inline groups that reach here are
					// never siblings.
					if (!IsBetweenGroupsWithSameFormat(childrenGroupedByFormat, currentGroupIndex, true))
                    {
						return true;
					}
				}
			}
			return false;
		}

		private bool IsFirstChildInGroupNested(List<ReferenceNodes> childrenGroupedByFormat, int currentGroupIndex, bool mustHaveStartingValue)
        {
			if (childrenGroupedByFormat != null && currentGroupIndex > 0 && currentGroupIndex < childrenGroupedByFormat.Count - 1)
			{
				var currentFirstNode = childrenGroupedByFormat[currentGroupIndex]?.FirstOrDefault();
				if (currentFirstNode != null)
				{
					if(IsBetweenGroupsWithSameFormat(childrenGroupedByFormat, currentGroupIndex, true))
                    {
						if(!mustHaveStartingValue || currentFirstNode.Reference.HasTypeWithStartingValue())
                        {
							return true;
                        }
                    }
				}
			}
			return false;
        }

		/// <summary>
		/// Reconciles child nodes grouped by format such that irregular sibling nodes, namely:
		/// 1) "nested" siblings, whose format occurs twice between occurances of that format as a sibling itself;
		/// 2) nodes with the same number format as a node one level up appear as children, which the reference node
		/// may take as its parent, making them sibiblings of itself, thus reorganizing them;#
		/// 3) nodes with a format greater than or equal to its parent, when sharing the same gui indent.
		/// </summary>
		/// <returns>Count of nodes reconciled.</returns>
		public int ReconcileChildrenByFormat(bool allowSingleFormatOutlineReferences)
		{
			var count = 0;
			// This tracker lives for this call only, unlike ReferenceFormatsShifted, which is
			// static and shared by every node until a new root is created.
			var shiftedFirstLevelFormats = new ReferenceFormatParentFormats();
			// Children are grouped only by exact format match, so each run of consecutive children
			// sharing a format becomes one group. For example, 1, 2, (a), (b), 3 gives three
			// groups: [1, 2], [(a), (b)], [3]. The checks below work on those runs, not on
			// individual children.
			var childrenGroupedByFormat = GroupByFormat(Children.Values, Reference.FormatMatch.Exact);
			if (childrenGroupedByFormat != null && childrenGroupedByFormat.Count > 1)
			{
				// Reconciliation is attempted only when there are at least two groups. The root is
				// always reconciled. Any other node is reconciled only when one of three patterns
				// is present: a misaligned inline leader, a group sandwiched between two groups of
				// the same format, or a group whose format already exists one level below the
				// previous group's last node.
				if (IsRoot || HasMisalignedInlineButTreatedAsOutlineChildren(childrenGroupedByFormat) || HasChildrenNestedBetweenFormats(childrenGroupedByFormat) || HasChildrenWithFormatExistingAtNextLevel(childrenGroupedByFormat, true, false))
				{
					var reconciledChildren = new List<ReferenceNodes>();
					for (var groupIndex = 0; groupIndex < childrenGroupedByFormat.Count; ++groupIndex)
					{
						var childGroup = childrenGroupedByFormat[groupIndex];
						if (childGroup != null)
						{
							// A group sandwiched between same-format groups whose first node has a
							// starting value skips the single-node and first-group handling. It
							// goes straight to the sibling test, so it can be moved under the
							// preceding node.
							if (!IsFirstChildInGroupNested(childrenGroupedByFormat, groupIndex, true))
                            {
								if (childGroup.Count <= 1)
								{
									var grandChildrenAdopted = new ReferenceNodes();
									if (childGroup.Count == 1)
									{
										// A lone child with a keyword keeps its place as a group
										// of its own.
										if (childGroup[0].Reference.HasKeyword())
										{
											//Keep node in its aligned location.
											reconciledChildren.Add(childrenGroupedByFormat[groupIndex]);
											continue;
										}
										if (allowSingleFormatOutlineReferences)
										{
											//Keep node in its aligned location.
											reconciledChildren.Add(childrenGroupedByFormat[groupIndex]);
											continue;
										}
										// A lone child with neither a keyword nor the
										// single-format allowance is dropped from this node. Its
										// children become children of this node. If it had none,
										// it simply disappears from the tree and is counted.
										if (RemoveChildAndAdoptGrandchildren(childGroup[0], grandChildrenAdopted))
										{
											if (grandChildrenAdopted.Count > 0)
											{
												reconciledChildren.Add(grandChildrenAdopted);
												count += grandChildrenAdopted.Count;
											}
										}
										count += childGroup.Count;
										continue;
									}
									// An empty group has nothing to place, so the loop moves to
									// the next group.
									if (grandChildrenAdopted.Count == 0)
									{
										continue;
									}
								}
								// The first group that survives becomes the anchor. Every later
								// group is compared against the last node of the last reconciled
								// group.
								if (reconciledChildren.Count == 0)
								{
									//Keep first main array of nodes in their aligned location.
									reconciledChildren.Add(childrenGroupedByFormat[groupIndex]);
									continue;
								}
							}
							if (IsSibling(reconciledChildren, childrenGroupedByFormat, groupIndex, shiftedFirstLevelFormats))
							{
								reconciledChildren.Add(childGroup);
							}
							else
							{
								// A group that is not a sibling is moved under the last node of
								// the last reconciled group. It is added there first and only then
								// removed from this node, so the nodes always have a parent set
								// while they move.
								var parentReferenceNodes = reconciledChildren[reconciledChildren.Count - 1];
								var parentReferenceNode = parentReferenceNodes[parentReferenceNodes.Count - 1];
								parentReferenceNode.AddChildren(childGroup);
                                RemoveChildren(childGroup);
								// The move is recorded by child format and parent format in the
								// static tracker. Later IsSibling calls anywhere in the tree treat
								// that format pair as already shifted.
								ReferenceFormatsShifted.Add(childGroup[0]?.Reference?.Number.FormatWithKeyword, parentReferenceNode.Reference?.Number.FormatWithKeyword);
								count += childGroup.Count;
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Reconciles grand child nodes grouped by format such that irregular sibling nodes, namely:
		/// 1) "nested" siblings, whose format occurs twice between occurances of that format as a sibling itself;
		/// 2) nodes with the same number format as a node one level up appear as children;
		/// 3) nodes with a format greater than or equal to its parent, when sharing the same gui indent.
		/// </summary>
		/// <returns>Count of nodes reconciled.</returns>
		public static int ReconcileChildrenByFormat(ReferenceNode referenceNode, bool allowSingleFormatOutlineReferences)
		{
			var count = 0;
			if (referenceNode != null)
			{
				count += referenceNode.ReconcileChildrenByFormat(allowSingleFormatOutlineReferences);
				foreach (var child in referenceNode.Children)
				{
					count += ReconcileChildrenByFormat(child.Value, allowSingleFormatOutlineReferences);
				}
			}
			return count;
		}
		/// <summary>
		/// Adopts all the children of these child, that is, promotes them to direct child status.
		/// </summary>
		/// <param name="child"></param>
		public void AdoptChildren(ReferenceNode child)
		{
			if (child != null)
			{
				if (child.ChildCount > 0)
				{
					AddChildren(child.Children.Values);
					child.RemoveChildren();
				}
			}
		}
		/// <summary>
		/// Removes a child node and promotes its children to take the child node's place in the hierarchy.
		/// </summary>
		/// <param name="childNode">Child to remove.</param>
		/// <param name="grandChildrenAdopted">Grandchildren adopted with child removed.</param>
		/// <returns>True, if child removed; false, otherwise.</returns>
		protected bool RemoveChildAndAdoptGrandchildren(ReferenceNode childNode, List<ReferenceNode> grandChildrenAdopted)
		{
			var removed = false;
			if (childNode != null)
			{
				// The child is removed before its children are moved up, so the grandchildren have
				// this node's id order to check against. A child with no children is still
				// removed, but the method returns false for it.
				RemoveChild(childNode);
				if (childNode.ChildCount > 0)
				{
					if (grandChildrenAdopted != null)
					{
						// The list is cleared first, so it holds only the grandchildren moved by
						// this call.
						grandChildrenAdopted.Clear();
						grandChildrenAdopted.AddRange(childNode.Children.Values);
					}
					// Grandchildren whose ids are lower than this node's id are refused by
					// AddChild. They are still detached from the removed child by RemoveChildren
					// below.
					AddChildren(childNode.Children.Values);
					// The removed child's children are detached last, after they have been added
					// here. Doing this first would leave an empty list to adopt.
					childNode.RemoveChildren();
					removed = true;
				}
			}

			return removed;
		}
		/// <summary>
		/// Compares node's to determine if a node should be considered invalid and removed from the hierarchy.
		/// </summary>
		/// <param name="siblingNode">Sibling node to compare with.</param>
		/// <returns>True, if node should delete; false, otherwise.</returns>
		protected bool IsInvalidWhenComparedToThisSibling(ReferenceNode siblingNode)
		{
			var invalid = false;
			// Only references inside a multi-reference cluster can be judged invalid here.
			if (Reference.Cluster != null //Declared a single reference which may occur outside a cluster if it occured in an accompanying text block.
				&& !Reference.Cluster.IsSingleReference()
				&& siblingNode != null)
			{
				var siblingReference = siblingNode.Reference;
				var includeKeyword = Reference.IncludeKeywordWhenComparingTo(siblingReference);
				// Invalidation needs the same format and a number difference of zero, that is a
				// repeat of the sibling's number.
				if ((siblingReference.HasSameFormat(Reference, includeKeyword, false, StringComparison.OrdinalIgnoreCase))
						&& siblingReference.IsDifference(Reference, new decimal[] { 0 })
						)
				{ 
					//RULE: Inline token sequences between two and three sentence endings are belong of the two and three token
					//version of the same reference and should not be classified as citations by themselves.
					if ((siblingReference.Cluster != null)
						&& siblingReference.Cluster.IsSingleReference()
						&& Reference.IsBetweenPunctuation(ReferencesManager.ReferenceBetweenPunctuationIsNotTarget))
					{
						invalid = true;
					}
					//RULE: When the whole cluster is a sequence, e.g., Equation..., there is nothing in the
					//accompanying text that should convince us otherwise...
					else if (Reference.Cluster.IsReferenceInSequence(Reference))
					{
						invalid = true;
					}
					//RULE: Accompanying text indicating a reference is being made, e.g., [r] ...at example... for section 4.8, example... It
					// Could also be an indicator...of Example...in Figure...
					else if (Reference.Cluster.IsPrecededByReferenceIndicatorText(Reference))
					{
						invalid = true;
					}
				}
			}
			return invalid;
		}
		/// <summary>
		/// Reconciles inconsistent inline children.
		/// </summary>
		/// <param name="allowSingleFormatOutlineReferences">Flag indicating whether or not to allow single format outline references.</param>
		/// <returns>Count of inconsistent inline children.</returns>
		public int ReconcileInconsistentInlineChildren(bool allowSingleFormatOutlineReferences)
		{
			var count = 0;
			// The children are copied into a list, because removals below change Children while
			// the loop runs.
			var children = Children.Values.ToList();
			for (var childIndex = 0; childIndex < children.Count; ++childIndex)
			{
				var child = children[childIndex];
				if (child != null //Term definitions are not removed because of their children.
					&& child.Reference.Type != Reference.ReferenceType.TermDefinition)
				{
					// A child with an inconclusive format is checked only when it is the first
					// child.
					if (!child.Reference.Number.FormatInconclusive || childIndex == 0)
					{
						if (childIndex == 0)
						{
							// A typed inline first child that does not start its sequence, and
							// that its cluster marks as a probable inline reference source, is
							// removed. Its children move up to this node. The count includes the
							// child plus any adopted grandchildren.
							if (child.Reference.Typed && child.Reference.Inline && IsChildWithNonStartingValue(child.Reference))
							{
								if (child.Reference.Cluster != null && child.Reference.Cluster.IsProbablyInlineReferenceSource
										(child.Reference, false, ReferencesManager.ReferenceBetweenPunctuationIsNotTarget))
								{
									var grandChildrenAdopted = new ReferenceNodes();
									if (RemoveChildAndAdoptGrandchildren(child, grandChildrenAdopted))
									{
										++count;
										if (grandChildrenAdopted.Count > 0)
										{
											count += grandChildrenAdopted.Count;
										}
									}
								}
							}
						}
						else
						{
							var olderSibling = children[childIndex - 1];
							var olderSiblingReference = olderSibling.Reference;
							// Where the child does not follow its older sibling, the older sibling
							// is removed if it is a typed inline source. Otherwise an untyped
							// inline child is removed, and its children go under the older sibling
							// or that sibling's last child.
							if (olderSiblingReference.Type != Reference.ReferenceType.TermDefinition //Probaby not safe to proceed with this comparison if field above is none. Specifc field is not tested...
								&& !TextComparison.IsFollowing(Reference.GetPlacement(olderSiblingReference, children[childIndex].Reference, true, false, false, StringComparison.OrdinalIgnoreCase), true))
							{
								var grandChildrenAdopted = new ReferenceNodes();
								if (olderSiblingReference.Typed && olderSiblingReference.Cluster != null && olderSiblingReference.Cluster.IsProbablyInlineReferenceSource
									   (olderSiblingReference, false, ReferencesManager.ReferenceBetweenPunctuationIsNotTarget))
								{
									if (RemoveChildAndAdoptGrandchildren(olderSibling, grandChildrenAdopted))
									{
										++count;
										if (grandChildrenAdopted.Count > 0)
										{
											count += grandChildrenAdopted.Count;
										}
									}
								}
								else
								if (child.Reference.Typed == false && child.Reference.Cluster != null && child.Reference.Cluster.IsProbablyInlineReferenceSource
										(child.Reference, false, ReferencesManager.ReferenceBetweenPunctuationIsNotTarget))
								{
									if (RemoveChildAndRelocateChildren(child, olderSibling))
									{
										++count;
										// grandChildrenAdopted is never filled on this branch, so
										// only the removed child is counted.
										if (grandChildrenAdopted.Count > 0)
										{
											count += grandChildrenAdopted.Count;
										}
									}
								}
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Recursively reconciles inconsistent inline children.
		/// </summary>
		/// <param name="referenceNode">Reference node whose children to reconcile.</param>
		/// <param name="allowSingleFormatOutlineReferences">Flag indicating whether or not to allow single format outline references.</param>
		/// <returns>Count of inconsistent inline children.</returns>
		public static int ReconcileInconsistentInlineChildren(ReferenceNode referenceNode, bool allowSingleFormatOutlineReferences)
		{
			var count = 0;
			if (referenceNode != null)
			{
				count += referenceNode.ReconcileInconsistentInlineChildren(allowSingleFormatOutlineReferences);
				foreach (var child in referenceNode.Children)
				{
					count += ReconcileInconsistentInlineChildren(child.Value, allowSingleFormatOutlineReferences);
				}
			}
			return count;
		}

		public bool IsChildOfRoot()
        {
			if(this.Parent != null)
            {
				if (this.Parent.IsRoot)
					return true;
            }
			return false;
        }
		public bool IsFirstChildSibling()
        {
			return Children.Count > 0 && Reference.IsSibling(Children.Values[0].Reference, Reference, true, true);
        }
		/// <summary>
		/// Removes child and relocates its children onto the specified node.
		/// </summary>
		/// <param name="childNode">Child to remove.</param>
		/// <param name="fosterParentNode">Foster parent node.</param>
		/// <returns></returns>
		public bool RemoveChildAndRelocateChildren(ReferenceNode childNode, ReferenceNode fosterParentNode)
		{
			var removed = false;
			// Nothing is done unless this node has children. Returning true requires the child to
			// actually be a child of this node.
			if ((childNode != null) && (fosterParentNode != null) && ChildCount > 0)
			{
				if (childNode.ChildCount > 0)
				{
					// An empty foster parent takes the grandchildren directly. Otherwise they go
					// under the foster parent's last child, which continues that sequence one
					// level down.
					if (fosterParentNode.ChildCount == 0)
					{
						fosterParentNode.AddChildren(childNode.Children.Values);
					}
					else
					{
						var adoptingSibling = fosterParentNode.Children.Values[fosterParentNode.Children.Count - 1];
						adoptingSibling.AddChildren(childNode.Children.Values);
					}
				}
				// The removed child's own list is cleared, even when nothing was re-added.
				childNode.RemoveChildren();
				removed = RemoveChild(childNode);
			}
			return removed;
		}

		/// <summary>
		/// If invalid, removes an inline reference child, promoting its children to take its place.
		/// Presumes that the inline child is actually a sibling, but for some reference, it wasn't placed as such.
		/// </summary>
		/// <param name="referenceNode">Inline child to possibly remove, because it is not a citation.</param>
		/// <returns>True, if the inline child was removed because it was invalid; false, otherwise.</returns>
		public bool RemoveIfInvalidInlineReference(ReferenceNode referenceNode)
		{
			var removed = false;
			if (referenceNode != null)
			{
				var cluster = referenceNode.Reference.Cluster;
				if (ChildCount > 1 && cluster != null && !cluster.IsSingleReference())
				{
					var previousAndNextNodes = GetPreviousAndNextNodes(referenceNode);
					if (previousAndNextNodes != null)
					{
						var previousNode = previousAndNextNodes.Item1;
						var nextNode = previousAndNextNodes.Item2;
						// The first child is compared with the next sibling and, if invalid, is
						// removed with its children moved up to this node. A middle or last child
						// is compared with the previous sibling first, then the next. If it is
						// invalid, its children are moved under the previous sibling.
						if (previousNode == null && nextNode != null)
						{
							if (referenceNode.IsInvalidWhenComparedToThisSibling(nextNode))
							{
								RemoveChildAndAdoptGrandchildren(referenceNode, null);
								removed = true;
							}
						}
						else if (previousNode != null)
						{
							var invalid = referenceNode.IsInvalidWhenComparedToThisSibling(previousNode);
							if (!invalid && nextNode != null)
							{
								invalid = referenceNode.IsInvalidWhenComparedToThisSibling(nextNode);
							}
							if (invalid)
							{
								removed = RemoveChildAndRelocateChildren(referenceNode, previousNode);
							}
						}
					}
				}
			}
			return removed;
		}
		#endregion
		#region Finished
		#region GroupReferencesByCommonality
		public static List<ReferenceNodes> GroupByCluster(IList<ReferenceNode> referenceNodes)
		{
			List<ReferenceNodes> groups = null;
			if (referenceNodes != null && referenceNodes.Count > 0)
			{
				groups = new List<ReferenceNodes>();
				var group = new ReferenceNodes();
				groups.Add(group);
				foreach (var node in referenceNodes)
				{
					if (node != null)
					{
						if (group.Count == 0)
						{
							group.Add(node);
						}
						else
						{
							var lastNodeOfGroup = group[group.Count - 1];
							var lastClusterOfGroup = lastNodeOfGroup.Reference.Cluster;
							// Nodes with no cluster always start a new group.
							if(lastClusterOfGroup != null && node.Reference.Cluster != null && node.Reference.Cluster.Equals(lastClusterOfGroup))
							{
								group.Add(node);
							}
							else
							{
								group = new ReferenceNodes() { node };
								groups.Add(group);
							}
						}
					}
				}
			}
			return groups;
		}

		public int RemoveChildrenIfInSameCluster()
		{
			var count = 0;
			if (Children.Count > 0)
			{
				var groupsByCluster = GroupByCluster(Children.Values);
				// Children are removed only when every child falls in one cluster group.
				if (groupsByCluster != null && groupsByCluster.Count == 1)
				{
					var group = groupsByCluster[0];
					// The loop runs backwards, so removal and adoption do not disturb the
					// positions of the group members not yet handled.
					for (var childIndex = group.Count - 1; childIndex >= 0; --childIndex)
					{
						var childToRemove = group[childIndex];
						RemoveChildAndAdoptGrandchildren(childToRemove, null);
						++count;
					}
				}
			}
			return count;
		}
		public static List<ReferenceNodes> GroupByNumber(IList<ReferenceNode> referenceNodes)
		{
			List<ReferenceNodes> groups = null;
			if (referenceNodes != null && referenceNodes.Count > 0)
			{
				groups = new List<ReferenceNodes>();
				var group = new ReferenceNodes();
				groups.Add(group);
				foreach (var node in referenceNodes)
				{
					if (node != null)
					{
						if (group.Count == 0)
						{
							group.Add(node);
						}
						else
						{
							var lastReferenceOfGroup = group[group.Count - 1].Reference;
							// Consecutive nodes belong together only when they share format and
							// keyword and their numbers differ by zero.
							if (lastReferenceOfGroup != null && lastReferenceOfGroup.HasSameFormat(node.Reference, true, false, StringComparison.OrdinalIgnoreCase) && lastReferenceOfGroup.IsDifference(node.Reference, new decimal[] { 0 }))
							{
								group.Add(node);
							}
							else
							{
								group = new ReferenceNodes() { node };
								groups.Add(group);
							}
						}
					}
				}
			}
			return groups;
		}

		public int RemoveChildrenIfAllSiblingsHaveTheSameNumber(bool removeInlineOnly = true)
		{
			var count = 0;
			if (Children.Count > 0)
			{
				var groupsByCluster = GroupByNumber(Children.Values);
				// All children must form a single group, each sharing the format and number of the
				// one before it. Headings are never removed, and with removeInlineOnly only inline
				// children are removed.
				if (groupsByCluster != null && groupsByCluster.Count == 1)
				{
					var group = groupsByCluster[0];
					for (var childIndex = group.Count - 1; childIndex >= 0; --childIndex)
					{
						var childToRemove = group[childIndex];
						if (removeInlineOnly == false || childToRemove.Reference.Inline)
						{
							if (childToRemove.Reference.IsHeading() == false)
							{
								RemoveChildAndAdoptGrandchildren(childToRemove, null);
								++count;
							}
						}
					}
				}
			}
			return count;
		}

		#endregion
		public int RemoveMisalignedInlineChildren()
		{
			var count = 0;
			if(Children.Count > 0)
			{
				var children=Children.Values.ToList();
				for(var childIndex=0;childIndex < children.Count; ++childIndex)
				{
					var child = children[childIndex];
					//Blatent assumption here, that the children are aligned inline together at the beginning or outline together at the end.
					if (child.Reference.Inline == false)
					{
						break;
					}
					if (childIndex + 1 < children.Count)
					{
						var nextChild = children[childIndex + 1];
						// An inline child is removed when all of these hold: its alignment differs
						// from the next child's, it has the same format, it is on the same story
						// line, it is not one less than or equal to the next number, and it does
						// not carry a starting value.
						if (!Reference.HasSiblingAlignment(child.Reference, nextChild.Reference)
							&& child.Reference.HasSameFormat(nextChild.Reference, false, false, StringComparison.OrdinalIgnoreCase)
							&& child.Reference.StoryLineNumber == nextChild.Reference.StoryLineNumber
							&& !child.Reference.IsDifference(nextChild.Reference, new decimal[] {-1, 0})
							//Child Term Definitions should not be removed because they are not aligned with
							//the parent when they are the only child.
							&& !child.Reference.HasTypeWithStartingValue()
							)
						{
							RemoveChildAndAdoptGrandchildren(child, null);
							++count;
						}
					}
				}
			}
			return count;
		}

		#region WriteToFile
		/// <summary>
		/// Writes summary information, such as count of references, to the specified file stream.
		/// </summary>
		/// <param name="fileStream">File stream to which to write reference information.</param>
		/// <param name="referenceNode">Root node of reference node hierarchy.</param>
		public static void WriteHierarchySummaryToFile(FileStream fileStream, ReferenceNode referenceNode)
		{
			if (referenceNode != null && referenceNode.IsRoot)
			{
				var description = new StringBuilder();
				var referenceCountForHierarchy = 0;
				if (referenceNode.ReferenceToNodeMap != null)
				{
					referenceCountForHierarchy = referenceNode.ReferenceToNodeMap.Count;

				}
				description.AppendFormat("References in hierarchy: {0}", referenceCountForHierarchy);
				description.Append(Environment.NewLine);

				// Each write encodes with UTF-8 and a byte-order mark flag, but GetBytes writes no
				// preamble. Only the text bytes are written.
				var textBytes = new UTF8Encoding(true).GetBytes(description.ToString());
				fileStream.Write(textBytes, 0, textBytes.Length);
			}
		}
		#endregion

		#region Private - GetInconsistencies
		/// <summary>
		/// Checks whether a child is followed by a sibling whose placement is not compatible with it.
		/// </summary>
		/// <param name="children"></param>
		/// <param name="childIndex"></param>
		/// <param name="ignoreIfStartingValue"></param>
		/// <returns></returns>
		private bool IsChildFollowedByDifferentFormatSiblings(List<ReferenceNode> children, int childIndex, bool ignoreIfStartingValue)
		{
			if (children != null && childIndex >= 0 && childIndex + 1 < children.Count)
			{
				var nextSibling = children[childIndex + 1];
				if (nextSibling != null)
				{
					var referenceCurrentChild = children[childIndex].Reference;
					// Placement is asked with the next sibling first and the current child second.
					if (TextComparison.IsCompatible(Reference.GetPlacement(nextSibling.Reference, referenceCurrentChild, true, false, false, StringComparison.OrdinalIgnoreCase)) == false)
					{
						if (!ignoreIfStartingValue || !referenceCurrentChild.HasTypeWithStartingValue())
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private bool IsMiddleChildInconsistentFormat(List<ReferenceNode> children, int childIndex)
		{
			if (children != null && childIndex >= 0 && childIndex < children.Count)
			{
				var currentChild = children[childIndex];
				if (childIndex < children.Count - 1)
				{
					var nextChild = children[childIndex + 1];
					if (nextChild != null)
					{
						return (TextComparison.IsCompatible(Reference.GetPlacement(currentChild.Reference, nextChild.Reference, true, false, false, StringComparison.OrdinalIgnoreCase)) == false);
					}
				}
			}
			return false;
		}

		private bool IsLastChildInconsistentFormat(List<ReferenceNode> children, int childIndex)
		{
			if (children != null && childIndex >= 0 && childIndex < children.Count)
			{
				var currentChild = children[childIndex];
				if (childIndex == children.Count - 1)
				{
					var precedingChild = children[childIndex - 1];
					if (precedingChild != null && precedingChild.Reference.HasKeyword() && currentChild.Reference.HasKeyword())
					{
						if (precedingChild.Reference.HasMatchingKeywords(currentChild.Reference, false, StringComparison.OrdinalIgnoreCase) == false)
						{
							return false;
						}
						return true;
					}
					// The last child is inconsistent when it has no starting value, unless both it
					// and the preceding child have keywords. In that case matching keywords
					// decide.
					return currentChild.Reference.HasTypeWithStartingValue() == false;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the index of the group and the index within that group of the specified node.
		/// </summary>
		/// <param name="childrenGroupedByFormat">Children grouped by format.</param>
		/// <param name="referenceNode">Node to locate.</param>
		/// <returns>Group index and index within the group; -1 for each when not found.</returns>
		private Tuple<int, int> GetReferenceNodeIndexes(List<ReferenceNodes> childrenGroupedByFormat, ReferenceNode referenceNode)
		{
			var groupIndex = -1;
			var indexInGroup = -1;
			if (referenceNode != null && childrenGroupedByFormat != null && childrenGroupedByFormat.Count > 0)
			{
				for (var currentGroupIndex = 0; currentGroupIndex < childrenGroupedByFormat.Count; ++currentGroupIndex)
				{
					var group = childrenGroupedByFormat[currentGroupIndex];
					if (group != null && group.Count != 0)
					{
						for (var nodeIndex = 0; nodeIndex < group.Count; ++nodeIndex)
						{
							// The search continues after a match, so the last occurrence wins.
							// Both indexes are -1 when the node is missing.
							var node = group[nodeIndex];
							if (referenceNode.Equals(node))
							{
								indexInGroup = nodeIndex;
								groupIndex = currentGroupIndex;
							}
						}
					}
				}
			}
			return new Tuple<int, int>(groupIndex, indexInGroup);
		}

		private bool IsInconsistentFormatDueToMisalignedParent(List<ReferenceNodes> childrenGroupedByFormat, ReferenceNode referenceNode)
		{
			if (referenceNode != null && childrenGroupedByFormat != null && childrenGroupedByFormat.Count > 1)
			{
				var indexes = GetReferenceNodeIndexes(childrenGroupedByFormat, referenceNode);
				if (indexes != null)
				{
					var groupIndex = indexes.Item1;
					if (groupIndex > 0)
					{
						var group = childrenGroupedByFormat[groupIndex];
						var indexInGroup = indexes.Item2;
						// A misaligned parent explains the format change when the node opens a
						// later group, or closes one whose first node has a correct parent.
						if (indexInGroup == 0 && referenceNode.HasCorrectParentUsingAutoData())
						{
							return true;
						}
						if (indexInGroup == group.Count - 1)
						{
							if (referenceNode.HasCorrectParentUsingAutoData())
							{
								return true;
							}
							if (group[0].HasCorrectParentUsingAutoData())
							{
								var firstNodeIndexes = GetReferenceNodeIndexes(childrenGroupedByFormat, group[0]);
								if (firstNodeIndexes != null && firstNodeIndexes.Item1 == groupIndex)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Whether or not the child reference does not start its sequence with a starting value.
		/// </summary>
		/// <param name="childReference">Child reference to check.</param>
		/// <returns>True, if the child has a non-starting value; false, otherwise.</returns>
		public bool IsChildWithNonStartingValue(Reference childReference)
		{
			var nonStartingValue = false;
			if (!childReference.HasTypeWithStartingValue())
			{
				// For a cascading child, the cascading starting-value rule decides. Otherwise a
				// child that neither cascades nor follows this node's number has a non-starting
				// value.
				if (Reference.IsCascading(Reference, childReference, true, false, true))
				{
					if (!Reference.IsCascadingChildWithStartingValue(Reference, childReference))
					{
						nonStartingValue = true;
					}
				}
				else if (!Reference.IsCascadingValue(Reference, childReference))
				{
					var placement = Reference.GetPlacement(Reference, childReference, true, false, false, StringComparison.OrdinalIgnoreCase);
					if (placement == TextComparison.ComparisonResult.None || !TextComparison.IsFollowing(placement, true))
					{
						nonStartingValue = true;
					}
				}
			}
			return nonStartingValue;
		}

		public bool IsOnlyChildDueToInconsistentDecorations(Reference childReference)
		{
			return childReference.Node.IsOnlyChild() && Reference.IsSiblingWithInconsistentDecorations(Reference, childReference, true);
		}

		private void AddNonStartingValueWarning(List<Tuple<Reference, Reference.Inconsistency>> inconsistencies, Reference reference)
		{
			// A lone child that differs from the parent only by decoration is reported as an
			// incompatible format rather than out of order.
			if (IsOnlyChildDueToInconsistentDecorations(reference))
			{
				inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(reference, Reference.Inconsistency.IncompatibleFormat));
				return;
			}
			inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(reference, Reference.Inconsistency.OutOfOrder));
		}

		private bool FormatShiftDueToAlignment(Reference olderSiblingReference, Reference reference)
		{
			// A starting value paired with a change between inline and outline alignment counts as
			// a shift, not an inconsistency.
			if (olderSiblingReference != null && reference != null
				&& reference.HasTypeWithStartingValue()
				&& reference.Inline != olderSiblingReference.Inline)
			{
				return true;
			}
			return false;
		}

		private bool IgnoreInconsistentFormat(List<ReferenceNode> children, int childIndex)
		{
			if (children != null && childIndex >= 0 && childIndex < children.Count)
			{
				var currentChild = children[childIndex];
				if (currentChild != null)
				{
					// Grouping is rebuilt from the current Children each time, not from the list
					// passed in.
					var childrenGroupedByFormat = GroupByFormat(Children.Values, Reference.FormatMatch.Exact);
					if (IsInconsistentFormatDueToMisalignedParent(childrenGroupedByFormat, currentChild))
					{
						return true;
					}
					if (childIndex > 0 && IsInconsistentFormatDueToMisalignedParent(childrenGroupedByFormat, children[childIndex - 1]))
					{
						return true;
					}
					// A starting value excuses an inconsistent format, except for a last child
					// whose keyword differs from its predecessor's.
					if (currentChild.Reference.HasTypeWithStartingValue())
					{
						if (childIndex == children.Count - 1)
						{
							var precedingChild = children[childIndex - 1];
							if (precedingChild != null && precedingChild.Reference.HasKeyword() && currentChild.Reference.HasKeyword())
							{
								return precedingChild.Reference.HasMatchingKeywords(currentChild.Reference, false, StringComparison.OrdinalIgnoreCase) == false;
							}
						}
						return true;
					}
				}
			}
			return false;
		}

		private bool IsInconsisentFormatChild(List<ReferenceNode> children, int childIndex, Reference olderSiblingReference, Reference childReference)
		{
			var inconsistent = Reference.IsSiblingWithInconsistentDecorations(olderSiblingReference, childReference, true);
			if (!inconsistent)
			{
				inconsistent = IsMiddleChildInconsistentFormat(children, childIndex);
			}
			if (!inconsistent)
			{
				inconsistent = IsLastChildInconsistentFormat(children, childIndex);
			}
			return inconsistent;
		}

		/// <summary>
		/// Gets siblings for a child with an index of the child at a given level.
		/// </summary>
		/// <param name="children"></param>
		/// <param name="indexOfChild"></param>
		/// <returns></returns>
		private ReferenceNode GetNestedSiblingsAndIndexIfNecessary(ref List<ReferenceNode> children, ref int indexOfChild)
		{
			ReferenceNode child = null;
			if (children != null && indexOfChild >= 0 && indexOfChild < children.Count)
			{
				child = children[indexOfChild];
				if (child != null)
				{
					// When the child belongs to a nested keyword sequence, its siblings and index
					// are swapped for that sequence. Order is then checked against the nested
					// references rather than direct children.
					var referenceIndex = ReferencesNested.GetReferenceIndex(child.Reference);
					if (referenceIndex != null)
					{
						var indexOfChildInReferenceIndex = referenceIndex.GetIndex(child.Reference);
						if (indexOfChildInReferenceIndex != -1)
						{
							children = referenceIndex.ReferenceNodes;
							indexOfChild = indexOfChildInReferenceIndex;
						}
					}
				}
			}
			return child;
		}

		/// <summary>
		/// Gets inconsistencies between children of this parent node.
		/// </summary>
		/// <param name="children">Children whose sequence to check for inconsistencies.</param>
		/// <param name="indexOfCurrentChild">Child to check for inconsistencies with younger sibling.</param>
		/// <param name="inconsistencies">Inconsistencies tracked in sequence.</param>
		private void GetChildrenInconsistencies(List<ReferenceNode> children, int indexOfCurrentChild, List<Tuple<Reference, Reference.Inconsistency>> inconsistencies)
		{
			if (children != null && inconsistencies != null)
			{
				var currentChild = GetNestedSiblingsAndIndexIfNecessary(ref children, ref indexOfCurrentChild);
				if (currentChild != null)
				{
					// Term definitions are never checked, and inconclusive formats are checked
					// only when first.
					if (currentChild.Reference.Type == Reference.ReferenceType.TermDefinition
						|| (currentChild.Reference.Number.FormatInconclusive && indexOfCurrentChild != 0))
					{
						return;
					}
					// check to see if we are at the beginning of the sequence
					// first child (a, 1, i) must have a starting value (a, 1, i), unless decorated. e.g. nested inline could be (x), (m), (n).
					if (indexOfCurrentChild == 0)
					{
						if (IsChildWithNonStartingValue(currentChild.Reference) == true)
                        {
                            //Do not flag a child that continues a parent's child sequences.
                            if (IsChildContinuedFromParentsOlderSibling(currentChild.Reference) == false)
                            {
                                AddNonStartingValueWarning(inconsistencies, currentChild.Reference);
                                return;
                            }
                        }
					}
					else
					{
						// we are now in the middle or end of the sequence.
						var precedingReference = children[indexOfCurrentChild - 1].Reference;

						//Since we may not ignore child term definitions (e.g. b) in "14.3 BUS COMMUNICATIONb)"),
						//yet they do not mesh with the numbered text context
						if (precedingReference.Type == Reference.ReferenceType.TermDefinition)
                        {
							if(IsChildWithNonStartingValue(currentChild.Reference))
                            {
								AddNonStartingValueWarning(inconsistencies, currentChild.Reference);
                            }
							return;
						}

						var placement = Reference.GetPlacement(precedingReference, children[indexOfCurrentChild].Reference, true, false, false, StringComparison.OrdinalIgnoreCase);
						// Placement flags are tested in order: preceding is out of order unless it
						// is a starting value, equal is repeated, following but not sequential is a
						// skipped value, and following must have matching keywords.
						if ((placement & TextComparison.ComparisonResult.Preceding)
							!= TextComparison.ComparisonResult.None)
						{
							if (!currentChild.Reference.HasTypeWithStartingValue())
							{
								inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(currentChild.Reference, Reference.Inconsistency.OutOfOrder));
							}
						}
						else if ((placement & TextComparison.ComparisonResult.Equal) != TextComparison.ComparisonResult.None)
						{
							inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(currentChild.Reference, Reference.Inconsistency.Repeated));
						}
						else if ((placement & TextComparison.ComparisonResult.Following) != TextComparison.ComparisonResult.None)
						{
							if ((placement & TextComparison.ComparisonResult.Sequential) == TextComparison.ComparisonResult.None)
							{
								inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(currentChild.Reference, Reference.Inconsistency.SkippedValue));
							}
							else if (precedingReference.HasMatchingKeywords(children[indexOfCurrentChild].Reference, false, StringComparison.OrdinalIgnoreCase) == false)
							{
								inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(currentChild.Reference, Reference.Inconsistency.OutOfOrder));
							}
						}
						else if (IsInconsisentFormatChild(children, indexOfCurrentChild, precedingReference, currentChild.Reference) == false)
						{
							if (IsChildWithNonStartingValue(currentChild.Reference))
							{
								AddNonStartingValueWarning(inconsistencies, currentChild.Reference);
							}
						}
						else
						{
							//There are three conditions under which a "repeated" numbering format may switch.
							//This seems to be a primitive rollover in disguise, because of table of contents sections with
							//inline sections than would not normally fall into the format. Furthermore, the sections reset
							//number location. Resignifying them as inline numbers, because of the switch in number alignment,
							//sorts them.
							if(FormatShiftDueToAlignment(currentChild.Reference, precedingReference))
							{
								return;
							}

							//Inconsistent formats caused by misaligned parents or starting values are ignored.
							if (IgnoreInconsistentFormat(children, indexOfCurrentChild))
							{
								return;
							}

							inconsistencies.Add(new Tuple<Reference, Reference.Inconsistency>(currentChild.Reference,
								Reference.Inconsistency.IncompatibleFormat));
						}
					}
				}
			}
		}
		private bool IsChildContinuedFromParentsOlderSibling(Reference reference)
		{
            var parent = reference?.Node?.Parent;
            if (parent != null && parent.HasOlderSibling(false))
            {
                var sibling = parent.GetSibling(-1);
                // The walk back skips older siblings of the parent that have no children.
                while (sibling != null
                    && sibling.Children.Count == 0
                    && sibling.HasOlderSibling(false))
                {
                    sibling = sibling.GetSibling(-1);
                }
                if (sibling != null && sibling.Children.Count > 0)
                {
                    var lastChildSiblingComparison = Reference.GetPlacement(sibling.Children.Last().Value.Reference, reference, true, false, false, StringComparison.OrdinalIgnoreCase);
                    if (TextComparison.IsFollowing(lastChildSiblingComparison, true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets inconsistencies of children for the calling node.
        /// It's important to note that children of children in different formats don not fall into this test. They are handled differently.
        /// </summary>
        /// <returns>Inconsistencies for calling node.</returns>
        public List<Tuple<Reference, Reference.Inconsistency>> GetChildrenInconsistencies()
		{
			var inconsistencies = new List<Tuple<Reference, Reference.Inconsistency>>();
			var children = Children.Values.ToList();
			for (var childIndex = 0; childIndex < children.Count; ++childIndex)
			{
				GetChildrenInconsistencies(children, childIndex, inconsistencies);
			}
			return inconsistencies;
		}

		public static List<Tuple<Reference, Reference.Inconsistency>> GetInconsistencies(ReferenceNode referenceNode)
		{
			var inconsistencies = new List<Tuple<Reference, Reference.Inconsistency>>();
			if (referenceNode != null)
			{
				// This node's children are checked before each subtree, so results are listed from
				// the top down.
				inconsistencies.AddRange(referenceNode.GetChildrenInconsistencies());
				var children = referenceNode.Children.Values.ToList();
				foreach (var child in children)
				{
					inconsistencies.AddRange(GetInconsistencies(child));
				}
			}
			return inconsistencies;
		}
		#endregion

		/// <summary>
		/// Writes description of the citation node to the specified file stream.
		/// </summary>
		/// <param name="fileStream">File stream to which to write reference information.</param>
		/// <param name="referenceNode">Reference node whose information is to be written to the file.</param>
		/// <param name="indentNode">Flag indicating whether or not to indent this reference node in resulting output.</param>
		/// <param name="requirementsMet">Requirements to meet for the reference to be processed and written to the file.</param>
		public static void WriteDescriptionToFile(FileStream fileStream, ReferenceNode referenceNode, bool indentNode, Reference.RequirementsMet requirementsMet = null)
		{
			if (referenceNode != null)
			{
				if (requirementsMet == null || requirementsMet(referenceNode.Reference))
				{
					if (referenceNode.Reference.Tokens != null && referenceNode.Reference.Tokens.Count > 0)
					{
						var description = new StringBuilder();
						if (referenceNode.IsRoot == false && indentNode)
						{
							// One tab is written per level below the root's direct children.
							for (var levelLooper = referenceNode.LevelForHierarchy; levelLooper > 0; --levelLooper)
							{
								description.Append('\t');
							}
						}
						description.Append(referenceNode);
						description.Append(Environment.NewLine);
						var textBytes = new UTF8Encoding(true).GetBytes(description.ToString());
						fileStream.Write(textBytes, 0, textBytes.Length);
					}
				}
			}
		}
		public static void WriteToFile(FileStream fileStream, ReferenceNode referenceNode, Reference.RequirementsMet requirementsMet = null)
		{
			if (referenceNode != null)
			{
				WriteDescriptionToFile(fileStream, referenceNode, true, requirementsMet);
				foreach (var child in referenceNode.Children)
				{
					WriteToFile(fileStream, child.Value, requirementsMet);
				}
			}
		}
		public void WriteToFile(string filename, Reference.RequirementsMet requirementsMet = null)
		{
			var executablePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The file is created beside the running assembly, and an existing file is
			// overwritten.
			using (var fileStream = File.Create(string.Format("{0}\\{1}", executablePath, filename)))
			{
				if (IsRoot)
				{
					WriteHierarchySummaryToFile(fileStream, this);
				}
				WriteDescriptionToFile(fileStream, this, true, requirementsMet);
				foreach (var child in Children)
				{
					WriteToFile(fileStream, child.Value, requirementsMet);
				}
				fileStream.Flush();
			}
		}
		/// <summary>
		/// Writes the reference node hierarchy "by level" to the destination file.
		/// </summary>
		/// <param name="filename">Destination file name.</param>
		/// <param name="requirementsMet">Requirements to meet for the reference information to be written to the file.</param>
		public void WriteLevelsToFile(string filename, Reference.RequirementsMet requirementsMet = null)
		{
			var executablePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			using (var fileStream = File.Create(string.Format("{0}\\{1}", executablePath, filename)))
			{
				if (IsRoot)
				{
					WriteHierarchySummaryToFile(fileStream, this);
				}

				// References are written grouped by format and then level, and term definitions
				// are left out.
				foreach (var formatAndLevels in ReferenceFormatsByLevel)
				{
					foreach (var format in formatAndLevels.Value)
					{
						foreach (var node in format.Value)
						{
							if (node != null &&
								node.Reference?.Type == Reference.ReferenceType.TermDefinition)
							{
								continue;
							}
							WriteDescriptionToFile(fileStream, node, false, requirementsMet);
						}
					}
				}
				fileStream.Flush();
			}
		}
		#endregion
		/// <summary>
		/// Converts calling reference node into a compact description, which may include a common description.
		/// </summary>
		/// <returns>Reference node as a description.</returns>
		public override string ToString()
		{
			StringBuilder description = new StringBuilder();
			if (IsRoot)
			{
				description.Append(RootKeyword);
			}
			else
			{
				if (Reference.KeywordIsSymbol)
				{
					// Symbol keywords are shown alongside their UTF-16 bytes in hex.
					description.AppendFormat("{0}[{1}]", ((IToken)Reference.FirstToken).Text, BitConverter.ToString(Encoding.Unicode.GetBytes(((IToken)Reference.FirstToken).Text)));
				}
				else
				{
					description.AppendFormat("{0}", Reference.Description);
				}
			}
			if (string.IsNullOrEmpty(Reference.KeywordInherited) == false)
			{
				description.AppendFormat(" ({0})", Reference.KeywordInherited);
			}
			if ((Parent != null) && (string.IsNullOrEmpty(Parent.Reference.Description) == false))
			{
				description.AppendFormat(" < {0}", Parent.Reference.Description);
			}
			description.AppendFormat(" <L:{0}", Level);
			var levelDelta = LevelDelta;
			if (levelDelta != 0)
			{
				// The sign and size of LevelDelta are shown only when it is non-zero. For example,
				// "|+2".
				var sign = levelDelta < 0 ? "-" : "+";
				description.AppendFormat("|{0}{1}", sign, Math.Abs(levelDelta));
			}
			if (Reference.Indentation != null)
			{
				description.AppendFormat("|{0}", Reference.GetIndentAsString());
			}
			description.AppendFormat("> ");
			description.AppendFormat("[{0}", Reference.StoryLineNumber);
			if (!Reference.Typed)
			{
				description.Append("|Auto");
			}
			description.Append("]");
			if (Reference.ReferenceTargetPossible == false)
			{
				description.AppendFormat(" (X)<-<<");
			}
			if (string.IsNullOrEmpty(Reference.DescriptionText) == false && Reference.Type != Reference.ReferenceType.TermDefinition)
			{
				description.AppendFormat(" => {0}", Reference.DescriptionText);
			}

			return description.ToString();
		}
		#endregion
		#endregion
	}
}
