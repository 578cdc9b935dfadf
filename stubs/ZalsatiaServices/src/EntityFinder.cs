// Stand-in for the Zalsatia entity services' entity recognition: finds, in the text it is sent, the
// kinds of entity the request names in its EntitySourceNames ("|"-separated; a name holding "compan"
// or "organization" asks for companies, "Acme Widgets Inc.", one holding "judge" for judges,
// "Justice Harry Blackmun"), each entity once with every place it stands ("start:length,...").
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Minerex.AbstractDocLibrary;

namespace ZalsatiaServices
{
    public static class EntityFinder
    {
        private static readonly Regex Company = new Regex(@"\b[A-Z][\w&'-]*(?: (?:[A-Z][\w&'-]*|of|and|&))*,? (?:Inc\.|L\.?L\.?C\.?|Corp\.|Corporation|Co\.|Company|Ltd\.?|Limited|L\.?L\.?P\.?)(?!\w)");
        private static readonly Regex Judge = new Regex(@"\b(?:Chief Justice|Justice|Judge) (?:(?<first>[A-Z][a-z]+) )?(?<last>[A-Z][a-z]+)\b");

        /// <summary>
        /// The entities of the asked kinds: in the document's segments (placed by segment offset,
        /// with their story) when it is given, else in the text (placed in the text).
        /// </summary>
        public static List<EntityData> Find(AbstractDoc doc, string text, string sources)
        {
            string wanted = (sources ?? string.Empty).ToLowerInvariant();
            var kinds = new List<KeyValuePair<string, Regex>>();
            if (wanted.Contains("compan") || wanted.Contains("organization")) kinds.Add(new KeyValuePair<string, Regex>("Company", Company));
            if (wanted.Contains("judge")) kinds.Add(new KeyValuePair<string, Regex>("Judge", Judge));
            var segments = doc == null || doc.segments == null ? new List<TextSegment> { new TextSegment(0, text ?? string.Empty) } : doc.segments.Where(s => s.Range != null).ToList();
            var found = from segment in segments
                        from kind in kinds
                        from Match m in kind.Value.Matches(segment.Range.Text ?? string.Empty)
                        group new { Start = segment.Offset + m.Index, m.Length, m } by new { Kind = kind.Key, m.Value, Story = doc == null ? null : segment.story };
            return found.Select((e, i) => new EntityData
            {
                Id = "E" + i, Display = e.Key.Value, DisplayName = e.Key.Value, EntityType = e.Key.Kind, Story = e.Key.Story,
                FirstName = e.First().m.Groups["first"].Success ? e.First().m.Groups["first"].Value : null,
                LastName = e.First().m.Groups["last"].Success ? e.First().m.Groups["last"].Value : null,
                Offsets = string.Join(",", e.Select(p => p.Start + ":" + p.Length))
            }).ToList();
        }
    }
}
