using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Quick lookup of all word spellings that have an entry in the dictionary. If the word
    /// spelling is not located in this dictionary then we know it is a new spelling never seen before.
    /// </summary>
    public class DictionarySpelling
    {
        public string Text
        {
            get { return _text; }
            set { _text = ((value == null) ? string.Empty : value); }
        }
        private string _text;

        // Supplement Extention
        /// <summary>
        /// Alternate (i.e. same or more common) spelling(s) in the dictionary in this case read "text see text-alt-spelling".
        /// </summary>
        public string See
        {
            get { return _see; }
            set { _see = ((value == null) ? string.Empty : value); }
        }
        private string _see;

        /// <summary>
        /// Indefinite article of either "a" or "an", note heteronyms are only one(i.e. blessed/blessed of "a blessed elephant"
        /// and "an unblessed elephant") this only takes one of the two so "an unblessed" works but "a unblessed" would mismatch
        /// </summary>
        public string IndefiniteArticle
        {
            get { return _indefiniteArticle; }
            set
            {
                _indefiniteArticle = ConvertToIndefiniteAricle(value);
            }
        }

        /// <summary>
        /// Is the article passed in "a", "an" or "" otherwise define the value of it within class
        /// </summary>
        /// <param name="value">value of the indefinite article if present</param>
        public static string ConvertToIndefiniteAricle(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (string.Equals(value, "an", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "an";
                }
                if (string.Equals(value, "a", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "a";
                }
            }
            return string.Empty;
        }
        private string _indefiniteArticle;

        /// <summary>
        /// Does the passed in article mismatch with the one assigned within the class? Allows to tell if "a
        /// blessed elephant" is wrong since "a"!=["an" and "a"]
        /// </summary>
        /// <param name="value">value to compare the class"s definition to</param>
        public bool IsMismatchWithIndefiniteArticle(string value)
        {
            if (string.IsNullOrEmpty(_indefiniteArticle) == false)
            {
                // Both sides are normalised first, so "AN" matches "an" and an unknown article
                // never counts as a mismatch.
                value = ConvertToIndefiniteAricle(value);
                // No mismatch is reported when either this entry or the passed value has no
                // article.
                if (string.IsNullOrEmpty(value) == false && _indefiniteArticle != value) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Count of the times this data point has been found within processed data.
        /// </summary>
        public long Count;

        // End

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Character(s) of word</param>
        public DictionarySpelling(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Read one or more lines from a file
        /// </summary>
        /// <param name="dictionary">Fill this dictionary with data</param>
        /// <param name="ignoreComments">true to ignore comments and false to read them in</param>
        /// <param name="overwriteExistingEntry">true to overwrite an existing data point</param>
        public static void AddFromFile(Dictionary<string, DictionarySpelling> dictionary, string pathAndFileName, bool ignoreComments = true, bool overwriteExistingEntry = false, int skipThisManyInitialLines = 1)
        {
            if (dictionary != null)
            {
                string fileContent = PathAndFileHelper.ReadAllText(pathAndFileName);
                if (!string.IsNullOrEmpty(fileContent))
                {
                    // max less than 0 not checked on purpose (allows infinite read while !IsNotAtEnd)
                    var sr = new StringReaderMicro(fileContent);
                    // Skips header rows; stops early if the file has fewer lines than asked to
                    // skip.
                    while (skipThisManyInitialLines > 0)
                    {
                        skipThisManyInitialLines--;
                        sr.SkipLine();
                        if (!sr.IsNotAtEnd) { break; }
                    }
                    while (sr.IsNotAtEnd)
                    {
                        // Word spelling should always be first entry on a row and repeated data never modifys existing entry,
                        // so if there is no word spelling available or there is a conflict in defintion skip the rest of the words definition
                        var text = StringHelper.TrimSafe(sr.ReadTabDelimited());
                        // A duplicate word keeps its first entry unless overwriteExistingEntry is
                        // set, and the rest of that row is skipped.
                        if (!string.IsNullOrEmpty(text) && StringReaderMicro.IsNotComment(ignoreComments, text, true) && ((dictionary.ContainsKey(text) == false) || overwriteExistingEntry))
                        {
                            // Interning shares one string instance for the key and the Text
                            // property across repeated words.
                            text = StringHelper.InternString(text);
                            var itemToAdd = new DictionarySpelling(text);
                            var see = StringHelper.TrimSafe(sr.ReadTabDelimited());
                            // Allows NLP to warn that an alternate spelling produces common output clearly (while
                            // still being technically correct)
                            itemToAdd.See = see;
                            long count;
                            // A missing or non-numeric count column stores 0 rather than failing
                            // the row.
                            if (!long.TryParse(
                                StringHelper.TrimSafe(sr.ReadTabDelimited()),
                                out count))
                            {
                                count = 0;
                            }
                            itemToAdd.Count = count;
                            var indefiniteArticle = StringHelper.TrimSafe(sr.ReadTabDelimited());
                            // An article other than "a" or "an" is stored as empty, which turns
                            // off mismatch checks for the word.
                            itemToAdd.IndefiniteArticle = StringHelper.InternString(indefiniteArticle);
                            dictionary[text] = itemToAdd;
                        }
                       // Moves past any extra columns so each row is read from its first field.
                       sr.SkipLine();
                    }
                }
            }
        }

        /// <summary>
        /// Compare two DictionarySpelling objects reverse sorting by count
        /// </summary>
        /// <param name="first">value to compare</param>
        /// <param name="second">value to compare</param>
        /// <returns>0 if equal, 1 or -1 if first is greater or lesser than second</returns>
        public static int CountReverseSort(DictionarySpelling first, DictionarySpelling second)
        {
            // Negates the forward result, so a null item sorts after every non-null item here.
            return (CountSort(first, second) * -1);
        }
        
        /// <summary>
        /// Compare two DictionarySpelling objects forward sorting by count
        /// </summary>
        /// <param name="first">value to compare</param>
        /// <param name="second">value to compare</param>
        /// <returns>0 if equal, 1 or -1 if first is greater or lesser than second</returns>
        public static int CountSort(DictionarySpelling first, DictionarySpelling second)
        {
            // Two nulls, or the same instance, compare equal; a null sorts before any item.
            if (first == second) { return 0; }
            if (first == null) { return -1; }
            if (second == null) { return 1; }
            if (first.Count == second.Count) { return 0; }
            if (first.Count < second.Count) { return -1; }
            return 1;
        }
    }
}
