/*
 * Carries superscript and subscript from a source WPF run to a destination by setting the
 * destination's baseline alignment, then shrinks its font size to match.
 */
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    internal class BaselineAlignmentCopier : IRunPropertyCopier
    {
        public void Copy(Run source, Run destination)
        {
            if (source.BaselineAlignment == BaselineAlignment.TextTop ||
                source.Typography.Variants == FontVariants.Superscript)
            {
                destination.BaselineAlignment = BaselineAlignment.TextTop;
            }

            // Checked after the superscript case, so a source that matches both conditions ends up
            // as TextBottom.
            if (source.BaselineAlignment == BaselineAlignment.TextBottom ||
                source.Typography.Variants == FontVariants.Subscript)
            {
                destination.BaselineAlignment = BaselineAlignment.TextBottom;
            }

            // Scales from the destination's current alignment and size, not the source's: with
            // TextTop, 12 becomes 8.4, and a second Copy on the same run shrinks it again to 5.88.
            destination.FontSize = this.GetFontSizeByBaselineAlignment(destination.BaselineAlignment,
                                                                       destination.FontSize);
        }

        public double GetFontSizeByBaselineAlignment(BaselineAlignment alignment, double originalFontSize)
        {
            double fontSize;
            // Only TextTop and TextBottom change the size; every other alignment returns it
            // unchanged.
            switch (alignment)
            {
                case BaselineAlignment.TextBottom:
                    fontSize = originalFontSize * 0.7;
                    break;
                case BaselineAlignment.TextTop:
                    fontSize = originalFontSize * 0.7;
                    break;
                case BaselineAlignment.Baseline:
                    fontSize = originalFontSize;
                    break;
                default:
                    fontSize = originalFontSize;
                    break;
            }
            return fontSize;
        }
    }
}
