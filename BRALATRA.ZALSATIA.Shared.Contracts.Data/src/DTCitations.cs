/*
 * A serializable record of one citation's text, span and matching details, with no logic of its
 * own, so callers must keep the values consistent.
 */
using System;
using System.Xml.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [Serializable()]
    public class DTCitations
    {
        public Int32 End { get; set; }

        /// <summary>
        /// With IsNullable set, XmlSerializer writes a null as an empty element marked xsi:nil
        /// instead of leaving it out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public string FullText { get; set; }

        [XmlElement(IsNullable = true)]
        public string ShortText { get; set; }

        public Int32 Start { get; set; }

        /// <summary>
        /// Story has no IsNullable, so a null Story is left out of the XML entirely.
        /// </summary>
        public string Story { get; set; }

        [XmlElement(IsNullable = true)]
        public string CiteType { get; set; }

        public Int32 Index { get; set; }

        public Boolean IsParallel { get; set; }

        [XmlElement(IsNullable = true)]
        public string Parallel { get; set; }

        [XmlElement(IsNullable = true)]
        public string Pattern { get; set; }

        [XmlElement(IsNullable = true)]
        public string PinPage { get; set; }

        public long ReadOrderIndex { get; set; }

        public Int32 CitationIndex { get; set; }

    }
}
