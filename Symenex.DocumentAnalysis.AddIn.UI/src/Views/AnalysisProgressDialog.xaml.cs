/*
 * Code-behind for the analysis progress dialog; it only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class AnalysisProgressDialog
    {
        public AnalysisProgressDialog()
        {
            InitializeComponent();
        }
    }
}
