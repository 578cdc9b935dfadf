/*
 * Builds the document's tables from the tokens in the "InTable" category. It groups those tokens
 * by table id and keeps the lowest and highest token Id for each, so the order of the input list
 * does not matter. For each id it builds a table through the overridable CreateTable, records it,
 * and raises TableFoundHandler, which the constructor wires to the handlers it receives.
 * DocumentTablesByTableId stays empty until FindAllTables runs, and also when there is no
 * "InTable" entry.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal class DocumentTableFinder
    {
        private readonly IReadOnlyDictionary<string, List<ISequentialTokenPlus>> _documentTokensByCategory;
        private Dictionary<string, IDocumentTable> _documentTablesById;

        /// <summary>
        /// The token map is required; handlers are optional and are subscribed in the order
        /// supplied.
        /// </summary>
        internal DocumentTableFinder(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, IEnumerable<IDocumentTableFoundHandler> tableFoundHandlers = null)
        {
            if (sortedTokensByCategory == null)
                throw new ArgumentNullException(nameof(sortedTokensByCategory));
            _documentTokensByCategory = sortedTokensByCategory;

            if (tableFoundHandlers != null)
            {
                foreach (IDocumentTableFoundHandler handler in tableFoundHandlers)
                    TableFoundHandler += handler.HandleFoundTable;
            }
        }

        public event DocumentTableFoundEventHandler TableFoundHandler;

        public IReadOnlyDictionary<string, IDocumentTable> DocumentTablesByTableId => InternalDocumentTables;

        /// <summary>
        /// Created on first use, so DocumentTablesByTableId never returns null.
        /// </summary>
        private Dictionary<string, IDocumentTable> InternalDocumentTables => _documentTablesById ?? (_documentTablesById = new Dictionary<string, IDocumentTable>());

        internal void FindAllTables()
        {
            if (_documentTokensByCategory.TryGetValue("InTable", out List<ISequentialTokenPlus> tableTokens))
            {
                var firstLastParagraphsByTableId = new Dictionary<string, TableFirstLastParagraphs>();
                foreach (var tableToken in tableTokens)
                {
                    if (tableToken?.TableCell != null)
                    {
                        string tableId = tableToken.TableCell.TableId;
                        firstLastParagraphsByTableId.TryGetValue(tableId, out TableFirstLastParagraphs firstLastParagraphs);
                        if ((firstLastParagraphs == null))
                        {
                            firstLastParagraphs = new TableFirstLastParagraphs { First = tableToken, Last = tableToken };
                            firstLastParagraphsByTableId.Add(tableId, firstLastParagraphs);
                        }
                        else
                        {
                            // First and Last start as the same token and First's Id never exceeds
                            // Last's, so a token can widen at most one end; the else-if is enough.
                            if (tableToken.Id < firstLastParagraphs.First.Id)
                                firstLastParagraphs.First = tableToken;
                            else if (firstLastParagraphs.Last.Id < tableToken.Id)
                                firstLastParagraphs.Last = tableToken;
                        }
                    }
                }

                foreach(KeyValuePair<string, TableFirstLastParagraphs> keyValuePair in firstLastParagraphsByTableId)
                {
                    var tableId = keyValuePair.Key;
                    var paragraphStart = keyValuePair.Value.First;
                    var paragraphEnd = keyValuePair.Value.Last;
                    // The extreme tokens are passed in and DocumentTable widens them to whole
                    // table lines. A second FindAllTables call raises the event again with new
                    // tables, while the dictionary keeps the first instance for each id.
                    var table = CreateTable(tableId, paragraphStart, paragraphEnd);
                    AddTable(table);
                    OnTableFound(new DocumentTableFoundEventArgs{ DocumentTable = table });
                }
            }
        }

        protected virtual void OnTableFound(DocumentTableFoundEventArgs e)
        {
            // Subscribers run synchronously with this finder as sender; the loader ignores events
            // whose sender is null.
            TableFoundHandler?.Invoke(this, e);
        }

        protected virtual IDocumentTable CreateTable(string tableId, ISequentialTokenPlus firstParagraphStart, ISequentialTokenPlus lastParagraphStart, string tableCaption = null)
        {
            return new Abbreviations.DocumentTable.DocumentTable(tableId, firstParagraphStart, lastParagraphStart, tableCaption);
        }

        private void AddTable(IDocumentTable table)
        {
            if (table != null && !InternalDocumentTables.ContainsKey(table.Id))
                InternalDocumentTables.Add(table.Id, table);
        }

        /// <summary>
        /// A class rather than a struct, so changes to First and Last through the dictionary's
        /// value apply without writing the value back.
        /// </summary>
        private class TableFirstLastParagraphs
        {
            internal ISequentialTokenPlus First;
            internal ISequentialTokenPlus Last;
        }
    }
}
