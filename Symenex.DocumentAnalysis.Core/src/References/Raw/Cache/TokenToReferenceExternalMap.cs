/*
 * Maps each token to the external reference that first claimed it. It also keeps
 * ReferenceExternalGroups, the external references that claimed at least one token, in the order
 * they were stored. Load wraps each non-null token list in a ReferenceExternal and stores it
 * through Add(ReferenceExternal), which fills both structures; the single-token Add fills only the
 * map.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class TokenToReferenceExternalMap : Dictionary<ISequentialToken, ReferenceExternal>
    {
        #region Fields

        private List<TokenGroup<ISequentialTokenPlus>> _referenceExternalGroups;

        #endregion

        #region Public Properties

        public List<TokenGroup<ISequentialTokenPlus>> ReferenceExternalGroups
        {
            get { return _referenceExternalGroups ?? (_referenceExternalGroups = new List<TokenGroup<ISequentialTokenPlus>>()); }
            set { _referenceExternalGroups = value; }
        }

        #endregion

        #region Public Methods

        public new void Clear()
        {
            ReferenceExternalGroups.Clear();
            base.Clear();
        }

        /// <summary>
        /// Adds only the map entry, so a reference stored this way never appears in
        /// ReferenceExternalGroups. A duplicate token or null input gives false, and exceptions are
        /// swallowed.
        /// </summary>
        public virtual bool Add(ISequentialToken token, ReferenceExternal reference)
        {
            bool added = false;

            try
            {
                if ((token != null) && (reference != null) && (!ContainsKey(token)))
                {
                    base.Add(token, reference);
                    added = true;
                }
            }
            catch
            {
            }

            return added;
        }

        /// <summary>
        /// Tokens already mapped keep their earlier owner. Example: after A claims t1 and t2,
        /// adding B with t2 and t3 maps only t3 to B; the count is 1, B is listed and true is
        /// returned. A B holding only t2 would be neither listed nor reported as added.
        /// </summary>
        public virtual bool Add(ReferenceExternal reference)
        {
            bool added = false;

            try
            {
                if (reference != null)
                {
                    int count = 0;
                    foreach (ISequentialTokenPlus token in reference.Tokens)
                    {
                        if ((token != null) && (!ContainsKey(token)))
                        {
                            base.Add(token, reference);
                            count++;
                        }
                    }

                    if (count > 0)
                    {
                        ReferenceExternalGroups.Add(reference);
                        added = true;
                    }
                }
            }
            catch
            {
            }

            return added;
        }

        /// <summary>
        /// The count includes lists whose reference claimed no new token and so was not stored.
        /// </summary>
        public int Load(List<List<ISequentialTokenPlus>> references)
        {
            int count = 0;
            if (references != null)
            {
                foreach (List<ISequentialTokenPlus> tokens in references)
                {
                    if (tokens != null)
                    {
                        var reference = new ReferenceExternal(tokens);
                        Add(reference);

                        count++;
                    }
                }
            }

            return count;
        }

        public ReferenceExternal Get(ISequentialToken token)
        {
            if (token != null)
            {
                ReferenceExternal reference;
                TryGetValue(token, out reference);

                return reference;
            }

            return null;
        }

        /// <summary>
        /// A null reference, or one with no tokens, counts as fully present. Otherwise every token
        /// must be mapped, to any external reference and not necessarily this one.
        /// </summary>
        public bool HasReferenceExternalTokens(ReferenceExternal reference)
        {
            if (reference != null)
            {
                foreach (ISequentialTokenPlus token in reference.Tokens)
                {
                    if (!ContainsKey(token))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Takes a plain Reference and returns true as soon as any one of its non-null tokens maps
        /// to an external reference, so a single shared token is enough.
        /// </summary>
        public bool HasReference(Reference reference)
        {
            if (reference != null)
            {
                foreach (ISequentialTokenPlus token in reference.Tokens)
                {
                    if (token != null)
                    {
                        if (Get(token) != null)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
