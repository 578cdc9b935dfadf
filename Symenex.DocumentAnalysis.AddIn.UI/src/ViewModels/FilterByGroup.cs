/*
 * Provides the filter-panel entry that accepts results by group name. It matches either one group,
 * whose name is the caption, or any name in a set given to the second constructor. Toggling
 * IsEnabled refreshes the parent panel. UpdateCount counts matching visible results and honours
 * the dashboard's tracked-changes-only mode. Counting compares names case-sensitively, while
 * Accept ignores case and does not look at the hidden or tracked-change flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FilterByGroup : BaseViewModel, IFilterBy
    {
        private readonly FilterPanelViewModel _parent;
        private int _count;
        private bool _isEnabled;
        /// <summary>
        /// True only when the set-based constructor ran. _groupNames stays null otherwise and is
        /// read only when this is true.
        /// </summary>
        private readonly bool _multiGroupFilter;
        private readonly HashSet<string> _groupNames;

        public FilterByGroup(string filterId, string groupName, FilterPanelViewModel parent, bool defaultEnabled = true)
        {
            FilterId = filterId;
            Caption = groupName;
            _parent = parent;
            _isEnabled = defaultEnabled;
            SelectCommand = new DelegateCommand(OnSelectCommand);
        }

        /// <summary>
        /// Here the caption is free text shown to the user, and matching uses groupNames instead of
        /// the caption.
        /// </summary>
        public FilterByGroup(string filterId, string caption, IEnumerable<string> groupNames, FilterPanelViewModel parent, bool defaultEnabled = true)
        {
            FilterId = filterId;
            Caption = caption;
            _parent = parent;
            _isEnabled = defaultEnabled;
            // Uses the default case-sensitive string comparer, and duplicate names collapse to one
            // entry.
            _groupNames = new HashSet<string>(groupNames);
            _multiGroupFilter = true;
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
                // The refresh happens before the notice, so the parent reads the new value.
                _parent.Refresh();
                OnPropertyChanged();
            }
        }

        public string Caption { get; private set; }
        public string FilterId { get; private set; }

        public int Count
        {
            get { return _count; }
            private set
            {
                if (value == _count)
                    return;

                _count = value;
                OnPropertyChanged();
                OnPropertyChanged("CaptionWithCount");
            }
        }

        public void UpdateCount(System.Collections.Generic.List<IFilterableItem> results)
        {
            if (_multiGroupFilter)
            {
                // For example, with names {"A","B"} and ReviewTrackedChangesOnly set, a visible
                // item in group A counts only if IsInTrackedChange is true. With the mode off,
                // every visible A or B item counts.
                Count = results.Count(i => _groupNames.Contains(i.GroupName) && !i.IsHidden && (!_parent.Dashboard.ReviewTrackedChangesOnly || i.IsInTrackedChange));
            }
            else
            {
                // In single-group mode the caption is the group name, compared exactly as in the
                // set case.
                Count = results.Count(i => i.GroupName == Caption && !i.IsHidden && (!_parent.Dashboard.ReviewTrackedChangesOnly || i.IsInTrackedChange));
            }
        }

        public string CaptionWithCount { get { return String.Format("{0} ({1})", Caption, Count); } }

        public ICommand SelectCommand { get; private set; }

        public bool Accept(IFilterableItem item)
        {

            var result = false;

            if (_multiGroupFilter)
            {
                foreach (var groupName in _groupNames)
                {
                    // Ordinal ignore-case comparison, so "Style" and "style" both match here,
                    // though only an exact match is counted in UpdateCount.
                    if (item.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                        break;
                    }
                }
            }
            else
            {
                result = item.GroupName.Equals(Caption, StringComparison.OrdinalIgnoreCase);
            }
            return result;

        }

        private void OnSelectCommand()
        {
            // The caption is inserted into the logged event name, so each group logs under its own
            // label.
            AddinLogger.Instance
                .RecordEvent(
                    String.Format(IsEnabled ? "Filter - Check {0}" : "Filter - Uncheck {0}", Caption));
        }
    }
}
