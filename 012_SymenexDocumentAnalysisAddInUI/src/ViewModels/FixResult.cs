namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Only two outcomes.
    /// </summary>
    public enum FixResult
    {
        Fixed,
        Error
    }
}
