using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// List of Abbreviations (LOA) table that includes abbreviation definitions 
    /// represented as tokens.
    /// </summary>
    public class TokenLoaTable : LoaTable<TokenLoaRow>
    {
        private const int DefaultAbbreviationColumnIndex = 0;
        private const int DefaultDescriptionColumnIndex = 1;

        /// <summary>
        /// Gets the table with rows that contain abbreviation definition token information.
        /// </summary>
        private Table Table { get; }

        /// <summary>
        /// Gets a list of LoaRows. Each LoaRow represents an abbreviation definition.
        /// </summary>
        private readonly IEnumerable<TokenLoaRow> loaRows;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenLoaTable"/> class.
        /// </summary>
        /// <param name="table">
        /// A table that has at least two columns (two tokens at minimum per abbreviation definition).
        /// </param>
        /// <param name="abbreviationColumnIndex">
        /// Gets or sets the index to a column that contains abbreviations.
        /// </param>
        /// <param name="descriptionColumnIndex">
        /// Gets or sets the index to a column that contains descriptions.
        /// </param>
        public TokenLoaTable(Table table, ushort abbreviationColumnIndex = DefaultAbbreviationColumnIndex, ushort descriptionColumnIndex = DefaultDescriptionColumnIndex)
        {
            // An empty table also throws ArgumentNullException, not ArgumentException, so callers
            // catching by type see the same exception for both cases.
            if (table == null || table.RowCount == 0)
            {
                throw new ArgumentNullException(nameof(table));
            }

            this.Table = table;
            // Rows with fewer than two cells are dropped, so each kept row can hold both an
            // abbreviation and a description; the list is built once here rather than re-run on
            // each read.
            this.loaRows = this.Table.Rows
                .Where(x => x.Value != null)
                .Where(x => x.Value.RowColumnCount > 1)
                .Select(x => new TokenLoaRow(row: x.Value, index: x.Key, abbreviationColumnIndex: abbreviationColumnIndex, descriptionColumnIndex: descriptionColumnIndex))
                .ToList();
        }

        /// <summary>
        /// Exposes a collection of TokenLoaRows.
        /// </summary>
        /// <returns>
        /// A collection of TokenLoaRows.
        /// </returns>
        protected override IEnumerable<TokenLoaRow> GetLoaRows() => this.loaRows;
    }
}
