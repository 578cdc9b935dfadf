namespace Telbeno.Zalsatia.Preferences
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using System.Windows.Documents;
    using System.Text.RegularExpressions;
    using Telbeno.Zalsatia.Logger;
    /// <summary>
    /// Provides functionality to assign a LinqToXml to a textblock for 'blanket' style formatting of text
    /// </summary>
    public static class TextBlockExtention
    {
        /// <summary>
        /// Wrapper function to assign a LinqToXml document to the Inline property of a textblock
        /// </summary>
        public static readonly DependencyProperty InlineProperty = DependencyProperty.RegisterAttached("Inline", typeof(XElement), typeof(TextBlockExtention), new PropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// Gets a LinqToXml document
        /// </summary>
        /// <param name="element">TextBlock</param>
        /// <returns>LinqToXml object</returns>
        public static XElement GetInline(DependencyObject element)
        {
            // The argument check throws inside the try, so a null element is logged and returns
            // null rather than reaching the caller.
            try
            {
                if (element == null) throw new ArgumentNullException("element");

                return element.GetValue(InlineProperty) as XElement;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Sets a LinqToXml document
        /// </summary>
        /// <param name="element">TextBlock</param>
        /// <param name="value">LinqToXML document</param>
        public static void SetInline(DependencyObject element, XElement value)
        {
            try
            {
                // As in GetInline, a null element is only logged, and the value is silently not
                // set.
                if (element == null) throw new ArgumentNullException("element");

                element.SetValue(InlineProperty, value);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Parses XML to a Span and assigns it to the first inline of a the TextBlock
        /// </summary>
        /// <param name="sender">TextBlock</param>
        /// <param name="e">Event args</param>
        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // get the textblock
                TextBlock textBlock = sender as TextBlock;
                // Attaching to anything other than a TextBlock does nothing.
                if (textBlock == null) return;

                // get the stored Linq To Xml document
                XElement doc = e.NewValue as XElement;
                // Existing inlines are cleared first, so setting the property to null leaves the
                // TextBlock empty.
                textBlock.Inlines.Clear();
                if (doc == null)
                    return;

                // Inlines are rebuilt from the new value, replacing the text previously shown.
                Run run = null;

                //if there are no child element, assume its plain string.
                if (!doc.HasElements)
                {
                    // Leaf element: runs of whitespace, including newlines from XML indentation,
                    // collapse to one space. For example, "  a\n   b " becomes "a b".
                    run = new Run(Regex.Replace(doc.Value, @"\s+", " ").Trim());
                    textBlock.Inlines.Add(run);
                }
                else
                {
                    // loop through each element adding it to the inlines collection
                    foreach (XElement element in doc.Elements())
                    {
                        // Each child gets a trailing space so neighbouring elements do not run
                        // together; nested markup is flattened to its text.
                        run = new Run(Regex.Replace(element.Value, @"\s+", " ").Trim() + " ");

                        if (element.Attribute("FontStyle") != null && !string.IsNullOrWhiteSpace(element.Attribute("FontStyle").Value))
                        {
                            FontStyle fontStyle = FontStyles.Normal;
                            // Values other than Italic and Oblique, compared case-sensitively,
                            // reset the style to Normal instead of keeping the inherited one.
                            if (element.Attribute("FontStyle").Value == "Italic")
                            {
                                fontStyle = FontStyles.Italic;
                            }
                            else if (element.Attribute("FontStyle").Value == "Oblique")
                            {
                                fontStyle = FontStyles.Oblique;
                            }

                            run.FontStyle = fontStyle;
                        }

                        if (element.Attribute("FontSize") != null && !string.IsNullOrWhiteSpace(element.Attribute("FontSize").Value))
                        {
                            // Uses the current culture, so "10.5" can fail on comma-decimal
                            // locales; a bad value throws and stops the remaining elements.
                            run.FontSize = Convert.ToDouble(element.Attribute("FontSize").Value);
                        }
                        if (element.Attribute("Foreground") != null && !string.IsNullOrWhiteSpace(element.Attribute("Foreground").Value))
                        {
                            System.Windows.Media.Brush color = System.Windows.Media.Brushes.Black;
                            // Only "Gray" maps to DarkGray; any other non-blank value gives Black.
                            if (element.Attribute("Foreground").Value == "Gray")
                            {
                                color = System.Windows.Media.Brushes.DarkGray;
                            }

                            run.Foreground = color;
                        }

                        textBlock.Inlines.Add(run);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
