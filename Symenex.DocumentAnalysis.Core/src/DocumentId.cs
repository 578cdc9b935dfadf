namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Ids of the documents in an analysis request.
    /// </summary>
    public static class DocumentId
    {
        public static class Inputs
        {
            /// <summary>
            /// The document being analysed; the engines keep their results on it.
            /// </summary>
            public const int ApplicationDocument = 0;
        }
    }
}
