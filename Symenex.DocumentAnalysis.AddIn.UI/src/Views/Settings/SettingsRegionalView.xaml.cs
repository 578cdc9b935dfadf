/*
 * Code-behind for the regional settings control that saves settings when it unloads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsRegionalView.xaml
    /// </summary>
    public partial class SettingsRegionalView : UserControl
    {
        public SettingsRegionalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves only when the DataContext is a SettingsGeneralViewModel; any other context, or
        /// none, makes the handler do nothing.
        /// </summary>
        private void SettingsGeneralView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.Settings.SettingsGeneralViewModel)?.Save();
        }
    }
}
