/*
 * An item that decides whether it matches a search query string.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface ISearchableItem
    {
        bool AcceptsSearchQuery(string query);
    }
}
