/*
 * Contract for returned settings: dictionary entries, defined-term settings and phrase group
 * lists, each as a list of concrete setting types.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public interface ISettingsResponse
    {
        List<DictionarySetting> DictionaryEntries { get; set; }
        List<DefinedTermSetting> DefinedTermSettings { get; set; }
        List<PhraseGroupListSetting> PhraseGroupLists { get; set; }
    }
}
