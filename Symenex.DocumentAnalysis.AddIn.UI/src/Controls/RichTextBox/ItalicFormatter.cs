/*
 * Toggles italic on a rich-text selection: IsApplied checks the current font style and Toggle
 * applies its opposite.
 */
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    class ItalicFormatter : IRichTextSelectionFormatter
    {
        public void Toggle(TextSelection selection)
        {
            var newStyle = this.IsApplied(selection) ? FontStyles.Normal : FontStyles.Italic;

            selection.ApplyPropertyValue(TextElement.FontStyleProperty, newStyle);
        }

        public bool IsApplied(TextSelection selection)
        {
            // With mixed styles in the selection the value is UnsetValue rather than Italic, so a
            // toggle italicizes all of it.
            var currentStyle = selection.GetPropertyValue(TextElement.FontStyleProperty);

            return object.Equals(currentStyle, FontStyles.Italic);
        }
    }
}
