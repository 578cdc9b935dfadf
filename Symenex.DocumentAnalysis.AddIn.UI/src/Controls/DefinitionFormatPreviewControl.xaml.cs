/*
 * Code-behind whose only job is loading the preview control's markup through InitializeComponent.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    public partial class DefinitionFormatPreviewControl
    {
        public DefinitionFormatPreviewControl()
        {
            this.InitializeComponent();
        }
    }
}
