/*
 * Builds a table from tokens as they arrive, keyed by row id and then column id, and answers
 * layout questions about it. Table.AddToken creates a Row on first use, and Row.AddToken creates a
 * Cell, so there are only rows and cells that received a token. Most queries run through
 * GetColumnCells, which leaves out rows flagged as headers and a row 0 that
 * IsFirstRowLikelyHeaderRow judges to be a header. They also run through
 * GetFirstMeaningfulColumnIndex, which picks the leftmost column holding a cell with a token
 * outside the potential-reference categories. Column questions are answered from per-cell
 * properties such as OneLine, OneSentence, Capitalized and Uppercase.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class Table
    {
        /// <summary>
        /// -1 means not found yet; the first index found is stored here, and later AddToken calls
        /// do not reset it.
        /// </summary>
        private int _firstMeaningfulColumnIndex = -1;
        public string Id { get; private set; }
        public readonly Dictionary<int, Row> Rows = new Dictionary<int, Row>();
        public int RowCount => Rows.Count;
        /// <summary>
        /// The largest RowColumnCount among rows, not the number of cell keys; for rows declaring
        /// 3, 5 and 4 it gives 5, and an empty table gives 0.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                var result = 0;
                foreach (var rowValue in Rows.Values.Where(rowValue => rowValue.RowColumnCount > result))
                    result = rowValue.RowColumnCount;
                return result;
            }
        }
        private const int MaxParagraphHeadingSpan = 2;
        public string TableCaption { get; private set; }
        /// <summary>
        /// False only when two or more rows hold more cells than ColumnCount; a single such row
        /// still counts as consistent.
        /// </summary>
        public bool IsConsistent
        {
            get
            {
                var result = true;
                var lastCellsCount = 0;
                foreach (var r in Rows.Values)
                {
                    if (r.Cells.Count <= ColumnCount) continue;
                    if (lastCellsCount > 0)
                        result = false;
                    lastCellsCount = r.Cells.Count;
                }

                return result;
            }
        }

        /// <summary>
        /// A table is nested when the first token of cell 0 in row 0 carries a TableCell that has a
        /// parent cell.
        /// </summary>
        public bool IsNested => Rows.ContainsKey(0) && Rows[0].Cells.ContainsKey(0) && Rows[0].Cells[0].Tokens.Count > 0 &&
                                Rows[0].Cells[0].Tokens[0].TableCell != null &&
                                Rows[0].Cells[0].Tokens[0].TableCell.ParentCell != null;

        public bool IsFirstColumnUppercase
        {
            get
            {
                // Header rows are skipped by GetColumnCells, and an empty column gives true
                // because All holds over no cells.
                return GetColumnCells(0).All(c => c.Uppercase);
            }
        }
        public bool IsFirstMeaningfulColumnCapitalized
        {
            get
            {
                var index = GetFirstMeaningfulColumnIndex();
                if (index < 0)
                    return false;
                var columnCells = GetColumnCells(index);
                var nonCapCnt = 0;
                // Up to a third of the cells, rounded down, may be uncapitalized: with 9 cells the
                // fourth failure returns false, and with 2 cells any failure does.
                foreach (var c in columnCells.Where(c => !c.Capitalized))
                {
                    nonCapCnt++;
                    if (nonCapCnt > columnCells.Count / 3)
                        return false;
                }
                return true;
            }
        }
        public int GetFirstMeaningfulColumnIndex()
        {
            if (_firstMeaningfulColumnIndex >= 0)
                return _firstMeaningfulColumnIndex;
            // Columns are tried from left to right up to ColumnCount, and a column qualifies as
            // soon as any one of its non-header cells passes.
            for (var column = 0; column < ColumnCount; column++)
            {
                foreach (var ce in GetColumnCells(column).Where(cell => IsGoodAsMeaningfulCell(cell.Tokens)))
                {
                    _firstMeaningfulColumnIndex = column;
                    return _firstMeaningfulColumnIndex;
                }
            }
            return _firstMeaningfulColumnIndex;
        }
        /// <summary>
        /// Searches only to the right of the first meaningful column and returns -1 when there is
        /// none; that result is not cached.
        /// </summary>
        public int GetSecondMeaningfulColumnIndex()
        {
            var firstMeaningfulColumnIndex = GetFirstMeaningfulColumnIndex();
            if (firstMeaningfulColumnIndex < 0)
                return firstMeaningfulColumnIndex;
            var index = -1;
            for (var column = firstMeaningfulColumnIndex + 1; column < ColumnCount; column++)
            {
                foreach (var ce in GetColumnCells(column).Where(cell => IsGoodAsMeaningfulCell(cell.Tokens)))
                {
                    index = column;
                    return index;
                }
            }
            return index;
        }
        private static bool IsGoodAsMeaningfulCell(List<ISequentialTokenPlus> cellTokens)
        {
            if (cellTokens.Count <= 0)
                return false;
            // A cell holding only a numbering or reference keyword is never meaningful.
            if (cellTokens.Count == 1 &&
                cellTokens[0].HasCategory("NumberingKeyWord", "ReferenceKeyWord"))
                return false;
            var result = true;
            // Result stays true only if every token has a potential-reference category, so a cell
            // counts as meaningful when at least one token falls outside those categories.
            foreach (var t in cellTokens)
            {
                if (t.HasCategory(Shared.PotentialReferenceCategories))
                    continue;
                result = false;
                break;
            }
            return !result;
        }
        /// <summary>
        /// The first and second rows are taken in the dictionary's enumeration order, not by
        /// smallest RowId, and cells are compared by position in the same way.
        /// </summary>
        public bool IsFirstRowLikelyHeaderRow()
        {
            if (RowCount == 0)
                return false;
            if (RowCount >= 1)
            {
                var row0 = Rows.FirstOrDefault().Value;
                // A first row already flagged as a header returns false here.
                if (row0.HeaderRow)
                    return false;
            }
            if (RowCount <= 1)
                return false;
            {
                var row0 = Rows.FirstOrDefault().Value;
                var row1 = Rows.Skip(1).FirstOrDefault().Value;
                // A different number of cells in the first two rows is taken as enough evidence of
                // a header.
                if (row0.Cells.Count != row1.Cells.Count)
                    return true;
                for (var c = 0; c < row0.Cells.Count; c++)
                {
                    var c0 = row0.Cells.Skip(c).FirstOrDefault().Value;
                    var c1 = row1.Cells.Skip(c).FirstOrDefault().Value;
                    if (c0 == null || c1 == null)
                        continue;
                    // An empty first-row cell above a filled second-row cell also suggests a
                    // header.
                    if (c0.Tokens.Count == 0 && c1.Tokens.Count > 0)
                        return true;
                    var contentCategories = new HashSet<string>()
                    {
                        "Word",
                        "SingleLetter",
                        "Symbol",
                        "MixedLettersAndDigits",
                        "Integer",
                        "MathNumber"
                    };
                    var wordFirstRowCell = c0.Tokens.FirstOrDefault(t => t.HasCategory(contentCategories));
                    var wordSecondRowCell = c1.Tokens.FirstOrDefault(t => t.HasCategory(contentCategories));
                    if (wordFirstRowCell != null && wordSecondRowCell != null)
                    {
                        // Requires the first content tokens of the two cells to differ in style
                        // and every content token across the whole first row to share one style,
                        // as with a uniformly bold heading.
                        if (wordFirstRowCell.FontStyle != wordSecondRowCell.FontStyle)
                            if (row0.Cells.SelectMany(c => c.Value.Tokens)
                                .Where(t => t.HasCategory(contentCategories)).All(t => t.FontStyle == wordFirstRowCell.FontStyle))
                                return true;
                        if (wordFirstRowCell.FontUnderlineStyle != wordSecondRowCell.FontUnderlineStyle)
                            if (row0.Cells.SelectMany(c => c.Value.Tokens)
                                .Where(t => t.HasCategory(contentCategories))
                                .All(t => t.FontUnderlineStyle == wordFirstRowCell.FontUnderlineStyle))
                                return true;
                    }
                }
            }
            return false;
        }

        public bool IsFirstMeaningfulColumnOneSentence
        {
            get
            {
                var index = GetFirstMeaningfulColumnIndex();
                return index >= 0 && GetColumnCells(index).All(c => c.OneSentence);
            }
        }
        public bool IsFirstMeaningfulColumnOneLine
        {
            get
            {
                var index = GetFirstMeaningfulColumnIndex();
                return index >= 0 && GetColumnCells(index).All(c => c.OneLine);
            }
        }

        public string Heading
        {
            get
            {
                var sb = new StringBuilder();
                var firstTableToken = FirstTableToken;
                if (firstTableToken != null)
                    for (var p = firstTableToken.Previous as ISequentialTokenPlus; p != null; p = p.Previous as ISequentialTokenPlus)
                    {
                        if (firstTableToken.LineNumber - p.LineNumber > MaxParagraphHeadingSpan)
                            break;
                        // Tokens are met in reverse order, so each one is inserted at the front,
                        // with a space before it when the token had whitespace before it.
                        sb.Insert(0, p.Text);
                        if (p.HasWhiteSpaceBefore)
                            sb.Insert(0, Characters.Space);
                    }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Uses the smallest row key and then that row's smallest cell key, so dictionary
        /// enumeration order does not matter; returns null when either is missing or the cell is
        /// empty.
        /// </summary>
        public ISequentialTokenPlus FirstTableToken
        {
            get
            {
                ISequentialTokenPlus result = null;
                if (Rows.Count > 0)
                {
                    var rowIdList = Rows.Keys.ToList();
                    rowIdList.Sort();
                    var firstRowId = rowIdList[0];

                    if (Rows[firstRowId].Cells?.Count > 0)
                    {
                        var cellIdList = Rows[firstRowId].Cells.Keys.ToList();
                        cellIdList.Sort();
                        var firstCellId = cellIdList[0];
                        if (Rows[firstRowId].Cells[firstCellId].Tokens?.Count > 0)
                            result = Rows[firstRowId].Cells[firstCellId].Tokens[0];
                    }
                }

                return result;
            }
        }

        public Table(string tableId, string tableCaption = null)
        {
            Id = tableId;
            TableCaption = tableCaption;
        }

        /// <summary>
        /// Null arguments are ignored.
        /// </summary>
        public void AddToken(TableCell tableCell, ISequentialTokenPlus token)
        {
            if (token == null || tableCell == null)
                return;
            var rowId = tableCell.Row;
            Row row;
            if (!Rows.TryGetValue(rowId, out row) || row == null)
            {
                // A row's HeaderRow and RowColumnCount come from the first TableCell added to it;
                // later cells in the same row do not change them.
                row = new Row(rowId, tableCell.HeaderRow, tableCell.RowColumnCount);
                Rows.Add(rowId, row);
            }
            row.AddToken(tableCell.Column, token);
        }

        public List<Cell> GetColumnCells(int columnId)
        {
            var cells = new List<Cell>();
            // Evaluated once per call, so every column query repeats the header-row check.
            var headerRowLikely = IsFirstRowLikelyHeaderRow();
            foreach (var rr in Rows.Values)
            {
                if (rr.HeaderRow)
                    continue;
                // This skip tests RowId 0, while the header check looks at the first row in
                // enumeration order.
                if (rr.RowId == 0 && headerRowLikely)
                    continue;
                if (rr.Cells.ContainsKey(columnId))
                    cells.Add(rr.Cells[columnId]);
            }
            return cells;
        }

        /// <summary>
        /// False as soon as any cell in the first meaningful column has lines whose token counts
        /// differ by more than 10: lines of 3 and 15 tokens give 12 and fail, while empty cells are
        /// skipped.
        /// </summary>
        public bool AreFirstMeaningfulColumnParagraphsWithCloseQtyOfTokens
        {
            get
            {
                var lnColIndex = GetFirstMeaningfulColumnIndex();
                if (lnColIndex < 0)
                    return false;
                var colCells = GetColumnCells(lnColIndex);
                foreach (var cell in colCells)
                {
                    var ce = cell.Lines;
                    if (ce.Count == 0)
                        continue;
                    var max = ce.Values.First().Count;
                    var min = max;
                    foreach (var lnc in ce.Values)
                    {
                        if (lnc.Count > max)
                            max = lnc.Count;
                        if (lnc.Count < min)
                            min = lnc.Count;
                    }
                    if (max - min > 10)
                        return false;
                }
                return true;
            }
        }
    }

    public class Row
    {
        public int RowId { get; private set; }
        public bool HeaderRow { get; private set; }
        public readonly Dictionary<int, Cell> Cells = new Dictionary<int, Cell>();
        public int RowColumnCount { get; }
        /// <summary>
        /// Gives null for a column with no cell instead of throwing.
        /// </summary>
        public Cell this[int i]
        {
            get {
                Cell result = null;
                Cells?.TryGetValue(i, out result);
                return result;
            }
        }
        public Row(int rowId, bool headerRow, int rowColumnCount)
        {
            RowId = rowId;
            HeaderRow = headerRow;
            RowColumnCount = rowColumnCount;
        }

        public void AddToken(int columnId, ISequentialTokenPlus token)
        {
            // Negative column ids and null tokens are dropped without creating a cell.
            if (token == null || columnId < 0)
                return;
            Cell cell = null;
            if (Cells?.TryGetValue(columnId, out cell) != true || cell == null)
            {
                cell = new Cell();
                Cells?.Add(columnId, cell);
            }
            cell.AddToken(token);
        }
    }

    public class Cell
    {
        /// <summary>
        /// Preposition is included so lowercase prepositions inside a title-cased cell do not make
        /// it uncapitalized.
        /// </summary>
        private static readonly HashSet<string> CapitalizedCategories = new HashSet<string>()
        {
            "Capitalized",
            "MixedCase",
            "Preposition",
            "Uppercase"
        };

        public bool OneLine
        {
            get
            {
                if (Tokens == null || Tokens.Count == 0)
                    return true;
                var line = 0;
                foreach (var t in Tokens)
                {
                    if (line != 0 && line != t.LineNumber)
                        return false;
                    line = t.LineNumber;
                }
                return true;
            }
        }
        /// <summary>
        /// Groups tokens by line number, with each list keeping token order; an empty cell gives an
        /// empty dictionary.
        /// </summary>
        public Dictionary<int, List<ISequentialTokenPlus>> Lines
        {
            get
            {
                var result = new Dictionary<int, List<ISequentialTokenPlus>>();
                if (Tokens == null || Tokens.Count == 0)
                    return result;
                foreach (var t in Tokens)
                {
                    List<ISequentialTokenPlus> line;
                    if (!result.TryGetValue(t.LineNumber, out line))
                    {
                        line = new List<ISequentialTokenPlus>();
                        result.Add(t.LineNumber, line);
                    }
                    line.Add(t);
                }
                return result;
            }
        }
        /// <summary>
        /// Unlike OneLine, an empty cell is not one sentence; otherwise every token must share the
        /// first token's LineSentenceIndex.
        /// </summary>
        public bool OneSentence
        {
            get
            {
                if (Tokens == null || Tokens.Count == 0)
                    return false;
                var sentence = Tokens.First().LineSentenceIndex;
                foreach (var t in Tokens)
                {
                    if (sentence != t.LineSentenceIndex)
                        return false;
                }
                return true;
            }
        }
        public readonly List<ISequentialTokenPlus> Tokens = new List<ISequentialTokenPlus>();

        public bool Capitalized
        {
            get
            {
                // Tokens of one character or less always pass, and an empty cell counts as
                // capitalized.
                return Tokens.All(t => t.Text.Length <= 1 || t.HasCategory(CapitalizedCategories));
            }
        }
        /// <summary>
        /// Tokens without any category pass, so a cell of uncategorized tokens counts as uppercase.
        /// </summary>
        public bool Uppercase => Tokens.All(t => t.HasCategory("Uppercase") || t.CategoriesCount <= 0);

        public void AddToken(ISequentialTokenPlus token)
        {
            Tokens.Add(token);
        }
    }
}
