/*
 * Finds LOA tables among document tokens grouped under string category keys. The selector is
 * settable, so the criteria for recognizing a table can be changed before a search.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    public interface ILoaTableFinder
    {
        ILoaTableSelector LoaTableSelector { get; set; }
        
        List<TokenLoaTable> FindAllLoaTables(IReadOnlyDictionary<String, List<ISequentialTokenPlus>> tokensByCategory);
    }
}
