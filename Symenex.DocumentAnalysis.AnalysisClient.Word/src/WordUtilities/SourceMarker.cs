/*
 * Describes a marker by action, category, four-digit id and term text, and turns it into Word
 * bookmark names. GetWordBookmarkName yields a name not already in the document's set by adding
 * rising uniqueness numbers. CouldBe recognises existing bookmarks built from the same text
 * despite that number.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public abstract class SourceMarker
    {
        private readonly string _action;
        private readonly string _category;
        private readonly int _markerId;
        private readonly string _markerText;
        private readonly string _termText;

        public SourceMarker(string action, string category, int markerId, string termText)
        {
            _action = action;
            _category = category;
            _markerId = markerId;
            _termText = termText;
            _markerText = GetMarkerText();
        }

        private string GetMarkerText()
        {
                // For action "Read", category "ABC", id 12 and term "tax" this gives
                // "ReadABC0012tax".
                return $"{_action}{_category}{_markerId:D4}{_termText}";
        }

        public BookmarkName GetWordBookmarkName(HashSet<BookmarkName> documentBookmarks)
        {
            var bookmarkName = BookmarkName.GenerateFromString(_markerText);

            var uniqueness = 0;
            // Tries 1, 2 and so on until a name is free; the set compares names
            // case-insensitively.
            while (documentBookmarks.Contains(bookmarkName))
            {
                bookmarkName = BookmarkName.GenerateFromString(_markerText, ++uniqueness);
            }
            return bookmarkName;
        }

        public virtual string GetPrefix() => string.Empty;

        public bool CouldBe(BookmarkName bookmarkName) =>
            BookmarkName.GenerateFromString(_markerText).EqualsWithoutUniqueness(bookmarkName);
    }
}
