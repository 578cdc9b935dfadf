/*
 * Pairs a targets string with a list of token category names, serialized as a data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract]
    public class SuppressionTokenRule
    {
        [DataMember]
        public string Targets { get; set; }

        [DataMember]
        public List<string> TokenCategories { get; set; }
    }
}
