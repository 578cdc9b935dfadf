/*
 * Code-behind for the definitions settings category view; it loads its XAML and scrolls the
 * content to the bottom when the New button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsDefinitionsCategoryView.xaml
    /// </summary>
    public partial class SettingsDefinitionsCategoryView : UserControl
    {
        public SettingsDefinitionsCategoryView()
        {
            InitializeComponent();
        }

        private void ButtonNew_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer.ScrollToBottom();
        }
    }
}
