/*
 * Code-behind for the main settings control, which tells its view model to close when the control
 * is unloaded outside a settings dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsMainControlView.xaml
    /// </summary>
    public partial class SettingsMainControlView : UserControl
    {
        public SettingsMainControlView()
        {
            InitializeComponent();
        }

        private void SettingsMainControlView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // With a SettingsDialogView ancestor nothing happens here; the close call, passing
            // true, runs only when no such ancestor is found.
            if (Parent.FindAncestor<SettingsDialogView>() == null)
            {
                (DataContext as SettingsMainControlViewModel)?.OnClose(true);
            }
        }
    }
}
