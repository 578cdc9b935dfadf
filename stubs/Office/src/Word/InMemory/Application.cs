// A stand-in for Microsoft Word's application object: the open documents, their windows and selection, the options,
// and the application events, raised when the stand-in's own methods run (Open, Close, Save, Activate, Select).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word.InMemory;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>Word, held in memory. The first one made is the running instance that new Document() joins.</summary>
    public class ApplicationClass : Application
    {
        internal static ApplicationClass Running;
        internal readonly List<DocumentClass> Docs = new List<DocumentClass>();
        internal DocumentClass Active;
        private readonly OptionsImpl _options = new OptionsImpl();
        private readonly UndoRecordImpl _undo = new UndoRecordImpl();

        public ApplicationClass()
        {
            if (Running == null) Running = this;
            UserName = Environment.UserName;
            UserInitials = UserName.Length > 0 ? UserName.Substring(0, 1).ToUpperInvariant() : "";
        }

        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_MailMergeBeforeMergeEventHandler MailMergeBeforeMerge;
        public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        public event ApplicationEvents4_ProtectedViewWindowDeactivateEventHandler ProtectedViewWindowDeactivate;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;

        private static COMException NoDocument() => new COMException("This command is not available because no document is open.", unchecked((int)0x800A1066));

        public Document ActiveDocument => Active ?? throw NoDocument();
        public Window ActiveWindow => Active?.Window ?? throw NoDocument();
        public Application Application => this;
        /// <summary>The stand-in opens no document in Protected View.</summary>
        public ProtectedViewWindow ActiveProtectedViewWindow => null;
        /// <summary>
        /// This stub gives fixed values for Build and Version. Word reports those of the installed
        /// copy.
        /// </summary>
        public string Build => "16.0.0.0";
        public string Caption { get; set; } = "Word";
        public Dialogs Dialogs => new DialogsImpl();
        public Documents Documents => new DocumentsImpl(this);
        public int Language => CultureInfo.InstalledUICulture.LCID;
        public Options Options => _options;
        public bool ScreenUpdating { get; set; } = true;
        public Selection Selection => Active?.Selection ?? throw NoDocument();
        public bool ShowWindowsInTaskbar { get; set; } = true;
        public string UserInitials { get; set; }
        public string UserName { get; set; }
        public string Version => "16.0";
        public Windows Windows => new WindowsImpl(Docs.Select(d => (Window)d.Window));
        public Microsoft.Office.Core.CommandBars CommandBars => new CommandBarsImpl();
        public Microsoft.Office.Core.LanguageSettings LanguageSettings => new LanguageSettingsImpl();
        public UndoRecord UndoRecord => _undo;

        /// <summary>
        /// This stub has an empty body here. Word brings its window to the front.
        /// </summary>
        public void Activate() { }
        public float InchesToPoints(float Inches) => Inches * 72f;
        public void ScreenRefresh() { }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (var doc in Docs.ToList()) doc.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
            if (Running == this) Running = null;
        }

        /// <summary>Opens a .docx or Word XML file, or gives the document already open from that file.</summary>
        internal DocumentClass Open(string path)
        {
            var full = System.IO.Path.GetFullPath(path);
            var doc = Docs.FirstOrDefault(d => string.Equals(d.FullName, full, StringComparison.OrdinalIgnoreCase));
            if (doc != null) { doc.Activate(); return doc; }
            doc = new DocumentClass(this, Package.Load(full), full);
            Docs.Add(doc);
            DocumentOpen?.Invoke(doc);
            doc.Activate();
            return doc;
        }

        internal void Added(DocumentClass doc)
        {
            Docs.Add(doc);
            NewDocument?.Invoke(doc);
            doc.Activate();
        }

        internal void Activated(DocumentClass doc)
        {
            if (Active == doc) return;
            if (Active != null) WindowDeactivate?.Invoke(Active, Active.Window);
            Active = doc;
            WindowActivate?.Invoke(doc, doc.Window);
            DocumentChange?.Invoke();
        }

        internal bool BeforeClose(DocumentClass doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            return cancel;
        }

        internal void Closed(DocumentClass doc)
        {
            Docs.Remove(doc);
            if (Active == doc)
            {
                Active = null;
                if (Docs.Count > 0) Activated(Docs[Docs.Count - 1]);
                else DocumentChange?.Invoke();
            }
        }

        internal bool BeforeSave(DocumentClass doc, bool saveAsUi)
        {
            bool cancel = false;
            // A handler's change to saveAsUi is dropped in this stub. In Word, setting it to true
            // makes Word show the Save As dialog.
            DocumentBeforeSave?.Invoke(doc, ref saveAsUi, ref cancel);
            return cancel;
        }

        internal void SelectionChanged(SelectionImpl selection) => WindowSelectionChange?.Invoke(selection);

        /// <summary>Runs a mail merge of a document: raises MailMergeBeforeMerge, which may cancel it.</summary>
        internal bool BeforeMerge(DocumentClass doc, int startRecord, int endRecord)
        {
            bool cancel = false;
            MailMergeBeforeMerge?.Invoke(doc, startRecord, endRecord, ref cancel);
            return cancel;
        }

        internal void ProtectedViewDeactivated(ProtectedViewWindow window) => ProtectedViewWindowDeactivate?.Invoke(window);
    }
}

