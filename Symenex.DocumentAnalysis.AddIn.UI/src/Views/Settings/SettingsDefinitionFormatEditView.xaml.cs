/*
 * Code-behind for the definition-format edit control. When its edit form raises EditFormLoaded,
 * the control hands the event on by calling UILoaded on the view model bound as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsDefinitionFormatEditView.xaml
    /// </summary>
    public partial class SettingsDefinitionFormatEditView : UserControl
    {
        public SettingsDefinitionFormatEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is unset or of another type; EditFormLoaded calls through it
        /// without a null check, so the view model must be bound before that handler runs.
        /// </summary>
        private SettingsDefinitionFormatEditViewModel ViewModel => DataContext as SettingsDefinitionFormatEditViewModel;

        private void EditFormLoaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.UILoaded();
        }
    }
}
