/*
 * Panel code-behind that captures its view model when loaded and disables the view model's assign
 * buttons while a combo box dropdown is open, re-enabling them when it closes.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for FixReferencesPanelView.xaml
    /// </summary>
    public partial class FixReferencesPanelView
    {
        /// <summary>
        /// Read by both combo handlers, so they rely on Loaded having run with a
        /// FixReferencesPanelViewModel DataContext.
        /// </summary>
        private FixReferencesPanelViewModel _viewModel;
        public FixReferencesPanelView()
        {
            InitializeComponent();

            // Captured on each Loaded, so a DataContext change is seen only after the next Loaded.
            Loaded += (sender, args) =>
            {
                _viewModel = DataContext as FixReferencesPanelViewModel;
            };
        }

        private void AssignReferencesPanelView_OnComboOpened(object sender, RoutedEventArgs e)
        {
            _viewModel.DisableAssignButtons = true;
        }
        private void AssignReferencesPanelView_OnComboClosed(object sender, RoutedEventArgs e)
        {
            _viewModel.DisableAssignButtons = false;
        }
    }
}
