/*
 * Code-behind for the abbreviations dashboard footer; it forwards Help and Settings button clicks
 * to the tile dashboard view model found in the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for AbbreviationsDashboardFooterView.xaml
    /// </summary>
    public partial class AbbreviationsDashboardFooterView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AbbreviationsDashboardFooterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolves to null when the DataContext is not a TileDashboardViewModel, and both click
        /// handlers then do nothing.
        /// </summary>
        private Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard.TileDashboardViewModel ViewModel => 
            DataContext as Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard.TileDashboardViewModel;

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e, null);
        }

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenSettings(e);
        }
    }
}
