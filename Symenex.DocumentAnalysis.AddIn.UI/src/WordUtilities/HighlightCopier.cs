/*
 * Copies the background brush of a source WPF run onto a destination run, assigning the same brush
 * instance, or null when the source has none.
 */
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public class HighlightCopier : IRunPropertyCopier
    {
        public void Copy(Run source, Run destination)
        {
            destination.Background = source.Background;
        }
    }
}
