/*
 * Dialog window deriving from BaseWindow; its constructor only loads its XAML-defined content.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class RelatedDocumentsDialogView : BaseWindow
    {
        public RelatedDocumentsDialogView()
        {
            InitializeComponent();
        }
    }
}
