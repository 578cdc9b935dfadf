/*
 * Provides word-level heuristics for natural language text: judging whether a string looks like a
 * real word, generating every one-edit spelling variant of a string, classifying and describing
 * how two strings differ by one edit, detecting and applying letter case, and stripping plurals,
 * possessives and trademark symbols. AllVariations fans out to the generator methods, each adding
 * into the one HashSet it is handed, so results from all edit kinds merge without duplicates.
 * TextDiffersByOneOrFewer is the single comparison engine that TextDiffersByOne,
 * LikelyADifferenceInRomanNumerals and TextDiffersHow interpret. GetStandardizedTextKey chains
 * trimming, lowercasing, RemoveTrademark and RemovePluralAndPossessive per token.
 */
namespace Symenex.NaturalLanguageProcessor
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Symenex.Common;
    
    /// <summary>
    /// The public fields tune the IsLikelyRealWord overloads per instance and can be changed by
    /// callers; every other method works only from its arguments and static data.
    /// </summary>
    public class NaturalWordHelper
    {
        /// <summary>
        /// Y counts as a vowel here, so IsLikelyRealWord accepts "rhythm", whose only vowel is y;
        /// IsConsonant treats any other letter as a consonant.
        /// </summary>
        private static readonly HashSet<char> VowelCharacters = new HashSet<char>() { 'a', 'e', 'i', 'o', 'u', 'y', 'A', 'E', 'I', 'O', 'U', 'Y' };
        /// <summary>
        /// The letters A, C, G, T and U in both cases; IsLikelyRealWord rejects a text made only of
        /// these, and IsNucleicAcid accepts it.
        /// </summary>
        private static readonly HashSet<char> GeneticCharacters = new HashSet<char>() { 'a', 'c', 'g', 't', 'u', 'A', 'C', 'G', 'T', 'U' };

        /// <summary>
        /// RemoveTrademark strips one of these four symbols when it is the final character of a
        /// text.
        /// </summary>
        public const char ServiceMarkCharacter = '℠'; // Unicode: U+2120
        public const char TrademarkCharacter = '™';     // Unicode: U+2122
        public const char RegisteredTrademarkCharacter = '®';   // Unicode: U+00AE
        public const char CopyrightCharacter = '©';     // Unicode: U+00A9

        /// <summary>
        /// Texts shorter than this (four characters or fewer at the default of 5) skip every check
        /// in IsLikelyRealWord except the empty test and are accepted.
        /// </summary>
        public int StringShorterThanThisAreLikelyWords = 5;
        /// <summary>
        /// IsLikelyRealWord compares with &gt;=, so a run that reaches this count rejects the text:
        /// at the default of 3, "ll" passes but "lll" fails.
        /// </summary>
        public int MaximumNumberOfRepeatedCharactersInARow = 3;
        /// <summary>
        /// Case-insensitive words accepted outright. Each shown entry would otherwise fail a check:
        /// "catgut" uses only nucleic-acid letters, "willless", "hindiii" and "Rossshire" hold
        /// three equal characters in a row, and "tsktsk" has no vowel.
        /// </summary>
        public HashSet<string> ValidWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "catgut",
            "hindiii",
            "Rossshire",
            "Invernessshire",
            "goddessship",
            "headmistressship",
            "willless",
            "frillless",
            "bulllike",
            "tsktsk"
        };
        /// <summary>
        /// Case-insensitive acronyms accepted outright. Entries of five or more letters with no a,
        /// e, i, o, u or y, such as "DPDCH", "RDBMS" or "dntps", would otherwise fail the vowel
        /// check; four-letter entries like "HTTP" already pass on length.
        /// </summary>
        public HashSet<string> ValidAcrynymsAndAbbreviations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "HTTP",
            "HTTPS",
            "DPDCH",
            "GMPLS",
            "DPCCH",
            "WYSIWYG",
            "PDCCH",
            "PRRSV",
            "RDBMS",
            "dntps",
            "PQQGDH",
            "xmlns",
            "LPCVD",
        };

        /// <summary>
        /// A null token counts as a likely word. Otherwise the text must pass the string overload
        /// or the token must carry the RomanNumeral category, which lets "XXXIII" pass despite its
        /// three X's in a row.
        /// </summary>
        public bool IsLikelyRealWord(IToken token)
        {
            if (token == null)
                return true;

            return IsLikelyRealWord(token.Text) || token.HasCategory("RomanNumeral");
        }

        /// <summary>
        /// True only for non-empty text whose every character is A, C, G, T or U in either case;
        /// any digit, space or other letter makes it false.
        /// </summary>
        public bool IsNucleicAcid(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                foreach (char character in text)
                {
                    if (!GeneticCharacters.Contains(character))
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies cheap shape tests to the text. After the length and whitelist shortcuts, one
        /// pass rejects at once on a run of repeated characters or on eight consonants in a row;
        /// after the pass, text with no vowel is rejected unless it ends in apostrophe-s, and so is
        /// text made only of nucleic-acid letters.
        /// </summary>
        public bool IsLikelyRealWord(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            if (text.Length < this.StringShorterThanThisAreLikelyWords || ValidWords.Contains(text) || ValidAcrynymsAndAbbreviations.Contains(text))
                return true;

            // The run, consonant-streak and nucleic-acid trackers all update in this single loop;
            // the two early returns fire as soon as a limit is crossed.
            char lastCharacter = ' ';
            int runCounter = 1;
            int vowelFreeLetterCount = 0;
            bool hasVowel = false;
            bool mightBeNucleicAcid = true;
            foreach (char character in text)
            {
                // The run counts equal consecutive characters of any kind, digits and punctuation
                // included, and compares exactly, so 'L' and 'l' start separate runs; with the
                // defaults, "10000" fails on its third '0'.
                if (lastCharacter == character)
                {
                    runCounter++;
                    if (runCounter >= this.MaximumNumberOfRepeatedCharactersInARow)
                        return false;
                }
                else
                    runCounter = 1;

                if (char.IsLetter(character))
                {
                    // One letter outside A, C, G, T and U clears the flag for the rest of the
                    // text.
                    if (mightBeNucleicAcid && !GeneticCharacters.Contains(character))
                        mightBeNucleicAcid = false;

                    // A vowel, y included, resets the consonant streak.
                    if (VowelCharacters.Contains(character))
                    {
                        hasVowel = true;

                        vowelFreeLetterCount = 0;
                    }
                    else
                    {
                        // Eight consonants in a row reject the text; in "strengths" the longest
                        // streak, "ngths", is only five.
                        vowelFreeLetterCount++;
                        if (vowelFreeLetterCount > 7)
                            return false;
                    }
                }
                else
                {
                    // A digit, hyphen or other non-letter breaks a consonant streak and rules out
                    // a pure base sequence.
                    vowelFreeLetterCount = 0;
                    mightBeNucleicAcid = false;
                }

                lastCharacter = character;
            }

            // A vowel-free text is still kept when it ends in an apostrophe plus s, as "TCP's"
            // does.
            if (!hasVowel && !EndsWithApostropheS(text))
                return false;

            // Reached only when every character was one of A, C, G, T and U: "ACGTTA" is rejected
            // here, while "catgut" escaped earlier through ValidWords.
            if (mightBeNucleicAcid)
                return false;

            return true;
        }

        /// <summary>
        /// Runs the selected generators over the same source, each adding into the shared set. A
        /// new set uses the default ordinal comparer, so variants differing only in case stay
        /// distinct. The generators never add source itself: substitutions skip the original
        /// character, swaps skip equal pairs, and insertions and removals change the length.
        /// </summary>
        public static HashSet<string> AllVariations(string source, bool vary = true, bool duplicate = true, bool insert = true, bool remove = true, bool transpose = true, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                if (vary)
                    variations = NaturalWordHelper.VaryEachCharacter(source, variations);

                if (duplicate)
                    variations = NaturalWordHelper.DuplicateEachCharacter(source, variations);

                if (insert)
                    variations = NaturalWordHelper.InsertEachCharacter(source, variations);

                if (remove)
                    variations = NaturalWordHelper.RemoveEachCharacter(source, variations);

                if (transpose)
                    variations = NaturalWordHelper.TransposeEachCharacter(source, variations);
            }
            // A null or empty source returns the set untouched, which is a new empty set when none
            // was passed.
            return variations;
        }

        /// <summary>
        /// Adds one string per adjacent pair of different characters, with that pair swapped: "abc"
        /// gives "bac" and "acb", while "aab" gives only "aba" because its equal leading pair is
        /// skipped.
        /// </summary>
        public static HashSet<string> TransposeEachCharacter(string source, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                for (int firstIndex = 0; firstIndex < source.Length - 1; firstIndex++)
                {
                    char first = source[firstIndex];
                    char second = source[firstIndex + 1];
                    if (first != second)
                    {
                        // The swap is made by two single-position replacements: second goes into
                        // firstIndex, then first into firstIndex + 1.
                        string text = StringHelper.Replace(source, firstIndex, second);
                        text = StringHelper.Replace(text, firstIndex + 1, first);
                        variations.Add(text);
                    }
                }
            }
            return variations;
        }

        /// <summary>
        /// Adds source with the character at index replaced by each char from startingReplacement
        /// to endingReplacement inclusive, except exceptThis. An empty source, an index out of
        /// range or a reversed range adds nothing; passing '\0' as exceptThis keeps every
        /// replacement, including the character already there.
        /// </summary>
        public static HashSet<string> VaryCharacter(string source, int index, char startingReplacement, char endingReplacement, char exceptThis = '\0', HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source) && index >= 0 && index < source.Length && startingReplacement <= endingReplacement)
            {
                for (char character = startingReplacement; character <= endingReplacement; character++)
                {
                    if (character != exceptThis)
                        variations.Add(StringHelper.Replace(source, index, character));
                }
            }
            return variations;
        }

        /// <summary>
        /// Substitutes each position within its own class, excluding the original character:
        /// lowercase letters range over a–z, uppercase over A–Z and digits over 0–9. "ab" yields 25
        /// + 25 = 50 strings; punctuation and other characters are never replaced.
        /// </summary>
        public static HashSet<string> VaryEachCharacter(string source, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                for (int index = 0; index < source.Length; index++)
                {
                    char character = source[index];
                    char startingReplacement = character;
                    char endingReplacement = character;
                    if (SuggestReplacements(character, ref startingReplacement, ref endingReplacement))
                        NaturalWordHelper.VaryCharacter(source, index, startingReplacement, endingReplacement, character, variations);
                }
            }
            return variations;
        }

        /// <summary>
        /// Sets the inclusive replacement range for a character and returns true; for anything that
        /// is neither a letter nor a digit it returns false and leaves both refs unchanged. A
        /// letter that is not lowercase, including one with no case at all, gets A–Z, and any
        /// char.IsDigit digit gets 0–9.
        /// </summary>
        private static bool SuggestReplacements(char character, ref char startingReplacement, ref char endingReplacement)
        {
            if (char.IsLetter(character))
            {
                if (char.IsLower(character))
                {
                    startingReplacement = 'a';
                    endingReplacement = 'z';
                }
                else
                {
                    startingReplacement = 'A';
                    endingReplacement = 'Z';
                }
                return true;
            }
            if (char.IsDigit(character))
            {
                startingReplacement = '0';
                endingReplacement = '9';
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles each letter or digit in turn: "cat" gives "ccat", "caat" and "catt"; punctuation
        /// is never doubled.
        /// </summary>
        public static HashSet<string> DuplicateEachCharacter(string source, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                for (int index = 0; index < source.Length; index++)
                {
                    char character = source[index];
                    if (char.IsLetterOrDigit(character))
                        variations.Add(StringHelper.Insert(source, index, character));
                }
            }
            return variations;
        }

        /// <summary>
        /// Drops each letter or digit in turn, keeping punctuation: "it's" gives "t's", "i's" and
        /// "it'" but not "its".
        /// </summary>
        public static HashSet<string> RemoveEachCharacter(string source, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                for (int index = 0; index < source.Length; index++)
                {
                    char character = source[index];
                    if (char.IsLetterOrDigit(character))
                        variations.Add(StringHelper.RemoveAt(source, index));
                }
            }
            return variations;
        }

        /// <summary>
        /// Inserts one extra character before each position by first doubling the character there
        /// and then varying that copy across a range chosen from it, with nothing excluded. Before
        /// a digit only digits are tried, before an uppercase letter A–Z, before anything else a–z.
        /// Positions run from 0 to Length - 1, so nothing is appended after the last character. For
        /// "ab", index 0 gives "aab" to "zab" and index 1 gives "aab" to "azb", and the set keeps
        /// one "aab".
        /// </summary>
        public static HashSet<string> InsertEachCharacter(string source, HashSet<string> variations = null)
        {
            variations = variations ?? new HashSet<string>();
            if (!string.IsNullOrEmpty(source))
            {
                for (int index = 0; index < source.Length; index++)
                {
                    char character = source[index];

                    string fromCharacter = StringHelper.Insert(source, index, character);

                    char startingReplacement = 'a';
                    char endingReplacement = 'z';
                    // The return value is ignored: when SuggestReplacements returns false, the a–z
                    // defaults set just above stay in place.
                    SuggestReplacements(character, ref startingReplacement, ref endingReplacement);
                    VaryCharacter(fromCharacter, index, startingReplacement, endingReplacement, '\0', variations);
                }
            }
            return variations;
        }

        /// <summary>
        /// Result of TextDiffersByOneOrFewer, read from first to second: Single is one substituted
        /// character, Insertion means first holds one extra character, Deletion means second holds
        /// one extra, and Transposition is two adjacent characters swapped.
        /// </summary>
        public enum TextDifference
        {
            None,
            Single,
            Insertion,
            Deletion,
            Transposition,
            Multiple,
        }

        /// <summary>
        /// Cheap pre-filter before TextDiffersByOneOrFewer. When both strings have at least two
        /// characters, it returns false only if neither of the first two characters of one equals
        /// either of the first two of the other. A single substitution, insertion, deletion or swap
        /// always leaves one of those four pairings equal, so false rules out a one-edit match:
        /// "cat" and "dog" give false, "form" and "from" true. Null or shorter inputs give true.
        /// </summary>
        public static bool ShouldTryTextDiffersByOne(string first, string second, bool ignoreCase)
        {
            first = first ?? String.Empty;
            second = second ?? String.Empty;
            if (first.Length >= 2 && second.Length >= 2)
            {
                char firstCharacter = first[0];
                char firstNextCharacter = first[1];

                char secondCharacter = second[0];
                char secondNextCharacter = second[1];

                if (ignoreCase)
                {
                    firstCharacter = char.ToLower(firstCharacter);
                    firstNextCharacter = char.ToLower(firstNextCharacter);

                    secondCharacter = char.ToLower(secondCharacter);
                    secondNextCharacter = char.ToLower(secondNextCharacter);
                }

                if (firstCharacter != secondCharacter && firstCharacter != secondNextCharacter && firstNextCharacter != secondCharacter && firstNextCharacter != secondNextCharacter)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True for exactly one substitution, insertion, deletion or adjacent swap; false for
        /// identical text and for more than one edit.
        /// </summary>
        public static bool TextDiffersByOne(string first, string second, bool ignoreCase)
        {
            int indexOfDifference;
            TextDifference difference = TextDiffersByOneOrFewer(first, second, ignoreCase, out indexOfDifference);
            return difference != TextDifference.None && difference != TextDifference.Multiple;
        }

        /// <summary>
        /// Checks whether a one-edit difference involves only characters that are keys of
        /// SimpleConversions.RomanNumeralsAndValues. For a substitution or swap the two characters
        /// at the difference index are tested; for an insertion or deletion only the extra
        /// character is tested, by copying it into both variables. Identical strings and multiple
        /// differences give false.
        /// </summary>
        public static bool LikelyADifferenceInRomanNumerals(string original, string replacement, bool ignoreCase, bool onlyIfUppercaseRoman)
        {
            int indexOfDifference;
            TextDifference differnceType = TextDiffersByOneOrFewer(original, replacement, ignoreCase, out indexOfDifference);

            char originalChar;
            char replacementChar;
            switch (differnceType)
            {
                case TextDifference.Single:
                case TextDifference.Transposition:
                    originalChar = original[indexOfDifference];
                    replacementChar = replacement[indexOfDifference];
                    break;
                // Deletion means replacement holds the extra character at indexOfDifference: "XV"
                // to "XIV" is a Deletion at 1, so only 'I' is tested.
                case TextDifference.Deletion:
                    replacementChar = replacement[indexOfDifference];
                    originalChar = replacementChar;
                    break;
                // Insertion means original holds the extra character: "XIV" to "XV" is an
                // Insertion at 1, again testing only 'I'.
                case TextDifference.Insertion:
                    originalChar = original[indexOfDifference];
                    replacementChar = originalChar;
                    break;
                default:
                    return false;
            }

            if (SimpleConversions.RomanNumeralsAndValues.ContainsKey(originalChar) && SimpleConversions.RomanNumeralsAndValues.ContainsKey(replacementChar))
            {
                // && binds tighter than ||, so the case test applies only when
                // onlyIfUppercaseRoman is set, and then both characters must be uppercase.
                if (!onlyIfUppercaseRoman || char.IsUpper(originalChar) && char.IsUpper(replacementChar))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same description as the full overload, with its simple-difference flag discarded.
        /// </summary>
        public static string TextDiffersHow(string original, string replacement, bool ignoreCase)
        {
            bool isSimpleDifference;
            return TextDiffersHow(original, replacement, ignoreCase, out isSimpleDifference);
        }

        /// <summary>
        /// Builds a short English description of how replacement differs from original, based on
        /// TextDiffersByOneOrFewer's classification. isSimpleDifference becomes true only when one
        /// comma is inserted or removed somewhere other than the end. Any exception thrown while
        /// building the text is swallowed, and the default "Unknown differences" is returned.
        /// </summary>
        public static string TextDiffersHow(string original, string replacement, bool ignoreCase, out bool isSimpleDifference)
        {
            isSimpleDifference = false;
            string story = "Unknown differences";
            try
            {
                int indexOfDifference;
                TextDifference differnceType = TextDiffersByOneOrFewer(original, replacement, ignoreCase, out indexOfDifference);
                switch (differnceType)
                {
                    case TextDifference.None:
                        story = "No differences";
                        break;
                    case TextDifference.Single:
                        // With ignoreCase set, case-only changes compare equal and never reach
                        // this branch, so the Uppercase and Lowercase stories come only from
                        // case-sensitive calls: "a" to "A" gives "Uppercase 'a'".
                        char originalChar = original[indexOfDifference];
                        char replacementChar = replacement[indexOfDifference];
                        if (char.ToLower(originalChar) == char.ToLower(replacementChar))
                        {
                            if (char.IsLower(originalChar))
                                story = String.Format("Uppercase '{0}'", originalChar);
                            else
                                story = String.Format("Lowercase '{0}'", originalChar);
                        }
                        else
                            story = String.Format("Change {0} to {1}", Descriptive(originalChar), Descriptive(replacementChar));
                        break;
                    case TextDifference.Insertion:
                    case TextDifference.Deletion:
                        // soIndex is the character just before the difference. Its run length is
                        // counted in both strings to spot a letter that was doubled or undoubled.
                        // "ball" to "bal" is an Insertion at 3 with runs of 'l' of 2 and 1; if
                        // ToCardinal returned empty, the story would read "1 'l', not 2".
                        int soIndex = indexOfDifference - 1;
                        int originalSoMany = InARow(original, soIndex, true);
                        int replacementSoMany = InARow(replacement, soIndex, true);
                        if (originalSoMany > 0 && replacementSoMany > 0 && originalSoMany != replacementSoMany)
                        {
                            string originalInEnglish = MicroDictionaries.Shared.ToCardinal(originalSoMany);
                            if (string.IsNullOrEmpty(originalInEnglish))
                                originalInEnglish = originalSoMany.ToString();

                            string replacementInEnglish = MicroDictionaries.Shared.ToCardinal(replacementSoMany);
                            if (string.IsNullOrEmpty(replacementInEnglish))
                                replacementInEnglish = replacementSoMany.ToString();
                            else
                                replacementInEnglish = StringHelper.Replace(replacementInEnglish, 0, char.ToUpper(replacementInEnglish[0]));

                            // Singular wording when the replacement has one of the character;
                            // otherwise it is lowercased and given a trailing s, as in "2 'l's,
                            // not 1" for "bal" to "ball".
                            if (replacementSoMany == 1)
                                story = String.Format("{0} {1}, not {2}", replacementInEnglish, Descriptive(original[soIndex]), originalInEnglish);
                            else
                                story = String.Format("{0} {1}s, not {2}", replacementInEnglish, Descriptive(char.ToLower(original[soIndex])), originalInEnglish);
                        }
                        else if (differnceType == TextDifference.Deletion)
                        {
                            // Deletion: replacement holds the extra character. An index at or past
                            // original's length means it was appended, so "cat" to "cats" gives
                            // "Ends with 's'".
                            if (indexOfDifference >= original.Length)
                                story = String.Format("Ends with {0}", Descriptive(replacement[indexOfDifference]));
                            else
                            {
                                story = String.Format("Insert {0}", Descriptive(replacement[indexOfDifference]));
                                if (replacement[indexOfDifference] == ',')
                                    isSimpleDifference = true;
                            }
                        }
                        else
                        {
                            // Insertion: original holds the extra character. An index at or past
                            // replacement's length means it was at the end, so "cats" to "cat"
                            // gives "No 's' at the end".
                            if (indexOfDifference >= replacement.Length)
                                story = String.Format("No {0} at the end", Descriptive(original[indexOfDifference]));
                            else
                            {
                                story = String.Format("Remove {0}", Descriptive(original[indexOfDifference]));
                                if (original[indexOfDifference] == ',')
                                    isSimpleDifference = true;
                            }
                        }
                        break;
                    case TextDifference.Transposition:
                        // "form" to "from" gives "Flip 'or' to 'ro'".
                        story = String.Format("Flip '{0}{1}' to '{2}{3}'", original[indexOfDifference], original[indexOfDifference + 1], replacement[indexOfDifference], replacement[indexOfDifference + 1]);
                        break;
                    case TextDifference.Multiple:
                        story = "Multiple differences";
                        break;
                }
            }
            catch (Exception) { }
            return story;
        }

        /// <summary>
        /// Length of the run of equal characters containing aroundThisIndex, counted outward both
        /// ways through StringHelper.GetCharacterSafe, so "ball" around index 2 gives 2. It returns
        /// 0 when that call yields '\0' at the index itself. Each loop stops at the first
        /// non-matching read, so both rely on GetCharacterSafe returning a non-matching value
        /// outside the text.
        /// </summary>
        public static int InARow(string text, int aroundThisIndex, bool ignoreCase = false)
        {
            int number = 0;
            char character = StringHelper.GetCharacterSafe(text, aroundThisIndex, ignoreCase);
            if (character != '\0')
            {
                number++;
                for (int index = -1; StringHelper.GetCharacterSafe(text, aroundThisIndex + index, ignoreCase) == character; index--)
                {
                    number++;
                }
                for (int index = 1; StringHelper.GetCharacterSafe(text, aroundThisIndex + index, ignoreCase) == character; index++)
                {
                    number++;
                }
            }
            return number;
        }

        /// <summary>
        /// Gives a word for '\0', the space, common punctuation and straight and curly quote marks,
        /// and wraps any other character in single quotes, so 'x' reads as "'x'". With
        /// uppercaseFirstLetterOfWord the first character is capitalized; on a quoted default only
        /// the quote mark is reached, so it stays as it is.
        /// </summary>
        static string Descriptive(char character, bool uppercaseFirstLetterOfWord = false)
        {
            string value;
            switch (character)
            {
                case '\0': value = "empty"; break;
                case ' ': value = "space"; break;
                case '.': value = "period"; break;
                case ',': value = "comma"; break;
                case '-': value = "hyphen"; break;
                case ':': value = "colon"; break;
                case ';': value = "semicolon"; break;
                case '"': value = "quote"; break;
                case '\'': value = "apostrophe"; break;
                case '`': value = "grave accent"; break;
                case '“': value = "left curly quote"; break;
                case '”': value = "right curly quote"; break;
                case '‘': value = "left curly single quote"; break;
                case '’': value = "curly apostrophe"; break;
                default: value = String.Format("'{0}'", character); break;
            }
            if (uppercaseFirstLetterOfWord && !String.IsNullOrEmpty(value))
                value = StringHelper.Replace(value, 0, char.ToUpper(value[0]));

            return value;
        }

        /// <summary>
        /// Walks both strings in step, reading '\0' past either end, and at the first mismatch uses
        /// up to two characters of look-ahead to decide which single edit explains it. Each edit
        /// kind moves the two indexes so the strings realign after it; any later mismatch returns
        /// Multiple at once. indexOfFirstDifference is the position in first where the mismatch was
        /// found and stays 0 when there is none. Null inputs count as empty, so two nulls give
        /// None.
        /// </summary>
        public static TextDifference TextDiffersByOneOrFewer(string first, string second, bool ignoreCase, out int indexOfFirstDifference)
        {
            first = first ?? String.Empty;
            second = second ?? String.Empty;
            indexOfFirstDifference = 0;
            int firstIndex = 0;
            int secondIndex = 0;
            TextDifference foundDifference = TextDifference.None;
            for (; ; )
            {
                char firstCharacter;
                char secondCharacter;
                // The loop ends only when both strings are used up; the shorter one reads as '\0'
                // meanwhile, so an extra trailing character shows up as a mismatch.
                if (firstIndex < first.Length)
                {
                    firstCharacter = first[firstIndex];
                    secondCharacter = secondIndex < second.Length ? second[secondIndex] : '\0';
                }
                else if (secondIndex < second.Length)
                {
                    firstCharacter = '\0';
                    secondCharacter = second[secondIndex];
                }
                else
                    break;

                // Lowercasing happens only on a mismatch, and the look-ahead reads honour the same
                // flag, so every comparison follows ignoreCase.
                if (ignoreCase && firstCharacter != secondCharacter)
                {
                    firstCharacter = char.ToLower(firstCharacter);
                    secondCharacter = char.ToLower(secondCharacter);
                }

                if (firstCharacter != secondCharacter)
                {
                    if (foundDifference == TextDifference.None)
                    {
                        indexOfFirstDifference = firstIndex;
                        char nextFirst = GetCharacterEndOfStringCheck(first, firstIndex + 1, ignoreCase);
                        char nextSecond = GetCharacterEndOfStringCheck(second, secondIndex + 1, ignoreCase);

                        // Swap test: "form" against "from" mismatches at 1 with 'o' against 'r',
                        // and each character equals the other string's next one. Both indexes then
                        // advance twice in total, past the swapped pair.
                        if (firstCharacter == nextSecond && nextFirst == secondCharacter)
                            foundDifference = TextDifference.Transposition;
                        else
                        {
                            char next2First = GetCharacterEndOfStringCheck(first, firstIndex + 2, ignoreCase);
                            char next2Second = GetCharacterEndOfStringCheck(second, secondIndex + 2, ignoreCase);
                            // Substitution test: the next two characters agree in both strings.
                            // "cat" against "cab" mismatches at 2 and reads '\0' beyond both ends,
                            // so it is a Single; when the mismatch is against an end marker, the
                            // longer string's trailing extra character becomes a Deletion or
                            // Insertion instead, as in "cat" against "cats".
                            if (nextFirst == nextSecond && next2First == next2Second)
                            {
                                // With the two later increments this skips three positions: the
                                // changed one and the two already compared by the look-ahead.
                                firstIndex++;
                                secondIndex++;

                                if (firstCharacter == '\0')
                                    foundDifference = TextDifference.Deletion;
                                else if (secondCharacter == '\0')
                                    foundDifference = TextDifference.Insertion;
                                else
                                    foundDifference = TextDifference.Single;
                            }
                            else if (nextFirst == secondCharacter && next2First == nextSecond)
                            {
                                // First holds an extra character. Holding secondIndex back by one
                                // makes first advance two positions and second one, so "caat"
                                // against "cat" mismatches at 2 and both then resume after the 't'
                                // already matched by the look-ahead.
                                secondIndex--;
                                foundDifference = TextDifference.Insertion;
                            }
                            else if (firstCharacter == nextSecond && nextFirst == next2Second)
                            {
                                // Second holds an extra character, the mirror case: holding
                                // firstIndex back lets second step over it, as in "cat" against
                                // "caat".
                                firstIndex--;
                                foundDifference = TextDifference.Deletion;
                            }
                            else
                                return TextDifference.Multiple;
                        }

                        firstIndex++;
                        secondIndex++;
                    }
                    else
                        return TextDifference.Multiple;
                }

                firstIndex++;
                secondIndex++;
            }

            return foundDifference;
        }

        /// <summary>
        /// Look-ahead read that returns '\0' past the end, matching how the main loop pads the
        /// shorter string, and lowercases when asked.
        /// </summary>
        private static char GetCharacterEndOfStringCheck(string source, int index, bool toLower)
        {
            if (index >= source.Length)
                return '\0';

            if (!toLower)
                return source[index];

            return char.ToLower(source[index]);
        }

        /// <summary>
        /// Defaults to a case-insensitive ordinal comparer, so "Cat" and "cat" share one entry and
        /// whichever came first is kept.
        /// </summary>
        public static Dictionary<int, HashSet<string>> OrganizeByLength(IEnumerable<string> text)
        {
            return OrganizeByLength(text, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Groups strings into sets keyed by length, each set using the given comparer. A null item
        /// is stored as the empty string under key 0, and a null list gives an empty dictionary.
        /// </summary>
        public static Dictionary<int, HashSet<string>> OrganizeByLength(IEnumerable<string> textList, StringComparer comparer)
        {
            Dictionary<int, HashSet<string>> organized = new Dictionary<int, HashSet<string>>();
            if (textList != null)
            {
                foreach (string item in textList)
                {
                    string text = item ?? string.Empty;
                    int length = text.Length;
                    HashSet<string> textListForLength;
                    if (!organized.TryGetValue(length, out textListForLength))
                    {
                        textListForLength = new HashSet<string>(comparer);
                        organized.Add(length, textListForLength);
                    }
                    textListForLength.Add(text);
                }
            }
            return organized;
        }

        /// <summary>
        /// Only the first character is tested; null or empty gives false.
        /// </summary>
        public static bool StartsWithCapitalLetter(string source)
        {
            return !string.IsNullOrEmpty(source) && char.IsUpper(source[0]);
        }

        /// <summary>
        /// Classifies letter case by counting uppercase and lowercase characters and stops once the
        /// pattern is settled, returning "Capitalized", "Uppercase", "Lowercase", "MixedCase", or
        /// the empty string when no cased letter is seen. Digits and other caseless characters end
        /// the scan when stopOnFirstNonLetterOrDigit is true and are skipped otherwise.
        /// "Hello-World" is "Capitalized" by default but "MixedCase" with false, because the scan
        /// then reaches 'W' after lowercase letters.
        /// </summary>
        public static string Case(string source, bool stopOnFirstNonLetterOrDigit = true)
        {
            if (!string.IsNullOrEmpty(source))
            {
                bool startsWithUppercase = false;
                int countUppercase = 0;
                int countLowercase = 0;
                foreach (char character in source)
                {
                    // An uppercase letter after any lowercase one settles MixedCase and ends the
                    // scan; uppercase letters before any lowercase one keep startsWithUppercase
                    // set.
                    if (char.IsUpper(character))
                    {
                        countUppercase++;
                        if (countLowercase > 0)
                            break;
                        else
                            startsWithUppercase = true;
                    }
                    else if (char.IsLower(character))
                    {
                        // A lowercase letter after two or more leading capitals, as in "ABc",
                        // settles MixedCase.
                        countLowercase++;
                        if (countUppercase > 0)
                        {
                            if (startsWithUppercase)
                            {
                                if (countUppercase > 1)
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    else if (stopOnFirstNonLetterOrDigit)
                        break;
                }

                // Only one leading capital followed by lowercase counts as Capitalized: "aB" and
                // "ABc" both give MixedCase, and "X1" gives Uppercase because the digit stops the
                // scan by default.
                if (countUppercase > 0)
                {
                    if (countLowercase > 0)
                    {
                        if (startsWithUppercase && countUppercase == 1)
                            return "Capitalized";
                        return "MixedCase";
                    }
                    else
                        return "Uppercase";
                }
                else if (countLowercase > 0)
                    return "Lowercase";
            }
            return string.Empty;
        }

        /// <summary>
        /// Recases textToChange to the category of originalText; a MixedCase original, or one with
        /// no cased letters, leaves it unchanged because ToCase has no branch for those.
        /// </summary>
        public static string MatchCase(string textToChange, string originalText)
        {
            return ToCase(textToChange, Case(originalText), null);
        }

        /// <summary>
        /// Applies a category string from Case using the current culture. Capitalized lowercases
        /// the whole text and then uppercases its first character, so "hELLO" becomes "Hello",
        /// unless checkForMixedCase is "MixedCase", which leaves the text alone. Null becomes the
        /// empty string, and any other category changes nothing.
        /// </summary>
        public static string ToCase(string text, string wordCase, string checkForMixedCase = null)
        {
            text = text ?? string.Empty;
            if (!String.IsNullOrEmpty(text))
            {
                switch (wordCase)
                {
                    case "Uppercase":
                        text = text.ToUpper(CultureInfo.CurrentCulture);
                        break;
                    case "Lowercase":
                        text = text.ToLower(CultureInfo.CurrentCulture);
                        break;
                    case "Capitalized":
                        if (checkForMixedCase != "MixedCase")
                        {
                            text = text.ToLower(CultureInfo.CurrentCulture);
                            text = StringHelper.Replace(text, 0, char.ToUpper(text[0]));
                        }
                        break;
                }
            }
            return text;
        }

        /// <summary>
        /// Two categories match when equal, or when exactly one is Capitalized and the other
        /// Lowercase, in either order; ("Capitalized", "Uppercase") is false.
        /// </summary>
        public static bool IsSameCaseAllowCapitializedToMatchLower(string tokenCategory, string tokenCategory2)
        {
            if (tokenCategory != tokenCategory2)
            {
                if (tokenCategory == "Capitalized")
                    tokenCategory = "Lowercase";
                else if (tokenCategory2 == "Capitalized")
                    tokenCategory2 = "Lowercase";
                return tokenCategory == tokenCategory2;
            }
            return true;
        }

        /// <summary>
        /// Like the method above, but only the first argument may be Capitalized to match a
        /// Lowercase second; ("Lowercase", "Capitalized") is false.
        /// </summary>
        public static bool IsSameCaseAllowFirstCapitializedToMatchLower(string tokenCategory, string tokenCategory2)
        {
            if (tokenCategory != tokenCategory2)
            {
                if (tokenCategory == "Capitalized")
                    tokenCategory = "Lowercase";
                return tokenCategory == tokenCategory2;
            }
            return true;
        }

        public static bool IsVowel(char character)
        {
            return VowelCharacters.Contains(character);
        }

        /// <summary>
        /// Any letter outside the vowel set counts, so accented vowels and letters of other scripts
        /// are consonants here.
        /// </summary>
        public static bool IsConsonant(char character)
        {
            return char.IsLetter(character) && !IsVowel(character);
        }

        /// <summary>
        /// Reduces a word to a singular, non-possessive form by rules on its ending. A trailing
        /// period is set aside and restored; an apostrophe-s or a trailing apostrophe is dropped;
        /// an IrregularPlurals entry wins when present and takes the input's case pattern through
        /// MatchCase; otherwise, for texts longer than three characters, the last letters select a
        /// rule. Null or empty input gives the empty string.
        /// </summary>
        public static string RemovePluralAndPossessive(string text)
        {
            if (string.IsNullOrEmpty(text))
                text = string.Empty;
            else
            {
                int length = text.Length;
                // length keeps counting the period after it is cut off; the length >= 3 gate below
                // uses this count.
                bool hadPeriod = text[length - 1] == '.';
                if (hadPeriod)
                    text = text.SubstringSafe(0, length - 1);

                if (length >= 3)
                {
                    if (NaturalWordHelper.EndsWithApostropheS(text))
                        text = text.ReplaceEnding(2);
                    else if (StringHelper.IsApostrophe(text.GetCharacterSafe(length - 1)))
                        text = text.ReplaceEnding(1);

                    MicroDictionaries shared = MicroDictionaries.Shared;
                    string changeTo;
                    // The lookup uses the text after apostrophe removal with its case intact;
                    // whether case matters depends on the comparer IrregularPlurals was built
                    // with.
                    if (shared.IrregularPlurals.TryGetValue(text, out changeTo))
                        text = NaturalWordHelper.MatchCase(changeTo, text);
                    else
                    {
                        length = text.Length;
                        // Texts of three characters or fewer not found in IrregularPlurals keep
                        // their ending, so "bus" and "gas" stay as they are.
                        if (length > 3)
                        {
                            char lastChar = char.ToLower(text.GetCharacterSafe(length - 1));
                            switch (lastChar)
                            {
                                // Plural -s rules. By default only the final s goes ("cats" to
                                // "cat", "cakes" to "cake"), and words ending in "ss" are left
                                // alone. "ies" becomes "y" ("ponies" to "pony"), "xes" and "shes"
                                // lose "es" ("boxes" to "box", "wishes" to "wish"), "ses" loses
                                // "es" only for a listed singular or an "ss" stem, and "ves"
                                // becomes "f" only when a 5, 6, 7 or 10 character prefix is an
                                // IrregularPlurals key.
                                case 's':
                                    bool doCommonSEnding = true;
                                    char penultimate = char.ToLower(text.GetCharacterSafe(length - 2));
                                    if (penultimate == 'e')
                                    {
                                        char antepenultimate = char.ToLower(text.GetCharacterSafe(length - 3));
                                        switch (antepenultimate)
                                        {
                                            case 'i': text = text.ReplaceEnding(3, "y"); doCommonSEnding = false; break;
                                            case 'v':
                                                // When no prefix is a key, doCommonSEnding stays
                                                // true and only the s goes, leaving a "ve" ending.
                                                string dropThisRest5 = text.SubstringSafe(0, 5);
                                                string dropThisRest6 = text.SubstringSafe(0, 6);
                                                string dropThisRest7 = text.SubstringSafe(0, 7);
                                                string dropThisRest10 = text.SubstringSafe(0, 10);
                                                if (shared.IrregularPlurals.ContainsKey(dropThisRest5) ||
                                                    shared.IrregularPlurals.ContainsKey(dropThisRest6) ||
                                                    shared.IrregularPlurals.ContainsKey(dropThisRest7) ||
                                                    shared.IrregularPlurals.ContainsKey(dropThisRest10))
                                                {
                                                    text = text.ReplaceEnding(3, "f"); doCommonSEnding = false;
                                                }
                                                break;
                                            case 's':
                                                // sc is the word without "es": "classes" gives
                                                // "class", which ends in "ss" and is kept, while
                                                // "cases" gives "cas" and falls back to dropping
                                                // only the s, giving "case".
                                                string sc = text.SubstringSafe(0, text.Length - 2);
                                                if (IsASingularEndingWithS(sc, shared.SingularNounsEndingWithS))
                                                {
                                                    text = sc; doCommonSEnding = false;
                                                }
                                                else
                                                    doCommonSEnding = true;
                                                break;
                                            case 'x': text = text.ReplaceEnding(2); doCommonSEnding = false; break;
                                            // Only "shes" loses "es"; any other "hes" ending falls
                                            // through to the common rule and loses just the s.
                                            case 'h':
                                                if (char.ToLower(text.GetCharacterSafe(length - 4)) == 's')
                                                {
                                                    text = text.ReplaceEnding(2); doCommonSEnding = false;
                                                }
                                                break;
                                        }
                                    }
                                    else if (penultimate == 's')
                                        doCommonSEnding = false;

                                    if (doCommonSEnding)
                                        text = text.ReplaceEnding(1);
                                    break;
                                // Any longer text ending in i that IrregularPlurals does not cover
                                // gets "us" in place of the i, as with "cacti" to "cactus".
                                case 'i':
                                    text = text.ReplaceEnding(1, "us");
                                    break;
                                // Optional-plural markers in parentheses are cut off, so "file(s)"
                                // becomes "file". Matching is done on a lowercased copy, so
                                // "FILE(S)" is trimmed too.
                                case ')':
                                    string lowercase = text.ToLower();
                                    if (lowercase.EndsWith("(s)") || lowercase.EndsWith("(S)"))
                                        text = text.ReplaceEnding(3);
                                    else if (lowercase.EndsWith("(es)") || lowercase.EndsWith("(ES)"))
                                        text = text.ReplaceEnding(4);
                                    else if (lowercase.EndsWith("(ies)") || lowercase.EndsWith("(IES)"))
                                        text = text.ReplaceEnding(5);
                                    else if (lowercase.EndsWith("(ves)") || lowercase.EndsWith("(VES)"))
                                        text = text.ReplaceEnding(5);
                                    break;
                                // The same markers written in square brackets, such as "file[s]".
                                case ']':
                                    string lowercaseText = text.ToLower();
                                    if (lowercaseText.EndsWith("[s]") || lowercaseText.EndsWith("[S]"))
                                        text = text.ReplaceEnding(3);
                                    else if (lowercaseText.EndsWith("[es]") || lowercaseText.EndsWith("[ES]"))
                                        text = text.ReplaceEnding(4);
                                    else if (lowercaseText.EndsWith("[ies]") || lowercaseText.EndsWith("[IES]"))
                                        text = text.ReplaceEnding(5);
                                    else if (lowercaseText.EndsWith("[ves]") || lowercaseText.EndsWith("[VES]"))
                                        text = text.ReplaceEnding(5);
                                    break;
                            }
                        }
                    }
                }

                // The period set aside at the start is put back after every rule above has run.
                if (hadPeriod)
                    text += ".";
            }
            return text;
        }

        /// <summary>
        /// Set membership uses the set's own comparer, while the "ss" test ignores case.
        /// </summary>
        static bool IsASingularEndingWithS(string word, HashSet<string> singularNounsEndingWithS)
        {
            return singularNounsEndingWithS.Contains(word) || word.EndsWith("ss", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Counts each character StringHelper.IsApostrophe accepts; null or empty gives 0.
        /// </summary>
        public static int CountPossibleApostrophes(string text)
        {
            int count = 0;
            if (!string.IsNullOrEmpty(text))
            {
                foreach (char character in text)
                {
                    if (StringHelper.IsApostrophe(character))
                        count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Strips a possessive ending: form 2 drops two characters ("dog's" to "dog"), form 1 drops
        /// one ("dogs'" to "dogs"). A nonzero alreadyKnowTheForm skips detection and is applied as
        /// given; other values leave the text unchanged, and null text with form 0 comes back null.
        /// </summary>
        public static string RemovePossessive(string text, int alreadyKnowTheForm = 0)
        {
            if (alreadyKnowTheForm == 0)
                alreadyKnowTheForm = GetFormOfPossessive(text);

            if (alreadyKnowTheForm == 2)
                text = text.SubstringSafe(0, text.Length - 2);
            else if (alreadyKnowTheForm == 1)
                text = text.SubstringSafe(0, text.Length - 1);
            return text;
        }

        /// <returns>
        /// 0: not a possessive
        /// 1: possessive ending with an apostrophe after s
        /// 2: possessive ending with apostrophe s
        /// </returns>
        public static int GetFormOfPossessive(string text)
        {
            // Text must be longer than two characters. When the text opens with the same
            // apostrophe mark, or with a left curly single quote where the mark is curly, it is
            // taken as quoted and gives 0: "dogs'" gives 1 but "'dogs'" gives 0, and "'cat's"
            // gives 0.
            if (text != null)
            {
                int length = text.Length;
                if (length > 2)
                {
                    char last = text[length - 1];
                    if (last == 's' || last == 'S')
                    {
                        char penultimate = text[length - 2];
                        if (penultimate == '\'')
                        {
                            if (text[0] != penultimate)
                                return 2;
                        }
                        else if (penultimate == '’')
                        {
                            char first = text[0];
                            if (first != penultimate && first != '‘')
                                return 2;
                        }
                    }
                    else if (last == '\'')
                    {
                        char penultimate = text[length - 2];
                        if ((penultimate == 's' || penultimate == 'S') && text[0] != last)
                            return 1;
                    }
                    else if (last == '’')
                    {
                        char penultimate = text[length - 2];
                        if (penultimate == 's' || penultimate == 'S')
                        {
                            char first = text[0];
                            if (first != last && first != '‘')
                                return 1;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike GetFormOfPossessive, any mark StringHelper.IsApostrophe accepts counts, and the
        /// opening character is ignored, so "'s" alone is true.
        /// </summary>
        public static bool EndsWithApostropheS(string text)
        {
            if (text != null)
            {
                int length = text.Length;
                if (length >= 2)
                {
                    char last = text[length - 1];
                    if (last == 's' || last == 'S')
                        return StringHelper.IsApostrophe(text[length - 2]);
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the endings of two related words and names the variation: Tense for same-length
        /// -ed/-es pairs or a stem plus "ed", Possessive for a stem plus apostrophe-s or "dogs"
        /// against "dog's", Plural for a stem plus anything ending in s, and None otherwise. A
        /// period ending both words is removed first.
        /// </summary>
        public static NaturalWordVariation IsEndingANaturalWordVariation(string first, string second)
        {
            if (first.Length >= 2 && second.Length >= 2)
            {
                if (first.EndsWith(".") && second.EndsWith("."))
                {
                    first = first.SubstringSafe(0, first.Length - 1);
                    second = second.SubstringSafe(0, second.Length - 1);
                }

                string smaller;
                string bigger;
                // When the lengths are equal, first becomes bigger.
                if (first.Length < second.Length)
                {
                    smaller = first;
                    bigger = second;
                }
                else
                {
                    smaller = second;
                    bigger = first;
                }

                char biggerPenultimate = bigger.Length >= 2 ? char.ToLower(bigger[bigger.Length - 2]) : '\0';
                char biggerLast = char.ToLower(bigger[bigger.Length - 1]);
                char smallerLast = char.ToLower(smaller[smaller.Length - 1]);

                // Same length: "saved" and "saves" give Tense. Only bigger's last two characters
                // and smaller's last one are checked.
                if (bigger.Length == smaller.Length)
                {
                    if (smallerLast != biggerLast && biggerPenultimate == 'e' && ((biggerLast == 'd' && smallerLast == 's') || (biggerLast == 's' && smallerLast == 'd')))
                        return NaturalWordVariation.Tense;
                }
                else
                {
                    // The prefix test ignores case under the current culture. Order matters: "dog"
                    // and "dog's" returns Possessive before the s rule could call it Plural; "dog"
                    // and "dogs" is Plural; "walk" and "walked" is Tense.
                    if (bigger.StartsWith(smaller, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (bigger.Length - smaller.Length == 2 && EndsWithApostropheS(bigger))
                            return NaturalWordVariation.Possessive;

                        if (biggerLast == 's')
                            return NaturalWordVariation.Plural;

                        if (biggerPenultimate == 'e' && biggerLast == 'd')
                            return NaturalWordVariation.Tense;
                    }

                    // Catches "dogs" against "dog's", where the prefix test fails at the
                    // apostrophe: both end in s, and the bigger has an apostrophe before its s and
                    // is one character longer.
                    if (biggerLast == smallerLast)
                    {
                        if ((biggerLast == 's' || biggerLast == 'S') && StringHelper.IsApostrophe(biggerPenultimate) && bigger.Length - smaller.Length == 1 && smaller.Length > 1 && !StringHelper.IsApostrophe(smaller[smaller.Length - 1]))
                            return NaturalWordVariation.Possessive;
                    }
                }
            }
            return NaturalWordVariation.None;
        }

        /// <summary>
        /// Whole-text match against "the", "a" and "an"; the default comparison ignores case.
        /// </summary>
        public static bool IsAnArticle(string text, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            return !string.IsNullOrEmpty(text) && (string.Equals(text, "the", comparison) || string.Equals(text, "a", comparison) || string.Equals(text, "an", comparison));
        }

        /// <summary>
        /// Null or empty gives false and a single character true. With ignoreCase, a first
        /// character that has distinct upper and lower forms lets either form match, so "aAa" is
        /// true; a caseless first character falls through to the exact comparison, as with "---".
        /// </summary>
        public static bool IsAllTheSameCharacter(string text, bool ignoreCase = false)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Length == 1)
                    return true;

                char first = text[0];
                if (ignoreCase)
                {
                    char firstLower = char.ToLower(first);
                    char firstUpper = char.ToUpper(first);
                    if (firstLower != firstUpper || firstLower != first || firstUpper != first)
                    {
                        foreach (char singleChar in text)
                        {
                            if (singleChar != first && singleChar != firstLower && singleChar != firstUpper)
                                return false;
                        }
                        return true;
                    }
                }

                foreach (char singleChar in text)
                {
                    if (singleChar != first)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one category per non-null token in the Word category, in token order; other tokens
        /// add nothing, so list positions do not line up with token positions.
        /// </summary>
        public static List<string> GetCases(IEnumerable<IToken> tokens)
        {
            List<string> cases = new List<string>();
            if (tokens != null)
            {
                foreach (IToken token in tokens)
                {
                    if (token != null && token.HasCategory("Word"))
                        cases.Add(NaturalWordHelper.Case(token.Text));
                }
            }
            return cases;
        }

        /// <summary>
        /// Clears a supplied builder, then lets each phrase append to it in turn, so all phrase
        /// keys end up in one string, with a space only where a phrase's first token has whitespace
        /// before it. A null result or no text sources gives the empty string.
        /// </summary>
        public static string GetStandardizedTextKey(ITokenResult result, StringBuilder builder = null)
        {
            if (result != null && result.TextSources != null && result.TextSources.Count > 0)
            {
                if (builder == null)
                    builder = new StringBuilder();
                else
                    builder.Clear();

                foreach (ITokenResultPhrase phrase in result.TextSources)
                    GetStandardizedTextKey(phrase, builder);

                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Passes the builder through without clearing it, which the ITokenResult overload needs to
        /// join phrases; a direct caller reusing a builder keeps its old content at the front.
        /// </summary>
        public static string GetStandardizedTextKey(ITokenResultPhrase phrase, StringBuilder builder = null)
        {
            if (phrase != null)
                return GetStandardizedTextKey(phrase.Tokens, builder);
            return string.Empty;
        }

        /// <summary>
        /// Builds a normalized key: each token is trimmed, lowercased, stripped of a trailing
        /// trademark symbol and of plural and possessive endings, then appended, with one space
        /// where the token had whitespace before it and the builder already holds text. Tokens that
        /// end up empty are dropped. A supplied builder is appended to, not cleared.
        /// </summary>
        public static string GetStandardizedTextKey(List<IToken> tokens, StringBuilder builder = null)
        {
            if (tokens != null && tokens.Count > 0)
            {
                if (builder == null)
                    builder = new StringBuilder();

                for (int index = 0; index < tokens.Count; index++)
                {
                    IToken currentToken = tokens[index];
                    if (currentToken != null)
                    {
                        string text = currentToken.Text;
                        // At least three tokens must follow so that index + 3 stays in range for
                        // the bracket check.
                        if (tokens.Count - index - 1 >= 3)
                        {
                            IToken possibleWrap = tokens[index + 1];
                            if (possibleWrap != null)
                            {
                                // A token followed by "(" or "[", one inner token and the matching
                                // closer, with no whitespace before the inner token or the closer,
                                // is glued into one text and the three extra tokens are skipped;
                                // whitespace before the opening bracket is not checked. "file",
                                // "(", "s", ")" becomes "file(s)", which RemovePluralAndPossessive
                                // can then cut to "file".
                                if (possibleWrap.Text == "(" || possibleWrap.Text == "[")
                                {
                                    IToken center = tokens[index + 2];
                                    if (center != null && !center.HasWhiteSpaceBefore)
                                    {
                                        IToken end = tokens[index + 3];
                                        if (end != null && !end.HasWhiteSpaceBefore && ((possibleWrap.Text == "(" && end.Text == ")") || (possibleWrap.Text == "[" && end.Text == "]")))
                                        {
                                            text += possibleWrap.Text + center.Text + end.Text;
                                            index += 3;
                                        }
                                    }
                                }
                            }
                        }

                        text = text.TrimSafe();
                        // RemoveTrademark runs before the plural rules so a trailing symbol does
                        // not hide the s, as in "widgets™" giving "widget".
                        text = text.ToLower();
                        text = NaturalWordHelper.RemoveTrademark(text, true);
                        text = NaturalWordHelper.RemovePluralAndPossessive(text);

                        if (!String.IsNullOrEmpty(text))
                        {
                            // builder.Length is checked so the first appended text never gets a
                            // leading space.
                            if (currentToken.HasWhiteSpaceBefore && builder.Length > 0)
                                builder.Append(" ");
                            builder.Append(text);
                        }
                    }
                }

                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Only the final character is examined and at most one symbol is removed: "Widget ™"
        /// becomes "Widget" with trimming or "Widget " without, while "™Widget" is unchanged. Null
        /// or empty gives the empty string.
        /// </summary>
        public static string RemoveTrademark(string text, bool trimEndIfChanged = true)
        {
            if (!string.IsNullOrEmpty(text))
            {
                char lastChar = text[text.Length - 1];
                switch (lastChar)
                {
                    case ServiceMarkCharacter:
                    case TrademarkCharacter:
                    case RegisteredTrademarkCharacter:
                    case CopyrightCharacter:
                        text = text.Substring(0, text.Length - 1);
                        if (trimEndIfChanged)
                            text = text.TrimEnd();
                        break;
                }
                return text;
            }
            return string.Empty;
        }
    }
}
