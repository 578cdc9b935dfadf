/*
 * Provides the filter-panel entry that accepts flagged items and shows how many flagged, not
 * hidden results exist. Turning IsEnabled on or off asks the parent panel to refresh and then
 * raises a change notice. UpdateCount recomputes Count, which also announces CaptionWithCount. The
 * select command only logs the current state.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FilterByFlagged : BaseViewModel, IFilterBy
    {
        private readonly FilterPanelViewModel _parent;
        private int _count;
        private bool _isEnabled;
        public const string FilterIdName = "FlaggedFilter";

        public FilterByFlagged(FilterPanelViewModel parent, bool defaultEnabled = true)
        {
            _parent = parent;

            _isEnabled = defaultEnabled;
            SelectCommand = new DelegateCommand(OnSelectCommand);
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                // The parent refreshes before the change notice is raised, so it already sees the
                // new value.
                _parent.Refresh();
                OnPropertyChanged();
            }
        }

        public string FilterId { get { return FilterIdName; } }

        public string Caption { get { return Resources.ResultsFilterFlaggedText; } }

        public int Count
        {
            get { return _count; }
            private set
            {
                if (value == _count)
                    return;

                _count = value;
                OnPropertyChanged();
                // CaptionWithCount is computed from Count, so bound captions need their own notice
                // to redraw.
                OnPropertyChanged("CaptionWithCount");
            }
        }

        public void UpdateCount(System.Collections.Generic.List<IFilterableItem> results)
        {
            // Hidden items are left out of the count. For example, 5 flagged results of which 2
            // are hidden give a Count of 3.
            Count = results.Count(i => i.IsFlagged && !i.IsHidden);
        }

        public string CaptionWithCount { get { return String.Format("{0} ({1})", Caption, Count); } }

        public ICommand SelectCommand { get; private set; }

        /// <summary>
        /// Unlike UpdateCount, this ignores IsHidden, so a flagged hidden item is still accepted.
        /// </summary>
        public bool Accept(IFilterableItem itemViewModel) { return itemViewModel.IsFlagged; }

        private void OnSelectCommand()
        {
            // Reads IsEnabled as it stands when the command runs and only records it; it never
            // changes the value.
            AddinLogger.Instance.RecordEvent(IsEnabled ? "Filter - Check Flagged" : "Filter - Uncheck Flagged");
        }
    }
}
