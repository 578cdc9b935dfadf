using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for TaskPaneView.xaml
    /// </summary>
    public partial class TaskPaneView : UserControl
    {
        /// <summary>
        /// No logic here; bindings and layout live in the XAML.
        /// </summary>
        public TaskPaneView()
        {
            InitializeComponent();
        }
    }
}
