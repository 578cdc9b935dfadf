/*
 * Drives a tree-shaped results dashboard in a Word add-in task pane. Feature nodes built from an
 * analysis context each hold category and item nodes, and they are shown through a filtered,
 * sorted collection view. Update reconciles the features with a new context, then sets sort
 * indexes, item sort and hidden tiles, and refreshes filters. The mass-action commands (flag,
 * review, fix, copy, comment, report, table of authorities) gather their targets through
 * ItemsForMassAction, which falls back to the single expanded item when nothing is checked. The
 * expanded item pair is shared by selection-driven opening, the filter handlers and the mass
 * actions. Most handlers end by raising property changes and
 * CommandManager.InvalidateRequerySuggested so that bindings and CanExecute predicates are
 * evaluated again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using static Symenex.Common.EnumHelper;
using Task = System.Threading.Tasks.Task;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    /// <summary>
    /// Tree-style dashboard: features at the top level, then categories, then item nodes, with
    /// commands that act on checked or expanded items.
    /// </summary>
    public class TreeDashboardViewModel : DashboardViewModelBase
    {
        /// <summary>
        /// Source of FeaturesView. RefreshFilters removes and re-adds entries here to make the view
        /// evaluate its filter again for those features.
        /// </summary>
        public ObservableCollection<FeatureNodeViewModel> AllFeaturesCollection { get; } =
            new ObservableCollection<FeatureNodeViewModel>();

        /// <summary>
        /// Wraps AllFeaturesCollection so that filtering and sorting apply to a view while the
        /// underlying collection keeps every feature.
        /// </summary>
        private readonly CollectionViewSource _featuresSource;
        /// <summary>
        /// Current show option. It is handed to new feature nodes, pushed into existing ones by
        /// UpdateShowOption, and read by FeaturesSourceOnFilter when the option is All.
        /// </summary>
        private TreeFilter _filter;
        private TreeItemSortType _itemSortType;

        /// <summary>
        /// Feature whose title labels report, comment and fix telemetry. It is set on every Update
        /// and may be null.
        /// </summary>
        private MicroEngineTile _effectiveTile;

        private TreeFooterType _footerType = TreeFooterType.Standard;
        /// <summary>
        /// Read by IsAnyItemExpanded. ExpandItem sets it together with _expandedItemNode and
        /// CollapseItem clears it, so the two normally change as a pair.
        /// </summary>
        private ItemViewModel _expandedItemViewModel;
        private ItemNodeViewModel _expandedItemNode;
        /// <summary>
        /// Public delegate field, raised through TriggerLoadItemNodeViewModelHandler after an item
        /// is opened from a Word selection.
        /// </summary>
        public EventHandler<ItemNodeEventArgs> LoadItemNodeViewModel;

        public TreeDashboardViewModel(string userName, bool canLogOff, TaskPaneViewModel taskPane, IData data,
            IBookmarker bookmarker, ILiveLinkService liveLink, bool enableMultipleDocuments, Dispatcher dispatcher) :
            base(userName, canLogOff, taskPane, data, bookmarker, liveLink, enableMultipleDocuments, dispatcher)
        {
            // The view is created once here and FeaturesView is assigned from it. All later
            // sorting and filtering goes through that single view instance.
            _featuresSource = new CollectionViewSource {Source = AllFeaturesCollection};
            FeaturesView = _featuresSource.View;
            // Features are ordered by SortIndex, which SetFeatureSort assigns. Re-adding a feature
            // to the collection therefore does not change where it is displayed.
            FeaturesView.SortDescriptions.Add(new SortDescription(nameof(FeatureNodeViewModel.SortIndex),
                ListSortDirection.Ascending));

            // Session tree settings may leave the filter unset, in which case every feature starts
            // with the All option.
            _filter = TreeSettings.TreeFilter ?? TreeFilter.All;

            _itemSortType = TreeSettings.TreeItemSortType ?? TreeItemSortType.Alphabetic;

            SearchBar = new SearchBarViewModel();
            // Every new search query re-runs RefreshFilters, so features and items that don't
            // match drop out of the views.
            SearchBar.NewSearchQuery += SearchBarOnNewSearchQuery;

            OpenAboutDialogCommand = new DelegateCommand(OpenAboutDialog);
            ExpandCollapseAllCommand = new DelegateCommand(ExpandOrCollapseAll);
            CheckUncheckAllCommand = new DelegateCommand(OnCheckUncheckAllCommand);
            // Commands with a predicate are enabled or disabled by WPF whenever
            // CommandManager.InvalidateRequerySuggested is called, which is why so many handlers
            // here call it.
            FlagCommand = new DelegateCommand(OnFlagCommand, CanFlag);
            ReviewCommand = new DelegateCommand(OnReviewCommand, CanReview);
            FixCommand = new DelegateCommand(OnFixCommand, CanFix);
            ReportCommand = new DelegateCommand(OnReportCommand);
            CommentCommand = new DelegateCommand(OnCommentCommand);
            CopyCommand = new DelegateCommand(OnCopyCommand, CanCopy);
            ShowToaCommand = new DelegateCommand(OnShowToa, IsShowToaEnabled);
            InsertToaCommand = new DelegateCommand(OnInsertToa, IsInsertToaEnabled);
            RemoveBookmarksCommand = new DelegateCommand(OnRemoveBookmarksCommand);
            RemoveCommentsCommand = new DelegateCommand(OnRemoveCommentsCommand);
            LogoutCommand = new DelegateCommand(OnLogoutCommand);
            // The filter reads SearchBar.SearchQuery, so SearchBar has to exist before the filter
            // is attached and the view evaluates it.
            FeaturesView.Filter = FeaturesSourceOnFilter;

            var showOptions =
                EnumToList<TreeFilter>().ToList();
            // Options are sorted by their enum name, case-insensitively in the current culture.
            // For example, All sorts before RisksOnly.
            showOptions.Sort(
                (f1, f2) => String.Compare(f1.ToString(), f2.ToString(), StringComparison.CurrentCultureIgnoreCase));
            ShowOptions = CollectionViewSource.GetDefaultView(showOptions);

            // Sort options are listed in the same way, ordered by the enum name of each sort type.
            var sortOptions =
                EnumToList<TreeItemSortType>().ToList();
            sortOptions.Sort(
                (f1, f2) => String.Compare(f1.ToString(), f2.ToString(), StringComparison.CurrentCultureIgnoreCase));
            SortOptions = CollectionViewSource.GetDefaultView(sortOptions);
        }

        /// <summary>
        /// Called by child nodes when a parent's expansion changes, so that the expand/collapse-all
        /// binding updates.
        /// </summary>
        internal void NotifyParentNodeExpandStateChanged()
        {
            OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
        }

        private bool CanCopy()
        {
            // At least two citations are required. A single checked or expanded citation leaves
            // Copy disabled. For example, two checked citations from the open document enable it.
            return ItemsToCopy().Count > 1;
        }

        private List<ItemNodeViewModel> ItemsToCopy()
        {
            // Only items that are from the current document and are citations are copied. Passing
            // true means the expanded item counts when nothing is checked.
            return
                ItemsForMassAction(true).Where(x => x.ItemViewModel.IsFromCurrentDocument && x.ItemViewModel.IsCitation)
                    .ToList();
        }

        private bool CanFix()
        {
            // Uses the same target list as OnFixAsync but requires more than one item, so one lone
            // candidate never enables the Fix command.
            var checkedItems = ItemsForMassAction(true);
            var itemsToFix = ItemsToFix(checkedItems);

            return itemsToFix.Count > 1;
        }

        private List<ItemNodeViewModel> ItemsToFix(List<ItemNodeViewModel> itemNodes)
        {
            // Candidates must belong to the current document and report at least one of the issue
            // kinds that OnFixAsync processes in its passes.
            var itemNodesToFix =
                itemNodes.Where(
                    x => x.ItemViewModel.IsFromCurrentDocument && (x.ItemViewModel.HasTermIssues ||
                                                                   x.ItemViewModel.HasOxfordCommaIssues ||
                                                                   x.ItemViewModel.HasIncorrectSpacing ||
                                                                   x.ItemViewModel.HasFixableInconsistentHyphen ||
                                                                   x.ItemViewModel.HasAbbreviationIssues ||
                                                                   x.ItemViewModel.HasReferenceIssues ||
                                                                   x.ItemViewModel.HasTypedReferenceIssues ||
                                                                   x.ItemViewModel.HasPhraseCapitalizationIssues))
                    .ToList();
            // All-or-nothing rule. If any candidate's group is not multi-fixable, the whole list
            // is discarded. For example, with three candidates where one group is missing from
            // MultiFixGroups, an empty list comes back and CanFix returns false.
            if (itemNodesToFix.Count > 0)
            {
                var items = itemNodesToFix.Select(node => node.ItemViewModel).ToList();
                if (IsAllItemsCanBeFixedAtOnce(items))
                {
                    return itemNodesToFix;
                }
            }
            return new List<ItemNodeViewModel>();
        }

        private bool IsAllItemsCanBeFixedAtOnce(List<ItemViewModel> items)
        {
            // Each item is checked against the MultiFixGroups of its own analysis context, using
            // its own GroupName.
            if (items.All(x => x.AnalysisContext.MultiFixGroups.Contains(x.GroupName)))
            {
                return true;
            }
            return false;
        }

        private bool CanReview()
        {
            // Enabled when there is at least one checked item from the current document, or when
            // nothing is checked and the expanded item is from the current document.
            return AreAnyItemsCheckedOrExpanded();
        }

        private bool CanFlag()
        {
            return AreAnyItemsCheckedOrExpanded();
        }

        private bool AreAnyItemsCheckedOrExpanded()
        {
            return ItemsForMassAction(true).Any();
        }

        /// <summary>
        /// Collects checked item nodes from visible features only, appending into one list. When
        /// nothing is checked and includeCurrentExpandedItem is true, the expanded node is used
        /// instead. When currentDocumentOnly is true, that fallback node must also be from the
        /// current document.
        /// </summary>
        public List<ItemNodeViewModel> ItemsForMassAction(bool includeCurrentExpandedItem, bool currentDocumentOnly = true)
        {
            var selectedNodes = new List<ItemNodeViewModel>();

            foreach (FeatureNodeViewModel featureNode in FeaturesView)
            {
                // Each feature appends its own checked items into the shared list.
                // currentDocumentOnly is passed through to it unchanged.
                featureNode.GetCheckedtems(selectedNodes, currentDocumentOnly);
            }

            // The fallback applies only when no feature reported any checked item.
            if (selectedNodes.Count == 0 & includeCurrentExpandedItem)
            {
                // If there are no items checked use the expanded item (if any, and if it is part of the current document)
                if (IsAnyItemExpanded && (!currentDocumentOnly || ExpandedItemViewModel.IsFromCurrentDocument))
                {
                    // The check above reads ExpandedItemViewModel but the node is what gets added.
                    // ExpandItem and CollapseItem keep the two in step.
                    selectedNodes.Add(ExpandedItemNode);
                }
            }

            return selectedNodes;
        }

        private void OnReportCommand()
        {
            // Reports take checked items from every document (currentDocumentOnly is false),
            // together with every visible item as the wider set, labelled with _effectiveTile.
            var selectedItems = ItemsForMassAction(true, false).Select(i => i.ItemViewModel).Cast<IResultItem>().ToList();

            var allItems = AllVisibleItems.Select(i => i.ItemViewModel).Cast<IResultItem>().ToList();

            Report(selectedItems, allItems, _effectiveTile);
        }

        private async void OnFixCommand()
        {
            // This is async void on the UI thread. If no synchronization context is installed, a
            // dispatcher context is set so that code after the await continues through the
            // dispatcher.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            try
            {
                // Because the method is async void, this catch is the only place where exceptions
                // from OnFixAsync are observed. They are logged and not shown to the user.
                await OnFixAsync();

                // Item states have changed, so the CanExecute predicates (Fix, Copy, Flag and the
                // others) are evaluated again.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
            }
        }

        private async void OnReviewCommand()
        {
            // Acts as a toggle. If any selected item from the current document is not yet
            // reviewed, the whole selection goes through ReviewItems (hide). Otherwise every
            // selected item is shown again. For example, with one reviewed and one unreviewed
            // item, both are reviewed.
            var selectedItems = ItemsForMassAction(true, false);
            var allVisibleItems = AllVisibleItems.ToList();
            try
            {
                // Selection spans all documents here, but only items from the current document
                // decide the direction of the toggle.
                if (selectedItems.Any(node => !node.IsReviewed && node.ItemViewModel.IsFromCurrentDocument))
                {
                    await ReviewItems(selectedItems, allVisibleItems);
                }
                else
                {
                    await ShowItems(selectedItems);
                }
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
            }

            // Runs whether or not the review or show failed, so command states always refresh.
            CommandManager.InvalidateRequerySuggested();

            UpdateItemSort(); //need to resort it since we could have changed IsIgnored status by clicking into content control, or by accepting/rejecting a tracked change
        }

        private void OnCopyCommand()
        {
            // Copy is synchronous, but the dispatcher context is still installed when missing, as
            // in the other handlers.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            try
            {
                var itemNodes = ItemsToCopy();

                var citations = itemNodes.Select(i => i.ItemViewModel).ToList();
                // The text placed on the clipboard is built by ItemViewModelHelper from the
                // citation view models, in node order.
                Clipboard.SetText(ItemViewModelHelper.GetCitationCopyString(citations));

                // Deselects the copied citations in their view models. SyncItemState then lets
                // each node pick up the change.
                itemNodes.ForEach(i => i.ItemViewModel.IsSelected = false);

                SyncItemState(itemNodes);

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
            }

            // Outside the try block, so the event is recorded even when copying threw.
            Logger.RecordEvent("Copy Multiple Citations");
        }

        /// <summary>
        /// With an empty selection, the user is asked whether to review every visible item that is
        /// not already hidden in the document. Declining leaves the list empty and nothing is
        /// hidden. When every visible item is already hidden, a warning is shown instead.
        /// </summary>
        public async Task ReviewItems(List<ItemNodeViewModel> selectedItems, List<ItemNodeViewModel> allItems)
        {
            var itemNodesToReveiw = selectedItems;

            // If nothing was selected AND nothing was expanded then ask to review all results in document (Logic in IsFromCurrentDocument is redundant as doc isn't open when viewing global documents)
            if (!itemNodesToReveiw.Any())
            {
                // Items already hidden in the document are excluded so they are not hidden a
                // second time.
                var nonHiddenItemNodes = allItems.Where(w => !w.ItemViewModel.IsHiddenInDocument).ToList();
                if (nonHiddenItemNodes.Any())
                {
                    if (ShowDialogWithQuestion(Resources.ReviewTileResultsConfirmationDialogMessage))
                    {
                        itemNodesToReveiw = nonHiddenItemNodes;
                    }
                }
                else
                {
                    ShowWarningDialog(Resources.ReviewTileNoResultsWarningDialogMessage);
                }
            }

            if (itemNodesToReveiw.Any())
            {
                // The wait cursor stays up until every item has been awaited. It is restored when
                // the using block disposes it.
                using (new WaitCursor())
                {
                    await HideItems(itemNodesToReveiw);
                }
            }
        }

        /// <summary>
        /// Logs one telemetry event with the item count, then hides each item from the current
        /// document. Success marks the node reviewed and unchecks it. Failure leaves it checked.
        /// Items from other documents are only unchecked. Null entries are skipped.
        /// </summary>
        private async Task HideItems(List<ItemNodeViewModel> items)
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }
        
            var customDimensions = new Dictionary<string, double> {{"Item Count", items.Count}};
            Logger.RecordEvent("Ignore Item(s)", metrics: customDimensions);
            foreach (ItemNodeViewModel item in items)
            {
                if (item != null)
                {
                    // Need to check if the document is open for items here due to views that aren't scoped to the current document (ex: global documents)
                    if (item.ItemViewModel.IsFromCurrentDocument)
                    {
                        var result = await item.ItemViewModel.TryHide();
                        if (result)
                        {
                            // The node's reviewed flag changes only after the view model reports a
                            // successful hide, so node and document stay consistent.
                            item.IsReviewed = true;
                            item.IsChecked = false;
                        }
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }
            }
        
            // Reviewed status can change what the show filter admits, so the views are refreshed
            // once after the loop and not once per item.
            RefreshFilters();
        }

        /// <summary>
        /// Inverse of HideItems. A successful TryShow clears the reviewed flag and unchecks the
        /// node, and items from other documents are only unchecked. Filters are refreshed once,
        /// inside the wait cursor.
        /// </summary>
        protected async Task ShowItems(List<ItemNodeViewModel> items)
        {
            // Items won't be hidden if the user is viewing Global Results
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            using (new WaitCursor())
            {
                var customDimensions = new Dictionary<string, double> {{"Item Count", items.Count}};
                Logger.RecordEvent("Show Item(s)", metrics: customDimensions);
                foreach (ItemNodeViewModel item in items)
                {
                    // Need to check if the document is open for items here due to views that aren't scoped to the current document (ex: global documents)
                    if (item.ItemViewModel.IsFromCurrentDocument)
                    {
                        var result = await item.ItemViewModel.TryShow();
                        if (result)
                        {
                            item.IsReviewed = false;
                            item.IsChecked = false;
                        }
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }

                RefreshFilters();
            }
        }

        /// <summary>
        /// Comments are added to checked items from every document, with all visible items passed
        /// as the wider set. The telemetry label is the cleaned tile title, or an empty string when
        /// there is no tile.
        /// </summary>
        private void OnCommentCommand()
        {
            var items = ItemsForMassAction(true, false);
            CommentItems(items.Select(node => node.ItemViewModel).ToList(),
                AllVisibleItems.Select(node => node.ItemViewModel).ToList(), (_effectiveTile?.Title ?? string.Empty).CleanForTelemetry());
            // Comment state lives on the view models, so each node is re-synced afterwards.
            SyncItemState(items);
        }

        /// <summary>
        /// Asks each node to update its state from its view model after view-model-level changes.
        /// </summary>
        private static void SyncItemState(List<ItemNodeViewModel> itemNodes)
        {
            foreach (var itemNode in itemNodes)
            {
                itemNode.SyncState();
            }
        }

        /// <summary>
        /// Recomputes the targets rather than relying on CanFix. It returns early when the list is
        /// empty, for example when one group is not multi-fixable. A single eligible item does pass
        /// this check.
        /// </summary>
        private async Task OnFixAsync()
        {
            var checkedItems = ItemsForMassAction(true);
            var itemsToFix = ItemsToFix(checkedItems);

            if (itemsToFix.Count == 0)
            {
                return;
            }

            // Every pass below runs inside one CustomUndoRecord, labelled with the
            // InsertFixUndoRecord resource. It is opened before the first pass and disposed after
            // the last.
            using (CustomUndoRecord undoRecord = new CustomUndoRecord(Data.DocumentObject,
                Resources.InsertFixUndoRecord))
            {
                // Passes run in a fixed order: references, typed references, defined terms, Oxford
                // comma, spacing, hyphens, phrase capitalization, then abbreviations. An item with
                // several issue kinds appears in several passes. Fix skips nodes that already
                // report IsFixed.
                var fixedReferences = itemsToFix.Where(x => x.ItemViewModel.HasReferenceIssues).ToList();
                if (fixedReferences.Count > 0)
                {
                    await Fix(fixedReferences);
                }

                // typed references can only appear in some tiles, but they can be multi-fixed, so let's do that here
                var fixedTypedReferences = itemsToFix.Where(x => x.ItemViewModel.HasTypedReferenceIssues).ToList();
                if (fixedTypedReferences.Count > 0)
                {
                    await Fix(fixedTypedReferences);
                }


                var fixedDefinedTerms = itemsToFix.Where(x => x.ItemViewModel.HasTermIssues).ToList();
                if (fixedDefinedTerms.Count > 0)
                {
                    await Fix(fixedDefinedTerms);
                }

                var fixedOxfordComma = itemsToFix.Where(x => x.ItemViewModel.HasOxfordCommaIssues).ToList();
                if (fixedOxfordComma.Count > 0)
                {
                    await Fix(fixedOxfordComma);
                }

                var fixedIncorrectSpacing = itemsToFix.Where(x => x.ItemViewModel.HasIncorrectSpacing).ToList();
                if (fixedIncorrectSpacing.Count > 0)
                {
                    await Fix(fixedIncorrectSpacing);
                }

                var fixedFixableInconsistentHyphen =
                    itemsToFix.Where(x => x.ItemViewModel.HasFixableInconsistentHyphen).ToList();
                if (fixedFixableInconsistentHyphen.Count > 0)
                {
                    await Fix(fixedFixableInconsistentHyphen);
                }

                var cleanedPhrases = itemsToFix.Where(x => x.ItemViewModel.HasPhraseCapitalizationIssues).ToList();
                if (cleanedPhrases.Count > 0)
                {
                    await Fix(cleanedPhrases);
                }

                var fixedAbbreviations = itemsToFix.Where(x => x.ItemViewModel.HasAbbreviationIssues).ToList();
                if (fixedAbbreviations.Count > 0)
                {
                    // do the long forms first, since we have to do them before the abbreviations
                    fixedAbbreviations.Sort(
                        (issue1, issue2) =>
                        {
                            // not doing abbreviation replacement last because it has long form issues that don't need fixing
                            var first1 = issue1.ItemViewModel.FixType == FixType.ReplaceInconsistentAbbreviatedForm ||
                                         issue1.ItemViewModel.FixType == FixType.ReplaceInconsistentExpandedForm;
                            var first2 = issue2.ItemViewModel.FixType == FixType.ReplaceInconsistentAbbreviatedForm ||
                                         issue2.ItemViewModel.FixType == FixType.ReplaceInconsistentExpandedForm;

                            // Reversed comparison puts true first. If issue1 qualifies and issue2
                            // does not, false.CompareTo(true) is -1, so issue1 comes first. Items
                            // with equal keys have no guaranteed relative order.
                            return first2.CompareTo(first1);
                        });

                    await Fix(fixedAbbreviations);
                }
            }

            // Nodes are synced once every pass has finished and the undo record has been disposed.
            SyncItemState(itemsToFix);
        }

        /// <summary>
        /// Runs one pass under a FixAssistant. Its telemetry uses the tile title as category, the
        /// first node's group name and the item count. A node already marked fixed counts as a
        /// success without calling Fix again. Success unchecks the node, and any failure sets
        /// AnyFixErrors on the assistant.
        /// </summary>
        private async Task Fix(List<ItemNodeViewModel> itemNodesToFix)
        {
            var itemCount = itemNodesToFix.Count;

            if (itemCount > 0)
            {
                var category = (_effectiveTile?.Title ?? string.Empty).CleanForTelemetry();
                // The group name comes from the first node only. A pass is assumed to be labelled
                // by that group.
                var groupName = itemNodesToFix.First().ItemViewModel.GroupName;
                using (var fixAssistant = new FixAssistant(Data.DocumentObject, LiveLink, Data,
                    Resources.WarningMessageFixErrors, category, groupName, itemCount, "Fix Item(s)"))
                {
                    using (new WaitCursor())
                    {
                        foreach (var item in itemNodesToFix)
                        {
                            if (item != null)
                            {
                                var fixResult = item.IsFixed ? true : await item.ItemViewModel.Fix();
                                if (fixResult)
                                {
                                    item.IsChecked = false;
                                }
                                else
                                {
                                    // The assistant was given the WarningMessageFixErrors resource
                                    // when it was created. This flag records that at least one
                                    // item in the pass failed.
                                    fixAssistant.AnyFixErrors = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts as a toggle over checked items from every document. If any current-document item is
        /// unflagged, the command flags; otherwise it unflags. For example, with three selected
        /// items, two flagged and one not, only the unflagged one gets TryFlag. Every node is
        /// unchecked regardless of the result or its document.
        /// </summary>
        private async void OnFlagCommand()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            }

            try
            {
                using (new WaitCursor())
                {
                    var nodesToFlag = ItemsForMassAction(true, false);

                    var customDimensions = new Dictionary<string, double> {{"Item Count", nodesToFlag.Count}};
                    Logger.RecordEvent("Flag Item(s)", metrics: customDimensions);
                    // The direction is decided once, before the loop, so every node is handled the
                    // same way.
                    var weAreFlagging = nodesToFlag.Any(i => !i.ItemViewModel.IsFlagged && i.ItemViewModel.IsFromCurrentDocument);
                    foreach (var node in nodesToFlag)
                    {
                        if (weAreFlagging)
                        {
                            if (!node.ItemViewModel.IsFlagged && node.ItemViewModel.IsFromCurrentDocument)
                            {
                                var result = await node.ItemViewModel.TryFlag();
                                if (result)
                                {
                                    node.IsFlagged = true;
                                }
                            }
                            node.IsChecked = false;
                        }
                        else
                        {
                            if (node.ItemViewModel.IsFlagged && node.ItemViewModel.IsFromCurrentDocument)
                            {
                                var result = await node.ItemViewModel.TryUnFlag();
                                if (result)
                                {
                                    node.IsFlagged = false;
                                }
                            }
                            node.IsChecked = false;
                        }
                    }

                    // Flag state can change what the filters show. After the refresh, an expanded
                    // item that is no longer visible is collapsed.
                    RefreshFilters();
                    // If the item in node is currently expanded but hidden, collapse it.
                    if (IsAnyItemExpanded && !ExpandedItemNode.Category.IsItemCurrentlyVisible(ExpandedItemNode))
                    {
                        ExpandedItemNode.IsExpanded = false;
                    }

                    CommandManager.InvalidateRequerySuggested();
                }
            }
            catch (COMException e) when (e.HResult == -2146822463)
            {
                // Error encountered when a bookmark within the document is deleted by word or another user
                return;
            }
            catch (Exception e)
            {
                Logger.RecordException(e);
            }
        }

        /// <summary>
        /// Acts as a toggle. If any visible feature is checked, every visible feature is unchecked;
        /// otherwise every visible feature is checked. Features removed by the filter are left
        /// untouched.
        /// </summary>
        private void OnCheckUncheckAllCommand()
        {
            using (new WaitCursor())
            {
                var newValue = !AnyVisibleChildrenChecked;
                foreach (FeatureNodeViewModel featureNode in FeaturesView)
                {
                    featureNode.SetIsChecked(newValue, true, false);
                }

                // The text and checked state depend on the checked items, so both are announced
                // before command states refresh.
                OnPropertyChanged(nameof(SelectedItemsText));
                OnPropertyChanged(nameof(AnyVisibleChildrenChecked));
                CommandManager.InvalidateRequerySuggested();

                Logger.RecordEvent(newValue
                    ? "EventRowAction - Check All Clicked"
                    : "EventRowAction - UnCheck All Clicked");
            }
        }

        /// <summary>
        /// Orders features from the configured menu order. A tile id at position i gets SortIndex
        /// i+1, and features still at 0 are numbered after the list in collection order. For
        /// example, with ids [A, B] and features A, B, C, the indexes are 1, 2 and 3. When an id
        /// appears twice, its later position wins.
        /// </summary>
        public void SetFeatureSort()
        {
            var menuOrder = Configuration.MenuOrder;
            if (!string.IsNullOrEmpty(menuOrder))
            {
                var tileIdsArray = TileStringToTileArray(menuOrder);
                for (int i = 0; i < tileIdsArray.Length; i++)
                {
                    foreach (var featureNode in AllFeaturesCollection)
                    {
                        if (featureNode.TileId == tileIdsArray[i])
                        {
                            featureNode.SortIndex = i + 1;
                        }
                    }
                }

                // Numbering of unlisted features continues from the length of the id list, so they
                // always sort after every listed tile.
                var indexCounter = tileIdsArray.Length;
                var missingIndexItems = AllFeaturesCollection.Where(x => x.SortIndex == 0).ToList();
                foreach (var item in missingIndexItems)
                {
                    item.SortIndex = ++indexCounter;
                }
            }
            else
            {
                // With no configured menu order, each feature keeps its own TileIndex.
                foreach (var featureNode in AllFeaturesCollection)
                {
                    featureNode.SortIndex = featureNode.TileIndex;
                }
            }

            // Re-applies both the SortIndex sort and the filter to the view.
            FeaturesView.Refresh();
        }

        /// <summary>
        /// A feature passes when no tile is selected and it is visible on the dashboard, not
        /// hidden, and not TAG, TRA or DM; or when its id equals TileIdShown. The &amp;&amp;
        /// conditions bind before ||. A passing feature is then shown only if it has children, or
        /// if there is no search and the filter is All.
        /// </summary>
        private bool FeaturesSourceOnFilter(object obj)
        {
            var returnValue = false;
            var featureNode = (FeatureNodeViewModel) obj;
            
            // Special case for when a user picks a tile to view in the returned results (obtained from the menu)
            if (TileIdShown == null && featureNode.VisibleOnDashboard && !featureNode.IsHidden && featureNode.TileId != "TAG" && featureNode.TileId != "TRA" && featureNode.TileId != "DM"
                || TileIdShown == featureNode.TileId)
            {
                // Empty features stay visible only in the unfiltered default state. For example,
                // with a non-empty search, a feature that has no matching children is removed.
                returnValue = featureNode.HaveAnyChildren ||
                              string.IsNullOrEmpty(SearchBar.SearchQuery) && CurrentShowOption == TreeFilter.All;
            }
            return returnValue;
        }

        public ICommand OpenAboutDialogCommand { get; private set; }
        public ICommand ExpandCollapseAllCommand { get; private set; }
        public ICommand CheckUncheckAllCommand { get; private set; }
        public ICommand FlagCommand { get; private set; }
        public ICommand ReviewCommand { get; private set; }
        public ICommand FixCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        public ICommand CommentCommand { get; private set; }
        public ICommand CopyCommand { get; private set; }
        public ICommand ShowToaCommand { get; }
        public ICommand InsertToaCommand { get; }
        public ICommand RemoveBookmarksCommand { get; private set; }
        public ICommand RemoveCommentsCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }

        /// <summary>
        /// Only a real change raises PropertyChanged. TryOpenTile switches this to Toa when TTOA is
        /// opened, and BuildDashboard resets it to Standard.
        /// </summary>
        public TreeFooterType FooterType
        {
            get => _footerType;

            set
            {
                if (value == _footerType) return;
                _footerType = value;
                OnPropertyChanged(nameof(FooterType));
            }
        }

        private void SearchBarOnNewSearchQuery(object sender, EventArgs eventArgs)
        {
            // After the search-driven refresh, an expanded item that no longer matches is
            // collapsed so it does not stay open while hidden.
            RefreshFilters();
            // If the item in node is currently expanded but hidden, collapse it.
            if (IsAnyItemExpanded && !ExpandedItemNode.Category.IsItemCurrentlyVisible(ExpandedItemNode))
            {
                ExpandedItemNode.IsExpanded = false;
            }
        }

        /// <summary>
        /// Lets each feature refresh its own category and item filters, then compares this view's
        /// filter verdict with the feature's current membership in the view. Only features whose
        /// visibility changed are removed and re-added, which makes the view evaluate them again.
        /// The SortIndex sort keeps the display order.
        /// </summary>
        public void RefreshFilters()
        {
            var itemsToShuffle = new List<FeatureNodeViewModel>();
            foreach (var feature in AllFeaturesCollection)
            {
                feature.RefreshFilters();

                var isVisible = FeaturesSourceOnFilter(feature);
                var viewContainsItem = FeaturesView.Contains(feature);
                if (viewContainsItem != isVisible)
                {
                    itemsToShuffle.Add(feature);
                }
            }
            // Only want to remove and then re-add items that changed their visibility state as
            // the source changed collection notification bothers the downstream view.
            foreach (var feature in itemsToShuffle)
            {
                AllFeaturesCollection.Remove(feature);
                AllFeaturesCollection.Add(feature);
            }

            // Visibility changes can alter every aggregate below, so all of them are announced
            // together and command states are re-queried.
            OnPropertyChanged(nameof(AnyFilteredResults));
            OnPropertyChanged(nameof(AnyVisibleChildrenChecked));
            OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
            OnPropertyChanged(nameof(SelectedItemsText));
            CommandManager.InvalidateRequerySuggested();
        }

        public string ProductName => Configuration.Product.ToString();

        /// <summary>
        /// Every product value except the one compared against gets the first tooltip resource.
        /// </summary>
        public string AboutToolTip => Product != SymenexProduct.ContractCompanion
            ? Resources.LitigationCompanionAboutTooltip
            : Resources.ContractCompanionAboutTooltip;

        public string UserNameInParens => "(" + UserName + ")";

        public SearchBarViewModel SearchBar { get; }

        /// <summary>
        /// Walks every feature, category and item through the full collections, ignoring filters.
        /// Nodes without a view model are skipped. The iterator is lazy, so it reflects the
        /// collections at the moment it is enumerated.
        /// </summary>
        public override IEnumerable<ItemViewModel> AllActiveItems
        {
            get
            {
                foreach (var feature in AllFeaturesCollection)
                {
                    foreach (var category in feature.AllCategoriesCollection)
                    {
                        foreach (var item in category.AllItemsCollection)
                        {
                            if (item.ItemViewModel != null)
                            {
                                yield return item.ItemViewModel;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks only through the filtered views at each level (features, categories, items), so
        /// the result matches what the tree currently shows.
        /// </summary>
        public IEnumerable<ItemNodeViewModel> AllVisibleItems
        {
            get
            {
                foreach (FeatureNodeViewModel node in FeaturesView)
                {
                    foreach (CategoryNodeViewModel category in node.CategoriesView)
                    {
                        foreach (ItemNodeViewModel item in category.ItemsView)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens AllActiveItems into their children from the current document. Items from other
        /// documents contribute nothing here.
        /// </summary>
        public override IEnumerable<SourceViewModel> AllActiveSources
        {
            get
            {
                foreach (var item in AllActiveItems)
                {
                    foreach (var child in item.ChildrenFromCurrentDocument)
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the session settings from the saved configuration, with the same defaults as the
        /// constructor. It then pushes the show option into every feature (which refreshes filters)
        /// and the item sort, and announces the affected properties.
        /// </summary>
        public override void ReloadStickySettings()
        {
            TreeSettings.CopyFrom(Configuration.TreeSettings);

            _filter = TreeSettings.TreeFilter ?? TreeFilter.All;

            _itemSortType = TreeSettings.TreeItemSortType ?? TreeItemSortType.Alphabetic;

            UpdateShowOption(); // Note: this function also calls RefreshFilters().

            UpdateItemSort();

            OnPropertyChanged(nameof(CurrentShowOption));
            OnPropertyChanged(nameof(CurrentItemSortType));
            OnPropertyChanged(nameof(AnyFilteredResults));
            OnPropertyChanged(nameof(SelectedItemsText));
            OnPropertyChanged(nameof(AnyVisibleChildrenChecked));
            OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
        }

        /// <summary>
        /// Keyed by GroupNameId. ToDictionary throws if the response contains two groups with the
        /// same id.
        /// </summary>
        public Dictionary<string, MicroEngineGroupName> GroupLookup { get; set; }

        /// <summary>
        /// Clears any single-tile view before rebuilding, so the dashboard returns to the
        /// multi-feature view with the standard footer.
        /// </summary>
        public override void BuildDashboard(IAnalysisContextWordUi context)
        {
            TileIdShown = null;
            Update(context);
            FooterType = TreeFooterType.Standard;
        }

        /// <summary>
        /// Reconciles the features with a new context. Features the context still has are updated
        /// in place; the rest are removed; new tiles get fresh nodes. Sort indexes, item sort and
        /// hidden tiles are then applied, followed by one filter refresh.
        /// </summary>
        public void Update(IAnalysisContextWordUi newContext)
        {
            var newFeatures = newContext.Features.ToList();

            // The TAG tile, or null if it is absent, becomes the tile for reports, comments and
            // fix telemetry. Those handlers use an empty title when it is null.
            _effectiveTile = newFeatures.FirstOrDefault(f => f.Id == "TAG");
            // Replaces the lookup completely on every update.
            GroupLookup = newContext.Response.Groups.ToDictionary(g => g.GroupNameId);

            var removedFeatures = new List<FeatureNodeViewModel>();

            //get the tiles we need from the first context
            foreach (var feature in AllFeaturesCollection)
            {
                // Removals are collected first because AllFeaturesCollection cannot be changed
                // while it is being enumerated.
                if (newContext.HaveFeature(feature.TileId))
                {
                    //update this feature, and also remove it from the list of new features
                    feature.Update(newContext);
                    // Removes the matched tile so that only unseen tiles remain for the creation
                    // loop. HaveFeature must agree with Features: an index of -1 would make
                    // RemoveAt throw.
                    newFeatures.RemoveAt(newFeatures.FindIndex(t => t.Id == feature.TileId));
                }
                else
                {
                    removedFeatures.Add(feature);
                }
            }

            foreach (var feature in removedFeatures)
            {
                AllFeaturesCollection.Remove(feature);
            }

            foreach (var feature in newFeatures)
            {
                // New nodes start with the current show option and item sort. Existing nodes
                // already received them through SetShowOption and SetItemSort.
                var node = new FeatureNodeViewModel(feature, newContext, _filter, _itemSortType, this);
                AllFeaturesCollection.Add(node);
            }

            SetFeatureSort();
            UpdateItemSort();

            // Must run before RefreshFilters, because the feature filter reads IsHidden.
            SetHiddenTiles();

            RefreshFilters();

            OnPropertyChanged(nameof(AnyResults));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Recomputes IsHidden for every feature on each call. When the HiddenTiles setting is
        /// empty, no feature is hidden.
        /// </summary>
        private void SetHiddenTiles()
        {
            string[] hiddenTiles = string.IsNullOrEmpty(Configuration.HiddenTiles)
                ? null
                : TileStringToTileArray(Configuration.HiddenTiles);

            foreach (var featureNode in AllFeaturesCollection)
            {
                featureNode.IsHidden = hiddenTiles != null && hiddenTiles.Contains(featureNode.TileId);
            }
        }

        public bool AnyResults => AllFeaturesCollection.Count > 0;

        /// <summary>
        /// True when at least one feature passes the view filter.
        /// </summary>
        public bool AnyFilteredResults => FeaturesView.Cast<object>().Any();

        /// <summary>
        /// Depends on the view model field only. ExpandedItemNode's setter raises this property's
        /// notification.
        /// </summary>
        public bool IsAnyItemExpanded => _expandedItemViewModel != null;

        public ItemViewModel ExpandedItemViewModel
        {
            get => _expandedItemViewModel;

            set
            {
                // Reference comparison means that assigning the same instance again raises no
                // notification.
                if (!ReferenceEquals(value, _expandedItemViewModel))
                {
                    _expandedItemViewModel = value;
                    OnPropertyChanged(nameof(ExpandedItemViewModel));
                }
            }
        }

        /// <summary>
        /// Notifies IsAnyItemExpanded from here. ExpandItem assigns the view model before the node,
        /// so the notification reflects the new state.
        /// </summary>
        public ItemNodeViewModel ExpandedItemNode
        {
            get => _expandedItemNode;
            set
            {
                if (!ReferenceEquals(value, _expandedItemNode))
                {
                    _expandedItemNode = value;
                    OnPropertyChanged(nameof(ExpandedItemNode));
                    OnPropertyChanged(nameof(IsAnyItemExpanded));
                    OnPropertyChanged(nameof(SelectedItemsText));
                }
            }
        }

        public ICollectionView ShowOptions { get; }

        /// <summary>
        /// A change is stored in the session settings, and also saved to the configuration when
        /// sticky settings are on. It is logged, pushed into every feature with filters refreshed,
        /// and any expanded item that becomes hidden is collapsed.
        /// </summary>
        public TreeFilter CurrentShowOption
        {
            get => _filter;

            set
            {
                if (value.Equals(_filter)) return;

                _filter = value;
                TreeSettings.TreeFilter = _filter;
                if (Configuration.EnableStickySettings)
                {
                    Configuration.TreeSettings.TreeFilter = _filter;
                    Configuration.Save();
                }
                // Any value other than RisksOnly is logged as Show All.
                Logger.RecordEvent(_filter == TreeFilter.RisksOnly
                    ? "Tree Dashboard - Show Risks Only"
                    : "Tree Dashboard - Show All");
                UpdateShowOption();

                // If the item in node is currently expanded but hidden, collapse it.
                if (IsAnyItemExpanded && !ExpandedItemNode.Category.IsItemCurrentlyVisible(ExpandedItemNode))
                {
                    ExpandedItemNode.IsExpanded = false;
                }

                OnPropertyChanged(nameof(CurrentShowOption));
                OnPropertyChanged(nameof(AnyFilteredResults));
                OnPropertyChanged(nameof(SelectedItemsText));
                OnPropertyChanged(nameof(AnyVisibleChildrenChecked));
                OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
            }
        }

        public ICollectionView SortOptions { get; }

        public void NotifyCheckedItemsChanged()
        {
            OnPropertyChanged(nameof(SelectedItemsText));
            OnPropertyChanged(nameof(AnyVisibleChildrenChecked));
        }

        /// <summary>
        /// Counts checked items from every document without the expanded-item fallback. One item
        /// uses the singular text, and more than one uses the template, so 3 gives the template
        /// filled with 3. With nothing checked, an expanded item gives the one-selected text;
        /// otherwise the template is filled with 0.
        /// </summary>
        public string SelectedItemsText
        {
            get
            {
                var itemsCheckedCount = ItemsForMassAction(false, false).Count;
                string itemsSelectedText;
                if (itemsCheckedCount > 0)
                {
                    itemsSelectedText = itemsCheckedCount == 1
                        ? Resources.MassActionsOneItemCheckedText
                        : string.Format(Resources.MassActionsSeveralItemsCheckedTemplate, itemsCheckedCount);
                }
                else
                {
                    itemsSelectedText = IsAnyItemExpanded
                        ? Resources.TreeViewOneItemSelectedText
                        : string.Format(Resources.MassActionsSeveralItemsCheckedTemplate, 0);
                }
                return itemsSelectedText;
            }
        }

        /// <summary>
        /// Handled like CurrentShowOption: session settings are always updated, the configuration
        /// only with sticky settings, and the change is logged. Only item sorting is re-applied,
        /// because sort order does not affect visibility.
        /// </summary>
        public TreeItemSortType CurrentItemSortType
        {
            get => _itemSortType;
            set
            {
                if (value.Equals(_itemSortType)) return;

                _itemSortType = value;
                TreeSettings.TreeItemSortType = _itemSortType;
                if (Configuration.EnableStickySettings)
                {
                    Configuration.TreeSettings.TreeItemSortType = _itemSortType;
                    Configuration.Save();
                }
                // Any value other than Alphabetic is logged as document order.
                Logger.RecordEvent(_itemSortType == TreeItemSortType.Alphabetic
                    ? "Tree Dashboard - Sort Alphabetic"
                    : "Tree Dashboard - Sort Document Order");

                UpdateItemSort();

                OnPropertyChanged(nameof(CurrentItemSortType));
            }
        }

        /// <summary>
        /// Checks only the IsExpanded flag of visible features. Expanded categories or items inside
        /// a collapsed feature do not count.
        /// </summary>
        public bool AnyVisibleChildrenExpanded
        {
            get
            {
                var expanded = false;
                foreach (FeatureNodeViewModel feature in FeaturesView)
                {
                    if (feature.IsExpanded)
                    {
                        expanded = true;
                        break;
                    }
                }
                return expanded;
            }
        }

        /// <summary>
        /// Any value other than false counts as checked. This decides the direction of
        /// check/uncheck all and whether InsertToa works from checked items.
        /// </summary>
        public bool AnyVisibleChildrenChecked
        {
            get
            {
                var anyChecked = false;
                foreach (FeatureNodeViewModel feature in FeaturesView)
                {
                    if (feature.IsChecked != false)
                    {
                        anyChecked = true;
                        break;
                    }
                }
                return anyChecked;
            }
        }

        public string MoreOptionsMenuClearFlaggedReviewedText => Configuration.Product != SymenexProduct.ReviewCompanion ? Resources.HamburgerMenuClearText : Resources.HamburgerMenuClearTextReviewOnly;

        /// <summary>
        /// Set to true while ExpandOrCollapseAll runs its loop and filter refresh, then reset to
        /// false.
        /// </summary>
        public bool IsExpandingAllItems { get; set; }

        #region Ribbon Event Handlers

        // Called from the ribbon expand / collapse all (magnifying glass) button.
        public void ExpandOrCollapseAll()
        {
            using (new WaitCursor())
            {
                var newValue = !AnyVisibleChildrenExpanded;

                IsExpandingAllItems = true;

                foreach (FeatureNodeViewModel featureNode in AllFeaturesCollection)
                {
                    if (newValue)
                    {
                        featureNode.ExpandAllChildren();
                        featureNode.IsExpanded = true; // Need to expand feature directly as it was never loaded directly and the item expanding is centralized
                    }
                    else
                    {
                        featureNode.IsExpanded = false; // Collapse the feature first, this stops the feature from expanding and
                        featureNode.CollapseAllChildren();
                    }
                }

                RefreshFilters();
                OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
                CommandManager.InvalidateRequerySuggested();

                IsExpandingAllItems = false;

                Logger.RecordEvent(newValue
                    ? "Tree Dashboard - Expand All Clicked"
                    : "Tree Dashboard - Collapse All Clicked");
            }
        }

        /// <summary>
        /// Pushes the current item sort type into every feature, whether or not it is visible.
        /// </summary>
        private void UpdateItemSort()
        {
            foreach (var featureNode in AllFeaturesCollection)
            {
                featureNode.SetItemSort(_itemSortType);
            }
        }

        /// <summary>
        /// Pushes the current show option into every feature, then refreshes so the feature-level
        /// filter sees the new child results.
        /// </summary>
        private void UpdateShowOption()
        {
            foreach (var featureNode in AllFeaturesCollection)
            {
                featureNode.SetShowOption(_filter);
            }

            RefreshFilters();
        }

        /// <summary>
        /// The about dialog's view model is built from the current configuration and shown through
        /// the shared dialog service.
        /// </summary>
        private void OpenAboutDialog()
        {
            var vm = DialogHelper.GetAboutDialogViewModel(Configuration);
            DialogService.Instance.ShowDialog(vm);
        }

        /// <summary>
        /// If a visible feature has the TTOA tile id, its help URL replaces the one passed in.
        /// Otherwise the caller's value, possibly null, goes to the task pane.
        /// </summary>
        public override void OpenHelp(RoutedEventArgs e, string helpUrl = null)
        {
            foreach (var f in FeaturesView)
            {
                var feature = f as FeatureNodeViewModel;
                if (feature != null)
                {
                    var tocToa = feature;
                    if (tocToa.TileId == "TTOA")
                    {
                        helpUrl = tocToa.TileHelpUrl;
                        break;
                    }
                }
            }

            TaskPane.OnHelpClicked(e, helpUrl);
        }

        /// <summary>
        /// Only tile ids present among the features can be opened. Opening one narrows the filter
        /// to that tile, and the footer switches to the TOA layout only for TTOA.
        /// </summary>
        protected override bool TryOpenTile(string tileId)
        {
            if (AllFeaturesCollection.Any(f => f.TileId == tileId))
            {
                TileIdShown = tileId;
                RefreshFilters();
                FooterType = TileIdShown == "TTOA" ? TreeFooterType.Toa : TreeFooterType.Standard;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans active proofing tiles for item children from the current document that contain the
        /// Word selection. Only groups mapped to an enabled markup category are considered. The
        /// category with the lowest enum value wins, and with strict &lt; the first match found
        /// keeps a tie.
        /// </summary>
        public override bool TryOpenItemFromSelection(Selection selection)
        {
            MarkupCategory highestPrecedenceCategory = MarkupCategory.None;
            // When an item is found with a higher precedence based on its MarkupCategory the following values are updated accordingly so that all related items are tracked associated with this item.
            ItemNodeViewModel finalItemNode = null;
            CategoryNodeViewModel finalCategoryNode = null;
            FeatureNodeViewModel finalFeatureNode = null;
            ItemViewModel finalItem = null;
            int finalIndex = 0;

            var categoriesToOpenFromSelection = TaskPane.GetEnabledActiveDraftingCategories();
            // Returning false here means the caller sees no item opened from this selection.
            if (categoriesToOpenFromSelection == null || categoriesToOpenFromSelection.Count == 0)
            {
                return false; // No need to search for items to select if there are either no categories or the categories are not loaded yet.
            }

            using (new WaitCursor())
            {
                foreach (var featureNode in AllFeaturesCollection)
                {
                    if (ActiveProofingTileIds.Contains(featureNode.TileId))
                    {
                        foreach (var categoryNode in featureNode.AllCategoriesCollection)
                        {
                            foreach (var itemNode in categoryNode.AllItemsCollection)
                            {
                                if (itemNode.ItemViewModel != null &&
                                    GroupIdToMarkupCategoryDictionary.TryGetValue(itemNode.ItemViewModel.GroupNameId,
                                        out var markupCategory) && categoriesToOpenFromSelection.Contains(markupCategory))
                                {
                                    var item = itemNode.ItemViewModel;
                                    int currentIndex = -1;
                                    foreach (var child in item.ChildrenFromCurrentDocument)
                                    {
                                        // Counts positions within ChildrenFromCurrentDocument, so
                                        // finalIndex is the index that Expand later receives.
                                        currentIndex++;
                                        // Lazy ranges may have no range value.
                                        if (selection.InRange(child.LazyRange.ContainingParagraphRange()))
                                        {
                                            var childRange = child.LazyRange.Range;
                                            if (selection.InRange(childRange) &&
                                                (highestPrecedenceCategory == MarkupCategory.None ||
                                                 markupCategory < highestPrecedenceCategory))
                                            {
                                                highestPrecedenceCategory = markupCategory;
                                                finalItemNode = itemNode;
                                                finalItem = item;
                                                finalIndex = currentIndex;
                                                finalCategoryNode = categoryNode;
                                                finalFeatureNode = featureNode;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (highestPrecedenceCategory != MarkupCategory.None && finalItemNode != null)
            {
                // UI changes are posted to the dispatcher and run later, so true is returned
                // before the nodes are actually expanded.
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    // Switch back to the results view
                    if (TileIdShown != null && TileIdShown != "TDT")
                    {
                        TileIdShown = null;
                        FeaturesView.Refresh();
                    }
                    finalFeatureNode.IsExpanded = true;
                    finalCategoryNode.IsExpanded = true;
                    finalItemNode.IsSelected = true;
                    finalItemNode.IsExpanded = true;
                    finalItem.Expand(finalIndex, false);
                    // Notifies listeners only after the feature, category and item nodes are
                    // expanded and selected.
                    TriggerLoadItemNodeViewModelHandler(this, new ItemNodeEventArgs(finalItemNode));
                }));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the markup category to its target tile ids and a predicate on items. Any category
        /// not listed falls back to authorities in TTOA. Children are collected from the matching
        /// items, and the HashSet removes duplicates.
        /// </summary>
        public override HashSet<SourceViewModel> GetSourcesFromCategory(MarkupCategory category,
            List<Range> documentRanges)
        {
            var sources = new HashSet<SourceViewModel>();
            var targetTileIds = new List<string>();
            Predicate<ItemViewModel> satisifiesChildCriteria;
            switch (category)
            {
                case MarkupCategory.UsedNotDefined:
                    targetTileIds.Add("TDT");
                    satisifiesChildCriteria = i => i.IsTermUsedNotDefined;
                    break;
                case MarkupCategory.DefinedNotUsed:
                    targetTileIds.Add("TDT");
                    satisifiesChildCriteria = i => i.IsTermDefinedNotUsed;
                    break;
                case MarkupCategory.InconsistentCapitalization:
                    targetTileIds.Add("TDT");
                    satisifiesChildCriteria = i => i.IsTermInconsistentCapitalization;
                    break;
                case MarkupCategory.Definition:
                    targetTileIds.Add("TD");
                    satisifiesChildCriteria = i => i.IsTermDefinition;
                    break;
                case MarkupCategory.TableOfAuthorities:
                    targetTileIds.Add("TTOA");
                    targetTileIds.Add("TR");
                    satisifiesChildCriteria = i => i.IsAuthority;
                    break;
                default:
                    targetTileIds.Add("TTOA");
                    satisifiesChildCriteria = i => i.IsAuthority;
                    break;
            }

            foreach (var feature in AllFeaturesCollection)
            {
                if (targetTileIds.Contains(feature.TileId))
                {
                    foreach (var categoryNode in feature.AllCategoriesCollection)
                    {
                        foreach (var itemNode in categoryNode.AllItemsCollection)
                        {
                            var item = itemNode.ItemViewModel;
                            // Every item node in the targeted tiles is passed to the predicate,
                            // including any whose view model is missing.
                            if (satisifiesChildCriteria(item))
                            {
                                foreach (var child in item.ChildrenFromCurrentDocument)
                                {
                                    if (documentRanges != null)
                                    {
                                        var lazyRange = child.LazyRange;
                                        var range = lazyRange.ContainingParagraphRange();
                                        // The offsets are relative to the containing paragraph.
                                        // For example, a paragraph starting at 100 with offsets 5
                                        // to 12 gives 105 to 112, which lies inside a document
                                        // range from 100 to 200 in the same story, so the child is
                                        // added.
                                        int issueStart = lazyRange.StartPoint.CharacterOffset;
                                        int issueEnd = lazyRange.EndPoint.CharacterOffset;
                                        foreach (Range documentRange in documentRanges)
                                        {
                                            if (range.StoryType == documentRange.StoryType &&
                                                range.Start + issueStart >= documentRange.Start &&
                                                range.Start + issueEnd <= documentRange.End)
                                            {
                                                sources.Add(child);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no document ranges, every child of a matching item
                                        // is included.
                                        sources.Add(child);
                                    }
                                }
                            }
                        }
                    }

                    // The search stops after the first feature whose id is in the target list. For
                    // TableOfAuthorities, whichever of TTOA or TR comes first in
                    // AllFeaturesCollection is the only one searched.
                    break;
                }
            }

            return sources;
        }

        /// 
        /// Gets the view containing the collection of features associated with this instance.
        /// 
        public ICollectionView FeaturesView { get; set; }

        #endregion

        /// <summary>
        /// Runs inside ScreenUpdating.Stop for the document, and raises the begin event first and
        /// the end event at the end of the callback. A different previously expanded node is
        /// collapsed first, so at most one item stays expanded through here.
        /// </summary>
        public void ExpandItem(ItemNodeViewModel item)
        {
            BeginExpandOrCollapse?.Invoke(this, EventArgs.Empty);
            AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(Data.DocumentObject, () =>
            {
                if (ExpandedItemNode != null && !ReferenceEquals(ExpandedItemNode, item))
                {
                    ExpandedItemNode.IsExpanded = false;
                }
        
                if (!item.ItemViewModel.IsExpanded)
                {
                    item.ItemViewModel.Expand();
                }
                
                ExpandedItemViewModel = item.ItemViewModel;
                ExpandedItemNode = item;
                // Makes the node the current item of its category's view, so the tree's current
                // position follows the expansion.
                item.Category.ItemsView.MoveCurrentTo(item);
        
                OnPropertyChanged(nameof(AnyFilteredResults));
                OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
                OnPropertyChanged(nameof(SelectedItemsText));
                CommandManager.InvalidateRequerySuggested();
                EndExpandOrCollapse?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Collapses the view model, passing keepScreenSplit through, and clears both expanded
        /// references. The same notifications and events are raised as in ExpandItem, but outside
        /// ScreenUpdating.Stop.
        /// </summary>
        public void CollapseItem(ItemNodeViewModel item, bool keepScreenSplit = false)
        {
            BeginExpandOrCollapse?.Invoke(this, EventArgs.Empty);
            item.ItemViewModel.Collapse(keepScreenSplit);
            ExpandedItemViewModel = null;
            ExpandedItemNode = null;
            
            OnPropertyChanged(nameof(AnyFilteredResults));
            OnPropertyChanged(nameof(AnyVisibleChildrenExpanded));
            OnPropertyChanged(nameof(SelectedItemsText));
            CommandManager.InvalidateRequerySuggested();
            EndExpandOrCollapse?.Invoke(this, EventArgs.Empty);
        }
        
        private AuthoritiesService AuthoritiesService => TaskPane?.AuthoritiesService;

        /// <summary>
        /// Disabled while the task pane has no authorities service. Otherwise enabled when the
        /// document has a TOA or a combined TOC/TOA.
        /// </summary>
        private bool IsShowToaEnabled()
        {
            bool result = false;
            
            if (AuthoritiesService != null)
            {
                result = AuthoritiesService.HaveToa || AuthoritiesService.HaveTocToa;
            }

            return result;
        }

        private void OnShowToa()
        {
          AuthoritiesService?.SelectToaInDocument();  
        }

        /// <summary>
        /// Enabled whenever any item is checked, or an item from the current document is expanded.
        /// Otherwise this moves the view's current item to the first feature in sort order as a
        /// side effect, and enables the command only if that feature has children.
        /// </summary>
        protected bool IsInsertToaEnabled()
        {
            var itemsToCreateToa = ItemsForMassAction(false);

            bool result = false;
            // If any items are checked or expanded there are items that can be selected. 
            if (itemsToCreateToa.Count > 0)
            {
                result = true;
            }
            else
            {
                // By default select the Quoted Authorities (Current Document) which is to first item in the list as long as it has results.
                FeaturesView.MoveCurrentToFirst();
                if (FeaturesView.CurrentItem is FeatureNodeViewModel node && node.HaveAnyChildren)
                {
                    result = true; // If there are no items then this will result in an empty TOA
                }
            }

            return result;
        }

        /// <summary>
        /// Same traversal as ItemsForMassAction, without the fallback to the expanded item.
        /// </summary>
        private List<ItemNodeViewModel> GetVisibleCheckedItems(bool currentDocumentOnly = true)
        {
            var selectedNodes = new List<ItemNodeViewModel>();
            foreach (FeatureNodeViewModel featureNode in FeaturesView)
            {
                featureNode.GetCheckedtems(selectedNodes, currentDocumentOnly);
            }

            return selectedNodes;
        }

        /// <summary>
        /// Returns at once when CheckForProtectedDocument returns false. Checked items from the
        /// current document are used if any visible feature is checked; otherwise every visible
        /// item is used. The dialog result then picks the insert location.
        /// </summary>
        protected async void OnInsertToa()
        {
            try
            {
                if (!DocumentHelper.CheckForProtectedDocument(Data.DocumentObject))
                {
                    return;
                }

                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
                }

                List<ItemNodeViewModel> itemNodes;
                string subTitleText;

                if (AnyVisibleChildrenChecked)
                {
                    itemNodes = GetVisibleCheckedItems();
                    // One checked item uses the singular resource; otherwise the count fills the
                    // template.
                    string itemsString = itemNodes.Count == 1 ? Resources.InsertToaOneItem : string.Format(Resources.InsertToaSomeItems, itemNodes.Count);
                    subTitleText = string.Format(Resources.InsertToaSomeItemsChecked, itemsString);
                }
                else 
                {
                    itemNodes = AllVisibleItems.ToList();
                    subTitleText = Resources.InsertToaNoItemsChecked;
                }

                var createVm = new InsertTableOfAuthoritiesDialogViewModel(subTitleText, Data.DocumentObject, AuthoritiesService);
                Logger.RecordEvent("Display the Create Table of Authorities Dialog");
                DialogService.Instance.ShowDialog(createVm);

                if (createVm.Result != CreateToaDialogResult.Cancel)
                {
                    var insertLocation = createVm.Result.ToInsertLocation();

                    // Only a cursor insert location is validated. Other locations go straight to
                    // creation.
                    var isBadInsertLocation = insertLocation == AuthoritiesService.InsertLocation.Cursor &&
                                              !AuthoritiesService.IsWordCursorAtValidCreateLocation();

                    if (isBadInsertLocation)
                    {
                        ShowWarningDialog(Resources.WarningMessageBadToaLocation);
                    }
                    else
                    {
                        using (new WaitCursor())
                        {
                            var items = itemNodes.Select(node => node.ItemViewModel);

                            // The selection is passed as a lazy projection and is enumerated only
                            // when the service consumes it.
                            await AuthoritiesService.CreateTableOfAuthorities(items, insertLocation,
                                createVm.SettingsViewModel);
                        }

                        // New telemetry 
                        var customDimensions = new Dictionary<string, string>()
                        {
                            {"Combine TOC/TOA", createVm.SettingsViewModel.CombineTocToa.ToString()},
                            {"Use Passim", createVm.SettingsViewModel.UsePassim.ToString()},
                            {"Divide Federal / State", createVm.SettingsViewModel.DivideFederalState.ToString()},
                            {"Preserve Formatting", createVm.SettingsViewModel.PreserveFormatting.ToString()}
                        };
                        Logger.RecordEvent("Insert a Table of Authorities into the Document",
                            properties: customDimensions);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one during the dialog or during creation, shows the
                // generic TOA error and is logged.
                ShowWarningDialog(Resources.ErrorMessageInsertTableOfAuthorities);
                Logger.RecordException(e);
            }
        }

        /// <summary>
        /// Raised by ExpandItem and CollapseItem around their work, so listeners can bracket an
        /// expansion change.
        /// </summary>
        public event EventHandler BeginExpandOrCollapse;
        public event EventHandler EndExpandOrCollapse;

        /// <summary>
        /// Public entry point for raising LoadItemNodeViewModel. It does nothing when there are no
        /// subscribers.
        /// </summary>
        public void TriggerLoadItemNodeViewModelHandler(object sender, ItemNodeEventArgs eventArgs)
        {
            LoadItemNodeViewModel?.Invoke(sender, eventArgs);
        }
    }
}
