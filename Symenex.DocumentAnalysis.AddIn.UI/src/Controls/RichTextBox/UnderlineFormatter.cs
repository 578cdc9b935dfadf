using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    /// <summary>
    /// An implementation of <see cref="IRichTextSelectionFormatter"/> that formats
    /// text with an underline.
    /// </summary>
    internal class UnderlineFormatter : IRichTextSelectionFormatter
    {
        /// <summary>
        /// Toggles the underline formatting of a selection.
        /// </summary>
        /// <param name="selection">The selection on which toggle the underline formatting.</param>
        public void Toggle(TextSelection selection)
        {
            // A mixed selection reports an unset value rather than Underline, so it is not applied
            // and the toggle underlines the whole selection.
            var formatValue = IsApplied(selection)
                ? new TextDecorationCollection()
                : TextDecorations.Underline;

            // An empty collection replaces the whole decoration collection, so removing underline also drops
            // any strikethrough or overline on the selection.
            selection.ApplyPropertyValue(Inline.TextDecorationsProperty, formatValue);
        }

        /// <summary>
        /// Tells whether the selection is formatted with underline.
        /// </summary>
        /// <param name="selection">The selection to check for underline formatting.</param>
        /// <returns><c>true</c> if selection is formatted with underline, <c>false</c> otherwise.</returns>
        public bool IsApplied(TextSelection selection)
        {
            var propertyValue = selection.GetPropertyValue(Inline.TextDecorationsProperty);
            // Equality with the shared Underline collection only holds when the selection has
            // exactly underline and nothing else.
            return Equals(propertyValue, TextDecorations.Underline);
        }
    }
}
