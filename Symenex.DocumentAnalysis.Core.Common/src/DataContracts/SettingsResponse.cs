/*
 * Serializable settings payload with four lists: dictionary entries, defined term settings, master
 * lists and phrase group lists. None of them is created here, so any can be null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class SettingsResponse
    {
        [DataMember]
        public List<DictionarySetting> DictionaryEntries { get; set; }

        [DataMember]
        public List<DefinedTermSetting> DefinedTermSettings { get; set; }

        [DataMember]
        public List<MasterListSetting> MasterLists { get; set; }

        [DataMember]
        public List<PhraseGroupListSetting> PhraseGroupLists { get; set; }
    }
}
