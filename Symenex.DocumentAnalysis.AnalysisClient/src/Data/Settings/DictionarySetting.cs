/*
 * One dictionary entry as returned in SettingsResponse.DictionaryEntries. It carries numeric ids
 * for the entry, its category and its resource type alongside the matching names, whereas
 * DictionaryRequest sends names and a value.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Settings")]
    public class DictionarySetting : IDictionarySetting
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int CategoryId { get; set; }

        [DataMember]
        public int ResourceTypeId { get; set; }

        [DataMember]
        public String Category { get; set; }

        [DataMember]
        public String ResourceType { get; set; }

        [DataMember]
        public String ResourceName { get; set; }
    }
}
