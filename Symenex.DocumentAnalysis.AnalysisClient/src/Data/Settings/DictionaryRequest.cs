/*
 * The body posted by AddToDictionary and RemoveFromDictionary: the Id, CategoryName, ResourceType
 * and Value members, serialized as JSON under those names.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Settings")]
    public class DictionaryRequest : IDictionaryRequest
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String CategoryName { get; set; }

        [DataMember]
        public String ResourceType { get; set; }
        
        [DataMember]
        public String Value { get; set; }
    }
}
