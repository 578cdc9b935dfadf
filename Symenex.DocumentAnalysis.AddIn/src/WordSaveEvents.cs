/*
 * Detects when Word has finished saving a document and raises DocumentAfterSave with the document,
 * its full name and a window handle. DocumentBeforeSave records the name and saved state, then
 * finds Word's top-level window by caption. When the save is expected to write something, it
 * subclasses that window. TempWindowProc then watches the window's messages; a WM_SETTEXT, meaning
 * a title change, runs DocumentHasBeenSavedHandler, which compares the state before and after the
 * save and raises the event. The subclass removes itself once a save is seen or after a run of
 * unrelated messages, and Dispose removes it if it is still attached.
 */
using System;
using System.Runtime.InteropServices;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Wd = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn
{
    public class DocSaveArgs : EventArgs
    {
        /// <summary>
        /// Document is the active document when the save was detected; DocHwnd is the window that
        /// received the WM_SETTEXT.
        /// </summary>
        public object Document;
        public string DocumentName;
        public IntPtr DocHwnd;

        public DocSaveArgs(object doc, string docName, IntPtr docHwnd)
        {
            Document = doc;
            DocumentName = docName;
            DocHwnd = docHwnd;
        }
    }

    public partial class WordSaveEvents : IDisposable
    {
        public delegate void DocSaveEventHandler(object sender, DocSaveArgs e);
        public event DocSaveEventHandler DocumentAfterSave;

        private const int WM_SETTEXT = 0xC;
        /// <summary>
        /// When true, the event fires only when the full name changed; otherwise it also fires for
        /// an in-place save of a document that had changes.
        /// </summary>
        private readonly bool _trackSaveWithNewNameOnly;
        private Wd.Application _wordApp;
        private IntPtr _wordAppHwnd;

        private static IExtendedLogger _logger;
        /// <summary>
        /// Held in a field so the delegate given to SetWindowSubclass stays reachable while the
        /// window can still call it; the same instance must be passed to RemoveWindowSubclass.
        /// </summary>
        private Subclassproc _tempWindowProc;

        public bool Pause;

        private string  _activeDocFullNameBeforeSave;
        /// <summary>
        /// doc.Saved as it was before the save (true means no pending changes). It is forced to
        /// false for documents that have no location, so their first save counts as a change.
        /// </summary>
        private bool    _documentSaved;

        private string _activeDocFullNameAfterSave;
        private IntPtr _docHwnd;
        private bool   _injectedWindowProc;
        /// <summary>
        /// Controls when TempWindowProc unhooks itself: -1 means waiting, a positive value counts
        /// down unrelated messages, and 0 means remove the subclass.
        /// </summary>
        private int    _messageCounter;
        private readonly UIntPtr _subclassId;

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport(@"Comctl32.dll")]
        public static extern bool SetWindowSubclass(IntPtr hwnd, Subclassproc callback, UIntPtr id, UIntPtr data);

        [DllImport(@"Comctl32.dll")]
        public static extern int DefSubclassProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

        [DllImport(@"Comctl32.dll")]
        public static extern bool RemoveWindowSubclass(IntPtr hWnd, Subclassproc pfnSubclass, UIntPtr uIdSubclass);


        public delegate int Subclassproc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam, UIntPtr uIdSubclass, UIntPtr dwRefData);

        ~WordSaveEvents()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The subclass put on Word's window before a save must go, or the window calls into a freed delegate.
            if (_injectedWindowProc && RemoveWindowSubclass(_wordAppHwnd, _tempWindowProc, _subclassId))
            {
                _injectedWindowProc = false;
            }

            // From the finalizer (disposing false), only the native subclass is removed; the Word
            // event handlers are detached only on an explicit Dispose.
            if (disposing && _wordApp != null)
            {
                _wordApp.DocumentBeforeSave -= _wordApp_DocumentBeforeSave;
                _wordApp.DocumentBeforeClose -= _wordApp_DocumentBeforeClose;
                _wordApp = null;
            }
        }

        /// <summary>
        /// The title joins the document caption and the application caption with " - " in one order
        /// or the other, so both orders are tried, e.g. "Report.docx - Word" then "Word -
        /// Report.docx". Returns IntPtr.Zero if neither matches or a COM call throws.
        /// </summary>
        private IntPtr FindWordWindow(string docCaption)
        {
            try
            {
                var windowCaption = docCaption + " - " + _wordApp.Caption;
                var result        = FindWindow("OpusApp", windowCaption);

                if (result.ToInt32() == 0)
                {
                    windowCaption = _wordApp.Caption + " - " + docCaption;
                    result        = FindWindow("OpusApp", windowCaption);
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
                return IntPtr.Zero;
            }
        }

        private void _wordApp_DocumentBeforeSave(Wd.Document doc, ref bool saveAsUi, ref bool cancel)
        {
            try
            {
                if (Pause)
                {
                    return;
                }

                _activeDocFullNameBeforeSave = doc.FullName;
                _documentSaved               = doc.Saved;
                _wordAppHwnd                 = IntPtr.Zero;

                if (doc.ActiveWindow != null && doc.ActiveWindow.Caption != null)
                {
                    _wordAppHwnd = FindWordWindow(doc.ActiveWindow.Caption);
                }

                // An empty Path means the document has no location yet, unless its name starts
                // with ::ODMA. In that case a document with changes, saved without the Save As
                // dialog, leaves here. Otherwise _documentSaved becomes false, so the first save
                // will count as a change.
                if (doc.Path.Length == 0 && !doc.FullName.StartsWith("::ODMA"))
                {
                    if (!_documentSaved && !saveAsUi)
                    {
                        return;
                    }
                    _documentSaved = false;
                }

                // A save without the Save As dialog of a document that has no pending changes
                // writes nothing new, so no window is watched.
                if (!saveAsUi && doc.Saved)
                {
                    return;
                }

                if (_wordAppHwnd != IntPtr.Zero)
                {
                    UIntPtr id = UIntPtr.Zero;

                    // Only one hook is set at a time. A second save before the first is detected
                    // keeps the existing hook, which then compares against the fields just
                    // overwritten.
                    if (!_injectedWindowProc)
                    {
                        _tempWindowProc = TempWindowProc;

                        if (SetWindowSubclass(_wordAppHwnd, _tempWindowProc, _subclassId, id))
                        {
                            _injectedWindowProc = true;
                            _messageCounter     = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }

        private void _wordApp_DocumentBeforeClose(Wd.Document doc, ref bool cancel)
        {
        }

        /// <summary>
        /// Worked example: after hooking, the counter is -1. A listed message other than WM_SETTEXT
        /// sets it to 5, and each unlisted message lowers it by one, so after five of them the next
        /// message removes the subclass. A WM_SETTEXT with a saved active document runs the
        /// handler, sets 0 and unhooks. One whose document is still unsaved leaves the counter
        /// unchanged and keeps waiting.
        /// </summary>
        private int TempWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam, UIntPtr uIdSubclass, UIntPtr dwRefData)
        {
            const uint wmHasCalled   = 0x0005;
            const uint wmPaint       = 0x000F;
            const uint wmWindowPosCh = 0x001C;
            const uint wmNcHitTest   = 0x0084;

            int result = 0;

            switch (uMsg)
            {
                case wmHasCalled:
                case WM_SETTEXT:
                case wmPaint:
                case wmWindowPosCh:
                case wmNcHitTest:
                {
                    // The message is passed on first, so Word has processed it before the active
                    // document's name and Saved flag are read.
                    result = DefSubclassProc(hWnd, uMsg, wParam, lParam);

                    if (uMsg == WM_SETTEXT && _wordApp.Documents.Count > 0)
                    {
                        try
                        {
                            _activeDocFullNameAfterSave = _wordApp.ActiveDocument.FullName;
                            _docHwnd                    = hWnd;

                            if (_wordApp.ActiveDocument.Saved)
                            {
                                DocumentHasBeenSavedHandler();
                            }
                            else
                            {
                                return result;
                            }

                            _messageCounter = 0;
                        }
                        catch (Exception ex)
                        {
                            _logger?.RecordException(ex);
                        }
                    }
                    else
                    {
                        _messageCounter = 5;
                        return result;
                    }

                    break;
                }
            }

            if (_messageCounter == 0)
            {
                if (RemoveWindowSubclass(hWnd, _tempWindowProc, uIdSubclass))
                {
                    _injectedWindowProc = false;
                }

                return result;
            }

            if (_messageCounter > 0)
            {
                _messageCounter--;
            }

            return DefSubclassProc(hWnd, uMsg, wParam, lParam);
        }


        /// <summary>
        /// In both modes the event fires only if the active document still has the name read in
        /// TempWindowProc. The name-only mode further requires that the name changed since before
        /// the save.
        /// </summary>
        private void DocumentHasBeenSavedHandler()
        {
            try
            {
                DocSaveArgs args;

                if (_trackSaveWithNewNameOnly)
                {
                    if (!_activeDocFullNameBeforeSave.Equals(_activeDocFullNameAfterSave))
                    {
                        if (_activeDocFullNameAfterSave == _wordApp.ActiveDocument.FullName)
                        {
                            args = new DocSaveArgs(_wordApp.ActiveDocument, _activeDocFullNameAfterSave, _docHwnd);
                            DocumentAfterSave?.Invoke(this, args);
                        }
                    }
                }
                else
                {
                    bool docFullNameChanged = false;

                    if (!_activeDocFullNameBeforeSave.Equals(_activeDocFullNameAfterSave))
                    {
                        docFullNameChanged = true;
                    }

                    if (_activeDocFullNameAfterSave == _wordApp.ActiveDocument.FullName)
                    {
                        // For a document with changes saved in place: Path is non-empty, Saved is
                        // now true and _documentSaved is false, so the event fires. If the
                        // document had no changes, _documentSaved is true and nothing fires unless
                        // the name changed.
                        if (((_wordApp.ActiveDocument.Path.Length > 0 ||
                              _activeDocFullNameAfterSave.StartsWith("::ODMA")) &&
                             _wordApp.ActiveDocument.Saved &&
                             !_documentSaved)
                            | docFullNameChanged)
                        {
                            // After a rename, Saved is set to true so the document reads as saved
                            // even if Word has not yet cleared the flag.
                            if (docFullNameChanged && !_wordApp.ActiveDocument.Saved)
                            {
                                _wordApp.ActiveDocument.Saved = true;
                            }

                            args = new DocSaveArgs(_wordApp.ActiveDocument, _activeDocFullNameAfterSave, _docHwnd);

                            if (DocumentAfterSave != null)
                            {
                                // The new name and saved state become the baseline, but only when
                                // a handler is attached. A further title change for the same save
                                // then fails the test above.
                                _activeDocFullNameBeforeSave = _activeDocFullNameAfterSave;
                                _documentSaved               = true;
                                DocumentAfterSave(this, args);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.RecordException(ex);
            }
        }
    }
}
