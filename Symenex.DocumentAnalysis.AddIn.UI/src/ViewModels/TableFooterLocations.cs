/*
 * Where a table footer sits: inside the table with or without borders, after it, or unknown.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum TableFooterLocations
    {
        Unknown,
        InTableWithBorders,
        InTableNoBorders,
        AfterTable
    }
}
