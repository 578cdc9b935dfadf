using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    /// <summary>
    /// Snapshot of a selection in Office Word application.
    /// </summary>
    public class WordSelection
    {
        /// <summary>
        /// Copies the values at construction, so later changes to the live Word selection do not
        /// alter this snapshot.
        /// </summary>
        public WordSelection(Selection selection)
        {
            Start = selection.Start;
            End = selection.End;
            StoryType = selection.StoryType;
            Text = selection.Text;
            // Sections are indexed from 1 in Word, so item 1 is the section holding the
            // selection's first character.
            SectionIndex = selection.Sections[1].Index;
        }

        /// <summary>
        /// Gets the selection start position (first character) in the story.
        /// </summary>
        public int Start { get; }

        /// <summary>
        /// Gets the selection end position (character following last character)
        /// in the story.
        /// </summary>
        public int End { get; }

        /// <summary>
        /// Gets the kind of story that is currently selected.
        /// </summary>
        public WdStoryType StoryType { get; }

        /// <summary>
        /// Gets text that is currently selected.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets section index of the first character in selected text.
        /// </summary>
        public int SectionIndex { get; }

        public override int GetHashCode()
        {
            // Addition binds tighter than shift, so this is Start << (16 + End). The hash reads
            // only Start and End, which Equals also compares.
            return Start << 16 + End;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any non-null object that is not a WordSelection throws InvalidCastException here
            // instead of returning false.
            var cp = (WordSelection)obj;
            // SectionIndex is left out, so snapshots differing only in section count as equal.
            return
                cp.Start == Start
                && cp.End == End
                && cp.StoryType == StoryType
                && cp.Text == Text;
        }

        public bool NotEqual(WordSelection sel)
        {
            return !Equals(sel);
        }
    }
}
