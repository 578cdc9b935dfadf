using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    /// <summary>
    /// An implementation of <see cref="IRichTextSelectionFormatter"/> that formats
    /// text with subscript.
    /// </summary>
    internal class SubscriptFormatter : IRichTextSelectionFormatter
    {
        /// <summary>
        /// Toggles the subscripting of a selection.
        /// </summary>
        /// <param name="selection">The selection to toggle the subscript formatting on.</param>
        public void Toggle(TextSelection selection)
        {
            var formatValue = IsApplied(selection)
                ? BaselineAlignment.Baseline
                : BaselineAlignment.TextBottom;

            selection.ApplyPropertyValue(Inline.BaselineAlignmentProperty, formatValue);
        }

        /// <summary>
        /// Tells whether selection is subscripted or not.
        /// </summary>
        /// <param name="selection">The selection to check for subscript formatting.</param>
        /// <returns><c>true</c> if selection is formatted with subscript, <c>false</c> otherwise.</returns>
        public bool IsApplied(TextSelection selection)
        {
            var propertyValue = selection.GetPropertyValue(Inline.BaselineAlignmentProperty);
            return Equals(propertyValue, BaselineAlignment.TextBottom);
        }
    }
}
