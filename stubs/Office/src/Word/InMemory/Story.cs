// A stand-in for Microsoft Word's text stories: the text of a body, header, footer, footnotes or comments part,
// read from its WordprocessingML the way Word numbers character positions, and edited in that XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word.InMemory
{
    internal enum SegKind { Text, Atom, ParaMark, CellEnd, RowEnd, Virtual }

    /// <summary>A piece of the story's characters and the XML node it comes from.</summary>
    internal sealed class Seg
    {
        public int Start, Length;
        public XElement El;
        public SegKind Kind;
        public int End => Start + Length;
    }

    /// <summary>An XML element and the span of characters it covers.</summary>
    internal sealed class Mark
    {
        public XElement El;
        public int Start, End, Separator = -1;
        public string Code = "";
        public string Name;
    }

    internal sealed class Story
    {
        private static readonly XNamespace W = Package.W;
        private const byte FieldCode = 1, Vanish = 2;
        private readonly List<WeakReference<RangeImpl>> _ranges = new List<WeakReference<RangeImpl>>();

        public readonly DocumentClass Doc;
        public readonly WdStoryType Type;
        public readonly XElement Root;
        public readonly string PartName;
        public string Chars = "";
        public byte[] Flags = new byte[0];
        public List<Seg> Segs = new List<Seg>();
        public List<Mark> Marks = new List<Mark>();

        public Story(DocumentClass doc, WdStoryType type, XElement root, string partName)
        {
            Doc = doc;
            Type = type;
            Root = root;
            PartName = partName;
            Build();
        }

        public int Length => Chars.Length;

        public void Track(RangeImpl range)
        {
            if (_ranges.Count > 256) _ranges.RemoveAll(w => !w.TryGetTarget(out _));
            _ranges.Add(new WeakReference<RangeImpl>(range));
        }

        // ---- reading -------------------------------------------------------------------------------

        private StringBuilder _sb;
        private List<byte> _flags;
        private Stack<Mark> _fields;
        private Dictionary<string, Mark> _bookmarks;

        /// <summary>Numbers the characters of the story: text, tabs, breaks, paragraph marks, field characters.</summary>
        public void Build()
        {
            _sb = new StringBuilder();
            _flags = new List<byte>();
            _fields = new Stack<Mark>();
            _bookmarks = new Dictionary<string, Mark>();
            Segs = new List<Seg>();
            Marks = new List<Mark>();
            Walk(Root, false);
            Chars = _sb.ToString();
            Flags = _flags.ToArray();
        }

        private void Add(string text, XElement el, SegKind kind, bool vanish)
        {
            if (text.Length == 0) return;
            Segs.Add(new Seg { Start = _sb.Length, Length = text.Length, El = el, Kind = kind });
            _sb.Append(text);
            var flag = (byte)((_fields.Count > 0 && _fields.Peek().Separator < 0 ? FieldCode : 0) | (vanish ? Vanish : 0));
            for (int i = 0; i < text.Length; i++) _flags.Add(flag);
        }

        private Mark Open(XElement el) => new Mark { El = el, Start = _sb.Length };

        private void Close(Mark mark)
        {
            mark.End = _sb.Length;
            Marks.Add(mark);
        }

        private void Walk(XElement el, bool vanish)
        {
            foreach (var child in el.Elements())
            {
                var name = child.Name.LocalName;
                if (child.Name.Namespace != W)
                {
                    if (name == "AlternateContent") { var choice = child.Elements().LastOrDefault(); if (choice != null) Walk(choice, vanish); }
                    continue;
                }
                switch (name)
                {
                    case "p":
                    {
                        var m = Open(child);
                        Walk(child, vanish);
                        Add("\r", child, SegKind.ParaMark, false);
                        Close(m);
                        break;
                    }
                    case "tbl":
                    case "tr":
                    case "tc":
                    {
                        var m = Open(child);
                        Walk(child, vanish);
                        if (name == "tc") Add("\a", child, SegKind.CellEnd, false);
                        if (name == "tr") Add("\r\a", child, SegKind.RowEnd, false);
                        Close(m);
                        break;
                    }
                    case "r":
                        Walk(child, vanish || child.Element(W + "rPr")?.Element(W + "vanish") != null);
                        break;
                    case "t":
                    case "delText":
                        Add(child.Value, child, SegKind.Text, vanish);
                        break;
                    case "instrText":
                        if (_fields.Count > 0) _fields.Peek().Code += child.Value;
                        Add(child.Value, child, SegKind.Text, vanish);
                        break;
                    case "tab": Add("\t", child, SegKind.Atom, vanish); break;
                    // Every break that is not a page break gives \v in this stub, a column break
                    // included, unlike Word, which numbers a column break as character 14.
                    case "br": Add((string)child.Attribute(W + "type") == "page" ? "\f" : "\v", child, SegKind.Atom, vanish); break;
                    case "cr": Add("\v", child, SegKind.Atom, vanish); break;
                    case "noBreakHyphen": Add("\u001e", child, SegKind.Atom, vanish); break;
                    case "softHyphen": Add("\u001f", child, SegKind.Atom, vanish); break;
                    case "sym": Add(((char)Convert.ToInt32((string)child.Attribute(W + "char") ?? "20", 16)).ToString(), child, SegKind.Atom, vanish); break;
                    case "footnoteReference":
                    case "endnoteReference":
                    {
                        var m = Open(child);
                        Add("\u0002", child, SegKind.Atom, vanish);
                        Close(m);
                        break;
                    }
                    case "footnoteRef":
                    case "endnoteRef":
                        Add("\u0002", child, SegKind.Atom, vanish);
                        break;
                    case "drawing":
                    case "pict":
                    case "object":
                    {
                        var m = Open(child);
                        Add("\u0001", child, SegKind.Atom, vanish);
                        Close(m);
                        break;
                    }
                    case "fldChar":
                    {
                        var type = (string)child.Attribute(W + "fldCharType");
                        if (type == "begin")
                        {
                            var m = Open(child);
                            _fields.Push(m);
                            Add("\u0013", child, SegKind.Atom, vanish);
                        }
                        else if (type == "separate" && _fields.Count > 0)
                        {
                            Add("\u0014", child, SegKind.Atom, vanish);
                            _fields.Peek().Separator = _sb.Length - 1;
                        }
                        else if (type == "end" && _fields.Count > 0)
                        {
                            var m = _fields.Pop();
                            if (m.Separator < 0) m.Separator = _sb.Length;
                            Add("\u0015", child, SegKind.Atom, vanish);
                            m.Name = "field";
                            Close(m);
                        }
                        break;
                    }
                    case "fldSimple":
                    {
                        var m = Open(child);
                        m.Name = "field";
                        m.Code = (string)child.Attribute(W + "instr") ?? "";
                        _fields.Push(m);
                        Add("\u0013", child, SegKind.Virtual, vanish);
                        Add(m.Code, child, SegKind.Virtual, vanish);
                        Add("\u0014", child, SegKind.Virtual, vanish);
                        m.Separator = _sb.Length - 1;
                        Walk(child, vanish);
                        _fields.Pop();
                        Add("\u0015", child, SegKind.Virtual, vanish);
                        Close(m);
                        break;
                    }
                    case "bookmarkStart":
                    {
                        var m = Open(child);
                        m.Name = (string)child.Attribute(W + "name");
                        _bookmarks[(string)child.Attribute(W + "id") ?? ""] = m;
                        m.End = -1;
                        Marks.Add(m);
                        break;
                    }
                    case "bookmarkEnd":
                        if (_bookmarks.TryGetValue((string)child.Attribute(W + "id") ?? "", out var bm)) bm.End = _sb.Length;
                        break;
                    case "commentRangeStart":
                    {
                        var m = Open(child);
                        m.Name = "comment:" + (string)child.Attribute(W + "id");
                        m.End = -1;
                        Marks.Add(m);
                        break;
                    }
                    case "commentRangeEnd":
                    {
                        var m = Marks.LastOrDefault(x => x.Name == "comment:" + (string)child.Attribute(W + "id"));
                        if (m != null) m.End = _sb.Length;
                        break;
                    }
                    case "rPr":
                    case "pPr":
                    case "tblPr":
                    case "trPr":
                    case "tcPr":
                    case "tblGrid":
                    case "sectPr":
                    case "sdtPr":
                    case "sdtEndPr":
                        break;
                    case "footnote":
                    case "endnote":
                        if (child.Attribute(W + "type") != null) break;
                        goto default;
                    default:
                    {
                        // hyperlink, sdt, ins, del, moveFrom, moveTo, smartTag, customXml, footnote, comment, ... cover their children
                        var m = Open(child);
                        Walk(child, vanish);
                        Close(m);
                        break;
                    }
                }
            }
        }

        // ---- queries -------------------------------------------------------------------------------

        public IEnumerable<Mark> MarksOf(string localName) => Marks.Where(m => m.El.Name.LocalName == localName && m.El.Name.Namespace == W).OrderBy(m => m.Start);

        public IEnumerable<Mark> Fields => Marks.Where(m => m.Name == "field").OrderBy(m => m.Start);

        public IEnumerable<Mark> Bookmarks => Marks.Where(m => m.El.Name == W + "bookmarkStart").OrderBy(m => m.Start);

        /// <summary>The text Word shows for a span: without field codes and hidden text unless asked for.</summary>
        public string TextOf(int start, int end, bool fieldCodes, bool hidden)
        {
            start = Math.Max(0, Math.Min(start, Length));
            end = Math.Max(start, Math.Min(end, Length));
            var sb = new StringBuilder(end - start);
            for (int i = start; i < end; i++)
            {
                var f = Flags[i];
                if ((f & FieldCode) != 0 && !fieldCodes) continue;
                if ((f & Vanish) != 0 && !hidden) continue;
                var c = Chars[i];
                if (!fieldCodes && (c == '\u0013' || c == '\u0014' || c == '\u0015') && IsFieldChar(i)) continue;
                sb.Append(c);
            }
            return sb.ToString();
        }

        private bool IsFieldChar(int pos) => SegAt(pos) is Seg s && (s.El.Name == W + "fldChar" || s.El.Name == W + "fldSimple");

        public Seg SegAt(int pos)
        {
            int lo = 0, hi = Segs.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                var s = Segs[mid];
                if (pos < s.Start) hi = mid - 1;
                else if (pos >= s.End) lo = mid + 1;
                else return s;
            }
            return null;
        }

        public Mark ParagraphAt(int pos) => Marks.Where(m => m.El.Name == W + "p" && m.Start <= pos && pos < m.End).OrderByDescending(m => m.Start).FirstOrDefault()
                                            ?? Marks.Where(m => m.El.Name == W + "p").OrderBy(m => m.Start).LastOrDefault();

        public IEnumerable<Mark> Paragraphs(int start, int end) =>
            MarksOf("p").Where(m => m.End > start && m.Start < Math.Max(end, start + 1));

        /// <summary>The runs that hold the characters of a span (after SplitAt at both ends).</summary>
        public List<XElement> RunsIn(int start, int end) =>
            Segs.Where(s => s.End > start && s.Start < end && s.El.Parent?.Name == W + "r").Select(s => s.El.Parent).Distinct().ToList();

        // ---- editing -------------------------------------------------------------------------------

        /// <summary>Makes a run boundary at a position, splitting the run that holds it.</summary>
        public void SplitAt(int pos)
        {
            var seg = SegAt(pos);
            if (seg == null || seg.Kind != SegKind.Text || seg.Start == pos || seg.El.Parent?.Name != W + "r") return;
            var run = seg.El.Parent;
            var k = pos - seg.Start;
            var text = seg.El.Value;
            var rest = new XElement(seg.El.Name, new XAttribute(XNamespace.Xml + "space", "preserve"), text.Substring(k));
            SetText(seg.El, text.Substring(0, k));
            var following = seg.El.ElementsAfterSelf().ToList();
            foreach (var f in following) f.Remove();
            var newRun = new XElement(run.Name, run.Attributes(), run.Element(W + "rPr") == null ? null : new XElement(run.Element(W + "rPr")), rest, following);
            run.AddAfterSelf(newRun);
            Build();
        }

        private static void SetText(XElement t, string value)
        {
            t.Value = value;
            t.SetAttributeValue(XNamespace.Xml + "space", "preserve");
        }

        /// <summary>Replaces the characters of a span with text (a \r starts a new paragraph) and moves the ranges that follow.</summary>
        public void Replace(int start, int end, string text, RangeImpl editing)
        {
            start = Math.Max(0, Math.Min(start, Length));
            end = Math.Max(start, Math.Min(end, Length));
            text = (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r');
            var before = Length;
            _formatting = end > start ? RunsIn(start, start + 1).FirstOrDefault()?.Element(W + "rPr") : null;
            if (end > start) Delete(start, end);
            var removed = before - Length;
            int pos = start;
            var chunks = text.Split('\r');
            for (int i = 0; i < chunks.Length; i++)
            {
                if (i > 0) { SplitParagraphAt(pos); pos++; }
                InsertText(pos, chunks[i]);
                pos += chunks[i].Length;
            }
            _formatting = null;
            var added = Length - (before - removed);
            Shift(start, start + removed, added, editing);
            Doc.Changed();
        }

        private void Shift(int start, int end, int added, RangeImpl editing)
        {
            var removed = end - start;
            foreach (var w in _ranges)
            {
                if (!w.TryGetTarget(out var r) || ReferenceEquals(r, editing)) continue;
                int rs = r.StartPos, re = r.EndPos;
                // a range that starts at an insertion point moves after the new text; one that ends there stays
                int s = rs < start ? rs : rs >= end ? rs - removed + added : start;
                int e = re < start || (re == start && rs < start) ? re : re >= end ? re - removed + added : start + added;
                r.Place(s, Math.Max(s, e));
            }
        }

        private void Delete(int start, int end)
        {
            SplitAt(end);
            SplitAt(start);
            var inside = Segs.Where(s => s.Start >= start && s.End <= end).ToList();
            // a hyperlink goes with the text it stands on; one whose own text alone is replaced stays, as Word keeps the field around its result
            foreach (var link in MarksOf("hyperlink").Where(m => m.Start >= start && m.Start < end && m.End <= end && !(m.Start == start && m.End == end)).ToList()) link.El.Remove();
            foreach (var s in inside.Where(s => s.Kind == SegKind.Text || s.Kind == SegKind.Atom))
            {
                if (s.Kind == SegKind.Text) s.El.Remove();
                else if (s.El.Name == W + "fldChar" || s.El.Name == W + "footnoteReference" || s.El.Name == W + "endnoteReference" || s.El.Name.LocalName == "drawing" || s.El.Name.LocalName == "pict") s.El.Parent?.Remove();
                else s.El.Remove();
            }
            foreach (var s in inside.Where(s => s.Kind == SegKind.Virtual).Select(s => s.El).Distinct().ToList())
                if (s.Parent != null) { s.AddBeforeSelf(s.Elements().Where(e => e.Name == W + "r")); s.Remove(); }
            foreach (var p in inside.Where(s => s.Kind == SegKind.ParaMark).Select(s => s.El).Reverse().ToList())
            {
                var next = p.ElementsAfterSelf().FirstOrDefault();
                if (next == null || next.Name != W + "p" || p.Parent == null) continue;
                var content = p.Elements().Where(e => e.Name != W + "pPr").ToList();
                foreach (var c in content) c.Remove();
                var nextPPr = next.Element(W + "pPr");
                if (nextPPr != null) nextPPr.AddAfterSelf(content); else next.AddFirst(content);
                p.Remove();
            }
            foreach (var run in Root.Descendants(W + "r").Where(r => !r.Elements().Any(e => e.Name != W + "rPr")).ToList()) run.Remove();
            Build();
        }

        private XElement _formatting;

        private void InsertText(int pos, string text)
        {
            if (text.Length == 0) return;
            var prev = pos > 0 ? SegAt(pos - 1) : null;
            if (_formatting == null && prev != null && prev.Kind == SegKind.Text && prev.End == pos && (prev.El.Name == W + "t") && (Flags[pos - 1] & FieldCode) == 0)
            {
                SetText(prev.El, prev.El.Value + text);
                Build();
                return;
            }
            SplitAt(pos);
            var at = SegAt(pos);
            var run = new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text));
            var prevRun = prev?.El.Parent?.Name == W + "r" ? prev.El.Parent : null;
            var rPr = _formatting ?? (prev?.Kind == SegKind.Text ? prevRun?.Element(W + "rPr") : null);
            if (rPr != null) run.AddFirst(new XElement(rPr));
            InsertBefore(at, pos, run);
            Build();
        }

        /// <summary>Keeps only the characters of a span (used on a copy to give a range's XML).</summary>
        public void Clip(int start, int end)
        {
            if (end < Length) Delete(end, Length);
            if (start > 0) Delete(0, start);
        }

        /// <summary>Puts elements (runs, markers) at a position, before the content that starts there.</summary>
        public void InsertAt(int pos, params XElement[] elements)
        {
            SplitAt(pos);
            InsertBefore(SegAt(pos), pos, elements);
            Build();
        }

        private void InsertBefore(Seg at, int pos, params XElement[] elements)
        {
            if (at == null)
            {
                var lastP = Root.Descendants(W + "p").LastOrDefault() ?? AddParagraph();
                lastP.Add(elements);
            }
            else if (at.Kind == SegKind.ParaMark) at.El.Add(elements);
            else if (at.Kind == SegKind.CellEnd || at.Kind == SegKind.RowEnd)
            {
                var p = at.El.Descendants(W + "p").LastOrDefault() ?? AddParagraph();
                p.Add(elements);
            }
            else
            {
                var node = at.Kind == SegKind.Virtual ? at.El : at.El.Parent?.Name == W + "r" ? at.El.Parent : at.El;
                // content that starts a field, hyperlink or control goes before it when it opens there
                node.AddBeforeSelf(elements);
            }
        }

        private XElement AddParagraph()
        {
            var p = new XElement(W + "p");
            var sect = Root.Element(W + "sectPr");
            if (sect != null) sect.AddBeforeSelf(p); else Root.Add(p);
            return p;
        }

        /// <summary>Ends the paragraph at a position: what follows goes into a new paragraph with the same properties.</summary>
        private void SplitParagraphAt(int pos)
        {
            SplitAt(pos);
            var paragraph = ParagraphAt(pos);
            if (paragraph == null) { AddParagraph(); Build(); return; }
            var p = paragraph.El;
            var pPr = p.Element(W + "pPr");
            var newP = new XElement(W + "p", p.Attributes().Where(a => a.Name.LocalName != "paraId"), pPr == null ? null : new XElement(pPr));
            newP.Element(W + "pPr")?.Element(W + "sectPr")?.Remove();
            var at = SegAt(pos);
            if (at != null && at.Kind != SegKind.ParaMark && at.El != p)
            {
                var node = at.El;
                while (node.Parent != null && node.Parent != p) node = node.Parent;
                if (node.Parent == p)
                {
                    var moving = new[] { node }.Concat(node.ElementsAfterSelf()).Where(e => e.Name != W + "pPr").ToList();
                    foreach (var m in moving) m.Remove();
                    newP.Add(moving);
                }
            }
            p.AddAfterSelf(newP);
            // the paragraph mark of p stays with p; the section break (if any) moves to the later paragraph
            var sect = pPr?.Element(W + "sectPr");
            if (sect != null) { sect.Remove(); (newP.Element(W + "pPr") ?? AddFirst(newP, new XElement(W + "pPr"))).Add(sect); }
            Build();
        }

        private static XElement AddFirst(XElement parent, XElement child)
        {
            parent.AddFirst(child);
            return child;
        }

        /// <summary>Inserts block content (paragraphs, tables) at a position, or its runs when it is one paragraph.</summary>
        public void InsertBlocks(int pos, List<XElement> blocks)
        {
            var before = Length;
            if (blocks.Count == 1 && blocks[0].Name == W + "p")
            {
                var runs = blocks[0].Elements().Where(e => e.Name != W + "pPr").Select(e => new XElement(e)).ToArray();
                if (runs.Length > 0) InsertAt(pos, runs);
            }
            else if (blocks.Count > 0)
            {
                SplitParagraphAt(pos);
                var paragraph = ParagraphAt(pos);
                paragraph.El.AddAfterSelf(blocks.Select(b => new XElement(b)));
                Build();
            }
            Shift(pos, pos, Length - before, null);
            Doc.Changed();
        }

        /// <summary>Removes elements (and what they hold) from the story.</summary>
        public void RemoveElement(XElement el, bool keepContent)
        {
            var before = Length;
            var mark = Marks.FirstOrDefault(m => m.El == el);
            if (keepContent) el.AddBeforeSelf(el.Elements().Where(e => e.Name.LocalName != "sdtPr" && e.Name.LocalName != "sdtEndPr" && e.Name.LocalName != "hyperlinkPr").SelectMany(e => e.Name.LocalName == "sdtContent" ? e.Elements() : new[] { e }));
            el.Remove();
            Build();
            if (mark != null && !keepContent) Shift(mark.Start, mark.End, 0, null);
            Doc.Changed();
        }

        /// <summary>Tracks the deletion of a span (within one paragraph): its runs go into a w:del revision and their text becomes w:delText.</summary>
        public void MarkDeleted(int start, int end, string author)
        {
            var id = Root.Descendants().Where(e => e.Name == W + "ins" || e.Name == W + "del").Select(e => (int?)e.Attribute(W + "id") ?? 0).DefaultIfEmpty(0).Max() + 1;
            var del = Wrap(start, end, new XElement(W + "del", new XAttribute(W + "id", id), new XAttribute(W + "author", author ?? ""), new XAttribute(W + "date", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"))));
            foreach (var t in del.Descendants(W + "t").ToList()) t.Name = W + "delText";
            Build();
        }

        /// <summary>Wraps the runs of a span (within one paragraph) in a new element, e.g. a hyperlink.</summary>
        public XElement Wrap(int start, int end, XElement wrapper)
        {
            SplitAt(end);
            SplitAt(start);
            var paragraph = ParagraphAt(start);
            var nodes = paragraph.El.Elements().Where(e => e.Name != W + "pPr" && SpanOf(e) is var s && s.start >= start && s.end <= end && s.end > s.start).ToList();
            if (nodes.Count == 0) { InsertAt(start, wrapper); return wrapper; }
            nodes[0].AddBeforeSelf(wrapper);
            foreach (var n in nodes) n.Remove();
            wrapper.Add(nodes);
            Build();
            Doc.Changed();
            return wrapper;
        }

        private (int start, int end) SpanOf(XElement e)
        {
            var segs = Segs.Where(s => s.El == e || s.El.Ancestors().Contains(e)).ToList();
            return segs.Count == 0 ? (-1, -1) : (segs.Min(s => s.Start), segs.Max(s => s.End));
        }
    }
}
