/*
 * Code-behind for the settings menu control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsMenuView.xaml
    /// </summary>
    public partial class SettingsMenuView : UserControl
    {
        public SettingsMenuView()
        {
            InitializeComponent();
        }
    }
}
