/*
 * Code-behind for the settings dialog window, derived from BaseWindow; it only loads its XAML.
 */
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsDialogView.xaml
    /// </summary>
    public partial class SettingsDialogView : BaseWindow
    {
        public SettingsDialogView()
        {
            InitializeComponent();
        }
    }
}
