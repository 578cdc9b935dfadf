// Stand-in for the Zalsatia citation services' cite recognition: finds "123 U.S. 456"-style case
// cites (with an optional "A v. B," name, whose parties may hold "of", "the", "and", "for" or "ex rel."
// between their capitalized words, a ", 460" or ", 460-61" pinpoint and "(court year)"),
// "42 U.S.C. § 1983" statutes and "29 C.F.R. § 1910.1" regulations in the text it is sent.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZalsatiaServices
{
    public sealed class FoundCite
    {
        public string Kind;
        public string Text;
        /// <summary>What it cites: a case's name, volume, reporter and first page; a statute or regulation whole.</summary>
        public string Authority;
        /// <summary>The cite without its pinpoint.</summary>
        public string Unpinned;
        public string Name;
        public string Reporter;
        public int Start;
    }

    public static class CiteFinder
    {
        private static readonly Regex CaseCite = new Regex(
            @"(?:(?<name>(?!(?:See|In|Cf|But|Accord|Also|And|The|Compare|E\.g)\b)[A-Z][\w.'&-]*(?: (?:(?:of|the|and|for|ex rel\.) )*[A-Z][\w.'&-]*)* v\. [A-Z][\w.'&-]*(?: (?:(?:of|the|and|for|ex rel\.) )*[A-Z][\w.'&-]*)*),\s+)?" +
            @"(?<vol>\d{1,4})\s+(?<rep>(?:[A-Z][a-z]{0,5}\.\s?){1,4}(?:\s?(?:2d|3d|4th))?)\s+(?<page>\d{1,5})(?<pin>,\s+\d{1,5}(?:-\d{1,5})?\b(?!\s+[A-Z]))?(?:\s+\((?<paren>[^()]*\d{4})\))?");
        private static readonly Regex StatuteCite = new Regex(@"\d{1,3}\s+(?<code>U\.S\.C\.|C\.F\.R\.)\s+§§?\s*[\w.-]*\w");

        /// <summary>The cites in order of their place in the text.</summary>
        public static List<FoundCite> Find(string text)
        {
            var found = new List<FoundCite>();
            if (string.IsNullOrEmpty(text))
            {
                return found;
            }
            foreach (Match m in StatuteCite.Matches(text))
            {
                found.Add(new FoundCite { Kind = m.Groups["code"].Value == "U.S.C." ? "statute" : "regulation", Text = m.Value, Authority = m.Value, Unpinned = m.Value, Reporter = m.Groups["code"].Value, Start = m.Index });
            }
            foreach (Match m in CaseCite.Matches(text))
            {
                string rep = m.Groups["rep"].Value.Trim();
                if (rep == "U.S.C." || rep == "C.F.R.")
                {
                    continue;
                }
                Group page = m.Groups["page"], pin = m.Groups["pin"];
                found.Add(new FoundCite { Kind = "case", Text = m.Value, Authority = m.Value.Substring(0, page.Index + page.Length - m.Index), Unpinned = pin.Success ? m.Value.Remove(pin.Index - m.Index, pin.Length) : m.Value, Name = m.Groups["name"].Success ? m.Groups["name"].Value : null, Reporter = rep, Start = m.Index });
            }
            found.Sort((a, b) => a.Start.CompareTo(b.Start));
            return found;
        }
    }
}
