/*
 * Kinds of citation lookup. Unknown comes first, so it has the value zero and is the default.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public enum CitationLookupType
    {
        Unknown,
        Reporter,
        DatabaseIdentifier,
        TelbenoAdvanceSearch,
        GoogleScholarSearch
    }
}
