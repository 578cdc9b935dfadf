/*
 * Code-behind for the task pane's login control; it does nothing beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for TaskPaneLoginView.xaml
    /// </summary>
    public partial class TaskPaneLoginView : UserControl
    {
        public TaskPaneLoginView()
        {
            InitializeComponent();
        }
    }
}
