using Symenex.DocumentAnalysis.Core.Common;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// Provides abilities to detect if a Table parameter represents an LOA table.
    /// </summary>
    public interface ILoaTableSelector
    {
        /// <summary>
        /// The Meets checks form the stages of table detection, ending in a final selection.
        /// </summary>
        Boolean MeetsTableFormatCriteria(Table table);

        Boolean MeetsTableHeadingCriteria(Table table);

        Boolean MeetsAbbreviationDefinitionsCriteria(Table table);

        Boolean MeetsFinalSelectionCriteria(Table table);

        /// <summary>
        /// Zero-based column positions used once a table has been selected.
        /// </summary>
        UInt16 AbbreviationColumnIndex { get; }

        UInt16 DescriptionColumnIndex { get; }
    }
}
