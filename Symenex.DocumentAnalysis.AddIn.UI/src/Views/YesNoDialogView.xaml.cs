/*
 * Dialog window derived from BaseWindow; construction only loads its XAML.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class YesNoDialogView : BaseWindow
    {
        public YesNoDialogView()
        {
            InitializeComponent();
        }
    }
}
