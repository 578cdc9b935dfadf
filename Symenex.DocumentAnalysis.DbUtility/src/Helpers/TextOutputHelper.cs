#region using
using System;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Symenex.DocumentAnalysis.DbUtility.Helpers
{
    /// <summary>
    /// Helper clas for display of operation info in RichTextBox control.
    /// </summary>
    public static class TextOutputHelper
    {
        /// <summary>
        /// Displays operation information on RichTextBox.
        /// </summary>
        /// <param name="textBox">RichTextBox object, reference to output control.</param>
        /// <param name="infoText">Information text to display.</param>
        /// <param name="color">Display font color.</param>
        public static void DisplayInfo(RichTextBox textBox, string infoText, Color? color = null)
        {
            // A null color falls back to black, matching the plain first-line output.
            var dispColor = color ?? Color.Black;
            AppendText(textBox, Environment.NewLine + infoText, dispColor);
        }

        /// <summary>
        /// Displays operation ERROR information on RichTextBox in red. 
        /// Puts text on next line.
        /// </summary>
        /// <param name="textBox">RichTextBox object, reference to output control.</param>
        /// <param name="errorText">Error text to display.</param>
        public static void DisplayError(RichTextBox textBox, string errorText)
        {
            // The newline is prepended, not appended, so the last line never ends with an empty
            // line below it.
            AppendText(textBox, Environment.NewLine + errorText, Color.Red);
        }

        /// <summary>
        /// Displays input results info at top of RichTextBox. Does not add next line.
        /// </summary>
        /// <param name="textBox">RichTextBox object, reference to output control.</param>
        /// <param name="text">Text to display.</param>
        public static void DisplayFirstLine(RichTextBox textBox, string text)
        {
            // No leading newline, so when called on an empty box the text starts on the first
            // line.
            AppendText(textBox, text, Color.Black);
        }

        /// <summary>
        /// Appends text to the end of RichTextBox control.
        /// </summary>
        /// <param name="textBox">RichTextBox object to which text is sent for display.</param>
        /// <param name="text">Text to display.</param>
        /// <param name="color">Display font color.</param>
        private static void AppendText(RichTextBox textBox, string text, Color color)
        {
            // Moving the caret to the end with no selection makes the next color setting apply to
            // newly typed text only, so earlier lines keep their colors.
            textBox.SelectionStart = textBox.TextLength;
            textBox.SelectionLength = 0;
            // The color must be set after the caret is placed; setting it first would recolor
            // whatever selection existed before.
            textBox.SelectionColor = color;
            textBox.AppendText(text);
            // Restoring the control's default color keeps any later text not written through this
            // helper from inheriting the last message's color.
            textBox.SelectionColor = textBox.ForeColor;
        }

    } // End class
} // End namespace
