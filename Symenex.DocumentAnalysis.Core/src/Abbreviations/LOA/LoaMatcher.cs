using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// The LOA (List of Abbreviations) matcher.
    /// </summary>
    /// <param name="loaDefinitionsLoader">
    /// An ILoaDefinitionsLoader.
    /// This parameter is placed before the optional loaTableFinder parameter,
    /// which relies on a default value to be specified,
    /// so that it cannot be used to specify the value of the "loaDefinitionsLoader" parameter.
    /// </param>
    /// <param name="loaTableFinder">
    /// An optional ILoaTableFinder.
    /// The default value is arrived at when it is required and not specified.
    /// </param>
    internal class LoaMatcher
    {
        /// <summary>
        /// Null until first read; the getter then builds a default finder, so passing null to the
        /// constructor is allowed.
        /// </summary>
        private ILoaTableFinder _loaTableFinder;
        private ILoaTableFinder LoaTableFinder
        {
            // Lazy default: a finder over a fresh selector with default thresholds, created at
            // most once per matcher and only if no finder was supplied.
            get { return _loaTableFinder ?? (_loaTableFinder = new LoaTableFinderImpl(new LoaTableSelectorImpl())); }
            set { _loaTableFinder = value; }
        }

        private ILoaDefinitionsLoader LoaDefinitionsLoader { get; }

        public LoaMatcher(ILoaDefinitionsLoader loaDefinitionsLoader, ILoaTableFinder loaTableFinder = null)
        {
            // Assigning null here keeps the lazy default in place instead of failing.
            this.LoaTableFinder = loaTableFinder; // Sequence inconsequential.
            this.LoaDefinitionsLoader = loaDefinitionsLoader;
        }

        /// <summary>
        /// Use the table selector to find the correct table in a list of tokens.
        /// </summary>
        /// <param name="seedDataSortByCategory">Tokens grouped by category.</param>
        /// <returns>The abbreviation definition token results of all LOA tables found.</returns>
        public List<TokenResult> ProcessTokens(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
            var abbreviationDefinitionTokenResults = new List<TokenResult>();
            // The finder returns null when there is no "InTable" category or no table cell tokens;
            // that case yields an empty list, never null.
            List<TokenLoaTable> loaTables = LoaTableFinder.FindAllLoaTables(seedDataSortByCategory);
            if (loaTables == null)
            {
                return abbreviationDefinitionTokenResults; // Return empty list.
            }

            foreach (TokenLoaTable loaTable in loaTables)
            {
                // Per-row results can be null when a row has no abbreviation cell or the
                // aggregator rejects the pair; AddRange keeps those null entries, so callers must
                // allow nulls inside the list.
                IEnumerable<TokenResult> tokenResults = LoaDefinitionsLoader.LoadDefinitions(loaTable);
                if (tokenResults != null)
                {
                    abbreviationDefinitionTokenResults.AddRange(tokenResults);
                }
            }

            return abbreviationDefinitionTokenResults;
        }
    }
}
