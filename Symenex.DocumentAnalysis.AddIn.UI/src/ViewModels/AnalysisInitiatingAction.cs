namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// What started an analysis; Refresh and LiveLink re-run the last scope.
    /// </summary>
    public enum AnalysisInitiatingAction
    {
        InitialScanAll,
        InitialScanDashboard,
        InitialScanPartial,
        Refresh,
        LiveLink,
        RelatedDocuments,
        SelectAllTiles,
        SettingsChanged
    }

    /// <summary>
    /// Whether an analysis covers the whole document or only the selected part.
    /// </summary>
    public enum AnalysisDocumentScope
    {
        Full,
        Partial
    }
}
