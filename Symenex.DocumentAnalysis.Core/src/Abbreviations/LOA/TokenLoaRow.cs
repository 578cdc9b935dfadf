using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// A row of an LOA (List of Abbreviations) table holding abbreviation and description tokens.
    /// </summary>
    public class TokenLoaRow : ILoaRow
    {
        /// <summary>
        /// Key phrases that mark a row as a header row of an LOA table.
        /// </summary>
        private static readonly HashSet<string> LoaTableHeaderKeyPhrases;

        private readonly Row row;
        private readonly int abbreviationColumnIndex;
        private readonly int descriptionColumnIndex;

        /// <summary>
        /// Gets the tokens of the abbreviation cell, or null when the cell is missing.
        /// </summary>
        public IEnumerable<ISequentialTokenPlus> AbbreviationTokens
        {
            get
            {
                // A missing row or a missing cell at the column index both give null rather than
                // throwing.
                if (row?[abbreviationColumnIndex] == null) return null;
                return row[abbreviationColumnIndex].Tokens;
            }
        }

        /// <summary>
        /// Gets the tokens of the description cell, or null when the cell is missing.
        /// </summary>
        public IEnumerable<ISequentialTokenPlus> DescriptionTokens
        {
            get
            {
                if (row?[descriptionColumnIndex] == null) return null;
                return row[descriptionColumnIndex].Tokens;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the abbreviation cell contains a header key phrase.
        /// </summary>
        public bool HasHeaderRowKeywords { get; }

        /// <summary>
        /// Gets a value indicating whether the row is marked as a header row.
        /// </summary>
        public bool HasHeaderRowProperty => row.HeaderRow;

        /// <summary>
        /// Gets the index of the row in its table.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Copies the shared heading phrases into a set once per process; every row then reuses it.
        /// </summary>
        static TokenLoaRow()
        {
            LoaTableHeaderKeyPhrases = new HashSet<string>();
            foreach (string keyPhrase in Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.AbbreviationsLoaTableHeadings)
            {
                LoaTableHeaderKeyPhrases.Add(keyPhrase);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenLoaRow"/> class.
        /// </summary>
        /// <param name="row">The table row.</param>
        /// <param name="index">The index of the row in its table.</param>
        /// <param name="abbreviationColumnIndex">The index to the column containing abbreviations.</param>
        /// <param name="descriptionColumnIndex">The index to the column containing descriptions.</param>
        public TokenLoaRow(Row row, int index, int abbreviationColumnIndex, int descriptionColumnIndex)
        {
            this.row = row;
            this.Index = index;
            this.abbreviationColumnIndex = abbreviationColumnIndex;
            this.descriptionColumnIndex = descriptionColumnIndex;
            // Computed once at construction, so later changes to the row's tokens do not update
            // this flag.
            this.HasHeaderRowKeywords = CheckIfHasRowHeaderKeywords();
        }

        private bool CheckIfHasRowHeaderKeywords()
        {
            IEnumerable<ISequentialTokenPlus> abbreviationTokens = AbbreviationTokens;
            if (abbreviationTokens == null) return false;

            // The abbreviation cell text is joined with spaces before matching, so a key phrase
            // split across tokens can still be found.
            string combinedText = TokenHelper.GetCombinedText(abbreviationTokens, " ", null, null, true, true, null, false);
            foreach (string keyPhrase in LoaTableHeaderKeyPhrases)
            {
                // Substring match ignoring case: any abbreviation cell containing a key phrase
                // counts, not only exact matches.
                if (combinedText.IndexOf(keyPhrase, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
