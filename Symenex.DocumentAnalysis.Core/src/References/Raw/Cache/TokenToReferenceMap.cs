/*
 * Maps each token to the reference that first claimed it, so Get can trace a token back to its
 * reference. Both Add overloads refuse tokens that are already mapped and swallow exceptions into
 * false. Get returns null for a null or unknown token.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class TokenToReferenceMap : Dictionary<ISequentialToken, Reference>
    {
        #region Public Methods

        public virtual bool Add(ISequentialToken token, Reference reference)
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
        /// Returns true if at least one token was newly mapped. A reference whose tokens are all
        /// taken returns false and is not stored, while partial overlap splits ownership of its
        /// tokens.
        /// </summary>
        public virtual bool Add(Reference reference)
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
                        added = true;
                    }
                }
            }
            catch
            {
            }

            return added;
        }

        public Reference Get(ISequentialToken token)
        {
            if (token != null)
            {
                Reference reference;
                TryGetValue(token, out reference);

                return reference;
            }

            return null;
        }

        public Reference Get(ITokenResult tokenResult)
        {
            // Only the first token of the first text source decides the result. If that token is
            // not an ISequentialToken, the cast yields null and Get returns null.
            if ((tokenResult != null) && (tokenResult.TextSources != null) && (tokenResult.TextSources.Count > 0) && (tokenResult.TextSources[0].Tokens != null) && (tokenResult.TextSources[0].Tokens.Count > 0))
            {
                return Get(tokenResult.TextSources[0].Tokens[0] as ISequentialToken);
            }

            return null;
        }

        /// <summary>
        /// True for a null reference or an empty token list. Otherwise each token must be mapped,
        /// to any reference.
        /// </summary>
        public bool HasReferenceTokens(Reference reference)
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

        #endregion
    }
}
