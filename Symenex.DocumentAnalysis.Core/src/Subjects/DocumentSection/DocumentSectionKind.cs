namespace Symenex.DocumentAnalysis.Core.Subjects.DocumentSection
{
    /// <summary>
    /// Enumeration of document section types (in the form of boundaries). 
    /// Used to define types of text that must be analyzed or given special treatment during the document analysis process.
    /// </summary>
    internal enum DocumentSectionKind
    {
        /// <summary>
        /// None present, or currently unknown
        /// </summary>
        Unknown             = 0x0,

        /// <summary>
        /// The title page of the document(s)
        /// </summary>
        Synopsis            = 0x1,

        /// <summary>
        /// The first page or two of the document, sometimes appears immediately after the title page
        /// </summary>
        ExecutiveSummary    = 0x2,

        /// <summary>
        /// The body of the document
        /// </summary>
        Body                = 0x3,

        /// <summary>
        /// The document sections that lists references, sources, etc.
        /// </summary>
        References          = 0x4,

        /// <summary>
        /// The appendices contained in the document
        /// </summary>
        Appendix            = 0x5,

        /// <summary>
        /// The list contained in the document listing the names of the appendices
        /// </summary>
        AppendixList        = 0x6
    }
}
