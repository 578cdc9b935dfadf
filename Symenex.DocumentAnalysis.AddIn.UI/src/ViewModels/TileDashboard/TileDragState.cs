/*
 * Drag position state for a tile: None, OverLeft or OverRight.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    public enum TileDragState
    {
        None,
        OverLeft,
        OverRight
    }
}
