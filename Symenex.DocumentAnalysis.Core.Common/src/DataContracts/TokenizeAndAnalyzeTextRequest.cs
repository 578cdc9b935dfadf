/*
 * Serializable request carrying the document as plain text.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class TokenizeAndAnalyzeTextRequest
    {
        [DataMember]
        public string DocumentText { get; set; }
    }
}
