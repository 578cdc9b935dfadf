using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    /// <summary>
    /// An implementation of <see cref="IRichTextSelectionFormatter"/> that formats
    /// text with superscript.
    /// </summary>
    internal class SuperscriptFormatter : IRichTextSelectionFormatter
    {
        /// <summary>
        /// Toggles the superscripting of a selection.
        /// </summary>
        /// <param name="selection">The selection to toggle the superscript formatting on.</param>
        public void Toggle(TextSelection selection)
        {
            // Superscript and subscript share one property, so applying TextTop also removes any
            // subscript on the selection.
            var formatValue = IsApplied(selection)
                ? BaselineAlignment.Baseline
                : BaselineAlignment.TextTop;

            // Setting Baseline clears the alignment, which is how the toggle turns superscript
            // off.
            selection.ApplyPropertyValue(Inline.BaselineAlignmentProperty, formatValue);
        }

        /// <summary>
        /// Tells whether selection is superscripted or not.
        /// </summary>
        /// <param name="selection">The selection to check for superscript formatting.</param>
        /// <returns><c>true</c> if selection is formatted with superscript, <c>false</c> otherwise.</returns>
        public bool IsApplied(TextSelection selection)
        {
            var propertyValue = selection.GetPropertyValue(Inline.BaselineAlignmentProperty);
            // A mixed selection does not equal TextTop, so it counts as not superscripted and the
            // next toggle superscripts it all.
            return Equals(propertyValue, BaselineAlignment.TextTop);
        }
    }
}
