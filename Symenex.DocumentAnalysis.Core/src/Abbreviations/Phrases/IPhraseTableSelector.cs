using Symenex.DocumentAnalysis.Core.Common;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
    /// <summary>
    /// Provides abilities to detect if a Table parameter represents a phrase table.
    /// </summary>
    public interface IPhraseTableSelector
    {
        Boolean MeetsTableFormatCriteria(Table table);

        Boolean MeetsTableHeadingCriteria(Table table);

        /// <summary>
        /// Content check for phrases, in place of the definitions check used by the abbreviation
        /// selectors.
        /// </summary>
        Boolean MeetsPhrasesCriteria(Table table);

        Boolean MeetsFinalSelectionCriteria(Table table);

        UInt16 PhraseColumnIndex { get; }
    }
}
