/*
 * Works out which table cells a Word range should count as covering. GetActualSelectedCells takes
 * the range's cells plus the cell after the last one. It uses the two private helpers to find a
 * top-left and a bottom-right corner by row order, then keeps only cells whose row and column fall
 * inside that rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems.Helpers
{
    public static class ActiveCellsHelper
    {
        /// <summary>
        /// Returns the first enumerated cell in the lowest row. Columns are not compared, so among
        /// cells sharing that row the earliest in enumeration wins; an empty sequence gives null.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Cell GetLeftTopCell(IEnumerable<Microsoft.Office.Interop.Word.Cell> cells)
        {
            Microsoft.Office.Interop.Word.Cell result = null;
            foreach (Microsoft.Office.Interop.Word.Cell cell in cells)
            {
                if (result == null || cell.RowIndex < result.RowIndex)
                {
                    result = cell;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the last enumerated cell in the highest row, because the &gt;= comparison lets
        /// later cells in that row replace earlier ones; an empty sequence gives null.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Cell GetRightBottomCell(IEnumerable<Microsoft.Office.Interop.Word.Cell> cells)
        {
            Microsoft.Office.Interop.Word.Cell result = null;
            foreach (Microsoft.Office.Interop.Word.Cell cell in cells)
            {
                if (result == null || cell.RowIndex >= result.RowIndex)
                {
                    result = cell;
                }
            }

            return result;
        }

        public static List<Microsoft.Office.Interop.Word.Cell> GetActualSelectedCells(Microsoft.Office.Interop.Word.Range range)
        {
            List<Microsoft.Office.Interop.Word.Cell> resultCells = new List<Microsoft.Office.Interop.Word.Cell>();
            if (range.Cells.Count == 0)
            {
                return resultCells;
            }

            List<Microsoft.Office.Interop.Word.Cell> rangeCells = range.Cells.Cast<Microsoft.Office.Interop.Word.Cell>().ToList();
            // The cell after the range's last cell is added when there is one, so it takes part in
            // the corner search and the filter. Example: cells (1,2), (1,3), (2,2) plus next (2,3)
            // give corners (1,2) and (2,3), and all four cells pass the rectangle test.
            Microsoft.Office.Interop.Word.Cell nextCell = rangeCells.Last().Next;
            if (nextCell != null)
                rangeCells.Add(nextCell);
            Microsoft.Office.Interop.Word.Cell cellLeftTop = GetLeftTopCell(rangeCells);
            Microsoft.Office.Interop.Word.Cell cellRightBottom = GetRightBottomCell(rangeCells);
            foreach (Microsoft.Office.Interop.Word.Cell cell in rangeCells)
            {
                if (cell.ColumnIndex >= cellLeftTop.ColumnIndex && cell.ColumnIndex <= cellRightBottom.ColumnIndex && cell.RowIndex >= cellLeftTop.RowIndex && cell.RowIndex <= cellRightBottom.RowIndex)
                {
                    resultCells.Add(cell);
                }
            }

            return resultCells;
        }
    }
}
