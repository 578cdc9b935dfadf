/*
 * Outcomes of the insert-LOA dialog: insert, replace or cancel.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum InsertLoaDialogResult
    {
        Insert,
        Replace,
        Cancel
    }
}
