/*
 * Lets a rich text box toggle one kind of formatting on a WPF TextSelection and check whether it
 * is applied.
 */
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    internal interface IRichTextSelectionFormatter
    {
        void Toggle(TextSelection selection);
        bool IsApplied(TextSelection selection);
    }
}
