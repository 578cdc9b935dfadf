/*
 * Holds the select-all check box for the filter panel as a three-state value. Setting true or
 * false pushes that value to each filter in the parent's Filters. Each filter whose value actually
 * changes then triggers its own parent refresh. Setting null only stores the value and notifies
 * the view.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FilterSelectAll : BaseViewModel
    {
        private readonly FilterPanelViewModel _parent;
        private bool? _isEnabled;

        public FilterSelectAll(FilterPanelViewModel parent)
        {
            _parent = parent;
            SelectAllCommand = new DelegateCommand(OnSelectAll);
        }

        public string SelectAllText { get { return Resources.ResultsFilterSelectAllText; } }

        public bool? IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                // Null is the indeterminate state, which leaves the individual filters untouched.
                if (_isEnabled.HasValue)
                {
                    SetIsEnabledForAllFilters(_parent.Filters, _isEnabled.Value);
                }
                OnPropertyChanged();
            }
        }

        public ICommand SelectAllCommand { get; private set; }

        private void SetIsEnabledForAllFilters(IEnumerable<IFilterBy> filters, bool isEnabled)
        {
            foreach (var filter in filters)
            {
                // Filters already at this value return early from their setters and do not refresh
                // again.
                filter.IsEnabled = isEnabled;
            }
        }

        private void OnSelectAll()
        {
            // Both the null state and false log as "Uncheck All".
            AddinLogger.Instance.RecordEvent(IsEnabled.HasValue ? (IsEnabled.Value ? "Filter - Check All" : "Filter - Uncheck All") : "Filter - Uncheck All");
        }
    }
}
