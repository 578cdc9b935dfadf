/*
 * Code-behind for the tile dashboard sort panel; it only loads its markup.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard
{
    /// <summary>
    /// Interaction logic for SortPanelView.xaml
    /// </summary>
    public partial class SortPanelView : UserControl
    {
        public SortPanelView()
        {
            InitializeComponent();
        }
    }
}
