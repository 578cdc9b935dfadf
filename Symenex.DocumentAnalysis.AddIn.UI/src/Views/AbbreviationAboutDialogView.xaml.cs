using System.Windows;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for AbbreviationAboutDialogView.xaml
    /// </summary>
    public partial class AbbreviationAboutDialogView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AbbreviationAboutDialogView()
        {
            // All content and bindings for the about dialog come from the XAML.
            InitializeComponent();
        }
    }
}
