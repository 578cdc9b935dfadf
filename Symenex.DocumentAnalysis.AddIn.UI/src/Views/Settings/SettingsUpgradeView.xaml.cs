/*
 * Code-behind for the upgrade settings control; it only loads the markup and defines no handlers.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsUpgradeView.xaml
    /// </summary>
    public partial class SettingsUpgradeView : UserControl
    {
        public SettingsUpgradeView()
        {
            InitializeComponent();
        }
    }
}
