/*
 * Restores keyboard focus in the results list after a mass action. Review and action clicks store
 * a target index. When the ResultsViewModel raises MassActionDone, the list item at that index,
 * clamped into range, receives focus. On load the control finds its ResultsView ancestor, that
 * view's ListBox and its view model. It then subscribes to the event weakly, so the view model
 * does not keep this control alive.
 */
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for MassActionsPanelView.xaml
    /// </summary>
    public partial class MassActionsPanelView : UserControl
    {
        /// <summary>
        /// Set by the button clicks and read when MassActionDone arrives. It may be negative or
        /// past the end of the list, and SetFocus clamps it.
        /// </summary>
        private int _itemIndexToFocus;
        private ListBox _listBoxOfResults;
        private ResultsViewModel _resultsViewModel;

        public MassActionsPanelView()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                var resultsView = this.FindAncestor<ResultsView>();
                if (resultsView != null)
                {
                    _listBoxOfResults = resultsView.FindVisualChild<ListBox>();

                    _resultsViewModel = resultsView.ViewModel;
                    WeakEventManager<ResultsViewModel, EventArgs>.AddHandler(_resultsViewModel, "MassActionDone", OnMassActionDone);
                }
            };

            Unloaded += (sender, args) =>
            {
                WeakEventManager<ResultsViewModel, EventArgs>.RemoveHandler(_resultsViewModel, "MassActionDone", OnMassActionDone);
            };
        }

        private MassActionsPanelViewModel ViewModel => this.DataContext as MassActionsPanelViewModel;

        private void OnMassActionDone(object sender, EventArgs eventArgs)
        {
            SetFocus();
        }
        
        private void ReviewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The target steps back by the number of selected items: a last selected item at index
            // 7 with 3 items selected gives 4. A negative result is clamped to 0 later.
            _itemIndexToFocus = GetIndexOfLastSelectedItem() - ViewModel.SelectedItems.Count;
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            _itemIndexToFocus = GetIndexOfLastSelectedItem();
        }

        private int GetIndexOfLastSelectedItem()
        {
            int index = 0;
            if (_listBoxOfResults != null && _listBoxOfResults.Items.Count > 0)
            {
                // The last expanded item is preferred, then the last checked one, and otherwise
                // the first list item. IndexOf returns -1 when the chosen item is not in the list.
                object lastSelectedItem = _listBoxOfResults.Items[0];
                if (ViewModel.ExpandedItems.Any())
                {
                    lastSelectedItem = ViewModel.ExpandedItems.Last();
                }
                else if (ViewModel.CheckedItems.Any())
                {
                    lastSelectedItem = ViewModel.CheckedItems.Last();
                }
                index = _listBoxOfResults.Items.IndexOf(lastSelectedItem);
            }
            return index;
        }

        private void SetFocus()
        {
            if (_listBoxOfResults != null && _listBoxOfResults.Items.Count > 0)
            {
                // Clean focus if last item has been reviewed or actioned
                var itemIndex = _itemIndexToFocus < 0 ? 0 : _itemIndexToFocus;
                // Don't let focus go out of list (could happen if last item has been actioned or reviewed)
                itemIndex = itemIndex >= _listBoxOfResults.Items.Count ? _listBoxOfResults.Items.Count - 1 : itemIndex;
                // After clamping, a list of 5 items with a stored index of 6 focuses index 4. If
                // the container has not been generated, the lookup gives null and focus stays
                // where it was.
                var element = _listBoxOfResults.ItemContainerGenerator.ContainerFromItem(_listBoxOfResults.Items[itemIndex]) as IInputElement;
                element?.Focus();
            }
        }
    }
}
