/*
 * Serializable origin of a request, either Web or Addin.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract]
    public enum RequestSource
    {
        [EnumMember]
        Web,
        [EnumMember]
        Addin
    }
}
