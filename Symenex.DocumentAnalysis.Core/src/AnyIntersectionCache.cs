/*
 * Indexes semantic units from two collections by the Id of each token they hold, so overlap
 * between units can be looked up. The constructor fills the map once, and the query methods only
 * read it.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    public class AnyIntersectionCache
    {
        private readonly SortedDictionary<int,List<ISemanticUnit>> _cache = new SortedDictionary<int, List<ISemanticUnit>>();

        public AnyIntersectionCache(IEnumerable<ISemanticUnit> first, IEnumerable<ISemanticUnit> second)
        { 
            CacheUnit(first);
            CacheUnit(second);
        }

        public bool IsShared(ISemanticUnit target)
        {
            foreach (ISequentialToken token in target.Tokens)
            {
                // The indexer throws if a token was never cached, so the target's tokens must come
                // from the constructor's collections. For example, if A has tokens 1,2 and B has
                // tokens 2,3, token 2 maps to [A,B] and A counts as shared.
                if (_cache[token.Id].Count > 1)
                    return true;
            }
            return false;
        }

        public List<ISemanticUnit> GetMatches(IToken token)
        {
            List<ISemanticUnit> suppressors;
            // Returns null for an unknown Id; otherwise it returns the cached list itself, not a
            // copy.
            if (!_cache.TryGetValue(token.Id, out suppressors))
                return null;
            return suppressors;
        }

        public List<ISemanticUnit> GetSuppressors(ISemanticUnit target)
        {
            List<ISemanticUnit> suppressors = new List<ISemanticUnit>();

            foreach (ISequentialToken token in target.Tokens)
            {
                // Copies the list so that removing the target does not change the cache; Distinct
                // below drops units reached through several tokens.
                List<ISemanticUnit> matches = _cache[token.Id].ToList();
                matches.Remove(target);
                suppressors.AddRange(matches); 
            }

            return suppressors.Distinct().ToList();
        }

        private void CacheUnit(IEnumerable<ISemanticUnit> phrases)
        {
            foreach (var phrase in phrases)
            {
                foreach (var token in phrase.Tokens)
                {
                    List<ISemanticUnit> matches;

                    if (!_cache.TryGetValue(token.Id, out matches))
                    {
                        matches = new List<ISemanticUnit>();
                        _cache[token.Id] = matches;
                    }

                    matches.Add(phrase);
                }
            }
        }
    }
}
