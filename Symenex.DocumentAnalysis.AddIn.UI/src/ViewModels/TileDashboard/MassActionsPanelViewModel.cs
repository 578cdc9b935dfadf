/*
 * Runs bulk actions on items from a collection view, with each button registered from outside
 * through AddButton as a handler plus optional enabled and visible predicates. Every command's
 * CanExecute, every visibility property and every action looks its button up in _optionalButtons,
 * so a button that was never registered is disabled, hidden and does nothing. Actions apply to
 * SelectedItems: the checked items when any are checked, otherwise the expanded ones. The owner
 * must call MassSelectionChanged or ExpandStateChanged after items change, because
 * CheckedItemsCount, the count text, the Review/Hide visibility and the check-all button are only
 * recomputed there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    /// <summary>
    /// Holds one registered button's callbacks. A null EnabledFunc or VisibleFunc counts as always
    /// enabled or always visible, and a null ActionHandler makes a click do nothing, since OnAction
    /// invokes it with ?.
    /// </summary>
    public class MassActionsPanelButton
    {
        public Action<MassActionEventArgs> ActionHandler;
        public Func<MassActionEventArgs, bool> EnabledFunc;
        public Func<MassActionEventArgs, bool> VisibleFunc;
    }

    public class MassActionsPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Refers to the same object as _itemsView and is kept only for PassesFilter in
        /// UnSelectFilteredItems.
        /// </summary>
        private readonly ListCollectionView _itemsListView;
        private readonly ICollectionView _itemsView;
        private readonly IExtendedLogger _logger;
        private string _checkAllButtonText;
        private ICommand _checkAllCommand;
        private string _checkedItemsText;
        private bool _isReviewButtonVisible;
        private bool _isHideButtonVisible;
        /// <summary>
        /// Registrations are keyed by button, and AddButton uses Dictionary.Add, so registering the
        /// same button twice throws ArgumentException.
        /// </summary>
        private readonly Dictionary<MassActionButtons, MassActionsPanelButton> _optionalButtons = new Dictionary<MassActionButtons, MassActionsPanelButton>();

        public MassActionsPanelViewModel(ICollectionView itemsView)
        {
            _itemsView = itemsView;
            // The direct cast throws InvalidCastException unless the view passed in is a
            // ListCollectionView.
            _itemsListView = (ListCollectionView)_itemsView;
            _logger = AddinLogger.Instance;
            // CheckedItemsCount is still 0 here, so the initial text depends only on whether any
            // item is already expanded.
            UpdateItemsCountText();
            AddAbbreviationCommand = new DelegateCommand(AddAbbreviation);
            EditAbbreviationCommand = new DelegateCommand(EditAbbreviation, CanEditAbbreviation);
            RemoveAbbreviationCommand = new DelegateCommand(RemoveAbbreviations, CanRemoveAbbreviations);
            ReviewCommand = new DelegateCommand(Review, CanReview);
            TodoCommand = new DelegateCommand(Todo, CanTodo);
            HideCommand = new DelegateCommand(Hide, CanHide);
            ShowCommand = new DelegateCommand(Show, CanShow);
            ChangeIsFlaggedCommand = new DelegateCommand(ChangeIsFlagged, CanFlag);
            FixCommand = new DelegateCommand(Fix, CanFix);
            AssignCommand = new DelegateCommand(Assign, CanAssign);
            ReportCommand = new DelegateCommand(Report);
            MarkCommand = new DelegateCommand(Mark);
            InsertLoaCommand = new DelegateCommand(InsertLoa, CanInsertLoa);
            InsertToaCommand = new DelegateCommand(InsertToa, CanInsertToa);
            ShowToaCommand = new DelegateCommand(ShowToa, CanShowToa);
            // Asks WPF to re-evaluate CanExecute on all commands so the buttons pick up their
            // enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        #region Public Properties

        public ICommand ReviewCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        public ICommand MarkCommand { get; private set; }
        public ICommand InsertLoaCommand { get; private set; }
        public ICommand TodoCommand { get; private set; }
        public ICommand ChangeIsFlaggedCommand { get; private set; }
        public ICommand FixCommand { get; private set; }
        public ICommand AssignCommand { get; private set; }
        public ICommand HideCommand { get; private set; }
        public ICommand ShowCommand { get; private set; }
        public ICommand AddAbbreviationCommand { get; private set; }
        public ICommand EditAbbreviationCommand { get; private set; }
        public ICommand RemoveAbbreviationCommand { get; private set; }
        public ICommand InsertToaCommand { get; private set; }
        public ICommand ShowToaCommand { get; private set; }

        public string CheckAllButtonText
        {
            get => _checkAllButtonText;
            set
            {
                if (value == _checkAllButtonText) return;
                _checkAllButtonText = value;
                OnPropertyChanged();
            }
        }

        public bool IsReviewButtonVisible
        {
            get => HaveButton(MassActionButtons.Review) && _isReviewButtonVisible;
            set
            {
                if (HaveButton(MassActionButtons.Review))
                {
                    if (value == _isReviewButtonVisible) return;
                    _isReviewButtonVisible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsTodoButtonVisible));
                }
            }
        }

        public bool IsTodoButtonVisible => HaveButton(MassActionButtons.Review) && !IsReviewButtonVisible;

        public bool IsHideButtonVisible
        {
            get => HaveButton(MassActionButtons.Hide) && _isHideButtonVisible;
            set
            {
                if (HaveButton(MassActionButtons.Hide))
                {
                    _isHideButtonVisible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsShowButtonVisible));
                }
            }
        }

        /// <summary>
        /// Besides being the opposite of Hide, Show also needs more than one selected item. With
        /// exactly one item selected, Hide is false (it needs a count above 1) and Show is false as
        /// well, so neither button appears.
        /// </summary>
        public bool IsShowButtonVisible => HaveButton(MassActionButtons.Hide) && !IsHideButtonVisible && SelectedItems.Count > 1;

        public bool IsAddAbbreviationButtonVisible => IsButtonVisible(MassActionButtons.AddAbbreviation);

        public bool IsInsertToaButtonVisible => IsButtonVisible(MassActionButtons.InsertToa);

        public bool IsShowtToaButtonVisible => IsButtonVisible(MassActionButtons.ShowToa);

        public bool IsEditAbbreviationButtonVisible => IsButtonVisible(MassActionButtons.EditAbbreviation);

        public bool IsRemoveAbbreviationButtonVisible => IsButtonVisible(MassActionButtons.RemoveAbbreviation);

        public bool IsInsertLoaButtonVisible => IsButtonVisible(MassActionButtons.InsertLoa);

        public bool IsMarkButtonVisible => IsButtonVisible(MassActionButtons.Mark);

        public bool IsFlagButtonVisible => IsButtonVisible(MassActionButtons.Flag);

        /// <summary>
        /// Has no change notification and is only brought up to date by UpdateCheckedItemsCount.
        /// SelectedItems reads it, so a stale value makes actions pick the wrong set.
        /// </summary>
        public int CheckedItemsCount { get; set; }

        public string CheckedItemsText
        {
            get => _checkedItemsText;
            set
            {
                if (value == _checkedItemsText) return;
                _checkedItemsText = value;
                OnPropertyChanged();
            }
        }

        public ICommand CheckAllCommand
        {
            get => _checkAllCommand;
            set
            {
                // Calls Equals on the incoming value, so assigning null throws
                // NullReferenceException.
                if (value.Equals(_checkAllCommand)) return;
                _checkAllCommand = value;
                OnPropertyChanged();
            }
        }

        public string FlagButtonText => Resources.MassActionsFlagButtonText;
        public string ReviewButtonText => Resources.MassActionsReviewButtonText;
        public string TodoButtonText => Resources.MassActionsTodoButtonText;
        public string ReportButtonText => Resources.MassActionsReportButtonText;
        public string MarkButtonText => Resources.MassActionsMarkButtonText;
        public string AddAbbreviationButtonText => Resources.MassActionsAddAbbreviationButtonText;
        public string EditAbbreviationButtonText => Resources.MassActionsEditAbbreviationButtonText;
        public string RemoveAbbreviationButtonText => Resources.MassActionsRemoveAbbreviationButtonText;
        public string InsertLoaButtonText => Resources.MassActionsInsertLoaButtonText;
        public string FixButtonText => Resources.MassActionsFixButtonText;
        public string AssignButtonText => Resources.MassActionsAssignButtonText;
        public string HideButtonText => Resources.MassActionsHideButtonText;
        public string ShowButtonText => Resources.MassActionsShowButtonText;

        /// <summary>
        /// Enumerating an ICollectionView yields only the items that pass its current filter, in
        /// view order. Both lists therefore ignore rows that are filtered out, and each access
        /// builds a new list.
        /// </summary>
        public List<IMassActionItem> CheckedItems => _itemsView.Cast<IMassActionItem>().Where(i => i.IsSelected).ToList();

        public List<IMassActionItem> ExpandedItems => _itemsView.Cast<IMassActionItem>().Where(i => i.IsExpanded).ToList();

        /// <summary>
        /// Example: with 0 checked and 2 expanded, actions and predicates receive the 2 expanded
        /// items. Once one item is checked, only that item is used, whatever is expanded.
        /// </summary>
        public List<IMassActionItem> SelectedItems => CheckedItemsCount > 0 ? CheckedItems : ExpandedItems;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Registers a button so that its commands, visibility and enabled state become live.
        /// Registration usually happens after construction, so the owner should refresh afterwards
        /// for the UI to notice.
        /// </summary>
        public void AddButton(MassActionButtons button, Action<MassActionEventArgs> actionHandler, Func<MassActionEventArgs, bool> enabledFunc = null, Func<MassActionEventArgs, bool> visibleFunc = null)
        {
            var massActionsPanelButton = new MassActionsPanelButton{ActionHandler = actionHandler, EnabledFunc = enabledFunc, VisibleFunc = visibleFunc};
            _optionalButtons.Add(button, massActionsPanelButton);
        }

        #endregion Public Methods

        #region Private Methods

        private bool HaveButton(MassActionButtons button)
        {
            return _optionalButtons.ContainsKey(button);
        }

        /// <summary>
        /// Returns false for an unregistered button, true for a registered one without EnabledFunc,
        /// and otherwise the predicate's answer for SelectedItems plus userAction. The action lets
        /// a single predicate tell the paired commands apart, such as Hide versus Show.
        /// </summary>
        private bool IsButtonEnabled(MassActionButtons button, EUserAction userAction = EUserAction.None)
        {
            var enabled = true;
            if (_optionalButtons.TryGetValue(button, out MassActionsPanelButton massActionsPanelButton))
            {
                if (massActionsPanelButton.EnabledFunc != null)
                {
                    var massActionEventArgs = new MassActionEventArgs(SelectedItems, userAction);
                    enabled = massActionsPanelButton.EnabledFunc.Invoke(massActionEventArgs);
                }
            }
            else
            {
                enabled = false;
            }

            return enabled;
        }

        /// <summary>
        /// Follows the same rules as IsButtonEnabled but always passes EUserAction.None. It is
        /// computed on each read, with no change notification.
        /// </summary>
        private bool IsButtonVisible(MassActionButtons button)
        {
            var visible = true;
            if (_optionalButtons.TryGetValue(button, out MassActionsPanelButton massActionsPanelButton))
            {
                if (massActionsPanelButton.VisibleFunc != null)
                {
                    var massActionEventArgs = new MassActionEventArgs(SelectedItems, EUserAction.None);
                    visible = massActionsPanelButton.VisibleFunc.Invoke(massActionEventArgs);
                }
            }
            else
            {
                visible = false;
            }

            return visible;
        }

        private bool CanFlag() => IsButtonEnabled(MassActionButtons.Flag, EUserAction.None);

        private bool CanShow() => IsButtonEnabled(MassActionButtons.Hide, EUserAction.Show);

        private bool CanHide() => IsButtonEnabled(MassActionButtons.Hide, EUserAction.Hide);

        private bool CanTodo() => IsButtonEnabled(MassActionButtons.Review, EUserAction.Show);

        private bool CanReview() => IsButtonEnabled(MassActionButtons.Review, EUserAction.Hide);

        private bool CanFix() => IsButtonEnabled(MassActionButtons.Fix);

        private bool CanAssign() => IsButtonEnabled(MassActionButtons.Assign);

        private bool CanRemoveAbbreviations() => IsButtonEnabled(MassActionButtons.RemoveAbbreviation);

        private bool CanInsertToa() => IsButtonEnabled(MassActionButtons.InsertToa);

        private bool CanShowToa() => IsButtonEnabled(MassActionButtons.ShowToa);

        private bool CanEditAbbreviation() => IsButtonEnabled(MassActionButtons.EditAbbreviation);

        private bool CanInsertLoa() => IsButtonEnabled(MassActionButtons.InsertLoa);

        /// <summary>
        /// With 0 checked, the text is the "one item selected" resource if any item is expanded,
        /// whatever the number expanded, and the "no items" text otherwise. With 1 checked, the
        /// one-item text is used. With, for example, 3 checked, the template is formatted with 3.
        /// </summary>
        private void UpdateItemsCountText()
        {
            switch (CheckedItemsCount)
            {
                case 0:
                    CheckedItemsText = Resources.MassActionsNoItemsCheckedText;
                    if (ExpandedItems.Count > 0)
                    {
                        CheckedItemsText = Resources.MassActionsOneItemSelectedText;
                    }
                    break;

                case 1:
                    CheckedItemsText = Resources.MassActionsOneItemCheckedText;
                    break;

                default:
                    CheckedItemsText = string.Format(Resources.MassActionsSeveralItemsCheckedTemplate, CheckedItemsCount);
                    break;
            }
        }

        private void Review()
        {
            OnAction(SelectedItems, MassActionButtons.Review, EUserAction.Hide);
        }

        private void Todo()
        {
            OnAction(SelectedItems, MassActionButtons.Review, EUserAction.Show);
        }

        private void Hide()
        {
            OnAction(SelectedItems, MassActionButtons.Hide, EUserAction.Hide);
        }

        private void Show()
        {
            OnAction(SelectedItems, MassActionButtons.Hide, EUserAction.Show);
        }

        private void UpdateReviewButtonVisibility()
        {
            var checkedItems = SelectedItems;

            IsReviewButtonVisible = checkedItems.Count == 0 || !checkedItems.All(i => i.IsHidden);
            IsHideButtonVisible = checkedItems.Count > 1 && !checkedItems.All(i => i.IsHidden);
        }

        private void ChangeIsFlagged()
        {
            OnAction(SelectedItems, MassActionButtons.Flag, EUserAction.ChangeFlag);
        }

        private void Report()
        {
            OnAction(SelectedItems, MassActionButtons.Report, EUserAction.Report);
        }

        private void Mark()
        {
            OnAction(SelectedItems, MassActionButtons.Mark, EUserAction.Mark);
        }

        private void InsertLoa()
        {
            OnAction(SelectedItems, MassActionButtons.InsertLoa, EUserAction.InsertLoa);
        }

        private void EditAbbreviation()
        {
            OnAction(SelectedItems, MassActionButtons.EditAbbreviation, EUserAction.EditAbbreviation);
        }

        private void AddAbbreviation()
        {
            OnAction(SelectedItems, MassActionButtons.AddAbbreviation, EUserAction.CreateAbbreviation);
        }

        private void RemoveAbbreviations()
        {
            OnAction(SelectedItems, MassActionButtons.RemoveAbbreviation, EUserAction.RemoveAbbreviation);
        }

        private void InsertToa()
        {
            OnAction(SelectedItems, MassActionButtons.InsertToa, EUserAction.InsertToa);
        }

        private void ShowToa()
        {
            OnAction(SelectedItems, MassActionButtons.ShowToa, EUserAction.ShowToa);
        }

        private void Fix()
        {
            OnAction(SelectedItems, MassActionButtons.Fix, EUserAction.Fix);
        }

        /// <summary>
        /// Assign sends the same EUserAction.Fix as Fix. The two differ only in which registered
        /// handler runs.
        /// </summary>
        private void Assign()
        {
            OnAction(SelectedItems, MassActionButtons.Assign, EUserAction.Fix);
        }

        /// <summary>
        /// If the view has items and all of them are checked, the button becomes UnCheckAll;
        /// otherwise, including for an empty view, it becomes CheckAll. A new command object is
        /// created on each call.
        /// </summary>
        private void UpdateCheckAllButton()
        {
            var items = _itemsView.Cast<IMassActionItem>().ToList();
            if (items.Any())
            {
                if (items.All(x => x.IsSelected))
                {
                    CheckAllCommand = new DelegateCommand(UnCheckAll);
                    CheckAllButtonText = Resources.MassActionsUnCheckAllButtonText;
                    return;
                }
            }
            CheckAllCommand = new DelegateCommand(CheckAll);
            CheckAllButtonText = Resources.MassActionsCheckAllButtonText;
        }

        /// <summary>
        /// Only the items currently visible through the view's filter are checked, and the same
        /// holds for UnCheckAll.
        /// </summary>
        private void CheckAll()
        {
            foreach (IMassActionItem item in _itemsView)
            {
                item.IsSelected = true;
            }

            _logger.RecordEvent("EventRowAction - Check All Clicked", null, null);
        }

        private void UnCheckAll()
        {
            foreach (IMassActionItem item in _itemsView)
            {
                item.IsSelected = false;
            }

            _logger.RecordEvent("EventRowAction - UnCheck All Clicked", null, null);
        }

        /// <summary>
        /// Builds the event args from the list passed in and quietly does nothing when the button
        /// is not registered.
        /// </summary>
        private void OnAction(List<IMassActionItem> items, MassActionButtons button, EUserAction action)
        {
            if (_optionalButtons.TryGetValue(button, out MassActionsPanelButton massActionsPanelButton))
            {
                massActionsPanelButton.ActionHandler?.Invoke(new MassActionEventArgs(items, action));
            }
        }

        /// <summary>
        /// The order matters. UnSelectFilteredItems first clears IsSelected on any item whose
        /// PassesFilter is false, then the count is taken, visibility and the check-all button are
        /// derived from that count, and finally CanExecute is re-queried because the enabled
        /// predicates see the new selection.
        /// </summary>
        public void MassSelectionChanged()
        {
            UnSelectFilteredItems();
            UpdateCheckedItemsCount();
            UpdateReviewButtonVisibility();
            UpdateCheckAllButton();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Expansion only matters when nothing is checked, since SelectedItems then falls back to
        /// the expanded items. Counts, text and Review/Hide visibility are recomputed, but the
        /// check-all button and CanExecute are not.
        /// </summary>
        public void ExpandStateChanged()
        {
            UpdateCheckedItemsCount();
            UpdateReviewButtonVisibility();
        }

        /// <summary>
        /// Stores the count before updating the text, because UpdateItemsCountText switches on
        /// CheckedItemsCount.
        /// </summary>
        private void UpdateCheckedItemsCount()
        {
            CheckedItemsCount = CheckedItems.Count;
            UpdateItemsCountText();
        }

        private void UnSelectFilteredItems()
        {
            foreach (IMassActionItem item in _itemsView)
            {
                if (!_itemsListView.PassesFilter(item))
                {
                    item.IsSelected = false;
                }
            }
        }

        #endregion Private Methods
    }
}
