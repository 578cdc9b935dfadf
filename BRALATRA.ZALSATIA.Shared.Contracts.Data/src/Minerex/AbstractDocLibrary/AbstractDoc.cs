/*
 * Holds a document as text segments, named ranges and a string variable map, with two text views:
 * ToString writes the whole object graph as XML, and ToLSAText builds a small XML document
 * grouping segment text by story. IsReference keeps shared segments and ranges as single instances
 * in the serialized graph.
 */
using System;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
namespace Minerex.AbstractDocLibrary
{
    /// <summary>
    /// This abstract document class is the source data for the ccreation of
    /// Sandbox Tools Microsoft Word and OpenOffice UIs.
    /// </summary>
    [DataContract(IsReference = true)]
    public class AbstractDoc
    {
        [DataMember]
        public List<TextSegment> segments;

        [DataMember]
        public List<NamedRange> namedRanges = new List<NamedRange>();

        [DataMember]
        public SerializableDictionary<String, String> variables;

        [DataMember]
        public InstrumentationDataRequest Instrumentationdata { get; set; }

        #region Constructors

        public AbstractDoc() { }

        #endregion

        #region ToString()
        /// <summary>
        /// Serializes a AbstractDoc instance into an XML element structure,
        /// and return XML text.
        /// </summary>
        /// <returns>The XML element structure represented as text</returns>
        public override string ToString()
        {
            // If serialization throws, the default type-name string is returned instead; the
            // finally block disposes the stream on both paths.
            MemoryStream stream = null;
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(this.GetType());
                stream = new MemoryStream();
                serializer.WriteObject(stream, this);
                // WriteObject writes UTF-8 text, so the written bytes are decoded with
                // UTF8Encoding.
                return (new UTF8Encoding()).GetString(stream.ToArray());
            }
            catch (Exception)
            { return base.ToString(); }
            finally
            {
                if (stream != null) stream.Dispose();
            }
        }
        #endregion

        #region ToLSAText()

        public String ToLSAText()
        {
            // Only these three story names are collected; a segment with any other story
            // contributes nothing.
            Dictionary<String, StringBuilder> stories = new Dictionary<String, StringBuilder>()
            {
                {"wdMainTextStory", new StringBuilder()},
                {"wdFootnotesStory",new StringBuilder()},
                {"wdEndnotesStory",new StringBuilder()}
            };

            // segments has no initializer, unlike namedRanges, so it must be assigned before this
            // call.
            foreach (var segment in segments)
            {
                // Carriage return, bell and form feed become spaces, then &, < and > are escaped
                // for XML, & first so the added entities are not escaped again. Example: "a<b\r"
                // becomes "a&lt;b ".
                var text = segment.Range.Text.Replace("\r", " ").Replace("\a", " ").Replace("\f", " ")
                    .Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                if (stories.ContainsKey(segment.story))
                    stories[segment.story].AppendFormat("<p>{0}</p>", text);
            }
            var sb = new StringBuilder();
            sb.Append("<Doc>");
            foreach (var key in stories.Keys)
                sb.AppendFormat("<{0}>{1}</{0}>", key, stories[key].ToString());

            // Paragraphs from segments with empty text collapse to a single space, so
            // <p></p><p>x</p> becomes " <p>x</p>".
            sb.Replace("<p></p>", " ");

            sb.Append("</Doc>");
            return sb.ToString();
        }

        #endregion

    }
}
