/*
 * Phases the refresh button can show. None is the default, then uploading, processing and
 * downloading.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum RefreshButtonState
    {
        None,
        Uploading,
        Processing,
        Downloading
    }
}
