using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for TileControl.xaml
    /// </summary>
    public partial class TileControl : UserControl
    {
        /// <summary>
        /// No logic beyond loading the XAML.
        /// </summary>
        public TileControl()
        {
            InitializeComponent();
        }
    }
}
