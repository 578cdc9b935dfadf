using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public static class TableHelper
    {
        /// <summary>
        /// Adds a new empty row and merges its cells
        /// </summary>
        /// <param name="table">The table onto which to operate</param>
        /// <returns>The range easily allowing to target the newly created row</returns>
        public static Word.Range AppendRow(this Word.Table table)
        {
            // Stays null if no row was added and the cell count did not grow.
            Word.Range rangeToReturn = null;
            var tableRange = table.Range;
            var originalCellCount = tableRange.Cells.Count;
            // Rows.Add can fail to return the row, for example in tables with merged or irregular
            // cells, so the cell-count branch covers that case.
            var newRow = table.Rows.Add();
            tableRange = table.Range;
            var newCellCount = tableRange.Cells.Count;

            if (newRow != null)
            {
                newRow.Cells.Merge();
                rangeToReturn = newRow.Range;
            }
            else if (newCellCount > originalCellCount)
            {
                // Cells are merged from the last one back, each into its predecessor, so the lower
                // indices stay valid. Going from 6 to 9 cells merges 9 into 8, then 8 into 7.
                for (int i = newCellCount; i > originalCellCount + 1; i--)
                {
                    tableRange.Cells[i].Merge(tableRange.Cells[i - 1]);
                }
                rangeToReturn = tableRange.Cells[originalCellCount + 1].Range;
            }
            return rangeToReturn;
        }
        
        /// <summary>
        /// Gets All document tables with Nested Tables 
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<Word.Table> GetDocumentTables(this Word.Document doc)
        {
            var tableList = new List<Word.Table>();
            // Tables are listed depth-first, each parent before its nested tables.
            foreach (Word.Table table in doc.Tables)
            {
                tableList.Add(table);
                GetNestedTables(table, ref tableList);
            }

            return tableList;
        }
        
        private static void GetNestedTables(Word.Table parentTable, ref List<Word.Table> tableList)
        {
            foreach (Word.Table table in parentTable.Tables)
            {
                tableList.Add(table);
                GetNestedTables(table, ref tableList);
            }
        }
    }
}
