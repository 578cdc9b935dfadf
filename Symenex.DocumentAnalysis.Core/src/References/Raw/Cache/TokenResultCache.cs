/*
 * Dictionary from any key to a TokenResult, whose Get returns null on a miss instead of throwing
 * as the indexer does.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class TokenResultCache<TKey> : Dictionary<TKey, TokenResult>
    {
        public virtual TokenResult Get(TKey key)
        {
            TokenResult tokenResult;
            if (TryGetValue(key, out tokenResult))
            {
                return tokenResult;
            }

            return null;
        }
    }
}
