/*
 * Code-behind for the tile dashboard results view, which forwards help clicks to its view model
 * and blocks some arrow keys on a combobox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    /// <summary>
    /// Interaction logic for ResultsView.xaml
    /// </summary>
    public partial class ResultsView : UserControl
    {
        public ResultsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A hard cast: a DataContext of another type throws InvalidCastException, while a null
        /// context yields null, which the help handler tolerates.
        /// </summary>
        public ViewModels.TileDashboard.ResultsViewModel ViewModel => (ViewModels.TileDashboard.ResultsViewModel)DataContext;

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e);
        }

        private void ComboboxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Down and Right handled in the preview phase keeps them from reaching the
            // combobox's own key handling.
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }
    }
}
