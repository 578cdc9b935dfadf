/*
 * Reason for a refresh. NeedFullRefresh is the default cause in both the IResultItemContainer and
 * ITileResults Refresh methods.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum RefreshCause
    {
        ItemSelected,
        ItemHiddenOrShown,
        ItemFlagged,
        ItemFixed,
        ItemExpanded,
        NeedFullRefresh,
        ItemsCollectionChanged
    }
}
