/*
 * A table indexed by row that returns the phrase tokens for a given row index.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
    public interface IPhraseTable
    {
        Int32 RowCount { get; }

        Row this[Int32 i] { get; }

        List<ISequentialTokenPlus> PhrasesAt(Int32 rowIndex);
    }
}
