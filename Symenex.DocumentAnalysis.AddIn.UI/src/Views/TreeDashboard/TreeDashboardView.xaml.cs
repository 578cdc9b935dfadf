/*
 * Code-behind for a WPF results tree of parent and item nodes. It turns mouse clicks and key
 * presses into expand, select, check and step commands on the node view models. It fills an item's
 * details placeholder only while that placeholder is shown, and draws item titles and tooltips
 * either from WordML runs or from plain text. It records the focused element when the view model
 * starts an expand or collapse, or before stepping through an item, and puts keyboard focus back
 * afterwards if the view lost it. Handlers attach to the view model's events on Loaded and on
 * DataContextChanged, and detach on Unloaded and when the data context is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TreeDashboard
{
    /// <summary>
    /// Interaction logic for TreeDashboardView.xaml
    /// </summary>
    public partial class TreeDashboardView
        : UserControl
    {
        #region public ctors

        public TreeDashboardView()
        {
            InitializeComponent();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Yields null whenever the DataContext is not a TreeDashboardViewModel, so every caller
        /// checks for null before using it.
        /// </summary>
        private TreeDashboardViewModel ViewModel => DataContext as TreeDashboardViewModel;

        #endregion

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The routed event args are passed through to the view model, with null as the second
            // argument.
            ViewModel?.OpenHelp(e, null);
        }

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenSettings(e);
        }

        private void LeafContent_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast straight to FrameworkElement, so this handler must only be wired
            // to framework elements; clicks on anything not backed by an ItemNodeViewModel are
            // ignored.
            if (!(((FrameworkElement) sender).DataContext is ItemNodeViewModel itemViewModel))
            {
                return;
            }

            // A click on an expanded item collapses it; a click on a collapsed item first selects
            // it and then expands it.
            if (itemViewModel.IsExpanded)
            {
                itemViewModel.IsExpanded = false;
            }
            else
            {
                if (!itemViewModel.IsSelected)
                {
                    itemViewModel.IsSelected = true;
                }

                if (!itemViewModel.IsExpanded)
                {
                    itemViewModel.IsExpanded = true;
                }
            }
        }

        private void ParentContent_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks that start on a CheckBox are skipped, so ticking a parent's checkbox does not
            // also toggle its expansion.
            if (!(e.Source is CheckBox))
            {
                if (((FrameworkElement) sender).DataContext is ParentNodeViewModel nodeViewModel)
                {
                    nodeViewModel.IsExpanded = !nodeViewModel.IsExpanded;
                }
            }
        }

        private void ItemTitle_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBlock textBlock))
            {
                return;
            }

            UpdateTitleText(textBlock);
        }     

        private void ResultsTree_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TreeView treeView)
            {
                switch (e.Key)
                {
                    // These keys return without setting Handled, so the TreeView's own paging and
                    // jump behaviour still runs.
                    case Key.PageUp:
                    case Key.PageDown:
                    case Key.End:
                    case Key.Home:
                        return;

                    case Key.Up:
                    case Key.Down:
                        // With nothing selected, the arrow key is left unhandled and the TreeView
                        // processes it as usual.
                        var currentItem = treeView.SelectedItem;
                        if (currentItem == null)
                        {
                            return;
                        }

                        var container = treeView.ContainerFromItem(currentItem);
                        if (container != null)
                        {
                            // Down asks for the next focusable container and Up for the previous
                            // one, starting from the container of the selected item.
                            var nextContainer =
                                e.Key == Key.Down
                                    ? container.FindNextFocusableItem(
                                        false,
                                        true)
                                    : container.FindPreviousFocusableItem();

                            // A parent node is only selected. An item node is selected and
                            // expanded after any other expanded item has been collapsed, so at
                            // most one item shows its details at a time.
                            if (nextContainer?.DataContext is ParentNodeViewModel nextSelectedParent)
                            {
                                nextSelectedParent.IsSelected = true;
                            }
                            else if (nextContainer?.DataContext is ItemNodeViewModel nextSelectedItem)
                            {
                                if (!nextSelectedItem.IsSelected)
                                {
                                    nextSelectedItem.IsSelected = true;
                                }

                                var viewModel = ViewModel;
                                if (viewModel != null)
                                {
                                    if (viewModel.IsAnyItemExpanded)
                                    {
                                        viewModel.ExpandedItemNode.CollapseKeepSplit();
                                    }
                                }

                                nextSelectedItem.IsExpanded = true;
                            }

                            nextContainer?.BringIntoView(); // bring its header portion into view

                          

                        }                        

                        // Up and Down are always marked handled once an item is selected, even
                        // when no neighbour was found, so the TreeView's default arrow navigation
                        // never runs for them.
                        e.Handled = true;
                        return;

                    // Left steps back through an expanded item. Focus is saved before the command
                    // runs and restored after it. The key is consumed even if the command cannot
                    // execute; on any other node it falls through to the TreeView.
                    case Key.Left:
                        if (treeView.SelectedItem is ItemNodeViewModel currentExpandedLeafNode)
                        {
                            if (currentExpandedLeafNode.IsExpanded == true)
                            {
                                if (currentExpandedLeafNode.ItemViewModel.PreviousCommand.CanExecute(null))
                                {
                                    SaveFocus();
                                    currentExpandedLeafNode.ItemViewModel.PreviousCommand.Execute(null);
                                    RestoreFocus();
                                }

                                e.Handled = true;
                            }
                        }
                        return;

                    // Right mirrors Left, running NextCommand on the expanded item.
                    case Key.Right:
                        if (treeView.SelectedItem is ItemNodeViewModel currentExpandedLeafNode2)
                        {
                            if (currentExpandedLeafNode2.IsExpanded == true)
                            {
                                if (currentExpandedLeafNode2.ItemViewModel.NextCommand.CanExecute(null))
                                {
                                    SaveFocus();
                                    currentExpandedLeafNode2.ItemViewModel.NextCommand.Execute(null);
                                    RestoreFocus();
                                }

                                e.Handled = true;
                            }
                        }
                        return;

                    // Enter toggles expansion only for parent nodes; for item nodes it stays
                    // unhandled.
                    case Key.Return:
                        if (treeView.SelectedItem is ParentNodeViewModel currentParent)
                        {
                            currentParent.IsExpanded = !currentParent.IsExpanded;
                            e.Handled = true;
                        }

                        return;

                    case Key.Space:
                        // Space flips the check state of any selected node. The key is consumed
                        // even when nothing is selected, so it never reaches the TreeView.
                        if (treeView.SelectedItem is TreeNodeViewModel currentNode)
                        {
                            currentNode.IsChecked = !currentNode.IsChecked;
                        }

                        e.Handled = true;
                        return;
                }
            }
        }

        private void ResultsTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void ResultsTree_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void ResultsTree_OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void CategoryNode_OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Details exist only while the placeholder is visible: becoming visible adds the item's
        /// view model as content, and becoming hidden clears it.
        /// </summary>
        private void ItemDetailsPlaceholder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (!(element?.DataContext is ItemNodeViewModel itemViewModel))
            {
                return;
            }

            if (e.NewValue is bool && (bool) e.NewValue == true)
            {
                AddItemDetails(element, itemViewModel);
            }
            else
            {
                RemoveItemDetails(element);
            }
        }

        private void RemoveItemDetails(FrameworkElement element)
        {
            // Only a ContentControl placeholder is affected; other elements are ignored.
            if (element is ContentControl placeholder && placeholder.Content != null)
            {
                placeholder.Content = null;
            }
        }

        /// <summary>   Selects the child that should receive the item focus, and adds it to Content. </summary>
        ///
        /// <param name="control">  The details view control. This is used as the content parent. </param>
        /// <param name="item">     The item view model. This is used to determine the correct details view. </param>
        public void AddItemDetails(FrameworkElement control, ItemNodeViewModel item)
        {
            // Content is set only when the placeholder is empty, so calling this again does not
            // replace existing details; a refresh must clear the content first.
            if (control is ContentControl details && details.Content == null)
            {               
                details.Content = item.ItemViewModel;
            }
        }

        private void ResultsTree_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void ResultsTree_OnLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The title is rebuilt on every data context change as well as on load, so a TextBlock
        /// that receives a different item shows that item's title.
        /// </summary>
        private void ItemTitle_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Update the Text of the TextBlocks in the template grid (by updating dependecy properties)
            if (!(sender is TextBlock textBlock))
            {
                return;
            }

            UpdateTitleText(textBlock);
        }

        /// <summary>
        /// Does nothing unless the TextBlock's ToolTip is itself a TextBlock and its DataContext is
        /// an ItemNodeViewModel.
        /// </summary>
        private static void UpdateTitleText(TextBlock textBlock)
        {
            var toolTipTextBlock = textBlock.ToolTip as TextBlock;
            var itemViewModel = textBlock.DataContext as ItemNodeViewModel;

            if (toolTipTextBlock != null && itemViewModel != null)
            {
                if (itemViewModel.IsTitleWordMl)
                {
                    //display formated texts
                    var runs = RunsHelper.GetInlinesFromWordMlRuns(
                        itemViewModel.Title,
                        textBlock.FontSize);
                    // The existing inlines are cleared before new ones are added, so re-rendering
                    // replaces the title instead of appending to it.
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.AddRange(runs);           

                    // A reviewed item shows a fixed tooltip message in place of its title.
                    if (itemViewModel.IsReviewed)
                    {
                        toolTipTextBlock.Text = "This item has been reviewed.";
                    }
                    else
                    {
                       

                        var toolTipBlock = RunsHelper.GetInlinesFromWordMlRuns(
                                itemViewModel.Title,
                                toolTipTextBlock.FontSize);
                        toolTipTextBlock.Inlines.Clear();
                        toolTipTextBlock.Inlines.AddRange(toolTipBlock);
                    }
                }
                else
                {
                    //display raw texts
                    textBlock.Text = itemViewModel.Title;

                    if (itemViewModel.IsReviewed)
                    {
                        toolTipTextBlock.Text = "This item has been reviewed.";
                    }
                    else
                    {
                        toolTipTextBlock.Text = itemViewModel.Title;
                    }
                }
            }
        }

        private void ItemDetailsPlaceholder_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;

            // An item context fills an empty placeholder; any other context, including null,
            // clears it.
            if (e.NewValue is ItemNodeViewModel itemViewModel)
            {
                AddItemDetails(element, itemViewModel);
            }
            else
            {
                RemoveItemDetails(element);
            }
        }

        private void ItemDetailsPlaceholder_OnLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            // The reset runs only for an item that is already expanded when the placeholder loads.
            // The placeholder is tested through e.Source, while the remove and add calls use the
            // sender.
            if (e?.Source is ContentControl placeholder && placeholder.DataContext is ItemNodeViewModel itemViewModel && itemViewModel.IsExpanded)
            {
                // If loading an already expanded item, we need to reset the content since the binding is the same (and thus won't change).
                // Note: Setting the Conten to null here (before adding back) fixes the scrolling issue, in which scrolling
                // wasn't moving the content (tree virtualization was broken).
                RemoveItemDetails(element);
                AddItemDetails(element, itemViewModel);
            }
        }

        private void ItemDetailsPlaceholder_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void TreeDashboardView_OnLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// On Loaded the view attaches to all three view-model events, including the item-load
        /// request; Unloaded detaches the same three.
        /// </summary>
        private void TreeDashboardView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.BeginExpandOrCollapse += OnBeginExpandOrCollapse;
                viewModel.EndExpandOrCollapse += OnEndExpandOrCollapse;
                viewModel.LoadItemNodeViewModel += OnLoadItemNodeViewModel;
            }
        }

        private void TreeDashboardView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.BeginExpandOrCollapse -= OnBeginExpandOrCollapse;
                viewModel.EndExpandOrCollapse -= OnEndExpandOrCollapse;
                viewModel.LoadItemNodeViewModel -= OnLoadItemNodeViewModel;
            }
        }

        private void OnEndExpandOrCollapse(object sender, EventArgs e)
        {
            // Focus is restored after the view model finishes the expand or collapse it announced
            // through BeginExpandOrCollapse.
            RestoreFocus();
        }

        private void RestoreFocus()
        {
            // Focus is moved back only if keyboard focus has left this view entirely, so a focus
            // position still inside the view is never overridden.
            if (_elementAtStartOfExpand != null && !IsKeyboardFocusWithin)
            {
                Keyboard.Focus(_elementAtStartOfExpand);
            }            
        }

        private void OnBeginExpandOrCollapse(object sender, EventArgs e)
        {
            SaveFocus();
        }

        private void SaveFocus()
        {
            // This records the logical focus of the enclosing focus scope, which can be set even
            // when the view does not hold keyboard focus.
            var focusScope = FocusManager.GetFocusScope(this);
            if (focusScope != null)
            {
                _elementAtStartOfExpand = FocusManager.GetFocusedElement(focusScope);
            }
        }

        /// <summary>
        /// Shared by SaveFocus and RestoreFocus. It is never cleared, so a later restore reuses the
        /// last element that was saved.
        /// </summary>
        private IInputElement _elementAtStartOfExpand = null;

        private void ResultsTree_OnItemExpanded(object sender, RoutedEventArgs e)
        {
            // ItemExpanded bubbles up from every TreeViewItem, so OriginalSource identifies the
            // container that actually expanded.
            var newlyExpanded = e.OriginalSource as TreeViewItem;
            if (newlyExpanded?.DataContext is ParentNodeViewModel parentCategoryViewModel)
            {
                parentCategoryViewModel.IsExpanded = true;
                if (parentCategoryViewModel.RequestBringIntoView)
                {
                    // The request flag is reset before scrolling, so a single request scrolls only
                    // once.
                    parentCategoryViewModel.RequestBringIntoView = false;

                    // This picks the first child when one exists. For example, 5 children give
                    // Math.Min(5, 1) - 1 = 0, the first child; 0 children give -1, so the expanded
                    // node itself is scrolled into view.
                    var childIndex = Math.Min(newlyExpanded.Items.Count, 1) - 1;
                    if (childIndex >= 0)
                    {
                        BringIntoView(newlyExpanded, childIndex);
                    }
                    else
                    {
                        newlyExpanded.BringIntoView();
                    }
                }
            }
            else
            {
                newlyExpanded?.BringIntoView();
            }
        }

        private void OnLoadItemNodeViewModel(object sender, ItemNodeEventArgs e)
        {
            // The item, its category and that category's feature must all be non-null, because
            // each is dereferenced without a check.
            var itemNodeViewModel = e.ItemNode;
            var catViewModel = itemNodeViewModel.Category;
            var featureViewModel = catViewModel.Feature;

            // The containers are resolved level by level: the feature under ResultsTree, then its
            // category, then the item.
            this.ResultsTree
                .GetDirectTreeDescendant(featureViewModel)
                .GetDirectTreeDescendant(catViewModel)
                .GetDirectTreeDescendant(itemNodeViewModel);
        }

        private void BringIntoView(ItemsControl parent, int childIndex)
        {
            if (parent != null)
            {
                // The VirtualizingStackPanel can scroll to an index whose container has not been
                // generated yet; if no panel exists yet, the scroll is retried once.
                var itemHost = parent.FindVisualChild<VirtualizingStackPanel>();
                if (itemHost != null)
                {
                    itemHost.BringIndexIntoViewPublic(childIndex);
                }
                else
                {
                    // It might not be generated by the virtualizing stack panel yet (particularly for initializing items), as we're in
                    // the middle of a layout pass.  Wait for a more idle moment...

                    Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        (Action) (
                            () =>
                            {
                                // The panel is looked up again at Background priority, after
                                // layout has had time to run. If it is still missing, nothing is
                                // scrolled.
                                itemHost = parent.FindVisualChild<VirtualizingStackPanel>();
                                itemHost?.BringIndexIntoViewPublic(childIndex);
                            }));
                }
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the selection change handled stops it from bubbling to enclosing selectors.
            e.Handled = true;
        }

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double clicks are swallowed in the preview phase, so no element inside the view
            // receives them.
            e.Handled = true;
        }

        private void TreeDashboardView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Manual subscribe/unsubscribe since ViewModelSubscription doesn't seem to work here. Hooking the Loaded/Unloaded was causing issues when this view is in a tab.
            if (e.OldValue is TreeDashboardViewModel oldViewModel)
            {
                oldViewModel.BeginExpandOrCollapse -= OnBeginExpandOrCollapse;
                oldViewModel.EndExpandOrCollapse -= OnEndExpandOrCollapse;
            }

            if (e.NewValue is TreeDashboardViewModel newViewModel)
            {
                newViewModel.BeginExpandOrCollapse += OnBeginExpandOrCollapse;
                newViewModel.EndExpandOrCollapse += OnEndExpandOrCollapse;
            }
        }
    }
}
