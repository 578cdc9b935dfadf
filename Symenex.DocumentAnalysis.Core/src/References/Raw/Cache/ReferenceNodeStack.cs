/*
 * Extends the standard stack of ReferenceNode with fallback versions of Peek, Pop and Push,
 * searches that walk the nodes from the most recently pushed one downward, and trimming methods
 * that pop from the top until a condition holds. The FindNode searches only read the stack, except
 * FindNode(int), which pops, as do PopAllAbove and PopWhile, so the order of calls decides what
 * later searches see.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    using System;
    using System.Collections.Generic;

    public class ReferenceNodeStack : Stack<ReferenceNode>
    {
        /// <summary>
        /// Returns the fallback on an empty stack, where the base Peek would throw
        /// InvalidOperationException.
        /// </summary>
        public ReferenceNode Peek(ReferenceNode nodeToReturnIfEmpty)
        {
            return this.Count > 0 ? this.Peek() : nodeToReturnIfEmpty;
        }

        /// <summary>
        /// Pushes node, or the fallback when node is null, and returns whichever was pushed; if
        /// both are null it throws ArgumentNullException and leaves the stack unchanged.
        /// </summary>
        public ReferenceNode Push(ReferenceNode node, ReferenceNode pushThisIfNodeIsNull)
        {
            var nodeToReturn = node;
            if (node != null)
            {
                this.Push(node);
            }
            else
            {
                if (pushThisIfNodeIsNull == null)
                {
                    throw new ArgumentNullException(nameof(pushThisIfNodeIsNull));
                }

                this.Push(pushThisIfNodeIsNull);
                nodeToReturn = pushThisIfNodeIsNull;
            }

            return nodeToReturn;
        }

        public ReferenceNode Pop(ReferenceNode nodeToReturnIfEmpty)
        {
            return this.Count > 0 ? this.Pop() : nodeToReturnIfEmpty;
        }

        /// <summary>
        /// Stack enumeration runs top to bottom, so the most recently pushed node whose reference
        /// has the type is returned; null when none matches.
        /// </summary>
        public ReferenceNode FindNode(Reference.ReferenceType referenceTypeToFind)
        {
            ReferenceNode nodeToReturn = null;
            if (this.Count > 0)
            {
                foreach (var node in this)
                {
                    var reference = ReferenceNode.GetReference(node);
                    if (reference != null && reference.Type == referenceTypeToFind)
                    {
                        nodeToReturn = node;
                        break;
                    }
                }
            }

            return nodeToReturn;
        }

        /// <summary>
        /// Returns the topmost node whose reference satisfies the relationship delegate against
        /// referenceToFind, or null when either of those two arguments is null or nothing matches.
        /// </summary>
        public ReferenceNode FindNode(
            Reference referenceToFind,
            Reference.RelationshipRequirementsMet referenceRelationshipRequirementsMet,
            Reference.RequirementsMet referenceLimitToCancelSearch = null)
        {
            ReferenceNode nodeToReturn = null;
            if (referenceToFind != null && referenceRelationshipRequirementsMet != null)
            {
                foreach (var node in this)
                {
                    var reference = ReferenceNode.GetReference(node);
                    if (reference != null)
                    {
                        // The limit is tested before the match, so a node that meets both ends the
                        // search without being returned; nodes without a reference neither stop
                        // nor match.
                        if (referenceLimitToCancelSearch != null && referenceLimitToCancelSearch(reference))
                        {
                            break;
                        }

                        if (referenceRelationshipRequirementsMet(reference, referenceToFind))
                        {
                            nodeToReturn = node;
                            break;
                        }
                    }
                }
            }

            return nodeToReturn;
        }

        /// <summary>
        /// Like the overload above, but the search goes on only while the third delegate accepts
        /// (reference, referenceToFind); its first rejection returns null even if that node would
        /// have matched.
        /// </summary>
        public ReferenceNode FindNode(
            Reference referenceToFind,
            Reference.RelationshipRequirementsMet referenceRelationshipRequirementsMet,
            Reference.RelationshipRequirementsMet referenceRelationshipRequirementsToContinueSearch)
        {
            ReferenceNode nodeToReturn = null;
            if (referenceToFind != null && referenceRelationshipRequirementsMet != null)
            {
                foreach (var node in this)
                {
                    var reference = ReferenceNode.GetReference(node);
                    if (reference != null)
                    {
                        if (referenceRelationshipRequirementsToContinueSearch != null && !referenceRelationshipRequirementsToContinueSearch(reference, referenceToFind))
                        {
                            break;
                        }

                        if (referenceRelationshipRequirementsMet(reference, referenceToFind))
                        {
                            nodeToReturn = node;
                            break;
                        }
                    }
                }
            }

            return nodeToReturn;
        }

        /// <summary>
        /// Pops until the top node's Level is at most levelToEqualize and returns that node, left
        /// on the stack. Example: levels 1, 2, 3, 4 from bottom to top with a target of 2 pop the 4
        /// and the 3 and return the 2; if every node is deeper, the stack empties and null is
        /// returned.
        /// </summary>
        public ReferenceNode FindNode(int levelToEqualize)
        {
            ReferenceNode node;
            do
            {
                // While we haven't found our matching node.
                if (this.Count <= 0)
                {
                    node = null;
                }
                else
                {
                    node = this.Peek();

                    // If the node we are looking at has more depth than we need :
                    // Pop it off the stack.
                    if (node.Level > levelToEqualize)
                    {
                        this.Pop();
                    }
                }
            }
            while (node != null && node.Level > levelToEqualize);

            return node;
        }

        /// <summary>
        /// Description is compared with ordinal, case-sensitive string equality; the topmost match
        /// or null is returned.
        /// </summary>
        public ReferenceNode FindNode(string textOfParentToFind)
        {
            ReferenceNode nodeToReturn = null;
            foreach (var node in this)
            {
                var reference = ReferenceNode.GetReference(node);
                if (reference != null && reference.Description == textOfParentToFind)
                {
                    nodeToReturn = node;
                    break;
                }
            }

            return nodeToReturn;
        }

        /// <summary>
        /// Checks each node above nodeToFind, top down, and returns false at the first reference
        /// the delegate rejects; nodeToFind itself is not checked. If nodeToFind is absent, the
        /// walk covers the whole stack. Null arguments or an empty stack return false.
        /// </summary>
        public bool MeetsCriteriaUpToNode(
            ReferenceNode nodeToFind,
            Reference reference,
            Reference.ComparisonRequirementsMet referenceRequirementsMet,
            bool includeRoot = false)
        {
            if (nodeToFind != null && this.Count > 0 && referenceRequirementsMet != null)
            {
                foreach (var node in this)
                {
                    if (nodeToFind.Equals(node))
                    {
                        break;
                    }

                    var nodeReference = ReferenceNode.GetReference(node);
                    if (nodeReference != null)
                    {
                        // Without includeRoot, reaching a root reference ends the walk as a pass.
                        if (!includeRoot && ReferenceNode.IsRootReference(nodeReference))
                        {
                            break;
                        }

                        if (!referenceRequirementsMet(nodeReference, reference))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns nodeToFind, left on top; if no node equals it, every node is popped and null is
        /// returned.
        /// </summary>
        public ReferenceNode PopAllAbove(ReferenceNode nodeToFind)
        {
            ReferenceNode nodeToReturn = null;
            while (this.Count > 0)
            {
                if (this.Peek().Equals(nodeToFind))
                {
                    nodeToReturn = nodeToFind;
                    break;
                }

                this.Pop();
            }

            return nodeToReturn;
        }

        /// <summary>
        /// Pops while the top node is not a root (unless includeRoot) and its Reference meets the
        /// delegate, returning the popped nodes top first. Null means the stack was empty or the
        /// delegate null; an empty list means the first top node failed at once.
        /// </summary>
        public List<ReferenceNode> PopWhile(Reference.RequirementsMet referenceRequirementsMet, bool includeRoot = false)
        {
            List<ReferenceNode> nodesPopped = null;
            if (this.Count > 0 && referenceRequirementsMet != null)
            {
                nodesPopped = new List<ReferenceNode>();
                var node = this.Peek();
                while (node != null && (!node.IsRoot || includeRoot) && referenceRequirementsMet(node.Reference))
                {
                    // Pop(null) and Peek(null) end the loop with a null node once the stack runs
                    // out instead of throwing.
                    var nodeChopped = this.Pop(null);
                    if (nodeChopped != null)
                    {
                        nodesPopped.Add(nodeChopped);
                    }

                    node = this.Peek(null);
                }
            }

            return nodesPopped;
        }

        /// <summary>
        /// Same trimming, testing comparisonRequirementsMet(node.Reference,
        /// referenceToCompareWith); a null referenceToCompareWith also returns null.
        /// </summary>
        public List<ReferenceNode> PopWhile(Reference referenceToCompareWith, Reference.ComparisonRequirementsMet comparisonRequirementsMet, bool includeRoot = false)
        {
            List<ReferenceNode> nodesPopped = null;
            if (this.Count > 0 && referenceToCompareWith != null)
            {
                nodesPopped = new List<ReferenceNode>();
                var node = this.Peek();
                while (node != null && (!node.IsRoot || includeRoot) && comparisonRequirementsMet(node.Reference, referenceToCompareWith))
                {
                    var nodeChopped = this.Pop(null);
                    if (nodeChopped != null)
                    {
                        nodesPopped.Add(nodeChopped);
                    }

                    node = this.Peek(null);
                }
            }

            return nodesPopped;
        }
    }
}
