/*
 * Handles table-found events: records each table by id and passes the abbreviation definitions
 * from its footnote to an aggregator. Tables whose first token has the HeaderFooter category are
 * dropped entirely. Other tables are stored even without a heading, but their definitions are only
 * forwarded when the table has both a footnote and heading tokens and an aggregator was supplied.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal class DocumentTableDefinitionsLoader : IDocumentTableFoundHandler
    {
        private readonly static HashSet<string> IgnoredTokenCategories = new HashSet<string> { "HeaderFooter" };
        public IDictionary<string, IDocumentTable> DocumentTablesById { get; } = new Dictionary<string, IDocumentTable>();

        internal DocumentTableDefinitionsLoader(IAbbreviationDefinitionAggregator definitionAggregator)
        {
            DefinitionAggregator = definitionAggregator;
        }

        private IAbbreviationDefinitionAggregator DefinitionAggregator { get; }

        public void HandleFoundTable(object sender, DocumentTableFoundEventArgs e)
        {
            if ((sender != null) && (e != null))
            {
                IDocumentTable documentTable = e.DocumentTable;
                if (documentTable.FirstToken.HasCategory(IgnoredTokenCategories))
                    return;

                AddTable(documentTable);

                // Add abbreviation definitions
                if ((documentTable.Footnote != null) && (documentTable.HeadingTokens != null) && (DefinitionAggregator != null))
                {
                    foreach (IAbbreviationDefinition adf in documentTable.Footnote.AbbreviationDefinitions)
                    {
                        // The abbreviation and description tokens are copied into new lists, and
                        // the aggregator's out result is discarded.
                        DefinitionAggregator.TryAddAbbreviationDefinition(new List<IToken>(adf.Abbreviation.Tokens), new List<IToken>(adf.Description.Tokens), out IAbbreviationDefinition addedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first table seen for an id; later tables with the same id are ignored.
        /// </summary>
        public void AddTable(IDocumentTable table)
        {
            DocumentTablesById.TryGetValue(table.Id, out IDocumentTable existingItem);
            if (existingItem == null)
                DocumentTablesById.Add(table.Id, table);
        }
    }
}
