/*
 * Holds one ReferenceIndex per nested keyword; the keywords are fixed at construction and matched
 * without regard to case. Add and GetReferenceIndex route a reference by its Keyword. A keyword
 * not registered at construction is never added later, so Add refuses such references and
 * GetReferenceIndex returns null for them. ClearReferenceIndexes empties every index but keeps the
 * keys.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferencesNested : Dictionary<string, ReferenceIndex>
    {
        #region Constructors

        public ReferencesNested(HashSet<string> nestedKeywords) : base(StringComparer.OrdinalIgnoreCase)
        {
            CreateNestedLookups(nestedKeywords);
        }

        #endregion

        #region Protected Methods

        protected void CreateNestedLookups(HashSet<string> nestedKeywords)
        {
            if (nestedKeywords != null)
            {
                foreach (string nestedKeyword in nestedKeywords)
                {
                    // The incoming set may hold keywords that differ only in case, and this
                    // dictionary treats them as one key. Without the ContainsKey check, adding the
                    // second of them would throw.
                    if ((!string.IsNullOrEmpty(nestedKeyword)) && (!ContainsKey(nestedKeyword)))
                    {
                        Add(nestedKeyword, new ReferenceIndex(true));
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        public void ClearReferenceIndexes()
        {
            foreach (ReferenceIndex referenceIndex in Values)
            {
                if (referenceIndex != null)
                {
                    referenceIndex.Clear();
                }
            }
        }

        public bool Add(Reference reference)
        {
            ReferenceIndex referenceIndex;
            // True only when the keyword is registered and that keyword's index accepts the
            // reference.
            return ((reference != null) && (TryGetValue(reference.Keyword, out referenceIndex)) && (referenceIndex != null) && (referenceIndex.Add(reference, true, null)));
        }

        public ReferenceIndex GetReferenceIndex(Reference reference)
        {
            ReferenceIndex referenceIndex;
            if ((reference != null) && (TryGetValue(reference.Keyword, out referenceIndex)))
            {
                return referenceIndex;
            }

            return null;
        }

        #endregion
    }
}
