/*
 * Code-behind whose constructor only runs InitializeComponent to build the view from its XAML
 * markup, holding no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class AbbreviationAddFormView
    {
        public AbbreviationAddFormView()
        {
            InitializeComponent();
        }
    }
}
