/*
 * Wraps a Word bookmark name with case-insensitive equality and hashing, so names can sit in hash
 * sets regardless of case. Names are built from marker text as an underscore plus the text's ASCII
 * letters and digits, cut to 40 characters and optionally led by a "C<n>" uniqueness part. Loose
 * comparison strips that part and a four-digit id before a prefix test, and the id and
 * three-letter category are read from the text after the action word.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public class BookmarkName
    {
        private readonly string _name;

        private BookmarkName(string name)
        {
            _name = name;
        }

        public static BookmarkName FromWordBookmarkName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(nameof(name));

            return new BookmarkName(name);
        }

        private string GetBookmarkNameWithoutUniquenessPrefix(string name)
        {
            // For example "_C12ReadABC0012tax" becomes "_ReadABC0012tax"; a name without the
            // leading underscore is returned unchanged.
            return Regex.Replace(name, "(^_)(C\\d+)(.*$)", "$1$3");
        }

        private string GetBookmarkNameWithoutId(string name)
        {
            // Matches when the name has at least twelve characters and characters nine to twelve
            // are digits; for "_ReadABC0012tax" these are "0012", leaving "_ReadABCtax".
            var regex = new Regex("^.{8}\\d{4}");

            var match = regex.Match(name);

            if (!match.Success)
                return name;

            //remove dateid
            return name.Remove(8, 4);
        }

        private string GetBookmarkNameWithoutUniquenessPrefixAndId(string name)
        {
            var nameWithoutUniqueness = GetBookmarkNameWithoutUniquenessPrefix(name);

            return GetBookmarkNameWithoutId(nameWithoutUniqueness);
        }

        public static BookmarkName GenerateFromString(string name, int uniqueness)
        {
            // The prefix is added before filtering, so uniqueness 2 with "ReadABC0012tax" yields
            // "_C2ReadABC0012tax".
            return GenerateFromString("C" + uniqueness + name);
        }

        public static BookmarkName GenerateFromString(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(nameof(name));

            var result = new StringBuilder(40);

            result.Append("_");

            //word does not allow foreign characters in bookmarks
            var filteredStr = name.Where(c => Regex.IsMatch(c.ToString(), "[0-9a-zA-Z]")).ToList();

            // A name whose first kept character is a digit is rejected with ArgumentException.
            if (Regex.IsMatch(filteredStr[0].ToString(), "[0-9]"))
                throw new ArgumentException(nameof(name));

            foreach (var c in filteredStr)
            {
                result.Append(c);
            }

            // The limit counts the leading underscore, so at most 39 characters of the filtered
            // text remain.
            if (result.Length > 40)
                result.Remove(40, result.Length - 40);

            return new BookmarkName(result.ToString());
        }

        private bool Equals(BookmarkName other)
        {
            return string.Equals(_name, other._name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((BookmarkName)obj);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_name);
        }

        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// The range of the Word bookmark that carries this name (Word names are a prefix plus the
        /// encrypted name, as the bookmarker writes them); null when the document has none.
        /// </summary>
        public Microsoft.Office.Interop.Word.Range GetWordRange(Microsoft.Office.Interop.Word.Document document)
        {
            var helper = new Symenex.DocumentAnalysis.Core.Common.Helpers.BookmarksHelper();
            foreach (Microsoft.Office.Interop.Word.Bookmark bookmark in document.Bookmarks)
            {
                // Each document bookmark name is passed through BookmarksHelper.Decrypt and
                // compared case-insensitively with this name; the first match's range is returned.
                string name = helper.Decrypt(bookmark.Name);
                if (!string.IsNullOrEmpty(name) && Equals(FromWordBookmarkName(name)))
                    return bookmark.Range;
            }
            return null;
        }

        /// <summary>
        /// True when either stripped name starts with the other, so a uniqueness-prefixed name that
        /// lost its last characters to the 40-character limit still matches the plain one.
        /// </summary>
        public bool EqualsWithoutUniqueness(BookmarkName bookmarkName)
        {
            return GetBookmarkNameWithoutUniquenessPrefixAndId(_name)
                .StartsWith(GetBookmarkNameWithoutUniquenessPrefixAndId(bookmarkName._name),
                    StringComparison.OrdinalIgnoreCase)
                   || GetBookmarkNameWithoutUniquenessPrefixAndId(bookmarkName._name)
                       .StartsWith(GetBookmarkNameWithoutUniquenessPrefixAndId(_name),
                           StringComparison.OrdinalIgnoreCase);
        }

        public int GetId()
        {
            int id = 0;

            var splitted = _name.Split(new[] { "Read", "Hide", "Flag", "Fix" },
                StringSplitOptions.RemoveEmptyEntries);

            // Splitting "_ReadABC0012tax" on the action words gives "_" and "ABC0012tax";
            // characters four to seven of the second piece, "0012", parse to 12. A failed parse or
            // a short piece leaves 0.
            if (splitted.Length > 1)
            {
                var idPart = splitted[1];

                if (idPart.Length > 6)
                    int.TryParse(idPart.Substring(3, 4), out id);
            }

            return id;
        }

        public string GetCategory()
        {
            string category = string.Empty;

            var splitted = _name.Split(new[] { "Read", "Hide", "Flag", "Fix" },
                StringSplitOptions.RemoveEmptyEntries);

            // Takes the first three characters of the piece after the action word, "ABC" in the
            // example above, and stays empty when that piece has three characters or fewer.
            if (splitted.Length > 1)
            {
                var idPart = splitted[1];

                if (idPart.Length > 3)
                    category = idPart.Substring(0, 3);
            }

            return category;
        }
    }
}
