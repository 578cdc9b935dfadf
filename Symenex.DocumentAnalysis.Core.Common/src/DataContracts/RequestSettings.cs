using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Only members marked DataMember are serialized; a list absent from the input stays null.
    /// </summary>
    [DataContract]
    public class RequestSettings
    {
        [DataMember]
        public List<DictionaryAddendum> DictionaryAddendums { get; set; }

        [DataMember]
        public List<DefinedTermPattern> DefinedTermFormats { get; set; }

        [DataMember]
        public List<MasterList> MasterLists { get; set; }

        [DataMember]
        public List<PhraseGroupListSetting> PhraseGroupLists { get; set; }
    }
}
