/*
 * Defines the report model that Generator fills in and serializes to XML for the XSLT report
 * stylesheet. It covers a header with documents and metadata, one row per result with per-document
 * counts and descriptions, and the stylesheet selector. Members marked EmitDefaultValue = false
 * are left out of the XML while null, 0 or false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.Reports
{
    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class ReportData
    {
        [DataMember(EmitDefaultValue = false)]
        public ReportDataHeader Header { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ReportDataRow> ReportRows { get; set; }

        /// <summary>
        /// Stylesheet text when it is 100 characters or longer. Otherwise it is a file-name prefix
        /// for a stylesheet in the reports folder.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ReportTransformOrPrefix { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<string> Recipients { get; set; }
    }

    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class ReportDocument
    {
        [DataMember]
        public int DocumentId { get; set; }
        [DataMember]
        public string DocumentName { get; set; }
    }

    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class ReportDataHeader
    {
        [DataMember(EmitDefaultValue = false)]
        public string UserName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ReportDocument> ReportDocuments { get; set; }

        /// <summary>
        /// Not filled in by Generator; ServerVersion in the same header is set by
        /// GenerateOpcFromReportData.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string PrintedDateTime { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ServerVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<string> Extras { get; set; }
    }

    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class ReportDataRow
    {
        /// <summary>
        /// Document 0 is treated as the main document elsewhere. Since 0 is the default, rows for
        /// the main document have no DocumentId element in the XML.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int DocumentId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ReportGroup { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Text { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool TextIsWordML { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TextWordML { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Category { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string CategoryId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<CountByDocument> Counts { get; set; }

        /// <summary>
        /// GetReportDataRows always sets 0, so the element is omitted from its output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Page { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Severity Severity { get; set; }

        /// <summary>
        /// Always emitted, including None, unlike most row members.
        /// </summary>
        [DataMember]
        public EGuiState GuiState { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ReportDataRowDescription> Descriptions { get; set; }

        /// <summary>
        /// True only when the first source is an anchor that has tokens. Anchor rows get both a
        /// parent and a child referencing line.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Anchor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ReferenceContainingPath { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<string> ReferenceContainingPathAsComponents { get; set; }
        
        [DataMember(EmitDefaultValue = false)]
        public string ReferenceContainingPathFirstChild { get; set; }
        
        /// <summary>
        /// Text built by CreateReferencingPath: one line for ordinary rows, and up to two
        /// newline-separated lines for anchor rows.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ReferencingPath { get; set; }
    }

    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class CountByDocument
    {
        /// <summary>
        /// Counts are keyed by document, so a row has at most one CountByDocument per distinct
        /// DocumentId.
        /// </summary>
        [DataMember]
        public int DocumentId { get; set; }
        [DataMember]
        public int Count { get; set; }
    }

    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class ReportDataRowDescription
    {
        [DataMember(EmitDefaultValue = false)]
        public string Text { get; set; }
    }
}
