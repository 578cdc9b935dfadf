/*
 * Serializable map of a document that pairs its paragraph maps with its table maps; both are
 * sequences supplied by the caller and may be null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class DocumentMap.
    /// </summary>
    [DataContract]
    public class DocumentMap
    {
        [DataMember]
        public IEnumerable<ParagraphMap> MappedParagraphs { get; set; }

        [DataMember]
        public IEnumerable<TableMap> MappedTables { get; set; }
    }
}
