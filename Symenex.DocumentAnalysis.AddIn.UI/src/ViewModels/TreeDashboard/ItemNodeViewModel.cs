/*
 * Represents one analysis result as a leaf in the dashboard tree, along with a comparer that
 * orders such leaves and a small status model that parent nodes also use. The leaf builds its
 * detail view model, its status and its document position from the result and the analysis context
 * on first read, and caches each one until Update replaces the result. Changes to reviewed, fixed
 * or flagged state go upward through UpdateParentStatus, so the category and the feature recompute
 * their summaries. Expanding and collapsing go through the dashboard, while Refresh and SyncState
 * copy state back from the detail view model after the user acts on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public class ItemNodeViewModel : TreeNodeViewModel, ISearchableItem, IResultItemContainer
    {
        /// <inheritdoc />
        public ItemNodeViewModel(Result result, CategoryNodeViewModel category, Api.IAnalysisContextWordUi context, TreeDashboardViewModel dashboard, bool trackedChangesOnly = false)
            : base(category, context, dashboard)
        {
            Result = result;
            this.Title = Result.Title.RemoveLineBreaks();
            this.Category = category;
            _trackedChangesOnly = trackedChangesOnly;
            // An item counts as reviewed when either review bit is set in the result's GUI state;
            // Update repeats the same test for collapsed nodes.
            IsReviewed = ((Result.GuiState & EGuiState.FirstReviewed) > 0) || ((Result.GuiState & EGuiState.LaterReviewed) > 0);
            ItemViewModel = null;
        }

        public String Title { get; set; }

        /// <summary>
        /// This is the title with quotes and hyphens normalized, and AcceptsSearchQuery matches the
        /// query against it.
        /// </summary>
        private String TitleForSearch
        {
            get { return Title.NormalizeQuotesAndHyphens(); }
        }

        public bool IsTitleWordMl => Result.IsTitleWordML;

        private ItemStatusViewModel _itemStatus;
        /// <summary>
        /// Built on first read from the state and severity that the context reports for this result
        /// under the feature's name. Update discards it, so the next read recomputes it, and this
        /// node's IsFixed and IsFlagged read and write through it.
        /// </summary>
        public ItemStatusViewModel ItemStatus
        {
            get
            {
                if (_itemStatus == null)
                {
                    EGuiState state;
                    Severity severity;
                    Context.GetResultState(Category.Feature.Name, Result, out state, out severity);
                    _itemStatus = new ItemStatusViewModel
                    {
                        IsFlagged = (state & EGuiState.Flagged) > 0,
                        IsFromRelatedDocument = (state & EGuiState.InDocLevelOnly) > 0,
                        Severity = severity,
                        IsFixed = (state & EGuiState.Fixed) > 0
                    };
                }
                return _itemStatus;
            }
        }

        public bool IsRisk
        {
            // Uses the result's own severity rather than the state-derived severity in ItemStatus,
            // so flagging alone also makes an item a risk.
            get { return  Result.Severity == Severity.Risk || IsFlagged; }
        }

        public CategoryNodeViewModel Category { get; }
        private readonly bool _trackedChangesOnly;

        private ItemViewModel _itemViewModel;

        public ItemViewModel ItemViewModel
        {
            get
            {
                if (_itemViewModel == null)
                {
                    // The lookup key is the engine name followed by the group name, so engine "A"
                    // with group "B" looks up "AB".
                    var engineGroup = Category.Feature.GroupLookup[Result.EngineName + Result.GroupName];
                    _itemViewModel = Context.ItemForApiResult(Result, this, Dashboard, engineGroup, Category.Feature.Name);
                }
                return _itemViewModel;
            }
            private set
            {
                _itemViewModel = value;
                OnPropertyChanged("ItemViewModel");
            }
        }


        public Result Result { get; private set; }

        /// <inheritdoc />
        protected override bool IsLeafNode
        {
            get { return true; }
        }

        /// <summary>
        /// A null value is still passed to the base, but it leaves the detail view model's
        /// selection unchanged.
        /// </summary>
        public override void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            base.SetIsChecked(value, updateChildren, updateParent);
            if (value.HasValue)
            {
                ItemViewModel.IsSelected = value.Value;
            }
        }

        private bool _isExpanded;
        /// <summary>
        /// Opening asks the dashboard to expand this item and then raises SelectedItemChanged with
        /// the detail view model, building that model if needed. Closing asks the dashboard to
        /// collapse without keeping the split, and setting the current value again does nothing.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    if (_isExpanded)
                    {
                        Dashboard.ExpandItem(this);
                        if (SelectedItemChanged != null)
                        {
                            SelectedItemChanged(this, new ItemChangedEventArgs(ItemViewModel));
                        }
                    }
                    else
                    {
                        Dashboard.CollapseItem(this, false);
                    }
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// The event that indicates the item is being selected from the dashboard tree.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs> SelectedItemChanged;

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _isReviewed;
        public bool IsReviewed
        {
            get
            {
                return _isReviewed;
            }
            set
            {
                if (_isReviewed != value)
                {
                    _isReviewed = value;
                    OnPropertyChanged("IsReviewed");
                    // Reviewed state feeds the parent summaries, so the category and the feature
                    // are recomputed on every real change.
                    UpdateParentStatus();
                }
            }
        }

        public bool IsFixed
        {
            get { return ItemStatus.IsFixed; }
            set
            {
                if (ItemStatus.IsFixed != value)
                {
                    ItemStatus.IsFixed = value;
                    UpdateParentStatus();
                }
            }
        }

        public bool IsFlagged
        {
            get {return ItemStatus.IsFlagged;}
            set
            {
                if(ItemStatus.IsFlagged != value)
                {
                    ItemStatus.IsFlagged = value;
                    UpdateParentStatus();
                }
            }
        }

        public bool HaveAnyChildren
        {
            get { return false; }
        }

        public override string ToString()
        {
            return "ItemNode: " + Title;
        }

        /// <summary>
        /// Collapses through the dashboard with the split kept, then writes the backing field
        /// directly so the IsExpanded setter does not issue a second, non-split collapse.
        /// </summary>
        public void CollapseKeepSplit()
        {
            Dashboard.CollapseItem(this, true);
            _isExpanded = false;
            OnPropertyChanged("IsExpanded");
        }

        /// <summary>
        /// Updates the category first and then its feature; each step is skipped when the reference
        /// is null.
        /// </summary>
        public void UpdateParentStatus()
        {
            Category?.UpdateStatus();
            Category?.Feature?.UpdateStatus();
        }

        private DocumentPoint _documentPoint;

        /// <summary>
        /// Takes the start point of the first non-anchor source, or the first anchor source when no
        /// non-anchor source qualifies. Only sources whose first token has document id 0 count, and
        /// in tracked-changes-only mode a non-anchor source must also touch a revision. Sources
        /// [anchor A, plain B, plain C] give B's start, and [anchor A, anchor D] give A's. The
        /// result is null when nothing qualifies and stays cached until Update.
        /// </summary>
        public DocumentPoint DocumentPoint
        {
            get
            {
                if (_documentPoint == null)
                {
                    DocumentPoint point = null;

                    foreach (var source in Result.Sources)
                    {
                        var tokens = Context.AllDocumentTokens;
                        if (source.TokenIds[0].DocumentId == 0)
                        {
                            if(!_trackedChangesOnly || source.Anchor || Context.IsAnyTokenInARevision(source))
                            { 
                                if (source.Anchor)
                                {
                                    if (point == null)
                                    {
                                        point = tokens[source.TokenIds[0].Id].GetStartPoint();
                                    }
                                }
                                else
                                {
                                    point = tokens[source.TokenIds[0].Id].GetStartPoint();
                                    break;
                                }
                            }
                        }
                    }
                    _documentPoint = point;
                }
                return _documentPoint;
            }
        }

        public async Task NotifySourcesChanged(ItemViewModel item, SourceViewModel source, EUserAction action)
        {
        }

        public bool IsProcessing
        {
            // Checks every item in the category through the backing field, so items whose detail
            // view model was never built are skipped rather than created.
            get { return Category.ItemsView.Cast<ItemNodeViewModel>().Any(i => i._itemViewModel != null && i._itemViewModel.IsProcessing); }
        }

        public SymenexProduct Product
        {
            get { return Dashboard.Configuration.Product; }
        }

        private String _featureNameForTelemetry;

        public String FeatureNameForTelemetry
        {
            get { return _featureNameForTelemetry ?? (_featureNameForTelemetry = Category.Feature.Name.CleanForTelemetry()); }
        }

        public ObservableCollection<ItemViewModel> ItemsCollection
        {
            get { return null; }
        }

        protected override IList<TreeNodeViewModel> Children
        {
            get { return null; }
        }

        /// <summary>
        /// For an expanded item, the detail view model is rebuilt from the new result with the
        /// passed context, the dashboard is pointed at it, and it is re-expanded at the
        /// carried-over source index; reviewed state then follows its hidden flag. A collapsed item
        /// takes reviewed state from the result's review bits and drops its view model, so the next
        /// read rebuilds it.
        /// </summary>
        internal void Update(Result result, Api.IAnalysisContextWordUi context)
        {
            Result = result;
            if (IsExpanded)
            {
                var engineGroup = Category.Feature.GroupLookup[Result.EngineName + Result.GroupName];
                var updatedItemVM = context.ItemForApiResult(Result, this, Dashboard, engineGroup, Category.Feature.Name);
                // This must run before the setter below replaces the old view model, because the
                // calculation needs both the old and the new one.
                int newIndex = ItemViewModel.GetNewSourceIndex(updatedItemVM, ItemViewModel);
                ItemViewModel = updatedItemVM;
                Dashboard.ExpandedItemViewModel = updatedItemVM;
                IsReviewed = updatedItemVM.IsHidden;

                updatedItemVM.Expand(newIndex, true);
            }
            else
            {
                IsReviewed = ((result.GuiState & EGuiState.FirstReviewed) > 0) || ((result.GuiState & EGuiState.LaterReviewed) > 0);
                ItemViewModel = null;
            }
            // Position and status were derived from the old result, so both caches are cleared.
            // Context is replaced only here because the expanded branch already used the new
            // context directly.
            _documentPoint = null;
            Context = context;
            _itemStatus = null;
            OnPropertyChanged("ItemStatus");
        }

        /// <inheritdoc />
        public bool AcceptsSearchQuery(string query)
        {
            // A null or empty query matches every item; otherwise the normalized title must
            // contain the query.
            if (string.IsNullOrEmpty(query)) return true;

            if (TitleForSearch.ContainsIgnoringCase(query)) return true;

            return false;
        }

        /// <inheritdoc />
        public void Refresh(RefreshCause cause = RefreshCause.NeedFullRefresh)
        {
            if (cause == RefreshCause.ItemFixed)
            {
                IsFixed = ItemViewModel.IsFixed;
            }
            else if (cause == RefreshCause.ItemFlagged)
            {
                IsFlagged = ItemViewModel.IsFlagged;
            }
        }

        /// <inheritdoc />
        public void SyncState()
        {
            // The fixed, flagged and reviewed setters ignore unchanged values, so only real
            // changes trigger parent updates; reviewed follows the view model's hidden flag.
            IsChecked = ItemViewModel.IsSelected;
            IsFixed = ItemViewModel.IsFixed;
            IsFlagged = ItemViewModel.IsFlagged;
            IsReviewed = ItemViewModel.IsHidden;
        }

        /// <inheritdoc />
        public void NotifyItemVisibilityMayChange(ItemViewModel itemViewModel)
        {
        }
    }

    /// <summary>
    /// Orders unreviewed items before reviewed ones, then by title for alphabetic sorting or by
    /// document position for document sorting. Any other sort type leaves items with equal review
    /// state equal, and a null node sorts first.
    /// </summary>
    public class ItemNodeViewModelComparer : IComparer, IComparer<ItemNodeViewModel>
    {
        public TreeItemSortType ItemSortType { get; }

        public ItemNodeViewModelComparer(TreeItemSortType itemSortType)
        {
            ItemSortType = itemSortType;
        }

        public int Compare(ItemNodeViewModel x, ItemNodeViewModel y)
        {
            int result = 0;
            // Can be null only when comapared to second on top-level (CategoryNodeViewModel)
            if(x == null || y == null)
            {
                // A null x comes first; when both are null, x still counts as smaller.
                result = (x == null) ? -1 : 1;
            }
            else if(x.IsReviewed && !y.IsReviewed)
            {
                result = 1;
            }
            else if(!x.IsReviewed && y.IsReviewed)
            {
                result = -1;
            }
            else
            {
                if(ItemSortType == TreeItemSortType.Alphabetic)
                {
                    result = string.Compare(x.Title, y.Title, StringComparison.CurrentCultureIgnoreCase);
                }
                else if(ItemSortType == TreeItemSortType.Document)
                {
                    // DocumentPoint can be null when no source qualifies; such items sort after
                    // those that have a position.
                    var xPoint = x.DocumentPoint;
                    var yPoint = y.DocumentPoint;
                    if (xPoint == null || yPoint == null)
                    {
                        // Both missing gives 0, only x missing gives 1, and only y missing gives
                        // -1.
                        result = (xPoint == null) ? ((yPoint == null) ? 0 : 1) : -1;
                    }
                    else
                    {
                        result = xPoint.CompareTo(yPoint);
                    }
                }
            }
            return result;
        }

        public int Compare(object x, object y)
        {
            var xNode = x as ItemNodeViewModel;
            var yNode = y as ItemNodeViewModel;
            // When both arguments are non-null, an object that is not an item node becomes null in
            // the typed comparison, which sorts it first.
            return (x != null && y != null) ? Compare(xNode, yNode) : ((xNode == null) ? -1 : 1);
        }
    }
    /// <summary>
    /// The status shown for a node: a severity plus fixed, flagged and related-document flags. Both
    /// icon properties are derived values, and they are re-announced only when IsFixed is set, not
    /// when Severity is set.
    /// </summary>
    public class ItemStatusViewModel : BaseViewModel
    {

        public Severity Severity { get; set; }

        private bool _isFixed;
        public bool IsFixed
        {
            get {return _isFixed;}
            set
            {
                _isFixed = value;
                OnPropertyChanged("IsFixed");
                OnPropertyChanged("ShowErrorIcon");
                OnPropertyChanged("ShowWarningIcon");
            }
        }

        private bool _isFlagged;
        public bool IsFlagged
        {
            get { return _isFlagged;}
            set
            {
                _isFlagged = value;
                OnPropertyChanged("IsFlagged");
            }
        }

        private bool _isFromRelatedDocument;
        public bool IsFromRelatedDocument
        {
            get { return _isFromRelatedDocument;}
            set
            {
                _isFromRelatedDocument = value;
                OnPropertyChanged("IsFromRelatedDocument");
            }
        }

        public bool ShowErrorIcon
        {
            get
            {
                return (Severity == Severity.Risk) && !IsFixed;
            }
        }

        public bool ShowWarningIcon
        {
            get
            {
                return (Severity == Severity.Warning) && !IsFixed;
            }
        }
    }
}
