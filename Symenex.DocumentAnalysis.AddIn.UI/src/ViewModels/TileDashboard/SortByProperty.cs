/*
 * Models one sortable column of a results list and builds the fixed set of five columns a sort
 * panel offers. Sorters creates all five and marks the one named by the saved sort id as selected,
 * with the saved direction; the panel reads the selected entry to build its sort. A click either
 * flips the direction of the selected column or moves the selection here, then asks the panel to
 * re-sort and records a telemetry event. IsDefault compares each column with its starting state,
 * so the panel can tell whether the user changed anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard {
    public class SortByProperty : BaseViewModel {
        /// <summary>
        /// Direction a column takes when it is newly clicked; it is also the direction IsDefault
        /// expects for the column that is active by default.
        /// </summary>
        private readonly ListSortDirection _defaultSortDirection;
        private readonly SortPanelViewModel _parent;
        /// <summary>
        /// Set only through Default; marks the column that is selected when the panel is first
        /// built.
        /// </summary>
        private bool _activeByDefault;
        private bool _isSelected;
        private ListSortDirection _sortDirection;

        /// <summary>
        /// Ids matched against the saved sortBy string in Sorters and kept as PropertyId.
        /// </summary>
        public const string SortIdDocument = "Document";
        public const string SortIdIsSelected = "Is Selected";
        public const string SortIdFrequency = "Frequency";
        public const string SortIdText = "Text";
        public const string SortIdCategory = "Category";

        private SortByProperty(SortPanelViewModel parent, string propertyId, ListSortDirection defaultSortDirection, string sortPropertyName, string caption) {
            // Every property Sorters passes is in the list, so this throws only for a name outside
            // SortProperties.AvailablePropertiesToSortByUser.
            if (!SortProperties.AvailablePropertiesToSortByUser.Contains(sortPropertyName)) {
                throw new ArgumentException("Cannot sort by {0}", sortPropertyName);
            }

            _parent = parent;
            PropertyId = propertyId;
            _defaultSortDirection = defaultSortDirection;
            SortPropertyName = sortPropertyName;
            Caption = caption;
            ClickCommand = new DelegateCommand(Click);
        }

        public string SortPropertyName { get; }

        public ListSortDirection SortDirection {
            get => _sortDirection;
            private set {
                if (value == _sortDirection) {
                    return;
                }

                _sortDirection = value;
                OnPropertyChanged(nameof(SortDirection));
                // IsDefault depends on the direction, so its change is raised too.
                OnPropertyChanged(nameof(IsDefault));
            }
        }

        public string Caption { get; private set; }

        public bool IsSelected {
            get => _isSelected;
            set {
                if (value == _isSelected) {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public ICommand ClickCommand { get; private set; }

        public bool IsDefault {
            get {
                // For the starting column, default means still selected and in its default
                // direction; for any other column, it means not selected. Example: Frequency
                // restored with "Asc" is selected but ascending against its descending default, so
                // it is not default.
                if (_activeByDefault) {
                    return IsSelected && SortDirection == _defaultSortDirection;
                }

                return !IsSelected;
            }
        }

        public string PropertyId { get; }

        /// <summary>
        /// An iterator, so the five instances are created when it is enumerated, and enumerating
        /// again creates a fresh set. An unrecognised or null sortBy falls back to document order.
        /// Columns other than the chosen one keep the enum's zero value, Ascending, until clicked.
        /// </summary>
        public static IEnumerable<SortByProperty> Sorters(SortPanelViewModel parent, string sortBy, string sortDirection) {
            var sortByDocumentOrder = new SortByProperty(parent, SortIdDocument, ListSortDirection.Ascending, SortProperties.DocumentPoint, "Document Order");

            var sortBySelection = new SortByProperty(parent, SortIdIsSelected, ListSortDirection.Descending, SortProperties.IsSelected, "Check State");
            var sortByFrequency = new SortByProperty(parent, SortIdFrequency, ListSortDirection.Descending, SortProperties.ItemsCount, SortIdFrequency);
            var sortByItemName = new SortByProperty(parent, SortIdText, ListSortDirection.Ascending, SortProperties.Title, "Item Name");
            var sortByCategory = new SortByProperty(parent, SortIdCategory, ListSortDirection.Ascending, SortProperties.Group, SortIdCategory);

            switch (sortBy) {
                case SortIdIsSelected:
                    sortBySelection.Default();
                    sortBySelection.SortDirection = MapSortDirection(sortDirection);
                    break;

                case SortIdFrequency:
                    sortByFrequency.Default();
                    sortByFrequency.SortDirection = MapSortDirection(sortDirection);
                    break;

                case SortIdText:
                    sortByItemName.Default();
                    sortByItemName.SortDirection = MapSortDirection(sortDirection);
                    break;

                case SortIdCategory:
                    sortByCategory.Default();
                    sortByCategory.SortDirection = MapSortDirection(sortDirection);
                    break;

                default:
                    sortByDocumentOrder.Default();
                    sortByDocumentOrder.SortDirection = MapSortDirection(sortDirection);
                    break;
            }

            yield return sortByDocumentOrder;
            yield return sortBySelection;
            yield return sortByFrequency;
            yield return sortByItemName;
            yield return sortByCategory;
        }

        private static ListSortDirection MapSortDirection(string sortDirection) {
            // "Asc", null or empty give Ascending; any other string gives Descending.
            return sortDirection == "Asc" || string.IsNullOrEmpty(sortDirection) ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }

        public void ClearSelection() {
            IsSelected = false;
        }

        /// <summary>
        /// Writes the fields directly, so no change notification is raised; here it is only called
        /// from Sorters, before the instances reach the panel.
        /// </summary>
        public SortByProperty Default() {
            _isSelected = true;
            _activeByDefault = true;
            return this;
        }

        private void Click() {
            // A second click on the selected column flips its direction; a click on another column
            // moves the selection here and starts from this column's default direction.
            if (IsSelected) {
                SortDirection = SortDirection == ListSortDirection.Ascending ?
                    ListSortDirection.Descending :
                    ListSortDirection.Ascending;
                _parent.RefreshSort();
            }
            else {
                // Clearing must come before selecting this column, or this column would be cleared
                // too; it leaves exactly one column selected for RefreshSort to pick up.
                _parent.ClearSelection();
                IsSelected = true;
                SortDirection = _defaultSortDirection;
                _parent.RefreshSort();
            }
            
            // Built after the sort is applied, so the recorded direction is the one now in effect.
            var extraProperties = new Dictionary<string, string>() {
                    {"Sort Column", TelemetrySortType(SortPropertyName) },
                    {"Sort Direction", SortDirection == ListSortDirection.Ascending ? "Ascending" : "Descending"}
            };
            AddinLogger.Instance.RecordEvent("Sort Results", extraProperties);
        }

        /// <summary>
        /// Maps the sort property to a telemetry label; an unknown name yields an empty string.
        /// </summary>
        private string TelemetrySortType(string propertyName) {

            var sortType = string.Empty;
            switch (propertyName) {
                case SortProperties.DocumentPoint:
                    sortType = "Document Order";
                    break;
                case SortProperties.IsSelected:
                    sortType = "Checked";
                    break;
                case SortProperties.ItemsCount:
                    sortType = SortIdFrequency;
                    break;
                case SortProperties.Title:
                    sortType = "Alphabetically";
                    break;
                case SortProperties.Group:
                    sortType = SortIdCategory;
                    break;
            }

            return sortType;
        }
    }
}
