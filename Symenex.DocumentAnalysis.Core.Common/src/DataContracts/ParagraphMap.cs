/*
 * Serializable record linking a paragraph index to a story line number, with a flag for
 * case-insensitive handling.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class ParagraphMap.
    /// </summary>
    [DataContract]
    public class ParagraphMap
    {
        [DataMember]
        public int ParagraphIndex { get; set; }

        [DataMember]
        public int StoryLineNumber { get; set; }
        [DataMember]
        public bool CaseInsensitive { get; set; }
    }
}
