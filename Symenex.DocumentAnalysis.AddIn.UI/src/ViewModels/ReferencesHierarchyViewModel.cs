/*
 * Presents references as a tree for an assignment panel and tracks which node is selected and
 * which is assigned. The constructor stamps each node with its depth and with the panel, then
 * optionally marks a default node and expands its ancestors. Setting the SelectedItem property
 * raises a change notification at once and a SelectedItemChanged event later on the creating
 * thread's dispatcher. SetSelectedItem and SetAssignedItem only change the nodes' flags. Each
 * ReferenceTreeViewItem exposes assign and assign-all commands that are enabled only for nodes
 * that are neither typed nor definitions, and that hand the work to the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using System.Windows.Threading;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ReferencesHierarchyViewModel : BaseViewModel
    {
        /// <summary>
        /// Captured in the constructor, so events are posted to the thread that created the view
        /// model.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        public AssignReferencesPanelViewModel Parent
        {
            get { return _parent; }
            // Re-stamps every node in the tree so that its commands reach the new panel.
            set
            {
                _parent = value;
                SetItemsParent(Items, _parent);
            }
        }

        public ReferenceTreeViewItem DefaultItem { get; set; }

        public ReferencesHierarchyViewModel(List<ReferenceTreeViewItem> references, AssignReferencesPanelViewModel parent, ReferenceTreeViewItem selectedByDefault = null)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            Items = references;
            // Items must be assigned first because the Parent setter walks Items.
            Parent = parent;
            SetLevels(Items);
            if (selectedByDefault != null)
            {
                // Marks the node as selected and assigned, clears these flags on every other node
                // and expands only the ancestors of the match. The field is set directly, so no
                // PropertyChanged or SelectedItemChanged is raised here.
                var item = SelectItemByOriginalObject(Items, selectedByDefault);

                // avoid null reference exceptions when the item is not in the tree.
                if (item != null)
                {
                    _selectedItem = item;
                    DefaultItem = item;
                }
            }
        }

        private void SetItemsParent(List<ReferenceTreeViewItem> items, AssignReferencesPanelViewModel parent)
        {
            foreach (var item in items)
            {
                item.Parent = parent;
                if (item.Children !=null) SetItemsParent(item.Children, parent);
            }
        }

        /// <summary>
        /// Roots get level 0, their children 1, and so on; a grandchild of a root gets level 2.
        /// </summary>
        private void SetLevels(List<ReferenceTreeViewItem> items, int initialLevel = 0)
        {
            foreach (var item in items)
            {
                item.Level = initialLevel;
                if (item.Children != null) SetLevels(item.Children, initialLevel + 1);
            }
        }

        public List<ReferenceTreeViewItem> Items { get; }

        private ReferenceTreeViewItem _selectedItem;
        private AssignReferencesPanelViewModel _parent;

        public bool AnyItems
        {
            get
            {
                return Items.Any();
            }
        }

        public ReferenceTreeViewItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The equality check keeps a repeat assignment of the same node from raising
                // notifications again.
                if (!Equals(value, _selectedItem))
                {
                    _selectedItem = value;
                    base.OnPropertyChanged("SelectedItem");
                    OnSelectedItemChanged();
                }
            }
        }

        public event EventHandler<SelectedReferenceItemChangedEventArgs> SelectedItemChanged;

        /// <summary>
        /// The event is posted rather than raised inline, and the handler is checked again when the
        /// post runs because subscribers may have detached. The args carry SelectedItem as it is
        /// when the post runs, so two quick changes both report the last one.
        /// </summary>
        private void OnSelectedItemChanged()
        {
            if (SelectedItemChanged != null)
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    if (SelectedItemChanged != null) SelectedItemChanged(this, new SelectedReferenceItemChangedEventArgs(SelectedItem));
                }));
            }
        }

        /// <summary>
        /// Walks the whole tree. Non-matching nodes lose both IsSelected and IsAssigned even when
        /// shouldAssign is false, while the match keeps its IsAssigned unless shouldAssign sets it.
        /// A parent is expanded only if the match lies below it and is collapsed otherwise. Returns
        /// the matching node, or null if it is not in the tree.
        /// </summary>
        private ReferenceTreeViewItem SelectItemByOriginalObject(List<ReferenceTreeViewItem> list, ReferenceTreeViewItem item, bool shouldAssign = true)
        {
            ReferenceTreeViewItem selected = null;
            foreach (var innerItem in list)
            {
                if (ReferenceEquals(innerItem, item))
                {
                    innerItem.IsSelected = true;
                    if (shouldAssign) innerItem.IsAssigned = true;
                    selected = innerItem;
                }
                else
                {
                    innerItem.IsSelected = false;
                    innerItem.IsAssigned = false;
                }
                if (innerItem.Children != null) //it has children
                {
                    var otherItem = SelectItemByOriginalObject(innerItem.Children, item, shouldAssign);
                    if (otherItem != null)
                    {
                        innerItem.IsExpanded = true;
                        selected = otherItem;
                    }
                    else innerItem.IsExpanded = false;
                }
            }
            return selected;
        }

        public void SetAssignedItem(ReferenceTreeViewItem item)
        {
            SetAssignedItem(Items, item);
        }

        /// <summary>
        /// Only the node reference-equal to item is marked assigned and every other node is
        /// cleared; passing null clears all of them.
        /// </summary>
        private void SetAssignedItem(List<ReferenceTreeViewItem> itemList, ReferenceTreeViewItem item)
        {
            foreach (var innerItem in itemList)
            {
                innerItem.IsAssigned = ReferenceEquals(innerItem, item);
                if (innerItem.Children != null) //it has children
                {
                    SetAssignedItem(innerItem.Children, item);
                }
            }
        }

        /// <summary>
        /// Changes node flags only; SelectedItem and its event are left untouched.
        /// </summary>
        public void SetSelectedItem(ReferenceTreeViewItem item, bool shouldAssign = false)
        {
            SelectItemByOriginalObject(Items, item, shouldAssign);
        }
    }

    public class ReferenceTreeViewItem : BaseTreeViewItem<ReferenceTreeViewItem>
    {


        /// <summary>
        /// Set by the hierarchy's Parent setter. The can-execute checks and the commands call into
        /// it, so it must be set before they run.
        /// </summary>
        public AssignReferencesPanelViewModel Parent { get; set; }

        public ReferenceTreeViewItem()
        {
            AssignCommand = new DelegateCommand(OnAssign, CanAssign);
            AssignAllCommand = new DelegateCommand(OnAssignAll, CanAssignAll);
        }

        public string AssignReferenceButtonTooltip { get { return Properties.Resources.AssignReferenceButtonTooltip; }}
        public string AssignAllReferencesButtonTooltip { get { return Properties.Resources.AssignAllReferencesButtonTooltip; } }
        public string AssignReferenceButtonText { get { return Properties.Resources.AssignReferenceButtonText; } }
        public string AssignAllReferencesButtonText { get { return Properties.Resources.AssignAllReferencesButtonText; } }

        private bool _isAssigned;
        public bool IsAssigned
        {
            get
            {
                return _isAssigned;
            }
            set
            {
                if (value.Equals(_isAssigned)) return;
                _isAssigned = value;
                OnPropertyChanged("IsAssigned");
            }
        }
        public bool IsAssignable
        {
            get
            {
                return !IsTyped && !IsDefinition;
            }
        }

        /// <summary>
        /// Decided by the reference type of the first source in Source; a result with no sources is
        /// neither a definition nor typed.
        /// </summary>
        public bool IsDefinition
        {
            get
            {
                var isDefinition = false;
                var firstSource = Source.Sources.FirstOrDefault();
                if (firstSource != null)
                {
                    var referenceType = firstSource.GetReferenceType();
                    isDefinition = referenceType == ReferenceType.Definition || referenceType == ReferenceType.TermDefinition;
                }
                return isDefinition;
            }
        }

        public bool IsTyped
        {
            get
            {
                var isDefinition = false;
                var firstSource = Source.Sources.FirstOrDefault();
                if (firstSource != null)
                {
                    var referenceType = firstSource.GetReferenceType();
                    isDefinition = referenceType == ReferenceType.TargetInlineTyped || referenceType == ReferenceType.TargetTyped;
                }
                return isDefinition;
            }
        }

        public Result Source { get; set; }

        public System.Windows.Input.ICommand AssignCommand { get; private set; }
        public System.Windows.Input.ICommand AssignAllCommand { get; private set; }

        private bool CanAssignAll()
        {
            return IsAssignable && Parent.CanAssignAll();
        }

        /// <summary>
        /// A DispatcherSynchronizationContext is installed when none is current, so the await
        /// captures it and the code after it resumes through the dispatcher.
        /// </summary>
        private async void OnAssignAll()
        {
            if (System.Threading.SynchronizationContext.Current == null)
                System.Threading.SynchronizationContext.SetSynchronizationContext(
                    new System.Windows.Threading.DispatcherSynchronizationContext());
            await Parent.AssignAll(this);
        }

        private bool CanAssign()
        {
            return IsAssignable && Parent.CanAssign();
        }

        private async void OnAssign()
        {

            if (System.Threading.SynchronizationContext.Current == null)
                System.Threading.SynchronizationContext.SetSynchronizationContext(
                    new System.Windows.Threading.DispatcherSynchronizationContext());
            await Parent.Assign(this);
        }

        public int Level { get; set; }

        /// <summary>
        /// Meaningful only for nodes that cannot be assigned: typed nodes get the typed text, and
        /// every other node gets the definition text.
        /// </summary>
        public string CannotAssignTooltip
        {
            get
            {
                return IsTyped
                    ? Properties.Resources.ReferenceCannotAssignTypedTooltip
                    : Properties.Resources.ReferenceCannotAssignDefinitionTooltip;
            }
        }
    }
}
