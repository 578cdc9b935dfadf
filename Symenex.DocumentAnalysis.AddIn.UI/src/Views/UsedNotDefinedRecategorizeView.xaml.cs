/*
 * Window code-behind deriving from BaseWindow; the constructor only loads the XAML-defined content
 * and adds no behaviour of its own.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for UsedNotDefinedRecategorizeView.xaml
    /// </summary>
    public partial class UsedNotDefinedRecategorizeView : BaseWindow
    {
        public UsedNotDefinedRecategorizeView()
        {
            InitializeComponent();
        }
    }
}
