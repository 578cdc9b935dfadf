/*
 * Code-behind for a dashboard footer whose settings and help buttons hand their click events to
 * the TreeDashboardViewModel found in DataContext.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TreeDashboard
{
    /// <summary>
    /// Interaction logic for TreeDashboardLoaFooterView.xaml
    /// </summary>
    public partial class TreeDashboardLoaFooterView : UserControl
    {
        public TreeDashboardLoaFooterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses an "as" cast, so ViewModel is null when DataContext is empty or of another type,
        /// and both click handlers then do nothing.
        /// </summary>
        private TreeDashboardViewModel ViewModel => this.DataContext as TreeDashboardViewModel;

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenSettings(e);
        }

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e, null);
        }
    }
}
