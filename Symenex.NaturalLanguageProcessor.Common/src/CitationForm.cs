/*
 * Serializable enum that says whether a citation is in long or short form; Unknown is the zero
 * default.
 */
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract( Namespace = "http://www.symenex.example/2015/shared" )]
    public enum CitationForm
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        LongForm = 1,
        [EnumMember]
        ShortForm = 2
    }
}
