/*
 * Dashboard layout, markup categories and markup features.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum DashboardType
    {
        Tree,
        Tile
    }

    public enum MarkupCategory
    {
        /// <summary>
        /// Starts at 1, so the following members are implicitly 2 to 5, and None is set explicitly
        /// to 0.
        /// </summary>
        TableOfAuthorities = 1,
        UsedNotDefined,
        DefinedNotUsed,
        InconsistentCapitalization,
        Definition,
        None = 0
    }

    public enum MarkupFeature
    {
        ActiveDrafting,
        TableOfAuthorities
    }
}
