/*
 * Tree dashboard filter: all results or risks only, with All as the default.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public enum TreeFilter
    {
        All,
        RisksOnly
    }
}
