/*
 * Code-behind for a loader control; the constructor only loads its markup.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    public partial class LoaderControl
    {
        public LoaderControl()
        {
            this.InitializeComponent();
        }
    }
}
