using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// The LOA table finder that implements ILoaTableFinder.
    /// </summary>
    /// <param name="selector">
    /// An ILoaTableSelector.
    /// </param>
    public class LoaTableFinderImpl : ILoaTableFinder
    {
        /// <summary>
        /// Gets or sets the default table selector.
        /// </summary>
        private ILoaTableSelector _selector;
        public ILoaTableSelector LoaTableSelector
        {
            // A null selector, from the constructor or the setter, falls back to the shared
            // default on the next read.
            get { return this._selector ?? (this._selector = _defaultSelector); }
            set
            {
                _selector = value;
            }
        }

        /// <summary>
        /// One static default selector shared by every finder that was given no selector.
        /// </summary>
        private static readonly ILoaTableSelector _defaultSelector = new LoaTableSelectorImpl(); // Will be loaded once only on first DLL call.

        public LoaTableFinderImpl(ILoaTableSelector selector)
        {
            LoaTableSelector = selector;
        }

        /// <summary>
        /// Finds all tables meeting LOA (List of Abbreviations) table criteria.
        /// </summary>
        /// <param name="tokensByCategory">
        /// Tokens grouped by category; the first tokens of table cell paragraphs are under "InTable".
        /// </param>
        /// <returns>
        /// A collection of LOA tables that meets table criteria.
        /// </returns>
        /// <see cref="ILoaTableSelector"/> for LOA table selection implementation.
        public List<TokenLoaTable> FindAllLoaTables(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> tokensByCategory)
        {
            if (tokensByCategory == null) return null;
            // Without an "InTable" category there is nothing to search, and null is returned
            // rather than an empty list.
            if (tokensByCategory.TryGetValue("InTable", out List<ISequentialTokenPlus> tokens) == false) return null;

            List<Table> tables = this.CreateTablesMeetingFormatCriteria(tokens);
            if (tables == null) return null;

            var loaTables = new List<TokenLoaTable>();
            foreach(Table table in tables)
            {
                // Both checks must pass; the row and column indices come from the same selector,
                // so the table is split the way it was judged.
                if (LoaTableSelector.MeetsAbbreviationDefinitionsCriteria(table) && LoaTableSelector.MeetsFinalSelectionCriteria(table))
                {
                    loaTables.Add(new TokenLoaTable(table, LoaTableSelector.AbbreviationColumnIndex, LoaTableSelector.DescriptionColumnIndex));
                }
            }
            return loaTables;
        }

        /// <summary>
        /// Converts table cell paragraph tokens into tables that meet LOA table format criteria.
        /// </summary>
        /// <param name="tableCellParagraphFirstTokens">
        /// Gets a list of tokens that are the first token of a table cell paragraph.
        /// </param>
        /// <returns>
        /// A collection of tables that meet table format criteria.
        /// </returns>
        private List<Table> CreateTablesMeetingFormatCriteria(IEnumerable<ISequentialTokenPlus> tableCellParagraphFirstTokens)
        {
            // Count() walks the whole sequence once just to test for empty input.
            if (tableCellParagraphFirstTokens == null || tableCellParagraphFirstTokens.Count() == 0) return null;
            var tables = new List<Table>();
            // Tokens are assumed grouped by table in document order: a table is closed as soon as
            // a token from a different table id appears.
            Table table = null; // Must be set to null for each file processed.
            // Remembers the last table that failed the heading check so its remaining tokens are
            // skipped instead of starting a new table each time.
            string ignoreTableId = string.Empty;
            foreach (ISequentialTokenPlus tableCellFirstToken in tableCellParagraphFirstTokens)
            {
                if (tableCellFirstToken != null && tableCellFirstToken.TableCell != null)
                {
                    TableCell cell = tableCellFirstToken.TableCell; // Must be referenced after above null test.
                    // A new table id closes the current table; it is kept only if its shape
                    // passes, and is filled out with the rest of each paragraph before being
                    // added.
                    if (table != null && table.Id != cell.TableId)
                    {
                        if (LoaTableSelector.MeetsTableFormatCriteria(table))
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
                            table = new Table(cell.TableId, cell.TableCaption);
                            table.AddToken(cell, tableCellFirstToken);
                            // The heading check runs when a table holds only its first token,
                            // since that check looks at the text just before the table.
                            if (LoaTableSelector.MeetsTableHeadingCriteria(table) == false)
                            {
                                table = null;
                                // Only one ignored id is remembered, so a rejected table whose
                                // tokens come back after another table would be checked again.
                                ignoreTableId = cell.TableId;
                            }
                        }
                    }
                    else if (cell.TableId == table.Id)
                    {
                        table.AddToken(cell, tableCellFirstToken);
                    }
                }
            }

            // The last table has no following id to close it, so it is checked here; heading
            // criteria are checked again even though they already passed when the table was
            // opened.
            if (table != null && LoaTableSelector.MeetsTableFormatCriteria(table) && LoaTableSelector.MeetsTableHeadingCriteria(table))
            {
                AddAllTableCellParagraphTokens(table);
                tables.Add(table);
            }

            return tables;
        }

        /// <summary>
        /// Adds all remaining non abbreviation-definition paragraph tokens.
        /// </summary>
        /// <param name="table">Gets the table to be updated with all table cell paragraph tokens.</param>
        private void AddAllTableCellParagraphTokens(Table table)
        {
            // Joined with &&, this guard returns only when all three hold, so it does not stop a
            // null table.
            if (table == null && table.Rows == null && table.Rows.Values == null) return;
            foreach (Row row in table.Rows.Values)
            {
                if (row == null || row.Cells == null || row.Cells.Values == null) continue;
                foreach (Cell cell in row.Cells.Values)
                {
                    // Cells start out holding only paragraph first tokens; this pass widens each
                    // paragraph to its full first line.
                    if (cell.Tokens == null || cell.Tokens.Count == 0) continue;

                    // A snapshot is taken because the cell's token list is cleared and refilled
                    // below.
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

                    // The cell is rebuilt only when at least one token belongs to this table;
                    // otherwise its tokens are left unchanged.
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
            // Only tokens of this table are added, and the walk stops at the first token on
            // another line, so wrapped continuation lines are not collected.
            if (table != null && paragraphFirstToken != null && paragraphFirstToken.TableCell != null && table.Id == paragraphFirstToken.TableCell.TableId)
            {
                TableCell cell = paragraphFirstToken.TableCell;
                int lineNumber = paragraphFirstToken.LineNumber;
                ISequentialTokenPlus currentToken = paragraphFirstToken;
                do
                {
                    table.AddToken(cell, currentToken);
                    // The walk follows Next and may run past the cell's end while the line number
                    // stays the same.
                    currentToken = currentToken?.Next as ISequentialTokenPlus;
                } while (currentToken != null && currentToken.LineNumber == lineNumber && Equals(currentToken.TableCell, cell));
            }
        }
    }
}
