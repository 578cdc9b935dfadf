/*
 * Shows Word's own Insert Symbol dialog from behind a WPF window that has no size, border or
 * taskbar entry, and reports the character the user picked and its font. The constructor only
 * finds the document and prepares the window. All the work runs in the Loaded handler, which sets
 * DialogResult, so the window has to be shown with ShowDialog. Callers read SelectedSymbol and
 * SelectedFontFamily only when the result is true. The user's selection in Word is saved before
 * the dialog opens and selected again afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Word = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    internal class InsertSymbolDialog : Window
    {
        private readonly Word.Document _wordDocument;

        /// <summary>
        /// With no document given, the active document of a running Word instance is used. No
        /// running Word (COMException) and no active document both end as ArgumentNullException.
        /// </summary>
        public InsertSymbolDialog(Word.Document wordDocument)
        {
            if (wordDocument == null)
            {
                try
                {
                    var application = (Word.Application)Marshal.GetActiveObject("Word.Application");
                    wordDocument = application.ActiveDocument;
                    if (wordDocument == null)
                    {
                        throw new ArgumentNullException(nameof(wordDocument));
                    }
                }
                catch (COMException)
                {
                    throw new ArgumentNullException(nameof(wordDocument));
                }
            }

            _wordDocument = wordDocument;
            this.MakeInvisible();
            this.Loaded += this.OnLoaded;
        }

        public string SelectedSymbol { get; private set; }

        public FontFamily SelectedFontFamily { get; private set; }

        /// <summary>
        /// Zero size and a transparent background keep the window out of sight while Word's dialog
        /// is up; WPF allows AllowsTransparency only with WindowStyle None.
        /// </summary>
        private void MakeInvisible()
        {
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = WindowStyle.None;
            this.ShowInTaskbar = false;
            this.Background = Brushes.Transparent;
            this.AllowsTransparency = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Duplicate gives a separate range, so collapsing the live selection below does not
            // move this saved copy.
            var wordRange = this._wordDocument.Application.Selection.Range.Duplicate;
            var wordSelection = this._wordDocument.Application.Selection;

            wordSelection.Collapse(); //Safety measure (InsertSymbol dialog does not overwrite selected text)

            dynamic symbolWordDialog = this._wordDocument.Application.Dialogs[Word.WdWordDialog.wdDialogInsertSymbol];
            // Zero is the "nothing picked" marker tested below, so it is set before display.
            symbolWordDialog.CharNum = 0;

            // Display shows the dialog and lets the code read CharNum and Font afterwards.
            symbolWordDialog.Display();

            int symbolIdentifier = Convert.ToInt32(symbolWordDialog.CharNum);

            // Example: a CharNum of -3 becomes 0x10000 - 3 = 65533 (0xFFFD).
            if (symbolIdentifier < 0)
            {
                //If the char is beyond the bounds of a short, Word returns it as a negative number.
                symbolIdentifier = 0x10000 + symbolIdentifier;
            }

            if (symbolIdentifier != 0)
            {
                string fontName = Convert.ToString(symbolWordDialog.Font);
                this.SelectedFontFamily = new FontFamily(fontName);

                this.SelectedSymbol = char.ConvertFromUtf32(symbolIdentifier);
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }

            // Runs on both outcomes, so the original selection is always restored.
            wordRange.Select();
        }
    }
}
