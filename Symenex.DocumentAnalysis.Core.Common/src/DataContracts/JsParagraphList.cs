/*
 * Serializable wrapper for a sequence of paragraph strings, kept as given without checks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class JsParagraphList.
    /// </summary>
    [DataContract]
    public class JsParagraphList
    {
        [DataMember]
        public IEnumerable<string> Paragraphs { get; set; }
    }
}
