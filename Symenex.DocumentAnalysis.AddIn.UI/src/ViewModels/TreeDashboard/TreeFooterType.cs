/*
 * Defines the three footer kinds that a tree view can use.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public enum TreeFooterType
    {
        /// <summary>
        /// Being first, Standard is the default value of an unset TreeFooterType.
        /// </summary>
        Standard,
        Loa,
        Toa
    }
}
