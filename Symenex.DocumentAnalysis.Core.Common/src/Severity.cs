/*
 * Data-contract severity levels serialized under a fixed namespace. They mix message levels,
 * review states, and list and risk ratings.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://schemas.vendor.example/2015/shared")]
    public enum Severity
    {
        [EnumMember]
        None,

        [EnumMember]
        Diagnostic,

        [EnumMember]
        Info,

        [EnumMember]
        Success,

        [EnumMember]
        Warning,

        [EnumMember]
        Error,

        [EnumMember]
        Critical,

        [EnumMember]
        Fatal,

        [EnumMember]
        AutoRejected,

        [EnumMember]
        Hidden,

        [EnumMember]
        Low,
        /// <summary>
        /// ERROR is an alias that shares Error's value and has no EnumMember attribute.
        /// </summary>
        ERROR = Error,
        [EnumMember]
        BlackList,
        [EnumMember]
        GrayList,
        [EnumMember]
        High,
        [EnumMember]
        Medium,
        [EnumMember]
        Risk,
        [EnumMember]
        Completed
    }
}
