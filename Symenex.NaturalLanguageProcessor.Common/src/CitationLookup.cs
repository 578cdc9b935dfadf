/*
 * Serializable pair of a citation lookup kind and its value. Both members use EmitDefaultValue =
 * false, so an Unknown kind (the zero value) or a null Value is left out of the serialized data.
 */
using System.Runtime.Serialization;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract( Namespace = "http://www.symenex.example/2015/shared" )]
    public enum CitationLookupType
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Reporter,
        [EnumMember]
        DatabaseIdentifier
    }

    [DataContract( Namespace = "http://www.symenex.example/2015/shared" )]
    public class CitationLookup
    {
        [DataMember(EmitDefaultValue = false)]
        public CitationLookupType Type { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Value { get; set; }
    }
}
