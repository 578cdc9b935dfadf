/*
 * Models an abstract numbering definition: a set of list levels keyed by their Ilvl string, plus
 * template and style-link strings. AddLevel stores levels by key. GetCopy produces a definition
 * under a new id with its own Lvl objects, and when the source has no levels it takes them from
 * the definition that a numbering style link resolves to through NumberingFactory.
 */
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class AbstractNum
    {
        public AbstractNum(string abstractNumId)
        {
            Lsid = string.Empty;
            Plt = string.Empty;
            Tmpl = string.Empty;
            StyleLink = string.Empty;
            ListStyleLink = string.Empty;
            NumStyleLink = string.Empty;
            Name = string.Empty;
            Levels = new Dictionary<string, Lvl>();
            AbstractNumId = abstractNumId;
        }

        public string AbstractNumId { get; private set; }
        public string Lsid { get; set; }
        public string Plt { get; set; }
        public string Tmpl { get; set; }
        public string StyleLink { get; set; }
        public string ListStyleLink { get; set; }
        public string Name { get; set; }

        public Dictionary<string, Lvl> Levels { get; private set; }
        public string NumStyleLink { get; set; }

        public void AddLevel(Lvl listLevel)
        {
            // A level whose Ilvl is already present replaces the stored one, so the last level
            // added for a key wins.
            if (!Levels.ContainsKey(listLevel.Ilvl))
            {
                Levels.Add(listLevel.Ilvl, listLevel);
            }
            else
            {
                Levels[listLevel.Ilvl] = listLevel;
            }
        }

        
        public AbstractNum GetCopy(string newAbstractNumId, NumberingFactory numberingData)
        {
            // The copy takes the new id, and every other string is carried over unchanged.
            var copy = new AbstractNum(newAbstractNumId)
                {
                    Lsid = Lsid, Plt = Plt, Tmpl = Tmpl, StyleLink = StyleLink, ListStyleLink = ListStyleLink, Name = Name, NumStyleLink = NumStyleLink
                };
            if (Levels != null)
            {
                foreach (var lvl in Levels)
                {
                    // Each level is copied through Lvl.GetCopy, so editing the copy's levels
                    // leaves this definition's Lvl objects untouched.
                    copy.Levels[lvl.Key] = lvl.Value.GetCopy();
                }
            }
            // Only a copy that ended up with no levels falls back to a style link; NumStyleLink is
            // tried before ListStyleLink, and when both are empty the copy keeps no levels.
            if (copy.Levels == null || !copy.Levels.Any())
            {
                if (!string.IsNullOrEmpty(copy.NumStyleLink))
                {
                    PopulateLevelsUsingStyleLink(copy.NumStyleLink, numberingData, copy);
                }
                else if (!string.IsNullOrEmpty(copy.ListStyleLink))
                {
                    PopulateLevelsUsingStyleLink(copy.ListStyleLink, numberingData, copy);
                }
            }
            return copy;
        }
        
        private static void PopulateLevelsUsingStyleLink(string styleLink, NumberingFactory numberingData, AbstractNum copy)
        {
            // Resolves the style id to a num id and that to an abstract num id; if ListsDef has no
            // definition under that id, the copy is left unchanged.
            var numId = numberingData.GetNumIdByStyleId(styleLink);
            var abstractNumId = numberingData.GetAbstractNumIdByNumId(numId);
            if (!numberingData.ListsDef.ContainsKey(abstractNumId))
            {
                return;
            }
            if (copy.Levels == null)
            {
                copy.Levels = new Dictionary<string, Lvl>();
            }
            foreach (var lvl in numberingData.ListsDef[abstractNumId].Levels)
            {
                copy.Levels[lvl.Key] = lvl.Value.GetCopy();
            }
        }
    }
}
