/*
 * A single-method contract for copying properties between two WPF Run objects.
 */
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
  interface IRunPropertyCopier
  {
    void Copy(Run source, Run destination);
  }
}
