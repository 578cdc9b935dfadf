/*
 * Values a filter reads from an item: group name, plus hidden, flagged and tracked-change flags.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IFilterableItem
    {
        string GroupName { get; }

        bool IsHidden { get; }
        bool IsFlagged { get; }
        bool IsInTrackedChange { get; }
    }
}
