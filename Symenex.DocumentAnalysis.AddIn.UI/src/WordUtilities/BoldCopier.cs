/*
 * Copies bold weight from one WPF run to another.
 */
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    internal class BoldCopier : IRunPropertyCopier
    {
        public void Copy(Run source, Run destination)
        {
            // Any other source weight leaves the destination's weight untouched.
            if (source.FontWeight == FontWeights.Bold)
            {
                destination.FontWeight = FontWeights.Bold;
            }
        }
    }
}
