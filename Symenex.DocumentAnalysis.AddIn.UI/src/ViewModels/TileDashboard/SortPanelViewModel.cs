/*
 * Applies the results-list sort to a collection view in a fixed order: a hidden-items key, an
 * optional severity key, the single selected column, then fixed tie-breakers. The errors-first
 * choice starts from the stored setting when one exists and otherwise from the caller's argument.
 * Any later change to it is written back to configuration. Sorters and the view must both be in
 * place before RefreshSort, which the constructor runs last.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard {
    public class SortPanelViewModel : BaseViewModel {
        private readonly ICollectionView _itemsView;
        protected readonly IExtendedLogger Logger;
        private bool _isDefault;
        private bool _isErrorsFirst;
        /// <summary>
        /// Keeps the caller's value from before any stored setting overrides it, for
        /// ResetToDefaults.
        /// </summary>
        private readonly bool _sortWarningsFirstFromTile;

        public SortPanelViewModel(ICollectionView itemsView, SortDefaults sortDefaults, string sortBy,
                                  string sortDirection, bool sortWarningsFirst, string textColumnName, string categoryColumnName) {
            SortDefaults = sortDefaults;
            _itemsView = itemsView;
            TextColumnText = textColumnName;
            CategoryColumnText = categoryColumnName;
            _sortWarningsFirstFromTile = sortWarningsFirst;

            if (SortDefaults.AlwaysSortRisksFirst != null) {
                sortWarningsFirst = SortDefaults.AlwaysSortRisksFirst.Value;
            }

            Sorters = new ObservableCollection<SortByProperty>(SortByProperty.Sorters(this, sortBy, sortDirection));
            // Set through the field, so the constructor neither re-sorts early nor saves
            // configuration.
            _isErrorsFirst = sortWarningsFirst;
            Logger = AddinLogger.Instance;
            RefreshSort();
        }

        public string QuantityText => Resources.SortPanelQuantityColumnText;

        public string TextColumnText { get; set; }

        public string CategoryColumnText { get; }

        public bool IsErrorsFirst {
            get => _isErrorsFirst;
            set {
                if (value.Equals(_isErrorsFirst)) {
                    return;
                }

                _isErrorsFirst = value;
                OnPropertyChanged(nameof(IsErrorsFirst));
                // After any change the stored setting is no longer null, so later panels use it
                // instead of the caller's value.
                RefreshSort();

                SortDefaults.AlwaysSortRisksFirst = value;
                Configuration.Save();
            }
        }

        public bool IsDefault {
            get => _isDefault;
            set {
                if (value == _isDefault) {
                    return;
                }

                _isDefault = value;
                OnPropertyChanged(nameof(IsDefault));
            }
        }

        public ObservableCollection<SortByProperty> Sorters { get; set; }

        public SortDefaults SortDefaults { get; }

        public void RefreshSort() {
            // DeferRefresh makes the view re-sort once when the block ends, rather than after each
            // added description.
            using (_itemsView.DeferRefresh())
            {
                _itemsView.SortDescriptions.Clear();
                // Ascending on IsHidden puts visible items (false) ahead of hidden ones (true).
                _itemsView.SortDescriptions.Add(new SortDescription(SortProperties.IsHidden, ListSortDirection.Ascending));

                if (IsErrorsFirst) {
                    _itemsView.SortDescriptions.Add(new SortDescription(SortProperties.SeverityForSorting, ListSortDirection.Descending));
                }

                var sortBy = Sorters.FirstOrDefault(x => x.IsSelected);

                if (sortBy != null) {
                    _itemsView.SortDescriptions.Add(new SortDescription(sortBy.SortPropertyName, sortBy.SortDirection));
                }

                //Sorting of tokens should be the same across all lists.
                //It still needs extra sorting alphabetically, isFromRelatedDocument
                foreach (var propertyName in SortProperties.PropertiesToSortFurther) {
                    // A tie-breaker that is already present, such as the title when the user sorts
                    // by item name, is skipped, so the user's direction for it stands.
                    if (_itemsView.SortDescriptions.All(x => x.PropertyName != propertyName)) {
                        _itemsView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Ascending));
                    }
                }

                // The errors-first choice plays no part in this flag.
                IsDefault = Sorters.All(x => x.IsDefault);
            }
        }

        public void ClearSelection() {
            foreach (var sortProperty in Sorters) {
                sortProperty.ClearSelection();
            }
        }

        internal void ResetToDefaults() {
            // Goes through the property setter, so a change here re-sorts and is saved just like a
            // user change.
            IsErrorsFirst = SortDefaults.AlwaysSortRisksFirst ?? _sortWarningsFirstFromTile;
        }
    }
}
