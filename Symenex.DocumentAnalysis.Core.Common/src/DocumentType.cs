/*
 * Data-contract enum of four document kinds: Text, Document, Xml and Openxml, valued from zero in
 * the order declared.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common.Helpers;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract]
    public enum DocumentType
    {
        [EnumMember] Text,
        [EnumMember] Document,
        [EnumMember] Xml,
        [EnumMember] Openxml
    }
}
