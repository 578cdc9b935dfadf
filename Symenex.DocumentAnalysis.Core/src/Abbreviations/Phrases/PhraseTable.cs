using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
    /// <summary>
    /// Represents a table containing phrases.
    /// </summary>
    public class PhraseTable : IPhraseTable
    {
        /// <summary>
        /// The index to the table column containing phrases.
        /// </summary>
        public const int DefaultPhraseColumnIndex = 0;

        internal ushort PhraseColumnIndex { get; set; }

        internal Table Table { get; set; }

        /// <summary>
        /// Rows are keyed by row index, not by position; a missing key gives null instead of
        /// throwing.
        /// </summary>
        public Row this[int i]
        {
            get { return this.Table.Rows.ContainsKey(i) ? this.Table.Rows[i] : null; }
            // The setter replaces any row already under the key, so assigning twice never throws a
            // duplicate key error.
            set
            {
                if (this.Table.Rows.ContainsKey(i)) this.Table.Rows.Remove(i);
                this.Table.Rows.Add(i, value);
            }
        }

        public int RowCount => this.Table.RowCount;

        public IEnumerable<Row> Rows => this.Table.Rows.Values;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhraseTable"/> class.
        /// </summary>
        /// <param name="table">
        /// A table that has at least one column (one token at minimum per phrase).
        /// </param>
        /// <param name="phraseColumnIndex">
        /// The index to the table column containing phrases.
        /// </param>
        public PhraseTable(Table table, ushort phraseColumnIndex = DefaultPhraseColumnIndex)
        {
            // An empty table throws ArgumentNullException too, matching TokenLoaTable.
            if (table == null || table.RowCount == 0)
            {
                throw new ArgumentNullException(nameof(table));
            }
            this.Table = table;
            this.PhraseColumnIndex = phraseColumnIndex;
        }

        /// <summary>
        /// Gets tokens at the specified row in the phrase table.
        /// </summary>
        /// <param name="rowIndex">The index of the row.</param>
        /// <returns>The tokens of the phrase cell, or null when the row or cell is missing.</returns>
        public List<ISequentialTokenPlus> PhrasesAt(int rowIndex)
        {
            // Null for a missing row or a missing phrase cell; the cell's token list itself is
            // returned, not a copy.
            if (this[rowIndex] == null || this[rowIndex][PhraseColumnIndex] == null) return null;
            return this[rowIndex][PhraseColumnIndex].Tokens;
        }
    }
}
