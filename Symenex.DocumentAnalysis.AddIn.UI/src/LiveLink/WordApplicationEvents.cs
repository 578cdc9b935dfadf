/*
 * Turns user activity in one Word document into higher-level events such as selection changes,
 * formatting shortcuts, undo, redo, cut, paste, select-all, typing, Enter, drag and drop and
 * dialogs opening. It does this by combining Word's WindowSelectionChange callback with
 * thread-scoped Windows keyboard and mouse hooks. The hook callbacks run as input arrives: they
 * update a shared set of modifier, pending-shortcut and block flags, and raise some events at
 * once. When Word then reports a selection change, the handler reads those flags to choose which
 * event to raise. Selection-carrying events pass through IsEventBlocked, which reads and clears
 * the block flags, and their arguments carry both the current and the previous selection snapshot.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Application = Microsoft.Office.Interop.Word.Application;
using Symenex.DocumentAnalysis.AnalysisClient.Logging;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    public partial class WordApplicationEvents : Disposable, IApplicationEvents

    {
        /// <summary>
        /// Word application object, taken from the watched document in the constructor; later calls
        /// read its live Selection.
        /// </summary>
        private readonly Application _word;
        private readonly Document _document;

        #region winApi
        /// <summary>
        /// The hook delegates are held in fields so they stay referenced while the unmanaged hook
        /// chain still calls them; a delegate held only in a local could be collected while the
        /// hook is installed.
        /// </summary>
        private WinApi.LowLevelKeyboardProc _procKeyboard;
        private WinApi.LowLevelMouseProc _procMouse;
        /// <summary>
        /// Hook handles; IntPtr.Zero means no hook, and DisconnectKeyboardAndMouseEvents only
        /// unhooks non-zero handles.
        /// </summary>
        private IntPtr _hookIdKeyboard = IntPtr.Zero;
        private IntPtr _hookIdMouse = IntPtr.Zero;
        /// <summary>
        /// Hook type identifiers passed to SetWindowsHookEx together with the current thread id, so
        /// only this thread's input is seen.
        /// </summary>
        private const int WhKeyboard = 2;
        private const int WhMouse = 7;
        /// <summary>
        /// Window handle compared with the foreground window before any hook message is processed.
        /// </summary>
        private readonly int _activeWindowHandle;
        /// <summary>
        /// Last key-down and key-up seen, stored as "wParam|lParam", so that an identical repeated
        /// message can be told apart from a new keystroke.
        /// </summary>
        private string _lastOneFullKeyDown = String.Empty;
        private string _lastOneFullKeyUp = String.Empty;
        #endregion

        #region flags

        /// <summary>
        /// Block flags set by navigation keys and mouse clicks; IsEventBlocked reads and clears
        /// them, so they suppress the selection-based event that follows the input.
        /// </summary>
        private bool _isBlockProcessingFromKeyboard;
        private bool _isBlockProcessingFromMouse;
        /// <summary>
        /// True while the key-up of the current keystroke should still be handled in full;
        /// key-downs that already raised an event clear it, so their key-up only updates modifier
        /// state.
        /// </summary>
        private bool _isProcessKeyUp;
        /// <summary>
        /// Set and cleared by BlockRaisingEvents and UnblockRaisingEvents; while set,
        /// IsEventBlocked rejects every event passed through it.
        /// </summary>
        private bool _isRaisingEventsBlocked;
        private bool _isIgnoreEvents;

        /// <summary>
        /// Modifier state, built only from hook messages: set on key-down and cleared on key-up or
        /// by Reset.
        /// </summary>
        private bool _isControlBtn;
        private bool _isAltBtn;
        private bool _isShift;
        private bool _isCtrlAPressed;
        /// <summary>
        /// Records a left-button press inside the document, so that a later release counts as a
        /// click only when its press was also seen.
        /// </summary>
        private bool _isMouseLeftButtonDown;
        private bool _isConnectedToEvents;
        /// <summary>
        /// Undo, redo and cut shortcuts seen on key-down but not yet reported; the next selection
        /// change consumes one of them and raises the matching event instead of SelectionChanged.
        /// </summary>
        private bool _isCtrlZPressed;
        private bool _isCtrlYPressed;
        private bool _isCtrlXPressed;

        /// <summary>
        /// Set by the Ctrl+D/F/G/H/N shortcuts so that the same key-down is not also reported as a
        /// literal key.
        /// </summary>
        private bool _isWindowOrPanelOpened;

        /// <summary>
        /// True between a left-button release inside the document and the next keystroke or
        /// selection change; IsItDragAndDrop requires it.
        /// </summary>
        private bool _isMouseClickedInsideDocument;

        private bool _isFirstTimeConnection = true;
        #endregion

        /// <summary>
        /// Text that, when found selected at a left-button release, lifts the mouse block; it is
        /// cleared once it has matched.
        /// </summary>
        private string _textSelectedByApplication = String.Empty;
        /// <summary>
        /// Story type and (start, end) of the selection last seen by IsEventBlocked, used to spot a
        /// selection moved by the same offset at both ends.
        /// </summary>
        private Tuple<WdStoryType, Tuple<int, int>> _selectedStoryRangeLast;

        #region CtrlEvents
        /// <summary>
        /// Times of the last Ctrl and Shift releases; MinValue means never, which gives a very
        /// large elapsed time in ProcessKeyUp.
        /// </summary>
        private DateTime _lastControlUp = DateTime.MinValue;

        private DateTime _lastShiftUp = DateTime.MinValue;

        #endregion
        //Events
        public event EventHandler<ApplicationEventArgs> SelectionChanged;
        public event EventHandler<ApplicationEventArgs> TextFormatted;
        public event EventHandler DragAndDropOccured;
        public event EventHandler CtrlVPressed;
        public event EventHandler<ApplicationEventArgs> CtrlZPressed;
        public event EventHandler<ApplicationEventArgs> CtrlYPressed;
        public event EventHandler<ApplicationEventArgs> CtrlXPressed;
        public event EventHandler CtrlAPressed;

        public event EventHandler<ApplicationEventArgs> EnterKeyPressed;
        public event EventHandler<ApplicationEventArgs> LiteralKeyDown;
        public event EventHandler<ApplicationEventArgs> OtherKeyPressed;
        public event EventHandler KeyPressedOutsideDocument;

        public event EventHandler WindowOrPanelOpened;

        public event EventHandler BreakingEventOccured;

        #region Private Definitions
        /// <summary>
        /// Set when the document reports Word version 15 or later; in that case the window
        /// visibility and activity checks in IsHookFitToConditionsToBeProcessed are skipped.
        /// </summary>
        private bool _isOffice2013AndBeyond;
        /// <summary>
        /// Taken only in RaiseEvent, around building the arguments and calling the handler.
        /// </summary>
        private readonly object _eventsLock = new object();

        /// <summary>
        /// Snapshot of the selection after the last handled selection change; it is null until the
        /// first one, which keeps IsItDragAndDrop false.
        /// </summary>
        private WordSelection _previousSelection = null;

        /// <summary>
        /// While this detector reports that it is working, selection changes are ignored entirely.
        /// </summary>
        private readonly IDocXtoolsDetector _docXtoolsDetector;

        private bool _disposed;

        #endregion


        private Document Document
        {
            get { return _document; }
        }



        /// <summary>
        /// Only stores dependencies and reads the version; no hooks or Word events are attached
        /// until the connection is made.
        /// </summary>
        public WordApplicationEvents(Document document, int activeWindowHandle, IDocXtoolsDetector docXtoolsDetector)
        {
            _document = document;
            _word = document.Application;
            _activeWindowHandle = activeWindowHandle;
            _docXtoolsDetector = docXtoolsDetector;

            int docVersion = document.GetWordVersion();
            if (docVersion >= 15)
            {
                _isOffice2013AndBeyond = true;
            }
        }

        [Conditional("DEBUG")]
        private void Log(string text, params object[] args)
        {
        }


        /// <summary>
        /// Disconnects before connecting, so hooks and handlers are not attached twice.
        /// </summary>
        public void Reconnect()
        {
            Disconnect(false);

            Connect();
        }

        /// <summary>
        /// Guards run first: a working detector, IsIgnoreEvents, a disconnected state, or a
        /// selection whose StoryType cannot be read all drop the change without updating
        /// _previousSelection.
        /// </summary>
        private void _wdEvents2_OnWindowSelectionChange(Selection selection)
        {
            if (_docXtoolsDetector.IsDocXtoolsWorking() || IsIgnoreEvents || !_isConnectedToEvents || IsSelectionOnExternalPane(selection))
            {
                return;
            }

            // Pending shortcuts take priority in the order undo, redo, cut; each is cleared before
            // raising, and these three go straight to their handlers without IsEventBlocked.
            if (_isCtrlZPressed)
            {
                _isCtrlZPressed = false;
                RaiseCtrlZPressed();
            }
            else if (_isCtrlYPressed)
            {
                _isCtrlYPressed = false;
                RaiseCtrlYPressed();
            }
            else if (_isCtrlXPressed)
            {
                _isCtrlXPressed = false;
                RaiseCtrlXPressed();
            }
            else if(IsItDragAndDrop(new WordSelection(selection), _previousSelection))
            {
                RaiseDragAndDropOccured();
            }
            else
            {
                RaiseSelectionChanged(selection);
            }

            // Updated after raising, so handlers receive the older selection as the previous one.
            _previousSelection = new WordSelection(selection);

            _isMouseClickedInsideDocument = false;
        }

        /// <summary>
        /// Goes through TryRaiseEvent, so document, explicit and input-based blocking all apply.
        /// </summary>
        private void RaiseSelectionChanged(Selection selection)
        {
            if (SelectionChanged != null)
                TryRaiseEvent(SelectionChanged, selection);
        }

        /// <summary>
        /// Raised with null arguments, without IsEventBlocked and without the lock.
        /// </summary>
        private void RaiseDragAndDropOccured()
        {
            if (DragAndDropOccured != null)
                DragAndDropOccured(this, null);
        }

        /// <summary>
        /// Uses Word's live selection instead of one passed in, and is subject to IsEventBlocked.
        /// </summary>
        private void RaiseTextFormatted()
        {
            if (TextFormatted != null)
                TryRaiseEvent(TextFormatted, _word.Selection);
        }

        private void RaiseEnterKeyPressed()
        {
            if (EnterKeyPressed != null)
                TryRaiseEvent(EnterKeyPressed, _word.Selection);
        }

        private void RaiseLiteralKeyDown()
        {
            if (LiteralKeyDown != null)
                TryRaiseEvent(LiteralKeyDown, _word.Selection);
        }

        private void RaiseOtherKeyPressed()
        {
            if (OtherKeyPressed != null)
                TryRaiseEvent(OtherKeyPressed, _word.Selection);
        }

        private void RaiseKeyPressedOutsideDocument()
        {
            if (KeyPressedOutsideDocument != null)
                KeyPressedOutsideDocument(this, null);
        }

        private void RaiseBreakingEventOccured()
        {
            if (BreakingEventOccured != null)
                BreakingEventOccured(this, null);
        }

        private void RaiseWindowOrPanelOpened()
        {
            if (WindowOrPanelOpened != null)
                WindowOrPanelOpened(this, null);
        }

        private void RaiseCtrlVPressed()
        {
            if (CtrlVPressed != null)
                CtrlVPressed(this, null);
        }

        /// <summary>
        /// Unlike the TryRaiseEvent path, this builds arguments without IsEventBlocked or the lock,
        /// so BlockRaisingEvents does not stop it.
        /// </summary>
        private void RaiseCtrlZPressed()
        {
            if (CtrlZPressed != null)
            {
                var eventArgs = GetApplicationEventArgs(_word.Selection);
                CtrlZPressed(this, eventArgs);
            }
        }

        private void RaiseCtrlYPressed()
        {
            if (CtrlYPressed != null)
            {
                var eventArgs = GetApplicationEventArgs(_word.Selection);
                CtrlYPressed(this, eventArgs);
            }
        }

        private void RaiseCtrlXPressed()
        {
            if (CtrlXPressed != null)
            {
                var eventArgs = GetApplicationEventArgs(_word.Selection);
                CtrlXPressed(this, eventArgs);
            }
        }

        private void RaiseCtrlAPressed()
        {
            if (CtrlAPressed != null)
                CtrlAPressed(this, null);
        }

        /// <summary>
        /// Checks IsEventBlocked first, which also clears the block flags as a side effect, so
        /// calling it uses up the pending block state even when the event is raised.
        /// </summary>
        private void TryRaiseEvent(EventHandler<ApplicationEventArgs> eventHandler, Selection selection)
        {
            if(!IsEventBlocked(selection))
                RaiseEvent(eventHandler, selection);
        }

        /// <summary>
        /// The handler runs while the lock is held, so a handler that waits on another thread
        /// taking this lock would stall.
        /// </summary>
        private void RaiseEvent(EventHandler<ApplicationEventArgs> eventHandler, Selection selection)
        {
            lock (_eventsLock)
            {
                ApplicationEventArgs eventArgs = GetApplicationEventArgs(selection);
                eventHandler(this, eventArgs);
            }
        }

        /// <summary>
        /// Pairs a fresh snapshot of the given selection with the stored previous snapshot, which
        /// may be null.
        /// </summary>
        private ApplicationEventArgs GetApplicationEventArgs(Selection selection)
        {
            return new ApplicationEventArgs(new WordSelection(selection), _previousSelection);
        }

        #region Event handling

        /// <summary>
        /// The delegates are stored in fields before they are passed to SetHook, so the hooks never
        /// reference delegates that could be collected.
        /// </summary>
        private void ConnectKeyboardAndMouseEvents()
        {
            _procKeyboard = HookCallbackKeyboard;
            _procMouse = HookCallbackMouse;
            _hookIdKeyboard = SetHook(_procKeyboard);
            _hookIdMouse = SetHook(_procMouse);
        }

        /// <summary>
        /// The handles are not reset here, so a later call unhooks the same handles again.
        /// </summary>
        private void DisconnectKeyboardAndMouseEvents()
        {
            if (_hookIdKeyboard != IntPtr.Zero)
                WinApi.UnhookWindowsHookEx(_hookIdKeyboard);
            if (_hookIdMouse != IntPtr.Zero)
                WinApi.UnhookWindowsHookEx(_hookIdMouse);
        }

        /// <summary>
        /// Installing the keyboard hook also clears the keyboard block flag, so a block left over
        /// from an earlier connection does not carry into this one.
        /// </summary>
        private IntPtr SetHook(WinApi.LowLevelKeyboardProc proc)
        {
            _isBlockProcessingFromKeyboard = false;
            return WinApi.SetWindowsHookEx(WhKeyboard, proc, IntPtr.Zero, WinApi.GetCurrentThreadId());
        }
        private IntPtr SetHook(WinApi.LowLevelMouseProc proc)
        {
            return WinApi.SetWindowsHookEx(WhMouse, proc, IntPtr.Zero, WinApi.GetCurrentThreadId());
        }

        /// <summary>
        /// Every path returns CallNextHookEx, so other hooks and Word still receive the key; this
        /// callback only observes.
        /// </summary>
        private IntPtr HookCallbackKeyboard(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (IsIgnoreEvents)
                return WinApi.CallNextHookEx(_hookIdKeyboard, nCode, wParam, lParam);

            // Any keystroke that reaches this point ends the click-inside-document window, even
            // when the key is not otherwise processed.
            _isMouseClickedInsideDocument = false;
            try
            {
                bool isKeyDown = this.IsKeyDown(lParam);
                bool isKeyUp = this.IsKeyUp(lParam);

                // Only nCode 0 messages that classify as key-down or key-up are handled, and only
                // while the foreground window and document checks pass.
                if (nCode == 0 && (isKeyDown || isKeyUp))
                {
                    if(IsHookFitToConditionsToBeProcessed())
                    {
                        if (this.IsInputInDocumentWindow())
                        {
                            if (nCode == 0 && isKeyDown)
                                ProcessKeyDown(wParam, lParam);
                            else if (nCode == 0 && isKeyUp)
                                ProcessKeyUp(wParam, lParam);
                        }
                        else
                        {
                            // Keys pressed while focus is outside the document window raise only
                            // this event, with no state changes.
                            this.RaiseKeyPressedOutsideDocument();
                        }
                    }
                }
            }
            catch
            {
                // On any exception the keyboard block flag is cleared, so a failure cannot leave a
                // later selection change suppressed.
                this._isBlockProcessingFromKeyboard = false;
                //ignore
            }
            return WinApi.CallNextHookEx(_hookIdKeyboard, nCode, wParam, lParam);
        }

        /// <summary>
        /// Classifies lParam as a signed 64-bit value against a fixed threshold: for example, 1
        /// counts as down and -5 as up; 0 and the threshold value itself count as neither.
        /// </summary>
        private bool IsKeyDown(IntPtr lParam)
        {
            var x = lParam.ToInt64();
            return (x > 0 && x < 3220000000);

        }
        private bool IsKeyUp(IntPtr lParam)
        {
            var x = lParam.ToInt64();
            return (x < 0 || x > 3220000000);

        }
        /// <summary>
        /// Handles a key-down in three steps: clear pending per-keystroke flags, drop repeated
        /// messages, then update state and possibly raise events; literal keys are checked last.
        /// </summary>
        private void ProcessKeyDown(IntPtr wParam, IntPtr lParam)
        {
            // Pending shortcut flags are cleared on every new key-down, so undo, redo or cut only
            // counts when Word's selection change arrives before another key.
            _isCtrlAPressed = false;
            _isCtrlZPressed = false;
            _isCtrlYPressed = false;
            _isCtrlXPressed = false;
            _isWindowOrPanelOpened = false;

            var key = (Keys)wParam;

            // A true result means the same message was already seen, and none of the flags above
            // are changed for it.
            if (CheckToSkipKeyDown(key, wParam, lParam))
            {
                return;
            }

            // Assumed true; any branch that raises an event on key-down clears it so the key-up
            // does nothing more.
            _isProcessKeyUp = true;
            switch (key)
            {
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    // Navigation keys set the keyboard block so that the caret movement they cause
                    // is not reported as SelectionChanged.
                    _isBlockProcessingFromKeyboard = true;
                    break;
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.Control:
                case Keys.ControlKey:
                    _isControlBtn = true;
                    break;
                case Keys.Alt:
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                    _isAltBtn = true;
                    break;
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.Shift:
                    _isShift = true;
                    break;
                case Keys.B:
                case Keys.I:
                case Keys.U:
                    if (_isControlBtn)
                    {
                        _isBlockProcessingFromKeyboard = false;
                        _isProcessKeyUp = false;
                        RaiseTextFormatted();
                    }
                    break;
                // F5 raises the event whatever the modifiers, but does not set
                // _isWindowOrPanelOpened, so a plain F5 never reaches the literal-key check.
                case Keys.F5:
                    RaiseWindowOrPanelOpened();
                    break;
                case Keys.D:
                case Keys.F:
                case Keys.G:
                case Keys.H:
                case Keys.N:
                    // Ctrl+D/F/G/H/N also clear the Ctrl flag and the last key-down, and set the
                    // keyboard block, so the resulting selection change is not reported.
                    if (_isControlBtn)
                    {
                        _isProcessKeyUp = false;
                        _isBlockProcessingFromKeyboard = true;
                        _isControlBtn = false;
                        _isWindowOrPanelOpened = true;
                        this._lastOneFullKeyDown = string.Empty;
                        RaiseWindowOrPanelOpened();
                    }
                    break;
                case Keys.Z:
                    // Undo is only marked as pending here; the event is raised from the
                    // selection-change handler.
                    if (_isControlBtn)
                    {
                        _isProcessKeyUp = false;
                        _isBlockProcessingFromKeyboard = false;
                        _isCtrlZPressed = true;
                    }
                    break;
                case Keys.Y:
                    if (_isControlBtn)
                    {
                        _isProcessKeyUp = false;
                        _isBlockProcessingFromKeyboard = false;
                        _isCtrlYPressed = true;
                    }
                    break;
                // Paste is reported immediately on key-down, unlike undo, redo and cut, which wait
                // for the selection change.
                case Keys.V:
                    if (_isControlBtn)
                    {
                        _isProcessKeyUp = false;
                        RaiseCtrlVPressed();
                        _isBlockProcessingFromKeyboard = false;
                    }
                    break;
                // Ctrl+A leaves _isProcessKeyUp true, so its key-up goes through the full
                // ProcessKeyUp switch, where A is a no-op.
                case Keys.A:
                    if (_isControlBtn)
                    {
                        _isCtrlAPressed = true;
                        _isBlockProcessingFromKeyboard = false;
                        RaiseCtrlAPressed();
                    }
                    break;
                case Keys.X:
                    if (_isControlBtn)
                    {
                        _isProcessKeyUp = false;
                        _isBlockProcessingFromKeyboard = false;
                        _isCtrlXPressed = true;
                    }
                    break;
            }

            // Literal keys are reported only without Alt or Ctrl and not after a panel shortcut;
            // Shift is allowed, so Shift+A counts, while Ctrl+B was handled above and does not.
            if (!_isAltBtn && !_isControlBtn && !_isWindowOrPanelOpened)
            {
                switch (key)
                {
                    case Keys.A:
                    case Keys.B:
                    case Keys.C:
                    case Keys.D:
                    case Keys.E:
                    case Keys.F:
                    case Keys.G:
                    case Keys.H:
                    case Keys.I:
                    case Keys.J:
                    case Keys.K:
                    case Keys.L:
                    case Keys.M:
                    case Keys.N:
                    case Keys.O:
                    case Keys.P:
                    case Keys.Q:
                    case Keys.R:
                    case Keys.S:
                    case Keys.T:
                    case Keys.U:
                    case Keys.V:
                    case Keys.W:
                    case Keys.X:
                    case Keys.Y:
                    case Keys.Z:
                    case Keys.D0:
                    case Keys.D1:
                    case Keys.D2:
                    case Keys.D3:
                    case Keys.D4:
                    case Keys.D5:
                    case Keys.D6:
                    case Keys.D7:
                    case Keys.D8:
                    case Keys.D9:
                    case Keys.NumPad0:
                    case Keys.NumPad1:
                    case Keys.NumPad2:
                    case Keys.NumPad3:
                    case Keys.NumPad4:
                    case Keys.NumPad5:
                    case Keys.NumPad6:
                    case Keys.NumPad7:
                    case Keys.NumPad8:
                    case Keys.NumPad9:
                    case Keys.Subtract:
                    case Keys.Divide:
                    case Keys.Decimal:
                    case Keys.Multiply:
                    case Keys.Add:
                    case Keys.Back:
                    case Keys.Space:
                    case Keys.Tab:
                    case Keys.OemPeriod:
                    case Keys.Oemcomma:
                    case Keys.Delete:
                    case Keys.OemMinus:

                    case Keys.OemQuotes:
                    case Keys.OemQuestion:
                    case Keys.Oemtilde:
                    case Keys.Oemplus:
                    case Keys.OemSemicolon:
                    case Keys.OemOpenBrackets:
                    case Keys.OemPipe:
                    case Keys.OemCloseBrackets:
                        // Clearing _isProcessKeyUp sends this key's key-up to ProcessSkippedKeyUp.
                        _isProcessKeyUp = false;
                        _isBlockProcessingFromKeyboard = false;
                        RaiseLiteralKeyDown();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when the key-down should be skipped. The message is compared with the
        /// stored last key-down and then stored, so an identical second message is skipped while
        /// the first is handled.
        /// </summary>
        private bool CheckToSkipKeyDown(Keys key, IntPtr wParam, IntPtr lParam)
        {
            var tempKeyValue = $"{wParam}|{lParam}";
            bool processKeyDown = string.Compare(this._lastOneFullKeyDown, tempKeyValue, StringComparison.OrdinalIgnoreCase) == 0;
            this._lastOneFullKeyDown = tempKeyValue;
            
            // Modifiers are never skipped, so their state flags are set even on repeats; V, Y and
            // Z with Ctrl held are also never skipped.
            switch (key)
            {
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.Control:
                case Keys.ControlKey:
                    processKeyDown = false;
                    break;
                case Keys.Alt:
                    processKeyDown = false;
                    break;
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.Shift:
                    processKeyDown = false;
                    break;
                case Keys.V:
                case Keys.Y:
                case Keys.Z:
                    if (_isControlBtn)
                    {
                        processKeyDown = false;
                    }
                    break;
            }

            return processKeyDown;
        }

        /// <summary>
        /// A key-up identical to the previous one sets the keyboard block and only updates modifier
        /// state; otherwise it is stored and processed.
        /// </summary>
        private void ProcessKeyUp(IntPtr wParam, IntPtr lParam)
        {
            var key = (Keys)wParam;
            var tempKeyValue = $"{wParam}|{lParam}";

            if (string.Compare(this._lastOneFullKeyUp, tempKeyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this._isBlockProcessingFromKeyboard = true;
                this.ProcessSkippedKeyUp(key);
                return;
            }

            this._lastOneFullKeyUp = tempKeyValue;
            // When key-down already raised an event for this keystroke, only modifier bookkeeping
            // runs.
            if (_isProcessKeyUp)
            {
                switch (key)
                {
                    // Character keys need nothing on key-up because LiteralKeyDown was raised on
                    // key-down; they reach here only when key-down skipped them, for example with
                    // Alt held.
                    case Keys.A:
                    case Keys.B:
                    case Keys.C:
                    case Keys.D:
                    case Keys.E:
                    case Keys.F:
                    case Keys.G:
                    case Keys.H:
                    case Keys.I:
                    case Keys.J:
                    case Keys.K:
                    case Keys.L:
                    case Keys.M:
                    case Keys.N:
                    case Keys.O:
                    case Keys.P:
                    case Keys.Q:
                    case Keys.R:
                    case Keys.S:
                    case Keys.T:
                    case Keys.U:
                    case Keys.V:
                    case Keys.W:
                    case Keys.X:
                    case Keys.Y:
                    case Keys.Z:
                    case Keys.D0:
                    case Keys.D1:
                    case Keys.D2:
                    case Keys.D3:
                    case Keys.D4:
                    case Keys.D5:
                    case Keys.D6:
                    case Keys.D7:
                    case Keys.D8:
                    case Keys.D9:
                    case Keys.NumPad0:
                    case Keys.NumPad1:
                    case Keys.NumPad2:
                    case Keys.NumPad3:
                    case Keys.NumPad4:
                    case Keys.NumPad5:
                    case Keys.NumPad6:
                    case Keys.NumPad7:
                    case Keys.NumPad8:
                    case Keys.NumPad9:
                    case Keys.Space:
                    case Keys.Tab:
                    case Keys.OemPeriod:
                    case Keys.Oemcomma:
                    case Keys.OemMinus:

                    case Keys.OemQuotes:
                    case Keys.OemQuestion:
                    case Keys.Oemtilde:
                    case Keys.Oemplus:
                    case Keys.OemSemicolon:
                    case Keys.OemOpenBrackets:
                    case Keys.OemPipe:
                    case Keys.OemCloseBrackets:
                        break;
                    case Keys.LControlKey:
                    case Keys.RControlKey:
                    case Keys.Control:
                    case Keys.ControlKey:
                        // Recording when Ctrl was released feeds the timing check in the default
                        // branch below.
                        _isControlBtn = false;
                        _lastControlUp = DateTime.Now;
                        break;
                    case Keys.Alt:
                    case Keys.Menu:
                    case Keys.LMenu:
                    case Keys.RMenu:
                        _isAltBtn = false;
                        break;
                    case Keys.ShiftKey:
                    case Keys.LShiftKey:
                    case Keys.RShiftKey:
                    case Keys.Shift:
                        _isShift = false;
                        _lastShiftUp = DateTime.Now;
                        break;
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                        // Navigation key-ups set the block again, covering a key-down that was
                        // skipped as a repeat.
                        _isBlockProcessingFromKeyboard = true;
                        break;
                    // Enter is reported on key-up only, after clearing the keyboard block so that
                    // flag alone does not suppress it.
                    case Keys.Enter:
                        _isBlockProcessingFromKeyboard = false;
                        RaiseEnterKeyPressed();
                        break;
                    default:
                        try
                        {
                            // Any other key raises OtherKeyPressed only when the document has
                            // paragraphs, the first paragraph's ID is not empty, and Ctrl is not
                            // held; Word object-model exceptions are swallowed.
                            if (_word.ActiveDocument.Paragraphs.Count > 0
                                && !string.IsNullOrEmpty(_word.ActiveDocument.Paragraphs[1].ID)
                                && !_isControlBtn)
                            {
                                double sinceControlUp = TimeSpan.FromTicks(DateTime.Now.Ticks - _lastControlUp.Ticks).TotalMilliseconds;
                                double sinceShiftUp = TimeSpan.FromTicks(DateTime.Now.Ticks - _lastShiftUp.Ticks).TotalMilliseconds;
                                // Example: Ctrl released 200 ms ago and Shift 2000 ms ago gives
                                // neither 200 > 500 nor 2000 < 500, so no event; after Ctrl has
                                // been up for 600 ms the event is raised.
                                if (sinceControlUp > 500 || sinceShiftUp < 500)
                                {
                                    _isBlockProcessingFromKeyboard = false;
                                    RaiseOtherKeyPressed();
                                }
                            }
                        }
                        catch
                        {
                            //ignore
                        }
                        break;
                }
            }
            else
            {
                ProcessSkippedKeyUp(key);
            }
        }

        /// <summary>
        /// Only clears the modifier flags and stamps the release times; no events are raised.
        /// </summary>
        private void ProcessSkippedKeyUp(Keys key)
        {
            switch (key)
            {
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.Control:
                case Keys.ControlKey:
                    _isControlBtn = false;
                    _lastControlUp = DateTime.Now;
                    break;
                case Keys.Alt:
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                    _isAltBtn = false;
                    break;
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.Shift:
                    _isShift = false;
                    _lastShiftUp = DateTime.Now;
                    break;
            }
        }

        /// <summary>     
        /// Determines whether the keyboard focus is in the document window.     
        /// </summary>     
        /// <returns>    <c>true</c> if the document window has the focus; otherwise, <c>false</c>. </returns> 
        public bool IsInputInDocumentWindow()
        {
            var isInputInDocumentWindow = false;

            // Ordinal, case-sensitive match of the focused window's class name with "_WwG", the
            // class this code treats as the document window.
            if (string.CompareOrdinal(WinApi.GetFocusedWindowClassName(), "_WwG") == 0)
            {
                isInputInDocumentWindow = true;
            }

            return isInputInDocumentWindow;
        }

        /// <summary>
        /// The point counts as inside only when the focused window has a non-zero handle, has class
        /// "_WwG", and its screen rectangle contains the point, edges included; any exception is
        /// logged and gives false.
        /// </summary>
        public bool IsInputInDocumentWindow(MouseHookStruct mouseInfo)
        {
            var isInputInDocumentWindow = false;
            try
            {
                var hwnd = WinApi.GetFocusedWindowHandle();
                var windowClassName = WinApi.GetFocusedWindowClassName(hwnd);

                if (hwnd != 0 && string.CompareOrdinal(windowClassName, "_WwG") == 0)
                {
                    var rect = new WinApiRect();
                    if (WinApi.GetWindowRect(hwnd, ref rect) > 0)
                    {
                        var xPos = mouseInfo.pt.x;
                        var yPos = mouseInfo.pt.y;
                        if (rect.Left <= xPos &&
                            rect.Right >= xPos &&
                            rect.Top <= yPos &&
                            rect.Bottom >= yPos)
                        {
                            isInputInDocumentWindow = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Instance.WriteWarning("OnlyWord Error Catched.", e);
            }
            return isInputInDocumentWindow;

        }

        /// <summary>
        /// Observes left-button presses and releases in the document window and always forwards the
        /// message to the next hook.
        /// </summary>
        private IntPtr HookCallbackMouse(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (IsIgnoreEvents)
                return WinApi.CallNextHookEx(_hookIdMouse, nCode, wParam, lParam);

            // The structure is read before the nCode check, so it is marshalled even for messages
            // that are passed straight on.
            var mouseHookStruct = (MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseHookStruct));

            if (nCode < 0)
            {
                return WinApi.CallNextHookEx(_hookIdMouse, nCode, wParam, lParam);
            }

            if (nCode == 0 && IsHookFitToConditionsToBeProcessed())
            {
                var mouseMessages = (MouseMessages)wParam;
                // Only left-button down and up messages that land inside the focused document
                // window are processed.
                if ((mouseMessages == MouseMessages.WM_LBUTTONDOWN || mouseMessages == MouseMessages.WM_LBUTTONUP)
                    && IsInputInDocumentWindow(mouseHookStruct))
                {
                    if (mouseMessages == MouseMessages.WM_LBUTTONDOWN)
                    {
                        _isBlockProcessingFromMouse = true;
                        _isMouseLeftButtonDown = true;
                    }
                    else if (mouseMessages == MouseMessages.WM_LBUTTONUP)
                    {
                        // A release counts as a click inside the document only when its press was
                        // also seen there.
                        if(_isMouseLeftButtonDown)
                        {
                            _isCtrlAPressed = false;
                            _isBlockProcessingFromMouse = true;
                            _isMouseLeftButtonDown = false;
                            _isMouseClickedInsideDocument = true;
                        }
                        // Runs on every qualifying release, and may lift the mouse block when the
                        // application's own selected text is current.
                        HandleMouseLeftButtonReleased();
                    }
                    // If the block was lifted but focus is on a window of class "NetUIHWND", the
                    // block is set again.
                    if(_isBlockProcessingFromMouse == false && string.Compare(WinApi.GetFocusedWindowClassName(), "NetUIHWND", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _isBlockProcessingFromMouse = true;
                    }
                }
            }
            return WinApi.CallNextHookEx(_hookIdMouse, nCode, wParam, lParam);
        }

        /// <summary>
        /// True only when the foreground window is the one given to the constructor and the
        /// document has an active window; before version 15 that window must also be visible and
        /// active. Any exception raises BreakingEventOccured and returns false.
        /// </summary>
        private bool IsHookFitToConditionsToBeProcessed()
        {
            bool isHookFitToConditionsToBeProcessed = false;
            int foreGroundWindow = WinApi.GetForegroundWindow();
            try
            {
                isHookFitToConditionsToBeProcessed = foreGroundWindow == _activeWindowHandle &&
                                       Document != null &&
                                       Document.ActiveWindow != null &&
                                       ((!_isOffice2013AndBeyond && Document.ActiveWindow.Visible && Document.ActiveWindow.Active) || _isOffice2013AndBeyond);
            }
            catch(Exception)
            {
                RaiseBreakingEventOccured();
            }

            return isHookFitToConditionsToBeProcessed;
        }

        /// <summary>
        /// Needs a click inside the document, a non-empty current selection, a previous snapshot
        /// that NotEqual reports as different, and the same text in both.
        /// </summary>
        private bool IsItDragAndDrop(WordSelection currentSelection, WordSelection previousSelection)
        {
            return _isMouseClickedInsideDocument
                   && currentSelection.Start != currentSelection.End
                   && (previousSelection != null && (currentSelection.NotEqual(previousSelection))
                   && currentSelection.Text == previousSelection.Text);
        }

        /// <summary>
        /// Compares Word's current selection text with the recorded text; on a match the mouse
        /// block is cleared and the recorded text is emptied.
        /// </summary>
        private void HandleMouseLeftButtonReleased()
        {
            if (!string.IsNullOrEmpty(_textSelectedByApplication)
                && _word.Selection.Text == _textSelectedByApplication)
            {
                _isBlockProcessingFromMouse = false;
                _textSelectedByApplication = string.Empty;
            }
        }

        /// <summary>
        /// Reading StoryType is used as a probe: a COMException means the selection is treated as
        /// outside the document panes; other exceptions propagate.
        /// </summary>
        private bool IsSelectionOnExternalPane(Selection selection)
        {
            try
            {
                var tmp = selection.StoryType;
            }
            catch (COMException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when an event should not be raised, and clears the block flags on every
        /// path after the document check.
        /// </summary>
        private bool IsEventBlocked(Selection selection)
        {
            try
            {
                // A selection in another document blocks the event at once and leaves the block
                // flags as they were; a failure while comparing raises BreakingEventOccured and
                // continues.
                if (Document != null && Document.FullName != selection.Document.FullName)
                {
                    return true;
                }
            }
            catch(Exception)
            {
                RaiseBreakingEventOccured();
            }

            // Explicit blocking, or a call made from inside Paragraph.SelectNumber as seen in the
            // stack trace, blocks the event and clears both block flags.
            if (_isRaisingEventsBlocked || Environment.StackTrace.Contains("Microsoft.Office.Interop.Word.Paragraph.SelectNumber"))
            {
                _isBlockProcessingFromMouse = false;
                _isBlockProcessingFromKeyboard = false;
                return true;
            }

            // Built from Word's live selection rather than the argument, as story type plus
            // (start, end).
            var currentStoryRange = new Tuple<WdStoryType, Tuple<int, int>>(_word.Selection.StoryType, new Tuple<int, int>(_word.Selection.Start, _word.Selection.End));

            if (_isBlockProcessingFromMouse)
            {
                if (_selectedStoryRangeLast != null)
                {
                    // A mouse block is lifted when a non-empty selection in the same story has
                    // moved by the same non-zero offset at both ends: last 10–15 and now 20–25
                    // gives 10 and 10, so it is lifted; last 10–15 and now 10–20 gives 0, so it
                    // stays blocked.
                    if (currentStoryRange.Item1 == _selectedStoryRangeLast.Item1 && 
                        (currentStoryRange.Item2.Item2 - currentStoryRange.Item2.Item1) > 0 &&
                        (_selectedStoryRangeLast.Item2.Item2 - _selectedStoryRangeLast.Item2.Item1) >= 0)
                    {
                        int previousStartPoint = currentStoryRange.Item2.Item1 - _selectedStoryRangeLast.Item2.Item1;
                        int previousEndPoint = currentStoryRange.Item2.Item2 - _selectedStoryRangeLast.Item2.Item2;
                        if (previousStartPoint != 0 && previousStartPoint == previousEndPoint)
                        {
                            _isBlockProcessingFromMouse = false;
                        }
                    }
                }
                // The range is stored before deciding, so the next comparison is always made
                // against this selection.
                _selectedStoryRangeLast = currentStoryRange;

                if (_isBlockProcessingFromMouse)
                {
                    _isBlockProcessingFromMouse = false;
                    _isBlockProcessingFromKeyboard = false;
                    return true;
                }
                _isBlockProcessingFromMouse = false;
                _isBlockProcessingFromKeyboard = false;
            }
            _selectedStoryRangeLast = currentStoryRange;

            // A keyboard block suppresses exactly this event and is then cleared together with the
            // mouse block.
            if (_isBlockProcessingFromKeyboard)
            {
                _isBlockProcessingFromMouse = false;
                _isBlockProcessingFromKeyboard = false;
                return true;
            }
            // When nothing blocks, the flags and both key-repeat histories are reset, so the next
            // identical keystroke is treated as new.
            _isBlockProcessingFromMouse = false;
            _isBlockProcessingFromKeyboard = false;
            _lastOneFullKeyUp = string.Empty;
            _lastOneFullKeyDown = string.Empty;
            var className = WinApi.GetFocusedWindowClassName();
            // Focus on either of these window classes counts as a dialog or edit control having
            // taken over: BreakingEventOccured is raised and the event blocked.
            if (string.Compare(className, "bosa_sdm_Microsoft Office Word 12.0", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(className, "RichEdit20W", StringComparison.OrdinalIgnoreCase) == 0 )
            {
                RaiseBreakingEventOccured();
                return true;
            }
            // Focus on a "NetUIHWND" window blocks the event without raising BreakingEventOccured.
            if (string.Compare(className, "NetUIHWND", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Read on each left-button release inside the document; HandleMouseLeftButtonReleased
        /// empties it once it matches the selection.
        /// </summary>
        public string TextSelectedByApplication
        {
            get { return _textSelectedByApplication; }
            set { _textSelectedByApplication = value; }
        }

        /// <summary>
        /// Clears only the modifier flags; pending shortcuts, block flags and key histories are
        /// left as they are.
        /// </summary>
        public void Reset()
        {
            _isControlBtn = false;
            _isShift = false;
            _isAltBtn = false;
        }

        /// <summary>
        /// Affects only events that pass through IsEventBlocked; undo, redo, cut, paste, select-all
        /// and the events raised directly are not stopped.
        /// </summary>
        public void BlockRaisingEvents()
        {
            _isRaisingEventsBlocked = true;
        }

        public void UnblockRaisingEvents()
        {
            _isRaisingEventsBlocked = false;
        }

        /// <summary>
        /// When true, both hook callbacks pass messages straight through and the selection-change
        /// handler returns without updating any state.
        /// </summary>
        public bool IsIgnoreEvents
        {
            get { return _isIgnoreEvents; }
            set { _isIgnoreEvents = value; }
        }
    }
}
