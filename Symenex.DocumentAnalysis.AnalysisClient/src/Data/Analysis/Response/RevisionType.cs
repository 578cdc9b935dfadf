using System;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    /// <summary>
    /// The track-changes flags of a token, as the server sends them ("TrackChanges");
    /// ChangeType (also named InARevision) covers the revisions that change the text.
    /// </summary>
    [Flags]
    public enum RevisionType
    {
        None = 0,
        Delete = 1,
        Insert = 2,
        Comment = 4,
        ChangeType = Delete | Insert,
        InARevision = ChangeType
    }
}
