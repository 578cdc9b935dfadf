using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Web;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    /// <summary>
    /// Contains logic on how to handle requests from the UI to proceed with document analysis and drafting in accordance with the user's interactions with the UI.
    /// </summary>
    public class TileDashboardViewModel : DashboardViewModelBase, IDropTarget, IDragSource
    {
        private readonly CollectionViewSource _tilesSource;
        private RiskAssessmentTileViewModel _riskAssessmentTile;
        private bool _isConfigureTileMode;
        private string _saveTileOrder;
        private TileViewModel _deferredCleanupTile;
        private bool _disposed;
        public EventHandler FocusOnItemEventHandler;

        /// <summary>
        /// Initializes a new instance of the TileDashboardViewModel class.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="canLogOff">When true the user can logoff, otherwise they cannot.</param>
        /// <param name="taskPane">The parent pane that is hosting this window.</param>
        /// <param name="data">A marshalling object to the API layer (AnalysisClient).</param>
        /// <param name="bookmarker">The bookmark manager.</param>
        /// <param name="liveLink">The LiveLinkService.</param>
        /// <param name="enableMultipleDocuments">If true, allows processing of multiple documents from one document.</param>
        /// <param name="dispatcher">The dispatcher used to Invoke or BeginInvoke actions on that thread.</param>
        public TileDashboardViewModel(string userName, bool canLogOff, TaskPaneViewModel taskPane, IData data, IBookmarker bookmarker, ILiveLinkService liveLink, bool enableMultipleDocuments, Dispatcher dispatcher)
            : base(userName, canLogOff, taskPane, data, bookmarker, liveLink, enableMultipleDocuments, dispatcher)
        {
            ConfigureTilesCommand = new DelegateCommand(EnterConfigureTileMode);
            ExitConfigureTilesCommand = new DelegateCommand(ExitConfigureTileMode);
            AllTiles = new ObservableCollection<TileViewModel>();
            _tilesSource = new CollectionViewSource { Source = AllTiles };
            Tiles = _tilesSource.View;
            // Items that are not TileViewModel instances always pass the filter.
            Tiles.Filter = o => { var t = o as TileViewModel; return t?.Visible ?? true; };
            taskPane.ContentChanged += TaskPaneContentChanged;
        }

        /// <summary>
        /// Gets all tiles, including disabled risk analysis.
        /// </summary>
        /// <value>
        /// All tiles.
        /// </value>
        public ObservableCollection<TileViewModel> AllTiles { get; }

        /// <summary>
        /// Gets or sets the tiles bound to the dashboard.
        /// </summary>
        /// <value>
        /// The filtered collection of tiles.
        /// </value>
        public ICollectionView Tiles { get; set; }

        /// <summary>
        /// Gets the configure tiles command.
        /// </summary>
        /// <value>
        /// The configure tiles command.
        /// </value>
        public ICommand ConfigureTilesCommand { get; private set; }

        /// <summary>
        /// Gets the exit configure tiles command.
        /// </summary>
        /// <value>
        /// The exit configure tiles command.
        /// </value>
        public ICommand ExitConfigureTilesCommand { get; private set; }

        /// <summary>
        /// Gets or sets the currently displayed tile (if any).
        /// </summary>
        /// <value>
        /// The currently displayed tile.
        /// </value>
        public TileViewModel CurrentTile { get; set; }

        /// <summary>
        /// Gets the tile identifier shown.
        /// </summary>
        public override string TileIdShown => CurrentTile?.TileId;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is configure tile mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is configure tile mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfigureTileMode
        {
            get
            {
                return _isConfigureTileMode;
            }
            set
            {
                // Setting the same value again raises no notification and no refresh.
                if (value == _isConfigureTileMode) return;
                _isConfigureTileMode = value;
                OnPropertyChanged();
                RefreshTileDisplay();
            }
        }

        /// <summary>
        /// Gets the number of tiles visible.
        /// </summary>
        /// <value>
        /// The tile count.
        /// </value>
        public int TileCount
        {
            // In configure mode every tile that passes the filter is counted, including disabled
            // ones, so that they can be re-enabled.
            get { return Tiles.Cast<TileViewModel>().Count(t => t.IsEnabled || IsConfigureTileMode); }
        }

        /// <summary>
        /// Gets the help button text.
        /// </summary>
        /// <value>The help button text.</value>
        public string HelpButtonText
        {
            get { return Resources.DashboardFooterHelpButtonText; }
        }

        /// <summary>
        /// Gets the settings button text.
        /// </summary>
        /// <value>
        /// The settings button text.
        /// </value>
        public string SettingsButtonText
        {
            get { return Resources.DashboardFooterSettingsButtonText; }
        }

        /// <summary>
        /// Gets the logout button text.
        /// </summary>
        public string FooterLogoutButtonText
        {
            get { return Resources.FooterLogoutButtonText; }
        }

        /// <summary>
        /// Forces new splitscreen (results over text) to show when opening results.
        /// </summary>
        public bool KeepSplitScreenOnClose
        {
            get; private set;
        }
        /// <summary>
        /// The risk assessment tile
        /// </summary>
        public RiskAssessmentTileViewModel RiskAssessmentTile
        {
            get { return _riskAssessmentTile; }
            set
            {
                if (Equals(value, _riskAssessmentTile)) return;
                _riskAssessmentTile = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<ITileResults> AllActiveResults
        {
            get
            {
                var result = AllTiles.Where(tile => tile.ResultsPane != null).Select(tile => tile.ResultsPane).ToList();
                var dashboardAsTaskPane = TaskPane.Content as ITileResults;
                // The task pane content counts as an extra result source only when it is not
                // already one of the tiles' panes, so it is never listed twice.
                if (dashboardAsTaskPane != null && !result.Contains(TaskPane.Content))
                {
                    result.Add(dashboardAsTaskPane);
                }

                return result;
            }
        }

        public override IEnumerable<ItemViewModel> AllActiveItems
        {
            get
            {
                foreach (var results in AllActiveResults)
                {
                    // Only ResultsViewModel sources contribute items. Other ITileResults are
                    // skipped.
                    if (results is ResultsViewModel)
                    {
                        foreach (ItemViewModel item in results.ItemsView)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }
        public override IEnumerable<SourceViewModel> AllActiveSources
        {
            get
            {
                foreach (var results in AllActiveResults)
                {
                    var resultsViewModel = results as ResultsViewModel;
                    if (resultsViewModel != null)
                    {
                        foreach (ItemViewModel item in resultsViewModel.ItemsView)
                        {
                            foreach (SourceViewModel child in item.ChildrenFromCurrentDocument)
                            {
                                yield return child;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">The <see cref="NotifyCollectionChangedEventArgs">NotifyCollectionChangedEventArgs</see> instance containing the event data.</param>
        private void TilesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add || notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Move)
            {
                SaveTileState(true);
            }
        }

        /// <summary>
        /// Refreshes the result-lists to reorder items as necessary.
        /// </summary>
        public void Refresh()
        {
            foreach (var results in AllActiveResults)
            {
                results.Refresh(RefreshCause.NeedFullRefresh);
            }
        }

        /// <summary>
        /// Refreshes the displayed tile titles and icons in the Dashboard.
        /// </summary>
        private void RefreshTileDisplay()
        {
            OnPropertyChanged("TileCount");
            OnPropertyChanged("Tiles");
        }

        /// <summary>
        /// Saves the state of the tile.  Bound to tile drag/drop and visibility changes in Settings.
        /// </summary>
        private bool SaveTileState(bool menuOrderOnly = false)
        {
            bool saveSettings = false;

            // Show tiles in the same order on the Dashboard as the Menu.
            var actualMenuOrder = TileArrayToTileString(AllTiles.Where(t => t.IsEnabled && t.Visible).Select(x => x.TileId));
            string tilesOrder = TileArrayToTileString(AllTiles.Select(x => x.TileId));
            // MenuOrder stores every tile, including hidden ones, so that a hidden tile keeps its
            // place when it is shown again. The logged list contains only enabled and visible
            // tiles.
            if (tilesOrder != Configuration.MenuOrder)
            {
                Configuration.MenuOrder = tilesOrder;
                saveSettings = true;

                var eventProperties = new Dictionary<string, string>
                    {
                        {"New Tile List", actualMenuOrder}  // tiles (in menu order) that are enabled
                    };
                Logger.RecordEvent("Tiles Reordered", eventProperties);
            }

            // Order-only saves come from collection Add and Move events. Hidden state is written
            // only on the Done path.
            if (!menuOrderOnly)
            {
                // Save TilesHidden
                string pendingHiddenTiles =
                    TileArrayToTileString(AllTiles.Where(t => !t.IsEnabled).Select(x => x.TileId));
                if (pendingHiddenTiles != Configuration.HiddenTiles)
                {
                    var newHidden = TileStringToTileArray(pendingHiddenTiles);
                    var oldHidden = TileStringToTileArray(Configuration.HiddenTiles);
                    // "Added" means hidden before and shown now. "Removed" means newly hidden.
                    var tilesAdded = TileArrayToTileString(oldHidden.Where(id => !newHidden.Contains(id)));
                    var tilesRemoved = TileArrayToTileString(newHidden.Where(id => !oldHidden.Contains(id)));

                    Configuration.HiddenTiles = pendingHiddenTiles;
                    saveSettings = true;

                    var eventProperties = new Dictionary<string, string>
                    {
                        {"New Tile List", actualMenuOrder},  // tiles (in menu order) that are enabled
                        {"Tiles Added", tilesAdded},  // tiles that got added (either back or for the first time)
                        {"Tiles Removed", tilesRemoved}  // tiles that are no longer shown
                    };
                    Logger.RecordEvent("Tiles Reconfigured", eventProperties);
                }
            }

            // Save options if something changed.  The config class should have fully set values at this point.
            if (saveSettings)
            {
                Configuration.Save();
            }
            // The return value is true only when something was written. The caller uses it to
            // decide whether to re-analyze.
            return saveSettings;
        }

        /// <summary>
        /// Restores the state of the tile settings if user clicked Cancel.
        /// </summary>
        private void RestoreTileState()
        {
            // An empty HiddenTiles string means every tile is enabled.
            string[] hiddenTiles = string.IsNullOrEmpty(Configuration.HiddenTiles) ? null : TileStringToTileArray(Configuration.HiddenTiles);
            AllTiles.ForEach(t => t.IsEnabled = hiddenTiles == null || !hiddenTiles.Contains(t.TileId));

            //restore the tiles order 
            List<TileViewModel> sortedTiles = AllTiles.ToList();
            // Cancel reverts to the order captured when configure mode was entered, not to
            // whatever drag events may have already saved since then.
            SortTiles(sortedTiles, _saveTileOrder);
            // Clear plus Add raises collection Add events, and each one runs an order-only save
            // while the tiles are being restored.
            AllTiles.Clear();
            foreach (var tile in sortedTiles)
            {
                AllTiles.Add(tile);
            }
        }

        /// <summary>
        /// Updates the display of the tiles.
        /// </summary>
        public void UpdateTilesInfo()
        {
            foreach (TileViewModel tile in AllTiles)
            {
                tile.Refresh();
            }
            // update risk analysis tile info if it exists
            RiskAssessmentTile?.UpdateTileInfo();
        }

        /// <summary>
        /// Enters the configure tile mode.
        /// </summary>
        public void EnterConfigureTileMode()
        {
            // This snapshot is what RestoreTileState uses to undo drag changes on Cancel.
            _saveTileOrder = Configuration.MenuOrder;
            IsConfigureTileMode = true;
            // LiveLink is soft-stopped while tiles are being configured and restarted on either
            // exit path.
            LiveLink.SoftStop();
        }

        /// <summary>
        /// Bound to the Done button (for interactive cancel/exit during tile configuration).
        /// </summary>
        public void ExitConfigureTileMode()
        {
            // Risk assessment tiles do not count, so at least one other enabled tile is needed
            // before Done is accepted.
            if (AllTiles.Count(t => !t.IsRiskAssessment && t.IsEnabled) > 0)
            {
                ExitConfigureTileMode(true);
            }
            else
            {
                ShowWarningDialog(Resources.ErrorMessageNeedAtLeastOneTile);
            }
        }

        public void ExitConfigureTileMode(bool saveChanges)
        {
            if (saveChanges)
            {
                // Unhooked while the tiles are compacted, so that each Move does not trigger its
                // own order-only SaveTileState. The full save follows once the list is final.
                AllTiles.CollectionChanged -= TilesOnCollectionChanged;
                var lastIndex = AllTiles.Count - 1;
                int curIndex = 0;
                // This compacts the list by moving every disabled tile to the end while keeping
                // the relative order of the enabled tiles. curIndex does not advance after a Move,
                // because the next tile shifts into that slot and must be checked too. The loop
                // runs exactly Count times, so each original tile is visited once. Example:
                // [A(off), B, C] becomes [B, C, A] after the first step, and then B and C each
                // advance curIndex.
                for (int i = 0; i <= lastIndex; i++)
                {
                    if (AllTiles[curIndex].IsEnabled == false)
                        AllTiles.Move(curIndex, lastIndex);
                    else
                        curIndex++;
                }
                AllTiles.CollectionChanged += TilesOnCollectionChanged;

                // Tile state is saved differently for configure mode: it lives in the Configuration class rather than the analysis layer.
                if (SaveTileState())
                {
                    // Pending LiveLink changes are dropped, and a full analysis is run instead,
                    // only when settings actually changed.
                    LiveLink.ClearPendingChanges();

                    // Analyze document; there are display changes not visible to liveLink that need to be tracked through analysis.
                    Data?.Analyze(AnalysisInitiatingAction.Refresh);
                }
            }
            else
            {
                RestoreTileState();
            }

            RefreshTileDisplay();
            LiveLink.Start();
            // Configure mode is left last. Its setter refreshes the tile display once more, now
            // with the mode off.
            IsConfigureTileMode = false;
        }

        /// <summary>
        /// Shows the given results in the results pane and updates the UI as appropriate.
        /// </summary>
        /// <param name="results">The results (an object bindable into the results panel -- that means it is a viewmodel, not a view).</param>
        /// <param name="tile">The tile from which the results derive.</param>
        public void ShowResults(object results, TileViewModel tile)
        {
            TaskPane.ShowContent(results);
            CurrentTile = tile;
        }

        private void TaskPaneContentChanged(object sender, TaskPaneContentChangedEventArgs args)
        {
            (args.PreviousContent as ITileResults)?.OnClose();

            // Clean up tile that was deferred because it was the active pane on the td (but was replaced).
            if (_deferredCleanupTile != null && args.PreviousContent == _deferredCleanupTile.ResultsPane)
            {
                _deferredCleanupTile.Dispose();
                _deferredCleanupTile = null;
            }
        }

        /// <summary>
        /// Rebuilds the dashboard using the given IWord.  A new dashboard will only ever be built
        ///  for a new IWord object, so this method completely redoes the dashboard.
        /// </summary>
        /// <param name="context">The context within which the analysis was performed, and within which the dashboard should be rebuilt.</param>
        public override void BuildDashboard(IAnalysisContextWordUi context)
        {
            // Unhooked during the rebuild, so that clearing and re-adding the tiles is not saved
            // as a user reorder.
            AllTiles.CollectionChanged -= TilesOnCollectionChanged;
            AddMarkDocumentTileIfFileSwitchExists(context.Response.Tiles);
            List<TileViewModel> newTiles = CreateTiles(context);
            // CurrentTile is cleared before the old tiles are cleaned up, so it never points at a
            // disposed tile.
            CurrentTile = null;
            CleanupCurrentTiles();
            foreach (var tile in newTiles)
            {
                AllTiles.Add(tile);
            }

            // update risk analysis tile info if it exists
            RiskAssessmentTile?.UpdateTileInfo();
            AllTiles.CollectionChanged += TilesOnCollectionChanged;

        }


        /// <summary>
        /// Clean up current tiles for creation of new ones.  There are no tiles at application startup.
        /// </summary>
        private void CleanupCurrentTiles()
        {
            foreach (var tile in AllTiles)
            {
                // The tile whose results pane is currently shown in the task pane is not disposed
                // yet, because its content is still on screen. It is parked in
                // _deferredCleanupTile and disposed once TaskPaneContentChanged reports that the
                // pane was replaced.
                if (tile.ResultsPane != TaskPane.Content)
                {
                    tile.Dispose();
                }
                else
                {
                    // Only one tile is ever parked. An earlier parked tile is disposed before the
                    // new one takes its place.
                    _deferredCleanupTile?.Dispose();
                    _deferredCleanupTile = tile;
                }
            }
            AllTiles.Clear();
        }

        /// <summary>
        /// Tries to open a tile, given the id of that tile.  (Not 
        /// the resource id.)
        /// </summary>
        /// <param name="tileId">The id of the tile to try to open.</param>
        /// <returns>false if hte tile id is not found; true if the tile id is found, in which case the tile
        /// will be opened.</returns>
        protected override bool TryOpenTile(string tileId)
        {
            var tile = GetTileById(tileId);
            if (tile == null)
            {
                return false;
            }

            // Opening a tile while configuring discards the unsaved configuration.
            if (IsConfigureTileMode)
            {
                ExitConfigureTileMode(false);
            }

            // The tile is clicked only when it is not already shown, so an open tile is not
            // reopened.
            if (TileIdShown != tileId)
            {
                tile.Click("Other");
            }

            CurrentTile = tile;

            return true;
        }

        public override void Show()
        {
            TaskPane.ShowDashboard(true);
            CurrentTile = null;
        }

        /// <summary>
        /// Tries to open an item from a user's selection.  If none of the ready-to-open results 
        /// (i.e., completed but not draft-blocked results) overlap with the given selection, then
        /// this method will return false.
        /// </summary>
        /// <param name="selection">The selection from which to find corresponding results and open them.  
        /// This is intended as the current Word Selection.</param>
        /// <returns>true if the a corresponding item is opened, or false otherwise</returns>
        public override bool TryOpenItemFromSelection(Microsoft.Office.Interop.Word.Selection selection)
        {
            ResultsViewModel finalResultsVm = null;
            MarkupCategory finalCategory = MarkupCategory.None;
            int finalIndex = 0;

            ItemViewModel finalItemVm = null;

            HashSet<MarkupCategory> activeCategories = TaskPane.GetEnabledActiveDraftingCategories(); // use GetEnabledDraftingCategories for all categories, active or not
            // With no active drafting categories nothing can match, so the scan over the results
            // is skipped.
            if (activeCategories == null || activeCategories.Count == 0)
            {
                return false;
            }
            
            foreach (ResultsViewModel resultsVm in AllActiveResults.OfType<ResultsViewModel>().Where(resultsVm => resultsVm != null && ActiveProofingTileIds.Contains(resultsVm.TileId)))
            {
                using (new WaitCursor())
                {
                    // Search through each item
                    foreach (ItemViewModel itemVm in resultsVm.ItemsView.SourceCollection.Cast<ItemViewModel>().ToList())
                    {
                        MarkupCategory category;
                        // Items whose group has no mapped category, or whose category is not
                        // active, are never candidates.
                        if (!GroupIdToMarkupCategoryDictionary.TryGetValue(itemVm.GroupNameId, out category) || !activeCategories.Contains(category))
                        {
                            continue;
                        }

                        // And then all sources therein
                        int index = -1;
                        foreach (SourceViewModel sourceVm in itemVm.ChildrenFromCurrentDocument)
                        {
                            // index counts every source of the item in the current document,
                            // including the ones skipped below. It is therefore the position
                            // passed to Expand, not a count of matches.
                            index++;
                            // We only want to check sources in the current document.
                            if (!selection.InRange(sourceVm.LazyRange.ContainingParagraphRange()))
                            {
                                continue;
                            }

                            var sourceRange = sourceVm.LazyRange.Range;

                            // If the current Selection overlaps with the Source Ranges, get the relevant DraftingCategory
                            if (selection.InRange(sourceRange))
                            {
                                // If multiple source exist at the same place, use the highest priority category from the selection
                                if (finalCategory == MarkupCategory.None || category < finalCategory)
                                {
                                    // We've found a match; remember it and keep going, so that
                                    // if there are multiple matches all at the same place, we're sure
                                    // to get the most important one.
                                    finalCategory = category;
                                    finalIndex = index;
                                    finalItemVm = itemVm;
                                    finalResultsVm = resultsVm;
                                }
                            }
                        }
                    }
                }
            }

            if (finalCategory != MarkupCategory.None && finalResultsVm != null)
            {
                // Opening is queued on the dispatcher, so true is returned before the tile is
                // actually shown. Errors inside the queued action do not reach the caller.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Save if we were the split screen and our current doc was the only one opened to begin with.
                        if (CurrentTile?.ResultsPane is ResultsViewModel resultsVm && resultsVm.IsCurrentItemSplitScreened)
                        {
                            KeepSplitScreenOnClose = true;
                        }

                        TaskPane.OpenTile(finalResultsVm.TileId);  //switch the task pane to find the results of the given tileid
                        finalResultsVm.Expand(finalItemVm, finalIndex);  //expand the result selection and switch to the source tab
                        finalItemVm.IsExpanded = true;
                        // The focus event is raised after expanding, so that listeners can move
                        // focus once the item content has loaded.
                        TriggerFocusOnItemEventHandler(this); // notify to focus on the item content after it loads completely.
                    }
                    finally
                    {
                        if (KeepSplitScreenOnClose)
                        {
                            KeepSplitScreenOnClose = false;
                        }
                    }
                }));
                return true;
            }

            return false;
        }
        
        public override HashSet<SourceViewModel> GetSourcesFromCategory(MarkupCategory category, List<Microsoft.Office.Interop.Word.Range> documentRanges)
        {
            var sources = new HashSet<SourceViewModel>();
            ResultsViewModel resultsVm = null;
            var tileIds = new List<string>();
            Predicate<ItemViewModel> filterFunc;
            // Each category selects which tiles' results to search and which item flag counts. Any
            // category not listed falls back to the authorities tile with the authority flag.
            switch (category)
            {
                case MarkupCategory.UsedNotDefined:
                    tileIds.Add("TDT");
                    filterFunc = i => i.IsTermUsedNotDefined;
                    break;
                case MarkupCategory.DefinedNotUsed:
                    tileIds.Add("TDT");
                    filterFunc = i => i.IsTermDefinedNotUsed;
                    break;
                case MarkupCategory.InconsistentCapitalization:
                    tileIds.Add("TDT");
                    filterFunc = i => i.IsTermInconsistentCapitalization;
                    break;
                case MarkupCategory.Definition:
                    tileIds.Add("TD");
                    filterFunc = i => i.IsTermDefinition;
                    break;
                case MarkupCategory.TableOfAuthorities:
                    tileIds.Add("TTOA"); tileIds.Add("TR");
                    filterFunc = i => i.IsAuthority;
                    break;
                default:
                    tileIds.Add("TTOA");
                    filterFunc = i => i.IsAuthority;
                    break;
            }
            // "TAG" is accepted for every category in addition to the ids chosen above.
            tileIds.Add("TAG");
            // Only one results set is used: the last active one whose TileId is in the list wins.
            foreach (var results in AllActiveResults.OfType<ResultsViewModel>())
            {
                if (results != null && tileIds.Contains(results.TileId))
                {
                    resultsVm = results;
                }
            }

            if (resultsVm != null)
            {
                foreach (ItemViewModel itemVm in resultsVm.ItemsView.SourceCollection.Cast<ItemViewModel>().ToList())
                {
                    if (!filterFunc(itemVm))
                    {
                        continue;
                    }
                    foreach (SourceViewModel sourceVm in itemVm.ChildrenFromCurrentDocument)
                    {
                        // A null range list means no restriction, so every source of every
                        // matching item is returned.
                        if (documentRanges != null)
                        {
                            var lazyRange = sourceVm.LazyRange;
                            Microsoft.Office.Interop.Word.Range paragraphRange = lazyRange.ContainingParagraphRange();
                            int startOffset = lazyRange.StartPoint.CharacterOffset;
                            int endOffset = lazyRange.EndPoint.CharacterOffset;

                            foreach (var range in documentRanges)
                            {
                                // The source offsets are relative to the start of its paragraph,
                                // so they are added to it. Example: paragraph start 100 with
                                // offsets 5..12 gives 105..112, which must lie fully inside a
                                // range of the same story type.
                                if (paragraphRange.StoryType == range.StoryType && paragraphRange.Start + startOffset >= range.Start && paragraphRange.Start + endOffset <= range.End)
                                {
                                    sources.Add(sourceVm);
                                    // Sources are stored in a HashSet, and the loop stops after
                                    // the first range that contains the source.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            sources.Add(sourceVm);
                        }
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Gets the tile by identifier. (Not 
        /// the resource id.)
        /// </summary>
        /// <param name="tileId">The tile id to find.</param>
        /// <returns>the tile matching the given tile id</returns>
        private TileViewModel GetTileById(string tileId)
        {
            if (null != tileId)
            {
                foreach (TileViewModel tile in AllTiles)
                {
                    if (tile.TileId == tileId)
                    {
                        return tile;
                    }
                }
            }

            return null;
        }

        private static void AddMarkDocumentTileIfFileSwitchExists(List<MicroEngineTile> list)
        {
            // A marker file in the temp folder adds the Mark Document tile, before the tiles are
            // created.
            if (File.Exists(Path.Combine(Path.GetTempPath(), "MarkDocument.txt")))
            {
                var tile = new MicroEngineTile
                    {
                        Type = ETitleType.Markdocument,
                        Id = "DM",
                        VisibleOnDashboard = true,
                        Title = "Mark Document",
                        Title2 = "Mark Document",
                        Graphics = new MicroEngineGraphics
                        {
                            FileName = "more",
                            FileId = "1"
                        }
                    };
                list.Add(tile);
            }
        }

        private List<TileViewModel> CreateTiles(IAnalysisContextWordUi context)
        {
            List<TileViewModel> tiles = new List<TileViewModel>();
            RiskAssessmentTile = null; // Clear out any existing risk tile.

            // Check if the tile should be visible or not
            string[] hiddenTiles = string.IsNullOrEmpty(Configuration.HiddenTiles) ? null : DashboardViewModelBase.TileStringToTileArray(Configuration.HiddenTiles);

            foreach (var microEngineTile in context.Response.Tiles)
            {
                // Risk tiles ignore this flag and are always built without it.
                bool tileVisible = hiddenTiles == null || !hiddenTiles.Contains(microEngineTile.Id);
                TileViewModel tile;

                // "TRA" and "TRAA" both become the single RiskAssessmentTile. If both are present,
                // the later one replaces the earlier one.
                if (microEngineTile.Id == "TRA" || microEngineTile.Id == "TRAA")
                {
                    // Risk Analysis tile
                    ResultsViewModel results;
                    if (Configuration.Product == SymenexProduct.LifeSciences)
                    {
                        tile = RiskAssessmentTile = new LifeSciencesRiskAssessmentTileViewModel(this, microEngineTile, context.Response);
                        results = new AbbreviationsResultsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName);
                    }
                    else
                    {
                        tile = RiskAssessmentTile = new RiskAssessmentTileViewModel(this, microEngineTile, context.Response);
                        results = new ResultsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName);
                    } 
                    results.SetResults(context, null);
                    tile.SetResults(results);
                }
                else if (microEngineTile.Id == "TAB")
                {
                    tile = new TileViewModel(this, microEngineTile, tileVisible);
                    var result = new DocumentAbbreviationsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName);
                    result.SetResults(context, null);
                    tile.SetResults(result);
                }
                else if (microEngineTile.Id == "TABB")
                {
                    tile = new TileViewModel(this, microEngineTile, tileVisible);
                    var result = new InsertAbbreviationsViewModel(this, TileSettings, microEngineTile, Data, LiveLink);
                    // Unlike the other result types, this one receives the navigation document.
                    result.SetResults(context, context.Navigation.Document);
                    tile.SetResults(result);
                }
                else if (microEngineTile.Id == "TTOA")
                {
                    tile = new TileViewModel(this, microEngineTile, tileVisible);
                    ResultsViewModel result = new AuthoritiesResultsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName);
                    result.SetResults(context, null);
                    tile.SetResults(result);
                }
                else
                {
                    tile = new TileViewModel(this, microEngineTile, tileVisible);
                    ResultsViewModel result = (Configuration.Product == SymenexProduct.LifeSciences) ? new AbbreviationsResultsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName) : new ResultsViewModel(this, TileSettings, microEngineTile, Data, Bookmarker, LiveLink, context.EGroupNameToGroupName);
                    result.SetResults(context, null);
                    tile.SetResults(result);
                }
                tiles.Add(tile);
            }

            var detector = new InconsistentDataDetector(Bookmarker);

            // The locked ids are reset only when the "Asg" check fails.
            if (!detector.CheckForInconsistentIds("Asg"))
            {
                // This will restart the signing if it detects inconsistent IDs.
                Bookmarker.ResetLockedIds();
            }

            // Sort the tiles to the order defined
            SortTiles(tiles);

            return tiles;
        }

        private void SortTiles(List<TileViewModel> items, string menuOrder)
        {
            if (string.IsNullOrEmpty(menuOrder))
            {
                SortByIndex(items);
                return;
            }

            SortByOrder(items, menuOrder);
        }

        private void SortTiles(List<TileViewModel> items)
        {
            SortTiles(items, Configuration.MenuOrder);
        }


        private void SortByOrder(List<TileViewModel> items, string menuOrder)
        {
            string[] tiles = DashboardViewModelBase.TileStringToTileArray(menuOrder);
            for (int index = 0; index < tiles.Length; index++)
            {
                foreach (TileViewModel item in items)
                {
                    if (item.TileId == tiles[index])
                    {
                        // Orders start at 1 so that 0 can mean "not in the saved menu order".
                        // SetOrderForBrandNewTiles relies on this to find tiles the saved string
                        // does not know.
                        item.Order = index + 1;  //order doesn't not have zero value
                    }
                }
            }
            //Set order for new tiles
            SetOrderForBrandNewTiles(items, tiles.Length);
            //sort
            items.Sort((item1, item2) => { return (item1.Order - item2.Order); });
        }

        private void SetOrderForBrandNewTiles(List<TileViewModel> items, int maxExistingOrder)
        {
            // The query is lazy, so each tile's Order is tested just before it is assigned. New
            // tiles are numbered after the saved ones in their current list order. Example: with 5
            // saved ids, two unknown tiles get 6 and 7.
            var newItems = items.Where(x => x.Order == 0);

            foreach (TileViewModel item in newItems)
            {
                item.Order = ++maxExistingOrder;
            }
        }


        /// <summary>
        /// Sorts tiles by internal order
        /// </summary>
        /// <param name="items">tile list</param>
        private void SortByIndex(List<TileViewModel> items)
        {
            // Comparing by subtracting is fine here because tile indexes are small.
            items.Sort((item1, item2) => { return (item1.TileIndex - item2.TileIndex); });

            // The "TABB" tile is placed right after "TQC" only when there is no saved menu order.
            // A saved order takes precedence.
            if (Configuration.Product == SymenexProduct.LifeSciences)
            {
                // SAIL is in general sorted by index, but we have a change in ordering requirement that it be sorted below Compliance Check.
                // Implement here: remove it from index after qc.
                var sailItem = items.FirstOrDefault(i => i.TileId == "TABB");
                if (sailItem != null)
                {

                    items.Remove(sailItem);

                    // place below Q/c
                    var qc = items.FirstOrDefault(i => i.TileId == "TQC");
                    if (qc != null)
                    {
                        int qcInd = items.IndexOf(qc);
                        items.Insert(qcInd + 1, sailItem);
                    }
                    else
                    {
                        // Should not happen but include it, salvaging the dashboard, anyway.
                        items.Add(sailItem);
                    }
                }
            }
        }

        #region Mark Document
        internal void ShowMark()
        {
            TaskPane.ShowContent(new MarkDocumentViewModel(AnalysisContext, Bookmarker, this));
        }
        #endregion

        #region Drag And Drop

        private void ClearDragState()
        {
            foreach (var tile in this.AllTiles)
            {
                tile.TileDragState = TileDragState.None;
            }
        }

        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                // Only drops before or after a tile are allowed. Dropping onto a tile is refused.
                if (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem || dropInfo.InsertPosition == RelativeInsertPosition.AfterTargetItem)
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else
                {
                    dropInfo.Effects = DragDropEffects.None;
                }

                TileViewModel targetItem = dropInfo.TargetItem as TileViewModel;

                // Only the tile under the pointer gets a left or right highlight, and every other
                // tile is reset.
                foreach (TileViewModel tile in this.AllTiles)
                {
                    if (targetItem != null && tile == targetItem)
                    {
                        if (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem)
                        {
                            tile.TileDragState = TileDragState.OverLeft;
                        }
                        else if (dropInfo.InsertPosition == RelativeInsertPosition.AfterTargetItem)
                        {
                            tile.TileDragState = TileDragState.OverRight;
                        }
                        else
                        {
                            tile.TileDragState = TileDragState.None;
                        }
                    }
                    else
                    {
                        tile.TileDragState = TileDragState.None;
                    }
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo != null)
            {
                if (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem || dropInfo.InsertPosition == RelativeInsertPosition.AfterTargetItem)
                {
                    // Data is the SourceItem set in StartDrag, and TargetItem is the tile under
                    // the pointer. Both are expected to be TileViewModel, or the casts throw.
                    int targetIndex = this.AllTiles.IndexOf((TileViewModel)dropInfo.TargetItem);
                    int sourceIndex = this.AllTiles.IndexOf((TileViewModel)dropInfo.Data);
                    if (sourceIndex != -1)
                    {
                        // The gong drop handler reports a position relative to the target, which
                        // is turned into a slot index here. Move removes the item before inserting
                        // it, so when the source sits before the slot, every later index drops by
                        // one. Example: source 1, dropped after target 3, gives slot 4, and then 3
                        // after the removal.
                        int insertIndex = (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem) ? targetIndex : targetIndex + 1;

                        if (sourceIndex < insertIndex)
                        {
                            insertIndex--;
                        }

                        // A drop right next to its own position leaves the order unchanged.
                        // Skipping the Move then avoids a collection event and a settings save.
                        if (sourceIndex != insertIndex)
                        {
                            this.AllTiles.Move(sourceIndex, insertIndex);
                        }
                    }
                    else
                    {
                        // The dragged item is not in AllTiles, so it is inserted rather than moved
                        // and no index shift applies. The resulting Add still triggers an
                        // order-only save.
                        int insertIndex = (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem) ? targetIndex : targetIndex + 1;

                        this.AllTiles.Insert(insertIndex, (TileViewModel)dropInfo.Data);
                    }
                }                
            }
            // Drag highlights are cleared after every drop, including drops that changed nothing.
            ClearDragState();
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            dragInfo.Effects = DragDropEffects.Move;
            dragInfo.Data = dragInfo.SourceItem;
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        public void Dropped(IDropInfo dropInfo)
        {
            
        }

        public void DragCancelled()
        {
            ClearDragState();
        }

        #endregion Drag And Drop

        /// <summary>
        /// Handle the exceptions coming from drag and drop, such as inability to drop in the current location.
        /// </summary>
        public bool TryCatchOccurredException(Exception exception)
        {
            throw exception;
        }

        public override void ReloadStickySettings()
        {
            // This sets the tile settings to the user configuration settings.
            TileSettings.CopyFrom(Configuration.TileSettings);
            foreach (var tile in AllTiles)
            {
                // null if not a results tile
                var results = tile.ResultsPane as ResultsViewModel;

                // Filter and sort panels go back to defaults before the full refresh, so the
                // refresh applies the newly copied settings.
                results?.FilterPanel?.ResetToDefaults();
                results?.SortPanel.ResetToDefaults();
                if (results == null)
                {
                    continue;
                }

                results.Refresh(RefreshCause.NeedFullRefresh);
            }
            UpdateTilesInfo();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first one.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // Dispose of any model objects
                CleanupCurrentTiles();
                // The parked tile is disposed here because no further ContentChanged event will
                // release it once the handler is removed.
                _deferredCleanupTile?.Dispose();
                TaskPane.ContentChanged -= TaskPaneContentChanged;
            }
            _disposed = true;
            // Call base class implementation.
            base.Dispose(disposing);
        }

        public void TriggerFocusOnItemEventHandler(object sender)
        {
            FocusOnItemEventHandler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
