/*
 * Groups a document's tokens into Table objects keyed by table id; the constructor walks the
 * tokens in order and hands each to AddToken with the most recent table cell seen.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DocumentTables
    {
        /// <summary>
        /// One Table per TableId, created when the first token for that id arrives.
        /// </summary>
        public Dictionary<string, Table> Tables = new Dictionary<string, Table>();

        // Groups the tokens of the document by the table of their cell
        public DocumentTables(List<ISequentialTokenPlus> tokens)
        {
            // Carries the last non-null cell forward: a token without its own TableCell goes to
            // the previous cell, and tokens before any cell are skipped. Example: t1 (no cell), t2
            // (cell of table T), t3 (no cell) leaves t1 out and adds t2 and t3 to T under t2's
            // cell.
            TableCell tableCell = null;

            foreach (ISequentialTokenPlus token in tokens)
            {
                if (token.TableCell != null)
                {
                    tableCell = token.TableCell;
                }
                AddToken(tableCell, token);
            }
        }

        public void AddToken(TableCell tableCell, ISequentialTokenPlus token)
        {
            // Returns quietly on a null token or cell, so the constructor can pass tokens that
            // come before the first cell.
            if (token == null || tableCell == null)
            {
                return;
            }

            string tableId = tableCell.TableId;

            if (!Tables.ContainsKey(tableId))
            {
                Tables.Add(tableId, new Table(tableId, null));
            }

            Tables[tableId].AddToken(tableCell, token);
        }
    }
}
