/*
 * Backs the results pane of one dashboard tile. SetResults keeps the analysis results whose group
 * and engine match the tile's groups and turns them into ItemViewModel objects in ItemsCollection.
 * Those items are shown through ItemsView, which the search bar, filter panel and sort panel
 * filter and order. Hamburger-menu commands and mass-action buttons hide, show, flag, fix, assign,
 * comment on, copy or report the selected or visible items, and UpdateAfterMassAction then brings
 * duplicates in other tiles, the "TRA" tile and the dashboard counts into line. Expansion and
 * selection survive a re-analysis through _previousExpandedItem and item similarity, and OnClose
 * applies deferred removals and signals a document change when any item was fixed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Repositories;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using Symenex.Common;
using Document = Microsoft.Office.Interop.Word.Document;
using SymenexProduct = Symenex.Licensing.SymenexProduct;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    /// <summary>
    /// One instance serves one MicroEngineTile. The dashboard and other panes reach it through
    /// ITileResults and IResultItemContainer, and items call back into it through Refresh, Expand
    /// and NotifySourcesChanged.
    /// </summary>
    public class ResultsViewModel : DisposableViewModel
                                  , ITileResults
                                  , IResultItemContainer
    {
        public const string EventNameMassActionDone = "MassActionDone";

        /// <summary>
        /// Limit on the summed AllChildrenCount of the items about to receive comments. Above it,
        /// OnComment asks for confirmation unless Configuration.SuppressInsertCommentMessage is
        /// set, and the limit is also formatted into the warning text.
        /// </summary>
        private const int CommentWarningThreshold = 25;

        /// <summary>
        /// Dispatcher of the thread that built this view model. Dialogs raised from async handlers
        /// and catch blocks are invoked on it.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly CollectionViewSource _itemsSource;
        private readonly IReportService _reportService;
        private readonly ICommentService _commentService;
        private readonly MicroEngineTile _tile;
        protected readonly List<MicroEngineGroup> AcceptableCategories;
        protected readonly IBookmarker Bookmarker;
        protected readonly Dictionary<EGroupName, string> GroupNameLookup;
        protected readonly ILiveLinkService LiveLink;
        protected readonly IExtendedLogger Logger;
        protected Document Document;
        private string _headerText;
        private bool _isNoResultsFound;
        private string _featureNameForTelemetry;
        /// <summary>
        /// Items unflagged while this pane is the "TRA" or "TRAA" tile. They stay listed until
        /// OnClose removes them, and flagging one again takes it back out of this list.
        /// </summary>
        private readonly List<ItemViewModel> _itemsRemoveAfterBack = new List<ItemViewModel>();
        /// <summary>
        /// Tile ids whose header shows the caption alone, without the count that UpdateHeaderText
        /// appends.
        /// </summary>
        private readonly HashSet<string> _tilesToNotShowCountInPaneTitle = new HashSet<string>
        {
            "TRA",
        };
        /// <summary>
        /// Item last expanded through Expand, or re-expanded by SetResults. Expand collapses it
        /// before expanding another item, and IsCurrentItemSplitScreened reads it.
        /// </summary>
        private ItemViewModel _previousExpandedItem;
        private object _selectedItem;
        protected readonly TileSettings TileSettings;
        private FilterPanelViewModel _filterPanelViewModel;
        private MassActionsPanelViewModel _massActionsPanelViewModel;
        private bool _disposed;

        public ICommand RefreshResultsCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }
        public ICommand SortErrorsFirstCommand { get; private set; }
        public ICommand EnableSplitScreenCommand { get; private set; }
        public ICommand ReviewTrackedChangesOnlyCommand { get; private set; }
        public ICommand SortByDocumentOrderCommand { get; private set; }
        public ICommand RemoveBookmarksCommand { get; private set; }
        public ICommand RemoveCommentsCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }
        public ICommand CommentCommand { get; private set; }
        public ICommand CopyCommand { get; private set; }
        public IData Data { get; }
        public TileDashboardViewModel Dashboard { get; }
        public SearchBarViewModel SearchBar { get; }
        public SortPanelViewModel SortPanel { get; }
        public string TileId
        {
            get { return _tile.Id; }
        }

        public FilterPanelViewModel FilterPanel
        {
            // Built on first access through the virtual CreateFilterPanel, so a subclass can
            // supply its own panel. The ItemsView filter predicate also goes through this getter.
            get { return _filterPanelViewModel ?? (_filterPanelViewModel = CreateFilterPanel()); }
        }

        public MassActionsPanelViewModel MassActionsPanel
        {
            // Built lazily through the virtual CreateMassActionPanel, which wires every
            // mass-action button to a handler in this class.
            get { return _massActionsPanelViewModel ?? (_massActionsPanelViewModel = CreateMassActionPanel()); }
        }

        public RefreshButtonViewModel RefreshButton { get; private set; }

        public SymenexProduct Product
        {
            get { return Configuration.Product; }
        }

        public virtual bool AllowCommentInsertion
        {
            // Comment insertion is offered only for the AnalysisWord and
            // AnalysisWordValidatorCompatible products. Subclasses may override this.
            get { return (Configuration.Product == SymenexProduct.AnalysisWord || Configuration.Product == SymenexProduct.AnalysisWordValidatorCompatible); }
        }

        public bool ShowRemoveBookmarksMenuItem { get; }
        public string CommentButtonTooltip { get { return Properties.Resources.ResultsCommentButtonTooltip; } }

        public string CopyButtonTooltip { get { return Properties.Resources.ResultsCopyButtonTooltip; } }

        public string HamburgerMenuTitle { get { return Properties.Resources.ResultsHamburgerMenuTitle; } }

        public string HamburgerMenuSortBySeverityText { get { return Properties.Resources.HamburgerMenuSortBySeverityText; } }

        public string HamburgerMenuSortByDocumentText { get { return Properties.Resources.HamburgerMenuSortByDocumentText; } }

        public string HamburgerMenuClearText
        {
            get
            {
                // ReviewWord gets its own wording for the clear menu item; every other product
                // shares the general text.
                if (Configuration.Product == SymenexProduct.ReviewWord)
                {
                    return Properties.Resources.HamburgerMenuClearTextReviewOnly;
                }

                return Properties.Resources.HamburgerMenuClearText;
            }
        }

        public string HamburgerMenuRemoveCommentsText
        {
            get { return Properties.Resources.HamburgerMenuRemoveCommentsText; }
        }

        public string HamburgerMenuEnableSplitScreenText
        {
            get { return Properties.Resources.HamburgerMenuEnableSplitScreenText; }
        }

        public string HamburgerMenuReviewTrackedChangesOnlyText
        {
            get { return Properties.Resources.HamburgerMenuTrackedChangesOnlyText; }
        }

        public string HamburgerMenuLogoutText
        {
            get { return Properties.Resources.HamburgerMenuLogoutText; }
        }

        public string HamburgerMenuRefreshResultsText
        {
            get { return Properties.Resources.HamburgerMenuRefreshResultsText; }
        }

        public string BackButtonText { get { return Properties.Resources.ResultsViewBackButtonText; } }

        public string FilterButtonText { get { return Properties.Resources.ResultsViewFilterButtonText; } }

        public string NoResultsText { get { return Properties.Resources.ResultsViewNoResultsFound; } }

        public string HeaderSelectionScanText { get { return Properties.Resources.ResultsViewTitleSelectionMarker; } }

        public string TrackedChangesOnlyText { get { return Properties.Resources.TrackedChangesOnlyHeaderText; } }

        public bool ShowFiltersOnIcon
        {
            get { return FilterPanel.AreAllEnabled() != true; }
        }

        public bool IsNoResultsFound
        {
            get { return _isNoResultsFound; }
            set
            {
                if (value.Equals(_isNoResultsFound))
                {
                    return;
                }

                _isNoResultsFound = value;
                OnPropertyChanged();
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value == _selectedItem)
                {
                    return;
                }

                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public bool IsCurrentItemSplitScreened
        {
            // True only when an item has been expanded and that item reports its first child
            // (index 0) as split-screened. With no expanded item the result is false.
            get { return _previousExpandedItem?.IsScreenSplitted(0) == true; }
        }

        public string Caption { get; }

        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (value == _headerText)
                {
                    return;
                }

                _headerText = value;
                OnPropertyChanged();
            }
        }

        public bool IsBackButtonVisible { get { return _tile.ShowBackButton; } }

        public ICollectionView ItemsView { get; }

        public ObservableCollection<ItemViewModel> ItemsCollection { get; } = new ObservableCollection<ItemViewModel>();

        public virtual bool IsInformational
        {
            get { return false; }
        }

        public TileStatus OverallStatus
        {
            get
            {
                // Informational tiles skip the checks below and always report Default.
                var status = TileStatus.Default;
                // Only items that pass the search and filters count, because ItemsView is the
                // filtered view.
                var items = ItemsView.Cast<ItemViewModel>().ToList();
                if (!IsInformational)
                {
                    
                    // The checks run in a fixed priority order. For example, one hidden error plus
                    // one visible warning gives neither None nor AllReviewed, no visible flagged
                    // item and no visible error, so the status is Warning. If no check matches,
                    // the status stays Default.
                    if (!items.Any())
                    {
                        status = TileStatus.None;
                    }
                    else if (items.All(x => x.IsHidden || x.IsFixed))
                    {
                        status = TileStatus.AllReviewed;
                    }
                    else if (items.Exists(x => x.IsFlagged && !x.IsHidden))
                    {
                        status = TileStatus.Flagged;
                    }
                    else if (items.Exists(x => x.Severity == Severity.Error && !x.IsHidden))
                    {
                        status = TileStatus.Error;
                    }
                    else if (items.Exists(x => x.Severity == Severity.Warning && !x.IsHidden))
                    {
                        status = TileStatus.Warning;
                    }
                }

                return status;
            }
        }

        public bool AnyFilteredItems
        {
            // True as soon as any filter is switched off.
            get { return FilterPanel.Filters.Any(f => f.IsEnabled == false); }
        }

        public void OnClose()
        {
            // Items stay expanded on close only when the dashboard asks to keep split screen. The
            // deferred removals and the fixed-item check run in either case.
            if (!Dashboard.KeepSplitScreenOnClose)
            {
                CollapseItems();
            }

            RemoveItemsAfterBackToDashboard();
            ForceAnalysisIfAnyFixedItems();
        }

        public event EventHandler<ItemChangedEventArgs> SelectedItemChanged;

        public event EventHandler MassActionDone;

        protected void FilterPanelOnFiltersChanged(object sender, EventArgs eventArgs)
        {
            // A filter change needs a full refresh so the view re-runs ItemsSourceOnFilter and the
            // counts and header follow. ShowFiltersOnIcon is then re-announced because it derives
            // from the filter state.
            Refresh(RefreshCause.NeedFullRefresh);
            OnPropertyChanged("ShowFiltersOnIcon");
        }

        private void SearchBarOnNewSearchQuery(object sender, EventArgs eventArgs)
        {
            // A new search query re-filters the view the same way a filter change does.
            Refresh(RefreshCause.NeedFullRefresh);
        }

        /// <summary>
        /// Refreshes the results.
        /// <para>
        /// Runs analysis on the document then updates the results(UI).
        /// </para>
        /// </summary>
        protected void RefreshResults()
        {
            Data.Analyze(AnalysisInitiatingAction.Refresh, null);
        }

        private void GoBack()
        {
            // Telemetry carries the cleaned caption of the tile being left.
            var properties = new Dictionary<string, string>
            {
                { "Tile", Caption.CleanForTelemetry() }
            };
            Logger.RecordEvent("Back From Results", properties);
            // The dashboard is shown before OnClose collapses items and applies removals.
            Dashboard.Show();
            OnClose();
        }

        private void ForceAnalysisIfAnyFixedItems()
        {
            // Scans each item and its children from the current document for a fixed flag.
            bool anyFixedItems = false;
            foreach (ItemViewModel item in ItemsCollection)
            {
                if (item.IsFixed)
                {
                    anyFixedItems = true;
                    break;
                }
                // A fixed child also counts, so an item whose own IsFixed is false still triggers
                // the notice when one of its sources was fixed.
                foreach (var source in item.ChildrenFromCurrentDocument)
                {
                    if (source.IsFixed)
                    {
                        anyFixedItems = true;
                        break;
                    }
                }
            }

            if (anyFixedItems)
            {
                // A single document-changed notice with the reason "ItemWasFixed" is raised,
                // however many items were fixed.
                LiveLink.ForceDocumentChanged("ItemWasFixed");
            }
        }

        private void RemoveItemsAfterBackToDashboard()
        {
            if (_itemsRemoveAfterBack.Any())
            {
                foreach (var item in _itemsRemoveAfterBack)
                {
                    // RemoveItem matches by Title and GroupName, so a queued item still finds its
                    // counterpart in ItemsCollection.
                    RemoveItem(item);
                }
            }

            // The queue is cleared even when it was empty, so the next visit starts fresh.
            _itemsRemoveAfterBack.Clear();
        }

        private bool ItemsSourceOnFilter(object o)
        {
            // Filter predicate for ItemsView: an item is shown only when both the search bar and
            // the filter panel accept it.
            var item = (ItemViewModel) o;
            return SearchBar.Accept(item) && FilterPanel.Accept(item);
        }

        public void Expand(ItemViewModel item, int indexToExpand = 0)
        {
            // The collapse and expand run inside the callback passed to ScreenUpdating.Stop for
            // the current document.
            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Document, () =>
            {
                if (_previousExpandedItem != null)
                {
                    // The previous item is collapsed with a flag saying whether the new item's
                    // first child is split-screened.
                    _previousExpandedItem.Collapse(item.IsScreenSplitted(0));
                }

                item.Expand(indexToExpand);
                ItemsView.MoveCurrentTo(item);
                // The event fires only when a different item is expanded; re-expanding the same
                // item at another child index raises nothing.
                if (item != _previousExpandedItem) SelectedItemChanged?.Invoke(this, new ItemChangedEventArgs(item));
            });
            // Set after the callback, which still reads the old value to collapse it.
            _previousExpandedItem = item;
        }

        public void CollapseItems()
        {
            // Only items that pass the filters are collapsed; items filtered out keep their
            // expanded state.
            foreach (ItemViewModel item in ItemsView)
            {
                item.Collapse();
            }

            SelectedItem = null;
        }

        /// <summary>
        /// Replaces the pane's items with the results of a new analysis. State of old items that
        /// match new ones is copied across before the collection is swapped, and then the group
        /// filters, mass-action panel, header and selection are rebuilt. resetDocument is optional
        /// and is called only when no carried-over expanded item is split-screened.
        /// </summary>
        public virtual void SetResults(IAnalysisContextWordUi context, Action resetDocument = null)
        {
            Document = context.Navigation.Document;
            List<ItemViewModel> items = GetAcceptableResults(context);

            // Set before any item work so the empty-results text follows the new result set.
            IsNoResultsFound = !items.Any();
            var needResetDocument = true;
            ItemViewModel itemToExpand = null;
            foreach (ItemViewModel item in items)
            {
                // Old state carries over only when exactly one old item is similar; a new item
                // with no match, or with several matches, starts collapsed and unselected.
                ItemViewModel itemWasBefore = GetSimilarItemIfExists(item);
                if (itemWasBefore == null)
                {
                    continue;
                }
                if (itemWasBefore.IsExpanded)
                {
                    // The child index is recomputed against the new item's sources, because the
                    // old index may no longer point to the same source.
                    int newSelectedChildIndex = ItemViewModel.GetNewSourceIndex(item, itemWasBefore);
                    // A single carried-over item shown split-screen at its new index is enough to
                    // keep the document from being reset.
                    needResetDocument = needResetDocument && !item.IsScreenSplitted(newSelectedChildIndex);
                    // Re-expands without changing the current selection in the document.
                    item.Expand(newSelectedChildIndex, doNotTouchCurrentSelection: true);
                    itemToExpand = item;
                    _previousExpandedItem = item;
                }

                item.IsSelected = itemWasBefore.IsSelected;
            }

            if (needResetDocument && resetDocument != null)
            {
                resetDocument();
            }

            // The collection is cleared only here because GetSimilarItemIfExists searches the old
            // contents during the loop above.
            ItemsCollection.Clear();

            foreach (ItemViewModel item in items)
            {
                ItemsCollection.Add(item);
            }

            // Group filters are rebuilt from the new items. Each item adds one, with spaces
            // removed from the group name for the first argument.
            FilterPanel.ClearGroupFilters();
            var groupNameIds = items.Select(x => new { x.GroupNameId, x.GroupName });
            foreach (var groupNameId in groupNameIds)
            {
                FilterPanel.AddGroupFilter(groupNameId.GroupName.RemoveCharacter(' '), groupNameId.GroupName);
            }

            FilterPanel.Update();

            MassActionsPanel.MassSelectionChanged();

            UpdateHeaderText();
            // Selection ends on the last carried-over expanded item, or null when none was
            // expanded.
            SelectedItem = itemToExpand;
        }

        /// <summary>
        /// Returns the single old item that newItem is similar to. For example, if two old items
        /// are both similar to the new one, the second match returns null at once, so ambiguous
        /// matches carry no state.
        /// </summary>
        private ItemViewModel GetSimilarItemIfExists(ItemViewModel newItem)
        {
            ItemViewModel itemWasBefore = null;
            foreach (ItemViewModel item in ItemsCollection)
            {
                if (newItem.Similar(item))
                {
                    if (itemWasBefore != null)
                    {
                        return null;
                    }

                    itemWasBefore = item;
                }
            }

            return itemWasBefore;
        }

        /// <summary>
        /// Keeps a response result only when both its GroupName and EngineName equal those of a
        /// category from the tile. Output follows the category order first and the response order
        /// second, and a result that matches two categories is wrapped twice. Subclasses can
        /// override the selection.
        /// </summary>
        protected virtual List<ItemViewModel> GetAcceptableResults(IAnalysisContextWordUi context)
        {
            var items = new List<ItemViewModel>();
            foreach (MicroEngineGroup category in AcceptableCategories)
            {
                foreach (Result category1 in ((IAnalysisContext)context).Response.Lists)
                {
                    if (category1.GroupName != category.GroupName || category1.EngineName != category.EngineName)
                    {
                        continue;
                    }

                    // Every ItemViewModel gets this pane as its container, along with the
                    // dashboard, caption, data, bookmarker, matching category and LiveLink.
                    ItemViewModel item = ItemViewModel.Create(category1, context, this, Dashboard, Caption, Data, Bookmarker, category, LiveLink);
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// Called after a hide, show, flag or unflag batch with only the items whose state actually
        /// changed. Each item is echoed to its duplicates in other tiles and to the "TRA" tile,
        /// then the filters, header and dashboard tiles are refreshed once.
        /// </summary>
        private void UpdateAfterMassAction(List<ItemViewModel> items, EUserAction action)
        {
            foreach (ItemViewModel item in items)
            {
                NotifyDuplicatesInOtherCategories(item, action);
                UpdateRiskAssessmentResults(item, action);
            }

            FilterPanel.Update();
            UpdateHeaderText();
            Dashboard.UpdateTilesInfo();
        }

        /// <summary>
        /// Enables the Review button. Hide with an empty selection is enabled, because IgnoreItems
        /// then offers to hide everything; Show needs at least one item from the current document.
        /// Any other action is enabled.
        /// </summary>
        private bool IsReviewEnabled(MassActionEventArgs args)
        {
            var isEnabled = true;
            var items = args.Items.Cast<ItemViewModel>().ToList();
            if (args.Action == EUserAction.Hide)
            {
                isEnabled = !items.Any() || items.Any(x => x.IsFromCurrentDocument);
            }
            else if (args.Action == EUserAction.Show)
            {
                isEnabled = items.Any(x => x.IsFromCurrentDocument);
            }

            return isEnabled;
        }

        protected bool IsHideEnabled(MassActionEventArgs args)
        {
            var items = args.Items.Cast<ItemViewModel>().ToList();
            // At least two items are required, and at least one of them must be from the current
            // document.
            if (items.Count <= 1)
            {
                return false;
            }

            return items.Any(x => x.IsFromCurrentDocument);
        }

        private void OnReview(MassActionEventArgs args)
        {
            // Runs synchronously on the UI dispatcher. Hide goes through IgnoreItems, which can
            // widen an empty selection to all items, while Show acts only on the given items.
            _dispatcher.Invoke(() =>
                               {
                                   if (args.Action == EUserAction.Hide)
                                   {
                                       IgnoreItems(args.Items.Cast<ItemViewModel>().ToList());
                                   }
                                   else if (args.Action == EUserAction.Show)
                                   {
                                       ShowItems(args.Items.Cast<ItemViewModel>().ToList());
                                   }
                               });
        }

        protected async void OnHide(MassActionEventArgs args)
        {
            // The batch is ignored while any item in the filtered view is still processing.
            if (IsProcessing)
            {
                return;
            }

            // These handlers are async void. Installing a DispatcherSynchronizationContext when
            // none exists makes the awaits below resume on this thread.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            var affectedItems = new List<ItemViewModel>();
            var undoRecord = args.Action == EUserAction.Hide ? Properties.Resources.HideCheckedItemsUndoText
                                                             : Properties.Resources.ShowCheckedItemsUndoText;
            // Every hide or show in the batch happens inside one CustomUndoRecord labelled with
            // the matching undo text.
            using (new CustomUndoRecord(Document, undoRecord))
            {
                foreach (var item in args.Items.Cast<ItemViewModel>().ToList())
                {
                    // Items from other documents are skipped before deselection, so they stay
                    // selected.
                    if (!item.IsFromCurrentDocument)
                    {
                        continue;
                    }

                    // Only items whose state would change are recorded as affected, but every item
                    // from the current document is deselected.
                    if (args.Action == EUserAction.Hide && !item.IsHidden)
                    {
                        affectedItems.Add(item);
                        await item.Hide();
                    }
                    else if (args.Action == EUserAction.Show && item.IsHidden)
                    {
                        affectedItems.Add(item);
                        await item.Show();
                    }

                    item.IsSelected = false;
                }
            }

            // Runs after the undo record is closed, with only the items actually hidden or shown.
            UpdateAfterMassAction(affectedItems, args.Action);
            FireEvent(MassActionDone);
        }

        protected bool IsFixEnabled(MassActionEventArgs args)
        {
            IEnumerable<ItemViewModel> itemsToFix = GetItemsToFixForMassAction(args.Items.Cast<ItemViewModel>().ToList(), MassActionFixType.Fix);
            // GetItemsToFixForMassAction must return at least two items for the Fix button to be
            // enabled.
            return itemsToFix.Count() > 1;
        }

        protected bool IsAssignEnabled(MassActionEventArgs args)
        {
            IEnumerable<ItemViewModel> itemsToFix = GetItemsToFixForMassAction(args.Items.Cast<ItemViewModel>().ToList(), MassActionFixType.Assign);
            // Same rule as IsFixEnabled, but on the list chosen for Assign. For any one selection,
            // only one of the two buttons can be enabled.
            return itemsToFix.Count() > 1;
        }

        private List<ItemViewModel> GetItemsToCopyForMassAction()
        {
            // Only selected items that are citations can be copied.
            return MassActionsPanel.SelectedItems.Cast<ItemViewModel>().Where(i => i.IsCitation).ToList();
        }

        private bool IsCitationCopyEnabled()
        {
            var result = false;

            // Copy is offered only on tiles with these ids, and only when two or more selected
            // citations exist.
            if (TileId == "TR"
                || TileId == "TAG"
                || TileId == "TTOA"
                || TileId == "TRA")
            {
                result = GetItemsToCopyForMassAction().Count > 1;
            }

            return result;
        }

        protected void OnCopy()
        {
            List<ItemViewModel> items = GetItemsToCopyForMassAction();
           
            if (items.Count > 0)
            {
                // All selected citations are copied to the clipboard as one string built by
                // ItemViewModelHelper.
                Clipboard.SetText(ItemViewModelHelper.GetCitationCopyString(items));
                items.ForEach(i => { i.IsSelected = false; });
                // Prompts WPF to re-query CanExecute, so the Copy button turns off now that the
                // selection is empty.
                CommandManager.InvalidateRequerySuggested();
            }

            // Telemetry is recorded even when nothing was copied.
            Logger.RecordEvent("Copy Multiple Citations");
        }

        protected async void OnFix(MassActionEventArgs args)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
            await OnFixAsync(args, MassActionFixType.Fix);
        }

        protected async void OnAssign(MassActionEventArgs args)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
            await OnFixAsync(args, MassActionFixType.Assign);
        }

        private async Task OnFixAsync(MassActionEventArgs args, MassActionFixType massActionFixType)
        {
            // Recomputes the eligible list, so nothing happens unless the selection still
            // qualifies for this fix type.
            IList<ItemViewModel> itemsToFix = GetItemsToFixForMassAction(args.Items.Cast<ItemViewModel>().ToList(), massActionFixType);
            if (itemsToFix.Count == 0)
            {
                return;
            }

            var undoRecord = massActionFixType == MassActionFixType.Fix
                ? Properties.Resources.InsertFixUndoRecord
                : Properties.Resources.InsertAssignUndoRecord;
            // All category passes run inside one CustomUndoRecord. Reference issues are fixed
            // first and abbreviations last. An item can sit in several lists; after an earlier
            // pass fixes it, later passes see IsFixed and only deselect it.
            using (new CustomUndoRecord(Document, undoRecord))
            {
                var referenceIssuesList = itemsToFix.Where(x => x.HasReferenceIssues).ToList();
                if (referenceIssuesList.Any())
                {
                    await Fix(referenceIssuesList);
                }
                var typedReferenceIssuesList = itemsToFix.Where(x => x.HasTypedReferenceIssues).ToList();
                if (typedReferenceIssuesList.Any())
                {
                    await Fix(typedReferenceIssuesList);
                }
                var termsList = itemsToFix.Where(x => x.HasTermIssues).ToList();
                if (termsList.Any())
                {
                    await Fix(termsList);
                }
                var oxfordCommasList = itemsToFix.Where(x => x.HasOxfordCommaIssues).ToList();
                if (oxfordCommasList.Any())
                {
                    await Fix(oxfordCommasList);
                }
                var incorrectSpacingList = itemsToFix.Where(x => x.HasIncorrectSpacing).ToList();
                if (incorrectSpacingList.Any())
                {
                    await Fix(incorrectSpacingList);
                }
                var inconsistentHyphenList = itemsToFix.Where(x => x.HasFixableInconsistentHyphen).ToList();
                if (inconsistentHyphenList.Any())
                {
                    await Fix(inconsistentHyphenList);
                }
                var phraseCapitalizationList = itemsToFix.Where(x => x.HasPhraseCapitalizationIssues).ToList();
                if (phraseCapitalizationList.Any())
                {
                    await Fix(phraseCapitalizationList);
                }
                var abbreviationsList = itemsToFix.Where(x => x.HasAbbreviationIssues).ToList();
                if (abbreviationsList.Any())
                {
                    // The comparer puts items whose FixType is an inconsistent-form replacement
                    // before everything else. List.Sort is unstable, so the order within each of
                    // the two parts is not kept.
                    abbreviationsList.Sort(delegate (ItemViewModel issue1, ItemViewModel issue2)
                    {
                        bool first1 = issue1.FixType == FixType.ReplaceInconsistentAbbreviatedForm ||
                                      issue1.FixType == FixType.ReplaceInconsistentExpandedForm;
                        bool first2 = issue2.FixType == FixType.ReplaceInconsistentAbbreviatedForm ||
                                      issue2.FixType == FixType.ReplaceInconsistentExpandedForm;
                        // The comparer returns first2.CompareTo(first1). With issue1 an
                        // inconsistent-form replacement and issue2 not, false.CompareTo(true) is
                        // -1, so issue1 sorts first.
                        return first2.CompareTo(first1);
                    });

                    await Fix(abbreviationsList);
                }
            }
        }


        /// <summary>
        /// Fixes one category list under a FixAssistant that receives the tile name, the first
        /// item's group name and the item count for its telemetry and its error warning.
        /// </summary>
        private async Task Fix(List<ItemViewModel> itemsToFix)
        {
            if (itemsToFix.Count > 0)
            {
                string tileNameForTelemetry = Caption.CleanForTelemetry();
                string groupName = itemsToFix.First().GroupName;
                var itemsCount = itemsToFix.Count;

                using (var fixAssistant = new FixAssistant(Document, LiveLink, Data, Properties.Resources.WarningMessageFixErrors, tileNameForTelemetry, groupName, itemsCount, "Fix Item(s)"))
                {
                    using (new WaitCursor())
                    {
                        foreach (ItemViewModel item in itemsToFix)
                        {
                            if (item == null)
                                continue;
                            // An item that is already fixed counts as a success without a second
                            // Fix call and is simply deselected.
                            var result = item.IsFixed;
                            if (!result)
                            {
                                result = await item.Fix();
                            }
                            if (result)
                            {
                                item.IsSelected = false;
                            }
                            else
                            {
                                // A failed item stays selected and sets AnyFixErrors on the
                                // FixAssistant.
                                fixAssistant.AnyFixErrors = true;
                            }
                        }
                    }
                }
                // Fires after the assistant is disposed. OnFixAsync calls Fix once per non-empty
                // category, so one mass fix can raise MassActionDone several times.
                FireEvent(MassActionDone);
            }
        }

        protected bool IsFlagEnabled(MassActionEventArgs args)
        {
            // Enabled when any selected item is from the current document.
            return args.Items.Cast<ItemViewModel>().Any(x => x.IsFromCurrentDocument);
        }

        /// <summary>
        /// Chooses its mode from the selection. If any item from the current document is unflagged,
        /// it flags those and deselects the rest; otherwise it unflags every item from the current
        /// document. For example, with two flagged items and one unflagged item, only the unflagged
        /// one is flagged and the two flagged ones are just deselected.
        /// </summary>
        protected async void OnFlagUnflag(MassActionEventArgs args)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
            var items = args.Items.Cast<ItemViewModel>().ToList();

            try
            {
                var properties = new Dictionary<string, double>
                {
                    { "Item Count", items.Count }
                };
                Logger.RecordEvent("Flag Item(s)", null, properties);

                var itemsWasFlagged = new List<ItemViewModel>();
                if (items.Any(x => !x.IsFlagged && x.IsFromCurrentDocument))
                {
                    foreach (var item in items)
                    {
                        if (!item.IsFlagged && item.IsFromCurrentDocument)
                        {
                            var flagged = await item.TryFlag();
                            if (flagged)
                            {
                                itemsWasFlagged.Add(item);
                            }
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    }

                    // Only items whose TryFlag succeeded are passed on to duplicates and the "TRA"
                    // tile.
                    UpdateAfterMassAction(itemsWasFlagged, EUserAction.Flag);
                }
                else
                {
                    itemsWasFlagged = new List<ItemViewModel>();
                    foreach (var item in items)
                    {
                        if (item.IsFromCurrentDocument)
                        {
                            var flagged = await item.TryUnFlag();
                            if (flagged)
                            {
                                itemsWasFlagged.Add(item);
                            }
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    }

                    // Only items whose TryUnFlag succeeded are passed on, which lets
                    // UpdateRiskAssessmentResults drop them from the "TRA" tile.
                    UpdateAfterMassAction(itemsWasFlagged, EUserAction.UnFlag);
                }
            }
            catch (COMException ce) when (ce.HResult == -2146822463)
            {
                // Catch the handled COM exception caused by Editing=false on the document and do nothing with it
            }
            catch (Exception e)
            {
                // Other exceptions are only logged; MassActionDone still fires after either catch.
                Logger.RecordException(e);
            }
            FireEvent(MassActionDone);
        }

        /// <summary>
        /// Hides items one at a time without an undo record. Null entries are skipped, and items
        /// from other documents are deselected and skipped.
        /// </summary>
        private async void HideItems(List<ItemViewModel> items)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
            var properties = new Dictionary<string, double>
            {
                { "Item Count", items.Count }
            };
            Logger.RecordEvent("Ignore Item(s)", null, properties);
            var itemsWasHidden = new List<ItemViewModel>();
            foreach (ItemViewModel item in items)
            {
                if (item == null)
                    continue;
                if (!item.IsFromCurrentDocument)
                {
                    item.IsSelected = false;
                    continue;
                }
                var hidden = await item.TryHide();
                if (hidden)
                {
                    itemsWasHidden.Add(item);
                }
            }

            // Only items whose TryHide returned true reach UpdateAfterMassAction.
            UpdateAfterMassAction(itemsWasHidden, EUserAction.Hide);
            FireEvent(MassActionDone);
        }

        private void IgnoreItems(List<ItemViewModel> items)
        {
            // An empty selection means all items in the view that are not yet hidden in the
            // document, but only after the user confirms. With no such items a warning is shown
            // instead, and declining leaves the list empty so nothing is hidden.
            var itemsToProcess = items;
            if (!itemsToProcess.Any())
            {
                var itemsInDocument = ItemsView.Cast<ItemViewModel>().Where(w => !w.IsHiddenInDocument).ToList();
                if (itemsInDocument.Any())
                {
                    if (ShowDialogWithQuestion(Properties.Resources.ReviewTileResultsConfirmationDialogMessage))
                    {
                        itemsToProcess = itemsInDocument;
                    }
                }
                else
                {
                    ShowWarningDialog(Properties.Resources.ReviewTileNoResultsWarningDialogMessage);
                }
            }

            if (itemsToProcess.Any())
            {
                // HideItems is async void, so this returns before the hides finish.
                HideItems(itemsToProcess);
            }
        }

        private async void ShowItems(List<ItemViewModel> items)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
            var properties = new Dictionary<string, double>
            {
                { "Item Count", items.Count }
            };
            Logger.RecordEvent("Show Item(s)", null, properties);
            var itemsWasUnHidden = new List<ItemViewModel>();
            foreach (ItemViewModel item in items)
            {
                // Items from other documents are deselected and skipped; only successful TryShow
                // calls count as unhidden.
                if (!item.IsFromCurrentDocument)
                {
                    item.IsSelected = false;
                    continue;
                }

                var unHidden = await item.TryShow();
                if (unHidden)
                {
                    itemsWasUnHidden.Add(item);
                }
            }

            UpdateAfterMassAction(itemsWasUnHidden, EUserAction.Show);
            FireEvent(MassActionDone);
        }

        protected void OnReport(MassActionEventArgs args)
        {
            // An empty selection turns into all items in the filtered view after confirmation;
            // with none, only a warning is shown.
            List<IResultItem> itemsToReport = args.Items.Cast<IResultItem>().ToList();
            if (!itemsToReport.Any())
            {
                var allItems = ItemsView.Cast<IResultItem>().ToList();
                if (allItems.Any())
                {
                    if (ShowDialogWithQuestion(Properties.Resources.ReportAllTileResultsConfirmationDialogMessage))
                    {
                        itemsToReport = allItems;
                    }
                }
                else
                {
                    ShowWarningDialog(Properties.Resources.ReportTileNoResultsWarningDialogMessage);
                }
            }

            if (itemsToReport.Any())
            {
                GenerateReport(itemsToReport);
            }
        }

        protected void OnMark(MassActionEventArgs args)
        {
            // The selection in args is not used. The window opens for the Word application with a
            // new repository and the LiveLink service.
            var markIncompleteVm = new MarkIncompleteContextMenuViewModel(Document.Application, new IncompleteItemsRepository(), LiveLink);
            var window = new MarkIncompleteContextMenuWindow(markIncompleteVm) { WindowStartupLocation = WindowStartupLocation.Manual };
            window.Show();
        }
        private async void GenerateReport(List<IResultItem> items)
        {
            try
            {
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
                }
                // The report is generated asynchronously for this tile, saved, and then opened.
                var reportContent = await _reportService.GenerateReport(items, _tile);

                var reportPath = _reportService.SaveReport(reportContent);
                // A null or empty path from SaveReport skips opening the report.
                if (!string.IsNullOrEmpty(reportPath))
                {
                    _reportService.OpenReport(reportPath);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and reported to the user through a warning dialog on the
                // UI dispatcher.
                Logger.RecordException(e);
                _dispatcher.Invoke(() => { ShowWarningDialog(Properties.Resources.ErrorMessageReportGenerationFailed); });
            }
        }

        private void OnComment()
        {
            // Comments are never attempted in a protected document; a warning is shown instead.
            if (Document.IsProtected())
            {
                ShowWarningDialog(Properties.Resources.CommentInsertedIntoProtectedDocumentWarningDialogMessage);
                return;
            }

            OnComment(MassActionsPanel.SelectedItems);
        }

        private void OnComment(List<IMassActionItem> items)
        {
            List<ItemViewModel> commentItems = items.Cast<ItemViewModel>().ToList();
            // An empty selection becomes all items in the filtered view once the user confirms;
            // with no items, a warning is shown.
            if (!commentItems.Any())
            {
                List<ItemViewModel> allItems = ItemsView.Cast<ItemViewModel>().ToList();
                if (allItems.Any())
                {
                    if (ShowDialogWithQuestion(Properties.Resources.CommentAllTileResultsConfirmationDialogMessage))
                    {
                        commentItems = allItems;
                    }
                }
                else
                {
                    ShowWarningDialog(Properties.Resources.CommentTileNoResultsWarningDialogMessage);
                }
            }

            if (commentItems.Any())
            {
                var insertComments = true;
                var count = 0;
                // Counts children, not items. For example, three items with ten children each give
                // 30, which is over the threshold of 25, so the warning appears.
                commentItems.ForEach(i => { count += i.AllChildrenCount; });
                if (count > CommentWarningThreshold && !Configuration.SuppressInsertCommentMessage)
                {
                    _dispatcher.Invoke(() =>
                    {
                        var showCommentWarningMessageBoxViewModel = new SuppressableMessageBoxViewModel(
                                string.Format(Properties.Resources.InsertCommentWarningDialogText, CommentWarningThreshold), true, true);
                        DialogService.Instance.ShowDialog(showCommentWarningMessageBoxViewModel);
                        // Cancelling skips the insertion. Accepting stores whether the suppression
                        // box was checked, so later batches may skip the dialog.
                        if (showCommentWarningMessageBoxViewModel.Result)
                        {
                            Configuration.SuppressInsertCommentMessage = showCommentWarningMessageBoxViewModel.IsSuppressionChecked;
                        }
                        else
                        {
                            insertComments = false;
                        }
                    });
                }

                if (insertComments)
                {
                    AddComments(commentItems);
                }
            }
        }

        private void AddComments(List<ItemViewModel> commentItems)
        {
            try
            {
                var detector = new InconsistentDataDetector(Bookmarker);
                // If the bookmark id check fails, the user is offered a refresh and no comments
                // are added in this call.
                if (!detector.CheckForInconsistentIds("Asg"))
                {
                    if (ShowDialogWithRefreshButton(Properties.Resources.WarningMessageCommentRangeErrors))
                    {
                        Data?.Analyze(AnalysisInitiatingAction.Refresh, null);
                    }
                    return;
                }

                // The comment service receives the items and the cleaned tile title.
                _commentService.AddComments(commentItems, _tile.Title.CleanForTelemetry());
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
                _dispatcher.Invoke(() => { ShowWarningDialog(Properties.Resources.ErrorMessageCommentGenerationFailed); });
            }
        }

        private void NotifyDuplicatesInOtherCategories(ItemViewModel item, EUserAction action)
        {
            // Each item in another tile that is similar to the changed one gets the same user
            // action.
            IEnumerable<ItemViewModel> duplicates = GetDuplicatesInOtherCategories(item);
            foreach (ItemViewModel duplicate in duplicates)
            {
                duplicate.ForceUserActionByDuplicate(action, item);
            }
        }

        public async Task NotifySourcesChanged(ItemViewModel item, SourceViewModel source, EUserAction action)
        {
            // Passes allowEmpty as true to the similarity check. Duplicates are updated one after
            // another, awaiting each, before the dashboard tiles are refreshed.
            IEnumerable<ItemViewModel> duplicates = GetDuplicatesInOtherCategories(item, true);
            foreach (ItemViewModel duplicate in duplicates)
            {
                await duplicate.ForceSourceChange(item, source, action);
            }

            Dashboard.UpdateTilesInfo();
        }

        private void UpdateRiskAssessmentResults(ItemViewModel item, EUserAction action)
        {
            // Error-severity items never change the "TRA" tile's contents.
            if (item.Severity == Severity.Error)
            {
                return;
            }

            // Nothing happens when the dashboard has no tile with id "TRA".
            TileViewModel raTile = Dashboard.AllTiles.FirstOrDefault(x => x.TileId == "TRA");
            if (raTile == null)
            {
                return;
            }
            if (action == EUserAction.UnFlag)
            {
                // When this pane is "TRA" or "TRAA", an unflagged item is only queued so it stays
                // visible until the pane closes; any other tile removes it from the "TRA" pane at
                // once.
                if (_tile.Id == "TRA" || _tile.Id == "TRAA")
                {
                    _itemsRemoveAfterBack.Add(item);
                }
                else
                {
                    (raTile.ResultsPane as ResultsViewModel)?.RemoveItem(item);
                }
            }
            else if (action == EUserAction.Flag)
            {
                if (_tile.Id == "TRA" || _tile.Id == "TRAA")
                {
                    // Flagging again inside "TRA" or "TRAA" undoes a queued removal; any other
                    // tile adds a copy of the item to the "TRA" pane.
                    _itemsRemoveAfterBack.Remove(item);
                }
                else
                {
                    (raTile.ResultsPane as ResultsViewModel)?.AddItem(item);
                }
            }
        }

        public void UpdateFilterCounts()
        {
            FilterPanel.UpdateCounts();
        }

        public void UpdateHeaderText()
        {
            HeaderText = Caption;
            if (!_tilesToNotShowCountInPaneTitle.Contains(_tile.Id))
            {
                // Counts ItemsCollection, not the filtered view, so search and filters do not
                // change the number. For example, caption "Terms" with five items, one of them
                // hidden and tracked-changes-only off, gives "Terms (4)". With
                // tracked-changes-only on, only items in tracked changes are counted.
                HeaderText = $"{HeaderText} ({ItemsCollection.Count(x => !x.IsHidden && (!Dashboard.ReviewTrackedChangesOnly || x.IsInTrackedChange))})";
            }
        }

        private IEnumerable<ItemViewModel> GetDuplicatesInOtherCategories(ItemViewModel item, bool allowEmpty = false)
        {
            // Lazily walks every other tile whose results pane is a ResultsViewModel. It reads
            // SourceCollection, so items filtered out in those panes are included.
            IEnumerable<TileViewModel> tiles = Dashboard.AllTiles.Where(x => x.TileId != _tile.Id);
            foreach (TileViewModel tile in tiles)
            {
                if (tile.ResultsPane is ResultsViewModel)
                {
                    List<ItemViewModel> items = tile.ResultsPane.ItemsView.SourceCollection.Cast<ItemViewModel>().ToList();
                    foreach (ItemViewModel oldItem in items)
                    {
                        if (oldItem.Similar(item, allowEmpty))
                        {
                            yield return oldItem;
                        }
                    }
                }
            }
        }

        public void OpenHelp(RoutedEventArgs e)
        {
            Dashboard.OpenHelp(e, _tile.TileHelpUrl);
        }

        public void NotifyItemVisibilityMayChange(ItemViewModel itemViewModel)
        {
            ((ListCollectionView)ItemsView).EditItem(itemViewModel);
            ((ListCollectionView)ItemsView).CommitEdit();
            this.MassActionsPanel.MassSelectionChanged();
        } 

        public void AddItem(ItemViewModel item)
        {
            // The item is copied with this pane as its container. On the "TRA" and "TRAA" tiles
            // the copy's engine becomes "MicroEngineRisk" and keeps the source engine as
            // BaseEngineName.
            ItemViewModel itemToAdd = item.Copy(this);
            if (_tile.Id == "TRA" || _tile.Id == "TRAA")
            {
                itemToAdd.EngineName = "MicroEngineRisk";
                itemToAdd.BaseEngineName = item.EngineName;
            }

            ItemsCollection.Add(itemToAdd);

            // A group filter is added only when no filter with a matching caption exists yet.
            if (FilterPanel.Filters.FirstOrDefault(x => x.Caption == itemToAdd.GroupName) == null)
            {
                FilterPanel.AddGroupFilter(itemToAdd.GroupName.RemoveCharacter(' '), itemToAdd.GroupName);
            }

            FilterPanel.Update();

            UpdateHeaderText();
            IsNoResultsFound = false;
        }

        public void RemoveItem(ItemViewModel item)
        {
            // Matches by Title and GroupName instead of by reference, so passing the original item
            // removes its copy made by AddItem. Only the first match is removed.
            ItemViewModel itemToRemove = ItemsCollection.FirstOrDefault(x => x.Title == item.Title && x.GroupName == item.GroupName);
            if(itemToRemove != null)
            {
                ItemsCollection.Remove(itemToRemove);

                ItemViewModel itemInSameGroup = ItemsCollection.FirstOrDefault(x => x.GroupName == itemToRemove.GroupName);
                // The group filter goes away once the last item of that group leaves.
                if (itemInSameGroup == null)
                {
                    FilterPanel.RemoveGroupFilter(itemToRemove.GroupName);
                    FilterPanel.Update();
                }

                MassActionsPanel.MassSelectionChanged();

                IsNoResultsFound = !ItemsCollection.Any();
            }
        }

        private void OnRefreshResults()
        {
            RefreshResults();
            Logger.RecordEvent("Hamburger - Refresh Results Clicked");
        }

        private void OnRemoveBookmarks()
        {
            try
            {
                // A failure to remove bookmarks is logged, and results are refreshed either way.
                Document.RemoveSymenexBookmarks();
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
            }

            RefreshResults();
            Logger.RecordEvent("Hamburger - Clear Flagged, Reviewed Items Clicked");
        }

        private void OnRemoveComments()
        {
            if (Document.IsProtected())
            {
                ShowWarningDialog(Properties.Resources.CommentRemovedInProtectedDocumentWarningDialogMessage);
            }
            else if (_commentService.RemoveComments())
            {
                LiveLink.ForceDocumentChanged("RemoveComments");
            }

            Logger.RecordEvent("Hamburger - Remove Comments From All Items");
        }

        private void OnLogout()
        {
            Dashboard.LogOff();
            // Stores this tile's id on the dashboard as TileIdToOpenAfterScan after logging off.
            Dashboard.TileIdToOpenAfterScan = _tile.Id;
            Logger.RecordEvent("Hamburger - Logout Clicked");
        }

        private bool CanLogout()
        {
            // Logout is enabled only when the configuration's OAuth flag is set.
            return ((IAuthorizationData)Configuration).OAuth;
        }

        private void OnSortErrorsFirst()
        {
            // The in-memory tile defaults always take the new value; the stored configuration copy
            // is updated and saved only when sticky settings are on.
            TileSettings.GetTileDefaults(_tile.Id).SortDefaults.AlwaysSortRisksFirst = SortPanel.IsErrorsFirst;
            if (Configuration.EnableStickySettings)
            {
                Configuration.TileSettings.GetTileDefaults(_tile.Id).SortDefaults.AlwaysSortRisksFirst = SortPanel.IsErrorsFirst;
                Configuration.Save();
            }
            string eventName = SortPanel.IsErrorsFirst ? "Hamburger - Check Sort Errors First" : "Hamburger - Uncheck Sort Errors First";
            Logger.RecordEvent(eventName);
        }

        private void OnSortByDocumentOrder()
        {
            // If the selected sorter is not the "Document" one, the first sorter's click command
            // runs. This throws when no sorter is selected.
            if (SortPanel.Sorters.ToList().First(s => s.IsSelected).PropertyId != "Document")
            {
                SortPanel.Sorters[0].ClickCommand.Execute(null);
            }
            Logger.RecordEvent("Hamburger - Sort by Document Order Clicked");
        }

        private void OnEnableSplitScreen()
        {
            // The configuration is saved first. The expanded item is then expanded again at its
            // selected child, so it is laid out once more under the saved EnableSplitScreen value.
            Configuration.Save();
            var expandedItem = SelectedItem as ItemViewModel;
            if (expandedItem != null && expandedItem.IsExpanded)
            {
                expandedItem.Expand(expandedItem.SelectedChildIndex);
            }
            string eventName = Configuration.EnableSplitScreen ? "Hamburger - Check Enable Split Screen" : "Hamburger - Uncheck Enable Split Screen";
            Logger.RecordEvent(eventName);
        }

        private void OnReviewTrackedChangesOnly()
        {
            var expandedItem = SelectedItem as ItemViewModel;
            if (expandedItem != null && expandedItem.IsExpanded)
            {
                // The expanded item is collapsed before fixed states are recomputed and the
                // dashboard refreshes.
                expandedItem.Collapse();
            }
            foreach (ItemViewModel item in ItemsCollection)
            {
                if (item.FixType.IsFixableSeparately())
                {
                    // For items fixable separately, IsFixed becomes true when each child from the
                    // current document is an anchor or already fixed. An item with no such
                    // children also counts as fixed, because All over an empty set is true.
                    item.IsFixed = item.ChildrenFromCurrentDocument.All(s => s.Anchor || s.IsFixed);
                }
            }

            Dashboard.Refresh();
        }

        protected enum MassActionFixType
        {
            Assign,
            Fix
        }

        /// <summary>
        /// Splits the items from the current document into a fixable list and a reference-issue
        /// list (reference issues also count as fixable). Fix requires the fixable list to be
        /// larger than the reference list; Assign requires the two lists to be the same size. Both
        /// also need IsAllItemsCanBeFixedAtOnce. For example, term issues on A and B plus a
        /// reference issue on C give counts of 3 and 1, so Fix returns A, B and C while Assign
        /// returns nothing. With only reference issues, just Assign qualifies.
        /// </summary>
        private List<ItemViewModel> GetItemsToFixForMassAction(List<ItemViewModel> items, MassActionFixType massActionFixType)
        {
            var itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing = items.Where(x => x.IsFromCurrentDocument &&
                (x.HasTermIssues || x.HasOxfordCommaIssues || x.HasIncorrectSpacing || x.HasFixableInconsistentHyphen ||
                x.HasAbbreviationIssues || x.HasReferenceIssues || x.HasTypedReferenceIssues || x.HasPhraseCapitalizationIssues)).ToList();
            var itemsWithInvalidAndMissReference = items.Where(x => x.IsFromCurrentDocument && (x.HasReferenceIssues || x.HasTypedReferenceIssues)).ToList();
            if (massActionFixType == MassActionFixType.Fix)
            {
                var isValidForFix = itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing.Count > 0
                                    && itemsWithInvalidAndMissReference.Count < itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing.Count
                                    && IsAllItemsCanBeFixedAtOnce(itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing);
                if (isValidForFix)
                {
                    return itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing;
                }
            }
            else
            {
                var isValidForAssign = itemsWithInvalidAndMissReference.Count > 0
                                       && itemsWithAbbreviationTermSpellingOxfordCommaNHyphenSpacing.Count == itemsWithInvalidAndMissReference.Count
                                       && IsAllItemsCanBeFixedAtOnce(itemsWithInvalidAndMissReference);
                if (isValidForAssign)
                {
                    return itemsWithInvalidAndMissReference;
                }
            }
            return new List<ItemViewModel>();
        }

        private bool IsAllItemsCanBeFixedAtOnce(List<ItemViewModel> items)
        {
            // Every item's GroupName must appear in the MultiFixGroups of its own analysis
            // context.
            if (items.All(x => x.AnalysisContext.MultiFixGroups.Contains(x.GroupName)))
            {
                return true;
            }

            return false;
        }

        public void Refresh(RefreshCause cause = RefreshCause.NeedFullRefresh)
        {
            switch (cause)
            {
                // Each cause does only the work it needs. Only NeedFullRefresh clears the
                // selection, re-filters the view and re-sorts.
                case RefreshCause.ItemExpanded:
                    MassActionsPanel.ExpandStateChanged();
                    break;
                case RefreshCause.ItemSelected:
                    MassActionsPanel.MassSelectionChanged();
                    break;
                case RefreshCause.ItemHiddenOrShown:
                    UpdateFilterCounts();
                    UpdateHeaderText();
                    MassActionsPanel.MassSelectionChanged();
                    break;
                case RefreshCause.ItemFlagged:
                    UpdateFilterCounts();
                    break;
                case RefreshCause.NeedFullRefresh:
                    SelectedItem = null;
                    ItemsView.Refresh();
                    MassActionsPanel.MassSelectionChanged();
                    UpdateFilterCounts();
                    UpdateHeaderText();
                    SortPanel.RefreshSort();
                    break;
                case RefreshCause.ItemFixed:
                // A fixed item or a changed collection only re-filters the view; counts and header
                // are left as they are.
                case RefreshCause.ItemsCollectionChanged:
                    ItemsView.Refresh();
                    break;
            }
        }

        public bool IsProcessing
        {
            // Only items in the filtered view are checked; OnHide returns early while this is
            // true.
            get { return ItemsView.Cast<ItemViewModel>().Any(i => i.IsProcessing); }
        }

        public string FeatureNameForTelemetry
        {
            get
            {
                if (_featureNameForTelemetry == null)
                {
                    // Computed once from the caption and reused afterwards.
                    _featureNameForTelemetry = Caption.CleanForTelemetry();
                }

                return _featureNameForTelemetry;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The refresh button is disposed only in the managed branch, before the base class
                // runs.
                RefreshButton.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        #region Constructor

        /// <summary>
        /// The public constructor always passes false for disableHideButton, so the
        /// remove-bookmarks menu item is shown.
        /// </summary>
        public ResultsViewModel(
            TileDashboardViewModel dashboard,
            TileSettings tileSettings,
            MicroEngineTile tile,
            IData data,
            IBookmarker bookmarker,
            ILiveLinkService liveLink,
            Dictionary<EGroupName, string> groupNameLookup)
            : this(dashboard, tileSettings, tile, data, bookmarker, liveLink, groupNameLookup, false)
        {
        }

        protected ResultsViewModel(
            TileDashboardViewModel dashboard,
            TileSettings tileSettings,
            MicroEngineTile tile,
            IData data,
            IBookmarker bookmarker,
            ILiveLinkService liveLink,
            Dictionary<EGroupName, string> groupNameLookup,
            bool disableHideButton)
        {
            _tile = tile;
            Caption = _tile.Title;
            Data = data;
            Bookmarker = bookmarker;
            Dashboard = dashboard;
            LiveLink = liveLink;
            GroupNameLookup = groupNameLookup;

            // Captures the dispatcher of the constructing thread; the view model must therefore be
            // built on the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;

            TileSettings = tileSettings;

            Logger = AddinLogger.Instance;

            RefreshResultsCommand = new DelegateCommand(OnRefreshResults);
            GoBackCommand = new DelegateCommand(GoBack);
            SortErrorsFirstCommand = new DelegateCommand(OnSortErrorsFirst);
            EnableSplitScreenCommand = new DelegateCommand(OnEnableSplitScreen);
            ReviewTrackedChangesOnlyCommand = new DelegateCommand(OnReviewTrackedChangesOnly);
            SortByDocumentOrderCommand = new DelegateCommand(OnSortByDocumentOrder);
            RemoveBookmarksCommand = new DelegateCommand(OnRemoveBookmarks);
            RemoveCommentsCommand = new DelegateCommand(OnRemoveComments);
            LogoutCommand = new DelegateCommand(OnLogout, CanLogout);

            // ItemsView is the default view over ItemsCollection. Its filter consults SearchBar
            // and FilterPanel, and FilterPanel is created lazily the first time the filter runs.
            _itemsSource = new CollectionViewSource {Source = ItemsCollection};
            ItemsView = _itemsSource.View;
            ItemsView.Filter = ItemsSourceOnFilter;

            // The tile's stored defaults give the sort panel its starting sort, alongside the
            // tile's own sort, order and warnings-first settings.
            TileDefaults tileDefaults = tileSettings.GetTileDefaults(tile.Id);
            SearchBar = new SearchBarViewModel();
            SearchBar.NewSearchQuery += SearchBarOnNewSearchQuery;

            SortPanel = new SortPanelViewModel(
                ItemsView,
                tileDefaults.SortDefaults,
                tile.Sort,
                tile.SortOrder,
                tile.SortWarningsFirst,
                Properties.Resources.SortPanelTextColumnText,
                Properties.Resources.SortPanelCategoryColumnText);

            // The report and comment services are built once from the data object's API client,
            // document object and related document names.
            _reportService = new ReportService(data.ApiClient, data.DocumentObject, data.RelatedDocumentsNames);
            _commentService = new CommentService(data.DocumentObject, Configuration);

            ShowRemoveBookmarksMenuItem = !disableHideButton;

            CommentCommand = new DelegateCommand(OnComment);

            // Copy stays disabled until IsCitationCopyEnabled sees two or more selected citations
            // on an eligible tile.
            CopyCommand = new DelegateCommand(OnCopy, IsCitationCopyEnabled);

            RefreshButton = new RefreshButtonViewModel(this.Data);

            // A tile without groups gets an empty list, so GetAcceptableResults returns nothing
            // for it.
            AcceptableCategories = tile.Groups ?? new List<MicroEngineGroup>();
        }

        #endregion

        #region MassActions

        public virtual FilterPanelViewModel CreateFilterPanel()
        {
            // The panel filters ItemsView using the tile settings' filter defaults. A change to it
            // triggers a full refresh through FilterPanelOnFiltersChanged.
            var result = new FilterPanelViewModel(ItemsView, TileSettings.FilterDefaults, Dashboard, true);
            result.FiltersChanged += FilterPanelOnFiltersChanged;
            result.AddHiddenFilter(true);
            result.AddFlaggedFilter(true);
            return result;
        }

        public virtual MassActionsPanelViewModel CreateMassActionPanel()
        {
            // Each button gets its handler, and all but Report and Mark also get an enable
            // predicate that is checked against the current selection.
            var allMassActionButtons = new MassActionsPanelViewModel(ItemsView);
            allMassActionButtons.AddButton(MassActionButtons.Report, OnReport);
            allMassActionButtons.AddButton(MassActionButtons.Fix, OnFix, IsFixEnabled);
            allMassActionButtons.AddButton(MassActionButtons.Flag, OnFlagUnflag, IsFlagEnabled);
            allMassActionButtons.AddButton(MassActionButtons.Mark, OnMark);
            allMassActionButtons.AddButton(MassActionButtons.Review, OnReview, IsReviewEnabled);
            allMassActionButtons.AddButton(MassActionButtons.Assign, OnAssign, IsAssignEnabled);
            return allMassActionButtons;
        }

        #endregion
    }
}
