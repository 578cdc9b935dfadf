/*
 * Code-behind for a message box window built on BaseWindow; it only loads its XAML layout.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class SuppressableMessageBoxView : BaseWindow
    {
        public SuppressableMessageBoxView()
        {
            InitializeComponent();
        }
    }
}
