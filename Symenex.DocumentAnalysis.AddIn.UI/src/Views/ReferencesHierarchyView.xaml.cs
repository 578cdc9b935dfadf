/*
 * Drives hover scrolling and selection for a references tree shown in a scroll viewer. Up and down
 * arrows are visible only when the content is taller than the viewport; hovering one starts a
 * timer that scrolls 35 units per tick, faster the longer the pointer rests, and leaving stops it.
 * Selecting a tree item copies it into the view model's SelectedItem and brings its container into
 * view. Expanding an item whose children are not yet generated shows a wait cursor until the
 * generator reports completion or error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class ReferencesHierarchyView
    {
        /// <summary>
        /// Created once and shared by both arrows; _moveDown picks the direction for each tick.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private bool _moveDown;

        public ReferencesHierarchyView()
        {
            InitializeComponent();
            _timer = new DispatcherTimer();
            _timer.Tick += timer_Tick;
            ScrollViewer.IsVisibleChanged += ScrollViewer_IsVisibleChanged;
        }

        public ReferencesHierarchyViewModel ViewModel => (ReferencesHierarchyViewModel)DataContext;

        private void timer_Tick(object sender, EventArgs e)
        {
            // Each tick shortens the next interval by a fifth, so hover scrolling speeds up the
            // longer the pointer rests: 250 ms, then 200, 160, 128 ms and so on, down to 50 ms.
            _timer.Interval = TimeSpan.FromTicks(Math.Max((int)(0.8 * _timer.Interval.Ticks), 50 * TimeSpan.TicksPerMillisecond));
            // Each tick moves 35 units, down when _moveDown is true and up otherwise.
            ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + ((_moveDown ? 1 : -1) * 35));
        }

        private void UpArrow_MouseEnter(object sender, MouseEventArgs e)
        {
            ArrowMouseEnter(false);
        }

        private void DownArrow_MouseEnter(object sender, MouseEventArgs e)
        {
            ArrowMouseEnter(true);
        }

        private void ArrowMouseEnter(bool moveDown)
        {
            _moveDown = moveDown;
            // Resetting to 250 ms on every enter makes each new hover start slow, since ticks keep
            // shortening the interval.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _timer.Start();
        }

        private void Arrow_MouseLeave(object sender, MouseEventArgs e)
        {
            // The interval is left shortened here; the next enter resets it.
            _timer.Stop();
        }

        private void ScrollViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the view's own Visibility is checked, so arrows are recomputed when the scroll
            // viewer becomes visible while this view is Visible.
            if (Visibility == Visibility.Visible)
            {
                UpdateScroll();
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, EventArgs e)
        {
            UpdateScroll();
        }

        private void UpdateScroll()
        {
            // Content that fits needs no arrows: an extent of 300 in a 400-high viewport collapses
            // both.
            if (ScrollViewer.ExtentHeight <= ScrollViewer.ActualHeight)
            {
                SetArrowsVisibility(Visibility.Collapsed);
                return;
            }
            SetArrowsVisibility(Visibility.Visible);
        }

        private void SetArrowsVisibility(Visibility value)
        {
            UpArrow.Visibility = value;
            DownArrow.Visibility = value;
        }

        private void Arrow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-up handled keeps clicks on the arrows from routing to enclosing
            // elements.
            e.Handled = true;
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView != null && ViewModel != null)
            {
                // Items that are not ReferenceTreeViewItem set SelectedItem to null, which skips
                // scrolling.
                ViewModel.SelectedItem = treeView.SelectedItem as ReferenceTreeViewItem;
                if (ViewModel.SelectedItem != null)
                {
                    // ContainerFromItem may return null when no container exists for the item, and
                    // the null-conditional then skips BringIntoView.
                    var container = treeView.ContainerFromItem(ViewModel.SelectedItem);
                    container?.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Focuses the sender only when it is a TreeView; any other sender does nothing.
        /// </summary>
        private void TreeViewItem_OnSelected(object sender, RoutedEventArgs e)
        {
            (sender as TreeView)?.Focus();
        }

        private void TreeViewItem_OnExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;
            // Only items whose child containers are still pending get the wait cursor; already
            // generated items just mark the event handled.
            if (treeViewItem != null && treeViewItem.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                // Declared as null first so the lambda can refer to itself when unsubscribing.
                EventHandler itemsGenerated = null;
                itemsGenerated = (object o, EventArgs args) => {
                    ItemContainerGenerator generator = o as ItemContainerGenerator;
                    if (generator?.Status == GeneratorStatus.ContainersGenerated)
                    {
                        generator.StatusChanged -= itemsGenerated;
                        // Clearing at DataBind priority lets queued binding work run before the
                        // cursor returns to normal.
                        treeViewItem.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Mouse.OverrideCursor = null;
                        }), DispatcherPriority.DataBind);
                    }
                    else if (generator?.Status == GeneratorStatus.Error)
                    {
                        // On Error the cursor is cleared at once but the handler stays subscribed.
                        Mouse.OverrideCursor = null;
                    }
                };
                treeViewItem.ItemContainerGenerator.StatusChanged += itemsGenerated;
                // Mouse.OverrideCursor applies application-wide until reset by the generator
                // handler above.
                Mouse.OverrideCursor = Cursors.Wait;
            }
            // Handled stops Expanded from bubbling to parent items, so ancestors don't rerun this
            // logic.
            e.Handled = true;
        }
    }
}
