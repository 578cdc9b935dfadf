/*
 * Stores per-comparer search state keyed by comparer id: a result list, a last result and a free
 * state object, in three independent dictionaries. A single instance is passed through every
 * comparer call of a search.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class SearchContext
    {
        private readonly Dictionary<string, List<CompareResult>> _comparerResults = new Dictionary<string, List<CompareResult>>();

        /// <summary>
        /// On first request it creates and stores an empty list, so a caller can add to the
        /// returned list and later get back the same instance.
        /// </summary>
        public List<CompareResult> GetResults(string comparerId)
        {
            List<CompareResult> results;
            if (_comparerResults.TryGetValue(comparerId, out results) == false)
            {
                results = new List<CompareResult>();
                _comparerResults.Add(comparerId, results);
            }
            return results;
        }

        private readonly Dictionary<string, CompareResult> _comparerLastResult = new Dictionary<string, CompareResult>();

        /// <summary>
        /// Returns NoMatch for an unknown id, without storing anything.
        /// </summary>
        public CompareResult GetLastResult(string comparerId)
        {
            CompareResult result;
            if (_comparerLastResult.TryGetValue(comparerId, out result) == false)
            {
                result = CompareResult.NoMatch;
            }
            return result;
        }

        public void SetLastResult(string comparerId, CompareResult result)
        {
            _comparerLastResult[comparerId] = result;
        }


        private readonly Dictionary<string, object> _comparerState = new Dictionary<string, object>();

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public object GetState(string comparerId)
        {
            object state;
            _comparerState.TryGetValue(comparerId, out state);
            return state; 
        }

        public void SetState(string comparerId, object state)
        {
            _comparerState[comparerId] = state;
        }
    }
}
