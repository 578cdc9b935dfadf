/*
 * Dialog window deriving from BaseWindow whose constructor only loads its XAML content.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class WarningDialogView : BaseWindow
    {
        public WarningDialogView()
        {
            InitializeComponent();
        }
    }
}
