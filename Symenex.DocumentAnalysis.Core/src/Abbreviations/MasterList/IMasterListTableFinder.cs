/*
 * Finds master-list tables among document tokens grouped under string category keys. It uses a
 * settable selector that can be replaced before searching.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
    public interface IMasterListTableFinder
    {
        IMasterListTableSelector MasterListTableSelector { get; set; }
        
        List<MasterListTable> FindAllMasterListTables(IReadOnlyDictionary<String, List<ISequentialTokenPlus>> tokensByCategory);
    }
}
