/*
 * Keeps one dashboard tile as a tree node that owns a category node for each category the context
 * lists for its TileId. A category node is created only when it has results. Categories are built
 * lazily and shown through a view sorted by Name that hides categories with no visible items. Sort
 * and filter settings are pushed down to every category. RefreshFilters re-filters the categories
 * first and then re-checks which of them to show. Update reconciles the categories with a new
 * context, and the status aggregates the visible categories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public class FeatureNodeViewModel : ParentNodeViewModel
    {
        private TreeFilter _filter;
        private readonly CollectionViewSource _categoriesSource;
        private ObservableCollection<CategoryNodeViewModel> _allCategoriesCollection;
        

        /// <summary>
        /// Kept separately so the lazy category builder can pass the dashboard to each new category
        /// node.
        /// </summary>
        private readonly TreeDashboardViewModel _dashboard;

        #region Constructor

        public FeatureNodeViewModel(MicroEngineTile feature, IAnalysisContextWordUi context, TreeFilter filter, TreeItemSortType itemSortType, TreeDashboardViewModel dashboard)
            : base(null, context, dashboard)
        {
            _dashboard = dashboard;
            
            ItemSortType = itemSortType;
            _filter = filter;

            VisibleOnDashboard = feature.VisibleOnDashboard;
            Name = feature.Title;
            TileId = feature.Id;
            TileIndex = feature.TileIndex;
            TileHelpUrl = feature.TileHelpUrl;
            // Keys join EngineName and GroupName with nothing between them. ToDictionary throws on
            // a repeated joined key, and null Groups gives an empty lookup.
            GroupLookup = feature.Groups?.ToDictionary(g => g.EngineName + g.GroupName) ??
                          new Dictionary<string, MicroEngineGroup>();

            _categoriesSource = new CollectionViewSource {Source = AllCategoriesCollection};
            CategoriesView = _categoriesSource.View;
            // Categories are ordered by the Name property, ascending.
            CategoriesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            CategoriesView.Filter = CategoriesSourceOnFilter;
        }

        #endregion
        #region Constructor Properties

        public bool VisibleOnDashboard { get; }
        public int TileIndex { get; }
        public bool IsHidden { get; set; }
        public string TileHelpUrl { get; set; }
        public TreeItemSortType ItemSortType { get; set; }
        public int SortIndex { get; set; }

        public Dictionary<string, MicroEngineGroup> GroupLookup { get; }

        #endregion

        #region Update Properties

        protected override IList<TreeNodeViewModel> Children => CategoriesView.Cast<TreeNodeViewModel>().ToList();

        #endregion

        #region Tree Node Properties

        public override string ToString()
        {
            return $"FeatureNode: {Name}";
        }

        #endregion

        #region View Properties

        /// <summary>
        /// An expand request is ignored while no category is visible. Every real change notifies
        /// the dashboard, and it is logged unless part of an expand-all.
        /// </summary>
        public override bool IsExpanded
        {
            get { return IsExpandedInternal; }
            set
            {
                if (IsExpandedInternal != value)
                {
                    if (value && !HaveAnyChildren)
                    {
                        return;
                    }

                    if (!Dashboard.IsExpandingAllItems)
                    {
                        RequestBringIntoView = true;
                    }
                    IsExpandedInternal = value;
                    OnPropertyChanged("IsExpanded");
                    Dashboard.NotifyParentNodeExpandStateChanged();

                    if (!Dashboard.IsExpandingAllItems)
                    {
                        var eventName = $"Tile Opened - {this.Name}";
                        AddinLogger.Instance.RecordEvent(eventName, null, null);
                    }
                }
            }
        }

        public string CountAsString
        {
            get { return Count.ToString(); }
        }

        /// <summary>
        /// Sums the visible items of the visible categories. Example: visible categories showing 3
        /// and 2 items give 5.
        /// </summary>
        public int Count
        {
            get { return CategoriesView.Cast<CategoryNodeViewModel>().Sum(c => c.Count); }
        }

        public override bool HaveAnyChildren
        {
            get { return Count > 0; }
        }

        #endregion
        
        #region Helper Properties

        public string TileId { get; set; }
        
        #endregion

        #region Operations

        /// <summary>
        /// Applied to every category, including hidden ones, so a category that reappears already
        /// has the new sort.
        /// </summary>
        public void SetItemSort(TreeItemSortType itemSortType)
        {
            ItemSortType = itemSortType;
            foreach (CategoryNodeViewModel category in AllCategoriesCollection)
            {
                category.SetItemSort(ItemSortType);
            }
        }

        /// <summary>
        /// Only stores and pushes down the filter. Nothing is re-filtered until RefreshFilters.
        /// </summary>
        public void SetShowOption(TreeFilter filter)
        {
            _filter = filter;
            foreach (var category in AllCategoriesCollection)
            {
                category.SetShowOption(_filter);
            }
        }

        /// <summary>
        /// Each category refreshes first, so its HaveAnyChildren reflects the new filter before
        /// CategoriesSourceOnFilter checks it.
        /// </summary>
        public void RefreshFilters()
        {
            var categoriesToRemove = new List<CategoryNodeViewModel>();
            foreach (var category in AllCategoriesCollection)
            {
                category.RefreshFilters();
                bool showCategory = CategoriesSourceOnFilter(category);
                if (CategoriesView.Contains(category) != showCategory)
                {
                    categoriesToRemove.Add(category);
                }
            }

            // Removing and re-adding a category makes the view apply the filter to it again. The
            // Name sort keeps the displayed order.
            foreach (var category in categoriesToRemove)
            {
                AllCategoriesCollection.Remove(category);
                AllCategoriesCollection.Add(category);
            }

            UpdateStatus();
            VerifyCheckState();
            OnPropertyChanged("CountAsString");
        }
        
        #endregion

        #region Properties for use with filterering

        public ICollectionView CategoriesView { get; set; }

        public bool AnyChildrenExpanded => AllCategoriesCollection.Any(c => c.AnyChildrenExpanded);

        #endregion


        #region Producer/Mutator Methods

        /// <summary>
        /// Built on first access from Context. A category whose results come back empty gets no
        /// node.
        /// </summary>
        public ObservableCollection<CategoryNodeViewModel> AllCategoriesCollection
        {
            get
            {
                if (_allCategoriesCollection == null)
                {
                    _allCategoriesCollection = new ObservableCollection<CategoryNodeViewModel>();
                    foreach (var category in Context.CategoriesForFeature(TileId))
                    {
                        var results = ApiResultsFromContext(Context, category);
                        if (results.Count > 0)
                        {
                            _allCategoriesCollection.Add(new CategoryNodeViewModel(results, this, Context, _filter, ItemSortType, _dashboard)
                            {
                                Name = category
                            });
                        }
                    }
                }
                
                return _allCategoriesCollection;
            }
        }

        /// <summary>
        /// Starts from every category name in the new context. Names handled by existing nodes are
        /// struck out, and what remains becomes new nodes.
        /// </summary>
        public void Update(IAnalysisContextWordUi newContext)
        {
            var categoriesToAdd = new HashSet<string>(newContext.CategoriesForFeature(TileId));
            
            var categoriesToRemove = new List<CategoryNodeViewModel>();
            foreach (var category in AllCategoriesCollection)
            {
                if (newContext.HaveCategory(TileId, category.Name))
                {
                    var results = ApiResultsFromContext(newContext, category.Name);
                    category.Update(results, newContext);
                    // A category still listed by the context can end up with no items after Update
                    // and is then dropped.
                    if (category.UnfilteredCount == 0)
                    {
                        categoriesToRemove.Add(category);
                    }
                    categoriesToAdd.Remove(category.Name);

                }
                else
                {
                    // The items are cleared first so an expanded item in a vanished category is
                    // collapsed through RemoveItems.
                    category.RemoveAllItems();
                    categoriesToRemove.Add(category);
                }
            }

            foreach (var category in categoriesToRemove)
            {
                AllCategoriesCollection.Remove(category);
            }
            
            // As in the lazy builder, a new name only becomes a node if it has results.
            foreach (var category in categoriesToAdd)
            {
                var results = ApiResultsFromContext(newContext, category);
                if (results.Count > 0)
                {
                    AllCategoriesCollection.Add(new CategoryNodeViewModel(results, this, newContext, _filter, ItemSortType, _dashboard)
                    {
                        Name = category
                    });
                }
            }
            
            // Context is replaced before the status is recalculated from the updated categories.
            Context = newContext;
            UpdateStatus();
            OnPropertyChanged("CountAsString");
        }

        public void ExpandAllChildren()
        {
            foreach (var item in AllCategoriesCollection)
            {
                item.IsExpanded = true;
            }
        }

        public void CollapseAllChildren()
        {
            foreach (var item in AllCategoriesCollection)
            {
                item.IsExpanded = false;
            }
        }

        #endregion

        #region Update Status Methods

        /// <summary>
        /// The isInitialUpdate argument is not used here. The status always comes from the visible
        /// categories, and the reviewed state is passed as false.
        /// </summary>
        public override void UpdateStatus(bool isInitialUpdate = false)
        {
            if (CategoriesView == null) return;
            bool isFixed = true;
            bool isFlag = false;
            bool showErrorIcon = false;
            bool showWarningIcon = false;

            foreach (CategoryNodeViewModel category in CategoriesView)
            {
                if (!category.ItemStatus.IsFixed)
                {
                    isFixed = false;
                }

                if (category.ItemStatus.IsFlagged)
                {
                    isFlag = true;
                }

                if (category.ItemStatus.ShowErrorIcon)
                {
                    showErrorIcon = true;
                }

                if (category.ItemStatus.ShowWarningIcon)
                {
                    showWarningIcon = true;
                }
            }

            SetItemStatus(AllCategoriesCollection.Count, isFixed, false, isFlag, showErrorIcon, showWarningIcon);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A category is shown only while its filtered view holds at least one item.
        /// </summary>
        private bool CategoriesSourceOnFilter(object obj)
        {
            return ((CategoryNodeViewModel)obj).HaveAnyChildren;
        }

        private List<Result> ApiResultsFromContext(IAnalysisContextWordUi context, string category)
        {
            var results = context.ApiResultsForCategory(TileId, category);

            // For the tile with this id, only results with Severity.None are kept.
            if(TileId == "TTOA")
                results = results.Where(r => r.Severity == Severity.None).ToList();

            return results;
        }

        #endregion

    }
}
