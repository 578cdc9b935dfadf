/*
 * Serializable dictionary entry request carrying an id, a category name, a resource type and a
 * value, all passed through as given.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class DictionaryRequest
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string ResourceType { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
