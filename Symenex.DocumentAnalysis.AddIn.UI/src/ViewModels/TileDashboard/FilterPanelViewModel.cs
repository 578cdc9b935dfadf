using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    /// <summary>
    /// This is the View Model for the filter panel.  It handles the filtering logic.  Consumers add specific the filters
    /// that are needed for a given dashboard.  Then as the user checks/unchecks filters the panel takes care of filtering
    /// the results collection that is bound to the ListView that holds the results data.
    /// </summary>
    /// <seealso cref="Symenex.DocumentAnalysis.AddIn.UI.ViewModels.BaseViewModel" />
    public class FilterPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// When false, Accept ignores the dashboard's "review tracked changes only" setting, so
        /// items outside tracked changes can still pass.
        /// </summary>
        private readonly bool _filterOnRevisions;
        private FilterByFlagged _flaggedFilter;
        private FilterByHidden _hiddenFilter;
        /// <summary>
        /// Kept apart from Filters so Update can sort them by caption and re-append them after the
        /// hidden and flagged filters.
        /// </summary>
        private readonly List<FilterByGroup> _groupFilters = new List<FilterByGroup>();
        private readonly ICollectionView _itemsView;
        /// <summary>
        /// Per-panel store of each filter's last state, keyed by FilterId; a stored value wins over
        /// the default passed in by the caller.
        /// </summary>
        private readonly FilterDefaults _filterDefaults;
        /// <summary>
        /// Caller-supplied defaults, kept so ResetToDefaults can fall back to them when no stored
        /// value exists for the hidden or flagged filter.
        /// </summary>
        private bool _hiddenDefault;
        private bool _flaggedDefault;

        public FilterPanelViewModel(ICollectionView itemsView, FilterDefaults filterDefaults, TileDashboardViewModel dashboard, bool filterOnRevisions = true)
        {
            Filters = new System.Collections.ObjectModel.ObservableCollection<IFilterBy>();
            _filterDefaults = filterDefaults;
            _itemsView = itemsView;
            _filterOnRevisions = filterOnRevisions;
            SelectAll = new FilterSelectAll(this);
            Dashboard = dashboard;
        }

        #region Public Properties

        public FilterSelectAll SelectAll { get; }

        public TileDashboardViewModel Dashboard { get; }

        public System.Collections.ObjectModel.ObservableCollection<IFilterBy> Filters { get; }

        /// <summary>
        /// Fires every time a filter's state changes, sometimes called by the dashboard itself
        /// </summary>
        public event EventHandler FiltersChanged;

        #endregion Public Properties

        #region Public Methods

        public void Refresh()
        {
            OnFiltersChanged();
            // Nullable result: true, false, or null when filters disagree, so a tri-state Select
            // All can show indeterminate. With no filters at all, All returns true.
            SelectAll.IsEnabled = AreAllEnabled();
        }

        /// <summary>
        /// Raises the <see cref="E:FiltersChanged" /> event.
        /// </summary>
        private void OnFiltersChanged()
        {
            FiltersChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Gets the status for the Analyze All button on the MainSecondaryTileView.
        /// </summary>
        /// <returns>
        /// Returns true if all enabled, false if all disabled, or null for anything in between.
        /// </returns>
        public bool? AreAllEnabled()
        {
            if (Filters.All(x => x.IsEnabled)) return true;
            if (Filters.All(x => !x.IsEnabled)) return false;
            // Indeterminate
            return null;
        }

        /// <summary>
        /// Updates the view model to have the currently configured filters.
        /// </summary>
        public void Update()
        {
            // Rebuilds from scratch so the display order is always hidden, flagged, then group
            // filters sorted by caption.
            Filters.Clear();

            // Sort the group filters.
            _groupFilters.Sort((x, y) => string.Compare(x.Caption, y.Caption, StringComparison.CurrentCulture));

            if (_hiddenFilter != null)
            {
                Filters.Add(_hiddenFilter);
            }
            if (_flaggedFilter != null)
            {
                Filters.Add(_flaggedFilter);
            }

            foreach (var groupFilter in _groupFilters)
            {
                Filters.Add(groupFilter);
            }

            Refresh();

            // Counts run after Refresh and only over filters now in Filters, so any group filter
            // removed earlier gets no count.
            UpdateCounts();
        }

        /// <summary>
        /// Adds the filter that lets the user show or hide items that are marked as 'Hidden'.
        /// </summary>
        /// <param name="hiddenDefault">The default state, did the user want to see hidden items.</param>
        public void AddHiddenFilter(bool hiddenDefault)
        {
            _hiddenDefault = hiddenDefault;
            // A stored "HiddenFilter" value overrides hiddenDefault; hiddenDefault is used only
            // when nothing is stored.
            var defaultValue = !_filterDefaults.DefaultValue("HiddenFilter", out bool value) ? hiddenDefault : value;
            _hiddenFilter = new FilterByHidden(this, defaultValue);
            // Subscribed before being added so any later IsEnabled change is saved and pushed to
            // the other tiles.
            _hiddenFilter.PropertyChanged += FilterChanged;
            // Calling this twice adds a second entry to Filters until Update or ClearGroupFilters
            // rebuilds the list.
            Filters.Add(_hiddenFilter);
        }

        /// <summary>
        /// Adds the filter that lets the user show or hide items that are marked as 'Flagged'.
        /// </summary>
        /// <param name="flaggedDefault">The default.</param>
        public void AddFlaggedFilter(bool flaggedDefault)
        {
            _flaggedDefault = flaggedDefault;
            // A stored "FlaggedFilter" value overrides flaggedDefault; flaggedDefault is used only
            // when nothing is stored.
            var defaultValue = !_filterDefaults.DefaultValue("FlaggedFilter", out bool value) ? flaggedDefault : value;
            _flaggedFilter = new FilterByFlagged(this, defaultValue);
            _flaggedFilter.PropertyChanged += FilterChanged;
            Filters.Add(_flaggedFilter);
        }

        /// <summary>
        /// Adds a generic dynamic filter to the filter panel.  Create your own filter ID and caption.
        /// </summary>
        /// <param name="filterId">The filter identifier.</param>
        /// <param name="caption">The caption.</param>
        public void AddGroupFilter(string filterId, string caption)
        {
            // Duplicates are detected by caption, not by filterId, so a second call with the same
            // caption is ignored even if its id differs.
            if (!_groupFilters.Exists(x => x.Caption == caption))
            {
                var filter = new FilterByGroup(filterId, caption, this, true);
                filter.PropertyChanged += FilterChanged;
                // The handler is already attached, so this assignment goes through FilterChanged;
                // it matches the stored value, so nothing is rewritten or pushed to other tiles.
                if (_filterDefaults.DefaultValue(filter.FilterId, out bool value))
                {
                    filter.IsEnabled = value;
                }
                // Not added to Filters here; it appears in the panel only after Update runs.
                _groupFilters.Add(filter);
            }
        }

        /// <summary>
        /// Adds a generic dynamic filter tied to a set of group names to the filter panel.  Create your own filter ID and caption.
        /// </summary>
        /// <param name="filterId">The filter identifier.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="groupNames"></param>
        public void AddGroupFilter(string filterId, string caption, IEnumerable<string> groupNames)
        {
            // Duplicates are detected by caption, not by filterId.
            if (!_groupFilters.Exists(x => x.Caption == caption))
            {
                // add group filter
                var filter = new FilterByGroup(filterId, caption, groupNames, this, true);
                filter.PropertyChanged += FilterChanged;
                // Runs after the handler is attached; the stored value equals the new state, so
                // FilterChanged changes nothing.
                if (_filterDefaults.DefaultValue(filter.FilterId, out bool value))
                {
                    filter.IsEnabled = value;
                }
                // Not added to Filters here; it appears in the panel only after Update runs.
                _groupFilters.Add(filter);
            }
        }

        /// <summary>
        /// Clears the existing group filters.
        /// </summary>
        public void ClearGroupFilters()
        {
            // Clear all existing group filters
            Filters.Clear();
            // Hidden and flagged filters stay; only group filters are dropped, then the fixed
            // filters are put back in their usual order.
            _groupFilters.Clear();
            if (_hiddenFilter != null)
            {
                Filters.Add(_hiddenFilter);
            }
            if (_flaggedFilter != null)
            {
                Filters.Add(_flaggedFilter);
            }
        }

        /// <summary>
        /// Removes the group filter.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        public void RemoveGroupFilter(string groupName)
        {
            // Matched by caption, the same key used to reject duplicates when adding.
            var filter = _groupFilters.FirstOrDefault(x => x.Caption == groupName);
            if (filter != null)
            {
                // Removed only from the backing list; Filters still shows it until Update runs.
                _groupFilters.Remove(filter);
            }
        }

        /// <summary>
        /// Accepts the specified item.  This is the method that determines whether or not the given item passes all the filter criteria.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public bool Accept(IFilterableItem item)
        {
            // the filtering logic is a bit complicated due to the interdependence of the various filters.

            // determine group filter status first since it applies to both hidden and flagged items
            var groupFilter = _groupFilters.Any(x => x.IsEnabled && x.Accept(item));

            // if "only review changes" is checked, ignores items that are not within a tracked change.
            if (_filterOnRevisions && Dashboard.ReviewTrackedChangesOnly && !item.IsInTrackedChange)
            {
                // Checked before the hidden/flagged rules so that no checked filter can bring back
                // an item outside a tracked change.
                return false;
            }

            // Item needs to pass the group filter first in order to pass the hidden/flagged filters.
            bool hidden = groupFilter && ((_flaggedFilter == null || !_flaggedFilter.Accept(item)) && (_hiddenFilter == null || !_hiddenFilter.Accept(item)));

            // An item passing an enabled flagged filter is shown only when a group filter accepts
            // it.
            bool flagged = groupFilter && _flaggedFilter?.IsEnabled == true && _flaggedFilter.Accept(item);

            // The same applies to an enabled hidden filter: it shows the item only when a group
            // filter accepts it.
            bool hiddenEnabled = groupFilter && _hiddenFilter?.IsEnabled == true && _hiddenFilter.Accept(item);

            // Final result is the OR of three paths: a group-accepted plain item, a group-accepted
            // enabled flagged match, or a group-accepted enabled hidden match.
            return hidden || flagged || hiddenEnabled;
        }

        /// <summary>
        /// Recalculates the filter counts based on the actual items in the underlying results collection.
        /// </summary>
        public void UpdateCounts()
        {
            // Counts use the unfiltered source, not the view, so each filter's number includes
            // items other filters hide.
            var list = _itemsView.SourceCollection.Cast<IFilterableItem>().ToList();
            foreach (IFilterBy filter in Filters)
            {
                filter.UpdateCount(list);
            }
        }

        /// <summary>
        /// Sets all the filters back to the program defaults.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (var filter in Filters)
            {
                // Priority: stored value first, then the caller's hidden/flagged default,
                // otherwise true for group filters.
                if (!_filterDefaults.DefaultValue(filter.FilterId, out bool value))
                {
                    if (filter.FilterId == "HiddenFilter")
                    {
                        value = _hiddenDefault;
                    }
                    else if (filter.FilterId == "FlaggedFilter")
                    {
                        value = _flaggedDefault;
                    }
                    else
                    {
                        value = true;
                    }
                }
                // Each assignment fires FilterChanged, which saves the value and pushes it to
                // every tile.
                filter.IsEnabled = value;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void FilterChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only IsEnabled changes matter; other property notifications are ignored.
            if (sender is IFilterBy filter && propertyChangedEventArgs.PropertyName == nameof(IFilterBy.IsEnabled))
            {
                // If the default doesn't exist or it's changed, update it.
                if (!_filterDefaults.DefaultValue(filter.FilterId, out bool value) || value != filter.IsEnabled)
                {
                    _filterDefaults.SetDefaultValue(filter.FilterId, filter.IsEnabled);
                    if (Configuration.EnableStickySettings)
                    {
                        // With sticky settings on, the value is also written to the shared
                        // configuration and saved, so it persists beyond this dashboard.
                        Configuration.TileSettings.FilterDefaults.SetDefaultValue(filter.FilterId, filter.IsEnabled);
                        Dashboard.Configuration.Save();
                    }

                    // Need to sync filters between all the tiles also.
                    foreach (var tile in Dashboard.AllTiles)
                    {
                        var results = tile.ResultsPane as ResultsViewModel;
                        // Tiles whose results pane is not a ResultsViewModel, or that lack this
                        // FilterId, are skipped.
                        var tileFilter = results?.FilterPanel.Filters.FirstOrDefault(f => f.FilterId == filter.FilterId);
                        if (tileFilter != null)
                        {
                            // Setting this runs the other tile's FilterChanged; its store already
                            // matches only if it shares _filterDefaults, otherwise it records the
                            // value too.
                            tileFilter.IsEnabled = filter.IsEnabled;
                            tile.Refresh();
                            tile.ResultsPane.Refresh(RefreshCause.NeedFullRefresh);
                        }
                    }

                    // Update the Risk Assessment tile, if present
                    Dashboard.RiskAssessmentTile?.UpdateTileInfo();
                }
            }
        }

        #endregion Private Methods
    }
}
