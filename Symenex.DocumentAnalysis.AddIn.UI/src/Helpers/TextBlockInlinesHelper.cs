/*
 * An attached string property that lets a TextBlock show formatted text. On each change, the
 * TextBlock's inlines are replaced by the ones RunsHelper.GetInlinesFromWordMlRuns builds from the
 * string and the TextBlock's font size.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class TextBlockInlinesHelper
    {
        public static readonly DependencyProperty RunsOrTextProperty =
            DependencyProperty.RegisterAttached("RunsOrText", typeof(string), typeof(TextBlockInlinesHelper), new PropertyMetadata(null, RunBindingPropertyChangedCallback));

        public static void SetRunsOrText(UIElement element, string value)
        {
            element.SetValue(RunsOrTextProperty, value);
        }

        public static string GetRunsOrText(UIElement element)
        {
            return (string)element.GetValue(RunsOrTextProperty);
        }

        private static void RunBindingPropertyChangedCallback(DependencyObject dependencyObject,DependencyPropertyChangedEventArgs e)
        {
            // Only a TextBlock given a non-null string reacts, so setting the value back to null
            // leaves the current inlines in place.
            if (!(dependencyObject is TextBlock textBlock) || !(e.NewValue is string))
            {
                return;
            }
            // Clearing first stops runs from an earlier value staying in front of the new ones.
            textBlock.Inlines.Clear();
            var convertedRuns = RunsHelper.GetInlinesFromWordMlRuns((string)e.NewValue, textBlock.FontSize);
            textBlock.Inlines.AddRange(convertedRuns);
        }

    }
}
