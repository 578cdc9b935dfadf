/*
 * Code-behind for the research settings control, which saves its view model's settings whenever
 * the control unloads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsResearchView.xaml
    /// </summary>
    public partial class SettingsResearchView : UserControl
    {
        public SettingsResearchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A DataContext that is null or not a SettingsResearchViewModel skips the save.
        /// </summary>
        private void SettingsResearchView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.Settings.SettingsResearchViewModel)?.Save();
        }
    }
}
