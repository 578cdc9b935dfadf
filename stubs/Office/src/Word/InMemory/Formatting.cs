// A stand-in for Microsoft Word's formatting objects (Font, Shading, ParagraphFormat, Borders, list numbering,
// styles, the page background): read from and written to the run and paragraph properties of the document's XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word.InMemory
{
    /// <summary>Character formatting of a range's runs; a Font not bound to a range (Find.Font) just holds what was set.</summary>
    public sealed class FontImpl : Font
    {
        private const int Mixed = 9999999;
        private static readonly XNamespace W = Package.W;
        private static readonly string[] Highlights = { "none", "black", "blue", "cyan", "green", "magenta", "red", "yellow", "white", "darkBlue", "darkCyan", "darkGreen", "darkMagenta", "darkRed", "darkYellow", "darkGray", "lightGray" };
        private readonly RangeImpl _range;
        internal readonly Dictionary<string, object> Spec = new Dictionary<string, object>();

        internal FontImpl(RangeImpl range) { _range = range; }

        private static int Toggle(XElement rPr, string name) => rPr?.Element(W + name) is XElement e && !new[] { "0", "false", "off" }.Contains((string)e.Attribute(W + "val")) ? -1 : 0;
        private static void SetToggle(XElement rPr, string name, object v) { rPr.Element(W + name)?.Remove(); if (Convert.ToInt32(v) != 0) rPr.Add(new XElement(W + name)); }
        private static int ColorOf(string hex) => hex == null || hex == "auto" ? (int)WdColor.wdColorAutomatic : int.Parse(hex, NumberStyles.HexNumber) is int rgb ? (rgb & 0xFF) << 16 | (rgb & 0xFF00) | (rgb >> 16 & 0xFF) : 0;
        private static string Hex(object color) => Convert.ToInt32(color) == (int)WdColor.wdColorAutomatic ? "auto" : (Convert.ToInt32(color) & 0xFF).ToString("X2") + (Convert.ToInt32(color) >> 8 & 0xFF).ToString("X2") + (Convert.ToInt32(color) >> 16 & 0xFF).ToString("X2");
        private static readonly Dictionary<string, int> UnderlineValues = new Dictionary<string, int> { { "none", 0 }, { "single", 1 }, { "words", 2 }, { "double", 3 }, { "dotted", 4 }, { "thick", 6 } };

        /// <summary>
        /// The getters read only the run's own properties. Word reports the formatting in effect
        /// through styles and document defaults. So a run with no w:sz reads 11 here whatever its
        /// style sets.
        /// </summary>
        private static readonly Dictionary<string, (Func<XElement, object> get, Action<XElement, object> set)> Props = new Dictionary<string, (Func<XElement, object>, Action<XElement, object>)>
        {
            ["Bold"] = (r => Toggle(r, "b"), (r, v) => SetToggle(r, "b", v)),
            ["Italic"] = (r => Toggle(r, "i"), (r, v) => SetToggle(r, "i", v)),
            ["StrikeThrough"] = (r => Toggle(r, "strike"), (r, v) => SetToggle(r, "strike", v)),
            ["AllCaps"] = (r => Toggle(r, "caps"), (r, v) => SetToggle(r, "caps", v)),
            ["SmallCaps"] = (r => Toggle(r, "smallCaps"), (r, v) => SetToggle(r, "smallCaps", v)),
            ["Hidden"] = (r => Toggle(r, "vanish"), (r, v) => SetToggle(r, "vanish", v)),
            ["Subscript"] = (r => r.Val("vertAlign") == "subscript" ? -1 : 0, (r, v) => { r.Element(W + "vertAlign")?.Remove(); if (Convert.ToInt32(v) != 0) r.Add(new XElement(W + "vertAlign", new XAttribute(W + "val", "subscript"))); }),
            ["Superscript"] = (r => r.Val("vertAlign") == "superscript" ? -1 : 0, (r, v) => { r.Element(W + "vertAlign")?.Remove(); if (Convert.ToInt32(v) != 0) r.Add(new XElement(W + "vertAlign", new XAttribute(W + "val", "superscript"))); }),
            ["Underline"] = (r => r.Val("u") is string u ? UnderlineValues.TryGetValue(u, out var n) ? n : 1 : 0,
                (r, v) => { var u = r.Ensure("u"); var n = Convert.ToInt32(v); u.SetAttributeValue(W + "val", UnderlineValues.FirstOrDefault(p => p.Value == n).Key ?? "single"); }),
            ["UnderlineColor"] = (r => ColorOf((string)r?.Element(W + "u")?.Attribute(W + "color")), (r, v) => r.Ensure("u").SetAttributeValue(W + "color", Hex(v))),
            ["Color"] = (r => ColorOf(r.Val("color")), (r, v) => r.Ensure("color").SetAttributeValue(W + "val", Hex(v))),
            ["Highlight"] = (r => Array.IndexOf(Highlights, r.Val("highlight") ?? "none") is int i && i > 0 ? i : 0,
                (r, v) => { r.Element(W + "highlight")?.Remove(); var i = Convert.ToInt32(v); if (i > 0 && i < Highlights.Length) r.Add(new XElement(W + "highlight", new XAttribute(W + "val", Highlights[i]))); }),
            ["Size"] = (r => float.TryParse(r.Val("sz"), out var s) ? s / 2f : 11f, (r, v) => r.Ensure("sz").SetAttributeValue(W + "val", (int)Math.Round(Convert.ToSingle(v) * 2))),
            ["Name"] = (r => (string)r?.Element(W + "rFonts")?.Attribute(W + "ascii") ?? "", (r, v) => { r.Ensure("rFonts").SetAttributeValue(W + "ascii", v); r.Ensure("rFonts").SetAttributeValue(W + "hAnsi", v); }),
            ["NameAscii"] = (r => (string)r?.Element(W + "rFonts")?.Attribute(W + "ascii") ?? "", (r, v) => r.Ensure("rFonts").SetAttributeValue(W + "ascii", v)),
            ["NameOther"] = (r => (string)r?.Element(W + "rFonts")?.Attribute(W + "hAnsi") ?? "", (r, v) => r.Ensure("rFonts").SetAttributeValue(W + "hAnsi", v)),
            ["NameBi"] = (r => (string)r?.Element(W + "rFonts")?.Attribute(W + "cs") ?? "", (r, v) => r.Ensure("rFonts").SetAttributeValue(W + "cs", v)),
            ["NameFarEast"] = (r => (string)r?.Element(W + "rFonts")?.Attribute(W + "eastAsia") ?? "", (r, v) => r.Ensure("rFonts").SetAttributeValue(W + "eastAsia", v)),
            ["ShadingBack"] = (r => ColorOf((string)r?.Element(W + "shd")?.Attribute(W + "fill")), (r, v) => { var s = r.Ensure("shd"); s.SetAttributeValue(W + "fill", Hex(v)); if (s.Attribute(W + "val") == null) s.SetAttributeValue(W + "val", "clear"); }),
            ["ShadingFore"] = (r => ColorOf((string)r?.Element(W + "shd")?.Attribute(W + "color")), (r, v) => { var s = r.Ensure("shd"); s.SetAttributeValue(W + "color", Hex(v)); if (s.Attribute(W + "val") == null) s.SetAttributeValue(W + "val", "clear"); }),
            ["ShadingTexture"] = (r => (string)r?.Element(W + "shd")?.Attribute(W + "val") is string t && t != "clear" && t != "nil" ? 1 : 0, (r, v) => r.Ensure("shd").SetAttributeValue(W + "val", Convert.ToInt32(v) == 0 ? "clear" : "solid")),
        };

        private List<XElement> Runs()
        {
            int start = _range.StartPos, end = _range.EndPos;
            if (start == end) return _range.S.RunsIn(Math.Max(0, start - 1), Math.Max(start, 1)).Take(1).ToList();
            return _range.S.RunsIn(start, end);
        }

        internal object Get(string name)
        {
            if (_range == null) return Spec.TryGetValue(name, out var v) ? v : Props[name].get(new XElement(W + "rPr"));
            var values = Runs().Select(r => Props[name].get(r.Element(W + "rPr") ?? new XElement(W + "rPr"))).Distinct().ToList();
            return values.Count == 1 ? values[0] : values.Count == 0 ? Props[name].get(new XElement(W + "rPr")) : values[0] is string ? (object)"" : Mixed;
        }

        internal void Set(string name, object value)
        {
            if (_range == null) { Spec[name] = value; return; }
            if (_range.StartPos == _range.EndPos) return;
            _range.S.SplitAt(_range.EndPos);
            _range.S.SplitAt(_range.StartPos);
            foreach (var run in Runs()) Props[name].set(run.Ensure("rPr", true), value);
            _range.S.Build();
            _range.Doc.Changed();
        }

        /// <summary>Whether a run's properties have every value set on this (unbound) font.</summary>
        internal bool Matches(XElement rPr) => Spec.All(p => Equals(Convert.ToInt32(Props[p.Key].get(rPr ?? new XElement(W + "rPr")) is string ? 0 : Props[p.Key].get(rPr ?? new XElement(W + "rPr"))), Convert.ToInt32(p.Value)));

        internal void CopyFrom(Font font)
        {
            if (font is FontImpl f && f._range == null) foreach (var p in f.Spec) Set(p.Key, p.Value);
            else if (font is FontImpl bound) foreach (var name in Props.Keys) { var v = bound.Get(name); if (!(v is int i && i == Mixed)) Set(name, v); }
        }

        internal void ApplyRunProperties(XElement rPr)
        {
            _range.S.SplitAt(_range.EndPos);
            _range.S.SplitAt(_range.StartPos);
            foreach (var run in Runs()) { run.Element(W + "rPr")?.Remove(); run.AddFirst(new XElement(rPr)); }
            _range.S.Build();
            _range.Doc.Changed();
        }

        internal WdColorIndex Highlight { get => (WdColorIndex)Convert.ToInt32(Get("Highlight")); set => Set("Highlight", (int)value); }

        public Shading Shading => new ShadingImpl(this);
        public WdUnderline Underline { get => (WdUnderline)Convert.ToInt32(Get("Underline")); set => Set("Underline", (int)value); }
        public int AllCaps { get => Convert.ToInt32(Get("AllCaps")); set => Set("AllCaps", value); }
        public int Bold { get => Convert.ToInt32(Get("Bold")); set => Set("Bold", value); }
        public WdColor Color { get => (WdColor)Convert.ToInt32(Get("Color")); set => Set("Color", (int)value); }
        public int Hidden { get => Convert.ToInt32(Get("Hidden")); set => Set("Hidden", value); }
        public int Italic { get => Convert.ToInt32(Get("Italic")); set => Set("Italic", value); }
        public string Name { get => (string)Get("Name"); set => Set("Name", value); }
        public string NameAscii { get => (string)Get("NameAscii"); set => Set("NameAscii", value); }
        public string NameBi { get => (string)Get("NameBi"); set => Set("NameBi", value); }
        public string NameFarEast { get => (string)Get("NameFarEast"); set => Set("NameFarEast", value); }
        public string NameOther { get => (string)Get("NameOther"); set => Set("NameOther", value); }
        public float Size { get => Convert.ToSingle(Get("Size")); set => Set("Size", value); }
        public int SmallCaps { get => Convert.ToInt32(Get("SmallCaps")); set => Set("SmallCaps", value); }
        public int StrikeThrough { get => Convert.ToInt32(Get("StrikeThrough")); set => Set("StrikeThrough", value); }
        public int Subscript { get => Convert.ToInt32(Get("Subscript")); set => Set("Subscript", value); }
        public int Superscript { get => Convert.ToInt32(Get("Superscript")); set => Set("Superscript", value); }
        public WdColor UnderlineColor { get => (WdColor)Convert.ToInt32(Get("UnderlineColor")); set => Set("UnderlineColor", (int)value); }

        public void Reset()
        {
            if (_range == null) { Spec.Clear(); return; }
            foreach (var run in Runs()) run.Element(W + "rPr")?.Elements().Where(e => e.Name != W + "rStyle").Remove();
            _range.Doc.Changed();
        }
    }

    public sealed class ShadingImpl : Shading
    {
        private readonly FontImpl _font;
        internal ShadingImpl(FontImpl font) { _font = font; }
        public WdColor BackgroundPatternColor { get => (WdColor)Convert.ToInt32(_font.Get("ShadingBack")); set => _font.Set("ShadingBack", (int)value); }
        public WdColor ForegroundPatternColor { get => (WdColor)Convert.ToInt32(_font.Get("ShadingFore")); set => _font.Set("ShadingFore", (int)value); }
        public WdTextureIndex Texture { get => (WdTextureIndex)Convert.ToInt32(_font.Get("ShadingTexture")); set => _font.Set("ShadingTexture", (int)value); }
    }

    /// <summary>Paragraph formatting of the paragraphs of a range (indents in points, kept in twips).</summary>
    public sealed class ParagraphFormatImpl : ParagraphFormat
    {
        private static readonly XNamespace W = Package.W;
        /// <summary>
        /// Only these four alignments are known here, so distribute and the other justified kinds
        /// read as left. Word reports each of them. Setting Alignment here, and Reset, leave Saved
        /// unchanged, whereas Word marks the document as changed.
        /// </summary>
        private static readonly string[] Alignments = { "left", "center", "right", "both" };
        private readonly Range _range;
        internal ParagraphFormatImpl(Range range) { _range = range; }
        private IEnumerable<XElement> PPrs => _range.Paragraphs.Cast<ParagraphImpl>().Select(p => p.El.Ensure("pPr", true));
        /// <summary>
        /// Getters read only the first paragraph of the range. When the paragraphs differ, Word
        /// returns wdUndefined.
        /// </summary>
        private XElement First => _range.Paragraphs.Cast<ParagraphImpl>().FirstOrDefault()?.PPr;

        private float Ind(string attr) => float.TryParse((string)First?.Element(W + "ind")?.Attribute(W + attr), out var v) ? v / 20f : 0f;
        private void SetInd(string attr, float points) { foreach (var p in PPrs) p.Ensure("ind").SetAttributeValue(W + attr, (int)Math.Round(points * 20)); ((RangeImpl)_range).Doc.Changed(); }

        public WdParagraphAlignment Alignment
        {
            get { var jc = First.Val("jc"); return (WdParagraphAlignment)Math.Max(0, Array.IndexOf(Alignments, jc == "start" ? "left" : jc == "end" ? "right" : jc ?? "left")); }
            set { foreach (var p in PPrs) p.Ensure("jc").SetAttributeValue(W + "val", Alignments[(int)value]); }
        }

        public float FirstLineIndent
        {
            get => First?.Element(W + "ind")?.Attribute(W + "hanging") != null ? -Ind("hanging") : Ind("firstLine");
            set { foreach (var p in PPrs) p.Ensure("ind").SetAttributeValue(W + "hanging", null); if (value < 0) SetInd("hanging", -value); else SetInd("firstLine", value); }
        }

        public float LeftIndent { get => First?.Element(W + "ind")?.Attribute(W + "start") != null ? Ind("start") : Ind("left"); set => SetInd("left", value); }
        public float RightIndent { get => First?.Element(W + "ind")?.Attribute(W + "end") != null ? Ind("end") : Ind("right"); set => SetInd("right", value); }

        public void Reset()
        {
            foreach (var p in PPrs) p.Elements().Where(e => e.Name != W + "pStyle" && e.Name != W + "numPr" && e.Name != W + "sectPr" && e.Name != W + "rPr").Remove();
        }

        internal void CopyFrom(ParagraphFormat format)
        {
            Alignment = format.Alignment;
            LeftIndent = format.LeftIndent;
            RightIndent = format.RightIndent;
            FirstLineIndent = format.FirstLineIndent;
        }
    }

    /// <summary>Borders of a range's text (w:bdr) or of a table cell (w:tcBorders).</summary>
    public sealed class BordersImpl : Borders
    {
        private static readonly XNamespace W = Package.W;
        private readonly RangeImpl _range;
        private readonly XElement _cell;
        internal BordersImpl(RangeImpl range, XElement cell) { _range = range; _cell = cell; }

        public WdLineStyle OutsideLineStyle
        {
            // Any visible text border reads as single here. Word reports the style actually set,
            // such as double or dotted.
            get => _range != null
                ? (_range.S.RunsIn(_range.StartPos, Math.Max(_range.EndPos, _range.StartPos + 1)).FirstOrDefault()?.Element(W + "rPr")?.Element(W + "bdr") is XElement b && BorderImpl.IsVisible(b) ? WdLineStyle.wdLineStyleSingle : WdLineStyle.wdLineStyleNone)
                : this[WdBorderType.wdBorderTop].LineStyle;
            set
            {
                if (_range == null) { foreach (WdBorderType t in Enum.GetValues(typeof(WdBorderType))) this[t].LineStyle = value; return; }
                _range.S.SplitAt(_range.EndPos);
                _range.S.SplitAt(_range.StartPos);
                foreach (var run in _range.S.RunsIn(_range.StartPos, _range.EndPos))
                    run.Ensure("rPr", true).Ensure("bdr").SetAttributeValue(W + "val", value == WdLineStyle.wdLineStyleNone ? "nil" : "single");
                _range.S.Build();
                _range.Doc.Changed();
            }
        }

        public Border this[WdBorderType Index]
        {
            get
            {
                var side = Index == WdBorderType.wdBorderTop ? "top" : Index == WdBorderType.wdBorderLeft ? "left" : Index == WdBorderType.wdBorderBottom ? "bottom" : "right";
                var holder = _cell != null ? _cell.Ensure("tcPr", true).Ensure("tcBorders") : ((ParagraphImpl)_range.Paragraphs.First).El.Ensure("pPr", true).Ensure("pBdr");
                return new BorderImpl(holder, side);
            }
        }

        public IEnumerator GetEnumerator() => Enum.GetValues(typeof(WdBorderType)).Cast<WdBorderType>().Select(t => this[t]).GetEnumerator();
    }

    public sealed class BorderImpl : Border
    {
        private readonly XElement _holder;
        private readonly string _side;
        internal BorderImpl(XElement holder, string side) { _holder = holder; _side = side; }
        internal static bool IsVisible(XElement b) => b != null && !new[] { "nil", "none" }.Contains((string)b.Attribute(Package.W + "val"));
        private XElement El => _holder.Element(Package.W + _side) ?? _holder.Element(Package.W + (_side == "left" ? "start" : _side == "right" ? "end" : _side));
        public bool Visible { get => IsVisible(El); set => LineStyle = value ? WdLineStyle.wdLineStyleSingle : WdLineStyle.wdLineStyleNone; }
        public WdLineStyle LineStyle
        {
            get => IsVisible(El) ? WdLineStyle.wdLineStyleSingle : WdLineStyle.wdLineStyleNone;
            // Every style other than none is written as a single line here. Word applies the style
            // given.
            set => _holder.Ensure(_side).SetAttributeValue(Package.W + "val", value == WdLineStyle.wdLineStyleNone ? "nil" : "single");
        }
    }

    /// <summary>The page background (w:background); its colour is read as Word's RGB value.</summary>
    public sealed class ShapeImpl : Shape, FillFormat, ColorFormat
    {
        private readonly DocumentClass _doc;
        internal ShapeImpl(DocumentClass doc) { _doc = doc; }
        private XElement Background => _doc.Package.PartXml(_doc.MainPart).Element(Package.W + "background");
        public FillFormat Fill => this;
        public ColorFormat ForeColor => this;
        public int RGB
        {
            get => Background?.Attribute(Package.W + "color") is XAttribute c && c.Value != "auto" ? int.Parse(c.Value, NumberStyles.HexNumber) is int v ? (v & 0xFF) << 16 | (v & 0xFF00) | (v >> 16 & 0xFF) : 0 : 0xFFFFFF;
            set
            {
                var doc = _doc.Package.PartXml(_doc.MainPart);
                var background = doc.Element(Package.W + "background") ?? new XElement(Package.W + "background");
                if (background.Parent == null) doc.AddFirst(background);
                background.SetAttributeValue(Package.W + "color", (value & 0xFF).ToString("X2") + (value >> 8 & 0xFF).ToString("X2") + (value >> 16 & 0xFF).ToString("X2"));
            }
        }
    }

    /// <summary>List numbering of a paragraph (w:numPr), worked out from the numbering part as Word shows it.</summary>
    public sealed class ListFormatImpl : ListFormat
    {
        private static readonly XNamespace W = Package.W;
        private readonly ParagraphImpl _p;
        internal ListFormatImpl(ParagraphImpl p) { _p = p; }
        private DocumentClass Doc => ((RangeImpl)_p.Range).Doc;
        private string NumId => _p?.NumPr.Val("numId");
        private XElement Numbering => Doc.Package.PartXml(Doc.Package.ResolveTarget(Doc.MainPart, (string)Doc.Package.RelationshipOfType(Doc.MainPart, "numbering")?.Attribute("Id") ?? "") ?? "");
        private XElement Abstract(string numId) => Numbering?.Elements(W + "num").FirstOrDefault(n => (string)n.Attribute(W + "numId") == numId) is XElement num
            ? Numbering.Elements(W + "abstractNum").FirstOrDefault(a => (string)a.Attribute(W + "abstractNumId") == num.Val("abstractNumId")) : null;

        public List List => NumId == null || NumId == "0" ? null : new ListImpl(((RangeImpl)_p.Range).S, NumId);
        public ListTemplate ListTemplate => Abstract(NumId) is XElement a ? new ListTemplateImpl(a) : null;

        public int ListValue { get { Number(out var value); return value; } }
        public string ListString => Number(out _);

        /// <summary>The paragraph's number as shown, and its counter at its level (0 when it is not numbered).</summary>
        private string Number(out int value)
        {
            value = 0;
            {
                if (NumId == null) return "";
                var abs = Abstract(NumId);
                if (abs == null) return "";
                var counters = new int[9];
                var started = new bool[9];
                foreach (var m in ((RangeImpl)_p.Range).S.MarksOf("p"))
                {
                    var numPr = m.El.Element(W + "pPr")?.Element(W + "numPr");
                    if (numPr.Val("numId") != NumId) continue;
                    var level = int.TryParse(numPr.Val("ilvl"), out var l) ? l : 0;
                    for (int i = 0; i <= level; i++) if (!started[i]) { counters[i] = Start(abs, i) - (i == level ? 1 : 0); started[i] = true; }
                    counters[level]++;
                    for (int i = level + 1; i < 9; i++) started[i] = false;
                    if (m.El != _p.El) continue;
                    value = counters[level];
                    var text = Level(abs, level).Val("lvlText") ?? "";
                    for (int i = 0; i < 9; i++) text = text.Replace("%" + (i + 1), Format(counters[i], Level(abs, i).Val("numFmt")));
                    return Level(abs, level).Val("numFmt") == "none" ? "" : text;
                }
                return "";
            }
        }

        private static XElement Level(XElement abs, int level) => abs.Elements(W + "lvl").FirstOrDefault(l => (string)l.Attribute(W + "ilvl") == level.ToString());
        private static int Start(XElement abs, int level) => int.TryParse(Level(abs, level).Val("start"), out var s) ? s : 1;

        /// <summary>
        /// Only letters, Roman numerals and bullets are handled here; any other numFmt, such as
        /// ordinal or decimalZero, falls back to plain digits. Bullets give an empty string, while
        /// Word's ListString gives the bullet character.
        /// </summary>
        private static string Format(int n, string fmt)
        {
            switch (fmt)
            {
                case "lowerLetter": return ((char)('a' + (n - 1) % 26)).ToString();
                case "upperLetter": return ((char)('A' + (n - 1) % 26)).ToString();
                case "lowerRoman": return Roman(n).ToLowerInvariant();
                case "upperRoman": return Roman(n);
                case "bullet": return "";
                default: return n.ToString();
            }
        }

        private static string Roman(int n)
        {
            var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            var symbols = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var result = "";
            for (int i = 0; i < values.Length; i++) while (n >= values[i]) { result += symbols[i]; n -= values[i]; }
            return result;
        }
    }

    public sealed class ListImpl : List
    {
        private readonly Story _s;
        private readonly string _numId;
        internal ListImpl(Story s, string numId) { _s = s; _numId = numId; }
        public ListParagraphs ListParagraphs => new ListParagraphsImpl(_s.MarksOf("p").Where(m => m.El.Element(Package.W + "pPr")?.Element(Package.W + "numPr").Val("numId") == _numId).Select(m => new ParagraphImpl(_s, m.El)));
    }

    public sealed class ListTemplateImpl : ListTemplate, ListLevels
    {
        private readonly XElement _abstract;
        internal ListTemplateImpl(XElement abs) { _abstract = abs; }
        public ListLevels ListLevels => this;
        public int Count => _abstract.Elements(Package.W + "lvl").Count();
        public IEnumerator GetEnumerator() => _abstract.Elements(Package.W + "lvl").GetEnumerator();
    }

    /// <summary>A style of the styles part, named by its w:name (Word's NameLocal) and kept by its id.</summary>
    public sealed class StyleImpl : Style
    {
        private readonly DocumentClass _doc;
        internal readonly string Id;
        internal StyleImpl(DocumentClass doc, string id) { _doc = doc; Id = id; }
        private static XElement Styles(DocumentClass doc) => doc.Package.PartXml(doc.Package.ResolveTarget(doc.MainPart, (string)doc.Package.RelationshipOfType(doc.MainPart, "styles")?.Attribute("Id") ?? "") ?? "");
        private XElement El => Styles(_doc)?.Elements(Package.W + "style").FirstOrDefault(s => (string)s.Attribute(Package.W + "styleId") == Id);
        public string NameLocal { get => El.Val("name") ?? Id; set => El?.Ensure("name", true).SetAttributeValue(Package.W + "val", value); }

        internal static string IdOf(DocumentClass doc, object style)
        {
            switch (style)
            {
                case StyleImpl s: return s.Id;
                case WdBuiltinStyle b: return b == WdBuiltinStyle.wdStyleNormal ? "Normal" : b == WdBuiltinStyle.wdStyleTOAHeading ? "TOAHeading" : b == WdBuiltinStyle.wdStyleTOCHeading ? "TOCHeading" : b.ToString();
                case int i: return IdOf(doc, (WdBuiltinStyle)i);
                default:
                    var name = Convert.ToString(style);
                    return (string)Styles(doc)?.Elements(Package.W + "style").FirstOrDefault(s => string.Equals(s.Val("name"), name, StringComparison.OrdinalIgnoreCase))?.Attribute(Package.W + "styleId") ?? name.Replace(" ", "");
            }
        }
    }
}
