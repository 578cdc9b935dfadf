/*
 * Shows a context menu through a window. The constructor gives the menu its view model and builds
 * the items, the window's Loaded event opens the menu, and closing the menu closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for MarkIncompleteContextMenuWindow.xaml
    /// </summary>
    public partial class MarkIncompleteContextMenuWindow : Window
    {
        public MarkIncompleteContextMenuWindow(MarkIncompleteContextMenuViewModel dataContext)
        {
            InitializeComponent();
            // This must come before SetMenuItems, because ViewModel reads the context back from
            // the menu. A null argument makes the next call throw.
            ContextMenu.DataContext = dataContext;
            ViewModel.SetMenuItems();
        }

        /// <summary>
        /// Yields null if the menu's DataContext is replaced with another type.
        /// </summary>
        public MarkIncompleteContextMenuViewModel ViewModel => ContextMenu.DataContext as MarkIncompleteContextMenuViewModel;

        private void MarkIncompleteContextMenuWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ContextMenu.IsOpen = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
