/*
 * Serializable request carrying the document text in its single DocumentText member.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class TokenizeAndAnalyzeXmlRequest
    {
        [DataMember]
        public string DocumentText { get; set; }
    }
}
