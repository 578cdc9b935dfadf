/*
 * Code-behind for the list of improper-phrase groups in settings, which only loads its markup.
 */
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsImproperPhrasesGroupListView.xaml
    /// </summary>
    public partial class SettingsImproperPhrasesGroupListView : UserControl
    {
        public SettingsImproperPhrasesGroupListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed access to the DataContext; null when the context is unset or is not a
        /// SettingsImproperPhrasesGroupListViewModel.
        /// </summary>
        private SettingsImproperPhrasesGroupListViewModel ViewModel => DataContext as SettingsImproperPhrasesGroupListViewModel;
    }
}
