/*
 * Code-behind of the tile dashboard that passes help button clicks to its TileDashboardViewModel.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    using System = global::System;

    /// <summary>
    /// Interaction logic for TileDashboardView.xaml
    /// </summary>
    public partial class TileDashboardView : UserControl
    {
        public TileDashboardView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This is a soft cast: with any other DataContext, the help button does nothing.
        /// </summary>
        private TileDashboardViewModel ViewModel => this.DataContext as TileDashboardViewModel;

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e);
        }
    }
}
