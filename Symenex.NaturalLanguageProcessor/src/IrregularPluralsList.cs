using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Collection of irregular pluaral forms in English, for example, child, children    
    /// </summary>    
    class IrregularPluralsList
    {
        /// <summary>
        /// Requires at least one character before the ending, so the word "eau" by itself does not
        /// match.
        /// </summary>
        private static readonly Regex EauRegex = new Regex("^.+(eau|ieu)$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        private static readonly Regex EauxRegex = new Regex("^.+(eaux|ieux)$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Regular nouns ending in "man" that are not compounds of "man", for example "human" and
        /// "German", which take an s.
        /// </summary>
        private static readonly Regex RegularManRegex = new Regex("(hu|ger|ro|nor|otto|sha|talis|cai)man$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

        private readonly Dictionary<string, List<string>> _bySingulars = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _byPlurals = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Add a new singular and plural mapping
        /// </summary>
        /// <param name="singular">The singular form</param>
        /// <param name="plural">The plural form</param>
        public void Add(string singular, string plural)
        {
            // The same singular may be added more than once, and each plural is appended, so the
            // first plural added stays the preferred one at index 0.
            if (!_bySingulars.TryGetValue(singular, out var list))
            {
                list = new List<string>();
                _bySingulars.Add(singular, list);
            }

            list.Add(plural);

            // A plural already mapped keeps its first singular; later duplicates are ignored
            // instead of throwing.
            if (!_byPlurals.ContainsKey(plural))
            {
                _byPlurals.Add(plural, singular);
            }
        }

        /// <summary>
        /// Try and find the irregular plural, for example, convert child to children
        /// </summary>        
        /// <param name="singular">The word to pluralize</param>
        /// <param name="plurals">A list of plurals forms, the first one is always the preferred one</param>
        /// <returns>Flag whether the operation was successful</returns>
        public bool TryGetPlural(string singular, out List<string> plurals)
        {
            plurals = null;
            if (_bySingulars.TryGetValue(singular, out var mapList))
            {
                // Each plural is given the case of the input where its letters match, so "Child"
                // yields "Children".
                plurals = mapList.Select(value => UpdateCase(singular, value)).ToList();
                return true;
            }

            // words ending in eau or ieu take an x, for example bureau becomes bureaux
            if (EauRegex.IsMatch(singular))
            {
                // "bureau" becomes "bureaux"; the suffix rules below apply only when the word is
                // not in the explicit map.
                plurals = new List<string> { singular + "x" };
                return true;
            }

            if (singular.EndsWith("foot", StringComparison.OrdinalIgnoreCase))
            {
                // Three characters are cut and "eet" added: "foot" becomes "feet", "bigfoot"
                // becomes "bigfeet".
                plurals = new List<string> { singular.Substring(0, singular.Length - 3) + "eet" };
                return true;
            }

            if (singular.EndsWith("deer", StringComparison.OrdinalIgnoreCase)
                || singular.EndsWith("fish", StringComparison.OrdinalIgnoreCase))
            {
                plurals = new List<string> { singular };
                return true;
            }

            // A word ending in "man" takes this path, so "woman" becomes "women"; regular nouns
            // such as "human" do not.
            if (singular.EndsWith("man", StringComparison.OrdinalIgnoreCase) && !RegularManRegex.IsMatch(singular))
            {
                plurals = new List<string> { singular.Substring(0, singular.Length - 2) + "en" };
                return true;
            }

            if (singular.EndsWith("mouse", StringComparison.OrdinalIgnoreCase))
            {
                // Four characters, "ouse", are replaced: "mouse" becomes "mice".
                plurals = new List<string> { singular.Substring(0, singular.Length - 4) + "ice" };
                return true;
            }

            if (singular.EndsWith("louse", StringComparison.OrdinalIgnoreCase))
            {
                plurals = new List<string> { singular.Substring(0, singular.Length - 4) + "ice" };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Try and find the irregular singular, for example, convert children to child
        /// </summary>        
        /// <param name="plural">The word to singularize</param>
        /// <param name="singular">The singular form</param>
        /// <returns>Flag whether the operation was successful</returns>
        public bool TryGetSingular(string plural, out string singular)
        {
            // Explicit mappings come before the suffix rules, so a listed plural always wins over
            // them.
            if (_byPlurals.TryGetValue(plural, out singular))
            {
                singular = UpdateCase(plural, singular);
                return true;
            }

            if (EauxRegex.IsMatch(plural))
            {
                // Only the final x is removed: "bureaux" becomes "bureau".
                singular = plural.Substring(0, plural.Length - 1);
                return true;
            }

            if (plural.EndsWith("feet", StringComparison.OrdinalIgnoreCase))
            {
                singular = plural.Substring(0, plural.Length - 3) + "oot";
                return true;
            }

            if (plural.EndsWith("deer", StringComparison.OrdinalIgnoreCase)
                || plural.EndsWith("fish", StringComparison.OrdinalIgnoreCase))
            {
                singular = plural;
                return true;
            }

            if (plural.EndsWith("men", StringComparison.OrdinalIgnoreCase))
            {
                // "women" becomes "woman": two characters are cut and "an" added.
                singular = plural.Substring(0, plural.Length - 2) + "an";
                return true;
            }

            if (plural.EndsWith("mice", StringComparison.OrdinalIgnoreCase))
            {
                // Three characters, "ice", are replaced with "ouse": "lice" becomes "louse".
                singular = plural.Substring(0, plural.Length - 3) + "ouse";
                return true;
            }

            if (plural.EndsWith("lice", StringComparison.OrdinalIgnoreCase))
            {
                singular = plural.Substring(0, plural.Length - 3) + "ouse";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whether the word is an irregular singular
        /// </summary>
        /// <param name="word">The word to test</param>
        /// <returns>Flag whether the word is an irregular singular form</returns>
        public bool IsIrregularSingular(string word)
        {
            // This must stay consistent with TryGetPlural: each suffix tested here has a rule
            // there.
            return _bySingulars.ContainsKey(word)
                   || EauRegex.IsMatch(word)
                   || word.EndsWith("foot", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("deer", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("fish", StringComparison.OrdinalIgnoreCase)
                   || (word.EndsWith("man", StringComparison.OrdinalIgnoreCase) && !RegularManRegex.IsMatch(word))
                   || word.EndsWith("mouse", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("louse", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the word is an irregular plural
        /// </summary>
        /// <param name="word">The word to test</param>
        /// <returns>Flag whether the word is an irregular plural form</returns>
        public bool IsIrregularPlural(string word)
        {
            // This must stay consistent with TryGetSingular: each suffix tested here has a rule
            // there.
            return _byPlurals.ContainsKey(word)
                   || EauxRegex.IsMatch(word)
                   || word.EndsWith("feet", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("deer", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("fish", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("men", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("mice", StringComparison.OrdinalIgnoreCase)
                   || word.EndsWith("lice", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Convert the word's letters to use the same case as the example
        /// </summary>
        /// <param name="example">The example to follow</param>
        /// <param name="word">The word to convert</param>
        /// <returns>The new word cast to the right case as per the example</returns>
        private string UpdateCase(string example, string word)
        {
            // The result always has the length of word; the example only decides the case of the
            // matching prefix.
            var characters = new char[word.Length];
            var flag = true;

            for (var index = 0; index < word.Length; index++)
            {
                if (index >= example.Length)
                {
                    // Once a position falls outside the example or a letter differs, flag stays
                    // false and the rest of word keeps its own case; "Child" with "children" gives
                    // "Children".
                    flag = false;
                }
                else if (char.ToLowerInvariant(example[index]) != char.ToLowerInvariant(word[index]))
                {
                    flag = false;
                }

                if (flag)
                {
                    characters[index] = example[index];
                }
                else
                {
                    characters[index] = word[index];
                }
            }

            return new string(characters);
        }
    }
}
