using Symenex.DocumentAnalysis.Core.Common;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
    /// <summary>
    /// Provides abilities to determine certain traits of a Table, which are used to decide if it is a Master List table.
    /// </summary>
    public interface IMasterListTableSelector
    {
        /// <summary>
        /// Same detection stages as the list of abbreviations selector.
        /// </summary>
        Boolean MeetsTableFormatCriteria(Table table);

        Boolean MeetsTableHeadingCriteria(Table table);

        Boolean MeetsAbbreviationDefinitionsCriteria(Table table);

        Boolean MeetsFinalSelectionCriteria(Table table);

        UInt16 AbbreviationColumnIndex { get; }

        UInt16 DescriptionColumnIndex { get; }
        /// <summary>
        /// Extra columns hold the list-of-abbreviations rule and the expand rule for each row.
        /// </summary>
        UInt16 LoaRuleColumnIndex { get; }
        UInt16 ExpandRuleColumnIndex { get; }
    }
}
