/*
 * Finds phrase tables among document tokens grouped under string category keys. A settable
 * selector holds the criteria for recognizing a table and can be replaced before calling
 * FindAllPhraseTables.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.LOA;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Phrases
{
    public interface IPhraseTableFinder
    {
        IPhraseTableSelector PhraseTableSelector { get; set; }
        
        List<PhraseTable> FindAllPhraseTables(IReadOnlyDictionary<String, List<ISequentialTokenPlus>> tokensByCategory);
    }
}
