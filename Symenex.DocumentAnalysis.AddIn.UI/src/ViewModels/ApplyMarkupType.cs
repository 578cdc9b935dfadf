/*
 * Scope of a markup pass: full markup, or a partial or full refresh.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum ApplyMarkupType
    {
        FullMarkup,
        PartialRefresh, 
        FullRefresh
    }
}
