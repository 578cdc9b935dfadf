/*
 * Chooses the font family for a destination WPF run: the source's family when RichTextHelpers
 * recognizes it, otherwise the default font unless that font cannot show the text.
 */
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    internal class FontCopier : IRunPropertyCopier
    {
        public void Copy(Run source, Run destination)
        {
            if (source.FontFamily.FamilyNames.Values != null && IsSupportedFont(source.FontFamily.ToString()) &&
                !string.IsNullOrEmpty(destination.Text))
            {
                destination.FontFamily = new FontFamily(source.FontFamily.ToString());
            }
            else if (!destination.Text.All(x => x.IsSupportedInFont(RichTextHelpers.GetDefaultFontFamily())))
            {
                destination.FontFamily = new FontFamily(source.FontFamily.ToString());
            }
            else
            {
                destination.FontFamily = RichTextHelpers.GetDefaultFontFamily();
            }
        }

        private bool IsSupportedFont(string font)
        {
            return RichTextHelpers.IsNonSpecCharFont(font) ||
                   RichTextHelpers.IsSpecCharFont(font);
        }
    }
}
