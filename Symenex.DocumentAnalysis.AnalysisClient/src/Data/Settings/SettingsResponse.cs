/*
 * The shape GetSettings, GetAddendums and GetDefinedTermSettings deserialize into, unless the
 * caller names a subclass: dictionary entries, defined-term settings and phrase-group lists. A
 * list absent from the reply's JSON stays null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Settings")]
    public class SettingsResponse : ISettingsResponse
    {
        [DataMember]
        public List<DictionarySetting> DictionaryEntries { get; set; }

        [DataMember]
        public List<DefinedTermSetting> DefinedTermSettings { get; set; }

        [DataMember]
        public List<PhraseGroupListSetting> PhraseGroupLists { get; set; }
    }
}
