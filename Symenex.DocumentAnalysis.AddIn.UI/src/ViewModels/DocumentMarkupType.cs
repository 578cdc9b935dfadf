/*
 * Ways markup is drawn in the document: highlight, underline or border.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum DocumentMarkupType
    {
        Highlight,
        Underline,
        Border
    }
}
