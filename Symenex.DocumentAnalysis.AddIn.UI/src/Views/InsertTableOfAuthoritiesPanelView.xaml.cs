using System.Windows;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for InsertTableOfAuthoritiesDialogView.xaml
    /// </summary>
    public partial class InsertTableOfAuthoritiesDialogView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InsertTableOfAuthoritiesDialogView()
        {
            InitializeComponent();
        }
    }
}
