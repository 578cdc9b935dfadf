/*
 * Maps each reference to the cluster that contains it and keeps ReferenceClusters, a list of
 * distinct clusters in the order first stored. Load asks CreateNewCluster for a cluster per token
 * list, gets the cluster's references and files each one through Add. Subclasses change only the
 * cluster type by overriding CreateNewCluster. ReferenceClustersAdded keeps the list free of
 * repeats, so Clear empties the list, the set and the map together.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceToReferenceClusterMap : Dictionary<Reference, ReferenceCluster>
    {
        #region Fields

        private List<ReferenceCluster> _referenceClusters;
        private HashSet<ReferenceCluster> _referenceClustersAdded;

        #endregion

        #region Public Properties

        public List<ReferenceCluster> ReferenceClusters
        {
            get { return _referenceClusters ?? (_referenceClusters = new List<ReferenceCluster>()); }
            set { _referenceClusters = value; }
        }

        /// <summary>
        /// Lets Add check in constant time whether a cluster is already listed.
        /// </summary>
        protected HashSet<ReferenceCluster> ReferenceClustersAdded
        {
            get { return _referenceClustersAdded ?? (_referenceClustersAdded = new HashSet<ReferenceCluster>()); }
            set { _referenceClustersAdded = value; }
        }

        #endregion

        #region Public Methods

        public new void Clear()
        {
            ReferenceClusters.Clear();
            ReferenceClustersAdded.Clear();
            base.Clear();
        }

        /// <summary>
        /// A reference that is already mapped keeps its first cluster, and the call returns false.
        /// Example: a cluster C yielding r1, r2 and r3 creates three map entries but one list
        /// entry. If r2 already belonged to a cluster D, r2 stays with D, while C is still listed
        /// through r1.
        /// </summary>
        public bool Add(Reference reference, ReferenceCluster referenceCluster)
        {
            bool added = false;

            try
            {
                if ((reference != null) && (referenceCluster != null) && (!ContainsKey(reference)))
                {
                    base.Add(reference, referenceCluster);

                    //this makes sure that we have one instance for each referenceCluster
                    //because a numberingCluster can have multiple entries because of different Types
                    // such as Title-Text, Number-Text, and Letter-Text
                    if (!ReferenceClustersAdded.Contains(referenceCluster))
                    {
                        ReferenceClusters.Add(referenceCluster);
                        ReferenceClustersAdded.Add(referenceCluster);
                    }

                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        public ReferenceCluster Get(Reference reference)
        {
            if (reference != null)
            {
                ReferenceCluster referenceCluster;
                // A miss leaves the out value null, and that null is what gets returned.
                TryGetValue(reference, out referenceCluster);

                return referenceCluster;
            }

            return null;
        }

        public bool IsPartOfCluster(Reference reference)
        {
            if (Get(reference) != null)
            {
                return true;
            }

            return false;
        }

        protected virtual ReferenceCluster CreateNewCluster(List<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            return new ReferenceCluster(tokens, tokenToReferenceMap);
        }

        /// <summary>
        /// The count covers every non-null token list, including one whose cluster yields null, no
        /// references, or only references that were already mapped. Such a cluster is not listed,
        /// because listing happens only inside Add.
        /// </summary>
        public int Load(List<List<ISequentialTokenPlus>> numberingClusters, TokenToReferenceMap tokenToReferenceMap)
        {
            var count = 0;
            if (numberingClusters != null)
            {
                foreach (List<ISequentialTokenPlus> tokens in numberingClusters)
                {
                    if (tokens != null)
                    {
                        ReferenceCluster referenceCluster = CreateNewCluster(tokens, tokenToReferenceMap);
                        List<Reference> references = referenceCluster.GetReferences();
                        if (references != null)
                        {
                            foreach (Reference reference in references)
                            {
                                Add(reference, referenceCluster);
                            }
                        }

                        count++;
                    }
                }
            }

            return count;
        }

        #endregion
    }
}
