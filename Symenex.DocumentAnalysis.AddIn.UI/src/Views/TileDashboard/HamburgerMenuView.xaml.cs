/*
 * Menu content that unchecks its hosting toggle shortly after any mouse press inside it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for HamburgerMenuView.xaml
    /// </summary>
    public partial class HamburgerMenuView : UserControl
    {
        public HamburgerMenuView()
        {
            this.InitializeComponent();
        }

        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The ToggleButton is found by name inside the first visual child of the parent; if
            // either is absent, nothing happens.
            if (VisualTreeHelper.GetChild(this.Parent, 0) is FrameworkElement contextMenu)
            {
                if (contextMenu.FindName("ToggleButton") is ToggleButton btn)
                {
                    // The 200 ms wait runs off the UI thread, so the UI stays responsive. The
                    // uncheck then goes back through the dispatcher, because WPF controls may only
                    // be changed on their own thread.
                    new Thread(() =>
                    {
                        Thread.Sleep(200);
                        Dispatcher.Invoke(new Action(() => { btn.IsChecked = false; }));
                    }).Start();
                }
            }
        }
    }
}
