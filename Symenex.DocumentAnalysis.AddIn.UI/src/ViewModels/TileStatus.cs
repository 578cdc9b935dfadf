/*
 * Overall tile status. Default has value 0 and is distinct from None, which is 1.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum TileStatus
    {
        Default,
        None,
        Flagged,
        Error,
        Warning,
        AllReviewed
    }
}
