using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Provide common string pluralization functionality.
    /// Uses the default English pluralization rules. This is adequate for most projects but can be replaced with more sophisticated rules.
    /// </summary>
    public static class StringPluralization
    {
        /// <summary>
        /// Loads the irregular plurals and the pronouns to ignore
        /// </summary>
        static StringPluralization()
        {
            // load the irregular pluals for fast lookup using the singular as a key
            foreach (var pair in Shared.IrregularPlurals)
            {
                // Shared.IrregularPlurals is keyed by plural with the singular as value, so the
                // pair is swapped here; a plural listed under one singular twice keeps only the
                // first mapping in the reverse lookup.
                IrregularPlurals.Add(pair.Value, pair.Key);
            }

            // add some common ignore words, a parser should be able to ignore them
            // Not necessarily a complete list, and pluralization should not be changed for these words
            // This list reduces complexity of the IsPlurla and IsSingular methods
            Pronouns.Add("me");
            // The set is case-insensitive and ignores duplicates, so repeated entries such as
            // "that", "her", "each" and "your" add nothing; a pronoun makes CanProcess return
            // false, so it is never pluralized or singularized.
            Pronouns.Add("we");
            Pronouns.Add("us");

            Pronouns.Add("you");
            Pronouns.Add("she");
            Pronouns.Add("her");
            Pronouns.Add("he");
            Pronouns.Add("him");
            Pronouns.Add("it");
            Pronouns.Add("they");
            Pronouns.Add("them");
            Pronouns.Add("that");
            Pronouns.Add("which");
            Pronouns.Add("whichever");
            Pronouns.Add("whoever");
            Pronouns.Add("whomever");
            Pronouns.Add("whatever");
            Pronouns.Add("this");
            Pronouns.Add("these");
            Pronouns.Add("that");
            Pronouns.Add("those");
            Pronouns.Add("anybody");
            Pronouns.Add("anyone");
            Pronouns.Add("anything");
            Pronouns.Add("each");
            Pronouns.Add("either");
            Pronouns.Add("everybody");
            Pronouns.Add("everyone");
            Pronouns.Add("everything");
            Pronouns.Add("nobody");
            Pronouns.Add("nothing");
            Pronouns.Add("one");
            Pronouns.Add("somebody");
            Pronouns.Add("someone");
            Pronouns.Add("something");
            Pronouns.Add("both");
            Pronouns.Add("all");
            Pronouns.Add("any");
            Pronouns.Add("most");
            Pronouns.Add("none");
            Pronouns.Add("some");            
            Pronouns.Add("myself");
            Pronouns.Add("ourselves");
            Pronouns.Add("yourself");
            Pronouns.Add("yourselves");
            Pronouns.Add("himself");
            Pronouns.Add("herself");
            Pronouns.Add("itself");
            Pronouns.Add("what");
            Pronouns.Add("who");
            Pronouns.Add("whom");
            Pronouns.Add("my");
            Pronouns.Add("your");
            Pronouns.Add("his");
            Pronouns.Add("her");
            Pronouns.Add("its");
            Pronouns.Add("our");
            Pronouns.Add("your");
            Pronouns.Add("their");
            Pronouns.Add("mine");
            Pronouns.Add("yours");
            Pronouns.Add("hers");
            Pronouns.Add("ours");
            Pronouns.Add("theirs");
            Pronouns.Add("each");
            Pronouns.Add("other");
            Pronouns.Add("others");
            Pronouns.Add("another");
            Pronouns.Add("much");
        }

        /// <summary>
        /// Irregular pluarals like people
        /// </summary>
        private static readonly IrregularPluralsList IrregularPlurals = new IrregularPluralsList();

        /// <summary>
        /// List of words to ignore
        /// </summary>
        private static readonly ISet<string> Pronouns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only match simple words made of at least two letters, no spaces or symbols.
        /// </summary>
        private static readonly Regex CorrectWordRegex = new Regex("^[a-z]{2,}$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        /// <summary>
        /// Capitalized words ending in ese, which are both singular and plural
        /// </summary>
        private static readonly Regex EseLikeRegex = new Regex(@"^[A-Z].*[Ee][Ss][Ee]$");

        /// <summary>
        /// Plurals of common nouns ending in oe, such as shoes, toes and canoes, which lose only the s
        /// </summary>
        private static readonly Regex OePluralRegex = new Regex("^(.*sh|t|tipt|f|h|w|fl|thr|al|ob|can)oes$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        /// <summary>
        /// Whether the word is plural
        /// </summary>
        /// <param name="word">The words to parse</param>
        /// <returns>In standard english towns is plural</returns>
        public static bool IsPlural(this string word)
        {
            // This runs before CanProcess, so a capitalized word ending in "ese" counts as plural
            // even if it would fail the letters-only check; a null word throws here.
            if (EseLikeRegex.IsMatch(word))
            {
                return true;
            }

            // Pronouns, words with digits, spaces or symbols, and one-letter words are neither
            // plural nor singular, so IsPlural and IsSingular both return false for them.
            if (!CanProcess(word))
            {
                return false;
            }

            // special cases that end in s, but are not plural and are changed by the normal rules
            if ("whose".Equals(word, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // irregular pluarals, for eaxample, in standard English, children is plural
            if (IrregularPlurals.IsIrregularPlural(word))
            {
                return true;
            }

            if (IrregularPlurals.IsIrregularSingular(word))
            {
                return false;
            }

            // special case words in standard English that end with s and the s cannot be removed.
            if (IsASingularEndingWithS(word))
            {
                return false;
            }

            // Medical terms in singular end in s, if they end in those unusual suffixes they are considered singular
            if (IsAMedicalTermEndingWithS(word))
            {
                return false;
            }

            // Fallback rule: any remaining word ending in s is plural, for example "towns" is true
            // and "town" is false.
            return word.EndsWith("s", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsASingularEndingWithS(string word)
        {
            // Shared.SingularNounsEndingWithS is used as given; the "ss" test covers words such as
            // "class" and "glass" without listing them.
            return Shared.SingularNounsEndingWithS.Contains(word) || word.EndsWith("ss", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAMedicalTermEndingWithS(string word)
        {
            // The suffix comparison uses the default culture-sensitive, case-sensitive EndsWith,
            // unlike the ordinal ignore-case checks elsewhere in this class.
            return Shared.UncountableMedicalSuffixes.Any(word.EndsWith);
        }

        /// <summary>
        /// Whether the word is singular
        /// </summary>
        /// <param name="word">The words to parse</param>
        /// <returns>In standard english towns is plural, town is singular</returns>
        public static bool IsSingular(string word)
        {
            // Like IsPlural, a capitalized "ese" word counts as singular as well, so it is both
            // singular and plural.
            if (EseLikeRegex.IsMatch(word))
            {
                return true;
            }

            if (!CanProcess(word))
            {
                return false;
            }

            // irregular pluarals, for eaxample, in standard English, child is singular
            if (IrregularPlurals.IsIrregularSingular(word))
            {
                return true;
            }

            if (IrregularPlurals.IsIrregularPlural(word))
            {
                return false;
            }

            // these are singular in standard English
            if (IsASingularEndingWithS(word))
            {
                return true;
            }

            // Medical terms in singular end in s, if they end in those unusual suffixes they are considered singular
            if (IsAMedicalTermEndingWithS(word))
            {
                return true;
            }

            return !word.EndsWith("s", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The pluralized form and any alternative plurals are added to the set; the input word
        /// itself is added only when Pluralize returns it unchanged.
        /// </summary>
        public static void AddPlural(this string word, HashSet<string> addHere)
        {
            if (addHere == null)
            {
                return;
            }
            // The result is stored in a variable named singular, but it holds the preferred plural
            // returned by Pluralize.
            var singular = Pluralize(word, out var plurals);
            addHere.Add(singular);

            if (plurals == null)
            {
                return;
            }

            foreach (var value in plurals)
            {
                addHere.Add(value);
            }
        }

        /// <summary>
        /// Pluralize the provided input
        /// </summary>
        /// <param name="word">The word to pluralize</param>
        /// <param name="otherPlurals">A list of other possible plurals as well</param>
        /// <returns>Pluralized word</returns>
        public static string Pluralize(string word, out List<string> otherPlurals)
        {
            // otherPlurals is set to null first so every early return leaves it null unless an
            // irregular entry has several plurals.
            otherPlurals = null;

            if (!CanProcess(word))
            {
                return word;
            }

            // The order matters: CanProcess runs first, so a capitalized "ese" word passes through
            // only if it is made of letters.
            if (EseLikeRegex.IsMatch(word))
            {
                return word;
            }

            // irregular pluarls is a search first
            if (IrregularPlurals.TryGetPlural(word, out var pluralList))
            {
                // The first irregular plural is the preferred one and is returned; the rest, from
                // index 1 onward, become otherPlurals.
                if (pluralList.Count > 1)
                {
                    otherPlurals = new List<string>();
                    for (var index = 1; index < pluralList.Count; index++)
                    {
                        otherPlurals.Add(pluralList[index]);
                    }
                }

                return pluralList[0];
            }

            // A word that is already an irregular plural, such as "children", is returned
            // unchanged so it is not given an extra s.
            if (IrregularPlurals.IsIrregularPlural(word))
            {
                return word;
            }

            // similar to singular logic testing for pluarl forms, if this is a plural words nothing changes
            if (word.EndsWith("s", StringComparison.OrdinalIgnoreCase))
            {
                // A word ending in s that is not a known singular is taken to be plural already
                // and returned as is; "class" becomes "classes".
                if (!IsASingularEndingWithS(word))
                {
                    return word; // logic to stop word form double pluraliztion
                }

                return word + "es";
            }

            // The vowel-before-o exclusions mean "video" becomes "videos" while "potato" becomes
            // "potatoes".
            if (word.EndsWith("x", StringComparison.OrdinalIgnoreCase)
                || word.EndsWith("ch", StringComparison.OrdinalIgnoreCase)
                || word.EndsWith("sh", StringComparison.OrdinalIgnoreCase)
                || (word.EndsWith("o", StringComparison.OrdinalIgnoreCase)
                    && !word.EndsWith("ao", StringComparison.OrdinalIgnoreCase)
                    && !word.EndsWith("eo", StringComparison.OrdinalIgnoreCase)
                    && !word.EndsWith("io", StringComparison.OrdinalIgnoreCase)
                    && !word.EndsWith("oo", StringComparison.OrdinalIgnoreCase)
                    && !word.EndsWith("uo", StringComparison.OrdinalIgnoreCase))
                    ) // logic to handle some special cases where o does not change (photo), but other cases where o is changed to es (potato)
            {
                return word + "es";
            }

            // Only a consonant before y turns y into "ies": "city" becomes "cities", while "day"
            // becomes "days".
            if (word.EndsWith("y", StringComparison.OrdinalIgnoreCase) // logic for y words: a day is days, a boy is boys, a city becomes cities
                && !word.EndsWith("ay", StringComparison.OrdinalIgnoreCase)
                && !word.EndsWith("ey", StringComparison.OrdinalIgnoreCase)
                && !word.EndsWith("iy", StringComparison.OrdinalIgnoreCase)
                && !word.EndsWith("oy", StringComparison.OrdinalIgnoreCase)
                && !word.EndsWith("uy", StringComparison.OrdinalIgnoreCase))
            {
                return word.Substring(0, word.Length - 1) + "ies";
            }

            // general case, just add an s
            return word + "s";
        }

        /// <summary>
        /// Pluralize the entire provided collection
        /// </summary>
        /// <param name="words">The words to pluralize</param>
        /// <param name="stringComparer">The string comparer to use</param>
        /// <returns>New set</returns>
        public static HashSet<string> Pluralize(HashSet<string> words, StringComparer stringComparer)
        {
            // The comparer decides which results count as duplicates; the input words themselves
            // are not copied into the new set.
            var set = new HashSet<string>(stringComparer);
            foreach (var word in words)
            {
                set.Add(Pluralize(word, out var pluralize));
                if (pluralize == null)
                {
                    continue;
                }

                foreach (var value in pluralize)
                {
                    set.Add(value);
                }
            }

            return set;
        }

        /// <summary>
        /// Singularize the provided word.
        /// </summary>
        /// <param name="word">The word to singularize</param>
        /// <returns>Singular word</returns>
        public static string Singularize(this string word)
        {
            // Words failing CanProcess, including pronouns and non-letter words, are returned
            // unchanged.
            if (!CanProcess(word))
            {
                return word;
            }

            // special cases handles specific words
            if ("ENTERPRISES".Equals(word))
            {
                return "Enterprise";
            }

            if ("RELEASES".Equals(word))
            {
                return "Release";
            }

            if ("HAVE".Equals(word))
            {
                return "Has";
            }

            // The irregular lookup runs before the "ese" check, so a listed plural is mapped even
            // when capitalized.
            if (IrregularPlurals.TryGetSingular(word, out var singular))
            {
                return singular;
            }

            if (EseLikeRegex.IsMatch(word))
            {
                return word;
            }

            // no changes required if it is a singular word ending with s
            if (IsASingularEndingWithS(word))
            {
                return word;
            }

            // The IsPlural test keeps singular words such as "bus" or medical terms from losing
            // their final s.
            if (IsPlural(word)) // only bother to do change if we have plural, already singular words don't need to be changed
            {
                // logic to change things like copies to copy and categories to category
                if (word.EndsWith("ies", StringComparison.OrdinalIgnoreCase))
                {
                    // "ies" is cut to "y": "categories" (10 letters) keeps 7 letters, "categor",
                    // then adds "y".
                    return word.Substring(0, word.Length - 3) + "y";
                }

                // special treatment for words like: faxes, lunches, watches, potatoes => remove es
                if (word.EndsWith("xes", StringComparison.OrdinalIgnoreCase)
                    || word.EndsWith("ches", StringComparison.OrdinalIgnoreCase)
                    || word.EndsWith("shes", StringComparison.OrdinalIgnoreCase)
                    || (word.EndsWith("oes", StringComparison.OrdinalIgnoreCase) && !OePluralRegex.IsMatch(word)))
                {
                    // Two characters are removed: "watches" becomes "watch" and "potatoes" becomes
                    // "potato"; "shoes" loses only the s below.
                    return word.Substring(0, word.Length - 2);
                }

                // words like classes become class when the shortened form is a singular ending with s
                if (word.EndsWith("ses", StringComparison.OrdinalIgnoreCase))
                {
                    // "classes" becomes "class" only because "class" passes the
                    // singular-ending-with-s test; otherwise only the last s is dropped below.
                    var possibleSingular = word.Substring(0, word.Length - 2);
                    if (IsASingularEndingWithS(possibleSingular))
                    {
                        return possibleSingular;
                    }
                }

                // lastly, generic remove the s at the end
                return word.Substring(0, word.Length - 1);
            }

            // neither singular nor plural, so no changes required
            return word;
        }

        /// <summary>
        /// Creates singular (s) plural friendly version of the word
        /// </summary>
        /// <param name="word">The singular form</param>
        /// <returns>word(s)</returns>
        public static string CreateSingularAndPluralWithParenthesis(string word)
        {
            // Returns an empty string instead of the input for words that cannot be processed, and
            // GetSingularPluralForms relies on this to skip them.
            if (!CanProcess(word))
            {
                return string.Empty;
            }

            // An input ending in "(s)" always fails CanProcess first because of the parentheses,
            // so this branch is never reached with a processable word.
            if (word.EndsWith("(s)", StringComparison.InvariantCultureIgnoreCase))
            {
                return word;
            }

            return word + "(s)";
        }

        /// <summary>
        /// Creates singular [s] plural friendly version of the word
        /// </summary>
        /// <param name="word">The singular form</param>
        /// <returns>word[s]</returns>
        public static string CreateSingularAndPluralWithSqrBrackets(string word)
        {
            if (!CanProcess(word))
            {
                return string.Empty;
            }

            if (word.EndsWith("[s]", StringComparison.InvariantCultureIgnoreCase)) // already has s, we just return
            {
                return word;
            }

            return word + "[s]";
        }

        /// <summary>
        /// Creates singular (es) plural friendly version of the word
        /// </summary>
        /// <param name="word">The singular form</param>
        /// <returns>word(es)</returns>
        public static string CreateSingularAndPluralWithParenthesisEs(string word)
        {
            if (!CanProcess(word))
            {
                return string.Empty;
            }

            if (word.EndsWith("(es)", StringComparison.InvariantCultureIgnoreCase))
            {
                return word;
            }

            return word + "(es)";
        }

        /// <summary>
        /// Creates singular [es] plural friendly version of the word
        /// </summary>
        /// <param name="word">The singular form</param>
        /// <returns>word[es]</returns>
        public static string CreateSingularAndPluralWithSqrBracketsEs(string word)
        {
            if (!CanProcess(word))
            {
                return string.Empty;
            }

            if (word.EndsWith("[es]", StringComparison.InvariantCultureIgnoreCase)) // already has es, we just return
            {
                return word;
            }

            return word + "[es]";
        }

        /// <summary>
        /// Return true if the pluralization algorithm can process this word.
        /// For example, pronouns can cause the standard conversion to not work
        /// or explicit com or exe names that cause all sorts of issues.
        /// </summary>
        /// <param name="word">The word to test</param>
        /// <returns>Flag whether the algorithm can work</returns>
        private static bool CanProcess(string word)
        {
            // HashSet.Contains with a null word returns false, but CorrectWordRegex.IsMatch then
            // throws on null.
            if (Pronouns.Contains(word))
            {
                return false;
            }

            // The pattern requires at least two letters, so one-letter words and anything with
            // digits, apostrophes or hyphens are rejected.
            if (!CorrectWordRegex.IsMatch(word))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Strip out the possessive forms
        /// </summary>
        /// <param name="word">The word to strip out the possessives from</param>
        /// <returns>The simplified form</returns>
        public static string RemovePossessivesAndSingularPlural(this string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return word;
            }

            // The "(s)" type suffix is removed before the possessive is stripped, so "word(s)"
            // loses its suffix first.
            word = RemoveSingularPlural(word);
            return NaturalWordHelper.RemovePossessive(word);
        }

        /// <summary>
        /// Strip out the plural (s) tacked on the end of words
        /// </summary>
        /// <param name="word">The word to strip out the possessives from</param>
        /// <returns>The simplified form</returns>
        public static string RemoveSingularPlural(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return word;
            }

            if (word.EndsWith("[s]", StringComparison.InvariantCultureIgnoreCase)
                || word.EndsWith("(s)", StringComparison.InvariantCultureIgnoreCase))
            {
                // "[s]" and "(s)" are both three characters, so "file(s)" becomes "file".
                return word.Substring(0, word.Length - 3);
            }

            if (word.EndsWith("[es]", StringComparison.InvariantCultureIgnoreCase)
                || word.EndsWith("(es)", StringComparison.InvariantCultureIgnoreCase))
            {
                // "[es]" and "(es)" are four characters, so "box(es)" becomes "box".
                return word.Substring(0, word.Length - 4);
            }

            return word;
        }

        /// <summary>
        /// Adds up to four forms of the word, for example "box(s)", "box[s]", "box(es)" and
        /// "box[es]"; nothing is added when the word cannot be processed, and a null set throws.
        /// </summary>
        public static void GetSingularPluralForms(this string singularForm, HashSet<string> singularPluralForms)
        {
            var word = CreateSingularAndPluralWithParenthesis(singularForm);
            if (!string.IsNullOrEmpty(word))
            {
                singularPluralForms.Add(word);
            }

            word = CreateSingularAndPluralWithSqrBrackets(singularForm);
            if (!string.IsNullOrEmpty(word))
            {
                singularPluralForms.Add(word);
            }

            word = CreateSingularAndPluralWithParenthesisEs(singularForm);
            if (!string.IsNullOrEmpty(word))
            {
                singularPluralForms.Add(word);
            }

            word = CreateSingularAndPluralWithSqrBracketsEs(singularForm);
            if (!string.IsNullOrEmpty(word))
            {
                singularPluralForms.Add(word);
            }
        }
    }
}
