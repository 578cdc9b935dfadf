/*
 * Scrollable filter panel with hover arrows. While the mouse rests on an arrow, a DispatcherTimer
 * scrolls the panel by a fixed step and speeds up on each tick, and it stops when the mouse
 * leaves. The panel's maximum height follows the height of the root of its logical tree. The
 * arrows are shown only while the content is taller than the visible area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for FilterPanelView.xaml
    /// </summary>
    public partial class FilterPanelView : UserControl
    {
        /// <summary>
        /// A single timer serves both arrows, and _moveDown sets the direction of each tick.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private bool _moveDown;

        public FilterPanelView()
        {
            this.InitializeComponent();

            _timer = new DispatcherTimer();
            _timer.Tick += timer_Tick;

            FilterPanelScroll.IsVisibleChanged += FilterPanelView_IsVisibleChanged;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Each tick cuts the next interval to 80%, so starting from 250 ms the waits run 250,
            // 200, 160, 128 ms and onward, and scrolling speeds up the longer the mouse stays.
            // Each tick moves 35 units up or down.
            _timer.Interval = TimeSpan.FromTicks((int)(0.8 * _timer.Interval.Ticks));

            FilterPanelScroll.ScrollToVerticalOffset(FilterPanelScroll.VerticalOffset + ((_moveDown ? 1 : -1) * 35));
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

            // Entering either arrow resets the speed to the 250 ms start.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _timer.Start();
        }

        private void Arrow_MouseLeave(object sender, MouseEventArgs e)
        {
            _timer.Stop();
        }

        private void FilterPanelView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                UpdateScrollMaxHeight();
            }
        }

        private void FilterPanelScroll_ScrollChanged(object sender, EventArgs e)
        {
            UpdateScrollMaxHeight();
        }

        private FrameworkElement GetBaseParent()
        {
            DependencyObject dependencyObject = this;

            DependencyObject p;
            while ((p = LogicalTreeHelper.GetParent(dependencyObject)) != null)
            {
                dependencyObject = p;
            }

            return dependencyObject as FrameworkElement;
        }

        private void UpdateScrollMaxHeight()
        {
            // This leaves room for six arrow heights below the root's height: a 500-high root with
            // 20-high arrows gives a MaxHeight of 380. Results of 20 or less are ignored, and the
            // previous MaxHeight stays.
            double availableHeight = GetBaseParent().ActualHeight - 6 * DownArrow.Height;
            if (availableHeight > 20)
            {
                FilterPanelScroll.MaxHeight = availableHeight;
            }

            if (FilterPanelScroll.ExtentHeight <= FilterPanelScroll.ActualHeight)
            {
                SetArrowsVisibility(Visibility.Collapsed);
            }
            else
            {
                SetArrowsVisibility(Visibility.Visible);
            }
        }

        private void SetArrowsVisibility(Visibility value)
        {
            UpArrow.Visibility = value;
            DownArrow.Visibility = value;
        }

        /// <summary>
        /// Avoid tile flipping when mouse is up on arrow
        /// </summary>
        private void Arrow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
