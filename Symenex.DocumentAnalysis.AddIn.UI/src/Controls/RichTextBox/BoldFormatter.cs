/*
 * Toggles bold weight on a rich-text selection by reading its current weight and applying the
 * opposite.
 */
using System.Windows;
using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    class BoldFormatter : IRichTextSelectionFormatter
    {
        public void Toggle(TextSelection selection)
        {
            var newWeight = this.IsApplied(selection) ? FontWeights.Normal : FontWeights.Bold;

            selection.ApplyPropertyValue(TextElement.FontWeightProperty, newWeight);
        }

        public bool IsApplied(TextSelection selection)
        {
            // A selection mixing weights reports UnsetValue, which is not Bold, so Toggle then
            // makes the whole selection bold.
            return object.Equals(selection.GetPropertyValue(TextElement.FontWeightProperty), FontWeights.Bold);
        }
    }
}
