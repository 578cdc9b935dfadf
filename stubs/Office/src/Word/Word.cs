// A stand-in for Microsoft Word's object model (Microsoft.Office.Interop.Word): the interfaces the add-ins call,
// declared as COM interfaces (as Word's are) so that callers may pass optional and by-reference arguments as they do to Word.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word's own _Application declares far more members, each with a DispId, in the order of its
    /// vtable. This stub keeps a subset with neither, so it cannot drive a running Word.
    /// </summary>
    [ComImport, Guid("46ec6c71-c39b-5480-8c1c-797ca2f97f26")]
    public interface _Application
    {
        Document ActiveDocument { get; }
        Window ActiveWindow { get; }
        Application Application { get; }
        string Build { get; }
        string Caption { get; set; }
        Dialogs Dialogs { get; }
        Documents Documents { get; }
        int Language { get; }
        Options Options { get; }
        bool ScreenUpdating { get; set; }
        Selection Selection { get; }
        bool ShowWindowsInTaskbar { get; set; }
        string UserInitials { get; set; }
        string UserName { get; set; }
        string Version { get; }
        Windows Windows { get; }
        void Activate();
        float InchesToPoints(float Inches);
        void ScreenRefresh();
        Microsoft.Office.Core.CommandBars CommandBars { get; }
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        UndoRecord UndoRecord { get; }
        void Quit([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
        ProtectedViewWindow ActiveProtectedViewWindow { get; }
    }

    /// <summary>
    /// Word's Documents also has Add, Close and Save. Here only Open is declared, so code built
    /// against this stub cannot create a new document.
    /// </summary>
    [ComImport, Guid("9d46a51c-7339-5cd9-806a-cc0c17e2292f")]
    public interface Documents : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Document this[object Index] { get; }
        Document Open(ref object FileName, [Optional] ref object ConfirmConversions, [Optional] ref object ReadOnly, [Optional] ref object AddToRecentFiles,
            [Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate, [Optional] ref object Revert, [Optional] ref object WritePasswordDocument,
            [Optional] ref object WritePasswordTemplate, [Optional] ref object Format, [Optional] ref object Encoding, [Optional] ref object Visible,
            [Optional] ref object OpenAndRepair, [Optional] ref object DocumentDirection, [Optional] ref object NoEncodingDialog, [Optional] ref object XMLTransform);
    }

    [ComImport, Guid("9bdfdeb2-1db8-5f45-974f-4c63162f8e69")]
    public interface _Document
    {
        Window ActiveWindow { get; }
        Application Application { get; }
        Shape Background { get; set; }
        Bookmarks Bookmarks { get; }
        Comments Comments { get; }
        int CompatibilityMode { get; }
        Range Content { get; }
        ContentControls ContentControls { get; }
        object CustomDocumentProperties { get; }
        Microsoft.Office.Core.CustomXMLParts CustomXMLParts { get; }
        Endnotes Endnotes { get; }
        Fields Fields { get; }
        bool Final { get; set; }
        Footnotes Footnotes { get; }
        string FullName { get; }
        Hyperlinks Hyperlinks { get; }
        string Name { get; }
        Paragraphs Paragraphs { get; }
        string Path { get; }
        Microsoft.Office.Core.Permission Permission { get; }
        WdProtectionType ProtectionType { get; }
        bool ReadOnly { get; }
        Revisions Revisions { get; }
        bool Saved { get; set; }
        Sections Sections { get; }
        StoryRanges StoryRanges { get; }
        Tables Tables { get; }
        TablesOfAuthoritiesCategories TablesOfAuthoritiesCategories { get; }
        TablesOfContents TablesOfContents { get; }
        TablesOfFigures TablesOfFigures { get; }
        bool TrackRevisions { get; set; }
        Variables Variables { get; }
        Windows Windows { get; }
        string WordOpenXML { get; }
        int DocID { get; }
        void Activate();
        void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
        Range Range([Optional] ref object Start, [Optional] ref object End);
        void Save();
        void SaveAs2([Optional] ref object FileName, [Optional] ref object FileFormat, [Optional] ref object LockComments, [Optional] ref object Password,
            [Optional] ref object AddToRecentFiles, [Optional] ref object WritePassword, [Optional] ref object ReadOnlyRecommended, [Optional] ref object EmbedTrueTypeFonts,
            [Optional] ref object SaveNativePictureFormat, [Optional] ref object SaveFormsData, [Optional] ref object SaveAsAOCELetter, [Optional] ref object Encoding,
            [Optional] ref object InsertLineBreaks, [Optional] ref object AllowSubstitutions, [Optional] ref object LineEnding, [Optional] ref object AddBiDiMarks,
            [Optional] ref object CompatibilityMode);
        void UndoClear();
        void Unprotect([Optional] ref object Password);
        InlineShapes InlineShapes { get; }
    }

    /// <summary>
    /// In Word, Document also derives from DocumentEvents2_Event, which supplies the per-document
    /// New, Open and Close events. This stub leaves that interface out.
    /// </summary>
    [ComImport, Guid("1865cfe3-6d67-545a-a312-45708fbeb9b2")]
    [CoClass(typeof(DocumentClass))]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("53e34ecb-3626-540c-ac87-6a036cc5d5f6")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application, ApplicationEvents4_Event
    {
    }

    /// <summary>
    /// Word's ApplicationEvents4 interface declares more events than these ten, for example Quit
    /// and DocumentSync. Only the ten listed here can be subscribed to.
    /// </summary>
    [ComImport, Guid("dd935910-49ac-5b94-9513-bf11bd483825")]
    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        event ApplicationEvents4_MailMergeBeforeMergeEventHandler MailMergeBeforeMerge;
        event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        event ApplicationEvents4_ProtectedViewWindowDeactivateEventHandler ProtectedViewWindowDeactivate;
        event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
        event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;
    }

    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_MailMergeBeforeMergeEventHandler(Document Doc, int StartRecord, int EndRecord, ref bool Cancel);
    public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);
    public delegate void ApplicationEvents4_ProtectedViewWindowDeactivateEventHandler(ProtectedViewWindow PvWindow);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);

    [ComImport, Guid("865635e3-4595-5088-a52e-94aa24276883")]
    public interface Range
    {
        Application Application { get; }
        Bookmarks Bookmarks { get; }
        Cells Cells { get; }
        Characters Characters { get; }
        Comments Comments { get; }
        Document Document { get; }
        Range Duplicate { get; }
        int End { get; set; }
        Endnotes Endnotes { get; }
        Fields Fields { get; }
        Find Find { get; }
        Font Font { get; set; }
        Footnotes Footnotes { get; }
        WdColorIndex HighlightColorIndex { get; set; }
        InlineShapes InlineShapes { get; }
        ListFormat ListFormat { get; }
        ListParagraphs ListParagraphs { get; }
        ParagraphFormat ParagraphFormat { get; set; }
        Paragraphs Paragraphs { get; }
        ContentControl ParentContentControl { get; }
        Revisions Revisions { get; }
        Sections Sections { get; }
        Sentences Sentences { get; }
        int Start { get; set; }
        WdStoryType StoryType { get; }
        Tables Tables { get; }
        string Text { get; set; }
        TextRetrievalMode TextRetrievalMode { get; set; }
        WdUnderline Underline { get; set; }
        string WordOpenXML { get; }
        Words Words { get; }
        XMLNodes XMLNodes { get; }
        Range NextStoryRange { get; }
        void Collapse([Optional] ref object Direction);
        int Delete([Optional] ref object Unit, [Optional] ref object Count);
        object get_Information(WdInformation Type);
        string get_XML(bool DataOnly = false);
        bool InRange(Range Range);
        void InsertAfter(string Text);
        void InsertBreak([Optional] ref object Type);
        void InsertParagraphAfter();
        bool IsEqual(Range Range);
        int Move([Optional] ref object Unit, [Optional] ref object Count);
        int MoveEnd([Optional] ref object Unit, [Optional] ref object Count);
        int MoveEndWhile(ref object Cset, [Optional] ref object Count);
        int MoveStart([Optional] ref object Unit, [Optional] ref object Count);
        Range Next([Optional] ref object Unit, [Optional] ref object Count);
        void PasteSpecial([Optional] ref object IconIndex, [Optional] ref object Link, [Optional] ref object Placement, [Optional] ref object DisplayAsIcon,
            [Optional] ref object DataType, [Optional] ref object IconFileName, [Optional] ref object IconLabel);
        Range Previous([Optional] ref object Unit, [Optional] ref object Count);
        void Select();
        void set_Style(ref object prop);
        void SetRange(int Start, int End);
        Borders Borders { get; set; }
        Hyperlinks Hyperlinks { get; }
        RangeInformation Information { get; }
        void InsertXML(string XML, [Optional] ref object Transform);
        int Bold { get; set; }
        int Italic { get; set; }
        Shading Shading { get; }
    }

    /// <summary>
    /// Word's Selection does not derive from Range: the two are separate interfaces. Here a
    /// Selection can be passed wherever a Range is expected, which will not compile against Word's
    /// interop.
    /// </summary>
    [ComImport, Guid("7b3ea917-a854-5d7f-9547-220e100115ce")]
    public interface Selection : Range
    {
        Range Range { get; }
        WdSelectionType Type { get; }
        Rows Rows { get; }
        void CopyFormat();
        void InsertFile(string FileName, [Optional] ref object Range, [Optional] ref object ConfirmConversions, [Optional] ref object Link, [Optional] ref object Attachment);
        void InsertParagraph();
        void InsertParagraphBefore();
        void PasteFormat();
        void TypeText(string Text);
    }

    [ComImport, Guid("9a3ed561-df8f-5b98-ac9c-9ec7d5300c8d")]
    public interface Paragraphs : IEnumerable
    {
        int Count { get; }
        Paragraph First { get; }
        Paragraph Last { get; }
        [IndexerName("_Default")] Paragraph this[int Index] { get; }
        Paragraph Add([Optional] ref object Range);
    }

    [ComImport, Guid("173fc12c-b25d-571b-8451-8a3894b2301d")]
    public interface Paragraph
    {
        float LeftIndent { get; set; }
        Range Range { get; }
        object get_Style();
        void set_Style(ref object prop);
        void InsertParagraphAfter();
        void InsertParagraphBefore();
        Paragraph Next([Optional] ref object Count);
        Paragraph Previous([Optional] ref object Count);
        string ID { get; set; }
    }

    [ComImport, Guid("c792150b-4ccc-584e-a52d-289195aa2bda")]
    public interface ListParagraphs : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Paragraph this[int Index] { get; }
    }

    [ComImport, Guid("aeaa7c23-8827-5f2c-92c1-81b515d70880")]
    public interface Bookmarks : IEnumerable
    {
        int Count { get; }
        bool ShowHidden { get; set; }
        [IndexerName("_Default")] Bookmark this[object Index] { get; }
        Bookmark Add(string Name, [Optional] ref object Range);
        bool Exists(string Name);
        Bookmark Item(ref object Index);
    }

    [ComImport, Guid("dcc66ee0-1226-55ed-a2f2-ed0bd576e531")]
    public interface Bookmark
    {
        Application Application { get; }
        int End { get; set; }
        string Name { get; }
        Range Range { get; }
        int Start { get; set; }
        WdStoryType StoryType { get; }
        bool Empty { get; }
        void Delete();
        void Select();
    }

    [ComImport, Guid("9363a65f-33fd-5266-b022-8b219c60b4e8")]
    public interface Fields : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Field this[int Index] { get; }
        Field Item(int Index);
        Field Add(Range Range, [Optional] ref object Type, [Optional] ref object Text, [Optional] ref object PreserveFormatting);
    }

    [ComImport, Guid("926be189-04ac-5d19-81e6-c40f24afa9a0")]
    public interface Field
    {
        Range Code { get; set; }
        WdFieldKind Kind { get; }
        Range Result { get; set; }
        bool ShowCodes { get; set; }
        WdFieldType Type { get; }
        void Delete();
        void Unlink();
        bool Update();
    }

    [ComImport, Guid("0a4f5b9c-9703-5dc0-a97c-4c1a0c8454a6")]
    public interface Tables : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Table this[int Index] { get; }
    }

    [ComImport, Guid("71a4cf60-7be8-53c0-a579-9eecda48d65c")]
    public interface Table
    {
        Range Range { get; }
        Rows Rows { get; }
        Tables Tables { get; }
        void Delete();
        Table Split(ref object BeforeRow);
        Columns Columns { get; }
    }

    [ComImport, Guid("4d5a1e31-4833-5b33-b295-9a0cdc809079")]
    public interface Rows : IEnumerable
    {
        int Count { get; }
        Row First { get; }
        int HeadingFormat { get; set; }
        [IndexerName("_Default")] Row this[int Index] { get; }
        Row Add([Optional] ref object BeforeRow);
    }

    [ComImport, Guid("28e0f3df-7362-5eb2-bf2e-d2e7e3f49951")]
    public interface Row
    {
        int Index { get; }
        Cells Cells { get; }
        Row Next { get; }
        Range Range { get; }
        void Delete();
        int HeadingFormat { get; set; }
    }

    [ComImport, Guid("405ab65e-9841-55b1-bdab-813f75fcace1")]
    public interface Columns : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("eb182442-6797-5da7-b5c2-85263715691b")]
    public interface Cells : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Cell this[int Index] { get; }
        void Merge();
    }

    [ComImport, Guid("8cc6ad7c-26dc-5bdc-9500-4786b3f92c5f")]
    public interface Cell
    {
        int ColumnIndex { get; }
        Cell Next { get; }
        int RowIndex { get; }
        Borders Borders { get; }
        Range Range { get; }
        Row Row { get; }
        void Merge(Cell MergeTo);
        void Select();
    }

    [ComImport, Guid("8e806c0e-31ad-5144-9b86-230adc393bc7")]
    public interface Revisions : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Revision this[int Index] { get; }
    }

    [ComImport, Guid("bc7851a7-cb39-5c8a-83c2-52e593aa3678")]
    public interface Revision
    {
        WdRevisionType Type { get; }
        Range Range { get; }
        string Author { get; }
        void Accept();
        void Reject();
    }

    [ComImport, Guid("bbfbf983-346f-582a-a9f7-c580b1f7be26")]
    public interface Windows : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("e4746ff1-d5c8-5cd4-8ba4-6f2fe2d48355")]
    public interface Window
    {
        Application Application { get; }
        Document Document { get; }
        string Caption { get; set; }
        bool Active { get; }
        Pane ActivePane { get; }
        Panes Panes { get; }
        Selection Selection { get; }
        bool Split { get; set; }
        View View { get; }
        bool Visible { get; set; }
        void ScrollIntoView(object obj, [Optional] ref object Start);
        void SetFocus();
    }

    [ComImport, Guid("52d0bee9-0180-5cc1-9533-b8eb1a8bcb4a")]
    public interface Panes : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Pane this[int Index] { get; }
        Pane Add([Optional] ref object SplitVertical);
    }

    [ComImport, Guid("0ccb6eba-c690-55a9-93c7-f1fea8f8db31")]
    public interface Pane
    {
        int Index { get; }
        Pane Next { get; }
        View View { get; }
        void Activate();
    }

    [ComImport, Guid("d4280ad1-e8b2-5e28-8724-0d06eee49965")]
    public interface View
    {
        bool ShowAll { get; set; }
        bool ShowFieldCodes { get; set; }
        WdRevisionsMode MarkupMode { get; set; }
        WdRevisionsView RevisionsView { get; set; }
        WdSeekView SeekView { get; set; }
        bool ShowHiddenText { get; set; }
        bool ShowRevisionsAndComments { get; set; }
        WdSpecialPane SplitSpecial { get; set; }
    }

    [ComImport, Guid("b2b81521-4e8d-514d-b6a9-1acd0d2c1f4a")]
    public interface Comments : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Comment this[int Index] { get; }
        Comment Add(Range Range, [Optional] ref object Text);
    }

    [ComImport, Guid("65d8fb6f-d084-5667-8676-04293f65c881")]
    public interface Comment
    {
        Range Scope { get; }
        Range Range { get; }
        void Delete();
    }

    [ComImport, Guid("97b94add-0b8c-58c3-873a-3803a2b8df69")]
    public interface ContentControls : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("e32ec996-6c11-5874-8e5d-bba694517f66")]
    public interface ContentControl
    {
        bool LockContents { get; set; }
        Range Range { get; }
        string Tag { get; set; }
        void Delete(bool DeleteContents = false);
        WdContentControlType Type { get; set; }
    }

    [ComImport, Guid("b7feb862-d748-53a9-be05-0a676a38ef5c")]
    public interface InlineShapes : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] InlineShape this[int Index] { get; }
        InlineShape AddPicture(string FileName, [Optional] ref object LinkToFile, [Optional] ref object SaveWithDocument, [Optional] ref object Range);
    }

    [ComImport, Guid("f74be0ff-a4f1-573b-9303-ca47fd26e904")]
    public interface InlineShape
    {
        Range Range { get; }
    }

    [ComImport, Guid("0f34a26f-0c5c-535b-89d7-79877e40bd50")]
    public interface Shapes : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("f920844f-d45a-5a90-891b-a0f3a3b83eba")]
    public interface Shape
    {
        FillFormat Fill { get; }
    }

    [ComImport, Guid("daddac40-5b62-5a58-8cff-05b353edba14")]
    public interface Hyperlinks : IEnumerable
    {
        int Count { get; }
        Hyperlink Add(object Anchor, [Optional] ref object Address, [Optional] ref object SubAddress, [Optional] ref object ScreenTip,
            [Optional] ref object TextToDisplay, [Optional] ref object Target);
    }

    [ComImport, Guid("97ef3f11-3cb2-5ccb-9ccc-9a5b69f743dd")]
    public interface Hyperlink
    {
        string Address { get; set; }
        Range Range { get; }
        string ScreenTip { get; set; }
        string SubAddress { get; set; }
        string Target { get; set; }
        string TextToDisplay { get; set; }
        void Delete();
    }

    [ComImport, Guid("aec328e3-fd15-5584-9c0e-b739872babef")]
    public interface Footnotes : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Footnote this[int Index] { get; }
    }

    [ComImport, Guid("cfd4d5ed-8226-526d-b2cc-b75c12c9a85e")]
    public interface Footnote
    {
        int Index { get; }
        Range Range { get; }
        Range Reference { get; }
    }

    [ComImport, Guid("6683f29f-18d7-5734-be72-bbb24e43df5d")]
    public interface Endnotes : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Endnote this[int Index] { get; }
    }

    [ComImport, Guid("0b25f521-48da-5557-bd09-92e89e2dd3eb")]
    public interface Endnote
    {
        int Index { get; }
        Range Range { get; }
        Range Reference { get; }
    }

    [ComImport, Guid("cfec50bd-6ce3-5224-92f9-80a25bee6ffd")]
    public interface Sections : IEnumerable
    {
        int Count { get; }
        Section First { get; }
        [IndexerName("_Default")] Section this[int Index] { get; }
    }

    [ComImport, Guid("794cf574-1be7-5860-8e0a-8d5656d7009c")]
    public interface Section
    {
        HeadersFooters Footers { get; }
        HeadersFooters Headers { get; }
        Range Range { get; }
        int Index { get; }
    }

    [ComImport, Guid("dfa79e26-1c9d-51bf-9b47-72ce9bc3dd04")]
    public interface HeadersFooters : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] HeaderFooter this[WdHeaderFooterIndex Index] { get; }
    }

    [ComImport, Guid("af862d8a-1512-5e44-b9e0-5d66f961f4ea")]
    public interface HeaderFooter
    {
        PageNumbers PageNumbers { get; }
        Range Range { get; }
    }

    [ComImport, Guid("3f004cb4-8259-551b-a3cf-64113f01c75b")]
    public interface PageNumbers
    {
        int Count { get; }
        WdPageNumberStyle NumberStyle { get; set; }
        bool RestartNumberingAtSection { get; set; }
    }

    [ComImport, Guid("c0f7a066-f641-5b58-adc5-29e1c9a72cd6")]
    public interface StoryRanges : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Range this[WdStoryType Index] { get; }
    }

    [ComImport, Guid("dabf24f8-658b-5efe-9ede-c1f4caa24c5e")]
    public interface Find
    {
        Font Font { get; set; }
        bool Format { get; set; }
        bool Forward { get; set; }
        bool Found { get; }
        Replacement Replacement { get; }
        string Text { get; set; }
        WdFindWrap Wrap { get; set; }
        void ClearFormatting();
        bool ClearHitHighlight();
        bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord, [Optional] ref object MatchWildcards,
            [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms, [Optional] ref object Forward, [Optional] ref object Wrap,
            [Optional] ref object Format, [Optional] ref object ReplaceWith, [Optional] ref object Replace, [Optional] ref object MatchKashida,
            [Optional] ref object MatchDiacritics, [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl);
        bool HitHighlight(ref object FindText, [Optional] ref object HighlightColor, [Optional] ref object TextColor, [Optional] ref object MatchCase,
            [Optional] ref object MatchWholeWord, [Optional] ref object MatchPrefix, [Optional] ref object MatchSuffix, [Optional] ref object MatchPhrase,
            [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms, [Optional] ref object MatchByte,
            [Optional] ref object MatchFuzzy, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics, [Optional] ref object MatchAlefHamza,
            [Optional] ref object MatchControl, [Optional] ref object IgnoreSpace, [Optional] ref object IgnorePunct, [Optional] ref object HanjaPhoneticHangul);
    }

    [ComImport, Guid("7e3fdf1e-d51a-5b7e-b74f-02c8fd77c2dc")]
    public interface Replacement
    {
        void ClearFormatting();
        Font Font { get; set; }
    }

    [ComImport, Guid("14bc9518-285c-5d81-9930-57d82f1e7d04")]
    public interface Font
    {
        Shading Shading { get; }
        WdUnderline Underline { get; set; }
        int AllCaps { get; set; }
        int Bold { get; set; }
        WdColor Color { get; set; }
        int Hidden { get; set; }
        int Italic { get; set; }
        string Name { get; set; }
        string NameAscii { get; set; }
        string NameBi { get; set; }
        string NameFarEast { get; set; }
        string NameOther { get; set; }
        float Size { get; set; }
        int SmallCaps { get; set; }
        int StrikeThrough { get; set; }
        int Subscript { get; set; }
        int Superscript { get; set; }
        WdColor UnderlineColor { get; set; }
        void Reset();
    }

    [ComImport, Guid("27b5cfa5-f076-553b-98d5-d28488d068f0")]
    public interface ParagraphFormat
    {
        WdParagraphAlignment Alignment { get; set; }
        float FirstLineIndent { get; set; }
        float LeftIndent { get; set; }
        float RightIndent { get; set; }
        void Reset();
    }

    [ComImport, Guid("d9f9554b-30f1-5172-ad55-2a8092860285")]
    public interface Style
    {
        string NameLocal { get; set; }
    }

    [ComImport, Guid("ddaf64a0-44c1-56b3-a9d5-fc57be4698f1")]
    public interface Variables : IEnumerable
    {
        int Count { get; }
        Variable Add(string Name, [Optional] ref object Value);
    }

    [ComImport, Guid("6b595687-bdd9-5d37-b272-1812942a6026")]
    public interface Variable
    {
        string Name { get; }
        string Value { get; set; }
        void Delete();
    }

    [ComImport, Guid("471bfb1c-29a1-5a4a-95b8-8e6b219f7289")]
    public interface TablesOfContents : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("45849dd1-8a7e-5c2b-b0fd-02af46f0150b")]
    public interface TableOfContents
    {
        Range Range { get; }
        void Update();
    }

    [ComImport, Guid("1b585edb-1511-537c-b050-8d569fb46ce8")]
    public interface TablesOfFigures : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("815a2803-6cfa-506e-a4c3-a1ba1dd4fc3d")]
    public interface TableOfFigures
    {
        Range Range { get; }
    }

    [ComImport, Guid("f14cf505-874f-5b7b-9620-b475653573bf")]
    public interface TablesOfAuthoritiesCategories : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("8d9942d2-a69e-5af8-bfc4-7231d4111983")]
    public interface TableOfAuthoritiesCategory
    {
        int Index { get; }
        string Name { get; set; }
    }

    [ComImport, Guid("cd6b1a33-18d5-5e17-8dcc-862f2d5b81d0")]
    public interface Options
    {
        bool AutoFormatAsYouTypeReplaceQuotes { get; set; }
        bool ConfirmConversions { get; set; }
        bool CtrlClickHyperlinkToOpen { get; set; }
        WdColorIndex DefaultHighlightColorIndex { get; set; }
        WdPasteOptions PasteFormatBetweenDocuments { get; set; }
        WdPasteOptions PasteFormatFromExternalSource { get; set; }
        WdPasteOptions PasteFormatWithinDocument { get; set; }
        WdWrapTypeMerged PictureWrapType { get; set; }
    }

    [ComImport, Guid("65354d60-87b7-57a0-b257-36475ca05595")]
    public interface Dialogs : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Dialog this[WdWordDialog Index] { get; }
    }

    [ComImport, Guid("17e1661f-e515-5f4b-8c79-209946f25d19")]
    public interface Dialog
    {
        int Show([Optional] ref object TimeOut);
        void Display([Optional] ref object TimeOut);
    }

    [ComImport, Guid("d21e05ea-5ddb-59e6-81b6-40af58bd4a1e")]
    public interface ProtectedViewWindow
    {
        string Caption { get; set; }
    }

    [ComImport, Guid("776f8da9-5d98-5080-bb65-99912202d533")]
    public interface XMLNodes : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] XMLNode this[int Index] { get; }
    }

    [ComImport, Guid("c6281b89-b9a0-5e2f-ad2a-ddc2b062f045")]
    public interface XMLNode
    {
        Range Range { get; }
    }

    [ComImport, Guid("73af6954-bf60-5a58-a424-5490dfff527b")]
    public interface Shading
    {
        WdColor BackgroundPatternColor { get; set; }
        WdColor ForegroundPatternColor { get; set; }
        WdTextureIndex Texture { get; set; }
    }

    [ComImport, Guid("192db19b-1f02-5da2-b3c8-088076aeca09")]
    public interface ListFormat
    {
        List List { get; }
        string ListString { get; }
        ListTemplate ListTemplate { get; }
        int ListValue { get; }
    }

    [ComImport, Guid("a6a7ff5a-baf5-5ccd-b7af-8f6fdca13192")]
    public interface Characters : IEnumerable
    {
        int Count { get; }
        Range First { get; }
    }

    [ComImport, Guid("0d8575f9-89d6-5d9a-ba91-ce1cabea6587")]
    public interface Words : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("feb18531-c9b4-5f04-bfa0-e99ebc3d5a31")]
    public interface Sentences : IEnumerable
    {
        int Count { get; }
        [IndexerName("_Default")] Range this[int Index] { get; }
    }

    [ComImport, Guid("ef083e7a-9664-5380-a9bf-5b6a7eb2ad76")]
    public interface Command
    {
    }

    [ComImport, Guid("a1da285b-e66f-581e-b613-c682720b4160")]
    public interface TextRetrievalMode
    {
        bool IncludeFieldCodes { get; set; }
        bool IncludeHiddenText { get; set; }
    }


    [ComImport, Guid("bfc939fa-755d-5a18-ac50-2b968cedffd3")]
    public interface UndoRecord
    {
        bool IsRecordingCustomRecord { get; }
        void StartCustomRecord(string Name = "");
        void EndCustomRecord();
    }

    [ComImport, Guid("586ac756-cf41-5f1c-82d3-6d65468892d6")]
    public interface List
    {
        ListParagraphs ListParagraphs { get; }
    }

    [ComImport, Guid("e0c4d186-0465-598e-9268-b5a815e3c359")]
    public interface ListTemplate
    {
        ListLevels ListLevels { get; }
    }

    [ComImport, Guid("2b74c92a-0b10-5156-a392-7a360a002af5")]
    public interface ListLevels : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("3c5ace42-7a6f-5aaf-b0ad-9d6c59058c31")]
    public interface RangeInformation
    {
        [IndexerName("_Default")] object this[WdInformation Type] { get; }
    }

    [ComImport, Guid("1728ac32-3962-521f-af06-b2726d932a18")]
    public interface FillFormat
    {
        ColorFormat ForeColor { get; }
    }

    [ComImport, Guid("ce8518e8-9594-5ef1-a717-37f005632d77")]
    public interface ColorFormat
    {
        int RGB { get; set; }
    }

    [ComImport, Guid("534b2519-5038-5d99-9c75-a06523c80fdb")]
    public interface Borders : IEnumerable
    {
        WdLineStyle OutsideLineStyle { get; set; }
        [IndexerName("_Default")] Border this[WdBorderType Index] { get; }
    }

    [ComImport, Guid("89338669-09cd-5c94-994b-7b91cae0b7fc")]
    public interface Border
    {
        bool Visible { get; set; }
        WdLineStyle LineStyle { get; set; }
    }
}
