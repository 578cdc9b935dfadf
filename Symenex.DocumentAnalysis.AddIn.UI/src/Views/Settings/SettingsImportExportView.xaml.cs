/*
 * Code-behind for the settings import and export control; it only loads the markup, with no
 * handlers of its own.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsImportExportView.xaml
    /// </summary>
    public partial class SettingsImportExportView : UserControl
    {
        public SettingsImportExportView()
        {
            InitializeComponent();
        }
    }
}
