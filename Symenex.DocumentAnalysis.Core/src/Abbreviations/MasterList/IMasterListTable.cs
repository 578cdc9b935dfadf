/*
 * A table indexed by row. Each accessor returns the token list in one column for a row index:
 * abbreviation, description, LOA rule or expand rule.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
    public interface IMasterListTable
    {
        Int32 RowCount { get; }

        Row this[Int32 i] { get; }

        List<ISequentialTokenPlus> AbbreviationAt(Int32 rowIndex);

        List<ISequentialTokenPlus> DescriptionAt(Int32 rowIndex);

        List<ISequentialTokenPlus> LoaRuleAt(Int32 rowIndex);

        List<ISequentialTokenPlus> ExpandRuleAt(Int32 rowIndex);
    }
}
