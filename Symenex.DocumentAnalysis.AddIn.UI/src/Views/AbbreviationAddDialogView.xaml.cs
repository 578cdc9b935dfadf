/*
 * Dialog window derived from BaseWindow; its constructor only loads the XAML-defined content.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class AbbreviationAddDialogView : BaseWindow
    {
        public AbbreviationAddDialogView()
        {
            InitializeComponent();
        }
    }
}
