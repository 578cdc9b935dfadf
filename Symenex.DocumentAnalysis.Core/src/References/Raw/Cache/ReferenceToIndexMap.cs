/*
 * Assigns each reference a positive index; Get returns -1 for a null or unknown reference.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceToIndexMap : Dictionary<Reference, int>
    {
        #region Public Methods

        /// <summary>
        /// Zero or negative indexes, and references already present, are refused with false. The
        /// first index stored for a reference is never replaced here, and any exception is
        /// swallowed into false.
        /// </summary>
        public virtual bool Add(Reference reference, int index)
        {
            bool added = false;

            try
            {
                if ((reference != null) && (index > 0) && (!ContainsKey(reference)))
                {
                    base.Add(reference, index);
                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        public int Get(Reference reference)
        {
            int index;
            if ((reference != null) && (TryGetValue(reference, out index)))
            {
                return index;
            }

            return -1;
        }

        #endregion
    }
}