namespace Microsoft.Office.Interop.Word.InMemory
{
    public sealed class DocumentsImpl : Documents
    {
        private readonly ApplicationClass _app;
        internal DocumentsImpl(ApplicationClass app) { _app = app; }
        public int Count => _app.Docs.Count;

        public Document this[object Index] => Index is string name
            ? _app.Docs.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(d.FullName, name, StringComparison.OrdinalIgnoreCase)) ?? throw ItemList<Document>.Missing()
            : new ItemList<Document>(_app.Docs).At(Convert.ToInt32(Index));

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument,
            ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format,
            ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Only FileName and ReadOnly take effect in this stub. Word also applies Format,
            // Visible, the passwords, Revert and the other arguments.
            var doc = _app.Open((string)FileName);
            if (ReadOnly is bool ro) doc.ReadOnlyFlag = ro;
            return doc;
        }

        public IEnumerator GetEnumerator() => _app.Docs.ToList().GetEnumerator();
    }

    public sealed class WindowImpl : Window
    {
        private readonly DocumentClass _doc;
        private readonly List<PaneImpl> _panes = new List<PaneImpl>();
        internal readonly ViewImpl ViewState = new ViewImpl();

        internal WindowImpl(DocumentClass doc)
        {
            _doc = doc;
            _panes.Add(new PaneImpl(this, 1));
        }

        public Application Application => _doc.App;
        public Document Document => _doc;
        public string Caption { get => _caption ?? _doc.Name; set => _caption = value; }
        private string _caption;
        public bool Active => _doc.App.Active == _doc;
        public Pane ActivePane => _panes.FirstOrDefault(p => p.IsActive) ?? _panes[0];
        public Panes Panes => new PanesImpl(this, _panes);
        public Selection Selection => _doc.Selection;
        public bool Split { get => _panes.Count > 1; set { if (value && _panes.Count == 1) _panes.Add(new PaneImpl(this, 2)); if (!value && _panes.Count > 1) _panes.RemoveRange(1, _panes.Count - 1); } }
        public View View => ViewState;
        public bool Visible { get; set; } = true;
        public void SetFocus() => _doc.Activate();
        /// <summary>The stand-in draws nothing, so there is nothing to scroll.</summary>
        public void ScrollIntoView(object obj, ref object Start) { }

        internal PaneImpl NextPane(PaneImpl pane) => _panes.Count > pane.Index ? _panes[pane.Index] : null;

        internal void ActivatePane(PaneImpl pane)
        {
            foreach (var p in _panes) p.IsActive = p == pane;
        }

        internal PaneImpl AddPane()
        {
            var pane = new PaneImpl(this, _panes.Count + 1);
            _panes.Add(pane);
            return pane;
        }
    }

    public sealed class PaneImpl : Pane
    {
        private readonly WindowImpl _window;
        internal bool IsActive;
        internal PaneImpl(WindowImpl window, int index) { _window = window; Index = index; }
        public int Index { get; }
        public Pane Next => _window.NextPane(this);
        public View View => _window.ViewState;
        public void Activate() => _window.ActivatePane(this);
    }

    public sealed class PanesImpl : ItemList<Pane>, Panes
    {
        private readonly WindowImpl _window;
        internal PanesImpl(WindowImpl window, IEnumerable<PaneImpl> panes) : base(panes) { _window = window; }
        public Pane this[int Index] => At(Index);
        public Pane Add(ref object SplitVertical) => _window.AddPane();
    }

    public sealed class WindowsImpl : ItemList<Window>, Windows
    {
        internal WindowsImpl(IEnumerable<Window> windows) : base(windows) { }
    }

    /// <summary>How a window shows its document. RevisionsFilter is read late-bound by callers for Word 2013 and later.</summary>
    public sealed class ViewImpl : View
    {
        public bool ShowAll { get; set; }
        public bool ShowFieldCodes { get; set; }
        public WdRevisionsMode MarkupMode { get; set; } = WdRevisionsMode.wdBalloonRevisions;
        public WdRevisionsView RevisionsView { get => RevisionsFilter.View; set => RevisionsFilter.View = value; }
        public WdSeekView SeekView { get; set; }
        public bool ShowHiddenText { get; set; }
        public bool ShowRevisionsAndComments { get => RevisionsFilter.Markup != 0; set => RevisionsFilter.Markup = value ? 2 : 0; }
        public WdSpecialPane SplitSpecial { get; set; }
        public RevisionsFilterImpl RevisionsFilter { get; } = new RevisionsFilterImpl();
    }

    /// <summary>Which revisions a view shows: Markup 0 none, 1 simple, 2 all.</summary>
    public sealed class RevisionsFilterImpl
    {
        public int Markup { get; set; } = 2;
        public WdRevisionsView View { get; set; } = WdRevisionsView.wdRevisionsViewFinal;
    }

    public sealed class OptionsImpl : Options
    {
        public bool AutoFormatAsYouTypeReplaceQuotes { get; set; } = true;
        public bool ConfirmConversions { get; set; }
        public bool CtrlClickHyperlinkToOpen { get; set; } = true;
        public WdColorIndex DefaultHighlightColorIndex { get; set; } = WdColorIndex.wdYellow;
        public WdPasteOptions PasteFormatBetweenDocuments { get; set; } = WdPasteOptions.wdKeepSourceFormatting;
        public WdPasteOptions PasteFormatFromExternalSource { get; set; } = WdPasteOptions.wdKeepSourceFormatting;
        public WdPasteOptions PasteFormatWithinDocument { get; set; } = WdPasteOptions.wdKeepSourceFormatting;
        public WdWrapTypeMerged PictureWrapType { get; set; } = WdWrapTypeMerged.wdWrapMergeInline;
    }

    public sealed class UndoRecordImpl : UndoRecord
    {
        private readonly Stack<string> _names = new Stack<string>();
        public bool IsRecordingCustomRecord => _names.Count > 0;
        public void StartCustomRecord(string Name = "") => _names.Push(Name);
        public void EndCustomRecord() { if (_names.Count > 0) _names.Pop(); }
    }

    /// <summary>Word's built-in dialogs. The stand-in shows no dialogs: Show and Display answer as if cancelled.</summary>
    public sealed class DialogsImpl : Dialogs
    {
        public int Count => 0;
        public Dialog this[WdWordDialog Index] => new DialogImpl();
        public IEnumerator GetEnumerator() => Enumerable.Empty<Dialog>().GetEnumerator();
    }

    public sealed class DialogImpl : Dialog
    {
        public int Show(ref object TimeOut) => 0;
        public void Display(ref object TimeOut) { }
    }

    /// <summary>Ribbon commands run by id; the stand-in has no command bars, so ExecuteMso runs nothing.</summary>
    public sealed class CommandBarsImpl : Microsoft.Office.Core.CommandBars
    {
        public void ExecuteMso(string idMso) { }
    }

    public sealed class LanguageSettingsImpl : Microsoft.Office.Core.LanguageSettings
    {
        /// <summary>
        /// This stub ignores Id and always gives the installed UI culture. Word answers per Id, so
        /// the install, user interface and help languages can differ.
        /// </summary>
        public int get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID Id) => CultureInfo.InstalledUICulture.LCID;
    }

    /// <summary>A snapshot list with Word's 1-based indexing.</summary>
    public class ItemList<T> : IEnumerable
    {
        protected readonly List<T> Items;
        internal ItemList(IEnumerable<T> items) { Items = items.ToList(); }
        public int Count => Items.Count;
        internal static COMException Missing() => new COMException("The requested member of the collection does not exist.", unchecked((int)0x800A1735));
        internal T At(int index) => index >= 1 && index <= Items.Count ? Items[index - 1] : throw Missing();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
