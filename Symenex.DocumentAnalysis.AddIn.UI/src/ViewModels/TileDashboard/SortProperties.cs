/*
 * Gathers the ItemViewModel property names the results sort uses, taken with nameof so that
 * renaming those properties updates these names at compile time. AvailablePropertiesToSortByUser
 * is the list SortByProperty checks each column against. PropertiesToSortFurther holds the
 * tie-breakers that RefreshSort appends.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard {
    public static class SortProperties {
        /// <summary>
        /// nameof never evaluates its operand, so this null constant only supplies the type the
        /// names are read from.
        /// </summary>
        private const ItemViewModel ItemForPropertyNames = null;

        public static readonly string[] AvailablePropertiesToSortByUser = {
            nameof(ItemForPropertyNames.TitleForSorting),              
            nameof(ItemForPropertyNames.AllChildrenCount),
            nameof(ItemForPropertyNames.DocumentPoint),
            nameof(ItemForPropertyNames.GroupName),
            nameof(ItemForPropertyNames.IsSelected)
        };

        public const string DocumentPoint = nameof(ItemForPropertyNames.DocumentPoint);
        public const string IsSelected = nameof(ItemForPropertyNames.IsSelected);
        public const string ItemsCount = nameof(ItemForPropertyNames.AllChildrenCount);
        public const string Title = nameof(ItemForPropertyNames.TitleForSorting);
        public const string Group = nameof(ItemForPropertyNames.GroupName);
        public const string SeverityForSorting = nameof(ItemForPropertyNames.SeverityForSorting);
        public const string IsHidden = nameof(ItemForPropertyNames.IsHidden);
        public const string IsFromRelatedDocument = nameof(ItemForPropertyNames.IsFromRelatedDocument);

        public static readonly string[] PropertiesToSortFurther = {
            Title,
            IsFromRelatedDocument
        };
    }
}
