/*
 * Data-contract enum of written number forms, with every member marked EnumMember for
 * serialization.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract]
    public enum EWrittenNumberType
    {
        [EnumMember]
        Ordinal,

        [EnumMember]
        OrdinalNumeric,

        [EnumMember]
        Cardinal
    }
}
