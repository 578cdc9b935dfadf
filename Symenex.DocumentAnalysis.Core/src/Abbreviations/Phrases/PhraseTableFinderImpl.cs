using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
    /// <summary>
    /// The phrase table finder that implements IPhraseTableFinder.
    /// </summary>
    public class PhraseTableFinderImpl : IPhraseTableFinder
    {
        /// <summary>
        /// Gets or sets the default table selector.
        /// </summary>
        private IPhraseTableSelector        _selector;
        public IPhraseTableSelector PhraseTableSelector
        {
            get { return this._selector ?? (this._selector = _defaultSelector); }
            set
            {
                _selector = value;
            }
        }

        /// <summary>
        /// One shared default built from fixed positional arguments; finders given a null selector
        /// all use this instance.
        /// </summary>
        private static IPhraseTableSelector _defaultSelector = new PhraseTableSelectorImpl(1, 1, 2, 0, 1, null); // Will be loaded once only on first DLL call.

        /// <summary>
        /// Initializes a new instance of the <see cref="PhraseTableFinderImpl"/> class.
        /// </summary>
        /// <param name="selector">
        /// An IPhraseTableSelector.
        /// </param>
        public PhraseTableFinderImpl(IPhraseTableSelector selector)
        {
            PhraseTableSelector = selector;
        }

        /// <summary>
        /// Finds all tables meeting table criteria.
        /// </summary>
        /// <param name="tokensByCategory">
        /// Tokens grouped by category; the first tokens of table cell paragraphs are under "InTable".
        /// </param>
        /// <returns>
        /// A collection of tables that meets table criteria.
        /// </returns>
        public List<PhraseTable> FindAllPhraseTables(
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> tokensByCategory)
        {
            if (tokensByCategory == null) return null;

            List<ISequentialTokenPlus> tokens = null;
            // A missing or null "InTable" entry returns null, never an empty list.
            if (tokensByCategory.TryGetValue("InTable", out tokens) == true && tokens != null)
            {
                List<Table> tables = this.CreateTablesMeetingFormatCriteria(tokens);
                if (tables != null)
                {
                    // The list is named loaTables but holds phrase tables.
                    List<PhraseTable> loaTables = new List<PhraseTable>();
                    foreach (Table table in tables)
                    {
                        if (PhraseTableSelector.MeetsPhrasesCriteria(table) && PhraseTableSelector.MeetsFinalSelectionCriteria(table))
                        {
                            // The column index is taken from the same selector that accepted the
                            // table.
                            loaTables.Add(new PhraseTable(table, PhraseTableSelector.PhraseColumnIndex));
                        }
                    }
                    return loaTables;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts table cell paragraph tokens into tables that meet table format criteria.
        /// </summary>
        /// <param name="tableCellParagraphFirstTokens">
        /// Gets a list of tokens that are the first token of a table cell paragraph.
        /// </param>
        /// <returns>
        /// A collection of tables that meet table format criteria.
        /// </returns>
        private List<Table> CreateTablesMeetingFormatCriteria(IEnumerable<ISequentialTokenPlus> tableCellParagraphFirstTokens)
        {
            if (tableCellParagraphFirstTokens == null || tableCellParagraphFirstTokens.Count() == 0) return null;

            var tables             = new List<Table>();
            // Assumes tokens arrive grouped by table: a change of table id closes the current
            // table.
            Table table            = null; // Must be set to null for each file processed.
            // Tokens of a table that failed the heading check are skipped until another table id
            // appears.
            string ignoreTableId = string.Empty;
            foreach (ISequentialTokenPlus tableCellFirstToken in tableCellParagraphFirstTokens)
            {
                if (tableCellFirstToken != null && tableCellFirstToken.TableCell != null)
                {
                    TableCell cell = tableCellFirstToken.TableCell; // Must be referenced after above null test.
                    if (table != null && table.Id != cell.TableId)
                    {
                        if (PhraseTableSelector.MeetsTableFormatCriteria(table))
                        {
                            AddAllTableCellParagraphTokens(table);
                            tables.Add(table);
                        }
                        table = null; 
                    }

                    if (table == null)
                    {
                        if (cell.TableId != ignoreTableId)
                        {
                            // The caption is always null here, so selection rests on the
                            // selector's shape and heading checks only.
                            table = new Table(cell.TableId, null);
                            table.AddToken(cell, tableCellFirstToken);
                            if (PhraseTableSelector.MeetsTableHeadingCriteria(table) == false)
                            {
                                table = null;
                                ignoreTableId = cell.TableId;
                            }
                        }
                    }
                    else if (cell.TableId == table.Id)
                    {
                        // Paragraph tokens are for the same table.
                        table.AddToken(cell, tableCellFirstToken);
                    }
                }
            }

            // The last table is closed here because no later id change ends it; the heading check
            // runs a second time.
            if (table != null && PhraseTableSelector.MeetsTableFormatCriteria(table) && PhraseTableSelector.MeetsTableHeadingCriteria(table))
            {
                AddAllTableCellParagraphTokens(table);
                tables.Add(table);
            }

            return tables;
        }

        /// <summary>
        /// Adds all remaining non-phrase paragraph tokens.
        /// </summary>
        /// <param name="table">Gets the table to be updated with all table cell paragraph tokens.</param>
        private void AddAllTableCellParagraphTokens(Table table)
        {
            // With &&, this returns only when every part holds, so a null table is not caught
            // here.
            if (table == null && table.Rows == null && table.Rows.Values == null) return;
            foreach (Row row in table.Rows.Values)
            {
                if (row == null || row.Cells == null || row.Cells.Values == null) continue;
                foreach (Cell cell in row.Cells.Values)
                {
                    if (cell.Tokens == null || cell.Tokens.Count == 0) continue;

                    // A snapshot is needed because the cell's list is cleared before being
                    // refilled.
                    var tokens = new ISequentialTokenPlus[cell.Tokens.Count]; // Copies paragraph first tokens.
                    bool hasTableCellTokens = false;
                    for (int i = 0; i < cell.Tokens.Count; i++)
                    {
                        ISequentialTokenPlus token = cell.Tokens[i];
                        if (token?.TableCell != null)
                        {
                            if (token?.TableCell?.TableId == table.Id)
                            {
                                tokens[i] = token;
                                if(!hasTableCellTokens)
                                {
                                    hasTableCellTokens = true;
                                }
                            }
                        }
                    }

                    // Cells with no tokens from this table are left as they were.
                    if (hasTableCellTokens)
                    {
                        cell.Tokens.Clear();
                        foreach (ISequentialTokenPlus paragraphFirstToken in tokens)
                        {
                            if(paragraphFirstToken != null)
                            {
                                this.AddTableCellParagraphTokens(table, paragraphFirstToken);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds all table cell paragraph tokens equal to and after the specified paragraphFirstToken 
        /// whose LineNumber are all on the same line, thus avoiding paragraphs that begin on a 
        /// line that exceeds the width of the column, which will then wrap around. 
        /// </summary>
        /// <param name="table">The table to add the tokens to.</param>
        /// <param name="paragraphFirstToken">The first token of a table cell paragraph.</param>
        private void AddTableCellParagraphTokens(Table table, ISequentialTokenPlus paragraphFirstToken)
        {
            // Adds this table's tokens only, from the paragraph start to the end of its first
            // line, so wrapped lines are not taken.
            if (table != null && paragraphFirstToken != null && paragraphFirstToken.TableCell != null && table.Id == paragraphFirstToken.TableCell.TableId)
            {
                TableCell cell = paragraphFirstToken.TableCell;
                int lineNumber = paragraphFirstToken.LineNumber;
                ISequentialTokenPlus currentToken = paragraphFirstToken;
                do
                {
                    table.AddToken(cell, currentToken);
                    // The walk follows Next across cells while the line number does not change.
                    currentToken = currentToken?.Next as ISequentialTokenPlus;
                } while (currentToken != null && currentToken.LineNumber == lineNumber);
            }
        }
    }
}
