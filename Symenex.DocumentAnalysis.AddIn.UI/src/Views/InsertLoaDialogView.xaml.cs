using System.Windows;
using System.Windows.Threading;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class InsertLoaDialogView : BaseWindow
    {
        /// <summary>
        /// Shown as a BaseWindow; its behaviour is defined in the XAML.
        /// </summary>
        public InsertLoaDialogView()
        {
            InitializeComponent();
        }
    }
}
