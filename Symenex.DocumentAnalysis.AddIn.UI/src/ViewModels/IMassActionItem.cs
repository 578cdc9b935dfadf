/*
 * Item state for mass actions: selection can be set, while expansion and hidden are read-only.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IMassActionItem
    {
        bool IsSelected { get; set; }
        bool IsExpanded { get; }
        bool IsHidden { get; }
    }
}
