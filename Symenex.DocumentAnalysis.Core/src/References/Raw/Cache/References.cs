/*
 * Provides in-memory indexes over ReferenceNode: a list with bulk removal and a parent-format
 * check, a per-key cache sorted by Id and its by-format form, a by-level grouping, a
 * Reference-to-node map and a format-then-level index. Each is a standard collection subclass
 * whose added methods ignore null nodes, and three of the Add methods swallow any exception and
 * report false. Nothing links the indexes, so a caller using several must add and remove each node
 * in every one.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    using System;
    using System.Collections.Generic;

    public class ReferenceNodes : List<ReferenceNode>
    {
        /// <summary>
        /// True when some node in the list has a parent reference, from
        /// ReferenceNode.GetParentReference, with the same format as the given node's reference,
        /// compared case-insensitively; false for a null node or reference.
        /// </summary>
        public bool HasParentWithSameFormat(ReferenceNode referenceNodeToMatch)
        {
            var referenceToMatch = referenceNodeToMatch?.Reference;
            if (referenceToMatch != null)
            {
                foreach (var referenceNode in this)
                {
                    if (referenceNode != null)
                    {
                        var parentReference = ReferenceNode.GetParentReference(referenceNode.Reference);
                        if (parentReference != null &&
                            referenceToMatch.HasSameFormat(parentReference, true, false, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public int RemoveIfCriteriaMet(ReferenceNode referenceNodeToMatch, Reference.ComparisonRequirementsMet comparisonRequirementsMet)
        {
            var referenceToMatch = referenceNodeToMatch?.Reference;
            var removedCount = 0;
            if (referenceToMatch != null && comparisonRequirementsMet != null)
            {
                // Walking backwards keeps RemoveAt from shifting entries not yet visited; null
                // entries are kept. Returns how many were removed.
                for (var index = this.Count - 1; index >= 0; index--)
                {
                    var referenceNode = this[index];
                    if (referenceNode != null && comparisonRequirementsMet(referenceNode.Reference, referenceToMatch))
                    {
                        this.RemoveAt(index);
                        removedCount++;
                    }
                }
            }

            return removedCount;
        }

        /// <summary>
        /// Same backward removal, testing each node's Reference alone.
        /// </summary>
        public int RemoveIfCriteriaMet(Reference.RequirementsMet requirementsMet)
        {
            var removedCount = 0;
            if (requirementsMet != null)
            {
                for (var index = this.Count - 1; index >= 0; index--)
                {
                    var referenceNode = this[index];
                    if (referenceNode != null && requirementsMet(referenceNode.Reference))
                    {
                        this.RemoveAt(index);
                        removedCount++;
                    }
                }
            }

            return removedCount;
        }
    }

    /// <summary>
    /// Groups nodes per key in a SortedList keyed by node Id, so each group enumerates in ascending
    /// Id order and holds one node per Id.
    /// </summary>
    public class ReferenceNodesListCache<TKey> : Dictionary<TKey, SortedList<int, ReferenceNode>>
    {
        public virtual bool Add(TKey key, ReferenceNode value)
        {
            var wasAdded = false;
            // Any exception, such as ArgumentNullException for a null key, is swallowed and
            // reported as false.
            try
            {
                if (value != null)
                {
                    // The group list is created on the first use of a key.
                    if (!this.TryGetValue(key, out var referenceNodeList))
                    {
                        referenceNodeList = new SortedList<int, ReferenceNode>();
                        this.Add(key, referenceNodeList);
                    }

                    // A node whose Id is already in the group is not stored and the first one
                    // stays, yet Add still reports true.
                    if (!referenceNodeList.ContainsKey(value.Id))
                    {
                        referenceNodeList.Add(value.Id, value);
                    }

                    wasAdded = true;
                }
            }
            catch
            {
                // ignored
            }

            return wasAdded;
        }

        /// <summary>
        /// Returns null, not an empty list, for an unknown key.
        /// </summary>
        public virtual SortedList<int, ReferenceNode> Get(TKey key)
        {
            return this.TryGetValue(key, out var referenceNodesList) ? referenceNodesList : null;
        }
    }

    /// <summary>
    /// Keys the cache by each node's Reference.Number.Format.
    /// </summary>
    public class ReferenceNodesByFormat : ReferenceNodesListCache<string>
    {
        public virtual bool Add(ReferenceNode referenceNode)
        {
            return referenceNode != null && this.Add(referenceNode.Reference.Number.Format, referenceNode);
        }

        public void Load(ReferenceNodes referenceNodes)
        {
            if (referenceNodes != null)
            {
                foreach (var referenceNode in referenceNodes)
                {
                    this.Add(referenceNode);
                }
            }
        }

        /// <summary>
        /// Removes the node by Id and drops the format key once its group is empty, so
        /// GetCountWithFormat reports 0 and the key no longer appears.
        /// </summary>
        public virtual bool Remove(ReferenceNode referenceNode)
        {
            var wasRemoved = false;
            if (referenceNode != null &&
                this.TryGetValue(referenceNode.Reference.Number.Format, out var referenceNodeList))
            {
                if (referenceNodeList.ContainsKey(referenceNode.Id))
                {
                    referenceNodeList.Remove(referenceNode.Id);
                    wasRemoved = true;
                }

                if (referenceNodeList.Count == 0)
                {
                    this.Remove(referenceNode.Reference.Number.Format);
                }
            }

            return wasRemoved;
        }

        /// <summary>
        /// A null or empty format returns 0 without a dictionary lookup.
        /// </summary>
        public int GetCountWithFormat(string format)
        {
            return !string.IsNullOrEmpty(format) && this.TryGetValue(format, out var referenceNodeList)
                       ? referenceNodeList.Count
                       : 0;
        }
    }

    /// <summary>
    /// Groups nodes by LevelForHierarchy in ascending level order; unlike the Id cache, a level's
    /// list keeps duplicates and Add returns true for every non-null node.
    /// </summary>
    public class ReferenceNodesByLevel : SortedList<int, ReferenceNodes>
    {
        public virtual bool Add(ReferenceNode referenceNode)
        {
            if (referenceNode != null)
            {
                if (!this.TryGetValue(referenceNode.LevelForHierarchy, out var nodesAtLevel))
                {
                    nodesAtLevel = new ReferenceNodes();
                    this.Add(referenceNode.LevelForHierarchy, nodesAtLevel);
                }

                nodesAtLevel.Add(referenceNode);
                return true;
            }

            return false;
        }

        public ReferenceNodes Get(int hierarchyLevel)
        {
            return this.TryGetValue(hierarchyLevel, out var referenceNodes) ? referenceNodes : null;
        }
    }

    /// <summary>
    /// Holds one node per Reference, using Reference's own equality; Add returns false and keeps
    /// the first node when the reference is already present, and any exception also yields false.
    /// </summary>
    public class ReferenceToReferenceNodeMap : Dictionary<Reference, ReferenceNode>
    {
        public bool Add(ReferenceNode referenceNode)
        {
            var wasAdded = false;
            try
            {
                if (referenceNode != null && referenceNode.Reference != null && !this.ContainsKey(referenceNode.Reference))
                {
                    this.Add(referenceNode.Reference, referenceNode);
                    wasAdded = true;
                }
            }
            catch
            {
                // ignored
            }

            return wasAdded;
        }

        public bool Remove(ReferenceNode referenceNode)
        {
            if (referenceNode != null && referenceNode.Reference != null && this.ContainsKey(referenceNode.Reference))
            {
                this.Remove(referenceNode.Reference);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null for a null reference or one not in the map.
        /// </summary>
        public ReferenceNode Get(Reference reference)
        {
            if (reference != null)
            {
                this.TryGetValue(reference, out var referenceNode);
                return referenceNode;
            }

            return null;
        }
    }

    /// <summary>
    /// Two-level index: format, then hierarchy level, then the nodes at that level. Add returns the
    /// inner ReferenceNodesByLevel result, and any exception, for example from a null format key,
    /// yields false.
    /// </summary>
    public class ReferenceFormatsByLevel : Dictionary<string, ReferenceNodesByLevel>
    {
        public bool Add(ReferenceNode referenceNode)
        {
            var wasAdded = false;
            try
            {
                if (referenceNode != null && referenceNode.Reference != null)
                {
                    if (!this.TryGetValue(referenceNode.Reference.Number.Format, out var nodesByLevel))
                    {
                        nodesByLevel = new ReferenceNodesByLevel();
                        this.Add(referenceNode.Reference.Number.Format, nodesByLevel);
                    }

                    wasAdded = nodesByLevel.Add(referenceNode);
                }
            }
            catch
            {
                // ignored
            }

            return wasAdded;
        }

        /// <summary>
        /// A null or empty format returns null without a lookup.
        /// </summary>
        public ReferenceNodesByLevel Get(string format)
        {
            return !string.IsNullOrEmpty(format) && this.TryGetValue(format, out var referenceNodesByLevel)
                       ? referenceNodesByLevel
                       : null;
        }
    }
}
