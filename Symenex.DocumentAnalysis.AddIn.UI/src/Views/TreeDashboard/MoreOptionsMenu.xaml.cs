using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TreeDashboard
{
    /// <summary>
    /// Interaction logic for MoreOptionsMenu.xaml
    /// </summary>
    public partial class MoreOptionsMenu : UserControl
    {
        public MoreOptionsMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Preview events tunnel before the clicked item runs its command, so unchecking the toggle
        /// is deferred rather than done here.
        /// </summary>
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless the parent's first visual child holds an element named
            // "ToggleButton".
            if (VisualTreeHelper.GetChild(Parent, 0) is FrameworkElement contextMenu)
            {
                if (contextMenu.FindName("ToggleButton") is ToggleButton btn)
                {
                    //we do this in a thread to allow the command execution 
                    new System.Threading.Thread(() =>
                    {
                        //wait a bit to give the command time to excute
                        System.Threading.Thread.Sleep(200);
                        // IsChecked may only be set on the UI thread, so the background thread
                        // marshals back.
                        Dispatcher.Invoke(() =>
                        {
                            btn.IsChecked = false;
                        });

                    }).Start();
                }
            }
        }
    }
}
