/*
 * Describes how SectionFinder locates one named section: the phrases that may start it, the
 * neighbouring sections that bound it, and the line, sentence and case rules applied to those
 * phrases.
 */
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class SectionFinderDefinition
    {
        public string Name { get; set; }

        /// <summary>
        /// Each entry is either a literal phrase or a category name in braces.
        /// </summary>
        public List<string> StartText { get; set; }

        /// <summary>
        /// Names the section that must be found first. The search for this section starts at that
        /// section's start.
        /// </summary>
        public string PrevDefName { get; set; }

        /// <summary>
        /// Names the section whose start ends this one.
        /// </summary>
        public string NextDefName { get; set; }

        public bool StartsWithNewLine { get; set; }

        public bool EndsWithNewLine { get; set; }

        public bool StartsWithNewSentence { get; set; }

        public bool StartTextCaseSensitive { get; set; }

        public SectionFinderDefinition(string name, List<string> startText, bool startsWithNewLine = false, bool startsWithNewSentence = false, bool endsWithNewLine = false, string prevDefName = null, string nextDefName = null, bool caseSensitive = false)
        {
            Name = name;
            StartText = startText;
            StartsWithNewLine = startsWithNewLine;
            StartsWithNewSentence = startsWithNewSentence;
            EndsWithNewLine = endsWithNewLine;
            PrevDefName = prevDefName;
            NextDefName = nextDefName;
            StartTextCaseSensitive = caseSensitive;
        }
    }
}
