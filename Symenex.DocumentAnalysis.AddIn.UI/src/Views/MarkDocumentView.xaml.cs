using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for MarkDocumentView.xaml
    /// </summary>
    public partial class MarkDocumentView : UserControl
    {
        /// <summary>
        /// No logic here; layout and bindings live in the XAML.
        /// </summary>
        public MarkDocumentView()
        {
            InitializeComponent();
        }
    }
}
