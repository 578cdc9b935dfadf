using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for ConformCapitalizationPanelView.xaml
    /// </summary>
    public partial class ConformCapitalizationPanelView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConformCapitalizationPanelView()
        {
            InitializeComponent();

        }
    }
}
