/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for ItemStatusControl.xaml
    /// </summary>
    public partial class ItemStatusControl : UserControl
    {
        public ItemStatusControl()
        {
            InitializeComponent();
        }
    }
}
