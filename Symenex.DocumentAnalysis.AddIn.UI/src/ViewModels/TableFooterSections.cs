/*
 * Parts of a table footer. Unknown is declared last, so it has value 3 rather than the default 0.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum TableFooterSections
    {
        Source,
        Notes,
        Abbreviations,
        Unknown
    }
}
