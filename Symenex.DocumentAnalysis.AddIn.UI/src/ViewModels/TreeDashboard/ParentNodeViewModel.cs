/*
 * Base for tree nodes that summarize their children. A subclass's UpdateStatus gathers counts and
 * flags and passes them to SetItemStatus, which maps them to one severity and fills a status
 * object created on first use. Reading ItemStatus before any update triggers an initial update.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    public abstract class ParentNodeViewModel : TreeNodeViewModel
    {
        private bool _isSelected;
        private ItemStatusViewModel _itemStatus;

        protected bool IsExpandedInternal;

        protected ParentNodeViewModel(TreeNodeViewModel parent, Api.IAnalysisContextWordUi context, TreeDashboardViewModel dashboard)
            : base(parent, context, dashboard)
        {
        }

        public ItemStatusViewModel ItemStatus
        {
            get
            {
                if (_itemStatus == null)
                {
                    // Passes true so that this first read does not update the ancestors, as the
                    // UpdateStatus contract describes.
                    UpdateStatus(true);
                }
                return _itemStatus;
            }
        }

        /// <summary>
        /// Update status viewmodel for this node
        /// </summary>
        /// <param name="isInitialUpdate">indicates whether this update is performed by lazy getter, in this case
        /// dont update all ancestors</param>
        public abstract void UpdateStatus(bool isInitialUpdate = false);

        /// <summary>
        /// Severity is chosen in this order: no items gives None, then all fixed gives Completed,
        /// all reviewed gives None, any error gives Risk, and any warning gives Warning. For 3
        /// items with allFixed and allReviewed false and anyErrors true, the result is Risk; if
        /// allFixed were also true, it would be Completed.
        /// </summary>
        protected void SetItemStatus(int itemCount, bool allFixed, 
            bool allReviewed, bool anyFlagged, bool anyErrors, bool anyWarnings)
        {
            Severity severity;
            if (itemCount == 0)
            {
                severity = Severity.None;
            }
            else if (allFixed)
            {
                severity = Severity.Completed;
            }
            else if (allReviewed)
            {
                severity = Severity.None;
            }
            else if (anyErrors)
            {
                severity = Severity.Risk;
            }
            else if (anyWarnings)
            {
                severity = Severity.Warning;
            }
            else
            {
                severity = Severity.None;
            }
            if (_itemStatus == null)
            {
                _itemStatus = new ItemStatusViewModel();
            }
            _itemStatus.IsFlagged = anyFlagged;
            _itemStatus.IsFromRelatedDocument = false;
            // Severity is assigned before IsFixed because only the IsFixed setter re-announces the
            // icon properties that read Severity.
            _itemStatus.Severity = severity;
            _itemStatus.IsFixed = severity == Severity.Completed;
            OnPropertyChanged("ItemStatus");
        }

        /// <summary>
        /// To support automatic scrolling up in the tree in Word task pane.
        /// </summary>
        public bool RequestBringIntoView { get; set; }
        public abstract bool HaveAnyChildren { get; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string Name { get; set; }

        public abstract bool IsExpanded { get; set; }
    }
}
