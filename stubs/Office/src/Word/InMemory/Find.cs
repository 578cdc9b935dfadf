// A stand-in for Microsoft Word's Find and Replace: searches a range's story for text (with Word's wildcards and
// ^ codes) or for formatting, moves the range to what it found, and replaces.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word.InMemory
{
    public sealed class FindImpl : Find
    {
        private readonly RangeImpl _range;
        private FontImpl _font = new FontImpl(null);
        private readonly ReplacementImpl _replacement = new ReplacementImpl();

        internal FindImpl(RangeImpl range) { _range = range; }

        public Font Font { get => _font; set => _font.CopyFrom(value); }
        public bool Format { get; set; }
        public bool Forward { get; set; } = true;
        public bool Found { get; private set; }
        public Replacement Replacement => _replacement;
        public string Text { get; set; } = "";
        public WdFindWrap Wrap { get; set; } = WdFindWrap.wdFindStop;
        public void ClearFormatting() => _font = new FontImpl(null);

        private static object V(object o) => DocumentClass.Value(o);
        private static bool B(object o, bool fallback) => V(o) is bool b ? b : fallback;

        /// <summary>Word's search text as a regular expression: ^ codes, and with wildcards ? * @ &lt; &gt; and {n,m}.</summary>
        internal static Regex Pattern(string text, bool matchCase, bool wholeWord, bool wildcards)
        {
            string pattern;
            if (wildcards)
            {
                var sb = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    var c = text[i];
                    if (c == '\\' && i + 1 < text.Length) sb.Append(Regex.Escape(text[++i].ToString()));
                    else if (c == '?') sb.Append('.');
                    else if (c == '*') sb.Append(".*?");
                    else if (c == '@') sb.Append('+');
                    else if (c == '<' || c == '>') sb.Append("\\b");
                    else if (c == '[' || c == ']' || c == '{' || c == '}' || c == '(' || c == ')' || c == '-' || c == ',' || c == '!') sb.Append(c == '!' && i > 0 && text[i - 1] == '[' ? '^' : c);
                    else if (c == '^' && i + 1 < text.Length) sb.Append(Code(text[++i]));
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                pattern = sb.ToString();
                matchCase = true;
            }
            else
            {
                var sb = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                    sb.Append(text[i] == '^' && i + 1 < text.Length ? Code(text[++i]) : Regex.Escape(text[i].ToString()));
                pattern = sb.ToString();
                if (wholeWord) pattern = "(?<![\\w])" + pattern + "(?![\\w])";
            }
            return new Regex(pattern, (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.CultureInvariant);
        }

        private static string Code(char c)
        {
            switch (c)
            {
                case 'p': return "\\r";
                case 't': return "\\t";
                case 'l': return "\\v";
                case 'm': return "\\f";
                case '?': return ".";
                case '#': return "\\d";
                case '$': return "\\p{L}";
                case 'w': return "\\s+";
                case 's': return "\u00a0";
                case '~': return "\u001e";
                case '-': return "\u001f";
                default: return Regex.Escape(c.ToString());
            }
        }

        private static string ReplacementText(string with, Match m, bool wildcards)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < with.Length; i++)
            {
                var c = with[i];
                if (c == '^' && i + 1 < with.Length)
                {
                    var n = with[++i];
                    sb.Append(n == 'p' ? "\r" : n == 't' ? "\t" : n == '&' ? m.Value : n == 'l' ? "\v" : n.ToString());
                }
                else if (wildcards && c == '\\' && i + 1 < with.Length && char.IsDigit(with[i + 1])) sb.Append(m.Groups[with[++i] - '0'].Value);
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Spans of the story, in a region, whose runs have the formatting set on Find.Font.</summary>
        private Match FormatMatch(int from, int to, bool forward)
        {
            var s = _range.S;
            var spans = s.Segs.Where(g => g.Start >= from && g.End <= to && g.El.Parent?.Name == Package.W + "r" && _font.Matches(g.El.Parent.Element(Package.W + "rPr"))).OrderBy(g => g.Start).ToList();
            if (spans.Count == 0) return null;
            var pick = forward ? spans.First() : spans.Last();
            int start = pick.Start, end = pick.End;
            foreach (var g in spans.SkipWhile(g => g != pick).Skip(1)) if (g.Start == end) end = g.End; else break;
            return Regex.Match(s.Chars.Substring(start, end - start), "^[\\s\\S]*") is Match m && m.Success ? new Regex("[\\s\\S]{" + (end - start) + "}").Match(s.Chars, start) : null;
        }

        /// <summary>
        /// MatchSoundsLike, MatchAllWordForms and the Kashida, Diacritics, AlefHamza and Control
        /// options are ignored here. Word applies them to the search.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike,
            ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace,
            ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            var text = V(FindText) as string ?? Text ?? "";
            var wildcards = B(MatchWildcards, false);
            var forward = B(Forward, this.Forward);
            var wrap = V(Wrap) == null ? this.Wrap : (WdFindWrap)Convert.ToInt32(Wrap);
            var format = B(Format, this.Format);
            var replace = V(Replace) == null ? WdReplace.wdReplaceNone : (WdReplace)Convert.ToInt32(Replace);
            var with = V(ReplaceWith) as string ?? _replacement.Text;
            var s = _range.S;
            var collapsed = _range.StartPos == _range.EndPos;
            int from = collapsed ? (forward ? _range.EndPos : 0) : _range.StartPos, to = collapsed ? (forward ? s.Length : _range.StartPos) : _range.EndPos;
            var regex = text.Length > 0 ? Pattern(text, B(MatchCase, false), B(MatchWholeWord, false), wildcards) : null;

            Match Search(int a, int b)
            {
                if (regex == null) return format && _font.Spec.Count > 0 ? FormatMatch(a, b, forward) : null;
                var matches = regex.Matches(s.Chars.Substring(0, b)).Cast<Match>().Where(m => m.Index >= a && m.Length > 0).ToList();
                return forward ? matches.FirstOrDefault() : matches.LastOrDefault();
            }

            if (replace == WdReplace.wdReplaceAll && regex != null)
            {
                var all = regex.Matches(s.Chars.Substring(0, to)).Cast<Match>().Where(m => m.Index >= from && m.Length > 0).ToList();
                foreach (var m in Enumerable.Reverse(all)) Put(new RangeImpl(s, m.Index, m.Index + m.Length), ReplacementText(with ?? "", m, wildcards));
                return Found = all.Count > 0;
            }

            var found = Search(from, to);
            if (found == null && collapsed && wrap == WdFindWrap.wdFindContinue) found = forward ? Search(0, _range.StartPos) : Search(_range.EndPos, s.Length);
            Found = found != null;
            if (!Found) return false;
            _range.Place(found.Index, found.Index + found.Length);
            if (replace == WdReplace.wdReplaceOne) Put(_range, ReplacementText(with ?? "", found, wildcards));
            return true;
        }

        private void Put(RangeImpl target, string text)
        {
            target.Text = text;
            if (_replacement.FontSpec.Spec.Count > 0) ((FontImpl)target.Font).CopyFrom(_replacement.FontSpec);
        }

        /// <summary>Marks every match in the range (Word shows these until cleared; they are not part of the document).</summary>
        public bool HitHighlight(ref object FindText, ref object HighlightColor, ref object TextColor, ref object MatchCase, ref object MatchWholeWord,
            ref object MatchPrefix, ref object MatchSuffix, ref object MatchPhrase, ref object MatchWildcards, ref object MatchSoundsLike,
            ref object MatchAllWordForms, ref object MatchByte, ref object MatchFuzzy, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl, ref object IgnoreSpace, ref object IgnorePunct, ref object HanjaPhoneticHangul)
        {
            var regex = Pattern(V(FindText) as string ?? "", B(MatchCase, false), B(MatchWholeWord, false), B(MatchWildcards, false));
            var s = _range.S;
            var matches = regex.Matches(s.Chars.Substring(0, _range.EndPos)).Cast<Match>().Where(m => m.Index >= _range.StartPos && m.Length > 0).ToList();
            _range.Doc.HitHighlights.AddRange(matches.Select(m => new RangeImpl(s, m.Index, m.Index + m.Length)));
            return matches.Count > 0;
        }

        public bool ClearHitHighlight()
        {
            var had = _range.Doc.HitHighlights.Count > 0;
            _range.Doc.HitHighlights.Clear();
            return had;
        }
    }

    public sealed class ReplacementImpl : Replacement
    {
        internal FontImpl FontSpec = new FontImpl(null);
        internal string Text = "";
        public Font Font { get => FontSpec; set => FontSpec.CopyFrom(value); }
        public void ClearFormatting() => FontSpec = new FontImpl(null);
    }
}
