// A stand-in for Microsoft Word's Range and Selection: a span of character positions in a story, whose text and
// WordprocessingML (Flat OPC, as Range.WordOpenXML gives it) come from the document held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word.InMemory
{
    public class RangeImpl : Range
    {
        private static readonly XNamespace W = Package.W;
        internal Story S;
        internal int StartPos, EndPos;
        private TextRetrievalModeImpl _mode;

        internal RangeImpl(Story story, int start, int end)
        {
            S = story;
            Place(start, end);
            story.Track(this);
        }

        internal void Place(int start, int end)
        {
            StartPos = Math.Max(0, Math.Min(start, S.Length));
            EndPos = Math.Max(StartPos, Math.Min(end, S.Length));
        }

        internal DocumentClass Doc => S.Doc;
        private static object Value(object o) => DocumentClass.Value(o);
        private static int Int(object o, int fallback) => Value(o) == null ? fallback : Convert.ToInt32(o);

        public Application Application => Doc.App;
        public Document Document => Doc;
        public int Start { get => StartPos; set => Place(value, Math.Max(value, EndPos)); }
        public int End { get => EndPos; set => Place(Math.Min(StartPos, value), value); }
        public WdStoryType StoryType => S.Type;
        public Range Duplicate => new RangeImpl(S, StartPos, EndPos);

        public TextRetrievalMode TextRetrievalMode
        {
            get => _mode ?? (_mode = new TextRetrievalModeImpl());
            set => _mode = new TextRetrievalModeImpl { IncludeFieldCodes = value.IncludeFieldCodes, IncludeHiddenText = value.IncludeHiddenText };
        }

        public string Text
        {
            get
            {
                var view = Doc.Window.ViewState;
                return S.TextOf(StartPos, EndPos, (_mode?.IncludeFieldCodes ?? false) || view.ShowFieldCodes, (_mode?.IncludeHiddenText ?? false) || view.ShowHiddenText || view.ShowAll);
            }
            set
            {
                var start = StartPos;
                var before = S.Length - (EndPos - StartPos);
                S.Replace(StartPos, EndPos, value, this);
                Place(start, start + (S.Length - before));
            }
        }

        public string WordOpenXML
        {
            get
            {
                var package = Doc.Package.Clone();
                var copy = new Story(Doc, S.Type, new XElement(S.Root), null);
                if (StartPos > 0 || EndPos < S.Length) copy.Clip(StartPos, EndPos);
                var blocks = copy.Root.Descendants().Where(e => (e.Name == W + "p" || e.Name == W + "tbl") && !e.Ancestors().Any(a => a.Name == W + "p" || a.Name == W + "tbl")).ToList();
                var body = package.PartXml(Doc.MainPart).Element(W + "body");
                var sectPr = body.Element(W + "sectPr");
                body.RemoveNodes();
                body.Add(blocks, sectPr);
                return "<?xml version=\"1.0\" standalone=\"yes\"?>\r\n" + package.Xml.ToString(SaveOptions.DisableFormatting);
            }
        }

        public string get_XML(bool DataOnly = false) => WordOpenXML;

        // ---- collections ---------------------------------------------------------------------------

        private bool Overlaps(int start, int end) => start < EndPos && end > StartPos || StartPos == EndPos && start <= StartPos && StartPos < end || start == end && start >= StartPos && start <= EndPos;

        public Bookmarks Bookmarks => new BookmarksImpl(this);
        public Cells Cells => new CellsImpl(S, S.MarksOf("tc").Where(m => Overlaps(m.Start, m.End) && !S.MarksOf("tc").Any(o => o != m && o.Start <= m.Start && m.End <= o.End && o.El.Ancestors().Contains(m.El) == false && m.El.Ancestors().Contains(o.El))));
        public Characters Characters => new CharactersImpl(Enumerable.Range(StartPos, EndPos - StartPos).Select(i => (Range)new RangeImpl(S, i, i + 1)));
        public Comments Comments => new CommentsImpl(Doc, this);
        public Endnotes Endnotes => new EndnotesImpl(Doc, this);
        public Fields Fields => new FieldsImpl(this);
        public Footnotes Footnotes => new FootnotesImpl(Doc, this);
        public Hyperlinks Hyperlinks => new HyperlinksImpl(this);
        public InlineShapes InlineShapes => new InlineShapesImpl(this);
        public ListParagraphs ListParagraphs => new ListParagraphsImpl(Paragraphs.Cast<ParagraphImpl>().Where(p => p.NumPr != null));
        public Paragraphs Paragraphs => new ParagraphsImpl(this);
        public Revisions Revisions => new RevisionsImpl(this);
        public Sections Sections => new SectionsImpl(Doc, this);
        public Sentences Sentences => new SentencesImpl(Units(WdUnits.wdSentence));
        public Words Words => new WordsImpl(Units(WdUnits.wdWord));
        public Tables Tables => new TablesImpl(S, S.MarksOf("tbl").Where(m => Overlaps(m.Start, m.End) && !m.El.Ancestors(W + "tbl").Any()));
        public XMLNodes XMLNodes => new XMLNodesImpl(S.MarksOf("customXml").Where(m => Overlaps(m.Start, m.End)).Select(m => (XMLNode)new XMLNodeImpl(new RangeImpl(S, m.Start, m.End))));
        internal IEnumerable<Mark> Within(IEnumerable<Mark> marks) => marks.Where(m => Overlaps(m.Start, m.End));

        public ContentControl ParentContentControl =>
            S.MarksOf("sdt").Where(m => m.Start <= StartPos && EndPos <= m.End).OrderByDescending(m => m.Start).Select(m => new ContentControlImpl(S, m.El)).FirstOrDefault();

        public Range NextStoryRange => null;

        private IEnumerable<Range> Units(WdUnits unit)
        {
            var b = Boundaries(unit).Where(x => x > StartPos && x < EndPos).ToList();
            b.Insert(0, StartPos);
            b.Add(EndPos);
            for (int i = 0; i + 1 < b.Count; i++) if (b[i + 1] > b[i]) yield return new RangeImpl(S, b[i], b[i + 1]);
        }

        // ---- formatting ----------------------------------------------------------------------------

        public Font Font { get => new FontImpl(this); set => ((FontImpl)Font).CopyFrom(value); }
        public ParagraphFormat ParagraphFormat { get => new ParagraphFormatImpl(this); set => ((ParagraphFormatImpl)ParagraphFormat).CopyFrom(value); }
        public WdColorIndex HighlightColorIndex { get => ((FontImpl)Font).Highlight; set => ((FontImpl)Font).Highlight = value; }
        public WdUnderline Underline { get => Font.Underline; set => Font.Underline = value; }
        public int Bold { get => Font.Bold; set => Font.Bold = value; }
        public int Italic { get => Font.Italic; set => Font.Italic = value; }
        public Shading Shading => Font.Shading;
        public Borders Borders { get => new BordersImpl(this, null); set { } }
        public ListFormat ListFormat => new ListFormatImpl(Paragraphs.Cast<ParagraphImpl>().FirstOrDefault());
        public Find Find => _find ?? (_find = new FindImpl(this));
        private FindImpl _find;
        public RangeInformation Information => new RangeInformationImpl(this);
        public object get_Information(WdInformation Type) => Information[Type];

        public void set_Style(ref object prop)
        {
            foreach (ParagraphImpl p in Paragraphs) p.set_Style(ref prop);
        }

        // ---- positions -----------------------------------------------------------------------------

        public void SetRange(int Start, int End) => Place(Start, End);
        public bool InRange(Range Range) => Range is RangeImpl r && r.S == S && r.StartPos <= StartPos && EndPos <= r.EndPos;
        public bool IsEqual(Range Range) => Range is RangeImpl r && r.S == S && r.StartPos == StartPos && r.EndPos == EndPos;

        public void Collapse(ref object Direction)
        {
            if (Int(Direction, (int)WdCollapseDirection.wdCollapseStart) == (int)WdCollapseDirection.wdCollapseEnd) Place(EndPos, EndPos);
            else Place(StartPos, StartPos);
        }

        /// <summary>Positions where units of a kind begin (0 and the story length included).</summary>
        internal List<int> Boundaries(WdUnits unit)
        {
            var text = S.Chars;
            var result = new List<int> { 0 };
            switch (unit)
            {
                case WdUnits.wdStory: break;
                case WdUnits.wdParagraph:
                    for (int i = 0; i < text.Length; i++) if (text[i] == '\r' || text[i] == '\a') result.Add(i + 1);
                    break;
                case WdUnits.wdSentence:
                    foreach (Match m in Regex.Matches(text, @"[^\r\a.!?]*(?:[.!?]+[""'\u201d\u2019)]*\s*|\r\a?|\a|$)")) if (m.Length > 0) result.Add(m.Index + m.Length);
                    break;
                case WdUnits.wdWord:
                    foreach (Match m in Regex.Matches(text, @"[\w'\u2019]+[ \u00a0]*|[ \u00a0]+|[^\w\s][ \u00a0]*|\r\a?|\a|[\t\v\f]")) result.Add(m.Index + m.Length);
                    break;
                default:
                    for (int i = 1; i < text.Length; i++) result.Add(i);
                    break;
            }
            result.Add(text.Length);
            return result.Distinct().OrderBy(x => x).ToList();
        }

        private int Step(int pos, WdUnits unit, int count, out int moved)
        {
            var b = Boundaries(unit);
            moved = 0;
            while (count > 0) { var next = b.FirstOrDefault(x => x > pos); if (next == 0 || next == pos) break; pos = next; moved++; count--; }
            while (count < 0) { var prev = b.LastOrDefault(x => x < pos); if (pos == 0) break; pos = prev; moved--; count++; }
            return pos;
        }

        public int Move(ref object Unit, ref object Count)
        {
            var unit = (WdUnits)Int(Unit, (int)WdUnits.wdCharacter);
            var count = Int(Count, 1);
            if (count == 0) return 0;
            int pos = count > 0 ? EndPos : StartPos, extra = 0;
            if (StartPos != EndPos) { extra = Math.Sign(count); count -= extra; }
            pos = Step(pos, unit, count, out var moved);
            Place(pos, pos);
            return moved + extra;
        }

        public int MoveStart(ref object Unit, ref object Count)
        {
            var pos = Step(StartPos, (WdUnits)Int(Unit, (int)WdUnits.wdCharacter), Int(Count, 1), out var moved);
            Place(pos, Math.Max(pos, EndPos));
            return moved;
        }

        public int MoveEnd(ref object Unit, ref object Count)
        {
            var pos = Step(EndPos, (WdUnits)Int(Unit, (int)WdUnits.wdCharacter), Int(Count, 1), out var moved);
            Place(Math.Min(StartPos, pos), pos);
            return moved;
        }

        public int MoveEndWhile(ref object Cset, ref object Count)
        {
            var set = (string)Cset ?? "";
            var count = Int(Count, 1073741823);
            int moved = 0, pos = EndPos;
            if (count > 0) while (moved < count && pos < S.Length && set.IndexOf(S.Chars[pos]) >= 0) { pos++; moved++; }
            else while (moved < -count && pos > StartPos && set.IndexOf(S.Chars[pos - 1]) >= 0) { pos--; moved++; }
            Place(StartPos, pos);
            return count > 0 ? moved : -moved;
        }

        public Range Next(ref object Unit, ref object Count)
        {
            var b = Boundaries((WdUnits)Int(Unit, (int)WdUnits.wdCharacter));
            var k = b.FindIndex(x => x >= EndPos) + Int(Count, 1) - 1;
            return k >= 0 && k + 1 < b.Count && b[k] < S.Length ? new RangeImpl(S, b[k], b[k + 1]) : null;
        }

        public Range Previous(ref object Unit, ref object Count)
        {
            var b = Boundaries((WdUnits)Int(Unit, (int)WdUnits.wdCharacter));
            var k = b.FindLastIndex(x => x <= StartPos) - Int(Count, 1);
            return k >= 0 && k + 1 < b.Count ? new RangeImpl(S, b[k], b[k + 1]) : null;
        }

        // ---- editing -------------------------------------------------------------------------------

        public int Delete(ref object Unit, ref object Count)
        {
            if (StartPos != EndPos && Doc.TrackRevisions) { S.MarkDeleted(StartPos, EndPos, Doc.App.UserName); return 1; }
            if (StartPos != EndPos) { Text = ""; return 1; }
            var count = Int(Count, 1);
            var other = Step(StartPos, (WdUnits)Int(Unit, (int)WdUnits.wdCharacter), count, out var moved);
            var r = new RangeImpl(S, Math.Min(StartPos, other), Math.Max(StartPos, other));
            r.Text = "";
            return moved;
        }

        public void InsertAfter(string Text)
        {
            var start = StartPos;
            var r = new RangeImpl(S, EndPos, EndPos) { Text = Text };
            Place(start, r.EndPos);
        }

        public void InsertParagraphAfter() => InsertAfter("\r");

        public void InsertBreak(ref object Type)
        {
            var type = Int(Type, (int)WdBreakType.wdPageBreak);
            Text = "";
            var run = new XElement(W + "r", new XElement(W + "br", type == (int)WdBreakType.wdPageBreak ? new XAttribute(W + "type", "page") : null));
            var before = S.Length;
            S.InsertAt(StartPos, run);
            Place(StartPos + (S.Length - before), StartPos + (S.Length - before));
            Doc.Changed();
        }

        public void InsertXML(string XML, ref object Transform)
        {
            var root = XElement.Parse(XML);
            var body = root.Name == Package.Pkg + "package"
                ? Package.Parse(XML) is Package p ? p.PartXml(p.MainPartName)?.Element(W + "body") : null
                : root.DescendantsAndSelf(W + "body").FirstOrDefault() ?? new XElement(W + "body", root.DescendantsAndSelf(W + "p").Take(1));
            var blocks = body?.Elements().Where(e => e.Name == W + "p" || e.Name == W + "tbl").ToList() ?? new List<XElement>();
            Text = "";
            var start = StartPos;
            var before = S.Length;
            S.InsertBlocks(start, blocks);
            Place(start, start + S.Length - before);
        }

        /// <summary>Pastes the clipboard's text (the stand-in keeps no other clipboard formats) in place of the range.</summary>
        public void PasteSpecial(ref object IconIndex, ref object Link, ref object Placement, ref object DisplayAsIcon, ref object DataType, ref object IconFileName, ref object IconLabel)
        {
            Text = System.Windows.Forms.Clipboard.GetText();
        }

        public void Select()
        {
            Doc.Selection.Select(this);
        }
    }

    public sealed class SelectionImpl : RangeImpl, Selection
    {
        private XElement _copiedRunProperties;

        internal SelectionImpl(Story story, int start, int end) : base(story, start, end) { }

        internal void Select(RangeImpl range)
        {
            if (S != range.S) { S = range.S; S.Track(this); }
            Place(range.StartPos, range.EndPos);
            Doc.App.SelectionChanged(this);
        }

        public Range Range => new RangeImpl(S, StartPos, EndPos);
        public WdSelectionType Type => StartPos == EndPos ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal;
        public Rows Rows => new RowsImpl(S, Cells.Cast<CellImpl>().Select(c => c.El.Parent).Distinct().Select(tr => S.Marks.First(m => m.El == tr)));

        public void CopyFormat() => _copiedRunProperties = S.RunsIn(StartPos, Math.Max(EndPos, StartPos + 1)).FirstOrDefault()?.Element(Package.W + "rPr");

        public void PasteFormat()
        {
            if (_copiedRunProperties == null) return;
            ((FontImpl)Font).ApplyRunProperties(_copiedRunProperties);
        }

        public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
        {
            object missing = System.Reflection.Missing.Value;
            InsertXML(Package.Load(FileName).Xml.ToString(), ref missing);
        }

        public void InsertParagraph() => Text = "\r";

        public void InsertParagraphBefore()
        {
            var end = EndPos;
            new RangeImpl(S, StartPos, StartPos).Text = "\r";
            Place(StartPos - 0, end + 1);
        }

        public void TypeText(string Text)
        {
            this.Text = Text;
            Place(EndPos, EndPos);
        }
    }

    public sealed class TextRetrievalModeImpl : TextRetrievalMode
    {
        public bool IncludeFieldCodes { get; set; }
        public bool IncludeHiddenText { get; set; }
    }

    /// <summary>Range.Information. The stand-in lays out no pages: a page ends at each page break.</summary>
    public sealed class RangeInformationImpl : RangeInformation
    {
        private readonly RangeImpl _range;
        internal RangeInformationImpl(RangeImpl range) { _range = range; }

        public object this[WdInformation Type]
        {
            get
            {
                switch (Type)
                {
                    case WdInformation.wdWithInTable:
                        return _range.S.MarksOf("tbl").Any(m => m.Start <= _range.StartPos && _range.EndPos <= m.End);
                    default:
                        return 1 + _range.S.Chars.Substring(0, _range.EndPos).Count(c => c == '\f');
                }
            }
        }
    }
}
