/*
 * Keeps one category of analysis results as a tree node and holds an item node for each result,
 * shown through a sorted, filtered WPF collection view. Item nodes are built lazily from the raw
 * results on first access to AllItemsCollection. The view hides items that fail the risks-only
 * filter or the dashboard search bar, and RefreshFilters brings that visibility up to date. Update
 * reconciles the item nodes with a new result list by title and source position. The category's
 * status comes either from the raw results (first update) or from the visible item nodes
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public class CategoryNodeViewModel : ParentNodeViewModel
    {
        /// <summary>
        /// Results this node was last built or updated from. They feed the lazy item creation and
        /// the initial status calculation, and Update replaces them.
        /// </summary>
        private List<Result> _rawResults;
        /// <summary>
        /// Stays null until AllItemsCollection is first read, which fills it from _rawResults.
        /// </summary>
        private ObservableCollection<ItemNodeViewModel> _allItemsCollection;
        private readonly CollectionViewSource _itemsSource;
        private TreeFilter _filter;

        #region Constructor

        public CategoryNodeViewModel(List<Result> rawResults, FeatureNodeViewModel feature, Api.IAnalysisContextWordUi context,
            TreeFilter filter, TreeItemSortType itemSortType, TreeDashboardViewModel dashboard)
            : base(feature, context, dashboard)
        {
            _rawResults = rawResults;
            Filter = filter;
            
            // Reading AllItemsCollection here creates the item nodes from _rawResults, so
            // _rawResults must be assigned before this line.
            _itemsSource = new CollectionViewSource {Source = AllItemsCollection};
            ItemsView = _itemsSource.View;
            Feature = feature;
            // The sort is applied before the filter is attached. Both act on the same view, so the
            // view's contents end up both sorted and filtered.
            SetItemSort(itemSortType);
            ItemsView.Filter = ItemsSourceOnFilter;
        }

        #endregion

        #region Tree Node Properties

        public override string ToString()
        {
            return $"CategoryNode: {Name}";
        }

        #endregion

        #region Update Properties

        public FeatureNodeViewModel Feature { get; }
        
        /// <summary>
        /// A fresh snapshot of the view, so it holds only the items that pass the filter, in the
        /// current sort order.
        /// </summary>
        protected override IList<TreeNodeViewModel> Children
        {
            get { return ItemsView.Cast<TreeNodeViewModel>().ToList(); }
        }

        public ICollectionView ItemsView { get; }

        #endregion

        #region View Properties

        public string CountAsString
        {
            get { return Count.ToString(); }
        }

        /// <summary>
        /// Counts only what the view currently shows. Example: with 10 items, 4 of them risks, and
        /// the RisksOnly filter, Count is 4 while UnfilteredCount stays 10.
        /// </summary>
        public int Count
        {
            get { return ItemsView.Cast<object>().Count(); }
        }

        public int UnfilteredCount
        {
            get { return AllItemsCollection.Count; }
        }

        public override bool HaveAnyChildren
        {
            get { return Count > 0; }
        }

        public override bool IsExpanded
        {
            get { return IsExpandedInternal; }
            // A collapse also collapses the dashboard's expanded item if that item belongs to this
            // category. An expand outside an expand-all asks for the node to be scrolled into
            // view. The open event is logged only when the change is not part of an expand-all.
            set
            {
                if (IsExpandedInternal != value)
                {
                    IsExpandedInternal = value;
                    if (IsExpandedInternal && !Dashboard.IsExpandingAllItems)
                    {
                        RequestBringIntoView = true;
                    }
                    else if (!IsExpandedInternal && 
                        Dashboard.ExpandedItemNode != null && 
                        Dashboard.ExpandedItemNode.Category == this)
                    {
                        Dashboard.ExpandedItemNode.IsExpanded = false;
                    }

                    OnPropertyChanged("IsExpanded");

                    if (!Dashboard.IsExpandingAllItems)
                    {
                        var eventName = $"Category Opened - {this.Name}";
                        Loggers.AddinLogger.Instance.RecordEvent(eventName, null, null);
                    }
                }
            }
        }

        #endregion

        #region Data Update Methods

        /// <summary>
        /// The first update reads the raw results because the item nodes may not have a status of
        /// their own yet. Later updates aggregate the visible item nodes.
        /// </summary>
        public override void UpdateStatus(bool isInitialUpdate = false)
        {
            if (isInitialUpdate)
            {
                CalculateStatusFromRawResults();
            }
            else
            {
                CalculateStatusFromChildren();
            }
        }

        #endregion
        
        #region Filter Properties
        
        public TreeFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                OnPropertyChanged("Filter");
            }
        }

        /// <summary>
        /// Looks at every item, including ones the filter hides.
        /// </summary>
        public bool AnyChildrenExpanded => AllItemsCollection.Any(i => i.IsExpanded);

        #endregion

        #region Producer/Mutator Methods
        public ObservableCollection<ItemNodeViewModel> AllItemsCollection
        {
            get
            {
                if (_allItemsCollection == null)
                {
                    _allItemsCollection = new ObservableCollection<ItemNodeViewModel>();
                    foreach (var result in _rawResults)
                    {
                        _allItemsCollection.Add(new ItemNodeViewModel(result, this, Context, Dashboard));
                    }
                }
                return _allItemsCollection;
            }
        }

        /// <summary>
        /// CustomSort replaces any SortDescriptions. DeferRefresh makes the clear and the comparer
        /// swap produce a single refresh. The cast relies on a CollectionViewSource over an
        /// ObservableCollection producing a ListCollectionView.
        /// </summary>
        public void SetItemSort(TreeItemSortType itemSortType)
        {
            var comparer = new ItemNodeViewModelComparer(itemSortType);
            using (ItemsView.DeferRefresh())
            {
                ItemsView.SortDescriptions.Clear();
                ((ListCollectionView) ItemsView).CustomSort = comparer;
            }
        }

        /// <summary>
        /// Only stores the filter. The view does not re-evaluate visibility until RefreshFilters
        /// runs.
        /// </summary>
        public void SetShowOption(TreeFilter filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// Collects the items whose current visibility in the view differs from what the filter now
        /// decides, without refreshing the whole view.
        /// </summary>
        public void RefreshFilters()
        {
            var itemsToMove = new List<ItemNodeViewModel>();
            foreach (var itemNode in AllItemsCollection)
            {
                bool showItem = ItemsSourceOnFilter(itemNode);
                if (ItemsView.Contains(itemNode) != showItem)
                {
                    itemsToMove.Add(itemNode);
                }
            }

            // Removing and re-adding an item makes the view run the filter on it again. The item
            // moves to the end of the source collection, but the view still orders it by the
            // custom sort.
            foreach (var itemNode in itemsToMove)
            {
                AllItemsCollection.Remove(itemNode);
                AllItemsCollection.Add(itemNode);
            }

            UpdateStatus();
            VerifyCheckState();
            OnPropertyChanged("CountAsString");
        }

        /// <summary>
        /// Groups the new results by title: a key holds a single Result, or a List&lt;Result&gt;
        /// once the title repeats. Example: titles A, B, A give A → [r1, r3] and B → r2.
        /// </summary>
        public void Update(List<Result> results, Api.IAnalysisContextWordUi context)
        {
            var groupedResults = new Dictionary<string, object>();
            foreach (var result in results)
            {
                object outVal;
                if (groupedResults.TryGetValue(result.Title, out outVal))
                {
                    if (outVal is Result)
                    {
                        var xresult = new List<Result>();
                        xresult.Add((Result)outVal);
                        xresult.Add(result);
                        groupedResults[result.Title] = xresult;
                    }
                    else
                    {
                        ((List<Result>) outVal).Add(result);
                    }
                }
                else
                {
                    groupedResults[result.Title] = result;
                }
            }

            List<ItemNodeViewModel> itemsToRemove = new List<ItemNodeViewModel>();
            // Starts true if any item is expanded. It turns false once a surviving, still-expanded
            // item reports that its screen is still split. Only if it stays true are the
            // document's split and highlight cleared.
            bool splitScreenRemoved = AllItemsCollection.Any(itemNode => itemNode.IsExpanded);
            foreach (var itemNode in AllItemsCollection)
            {
                bool wasExpanded = itemNode.IsExpanded;
                object groupedResult;
                if (groupedResults.TryGetValue(itemNode.Title, out groupedResult))
                {
                    bool itemExists = false;
                    var resultValue = groupedResult as Result;
                    if (resultValue != null)
                    {
                        itemNode.Update(resultValue, context);
                        // The key is removed once used, so a second existing node with the same
                        // title finds no entry and is removed.
                        groupedResults.Remove(itemNode.Title);
                        itemExists = true;
                    }
                    else
                    {
                        // With several results under one title, the node is matched by shared
                        // source start point. The matched result leaves the list, and any results
                        // left in it become new nodes below.
                        resultValue = FindMatch(itemNode.Result, (List<Result>)groupedResult, context.AllDocumentTokens);
                        if (resultValue != null)
                        {
                            itemNode.Update(resultValue, context);
                            ((List<Result>)groupedResult).Remove(resultValue);
                            itemExists = true;
                        }
                        else
                        {
                            itemsToRemove.Add(itemNode);
                            continue;
                        }
                    }

                    if (itemExists && splitScreenRemoved && wasExpanded && itemNode.IsExpanded)
                    {
                        splitScreenRemoved = !itemNode.ItemViewModel.IsScreenSplitted(itemNode.ItemViewModel.SelectedChildIndex);
                    }
                }
                else
                {
                    itemsToRemove.Add(itemNode);
                }
            }

            if (splitScreenRemoved)
            {
                Dashboard.Data.DocumentObject.RemoveScreenSplit();
                Dashboard.Data.DocumentObject.RemoveHighlight();
            }

            // Removal happens after the loop, so the collection is not changed while it is being
            // enumerated.
            RemoveItems(itemsToRemove);

            // Whatever is still in the grouping matched no existing node and becomes a new item
            // node.
            foreach (var i in groupedResults)
            {
                if (i.Value is Result)
                {
                    AllItemsCollection.Add(new ItemNodeViewModel((Result)i.Value, this, context, Dashboard));
                }
                else
                {
                    foreach (var r in (List<Result>) i.Value)
                    {
                        AllItemsCollection.Add(new ItemNodeViewModel(r, this, context, Dashboard));
                    }
                }
            }
            
            UpdateStatus();
            // _rawResults and Context are replaced only after matching, so FindMatch above still
            // resolved the old results through the node's existing tokens.
            _rawResults = results;
            Context = context;
            OnPropertyChanged("CountAsString");
        }

        public void RemoveAllItems()
        {
            var itemsToRemove = AllItemsCollection.ToList();
            RemoveItems(itemsToRemove);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The dashboard's expanded item is collapsed before it leaves the collection, so the
        /// dashboard isn't left with an expanded node that is no longer in the tree.
        /// </summary>
        private void RemoveItems(List<ItemNodeViewModel> items)
        {
            foreach (var item in items)
            {
                if (Dashboard.IsAnyItemExpanded && item == Dashboard.ExpandedItemNode)
                {
                    Dashboard.ExpandedItemNode.IsExpanded = false;
                }
                AllItemsCollection.Remove(item);
            }
        }

        /// <summary>
        /// Resolves the first token of each source of the old result through AllDocumentTokens, and
        /// each candidate's through the new token map. It returns the first candidate sharing any
        /// start point, or null if none does. A token id missing from either map makes the
        /// dictionary lookup throw.
        /// </summary>
        public Result FindMatch(Result result, List<Result> searchList, Dictionary<int, Token> newAllDocumentTokens)
        {
            Result matchedResult = null;
            var resultDocumentPoints = new System.Collections.Generic.HashSet<DocumentPoint>(result.Sources.Select(s => AllDocumentTokens[s.TokenIds[0].Id].GetStartPoint()));
            foreach (var newResult in searchList)
            {
                if (newResult.Sources.Select(s => newAllDocumentTokens[s.TokenIds[0].Id].GetStartPoint()).Any(documentPoint => resultDocumentPoints.Contains(documentPoint)))
                {
                    matchedResult = newResult;
                    break;
                }
            }
            return matchedResult;
        }

        /// <summary>
        /// Honours the RisksOnly filter but not the search bar. Example: with one reviewed and one
        /// unreviewed flagged result, isFixed becomes false and isFlag true.
        /// </summary>
        private void CalculateStatusFromRawResults()
        {
            bool isFixed = true;
            bool isFlag = false;
            bool showErrorIcon = false;
            bool showWarningIcon = false;
            foreach (var result in _rawResults)
            {
                if (Filter != TreeFilter.RisksOnly || result.IsRisk)
                {
                    // A result counts as reviewed if either the FirstReviewed or the LaterReviewed
                    // bit is set.
                    bool isReviewed = ((result.GuiState & (EGuiState.FirstReviewed | EGuiState.LaterReviewed)) > 0);
                    if (!isReviewed)
                    {
                        isFixed = false;
                    }

                    if ((result.GuiState & EGuiState.Flagged) > 0 && !isReviewed)
                    {
                        isFlag = true;
                    }

                    if (result.Severity == Severity.High)
                    {
                        showErrorIcon = true;
                    }

                    if (result.Severity == Severity.Medium)
                    {
                        showWarningIcon = true;
                    }
                }
            }
            SetItemStatus(AllItemsCollection.Count, false, isFixed, isFlag, showErrorIcon, showWarningIcon);
        }

        /// <summary>
        /// Aggregates only the items the view shows, so hidden items do not affect the icons or the
        /// fixed and reviewed flags.
        /// </summary>
        private void CalculateStatusFromChildren()
        {
            // Covers any call made before the constructor assigns ItemsView.
            if (ItemsView == null) return;

            bool isFixed = true;
            bool isReviewed = true;
            bool isFlag = false;
            bool showErrorIcon = false;
            bool showWarningIcon = false;

            foreach (ItemNodeViewModel itemNode in ItemsView)
            {
                if (!itemNode.IsReviewed)
                {
                    isReviewed = false;
                }

                if (!itemNode.IsFixed)
                {
                    isFixed = false;
                }

                if (itemNode.ItemStatus.IsFlagged && !itemNode.IsReviewed)
                {
                    isFlag = true;
                }

                if (itemNode.ItemStatus.ShowErrorIcon)
                {
                    showErrorIcon = true;
                }

                if (itemNode.ItemStatus.ShowWarningIcon)
                {
                    showWarningIcon = true;
                }
            }
            // The count passed here is the unfiltered item count, even though the flags come from
            // the visible items only.
            SetItemStatus(AllItemsCollection.Count, isFixed, isReviewed, isFlag, showErrorIcon, showWarningIcon);
        }

        /// <summary>
        /// Reports what the filter would decide for this item now, which can differ from the view
        /// until RefreshFilters runs.
        /// </summary>
        public bool IsItemCurrentlyVisible(ItemNodeViewModel item)
        {
            return ItemsSourceOnFilter(item);
        }

        /// <summary>
        /// An item is visible when it passes the risks-only check (or that filter is off) and the
        /// dashboard search bar accepts it.
        /// </summary>
        private bool ItemsSourceOnFilter(object obj)
        {
            var itemNode = (ItemNodeViewModel) obj;
            return (Filter != TreeFilter.RisksOnly || itemNode.IsRisk) &&
                Dashboard.SearchBar.Accept(itemNode);
        }
        #endregion
    }
}
