namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Fixed, left unchanged (NotFixed, Skipped) or failed.
    /// </summary>
    public enum FixResult
    {
        Fixed,
        Error,
        NotFixed,
        Skipped
    }
}
