/*
 * Code-behind for a settings category view; it loads its XAML and scrolls the content to the
 * bottom when the New button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsDefaultCategoryView.xaml
    /// </summary>
    public partial class SettingsDefaultCategoryView : UserControl
    {
        public SettingsDefaultCategoryView()
        {
            InitializeComponent();
        }

        private void ButtonNew_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer.ScrollToBottom();
        }
    }
}
