// A stand-in for Microsoft Word's document collections (paragraphs, bookmarks, fields, tables, revisions, comments,
// content controls, shapes, hyperlinks, notes, sections, headers and footers, variables, ...), read from and written
// to the document's WordprocessingML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word.InMemory
{
    internal static class X
    {
        public static readonly XNamespace W = Package.W;
        public static string Val(this XElement e, string child) => (string)e?.Element(W + child)?.Attribute(W + "val");
        public static XElement Ensure(this XElement parent, string name, bool first = false)
        {
            var e = parent.Element(W + name);
            if (e != null) return e;
            e = new XElement(W + name);
            if (first) parent.AddFirst(e); else parent.Add(e);
            return e;
        }
        public static Mark MarkOf(this Story s, XElement el) => s.Marks.FirstOrDefault(m => m.El == el);
        public static RangeImpl Span(this Story s, XElement el) => s.MarkOf(el) is Mark m ? new RangeImpl(s, m.Start, m.End) : new RangeImpl(s, 0, 0);
        public static int NextId(this XElement root, string element) =>
            root.Descendants(W + element).Select(e => int.TryParse((string)e.Attribute(W + "id"), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
    }

    // ---- paragraphs ------------------------------------------------------------------------------------

    public sealed class ParagraphsImpl : ItemList<Paragraph>, Paragraphs
    {
        private readonly RangeImpl _owner;
        internal ParagraphsImpl(RangeImpl owner) : base(owner.S.Paragraphs(owner.StartPos, owner.EndPos).Select(m => new ParagraphImpl(owner.S, m.El))) { _owner = owner; }
        public Paragraph First => Items.FirstOrDefault();
        public Paragraph Last => Items.LastOrDefault();
        public Paragraph this[int Index] => At(Index);

        public Paragraph Add(ref object Range)
        {
            var s = _owner.S;
            var pos = DocumentClass.Value(Range) is RangeImpl r ? r.StartPos : _owner.EndPos > 0 && s.Chars[_owner.EndPos - 1] == '\r' ? _owner.EndPos - 1 : _owner.EndPos;
            new RangeImpl(s, pos, pos).Text = "\r";
            return new ParagraphImpl(s, s.ParagraphAt(pos + 1).El);
        }
    }

    public sealed class ParagraphImpl : Paragraph
    {
        private readonly Story _s;
        internal readonly XElement El;
        internal ParagraphImpl(Story s, XElement p) { _s = s; El = p; }
        private sealed class Id { public string Value; }

        internal XElement PPr => El.Element(X.W + "pPr");
        internal XElement NumPr => PPr?.Element(X.W + "numPr");
        public Range Range => _s.Span(El);
        public float LeftIndent { get => new ParagraphFormatImpl(Range).LeftIndent; set => new ParagraphFormatImpl(Range).LeftIndent = value; }
        public string ID { get => El.Annotation<Id>()?.Value ?? ""; set { El.RemoveAnnotations<Id>(); El.AddAnnotation(new Id { Value = value }); } }

        public object get_Style() => new StyleImpl(_s.Doc, PPr.Val("pStyle") ?? "Normal");

        public void set_Style(ref object prop)
        {
            var id = StyleImpl.IdOf(_s.Doc, DocumentClass.Value(prop));
            El.Ensure("pPr", true).Ensure("pStyle", true).SetAttributeValue(X.W + "val", id);
            _s.Doc.Changed();
        }

        public void InsertParagraphAfter() => Range.InsertParagraphAfter();

        public void InsertParagraphBefore()
        {
            var r = (RangeImpl)Range;
            new RangeImpl(_s, r.StartPos, r.StartPos).Text = "\r";
        }

        private Paragraph Sibling(int count)
        {
            var all = _s.MarksOf("p").ToList();
            var i = all.FindIndex(m => m.El == El) + count;
            return i >= 0 && i < all.Count && all.FindIndex(m => m.El == El) >= 0 ? new ParagraphImpl(_s, all[i].El) : null;
        }

        public Paragraph Next(ref object Count) => Sibling(DocumentClass.Value(Count) == null ? 1 : Convert.ToInt32(Count));
        public Paragraph Previous(ref object Count) => Sibling(-(DocumentClass.Value(Count) == null ? 1 : Convert.ToInt32(Count)));
        public override bool Equals(object obj) => obj is ParagraphImpl p && p.El == El;
        public override int GetHashCode() => El.GetHashCode();
    }

    public sealed class ListParagraphsImpl : ItemList<Paragraph>, ListParagraphs
    {
        internal ListParagraphsImpl(IEnumerable<Paragraph> items) : base(items) { }
        public Paragraph this[int Index] => At(Index);
    }

    // ---- bookmarks -----------------------------------------------------------------------------------

    public sealed class BookmarksImpl : ItemList<Bookmark>, Bookmarks
    {
        private readonly RangeImpl _owner;

        internal BookmarksImpl(RangeImpl owner) : base(Select(owner)) { _owner = owner; }

        private static IEnumerable<Bookmark> Select(RangeImpl owner)
        {
            var all = owner.S.Bookmarks.Where(m => m.End >= 0 && (owner.S.Doc.ShowHiddenBookmarks || !m.Name.StartsWith("_")));
            var whole = owner.StartPos == 0 && owner.EndPos == owner.S.Length;
            var items = all.Where(m => whole || m.Start < owner.EndPos && m.End > owner.StartPos || m.Start == m.End && m.Start >= owner.StartPos && m.Start <= owner.EndPos || owner.StartPos == owner.EndPos && m.Start <= owner.StartPos && owner.StartPos <= m.End)
                .Select(m => (Bookmark)new BookmarkImpl(owner.S, m.El));
            return whole ? items.OrderBy(b => b.Name, StringComparer.OrdinalIgnoreCase) : items;
        }

        public bool ShowHidden { get => _owner.S.Doc.ShowHiddenBookmarks; set => _owner.S.Doc.ShowHiddenBookmarks = value; }
        [IndexerName("_Default")]
        public Bookmark this[object Index] => Index is string name ? Find(name) ?? throw Missing() : At(Convert.ToInt32(Index));
        public Bookmark Item(ref object Index) => this[Index];
        public bool Exists(string Name) => _owner.StartPos == 0 && _owner.EndPos == _owner.S.Length ? Find(Name) != null : Items.Any(b => string.Equals(b.Name, Name, StringComparison.OrdinalIgnoreCase)); // a part's: the marks in or over it
        private Bookmark Find(string name) => _owner.S.Doc.AllStories().SelectMany(s => s.Bookmarks).Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)).Select(m => new BookmarkImpl(_owner.S.Doc.AllStories().First(s => s.Marks.Contains(m)), m.El)).FirstOrDefault();

        public Bookmark Add(string Name, ref object Range)
        {
            (Find(Name) as BookmarkImpl)?.Delete();
            var r = DocumentClass.Value(Range) as RangeImpl ?? _owner;
            var s = r.S;
            var id = s.Doc.AllStories().Select(x => x.Root).Max(root => root.NextId("bookmarkStart"));
            var start = new XElement(X.W + "bookmarkStart", new XAttribute(X.W + "id", id), new XAttribute(X.W + "name", Name));
            int from = r.StartPos, to = r.EndPos;
            s.InsertAt(to, new XElement(X.W + "bookmarkEnd", new XAttribute(X.W + "id", id)));
            s.InsertAt(from, start);
            s.Doc.Changed();
            return new BookmarkImpl(s, start);
        }
    }

    public sealed class BookmarkImpl : Bookmark
    {
        private readonly Story _s;
        private readonly XElement _start;
        internal BookmarkImpl(Story s, XElement start) { _s = s; _start = start; }
        private Mark M => _s.MarkOf(_start);
        private XElement EndEl => _s.Root.Descendants(X.W + "bookmarkEnd").FirstOrDefault(e => (string)e.Attribute(X.W + "id") == (string)_start.Attribute(X.W + "id"));

        public Application Application => _s.Doc.App;
        public string Name => (string)_start.Attribute(X.W + "name");
        public Range Range => new RangeImpl(_s, M.Start, Math.Max(M.Start, M.End));
        public WdStoryType StoryType => _s.Type;
        public bool Empty => Start == End;
        public int Start { get => M.Start; set => Move(value, Math.Max(value, End)); }
        public int End { get => M.End; set => Move(Math.Min(Start, value), value); }

        private void Move(int start, int end)
        {
            var endEl = EndEl;
            _start.Remove();
            endEl?.Remove();
            _s.Build();
            if (endEl != null) _s.InsertAt(end, endEl);
            _s.InsertAt(start, _start);
            _s.Doc.Changed();
        }

        public void Delete()
        {
            EndEl?.Remove();
            _start.Remove();
            _s.Build();
            _s.Doc.Changed();
        }

        public void Select() => Range.Select();
    }

    // ---- fields --------------------------------------------------------------------------------------

    public sealed class FieldsImpl : ItemList<Field>, Fields
    {
        private static readonly Dictionary<WdFieldType, string> Codes = new Dictionary<WdFieldType, string>
        {
            { WdFieldType.wdFieldRef, "REF" }, { WdFieldType.wdFieldIndexEntry, "XE" }, { WdFieldType.wdFieldTOCEntry, "TC" }, { WdFieldType.wdFieldTOC, "TOC" },
            { WdFieldType.wdFieldEmbed, "EMBED" }, { WdFieldType.wdFieldTOA, "TOA" }, { WdFieldType.wdFieldTOAEntry, "TA" }, { WdFieldType.wdFieldAddin, "ADDIN" },
            { WdFieldType.wdFieldHyperlink, "HYPERLINK" }, { WdFieldType.wdFieldListNum, "LISTNUM" }
        };

        internal static WdFieldType TypeOf(string code)
        {
            // Keywords missing from Codes, PAGE and DATE among them, give wdFieldEmpty in this
            // stub. Word reports each field's own type.
            var word = (code ?? "").Trim().Split(' ', '\\')[0].ToUpperInvariant();
            return Codes.FirstOrDefault(c => c.Value == word).Value == null ? WdFieldType.wdFieldEmpty : Codes.First(c => c.Value == word).Key;
        }

        private readonly RangeImpl _owner;
        internal FieldsImpl(RangeImpl owner) : base(owner.Within(owner.S.Fields).Select(m => new FieldImpl(owner.S, m.El))) { _owner = owner; }
        public Field this[int Index] => At(Index);
        Field Fields.Item(int Index) => At(Index);

        /// <summary>Puts a field in place of a range: its code is the type's keyword followed by the text.</summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            var r = (RangeImpl)Range;
            var type = DocumentClass.Value(Type) == null ? WdFieldType.wdFieldEmpty : (WdFieldType)Convert.ToInt32(Type);
            var code = " " + (Codes.TryGetValue(type, out var keyword) ? keyword + " " : "") + (DocumentClass.Value(Text) as string ?? "") + " ";
            r.Text = "";
            XElement Run(params object[] content) => new XElement(X.W + "r", content);
            var begin = new XElement(X.W + "fldChar", new XAttribute(X.W + "fldCharType", "begin"));
            var runs = new List<XElement> { Run(begin), Run(new XElement(X.W + "instrText", new XAttribute(XNamespace.Xml + "space", "preserve"), code)) };
            if (type != WdFieldType.wdFieldTOAEntry && type != WdFieldType.wdFieldTOCEntry && type != WdFieldType.wdFieldIndexEntry)
                runs.Add(Run(new XElement(X.W + "fldChar", new XAttribute(X.W + "fldCharType", "separate"))));
            runs.Add(Run(new XElement(X.W + "fldChar", new XAttribute(X.W + "fldCharType", "end"))));
            var start = r.StartPos;
            var before = r.S.Length;
            r.S.InsertAt(start, runs.ToArray());
            r.Place(start, start + r.S.Length - before);
            r.S.Doc.Changed();
            var field = new FieldImpl(r.S, begin);
            field.Update();
            return field;
        }
    }

    public sealed class FieldImpl : Field
    {
        private readonly Story _s;
        private readonly XElement _el;
        internal FieldImpl(Story s, XElement el) { _s = s; _el = el; }
        private Mark M => _s.MarkOf(_el);

        public Range Code { get => new RangeImpl(_s, M.Start + 1, M.Separator) { TextRetrievalMode = new TextRetrievalModeImpl { IncludeFieldCodes = true } }; set { } }
        public Range Result { get => M.Separator + 1 <= M.End - 1 ? new RangeImpl(_s, M.Separator + 1, M.End - 1) : new RangeImpl(_s, M.End, M.End); set { } }
        public WdFieldType Type => FieldsImpl.TypeOf(M.Code);
        public WdFieldKind Kind => M.Separator >= M.End - 1 ? WdFieldKind.wdFieldKindNone : WdFieldKind.wdFieldKindCold;
        /// <summary>Shown as code or as result; the stand-in keeps the choice but always holds both.</summary>
        public bool ShowCodes { get; set; }

        public void Delete()
        {
            var m = M;
            new RangeImpl(_s, m.Start, m.End).Text = "";
        }

        /// <summary>Replaces the field by its result text.</summary>
        public void Unlink()
        {
            var m = M;
            new RangeImpl(_s, m.End - 1, m.End).Text = "";
            new RangeImpl(_s, m.Start, Math.Min(m.Separator + 1, m.End - 1)).Text = "";
        }

        /// <summary>Updates what the stand-in can work out: a REF field shows its bookmark's text; other results stay.</summary>
        public bool Update()
        {
            var m = M;
            if (Type != WdFieldType.wdFieldRef || m.Separator >= m.End - 1 && _el.Name != X.W + "fldChar") return true;
            var name = m.Code.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).FirstOrDefault();
            var bookmark = _s.Bookmarks.FirstOrDefault(b => b.Name == name);
            if (bookmark == null || m.Separator >= m.End - 1) return bookmark != null;
            new RangeImpl(_s, m.Separator + 1, m.End - 1).Text = _s.TextOf(bookmark.Start, bookmark.End, false, false);
            return true;
        }
    }

    // ---- tables --------------------------------------------------------------------------------------

    public sealed class TablesImpl : ItemList<Table>, Tables
    {
        internal TablesImpl(Story s, IEnumerable<Mark> tables) : base(tables.Select(m => new TableImpl(s, m.El))) { }
        public Table this[int Index] => At(Index);
    }

    public sealed class TableImpl : Table
    {
        private readonly Story _s;
        private readonly XElement _tbl;
        internal TableImpl(Story s, XElement tbl) { _s = s; _tbl = tbl; }
        public Range Range => _s.Span(_tbl);
        public Columns Columns => new ColumnsImpl(_tbl.Element(X.W + "tblGrid")?.Elements(X.W + "gridCol").Count() ?? _tbl.Elements(X.W + "tr").Select(tr => tr.Elements(X.W + "tc").Count()).DefaultIfEmpty(0).Max());

        /// <summary>The table's title (alternative text, w:tblCaption); callers read it late-bound.</summary>
        public string Title
        {
            get => _tbl.Element(X.W + "tblPr").Val("tblCaption") ?? "";
            set => _tbl.Ensure("tblPr", true).Ensure("tblCaption").SetAttributeValue(X.W + "val", value);
        }

        public Rows Rows => new RowsImpl(_s, _tbl.Elements(X.W + "tr").Select(tr => _s.MarkOf(tr)).Where(m => m != null));
        public Tables Tables => new TablesImpl(_s, _s.MarksOf("tbl").Where(m => m.El.Ancestors(X.W + "tbl").FirstOrDefault() == _tbl));
        public void Delete() => _s.RemoveElement(_tbl, false);

        /// <summary>Splits the table before a row; Word puts an empty paragraph between the two tables.</summary>
        public Table Split(ref object BeforeRow)
        {
            var row = DocumentClass.Value(BeforeRow) is RowImpl r ? r.El : _tbl.Elements(X.W + "tr").ElementAt(Convert.ToInt32(BeforeRow) - 1);
            var moving = new[] { row }.Concat(row.ElementsAfterSelf(X.W + "tr")).ToList();
            foreach (var m in moving) m.Remove();
            var second = new XElement(X.W + "tbl", _tbl.Element(X.W + "tblPr"), _tbl.Element(X.W + "tblGrid"), moving);
            _tbl.AddAfterSelf(new XElement(X.W + "p"), second);
            _s.Build();
            _s.Doc.Changed();
            return new TableImpl(_s, second);
        }
    }

    public sealed class ColumnsImpl : ItemList<int>, Columns
    {
        internal ColumnsImpl(int count) : base(Enumerable.Range(1, count)) { }
    }

    public sealed class RowsImpl : ItemList<Row>, Rows
    {
        private readonly Story _s;
        internal RowsImpl(Story s, IEnumerable<Mark> rows) : base(rows.Select(m => new RowImpl(s, m.El))) { _s = s; }
        public Row First => Items.FirstOrDefault();
        public int HeadingFormat
        {
            // This stub reads only the first row. For a set of rows that differ, Word gives
            // wdUndefined instead of True or False.
            get => ((RowImpl)First)?.El.Element(X.W + "trPr")?.Element(X.W + "tblHeader") != null ? -1 : 0;
            set { foreach (RowImpl r in Items) { r.El.Element(X.W + "trPr")?.Element(X.W + "tblHeader")?.Remove(); if (value != 0) r.El.Ensure("trPr", true).Add(new XElement(X.W + "tblHeader")); } }
        }
        public Row this[int Index] => At(Index);

        /// <summary>Adds an empty row like the one it goes before (or the last row).</summary>
        public Row Add(ref object BeforeRow)
        {
            var before = DocumentClass.Value(BeforeRow) as RowImpl;
            var model = before?.El ?? ((RowImpl)Items.Last()).El;
            var row = new XElement(model);
            foreach (var tc in row.Elements(X.W + "tc"))
                foreach (var p in tc.Elements(X.W + "p")) p.Elements().Where(e => e.Name != X.W + "pPr").Remove();
            foreach (var tc in row.Elements(X.W + "tc")) tc.Elements(X.W + "p").Skip(1).Remove();
            if (before != null) before.El.AddBeforeSelf(row); else model.AddAfterSelf(row);
            _s.Build();
            _s.Doc.Changed();
            return new RowImpl(_s, row);
        }
    }

    public sealed class RowImpl : Row
    {
        private readonly Story _s;
        internal readonly XElement El;
        internal RowImpl(Story s, XElement tr) { _s = s; El = tr; }
        public int Index => El.ElementsBeforeSelf(X.W + "tr").Count() + 1;
        public int HeadingFormat
        {
            get => El.Element(X.W + "trPr")?.Element(X.W + "tblHeader") != null ? -1 : 0;
            set { El.Element(X.W + "trPr")?.Element(X.W + "tblHeader")?.Remove(); if (value != 0) El.Ensure("trPr", true).Add(new XElement(X.W + "tblHeader")); }
        }
        public Cells Cells => new CellsImpl(_s, El.Elements(X.W + "tc").Select(tc => _s.MarkOf(tc)).Where(m => m != null));
        public Row Next => El.ElementsAfterSelf(X.W + "tr").FirstOrDefault() is XElement n ? new RowImpl(_s, n) : null;
        public Range Range => _s.Span(El);
        public void Delete() => _s.RemoveElement(El, false);
    }

    public sealed class CellsImpl : ItemList<Cell>, Cells
    {
        internal CellsImpl(Story s, IEnumerable<Mark> cells) : base(cells.Select(m => new CellImpl(s, m.El))) { }
        public Cell this[int Index] => At(Index);

        public void Merge()
        {
            for (int i = Items.Count - 1; i > 0; i--) Items[0].Merge(Items[i]);
        }
    }

    public sealed class CellImpl : Cell
    {
        private readonly Story _s;
        internal readonly XElement El;
        internal CellImpl(Story s, XElement tc) { _s = s; El = tc; }
        private static int Span(XElement tc) => int.TryParse(tc.Element(X.W + "tcPr").Val("gridSpan"), out var n) ? n : 1;
        public int ColumnIndex => El.ElementsBeforeSelf(X.W + "tc").Sum(Span) + 1;
        public int RowIndex => El.Parent.ElementsBeforeSelf(X.W + "tr").Count() + 1;
        public Cell Next => (El.ElementsAfterSelf(X.W + "tc").FirstOrDefault() ?? El.Parent.ElementsAfterSelf(X.W + "tr").FirstOrDefault()?.Element(X.W + "tc")) is XElement n ? new CellImpl(_s, n) : null;
        public Borders Borders => new BordersImpl(null, El);
        public Range Range => _s.Span(El);
        public Row Row => new RowImpl(_s, El.Parent);
        public void Select() => Range.Select();

        /// <summary>Merges another cell of the same row into this one: its paragraphs follow this cell's and the cell spans both columns.</summary>
        public void Merge(Cell MergeTo)
        {
            var other = ((CellImpl)MergeTo).El;
            if (other == El) return;
            var span = Span(El) + Span(other);
            El.Add(other.Elements(X.W + "p").Where(p => p.Elements().Any(e => e.Name != X.W + "pPr")));
            other.Remove();
            El.Ensure("tcPr", true).Ensure("gridSpan").SetAttributeValue(X.W + "val", span);
            _s.Build();
            _s.Doc.Changed();
        }
    }

    // ---- revisions, comments, content controls, shapes, hyperlinks ---------------------------------------

    public sealed class RevisionsImpl : ItemList<Revision>, Revisions
    {
        /// <summary>
        /// Only these four kinds of runs, plus deleted cells, become revisions in this stub. Word
        /// also lists formatting and paragraph-property changes.
        /// </summary>
        private static readonly Dictionary<string, WdRevisionType> Kinds = new Dictionary<string, WdRevisionType>
            { { "ins", WdRevisionType.wdRevisionInsert }, { "del", WdRevisionType.wdRevisionDelete }, { "moveFrom", WdRevisionType.wdRevisionMovedFrom }, { "moveTo", WdRevisionType.wdRevisionMovedTo } };

        internal RevisionsImpl(RangeImpl owner) : base(owner.Within(owner.S.Marks.Where(m => Kinds.ContainsKey(m.El.Name.LocalName) && m.El.Name.Namespace == X.W && m.End > m.Start))
            .OrderBy(m => m.Start).Select(m => new RevisionImpl(Kinds[m.El.Name.LocalName], new RangeImpl(owner.S, m.Start, m.End), m.El))
            .Concat(owner.S.Marks.Where(m => m.El.Name == X.W + "tc" && m.El.Element(X.W + "tcPr")?.Element(X.W + "cellDel") != null).Select(m => new RevisionImpl(WdRevisionType.wdRevisionCellDeletion, new RangeImpl(owner.S, m.Start, m.End))))) { }

        public Revision this[int Index] => At(Index);
    }

    public sealed class RevisionImpl : Revision
    {
        private readonly XElement _el;
        internal RevisionImpl(WdRevisionType type, Range range, XElement el = null) { Type = type; Range = range; _el = el; }
        public WdRevisionType Type { get; }
        public Range Range { get; }
        public string Author => (string)_el?.Attribute(X.W + "author") ?? "";

        /// <summary>An insertion keeps its text and loses its mark; a deletion takes its text out.</summary>
        public void Accept() => Settle(Type == WdRevisionType.wdRevisionInsert || Type == WdRevisionType.wdRevisionMovedTo);

        /// <summary>The reverse of Accept: an insertion's text goes, a deletion's text comes back as plain text.</summary>
        public void Reject() => Settle(Type == WdRevisionType.wdRevisionDelete || Type == WdRevisionType.wdRevisionMovedFrom);

        private void Settle(bool keepText)
        {
            // A cell deletion carries no element, so in this stub accepting or rejecting it
            // throws. Word settles it like any other revision.
            if (_el == null) throw new NotSupportedException("Only text insertions and deletions are accepted or rejected here.");
            if (_el.Parent == null) return;
            if (keepText) foreach (var t in _el.Descendants(X.W + "delText").ToList()) t.Name = X.W + "t";
            ((RangeImpl)Range).S.RemoveElement(_el, keepText);
        }
    }

    public sealed class CommentsImpl : ItemList<Comment>, Comments
    {
        private readonly DocumentClass _doc;

        internal CommentsImpl(DocumentClass doc, RangeImpl owner) : base(Select(doc, owner)) { _doc = doc; }

        private static IEnumerable<Comment> Select(DocumentClass doc, RangeImpl owner)
        {
            var story = doc.RelatedStory("comments", WdStoryType.wdCommentsStory);
            if (story == null) return Enumerable.Empty<Comment>();
            var comments = story.Root.Elements(X.W + "comment").Select(c => new CommentImpl(doc, story, c));
            return owner == null || owner.S.Type != WdStoryType.wdMainTextStory ? comments : comments.Where(c => c.Scope is RangeImpl r && (r.StartPos < owner.EndPos && r.EndPos > owner.StartPos || r.StartPos == owner.StartPos));
        }

        public Comment this[int Index] => At(Index);

        public Comment Add(Range Range, ref object Text)
        {
            var story = _doc.RelatedStory("comments", WdStoryType.wdCommentsStory);
            if (story == null)
            {
                _doc.Package.AddPart("/word/comments.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml", new XElement(X.W + "comments", new XAttribute(XNamespace.Xmlns + "w", X.W)));
                _doc.Package.AddRelationship(_doc.MainPart, "comments", "comments.xml", false);
                story = _doc.RelatedStory("comments", WdStoryType.wdCommentsStory);
            }
            var r = (RangeImpl)Range;
            var id = Math.Max(story.Root.NextId("comment"), r.S.Root.NextId("commentRangeStart"));
            var comment = new XElement(X.W + "comment", new XAttribute(X.W + "id", id), new XAttribute(X.W + "author", _doc.App.UserName), new XAttribute(X.W + "initials", _doc.App.UserInitials),
                new XAttribute(X.W + "date", DateTime.UtcNow.ToString("s") + "Z"),
                new XElement(X.W + "p", new XElement(X.W + "r", new XElement(X.W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), DocumentClass.Value(Text) as string ?? ""))));
            story.Root.Add(comment);
            story.Build();
            int start = r.StartPos, end = r.EndPos;
            r.S.InsertAt(end, new XElement(X.W + "commentRangeEnd", new XAttribute(X.W + "id", id)), new XElement(X.W + "r", new XElement(X.W + "commentReference", new XAttribute(X.W + "id", id))));
            r.S.InsertAt(start, new XElement(X.W + "commentRangeStart", new XAttribute(X.W + "id", id)));
            _doc.Changed();
            return new CommentImpl(_doc, story, comment);
        }
    }

    public sealed class CommentImpl : Comment
    {
        private readonly DocumentClass _doc;
        private readonly Story _s;
        private readonly XElement _el;
        internal CommentImpl(DocumentClass doc, Story s, XElement el) { _doc = doc; _s = s; _el = el; }
        private string Id => (string)_el.Attribute(X.W + "id");
        public Range Range => _s.Span(_el);
        public Range Scope => _doc.Main.Marks.FirstOrDefault(m => m.Name == "comment:" + Id) is Mark m ? new RangeImpl(_doc.Main, m.Start, Math.Max(m.Start, m.End)) : new RangeImpl(_doc.Main, 0, 0);

        public void Delete()
        {
            foreach (var e in _doc.Main.Root.Descendants().Where(e => (e.Name == X.W + "commentRangeStart" || e.Name == X.W + "commentRangeEnd" || e.Name == X.W + "commentReference") && (string)e.Attribute(X.W + "id") == Id).ToList())
                (e.Name == X.W + "commentReference" ? e.Parent : e).Remove();
            _el.Remove();
            _s.Build();
            _doc.Main.Build();
            _doc.Changed();
        }
    }

    public sealed class ContentControlsImpl : ItemList<ContentControl>, ContentControls
    {
        internal ContentControlsImpl(RangeImpl owner) : base(owner.Within(owner.S.MarksOf("sdt")).Select(m => new ContentControlImpl(owner.S, m.El))) { }
    }

    public sealed class ContentControlImpl : ContentControl
    {
        private readonly Story _s;
        private readonly XElement _sdt;
        internal ContentControlImpl(Story s, XElement sdt) { _s = s; _sdt = sdt; }
        private XElement Pr => _sdt.Ensure("sdtPr", true);
        public Range Range => _s.MarkOf(_sdt.Element(X.W + "sdtContent")) is Mark m ? new RangeImpl(_s, m.Start, m.End) : _s.Span(_sdt);
        public string Tag { get => Pr.Val("tag"); set => Pr.Ensure("tag").SetAttributeValue(X.W + "val", value); }

        public bool LockContents
        {
            get => Pr.Val("lock") is string v && v.Contains("contentLocked");
            set => Pr.Ensure("lock").SetAttributeValue(X.W + "val", value ? "contentLocked" : "unlocked");
        }

        /// <summary>
        /// This stub always reports rich text and ignores assignment. Word reports the control's
        /// real type and changes it when set.
        /// </summary>
        public WdContentControlType Type { get => WdContentControlType.wdContentControlRichText; set { } }
        public void Delete(bool DeleteContents = false) => _s.RemoveElement(_sdt, !DeleteContents);
    }

    public sealed class InlineShapesImpl : ItemList<InlineShape>, InlineShapes
    {
        private readonly RangeImpl _owner;
        internal InlineShapesImpl(RangeImpl owner) : base(owner.Within(owner.S.Marks.Where(m => m.El.Name == X.W + "drawing" || m.El.Name == X.W + "pict" || m.El.Name == X.W + "object")).OrderBy(m => m.Start).Select(m => new InlineShapeImpl(new RangeImpl(owner.S, m.Start, m.End)))) { _owner = owner; }
        public InlineShape this[int Index] => At(Index);

        /// <summary>Puts a picture at the range: embedded from a file, or linked when asked or when the name is not a local file.</summary>
        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            var r = DocumentClass.Value(Range) as RangeImpl ?? _owner;
            var doc = r.S.Doc;
            var link = DocumentClass.Value(LinkToFile) is bool l && l || !System.IO.File.Exists(FileName);
            string id;
            if (link) id = doc.Package.AddRelationship(r.S.PartName, "image", FileName, true);
            else
            {
                var name = "/word/media/standin" + Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(FileName);
                doc.Package.AddBinaryPart(name, "image/" + System.IO.Path.GetExtension(FileName).TrimStart('.').ToLowerInvariant(), System.IO.File.ReadAllBytes(FileName));
                id = doc.Package.AddRelationship(r.S.PartName, "image", name.Substring("/word/".Length), false);
            }
            XNamespace v = "urn:schemas-microsoft-com:vml";
            // This stub gives every picture a fixed 12pt by 12pt shape. Word inserts the picture
            // at its own size.
            var pict = new XElement(X.W + "pict", new XElement(v + "shape", new XAttribute("style", "width:12pt;height:12pt"), new XElement(v + "imagedata", new XAttribute(Package.R + "id", id))));
            var start = r.StartPos;
            r.S.InsertAt(start, new XElement(X.W + "r", pict));
            doc.Changed();
            return new InlineShapeImpl(new RangeImpl(r.S, start, start + 1));
        }
    }

    public sealed class InlineShapeImpl : InlineShape
    {
        internal InlineShapeImpl(Range range) { Range = range; }
        public Range Range { get; }
    }

    public sealed class HyperlinksImpl : ItemList<Hyperlink>, Hyperlinks
    {
        private readonly RangeImpl _owner;
        internal HyperlinksImpl(RangeImpl owner) : base(owner.Within(owner.S.MarksOf("hyperlink")).Select(m => new HyperlinkImpl(owner.S, m.El))) { _owner = owner; }

        public Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            var r = (RangeImpl)Anchor;
            if (DocumentClass.Value(TextToDisplay) is string text) r.Text = text;
            if (r.StartPos == r.EndPos) r.Text = DocumentClass.Value(Address) as string ?? DocumentClass.Value(SubAddress) as string ?? "";
            var link = new XElement(X.W + "hyperlink");
            var link0 = new HyperlinkImpl(r.S, link);
            r.S.Wrap(r.StartPos, r.EndPos, link);
            if (DocumentClass.Value(Address) is string address && address.Length > 0) link0.Address = address;
            if (DocumentClass.Value(SubAddress) is string sub) link0.SubAddress = sub;
            if (DocumentClass.Value(ScreenTip) is string tip) link0.ScreenTip = tip;
            if (DocumentClass.Value(Target) is string target) link0.Target = target;
            return link0;
        }
    }

    public sealed class HyperlinkImpl : Hyperlink
    {
        private readonly Story _s;
        private readonly XElement _el;
        internal HyperlinkImpl(Story s, XElement el) { _s = s; _el = el; }
        private string Attr(string name) => (string)_el.Attribute(X.W + name);

        public string Address
        {
            get => _el.Attribute(Package.R + "id") is XAttribute id ? _s.Doc.Package.ResolveTarget(_s.PartName, id.Value) : "";
            set => _el.SetAttributeValue(Package.R + "id", _s.Doc.Package.AddRelationship(_s.PartName, "hyperlink", value, true));
        }

        public Range Range => _s.Span(_el);
        public string ScreenTip { get => Attr("tooltip"); set => _el.SetAttributeValue(X.W + "tooltip", value); }
        public string SubAddress { get => Attr("anchor"); set => _el.SetAttributeValue(X.W + "anchor", value); }
        public string Target { get => Attr("tgtFrame"); set => _el.SetAttributeValue(X.W + "tgtFrame", value); }
        public string TextToDisplay { get => Range.Text; set => Range.Text = value; }
        public void Delete() => _s.RemoveElement(_el, true);
    }

    // ---- notes, sections, headers and footers, stories ------------------------------------------------

    public sealed class NoteImpl : Footnote, Endnote
    {
        internal NoteImpl(int index, Range range, Range reference) { Index = index; Range = range; Reference = reference; }
        public int Index { get; }
        public Range Range { get; }
        public Range Reference { get; }

        internal static IEnumerable<NoteImpl> Of(DocumentClass doc, RangeImpl owner, bool foot)
        {
            var story = doc.RelatedStory(foot ? "footnotes" : "endnotes", foot ? WdStoryType.wdFootnotesStory : WdStoryType.wdEndnotesStory);
            if (story == null) yield break;
            var main = owner?.S ?? doc.Main;
            int index = 0;
            foreach (var reference in main.MarksOf(foot ? "footnoteReference" : "endnoteReference").ToList())
            {
                index++;
                if (owner != null && !(reference.Start < owner.EndPos && reference.End > owner.StartPos)) continue;
                var note = story.Root.Elements().FirstOrDefault(e => (string)e.Attribute(X.W + "id") == (string)reference.El.Attribute(X.W + "id"));
                var m = note == null ? null : story.MarkOf(note);
                var text = m == null ? new RangeImpl(story, 0, 0) : new RangeImpl(story, story.Chars.Length > m.Start && story.Chars[m.Start] == '\u0002' ? m.Start + 1 : m.Start, Math.Max(m.Start, m.End - 1));
                yield return new NoteImpl(index, text, new RangeImpl(main, reference.Start, reference.End));
            }
        }
    }

    public sealed class FootnotesImpl : ItemList<Footnote>, Footnotes
    {
        internal FootnotesImpl(DocumentClass doc, RangeImpl owner) : base(NoteImpl.Of(doc, owner, true)) { }
        public Footnote this[int Index] => At(Index);
    }

    public sealed class EndnotesImpl : ItemList<Endnote>, Endnotes
    {
        internal EndnotesImpl(DocumentClass doc, RangeImpl owner) : base(NoteImpl.Of(doc, owner, false)) { }
        public Endnote this[int Index] => At(Index);
    }

    public sealed class SectionsImpl : ItemList<Section>, Sections
    {
        internal SectionsImpl(DocumentClass doc, RangeImpl owner = null) : base(All(doc).Where(s => owner == null || s.Start < Math.Max(owner.EndPos, owner.StartPos + 1) && s.End > owner.StartPos)) { }

        private static IEnumerable<SectionImpl> All(DocumentClass doc)
        {
            var main = doc.Main;
            int start = 0, index = 0;
            foreach (var p in main.MarksOf("p").Where(m => m.El.Parent == doc.Body && m.El.Element(X.W + "pPr")?.Element(X.W + "sectPr") != null).ToList())
            {
                yield return new SectionImpl(doc, p.El.Element(X.W + "pPr").Element(X.W + "sectPr"), start, p.End, ++index);
                start = p.End;
            }
            yield return new SectionImpl(doc, doc.Body.Element(X.W + "sectPr") ?? doc.Body.Ensure("sectPr"), start, main.Length, ++index);
        }

        public Section First => Items.FirstOrDefault();
        public Section this[int Index] => At(Index);
    }

    public sealed class SectionImpl : Section
    {
        private readonly DocumentClass _doc;
        internal readonly XElement SectPr;
        internal readonly int Start, End;
        internal SectionImpl(DocumentClass doc, XElement sectPr, int start, int end, int index) { _doc = doc; SectPr = sectPr; Start = start; End = end; Index = index; }
        public int Index { get; }
        public Range Range => new RangeImpl(_doc.Main, Start, End);
        public HeadersFooters Headers => new HeadersFootersImpl(_doc, SectPr, true);
        public HeadersFooters Footers => new HeadersFootersImpl(_doc, SectPr, false);
    }

    public sealed class HeadersFootersImpl : HeadersFooters
    {
        private readonly DocumentClass _doc;
        private readonly XElement _sectPr;
        private readonly bool _header;
        internal HeadersFootersImpl(DocumentClass doc, XElement sectPr, bool header) { _doc = doc; _sectPr = sectPr; _header = header; }
        internal static string Kind(WdHeaderFooterIndex index) => index == WdHeaderFooterIndex.wdHeaderFooterFirstPage ? "first" : index == WdHeaderFooterIndex.wdHeaderFooterEvenPages ? "even" : "default";
        public int Count => 3;
        public HeaderFooter this[WdHeaderFooterIndex Index] => new HeaderFooterImpl(_doc, _sectPr, _header, Kind(Index));
        public IEnumerator GetEnumerator() => new[] { WdHeaderFooterIndex.wdHeaderFooterPrimary, WdHeaderFooterIndex.wdHeaderFooterFirstPage, WdHeaderFooterIndex.wdHeaderFooterEvenPages }.Select(i => this[i]).GetEnumerator();
    }

    public sealed class HeaderFooterImpl : HeaderFooter
    {
        private readonly DocumentClass _doc;
        internal readonly XElement SectPr;
        private readonly bool _header;
        private readonly string _kind;
        internal HeaderFooterImpl(DocumentClass doc, XElement sectPr, bool header, string kind) { _doc = doc; SectPr = sectPr; _header = header; _kind = kind; }

        /// <summary>The header or footer story; Word makes an empty one when it is first used.</summary>
        internal Story Story
        {
            get
            {
                var story = _doc.HeaderFooterStory(SectPr, _header, _kind);
                if (story != null) return story;
                var tag = _header ? "hdr" : "ftr";
                var name = "/word/" + (_header ? "header" : "footer") + "standin" + Guid.NewGuid().ToString("N") + ".xml";
                _doc.Package.AddPart(name, "application/vnd.openxmlformats-officedocument.wordprocessingml." + (_header ? "header" : "footer") + "+xml",
                    new XElement(X.W + tag, new XAttribute(XNamespace.Xmlns + "w", X.W), new XAttribute(XNamespace.Xmlns + "r", Package.R), new XElement(X.W + "p")));
                var id = _doc.Package.AddRelationship(_doc.MainPart, _header ? "header" : "footer", name.Substring("/word/".Length), false);
                SectPr.AddFirst(new XElement(X.W + (_header ? "headerReference" : "footerReference"), new XAttribute(X.W + "type", _kind), new XAttribute(Package.R + "id", id)));
                return _doc.HeaderFooterStory(SectPr, _header, _kind);
            }
        }

        public Range Range => new RangeImpl(Story, 0, Story.Length);
        public PageNumbers PageNumbers => new PageNumbersImpl(this);
    }

    /// <summary>Page numbers of a header or footer: its PAGE fields, and the section's numbering (w:pgNumType).</summary>
    public sealed class PageNumbersImpl : PageNumbers
    {
        private readonly HeaderFooterImpl _hf;
        internal PageNumbersImpl(HeaderFooterImpl hf) { _hf = hf; }
        private XElement Type => _hf.SectPr.Ensure("pgNumType");
        public int Count => _hf.Story.Fields.Count(m => m.Code.Trim().StartsWith("PAGE", StringComparison.OrdinalIgnoreCase) && !m.Code.Trim().StartsWith("PAGEREF", StringComparison.OrdinalIgnoreCase));

        public WdPageNumberStyle NumberStyle
        {
            // Only the two Roman formats are told apart in this stub; any other w:fmt, letters
            // included, reads as Arabic. Word reports the style that is set.
            get => (string)Type.Attribute(X.W + "fmt") == "upperRoman" ? WdPageNumberStyle.wdPageNumberStyleUppercaseRoman : (string)Type.Attribute(X.W + "fmt") == "lowerRoman" ? WdPageNumberStyle.wdPageNumberStyleLowercaseRoman : WdPageNumberStyle.wdPageNumberStyleArabic;
            set => Type.SetAttributeValue(X.W + "fmt", value == WdPageNumberStyle.wdPageNumberStyleUppercaseRoman ? "upperRoman" : value == WdPageNumberStyle.wdPageNumberStyleLowercaseRoman ? "lowerRoman" : "decimal");
        }

        public bool RestartNumberingAtSection
        {
            get => Type.Attribute(X.W + "start") != null;
            set => Type.SetAttributeValue(X.W + "start", value ? "1" : null);
        }
    }

    public sealed class StoryRangesImpl : StoryRanges
    {
        private readonly DocumentClass _doc;
        internal StoryRangesImpl(DocumentClass doc) { _doc = doc; }
        private IEnumerable<Story> Stories => _doc.AllStories().GroupBy(s => s.Type).Select(g => g.First());
        public int Count => Stories.Count();
        public Range this[WdStoryType Index] => Stories.FirstOrDefault(s => s.Type == Index) is Story s ? new RangeImpl(s, 0, s.Length) : throw ItemList<Range>.Missing();
        public IEnumerator GetEnumerator() => Stories.Select(s => new RangeImpl(s, 0, s.Length)).ToList().GetEnumerator();
    }

    public sealed class CharactersImpl : ItemList<Range>, Characters
    {
        internal CharactersImpl(IEnumerable<Range> items) : base(items) { }
        public Range First => Items.FirstOrDefault();
    }

    public sealed class WordsImpl : ItemList<Range>, Words
    {
        internal WordsImpl(IEnumerable<Range> items) : base(items) { }
    }

    public sealed class SentencesImpl : ItemList<Range>, Sentences
    {
        internal SentencesImpl(IEnumerable<Range> items) : base(items) { }
        public Range this[int Index] => At(Index);
    }

    public sealed class XMLNodesImpl : ItemList<XMLNode>, XMLNodes
    {
        internal XMLNodesImpl(IEnumerable<XMLNode> items) : base(items) { }
        public XMLNode this[int Index] => At(Index);
    }

    public sealed class XMLNodeImpl : XMLNode
    {
        internal XMLNodeImpl(Range range) { Range = range; }
        public Range Range { get; }
    }

    // ---- variables, tables of contents / figures / authorities ----------------------------------------

    /// <summary>Document variables, kept where Word keeps them: w:docVars in the settings part.</summary>
    public sealed class VariablesImpl : ItemList<Variable>, Variables
    {
        private readonly DocumentClass _doc;
        internal VariablesImpl(DocumentClass doc) : base(doc.Settings?.Element(X.W + "docVars")?.Elements(X.W + "docVar").Select(v => new VariableImpl(doc, v)) ?? Enumerable.Empty<VariableImpl>()) { _doc = doc; }

        public Variable Add(string Name, ref object Value)
        {
            var vars = _doc.EnsureSettings().Ensure("docVars");
            if (vars.Elements(X.W + "docVar").Any(v => (string)v.Attribute(X.W + "name") == Name))
                throw new System.Runtime.InteropServices.COMException("This variable already exists.", unchecked((int)0x800A1066));
            var el = new XElement(X.W + "docVar", new XAttribute(X.W + "name", Name), new XAttribute(X.W + "val", Convert.ToString(DocumentClass.Value(Value) ?? "")));
            vars.Add(el);
            _doc.Changed();
            return new VariableImpl(_doc, el);
        }
    }

    public sealed class VariableImpl : Variable
    {
        private readonly DocumentClass _doc;
        private readonly XElement _el;
        internal VariableImpl(DocumentClass doc, XElement el) { _doc = doc; _el = el; }
        public string Name => (string)_el.Attribute(X.W + "name");
        public string Value { get => (string)_el.Attribute(X.W + "val"); set { _el.SetAttributeValue(X.W + "val", value); _doc.Changed(); } }
        public void Delete() { _el.Remove(); _doc.Changed(); }
    }

    public sealed class TablesOfContentsImpl : ItemList<TableOfContents>, TablesOfContents
    {
        internal TablesOfContentsImpl(Story s, bool figures) : base(s.Fields.Where(m => m.Code.Trim().StartsWith("TOC", StringComparison.OrdinalIgnoreCase) && m.Code.Contains("\\c") == figures).Select(m => new TableOfContentsImpl(s, m.El))) { }
    }

    public sealed class TablesOfFiguresImpl : ItemList<TableOfFigures>, TablesOfFigures
    {
        internal TablesOfFiguresImpl(Story s) : base(new TablesOfContentsImpl(s, true).Cast<TableOfContentsImpl>()) { }
    }

    public sealed class TableOfContentsImpl : TableOfContents, TableOfFigures
    {
        private readonly Story _s;
        private readonly XElement _el;
        internal TableOfContentsImpl(Story s, XElement el) { _s = s; _el = el; }
        private FieldImpl Field => new FieldImpl(_s, _el);
        public Range Range => Field.Result;

        /// <summary>Lists the heading paragraphs (styles Heading1..9) with their page (pages end at page breaks).</summary>
        public void Update()
        {
            var result = (RangeImpl)Field.Result;
            var lines = _s.MarksOf("p").Where(m => (m.End <= result.StartPos || m.Start >= result.EndPos) && (m.El.Element(X.W + "pPr").Val("pStyle") ?? "").StartsWith("Heading", StringComparison.OrdinalIgnoreCase))
                .Select(m => _s.TextOf(m.Start, m.End - 1, false, false) + "\t" + (1 + _s.Chars.Substring(0, m.Start).Count(c => c == '\f'))).ToList();
            result.Text = string.Join("\r", lines);
        }
    }

    public sealed class ToaCategoriesImpl : ItemList<TableOfAuthoritiesCategory>, TablesOfAuthoritiesCategories
    {
        internal ToaCategoriesImpl(DocumentClass doc) : base(Enumerable.Range(1, doc.ToaCategories.Length).Select(i => new ToaCategoryImpl(doc, i))) { }
    }

    public sealed class ToaCategoryImpl : TableOfAuthoritiesCategory
    {
        private readonly DocumentClass _doc;
        internal ToaCategoryImpl(DocumentClass doc, int index) { _doc = doc; Index = index; }
        public int Index { get; }
        public string Name { get => _doc.ToaCategories[Index - 1]; set => _doc.ToaCategories[Index - 1] = value; }
    }
}
