/*
 * Code-behind for the main window; its constructor only runs InitializeComponent to build the
 * layout declared in XAML.
 */
using System.Windows;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.UI.ViewModel;

namespace Telbeno.Zalsatia.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
