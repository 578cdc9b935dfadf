/*
 * Footer code-behind that passes help and settings button clicks to the TileDashboardViewModel in
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using TileDashboardViewModel = Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard.TileDashboardViewModel;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for DashboardFooterView.xaml
    /// </summary>
    public partial class DashboardFooterView : UserControl
    {
        public DashboardFooterView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This is a soft cast: without a TileDashboardViewModel as DataContext, both buttons do
        /// nothing.
        /// </summary>
        private TileDashboardViewModel ViewModel => this.DataContext as TileDashboardViewModel;

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e);
        }

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenSettings(e);
        }
    }
}
