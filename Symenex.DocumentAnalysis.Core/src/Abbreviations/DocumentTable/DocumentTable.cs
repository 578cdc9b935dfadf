/*
 * Models one table in a token stream, identified by its table id and two anchor tokens. The
 * constructor widens the given first and last tokens outward, line by line, to the outermost
 * contiguous lines whose cells carry the same table id. LastToken extends the last anchor to the
 * end of its line, and PopulateAllTableTokens copies that span into the Common.Table. The heading,
 * first-row and last-row lookups all walk tokens from these anchors, and the heading is only
 * accepted when it starts with the keyword "Table".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal class DocumentTable : IDocumentTable
    {
        private readonly Common.Table _table;
        /// <summary>
        /// Earliest token of the contiguous lines with this table id; the constructor guarantees it
        /// has a TableCell.
        /// </summary>
        private readonly ISequentialTokenPlus _firstParagraph;
        /// <summary>
        /// First token of the last contiguous line still in this table; LastToken runs on from here
        /// to the end of that line.
        /// </summary>
        private readonly ISequentialTokenPlus _lastParagraph;
        /// <summary>
        /// Compared case-insensitively; since the set holds only "Table", a heading must begin with
        /// that word or with text starting with it.
        /// </summary>
        private readonly static HashSet<string> TableHeadingStartingKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Table" };
        private IEnumerable<IToken> _tableHeadingTokens;
        private ITableFootnote _tableFootnote;

        /// <summary>
        /// Both tokens must sit in a table cell, or ArgumentNullException is thrown even when they
        /// are not null. The first token is checked before and after widening, the last only after
        /// widening.
        /// </summary>
        public DocumentTable(string tableId, ISequentialTokenPlus first, ISequentialTokenPlus last, string tableCaption = null)
        {
            if (first?.TableCell == null)
                throw new ArgumentNullException(nameof(first));

            _table = new Common.Table(tableId, tableCaption);
            _firstParagraph = GetFirstParagraphStartingToken(first);
            if (_firstParagraph?.TableCell == null)
                throw new ArgumentNullException(nameof(first));
            _lastParagraph = GetLastParagraphStartingToken(last);
            if (_lastParagraph?.TableCell == null)
                throw new ArgumentNullException(nameof(last));
        }

        public string Id => _table.Id;

        /// <summary>
        /// Computed on first read. Because ?? also fires when the stored value is null, a table
        /// whose heading fails the criteria reruns GetHeadingTokens on every read.
        /// </summary>
        public IEnumerable<IToken> HeadingTokens => _tableHeadingTokens ?? (_tableHeadingTokens = GetHeadingTokens());

        public ITableFootnote Footnote => _tableFootnote ?? (_tableFootnote = new TableFootnote(this));

        /// <summary>
        /// Returns a new lazy enumerable on each read; the tokens are only walked when it is
        /// enumerated.
        /// </summary>
        public IEnumerable<IToken> FirstRowTokens => new EnumerableTableFirstPopulatedRowTokens(this);

        public ISequentialTokenPlus FirstToken => _firstParagraph;

        /// <summary>
        /// Runs to the last token on the last paragraph's line, so the span covers that whole line
        /// rather than stopping at its first token.
        /// </summary>
        public ISequentialTokenPlus LastToken => (((_lastParagraph?.TableCell) != null) ? (GetSameLineLastToken(_lastParagraph) as ISequentialTokenPlus) : null);

        /// <summary>
        /// Recomputed on each read by walking back from the last line through earlier lines of the
        /// same row and table.
        /// </summary>
        public ISequentialTokenPlus LastTableCellFirstToken => GetLastTableCellFirstToken();

        public void PopulateAllTableTokens()
        {
            PopulateTableTokensFrom(_firstParagraph, LastToken);
        }

        public override string ToString()
        {
            var retVal = new System.Text.StringBuilder($"Header: \"{TokenHelper.GetCombinedText(HeadingTokens)}\" \n");
            retVal.Append($"Footnote: \"{TokenHelper.GetCombinedText(Footnote.Tokens)}\"\n");
            return retVal.ToString();
        }

        /// <summary>
        /// Only the first token is examined. If it is exactly "Table" in any case, the heading
        /// passes only when that token carries a Formula field code or the next token is a
        /// MathNumber or CardinalNumber, so "Table 3" passes and "Table of" fails. A first token
        /// that merely starts with "Table", such as "Table3", passes outright. A null or empty
        /// input, or a first token that is not ISequentialTokenPlus, gives false.
        /// </summary>
        internal static bool MeetsTableHeadingCriteria(IEnumerable<IToken> tableHeadingTokens)
        {
            if ((tableHeadingTokens?.FirstOrDefault()) is ISequentialTokenPlus firstToken)
            {
                if (TableHeadingStartingKeywords.Contains(firstToken.Text))
                {
                    ISequentialToken secondToken = firstToken.Next;
                    if ((firstToken.FieldCodes?.Contains(EFieldCode.Formula)) ?? false)
                        return true;
                    if ((secondToken?.HasCategory("MathNumber", "CardinalNumber")) ?? false )
                        return true;
                }
                else
                    foreach (string keyword in TableHeadingStartingKeywords)
                        if (firstToken.Text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) == 0)
                            return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when neither the first line of a one-column first row nor the text just
        /// above the table meets MeetsTableHeadingCriteria.
        /// </summary>
        private IEnumerable<IToken> GetHeadingTokens()
        {
            List<IToken> headingTokens;

            // Preference: Single table cell with all heading tokens in first paragraph?
            if (FirstToken.TableCell.RowColumnCount == 1)
            {
                // Because of GetParagraphEndToken's default span, this is only the cell's first
                // line; it is null if that line starts with a TableFootnote token.
                headingTokens = GetAllParagraphTokens(FirstToken);
                if ((headingTokens != null) && MeetsTableHeadingCriteria(headingTokens))
                    return headingTokens;
            }

            // No - up one row and grab contiguous text
            int precedingLineNumberOffset = FirstToken.TableCell.Column + (FirstToken.TableCell.Row * (FirstToken.TableCell.RowColumnCount + 1));
            headingTokens = GetPrecedingTokens(FirstToken, precedingLineNumberOffset, 1, 1, 0);
            if (!MeetsTableHeadingCriteria(headingTokens))
                return null;

            return headingTokens;
        }

        /// <summary>
        /// Walks forward, adding each token whose line's cell has this table id, so lines of
        /// another table id in between are skipped. The cell is re-read only when the line changes.
        /// The walk stops at lastTableToken (compared by reference), at the first new line without
        /// a TableCell, or at the end of the stream.
        /// </summary>
        private void PopulateTableTokensFrom(ISequentialTokenPlus firstTableToken, ISequentialTokenPlus lastTableToken)
        {
            if (firstTableToken?.TableCell == null)
                throw new ArgumentNullException(nameof(ISequentialTokenPlus.TableCell));
            if (lastTableToken == null)
                throw new ArgumentNullException(nameof(lastTableToken));

            ISequentialTokenPlus sToken = firstTableToken;
            var sCell = sToken.TableCell;
            int sLine = sToken.LineNumber;
            while (sToken != null)
            {
                if (sCell.TableId == Id)
                {
                    _table.AddToken(sCell, sToken);
                    if (sToken == lastTableToken)
                        break;
                }

                var nextToken = sToken.Next as ISequentialTokenPlus;
                if (nextToken != null && nextToken.LineNumber != sLine)
                {
                    sLine = nextToken.LineNumber;
                    sCell = nextToken.TableCell;
                    if (nextToken.TableCell == null)
                        break;
                }
                sToken = nextToken;
            }
        }

        private void ClearCellContent(int rowIndex, int columnIndex)
        {
            _table.Rows.TryGetValue(rowIndex, out Row row);
            if ((row?.Cells != null) && row.Cells.TryGetValue(columnIndex, out Cell cell))
                cell?.Tokens.Clear();
        }

        private ISequentialTokenPlus GetLastTableCellFirstToken()
        {
            return GetTableCellFirstToken(_lastParagraph);
        }

        /// <summary>
        /// Moves to the first token of the given line, then steps back one line at a time while the
        /// previous line's first token has the same row and table id. It returns the first token of
        /// the earliest such line, or null if the given line's first token has no TableCell.
        /// </summary>
        private static ISequentialTokenPlus GetTableCellFirstToken(ISequentialTokenPlus tableToken)
        {
            ISequentialTokenPlus firstInLine = Shared.FindFirstTokenInLine(tableToken);
            if (firstInLine?.TableCell != null)
            {
                var thisCell = firstInLine.TableCell;
                var priorInLine = Shared.FindFirstTokenInLine(firstInLine.Previous as ISequentialTokenPlus);
                while (priorInLine?.TableCell != null)
                {
                    if (priorInLine.TableCell.Row != thisCell.Row || priorInLine.TableCell.TableId != thisCell.TableId)
                        break;
                    firstInLine = priorInLine;
                    priorInLine = Shared.FindFirstTokenInLine(firstInLine.Previous as ISequentialTokenPlus);
                }

                return firstInLine;
            }

            return null;
        }

        /// <summary>
        /// Walks forward and, at each new line, records that line's first token while its cell has
        /// the starting table id; the first line outside the table ends the walk. If no later line
        /// qualifies, the result is tableToken itself rather than its line start. Null or cell-less
        /// input yields null.
        /// </summary>
        private static ISequentialTokenPlus GetLastParagraphStartingToken(ISequentialTokenPlus tableToken)
        {
            ISequentialTokenPlus retVal = null;

            if (tableToken?.TableCell != null)
            {
                string tableId = tableToken.TableCell.TableId;
                int lineNumber = tableToken.LineNumber;
                ISequentialTokenPlus next = tableToken;
                retVal = tableToken;
                do
                {
                    if (next.LineNumber != lineNumber)
                    {
                        if ((next.TableCell == null) || (next.TableCell.TableId != tableId))
                            break;
                        lineNumber = next.LineNumber;
                        retVal = next;
                    }
                    next = next.Next as ISequentialTokenPlus;
                } while (next != null);
            }

            return retVal;
        }

        /// <summary>
        /// The backward counterpart of GetLastParagraphStartingToken: each earlier line is checked
        /// through its paragraph starting token, and the walk stops at the first line that lacks a
        /// cell with the same table id. If no earlier line qualifies, tableToken itself is
        /// returned.
        /// </summary>
        private static ISequentialTokenPlus GetFirstParagraphStartingToken(ISequentialTokenPlus tableToken)
        {
            ISequentialTokenPlus retVal = null;

            if (tableToken?.TableCell != null)
            {
                string tableId = tableToken.TableCell.TableId;
                int lineNumber = tableToken.LineNumber;
                ISequentialTokenPlus prev = tableToken;
                retVal = tableToken;
                do
                {
                    if (prev.LineNumber != lineNumber)
                    {
                        // Jumping to the paragraph start means the following Previous step lands
                        // directly on the prior line.
                        prev = prev.GetCurrentParagraphStartingToken() as ISequentialTokenPlus;
                        if ((prev?.TableCell == null) || (prev.TableCell.TableId != tableId))
                            break;
                        lineNumber = prev.LineNumber;
                        retVal = prev;
                    }
                    prev = prev.Previous as ISequentialTokenPlus;
                } while (prev != null);
            }

            return retVal;
        }

        private static IToken GetSameLineLastToken(ISequentialToken token)
        {
            while ((token?.Next != null) && (token.Next.LineNumber == token.LineNumber))
                token = token.Next;
            return token;
        }

        /// <summary>
        /// Returns the tokens from start to the last token on start's line, or null when start is
        /// null or carries the TableFootnote category.
        /// </summary>
        private static List<IToken> GetAllParagraphTokens(ISequentialToken start)
        {
            List<IToken> retVal = null;

            ISequentialToken end = GetParagraphEndToken(
                start,
                (tok) => tok?.Next,
                tok => tok != null && !tok.HasCategory("TableFootnote"));

            if (end != null)
            {
                retVal = new List<IToken>(new SequentialTokenCollectionIterator { First = start, Last = end });
            }
            return retVal;
        }

        /// <summary>
        /// The reference line is start's line minus startingLineNumberOffset. The lines between it
        /// and start.Previous count as empty, and a null start or more than
        /// maxEmptyParagraphsBeforeStart of them returns null. Otherwise it walks backward from
        /// start.Previous and returns the range from the reached token to start.Previous.
        /// </summary>
        private static List<IToken> GetPrecedingTokens(ISequentialToken start, int startingLineNumberOffset = 0, int maxParagraphSpan = 1, int maxEmptyParagraphsBeforeStart = 0, int maxEmptyParagraphsWithin = 0)
        {
            List<IToken> retVal = null;

            int? startLineNumber = start?.LineNumber - startingLineNumberOffset;
            int? emptyParagraphSpan = startLineNumber - start?.Previous?.LineNumber - 1;

            if ((emptyParagraphSpan.HasValue) && (emptyParagraphSpan <= maxEmptyParagraphsBeforeStart))
            {
                ISequentialToken end = start.Previous;
                ISequentialToken first = GetParagraphEndToken(
                    start.Previous,
                    (tok) => tok?.Previous,
                    tok => tok != null && !tok.HasCategory("TableFootnote"),
                    maxParagraphSpan,
                    maxEmptyParagraphsWithin);

                if (first != null)
                {
                    retVal = new List<IToken>(new SequentialTokenCollectionIterator { First = first, Last = end });
                }
            }

            return retVal;
        }

        private static ISequentialToken GetParagraphEndToken(ISequentialToken start, Func<ISequentialToken, ISequentialToken> getNextToken, Func<ISequentialToken, bool> tokenMeetsCriteria, int maxParagraphSpan = 1, int maxEmptyParagraphsBetween = 0)
        {
            ISequentialToken retVal = null;

            if (start != null)
            {
                // First, check whether start token meets criteria
                if ((tokenMeetsCriteria == null) || tokenMeetsCriteria(start))
                {
                    int currentParagraphSpan = 0;
                    int totalEmptyParagraphSpan = 0;
                    ISequentialToken token = start;
                    while (getNextToken(token) != null)
                    {
                        var nextToken = getNextToken(token);
                        if (nextToken.LineNumber != token.LineNumber)
                        {
                            currentParagraphSpan++;
                            if ((currentParagraphSpan >= maxParagraphSpan) || ((tokenMeetsCriteria != null) && !tokenMeetsCriteria(nextToken)))
                                break;
                            var emptyParagraphSpan = Math.Abs(token.LineNumber - nextToken.LineNumber) - 1;
                            if (emptyParagraphSpan > 0)
                            {
                                totalEmptyParagraphSpan += emptyParagraphSpan;
                                if (totalEmptyParagraphSpan > maxEmptyParagraphsBetween)
                                    break;
                            }
                        }
                        token = nextToken;
                    }
                    retVal = token;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Yields tokens from the table's FirstToken forward until a line whose cell is missing or
        /// has another row index; the table id is not compared. Each enumeration starts again from
        /// FirstToken, and nothing is yielded if that token has no cell.
        /// </summary>
        private struct EnumerableTableFirstPopulatedRowTokens : IEnumerable<IToken>
        {
            private readonly IDocumentTable _table;

            internal EnumerableTableFirstPopulatedRowTokens(IDocumentTable table)
            {
                if (table == null)
                    throw new ArgumentNullException(nameof(table));
                _table = table;
            }

            public IEnumerator<IToken> GetEnumerator()
            {
                if (_table.FirstToken.TableCell != null)
                {
                    int firstRowId = _table.FirstToken.TableCell.Row;
                    ISequentialTokenPlus currentToken = _table.FirstToken;
                    int currentLinenumber = currentToken.LineNumber;
                    do
                    {
                        // Each new line is checked to still lie in the first row before its
                        // tokens are yielded.
                        if (currentToken.LineNumber != currentLinenumber)
                        {
                            Common.TableCell tableCell = currentToken.TableCell;
                            if ((tableCell == null) || (tableCell.Row != firstRowId))
                                break;
                            currentLinenumber = currentToken.LineNumber;
                        }
                        yield return currentToken;
                        currentToken = currentToken.Next as ISequentialTokenPlus;
                    } while (currentToken != null);
                }
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
