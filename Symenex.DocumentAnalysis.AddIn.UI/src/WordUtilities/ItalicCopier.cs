/*
 * Copies only italic from one WPF Run to another: the destination is made italic when the source
 * is italic, and otherwise keeps its own style.
 */
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    internal class ItalicCopier : IRunPropertyCopier
    {
        public void Copy(Run source, Run destination)
        {
            FontStyle XamlItalic = FontStyles.Italic;

            if (XamlItalic.Equals(source.FontStyle))
            {
                destination.FontStyle = XamlItalic;
            }
        }
    }
}
