/*
 * Serializable document payload named by DocumentName whose content is either an XML string or a
 * byte array. Each content constructor sets one of the two and leaves the other null, and the
 * parameterless one leaves both null. IsForcedStoryType and ForcedStoryType travel alongside the
 * content and are not checked here.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class DocumentXml.
    /// </summary>
    [DataContract]
    public class DocumentXml
    {
        public DocumentXml() { }

        public DocumentXml(string documentName, string xml)
        {
            DocumentName = documentName;
            Xml = xml;
        }

        public DocumentXml(string documentName, byte[] documentTextBytes)
        {
            DocumentName = documentName;
            DocumentTextBytes = documentTextBytes;
        }


        [DataMember]
        public string DocumentName { get; set; }

        [DataMember]
        public string Xml { get; set; }

        [DataMember]
        public byte[] DocumentTextBytes { get; set; }

        [DataMember]
        public bool IsForcedStoryType { get; set; }

        [DataMember]
        public EStoryType ForcedStoryType { get; set; }
    }
}
