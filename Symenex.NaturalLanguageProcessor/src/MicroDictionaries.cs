/*
 * Loads word lists, patterns and lookup tables from tab-delimited files in one dictionaries folder
 * and hands them out as typed collections. One process-wide instance sits behind Shared, and
 * InitializeShared rebuilds it when a .tsv file in the folder is newer than the date the instance
 * recorded. The constructor reads a few files at once and derives reverse tables for days, months,
 * ordinals, cardinals, company endings and the first words of state names. Nearly every other
 * collection is a lazy property: under one per-instance lock it creates its backing field and
 * fills it through ParallelDictionaryReader, which picks a parser from the destination's runtime
 * type. Localized word sets are cached per set of languages, and the language comes from a thread
 * data slot.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor.Locations;
using Symenex.NaturalLanguageProcessor.Locations.AUS;
using Symenex.NaturalLanguageProcessor.Locations.US;


namespace Symenex.NaturalLanguageProcessor
{
    // ReSharper disable CommentTypo
    public class MicroDictionaries
    {
        #region Static

        #region Private/Internal Fields

        /// <summary>
        /// Backs Shared. It stays null until the first Shared read or InitializeShared call, goes
        /// back to null through ClearSharedDictionaries, and is replaced by a new instance when
        /// InitializeShared decides to reload. FixOrDefaultDictionariesPath also reads it, so a
        /// null path passed to any static entry point resolves to the folder this instance was
        /// built from before it falls back to the application setting.
        /// </summary>
        private static MicroDictionaries _shared;
        /// <summary>
        /// Guards the check-and-build sequence in InitializeShared, so two threads that find
        /// _shared null at the same moment build only one instance. The lazy collection loads
        /// inside an instance take that instance's _dictionaryLock instead, not this one.
        /// </summary>
        private static readonly object LockForStaticSharedDictionaries = new object();

        #endregion Private/Internal Fields

        #region Internal Properties

        /// <summary>
        ///   Gets the shared MicroDictionary object.
        /// </summary>
        public static MicroDictionaries Shared
        {
            // Reads _shared without taking the lock. InitializeShared repeats the null test under
            // LockForStaticSharedDictionaries, so a race here at worst sends a second thread into
            // InitializeShared, where it finds the instance already built. This getter never
            // compares file dates, so changed files on disk are picked up only when a caller
            // invokes InitializeShared itself.
            get
            {
                if (_shared == null)
                {
                    // With every default, InitializeShared sees _shared still null under its lock,
                    // forces a build and resolves the folder from the application setting, because
                    // no earlier instance exists to supply a path.
                    InitializeShared();
                }

                return _shared;
            }
        }

        /// <summary>
        /// Holds the rules deserialized from the governor rules file. It is static and every
        /// MicroDictionaries constructor assigns it again through ParallelDictionaryReader, so
        /// building any instance, not only the shared one, replaces the rules all callers see. It
        /// is null before the first instance is built and also after a load whose JSON does not
        /// produce a GovernorRules object.
        /// </summary>
        public static GovernorRules GovernorRules { get; private set; }

        #region Summary

        /// <summary>
        /// Returns the newest modification date that PathAndFileHelper reports for *.tsv files
        /// directly inside the dictionaries folder, with subfolders excluded. The constructor
        /// stores this value and InitializeShared compares it with a fresh call, so a change to a
        /// file outside that pattern, or to a file in a language subfolder read by
        /// LoadLocalizedHashSet, never triggers a reload.
        /// </summary>
        private static DateTime MostRecentDate(string dictionariesFolderPath = null)
        {
            // A null or empty argument resolves to the shared instance's folder or to the setting,
            // so the date comes from the same folder the current shared data was read from.
            dictionariesFolderPath = FixOrDefaultDictionariesPath(dictionariesFolderPath);

            var date = PathAndFileHelper.MostRecentDate(dictionariesFolderPath, "*.tsv", SearchOption.TopDirectoryOnly);

            return date;
        }

        #endregion Summary

        /// <summary>
        ///   The path to the dictionaries is often stashed in the application setting DictionariesPath. In a library this would not be
        ///   the convention be for the calling application to determine where the dictionaries
        ///   are. However, to make this easly testable, the application setting path will be
        ///   called to use, when no path is specified.
        /// </summary>
        public static string DictionariesPath => PathAndFileHelper.FixPath(Properties.Settings.Default.DictionariesPath);

        /// <summary>
        ///   Sets the private shared dictionary to null so that it is reloaded on next access.
        /// </summary>
        public static void ClearSharedDictionaries()
        {
            // No lock is taken. Code that already holds the old instance keeps using its loaded
            // collections. The next Shared read builds a new instance, and because _shared is now
            // null its folder comes from the application setting, not from any path the cleared
            // instance was given.
            _shared = null;
        }

        #endregion Internal Properties

        #region Methods

        /// <summary>
        ///   Gets the path to the dictionary files - if the incoming dictionaries path is null or empty it gets it from the app
        ///   settings. The fix... comes from the fact it also puts a trailing slash on it if it does not have one.
        /// </summary>
        /// <param name="dictionariesFolderPath">
        ///   The dictionaries folder path - may be null, in which case that path goes unused and
        ///   it gets the local path for the application settings - or it may contain the path from the caller
        /// </param>
        /// <returns>The folder path to the dictionaries properly formatted</returns>
        private static string FixOrDefaultDictionariesPath(string dictionariesFolderPath = null)
        {
            // Precedence is an explicit path first, then the folder of the existing shared
            // instance, then the DictionariesPath setting. For example, with no argument and a
            // shared instance built from a custom folder, the custom folder is reused, which keeps
            // reloads and date checks pointed at the same folder.
            if (string.IsNullOrEmpty(dictionariesFolderPath))
            {
                // While InitializeShared builds a replacement, _shared still points at the old
                // instance, so a reload with no path inherits the old instance's folder rather
                // than the setting.
                if (_shared != null && !string.IsNullOrEmpty(_shared._dictionariesFolderPath))
                {
                    dictionariesFolderPath = _shared._dictionariesFolderPath;
                }
                else
                {
                    dictionariesFolderPath = DictionariesPath;
                }
            }
            else
            {
                // Only caller-supplied paths are logged here. The constructor logs the resolved
                // path again, so an explicit path appears twice on the console.
                Console.WriteLine("DictionariesPath (override): " + Path.GetFullPath(dictionariesFolderPath));
            }

            // The result ends in a separator. ReadDictionaryFile, Corporations and WordPhrases3
            // join file names to the folder with plain string concatenation and depend on that
            // separator, while ParallelDictionaryReader uses Path.Combine and does not.
            return PathAndFileHelper.FixPath(dictionariesFolderPath);
        }

        #region 'for debugging 3 purposes only

        /// <summary>
        /// Starts as "Not loaded" and is overwritten by each DebugDictionary call, so it reflects
        /// only the most recent file checked. Being static, it is shared by all instances and
        /// threads, and concurrent checks can overwrite each other's result.
        /// </summary>
        public static string DebugDictionaryStatus = "Not loaded";

        /// <summary>
        /// Records in DebugDictionaryStatus why a dictionary might be empty, checking in order: missing file,
        /// blank file, empty collection. Any exception while reading leaves its message there
        /// instead.
        /// </summary>
        private static void DebugDictionary(int collectionCount, string pathAndFileName)
        {
            // The missing-file test comes first, so the read below is attempted only on a path
            // that exists.
            if (!File.Exists(pathAndFileName))
            {
                DebugDictionaryStatus = "Does not exist";
                return;
            }

            try
            {
                // Reads the whole file only to test it for emptiness. A file holding only
                // whitespace or line breaks is not empty by this test and goes on to the count
                // check.
                if (string.IsNullOrEmpty(PathAndFileHelper.ReadAllText(pathAndFileName)))
                {
                    DebugDictionaryStatus = "File empty";
                    return;
                }

                // The count comes from the caller, so a file that has text but parsed into nothing
                // is reported as an empty dictionary rather than an empty file.
                if (collectionCount == 0)
                {
                    DebugDictionaryStatus = "Dictionary empty";
                    return;
                }

                DebugDictionaryStatus = "Should be good";
            }
            catch (Exception e)
            {
                // Any failure while reading, such as a locked file or a denied path, replaces the
                // status with the exception's message instead of throwing to the caller.
                DebugDictionaryStatus = e.Message;
            }
        }

        #endregion 'for debugging 3 purposes only

        /// <summary>
        /// Maps one character through a substitution table. With no table given it uses the shared
        /// Symbol-font table. A missing table or key yields either the original character or the
        /// fallback, which is '?' by default. Example: with 'x' absent,
        /// GetFontCharacterSubstitution('x') returns '?', while passing returnOriginalIfNotFound:
        /// true returns 'x'.
        /// </summary>
        public static char GetFontCharacterSubstitution(char original, bool returnOriginalIfNotFound = false, char characterToReturnIfNotFound = '?', Dictionary<char, char> subtitutions = null)
        {
            if (subtitutions == null)
            {
                // Reading Shared here can build the shared instance and, on first use, load the
                // Symbol substitution file through its lazy property.
                subtitutions = Shared.FontSymbolSubstitution;
            }

            // TryGetValue is skipped when the table is null, so a null table behaves like an empty
            // one and goes to the fallback.
            if (subtitutions == null || !subtitutions.TryGetValue(original, out var newCharacter))
            {
                // returnOriginalIfNotFound takes priority over characterToReturnIfNotFound, so the
                // fallback character is ignored whenever the flag is true.
                if (returnOriginalIfNotFound)
                {
                    return original;
                }

                return characterToReturnIfNotFound;
            }

            return newCharacter;
        }

        /// <summary>
        /// Fills destination with character pairs decoded from string pairs and returns it. A null
        /// destination is replaced by a new dictionary, so callers must use the return value rather
        /// than their own null argument. ParallelDictionaryReader calls it to turn a font
        /// substitution file into a char-to-char table.
        /// </summary>
        public static Dictionary<char, char> ConvertToCharacterDictionary(Dictionary<char, char> destination, Dictionary<string, string> hexStrings)
        {
            if (destination == null)
            {
                destination = new Dictionary<char, char>();
            }

            int value;
            int replacement;
            // A null source leaves the destination as it was, so a call with both arguments null
            // returns a new empty dictionary.
            if (hexStrings != null)
            {
                foreach (var hex in hexStrings)
                {
                    // Key and value must both parse and both be non-zero, or the pair is skipped
                    // silently. The && chain stops at the first failure, so the value is never
                    // parsed when the key fails. If the helper parses "41" as 0x41 and "61" as
                    // 0x61, the entry maps 'A' to 'a'.
                    if (SimpleConversions.TryParseHexadecimal(hex.Key, out value) && value != 0 && SimpleConversions.TryParseHexadecimal(hex.Value, out replacement) && replacement != 0)
                    {
                        // The indexer overwrites, so when two source entries decode to the same
                        // character the one enumerated last wins, and any entry already in
                        // destination for that character is replaced.
                        destination[(char)value] = (char)replacement;
                    }
                }
            }

            return destination;
        }

        /// <summary>
        /// Builds a reader bound to one destination and one file name; nothing is read until Read
        /// is called with a folder. The comparer goes to the reader, which uses it only for the
        /// destination types whose parse needs one.
        /// </summary>
        private ParallelDictionaryReader GetParallelDictionaryReader(object destination, string fileName, StringComparer comparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            return new ParallelDictionaryReader(destination, fileName, comparer) {NormalizeApostrophe = normalizeApostrophe, ReverseLineOrder = reverseLineOrder};
        }

        /// <summary>
        /// Lazily loads a string set. storageComparer sets how the set compares members; with
        /// OrdinalIgnoreCase, "Fig" and "fig" are one entry. readerComparer goes to the reader,
        /// which ignores it for plain string sets. Passing the field by ref lets this one helper
        /// initialize whichever backing field the calling property hands it.
        /// </summary>
        private HashSet<string> GetHashSetString(ref HashSet<string> storingSet, string fileName, StringComparer storageComparer = null, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            // Every lazy load of one instance shares this lock. A first access that reads a large
            // file makes first accesses to any other collection wait until it finishes. Later
            // reads of an already loaded field still take the lock but do no file work.
            lock (_dictionaryLock)
            {
                if (storingSet == null)
                {
                    // The field is assigned before the read. If Read throws, the field keeps the
                    // new, possibly partly filled set, and every later call returns that set
                    // without trying the file again.
                    storingSet = new HashSet<string>(storageComparer);
                    GetParallelDictionaryReader(storingSet, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingSet;
            }
        }

        /// <summary>
        /// Variant for sets of types other than string, such as Currency and UkLegislationAct. No
        /// storage comparer can be passed, so the set uses T's default equality to decide
        /// duplicates.
        /// </summary>
        private HashSet<T> GetHashSet<T>(ref HashSet<T> storingSet, string fileName, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            lock (_dictionaryLock)
            {
                if (storingSet == null)
                {
                    storingSet = new HashSet<T>();
                    // As in the string loader, the set exists in the field before Read runs, so a
                    // failed read leaves it in place and it is never re-read.
                    GetParallelDictionaryReader(storingSet, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingSet;
            }
        }

        /// <summary>
        /// Same pattern for lists, which keep entries in file order and keep duplicate lines,
        /// unlike the set loaders. The state legislation pattern properties use it.
        /// </summary>
        private List<T> GetList<T>(ref List<T> storingSet, string fileName, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            lock (_dictionaryLock)
            {
                if (storingSet == null)
                {
                    storingSet = new List<T>();
                    GetParallelDictionaryReader(storingSet, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingSet;
            }
        }

        /// <summary>
        /// Lazily loads a dictionary keyed by string, with any value type. The value type chooses
        /// the parser inside ParallelDictionaryReader: long values for numeric tables, string for
        /// pairs, HashSet&lt;string&gt; or List&lt;string&gt; for one-to-many tables, and object
        /// types for postal codes and states. storageComparer governs how the outer keys match.
        /// </summary>
        private Dictionary<string, T> GetDictionaryString<T>(ref Dictionary<string, T> storingDictionary, string fileName, StringComparer storageComparer = null, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            lock (_dictionaryLock)
            {
                if (storingDictionary == null)
                {
                    storingDictionary = new Dictionary<string, T>(storageComparer);
                    // The new dictionary object is what the reader fills, so the backing field and
                    // the reader's destination are the same object throughout.
                    GetParallelDictionaryReader(storingDictionary, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingDictionary;
            }
        }

        /// <summary>
        /// Fully generic loader with no storage comparer, so keys use default equality. The font
        /// tables use it with char keys, and LegislationUsStateActsIL uses it with string keys,
        /// which therefore match case-sensitively.
        /// </summary>
        private Dictionary<T, K> GetDictionary<T, K>(ref Dictionary<T, K> storingDictionary, string fileName, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            lock (_dictionaryLock)
            {
                if (storingDictionary == null)
                {
                    storingDictionary = new Dictionary<T, K>();
                    GetParallelDictionaryReader(storingDictionary, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingDictionary;
            }
        }

        /// <summary>
        /// Lazily loads a tree node. text and parent default to null, giving a root.
        /// storageComparer is given to the node, while readerComparer, normalizeApostrophe and
        /// reverseLineOrder reach DictionaryStringTreeNode.ReadFromFile through the reader.
        /// </summary>
        private DictionaryStringTreeNode GetDictionaryStringTreeNode(ref DictionaryStringTreeNode storingDictionaryStringTreeNode, string fileName, string text = null, DictionaryStringTreeNode parent = null, StringComparer storageComparer = null, StringComparer readerComparer = null, bool normalizeApostrophe = false, bool reverseLineOrder = false)
        {
            lock (_dictionaryLock)
            {
                if (storingDictionaryStringTreeNode == null)
                {
                    storingDictionaryStringTreeNode = new DictionaryStringTreeNode(text, parent, storageComparer);
                    // The reader copies a freshly read tree into this node, so the node stored in
                    // the field stays the same object after loading.
                    GetParallelDictionaryReader(storingDictionaryStringTreeNode, fileName, readerComparer, normalizeApostrophe, reverseLineOrder).Read(_dictionariesFolderPath);
                }

                return storingDictionaryStringTreeNode;
            }
        }

        /// <summary>
        /// Returns a dictionary file's raw text and resolves the folder the same way as the other
        /// static entry points. Any exception, a missing file included, yields an empty string, so
        /// callers cannot tell a missing file from an empty one.
        /// </summary>
        public static string ReadDictionaryFile(string fileName, string dictionariesFolderPath = null)
        {
            // Plain concatenation depends on the trailing separator that FixPath adds to the
            // folder.
            var path = FixOrDefaultDictionariesPath(dictionariesFolderPath) + fileName;
            var result = string.Empty;
            try
            {
                result = PathAndFileHelper.ReadAllText(path);
            }
            catch (Exception)
            {
            }

            return result;
        }

        #endregion Methods

        #endregion Static

        #region Private/Internal Fields

        /// <summary>
        /// One lock per instance. It guards every lazy property load, including Corporations,
        /// PunctuatedAsHashSet, the two address caches and WordPhrases3. C# locks are re-entrant on
        /// the same thread, which matters because Corporations and PunctuatedAsHashSet read
        /// Punctuated while already holding it.
        /// </summary>
        private readonly object _dictionaryLock = new object();

        /// <summary>
        /// Resolved once in the constructor and never changed. Every lazy load reads from this
        /// folder, so one instance serves one folder; the localized sets are the exception and read
        /// from the DictionariesPath setting instead.
        /// </summary>
        private readonly string _dictionariesFolderPath;

        #endregion Private/Internal Fields

        #region Internal Fields

        /// <summary>
        /// Day-name tables split by the hundreds of each code in the days file: full names,
        /// abbreviations and short abbreviations, each paired with a reverse lookup from day number
        /// to name. ProcessDayAndMonth fills all six during construction, and when several names
        /// share a number in one category the lookup keeps the last one enumerated.
        /// </summary>
        public Dictionary<string, long> DaysOfWeekFullLength = new Dictionary<string, long>();
        public Dictionary<int, string> DaysOfWeekFullLengthLookup = new Dictionary<int, string>();

        public Dictionary<string, long> DaysOfWeekAbbreviated = new Dictionary<string, long>();
        public Dictionary<int, string> DaysOfWeekAbbreviatedLookup = new Dictionary<int, string>();

        public Dictionary<string, long> DaysOfWeekShortAbbreviated = new Dictionary<string, long>();
        public Dictionary<int, string> DaysOfWeekShortAbbreviatedLookup = new Dictionary<int, string>();

        /// <summary>
        /// Both receive the flags that ProcessIncorporated derives from the incorporated file. The
        /// second also holds an upper-cased copy of every key. Both compare keys case-sensitively,
        /// so a spelling that is neither the file's form nor all capitals misses in both.
        /// </summary>
        public Dictionary<string, IncorporatedFlag> Incorporated = new Dictionary<string, IncorporatedFlag>();
        public Dictionary<string, IncorporatedFlag> IncorporatedWithAdditionalUppercaseVariations = new Dictionary<string, IncorporatedFlag>();

        /// <summary>
        /// MonthsCaseInsensitive receives every month key, including those with zero or negative
        /// codes, while the other month tables receive only positive codes. There is no
        /// short-abbreviation month table, so month codes from 200 to 999 reach only Months and
        /// MonthsCaseInsensitive.
        /// </summary>
        public Dictionary<string, long> MonthsCaseInsensitive = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, long> MonthsFullLength = new Dictionary<string, long>();
        public Dictionary<int, string> MonthsFullLengthLookup = new Dictionary<int, string>();
        public Dictionary<string, long> MonthsAbbreviated = new Dictionary<string, long>();
        public Dictionary<int, string> MonthsAbbreviatedLookup = new Dictionary<int, string>();

        /// <summary>
        /// The forward ordinal tables match keys regardless of case. ProcessOrdinal sends keys that
        /// start with a digit to the abbreviated pair and all others to the full-length pair. The
        /// reverse lookups hold positive values only.
        /// </summary>
        public Dictionary<string, long> OrdinalNumbersFullLength = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, long> OrdinalNumbersAbbreviated = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<long, string> OrdinalNumbersFullLengthLookup = new Dictionary<long, string>();
        public Dictionary<long, string> OrdinalNumbersAbbreviatedLookup = new Dictionary<long, string>();

        /// <summary>
        /// Maps the first word of a one- or two-word state name to the words that can follow it. An
        /// empty string in the set means the first word alone is a complete name. Keys and set
        /// members both ignore case.
        /// </summary>
        public Dictionary<string, HashSet<string>> UsAddressStatesStartsWith = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        #endregion Internal Fields

        #region Private/Internal Fields

        /// <summary>
        /// Never null; emptiness stands for not loaded. The constructor clears it, and the
        /// WordPhrases3 getter fills it under _dictionaryLock.
        /// </summary>
        private readonly HashSet<string> _wordPhrases3 = new HashSet<string>();

        /// <summary>
        /// Resolves each localized dictionary type to its file. Several types share a file: Words,
        /// IgnoreCapitalization and NumberingKeyWordLowercaseWords all read the title-lowercase
        /// list, so they hold the same entries but are cached under different keys. Every enum
        /// member has an entry here, so the indexers in LoadLocalizedHashSet do not throw for any
        /// current type; a new member needs a row.
        /// </summary>
        public readonly Dictionary<LocalizedDictionaryType, string> DictionaryNameToFileName = new Dictionary<LocalizedDictionaryType, string>
        {
          {LocalizedDictionaryType.BusinessTitles, BusinessTitlesFileName},
          { LocalizedDictionaryType.MiscellaneousTerms, MiscellaneousTermsFileName },
          { LocalizedDictionaryType.Prepositions, PrepositionsFileName },
          { LocalizedDictionaryType.WorldLanguages, WorldLanguagesFileName },
          { LocalizedDictionaryType.WorldLocations, WorldLocationsFileName },
          { LocalizedDictionaryType.LastNameExclusion, NameSingleWordExclusionsFileName },
          { LocalizedDictionaryType.MonthNames, MonthsFileName },
          { LocalizedDictionaryType.NumberingKeyWordLowercaseWords, TitleLowercaseFileName },
          { LocalizedDictionaryType.Words, TitleLowercaseFileName },
          { LocalizedDictionaryType.IgnoreCapitalization, TitleLowercaseFileName }
        };

        /// <summary>
        /// Cache of localized sets, keyed by dictionary type plus joined language codes. It holds
        /// per-language sets and merged multi-language sets under different keys, for example "EN"
        /// and "ES" alone and "ENES" for the union.
        /// </summary>
        private readonly ConcurrentDictionary<LocalizedDictionaryKey, HashSet<string>> _hashSetDictionaries = new ConcurrentDictionary<LocalizedDictionaryKey, HashSet<string>>();


        #endregion Private/Internal Fields

        #region Internal Fields

        /// <summary>
        /// Reverse fraction table from value to one fraction word, filled by ProcessCardinal, which
        /// prefers words ending in "s".
        /// </summary>
        public Dictionary<long, string> CardinalFractionsByValue = new Dictionary<long, string>();

        /// <summary>
        ///   This is the translation table from number in integral format to number in text format
        /// </summary>
        public Dictionary<long, string> CardinalNumbersByValue = new Dictionary<long, string>();

        #endregion Internal Fields

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of MicroDictionaries from the same named folder.
        /// </summary>
        /// <param name="dictionariesFolderPath">
        ///   The path to the folder containing the dictionaries - may be null, in which case that path
        ///   goes unused and it gets the local path for the application settings - or it may contain the path from the caller. To
        ///   retrieve values from the settings Properties.Settings.Default.Item
        /// </param>
        /// <param name="loadWordPhrases">if set to <c>true</c> will load the word phrases file</param>
        public MicroDictionaries(string dictionariesFolderPath = null, bool loadWordPhrases = false)
        {
            // The folder is resolved before anything else because every later read, the date check
            // included, depends on it.
            dictionariesFolderPath = FixOrDefaultDictionariesPath(dictionariesFolderPath);
            _dictionariesFolderPath = dictionariesFolderPath;

            if (_dictionariesFolderPath != null)
            {
                // Logs the resolved folder whether it came from the caller, the old shared
                // instance or the setting.
                Console.WriteLine("Dictionaries Path (default): " + Path.GetFullPath(_dictionariesFolderPath));
            }

            // The date is taken before any file is read. A file modified while the constructor is
            // still loading therefore counts as newer at the next InitializeShared check and
            // causes a reload rather than being missed.
            MostRecentDictionaryModifiedDate = MostRecentDate(dictionariesFolderPath);

            // Temporary table of raw codes from the incorporated file; it is discarded once
            // ProcessIncorporated has turned each code into flags.
            var incorporatedNumericNotYetFlags = new Dictionary<string, long>();

            // The new GovernorRules object only steers the reader to its JSON branch. That branch
            // deserializes a separate object into the static GovernorRules property, and the
            // object passed here is dropped.
            GetParallelDictionaryReader(new GovernorRules(), GovernorRulesFileName).Read(dictionariesFolderPath);

            GetParallelDictionaryReader(incorporatedNumericNotYetFlags, IncorporatedFileName).Read(dictionariesFolderPath);

            // DaysOfWeek and DaysOfWeekCaseInsensitive are loaded through their properties as the
            // arguments are evaluated. ProcessDayAndMonth then rewrites DaysOfWeek's values in
            // place, so this step must run only once per instance.
            ProcessDayAndMonth(DaysOfWeek, DaysOfWeekCaseInsensitive, DaysOfWeekFullLength, DaysOfWeekFullLengthLookup, DaysOfWeekAbbreviated, DaysOfWeekAbbreviatedLookup, DaysOfWeekShortAbbreviated,
                              DaysOfWeekShortAbbreviatedLookup);

            // Months use the same split without the short-abbreviation pair; the trailing
            // parameters stay null and are skipped.
            ProcessDayAndMonth(Months, MonthsCaseInsensitive, MonthsFullLength, MonthsFullLengthLookup, MonthsAbbreviated, MonthsAbbreviatedLookup);

            // Reading OrdinalNumbers and CardinalNumbers inside these two steps loads both files
            // during construction rather than on a later first access.
            ProcessOrdinal();

            ProcessCardinal();

            // Reading CorporationWordEquivalents inside this step loads the company word
            // equivalents file first, so the period and no-period pairs derived here overwrite any
            // file entry with the same key.
            ProcessIncorporated(incorporatedNumericNotYetFlags);

            // Forces the Punctuated tree and its hash-set view to load during construction. The
            // PunctuatedAsHashSet getter already fills the set on first access; this call passes
            // the same set to AddToCollection once more, and the set keeps each string once.
            Punctuated.AddToCollection(PunctuatedAsHashSet, string.Empty);


            // Reads the similar-spelling exceptions file into the dictionary the property has just
            // loaded, this time handing the reader a case-insensitive comparer.
            StringReaderMicro.ReadTabDelimitedFile(SimilarSpellingExceptions, StringComparer.OrdinalIgnoreCase, dictionariesFolderPath + SimilarSpellingExceptionsFileName, true, 1, true, false, true);

            // Builds UsAddressStatesStartsWith from state names; reading UsAddressStates here
            // loads the states file during construction. Example: "New York" adds "York" under
            // "New", and "Texas" adds an empty string under "Texas".
            foreach (var usState in UsAddressStates.Values)
            {
                if (usState == null)
                {
                    continue;
                }

                var nameWords = StringHelper.FromDelimited(usState.Name, ' ');
                // FromDelimited splits on spaces. Names of three or more words, and empty results,
                // are left out of the table entirely.
                if (nameWords == null || nameWords.Count <= 0 || nameWords.Count >= 3)
                {
                    continue;
                }

                var firstWord = nameWords[0];
                // A missing key and a stored null set both get a fresh case-insensitive set, so
                // names sharing a first word, such as "New York" and "New Jersey", collect into
                // one set under "New".
                if (!UsAddressStatesStartsWith.TryGetValue(firstWord, out var startsWith) || startsWith == null)
                {
                    startsWith = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    UsAddressStatesStartsWith[firstWord] = startsWith;
                }

                // A one-word name records the empty string and a two-word name records its second
                // word; no other word counts reach this point.
                if (nameWords.Count == 1)
                {
                    startsWith.Add(string.Empty);
                }
                else if (nameWords.Count == 2)
                {
                    startsWith.Add(nameWords[1]);
                }
            }

            // The set is already empty from its initializer; clearing keeps it in the not-loaded
            // state that the WordPhrases3 getter tests.
            _wordPhrases3.Clear();
            if (loadWordPhrases)
            {
                // Reading the property is enough to load the file; the local is never used.
                var wordPhrases3 = WordPhrases3;
            }
        }

        #endregion Constructors

        #region Punctuated

        #region Summary

        /// <summary>
        /// Adds a suggestion label to a tree leaf from the first punctuation mark found in texts:
        /// "-" gives Hyphenated and "." gives WordWithPeriods. Null arguments do nothing, and null
        /// entries are skipped.
        /// </summary>
        public static void PunctuatedLeafMarker(DictionaryStringTreeNode leafNode, List<string> texts)
        {
            if (leafNode == null || texts == null)
            {
                return;
            }

            foreach (var text in texts)
            {
                if (text is null)
                {
                    continue;
                }

                // Each case returns, so only the first matching entry counts. For ["A", ".", "-"]
                // the leaf gets WordWithPeriods and the hyphen is never reached. Entries that
                // match neither case keep the loop going.
                switch (text)
                {
                    case "-":
                        leafNode.AddSuggestion("Hyphenated");
                        return;
                    case ".":
                        leafNode.AddSuggestion("WordWithPeriods");
                        return;
                }
            }
        }

        #endregion Summary

        #endregion Punctuated

        #region Incorporated

        /// <summary>
        /// Turns each decimal code into IncorporatedFlag bits: every non-zero digit, counted from
        /// the right, sets the bit for its position. The flags go into both Incorporated tables,
        /// and names containing periods get a two-way equivalence in CorporationWordEquivalents.
        /// </summary>
        private void ProcessIncorporated(Dictionary<string, long> incorporatedNumericNotYetFlags)
        {
            foreach (var incorporatedNumericNotFlag in incorporatedNumericNotYetFlags)
            {
                long numeric = incorporatedNumericNotFlag.Value;
                int multiply = 1;
                var incorporatedFlag = IncorporatedFlag.None;
                // Worked example: 101 reads digit 1 (bit value 1), then 0 (no bit), then 1 (bit
                // value 4), giving flags 5. A code of 0 or below skips the loop and leaves the
                // flags at None.
                while (numeric > 0)
                {
                    if (numeric % 10 != 0)
                    {
                        // Any non-zero digit sets its bit, so 121 and 111 both yield 7; only zero
                        // versus non-zero matters per digit.
                        incorporatedFlag |= (IncorporatedFlag)multiply;
                    }

                    numeric /= 10;
                    // multiply doubles once per digit. A long holds at most 19 decimal digits, so
                    // multiply never goes above 2 to the 19th.
                    multiply *= 2;
                }

                // ReSharper disable once CommentTypo
                Incorporated[incorporatedNumericNotFlag.Key] = incorporatedFlag;
                IncorporatedWithAdditionalUppercaseVariations[incorporatedNumericNotFlag.Key] = incorporatedFlag;
                // Adds an all-capitals copy of each key, so "Inc" is also found as "INC". A key
                // already in capitals writes the same entry twice.
                IncorporatedWithAdditionalUppercaseVariations[incorporatedNumericNotFlag.Key.ToUpperInvariant()] = incorporatedFlag;

                // Example: the key "Co." yields "Co" mapped to "Co." and "Co." mapped to "Co", so
                // either spelling can be translated to the other. A key with several periods loses
                // all of them in the no-period form.
                if (StringHelper.Contains(incorporatedNumericNotFlag.Key, '.'))
                {
                    var noPeriod = StringHelper.RemoveCharacter(incorporatedNumericNotFlag.Key, '.');
                    CorporationWordEquivalents[noPeriod] = incorporatedNumericNotFlag.Key;
                    CorporationWordEquivalents[incorporatedNumericNotFlag.Key] = noPeriod;
                }
            }
        }

        #endregion Incorporated

        #region Corporations

        /// <summary>
        /// Reads one companies file and builds its company tree; read failures propagate from
        /// PathAndFileHelper to the caller.
        /// </summary>
        private static DictionaryCompanyTreeNode ReadCompanies(string pathAndFileName, DictionaryStringTreeNode punctuated)
        {
            return ProcessCompanies(PathAndFileHelper.ReadAllText(pathAndFileName), punctuated, pathAndFileName);
        }

        /// <summary>
        /// Combines several company files into one tree; the tree's Text records only the first
        /// path.
        /// </summary>
        private static DictionaryCompanyTreeNode ReadCompanies(List<string> pathsAndFileNames, DictionaryStringTreeNode punctuated)
        {
            if (pathsAndFileNames == null)
            {
                throw new ArgumentNullException("pathsAndFileNames cannot be null");
            }

            var companiesText = "";
            foreach (var path in pathsAndFileNames)
            {
                // Each file's text is appended as is, with nothing added between files, so the
                // last line of one file runs into the first line of the next when a file does not
                // end with a line break.
                companiesText += PathAndFileHelper.ReadAllText(path);
            }

            // First() throws InvalidOperationException on an empty list, after the empty loop has
            // run.
            return ProcessCompanies(companiesText, punctuated, pathsAndFileNames.First());
        }

        private static DictionaryCompanyTreeNode ProcessCompanies(string source, DictionaryStringTreeNode punctuated, string pathAndFileName)
        {
            // Right single quotation marks become ASCII apostrophes before tokenizing, so the
            // built tree holds only ASCII apostrophes.
            source = source.Replace('’', '\'');

            // Tokenizes the whole text with the punctuated tree and converts the tokens into the
            // string list that the tree builder takes.
            var companies = Tokenizer.StandardBaseline(source, punctuated, false).ToStringList(true);
            // Company names are matched without regard to case.
            var result = DictionaryCompanyTreeNode.Build(companies, StringComparer.OrdinalIgnoreCase);
            // Text on the root records which file the tree came from.
            result.Text = pathAndFileName;

            return result;
        }

        #endregion Corporations

        #region Ordinals

        /// <summary>
        /// Splits OrdinalNumbers into abbreviated and full-length tables by the first character of
        /// each key, and builds reverse tables for positive values.
        /// </summary>
        private void ProcessOrdinal()
        {
            foreach (var number in OrdinalNumbers)
            {
                // Null or empty keys are skipped because the digit test below indexes the first
                // character.
                if (string.IsNullOrEmpty(number.Key))
                {
                    continue;
                }

                // A leading digit, as in "3rd", marks the abbreviated form; a word such as "third"
                // goes to the full-length tables.
                if (char.IsDigit(number.Key[0]))
                {
                    OrdinalNumbersAbbreviated[number.Key] = number.Value;
                    // Zero and negative values stay in the forward table but get no reverse entry,
                    // so GetOrdinalString never returns those words. A later key with the same
                    // positive value overwrites the earlier reverse entry.
                    if (number.Value > 0)
                    {
                        OrdinalNumbersAbbreviatedLookup[number.Value] = number.Key;
                    }
                }
                else
                {
                    OrdinalNumbersFullLength[number.Key] = number.Value;
                    if (number.Value > 0)
                    {
                        OrdinalNumbersFullLengthLookup[number.Value] = number.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a number into its ordinal word through the reverse tables, using the abbreviated
        /// table when asked. A missing or empty entry yields a readable placeholder instead of
        /// null; for example 0 always gives "Unknown ordinal 0", since zero never gets a reverse
        /// entry.
        /// </summary>
        public string GetOrdinalString(int value, bool abbreviated = false)
        {
            if ((abbreviated ? OrdinalNumbersAbbreviatedLookup : OrdinalNumbersFullLengthLookup).TryGetValue(value, out var result))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            return $"Unknown ordinal {value}";
        }

        #endregion Ordinals

        #region Cardinals

        /// <summary>
        /// Builds value-to-word tables for cardinal numbers and fractions from the forward tables
        /// loaded from file.
        /// </summary>
        private void ProcessCardinal()
        {
            foreach (var number in CardinalNumbers)
            {
                // The first word met for a value is kept and later synonyms are ignored; which
                // word comes first follows the dictionary's enumeration order.
                if (!CardinalNumbersByValue.ContainsKey(number.Value))
                {
                    CardinalNumbersByValue[number.Value] = number.Key;
                }
            }

            foreach (var fraction in CardinalFractions)
            {
                // A fraction word replaces the stored one only if none is stored yet, or if it
                // ends in "s" while the stored one does not. Example: "third" then "thirds" for
                // one value keeps "thirds", and "thirds" then "third" also keeps "thirds".
                if (!CardinalFractionsByValue.TryGetValue(fraction.Value, out var previousFraction) || fraction.Key.EndsWith("s") && !previousFraction.EndsWith("s"))
                {
                    CardinalFractionsByValue[fraction.Value] = fraction.Key;
                }
            }
        }

        /// <summary>
        /// Looks a word up in a cardinal table, then retries with plural and possessive endings
        /// removed. A match of the stripped form returns the value negated when it is positive, so
        /// a negative result signals a plural: if "fives" strips to "five" with value 5, the result
        /// is true with -5. Null or empty text, or a null table, give false and 0.
        /// </summary>
        public static bool TryGetCardinalNumber(Dictionary<string, long> cardinalNumbers, string text, out long value)
        {
            if (!string.IsNullOrEmpty(text) && cardinalNumbers!= null)
            {
                if (cardinalNumbers.TryGetValue(text, out value))
                {
                    return true;
                }

                // see if it is a plural
                var singular = NaturalWordHelper.RemovePluralAndPossessive(text);
                // A stripped form equal to the original text simply repeats the first lookup and
                // misses again.
                if (cardinalNumbers.TryGetValue(singular, out value))
                {
                    if (value > 0)
                    {
                        // Only positive values are negated; a stripped match with value 0 returns
                        // 0 and cannot be told apart from a singular match.
                        value = value * -1;
                    }

                    return true;
                }
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Both overloads discard the value and its sign, so plural forms count as contained.
        /// </summary>
        public bool CardinalNumberContains(Dictionary<string, long> cardinalNumbers, string text)
        {
            return TryGetCardinalNumber(cardinalNumbers, text, out _);
        }

        public bool CardinalNumberContains(string text)
        {
            return TryGetCardinalNumber(CardinalNumbers, text, out _);
        }

        /// <summary>
        /// The int widens to the long key. An unknown value returns an empty string, not a
        /// placeholder as the ordinal and month lookups do.
        /// </summary>
        public string ToCardinal(int value)
        {
            if (CardinalNumbersByValue.TryGetValue(value, out var result))
            {
                return result;
            }

            return string.Empty;
        }

        #endregion Cardinals

        #region Months

        #region Dictionaries

        /// <summary>
        /// Splits a name-to-code table by code range and rewrites each code to its last two decimal
        /// digits. Codes 1 to 99 are full names, 100 to 199 abbreviations, and 200 to 999 short
        /// abbreviations; codes of 1000 or more reach only the case-insensitive table. Each
        /// destination is optional and skipped when null.
        /// </summary>
        private static void ProcessDayAndMonth(Dictionary<string, long> source, Dictionary<string, long> destinationInsensitive = null, Dictionary<string, long> destinationFullLength = null,
                                               Dictionary<int, string> destinationFullLengthLookup         = null, Dictionary<string, long> destinationAbbreviated = null, Dictionary<int, string> destinationAbbreviatedLookup = null,
                                               Dictionary<string, long> destinationShortAbbreviated        = null,
                                               Dictionary<int, string> destinationShortAbbreviatedLookup   = null)
        {
            if (source == null)
            {
                return;
            }

            // Iterates over a copy of the keys because the loop writes new values into source.
            foreach (var key in source.Keys.ToList())
            {
                var numeric = source[key];
                // Example: code 103 gives 3 and lands in the abbreviated tables; code 12 gives 12
                // as a full name. A negative code keeps its sign, since % on a negative long is
                // negative.
                var dayMonth = numeric % 100;
                // Afterwards the source holds only the reduced numbers, so running this twice on
                // one table would treat every entry as a full name.
                source[key] = dayMonth;

                if (destinationInsensitive != null)
                {
                    // The case-insensitive table receives every key, including zero and negative
                    // codes that the range tables below skip.
                    destinationInsensitive[key] = dayMonth;
                }

                if (numeric <= 0)
                {
                    continue;
                }

                // The ranges are checked in ascending order, so each positive code lands in
                // exactly one category.
                if (numeric < 100) // full length
                {
                    if (destinationFullLength != null)
                    {
                        destinationFullLength[key] = dayMonth;
                    }

                    if (destinationFullLengthLookup != null)
                    {
                        // Reverse lookups are keyed by the reduced number; a later name with the
                        // same number in the same range replaces the earlier one.
                        destinationFullLengthLookup[(int)dayMonth] = key;
                    }
                }
                else if (numeric < 200) // abbreviated
                {
                    if (destinationAbbreviated != null)
                    {
                        destinationAbbreviated[key] = dayMonth;
                    }

                    if (destinationAbbreviatedLookup != null)
                    {
                        destinationAbbreviatedLookup[(int)dayMonth] = key;
                    }
                }
                else if (numeric < 1000) // short abbreviation
                {
                    if (destinationShortAbbreviated != null)
                    {
                        destinationShortAbbreviated[key] = dayMonth;
                    }

                    if (destinationShortAbbreviatedLookup != null)
                    {
                        destinationShortAbbreviatedLookup[(int)dayMonth] = key;
                    }
                }
            }
        }

        #endregion Dictionaries

        #region Month

        /// <summary>
        /// Shared helper for the month getters. A null table, a missing number or an empty name all
        /// produce "Unknown month" plus the number, for example "Unknown month 13".
        /// </summary>
        private static string GetMonthString(int month, Dictionary<int, string> lookup)
        {
            if (lookup == null || !lookup.TryGetValue(month, out var monthString) || string.IsNullOrEmpty(monthString))
            {
                monthString = $"Unknown month {month}";
            }

            return monthString;
        }

        /// <summary>
        /// The static month getters always use the shared instance, which can trigger its
        /// construction on first use.
        /// </summary>
        public static string GetMonthString(int month)
        {
            return GetMonthString(month, Shared.MonthsFullLengthLookup);
        }

        public static string GetMonthAbbreviatedString(int month)
        {
            return GetMonthString(month, Shared.MonthsAbbreviatedLookup);
        }

        /// <summary>
        /// Same fallback rule as the month helper, with "Unknown day of week" plus the number.
        /// </summary>
        private static string GetDayOfWeekString(int dayOfWeek, Dictionary<int, string> lookup)
        {
            if (lookup == null || !lookup.TryGetValue(dayOfWeek, out var dayOfWeekString) || string.IsNullOrEmpty(dayOfWeekString))
            {
                dayOfWeekString = $"Unknown day of week {dayOfWeek}";
            }

            return dayOfWeekString;
        }

        /// <summary>
        /// These three differ only in which reverse table of the shared instance they pass.
        /// </summary>
        public static string GetDayOfWeekString(int dayOfWeek)
        {
            return GetDayOfWeekString(dayOfWeek, Shared.DaysOfWeekFullLengthLookup);
        }

        public static string GetDayOfWeekAbbreviatedString(int dayOfWeek)
        {
            return GetDayOfWeekString(dayOfWeek, Shared.DaysOfWeekAbbreviatedLookup);
        }

        public static string GetDayOfWeekShortAbbreviatedString(int dayOfWeek)
        {
            return GetDayOfWeekString(dayOfWeek, Shared.DaysOfWeekShortAbbreviatedLookup);
        }

        /// <summary>
        /// Reverse-looks-up a date period modifier by scanning every entry. When several keys share
        /// the value, the first one enumerated is returned; no match returns an empty string.
        /// </summary>
        public static string GetDatePeriodModifier(long value)
        {
            foreach (var modifier in Shared.DatePeriodModifiers)
            {
                if (modifier.Value == value)
                {
                    return modifier.Key;
                }
            }

            return string.Empty;
        }

        #endregion Month

        #endregion Months

        /// <summary>
        /// Returns 0 when firstWord is not a key of the shared Units table, 2 when secondWord
        /// equals the string stored for it, and 1 otherwise. Keys compare case-sensitively and the
        /// second-word test is an exact ordinal match. Example: with "sq" mapped to "ft",
        /// IsUnit("sq", "ft") is 2 and IsUnit("sq", "m") is 1.
        /// </summary>
        public static int IsUnit(string firstWord, string secondWord = null)
        {
            if (string.IsNullOrEmpty(firstWord) || !Shared.Units.TryGetValue(firstWord, out var unitAbbreviation))
            {
                return 0;
            }

            // An empty stored value can never produce 2, even when secondWord is also empty.
            if (!string.IsNullOrEmpty(secondWord) && !string.IsNullOrEmpty(unitAbbreviation) && secondWord == unitAbbreviation)
            {
                return 2;
            }

            return 1;
        }

        #region Locals

        /// <summary>
        /// Static, case-insensitive and empty when the class loads; it is shared by every instance
        /// and thread.
        /// </summary>
        public static HashSet<String> ReferenceNumberingPluralAndPossessiveKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #endregion Locals

        /// <summary>
        /// Reads one file into one destination, choosing the parse by the destination's runtime
        /// type, and records how long the read took. The caller creates the destination first, so
        /// the collection object survives the read and only its contents change.
        /// </summary>
        public class ParallelDictionaryReader
        {
            #region Public Methods

            public readonly object DestinationCollection;
            public readonly string FileName;
            public readonly StringComparer Comparer;
            /// <summary>
            /// ReverseLineOrder and NormalizeApostrophe are read only by the tree-node branch.
            /// Comparer is read by the set-valued dictionary branch and the tree branch.
            /// </summary>
            public bool ReverseLineOrder;
            public bool NormalizeApostrophe;
            /// <summary>
            /// Elapsed time of the most recent Read in milliseconds, covering parsing and any
            /// conversion.
            /// </summary>
            public long MillisecondsToRead;

            public ParallelDictionaryReader(object destinationCollection, string fileName, StringComparer comparer = null)
            {
                DestinationCollection = destinationCollection;
                FileName = fileName;
                Comparer = comparer;
            }

            /// <summary>
            /// Each branch tests one exact collection type, so a type not listed, such as a
            /// SortedSet&lt;string&gt;, matches nothing and Read returns after timing with the
            /// destination untouched.
            /// </summary>
            public void Read(string path)
            {
                // Path.Combine adds a separator when path lacks one, so this method, unlike the
                // concatenations elsewhere, does not depend on FixPath.
                var pathAndFileName = Path.Combine(path, FileName);
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                if (DestinationCollection is Dictionary<string, string>)
                {
                    StringReaderMicro.ReadTabDelimitedFile((Dictionary<string, string>)DestinationCollection, pathAndFileName, true, 1, true, false, true);
                }
                else if (DestinationCollection is Dictionary<char, char>)
                {
                    // Char tables are read as string pairs first and then decoded by
                    // ConvertToCharacterDictionary, which drops any pair that fails to parse or
                    // decodes to zero.
                    var strings = new Dictionary<string, string>();
                    StringReaderMicro.ReadTabDelimitedFile(strings, pathAndFileName, true, 1, true, false, true);
                    ConvertToCharacterDictionary((Dictionary<char, char>)DestinationCollection, strings);
                }
                else if (DestinationCollection is HashSet<string>)
                {
                    // The set's own comparer, fixed when the property created it, decides
                    // duplicates; Comparer is not passed here.
                    StringReaderMicro.ReadTabDelimitedFile((HashSet<string>)DestinationCollection, pathAndFileName, true, true, 1, true, true);
                }
                else if (DestinationCollection is List<string>)
                {
                    StringReaderMicro.ReadTabDelimitedFile((List<string>)DestinationCollection, pathAndFileName, true, true, 1, true, true);
                }
                else if (DestinationCollection is Dictionary<string, HashSet<string>>)
                {
                    // Only this branch passes Comparer to StringReaderMicro, alongside the outer
                    // dictionary's own comparer.
                    StringReaderMicro.ReadTabDelimitedFile((Dictionary<string, HashSet<string>>)DestinationCollection, Comparer, pathAndFileName, true, 1, true, true, true);
                }
                else if (DestinationCollection is Dictionary<string, List<string>>)
                {
                    StringReaderMicro.ReadTabDelimitedFile((Dictionary<string, List<string>>)DestinationCollection, pathAndFileName, true, 1, true, true, true);
                }
                else if (DestinationCollection is Dictionary<string, DictionarySpelling>)
                {
                    // Spelling entries are built by DictionarySpelling itself rather than by
                    // StringReaderMicro.
                    DictionarySpelling.AddFromFile((Dictionary<string, DictionarySpelling>)DestinationCollection, pathAndFileName, true, false, 1);
                }
                else if (DestinationCollection is Dictionary<string, long>)
                {
                    StringReaderMicro.ReadTabDelimitedFile((Dictionary<string, long>)DestinationCollection, pathAndFileName, true, 1, true, false, true);
                }
                else if (DestinationCollection is DictionaryStringTreeNode)
                {
                    // A new tree is read and then copied into the destination, so the node held in
                    // the backing field stays the same object.
                    var incoming = DictionaryStringTreeNode.ReadFromFile(pathAndFileName, true, Comparer, null, 1, true, ReverseLineOrder,
                        NormalizeApostrophe);
                    ((DictionaryStringTreeNode)DestinationCollection).CopyFrom(incoming);
                }
                else if (DestinationCollection is HashSet<Currency>)
                {
                    // Each row's key and its values feed the Currency constructor in the order
                    // value 2, value 0, key, value 1. A row with fewer than three values after the
                    // key throws ArgumentOutOfRangeException and stops the load.
                    var temp = new Dictionary<string, List<string>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp, pathAndFileName, true, 1, true, true, true);

                    foreach (var pair in temp)
                    {
                        ((HashSet<Currency>)DestinationCollection).Add(new Currency(pair.Value[2], pair.Value[0], pair.Key, pair.Value[1]));
                    }
                }
                else if (DestinationCollection is Dictionary<string, UsPostalCode>)
                {
                    // Postal code rows carry five values after the code: type, city, acceptable
                    // cities, a fourth value whose meaning depends on the type, and the state
                    // code. A shorter row throws ArgumentOutOfRangeException.
                    var temp = new Dictionary<string, List<string>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp, pathAndFileName, true, 1, true, true, true);

                    foreach (var pair in temp)
                    {
                        // Codes are left-padded with zeros to five characters, so "501" and
                        // "00501" both become "00501"; when both appear, the later Add throws
                        // ArgumentException.
                        var code = pair.Key.PadLeft(5, '0');
                        var type = PostalCode.GetCodeType(pair.Value[0], true);

                        var city = pair.Value[1];
                        var stateCode = pair.Value[4];
                        var expectedAddressee = string.Empty;
                        var acceptableCities = string.Empty;
                        var unacceptableCities = string.Empty;

                        // An asterisk marks an empty value in the file.
                        if (pair.Value[2] != "*")
                        {
                            acceptableCities = pair.Value[2];
                        }

                        // For Unique codes the fourth value lists expected addressees; for every
                        // other type it lists cities that are not accepted.
                        if (type == PostalCode.Type.Unique)
                        {
                            if (pair.Value[3] != "*")
                            {
                                expectedAddressee = pair.Value[3];
                            }
                        }
                        else
                        {
                            if (pair.Value[3] != "*")
                            {
                                unacceptableCities = pair.Value[3];
                            }
                        }

                        var postalCode = new UsPostalCode(code)
                        {
                          CodeType = type,
                          City = city,
                          StateCode = stateCode
                        };

                        if (!string.IsNullOrEmpty(expectedAddressee))
                        {
                            // Each list is cleaned the same way: quotes removed, double spaces
                            // halved, and the space after each comma dropped, then split on
                            // commas. Example: "\"Alpha, Beta\"" becomes "Alpha,Beta" and the set
                            // {Alpha, Beta}. Replace makes one pass, so a run of three spaces
                            // becomes two.
                            postalCode.ExpectedAddressee = new HashSet<string>(expectedAddressee.Replace("\"", "").Replace("  ", " ").Replace(", ", ",").Split(','));
                        }

                        if (!string.IsNullOrEmpty(acceptableCities))
                        {
                            // City tables ignore case and map each name to itself, so a lookup
                            // returns the spelling stored from the file.
                            postalCode.AcceptableCities = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var acceptableCity in acceptableCities.Replace("\"", "").Replace("  ", " ").Replace(", ", ",").Split(','))
                            {
                                postalCode.AcceptableCities[acceptableCity] = acceptableCity;
                            }
                        }

                        if (!string.IsNullOrEmpty(unacceptableCities))
                        {
                            postalCode.UnacceptableCities = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var unacceptableCity in unacceptableCities.Replace("\"", "").Replace("  ", " ").Replace(", ", ",").Split(','))
                            {
                                postalCode.UnacceptableCities[unacceptableCity] = unacceptableCity;
                            }
                        }

                        ((Dictionary<string, UsPostalCode>)DestinationCollection).Add(code, postalCode);
                    }
                }
                else if (DestinationCollection is Dictionary<string, UsState>)
                {
                    // State rows give the code in the first value and any alternate forms in the
                    // rest. The dictionary is keyed by code, so a later row with the same code
                    // replaces an earlier one.
                    var temp = new Dictionary<string, List<string>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp, pathAndFileName, true, 1, true, true, true);

                    foreach (var pair in temp)
                    {
                        var code = string.Empty;
                        HashSet<string> otherForms = null;
                        // A row with no values gets an empty code, and every such row shares the
                        // empty-string key.
                        if (pair.Value != null && pair.Value.Count > 0)
                        {
                            code = pair.Value[0];
                            if (pair.Value.Count > 1)
                            {
                                // Alternate forms are matched ignoring case; a row with only a
                                // code leaves OtherForms null, not empty.
                                otherForms = new HashSet<string>(pair.Value.GetRange(1, pair.Value.Count - 1), StringComparer.OrdinalIgnoreCase);
                            }
                        }

                        ((Dictionary<string, UsState>)DestinationCollection)[code] = new UsState
                        {
                          Name = pair.Key,
                          Code = code,
                          OtherForms = otherForms
                        };
                    }
                }
                else if (DestinationCollection is HashSet<UkLegislationAct>)
                {
                    // UK acts need two values after the name; a shorter row throws
                    // ArgumentOutOfRangeException.
                    var temp = new Dictionary<string, List<string>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp, pathAndFileName, true, 1, true, true, true);

                    foreach (var pair in temp)
                    {
                        ((HashSet<UkLegislationAct>)DestinationCollection).Add(new UkLegislationAct(pair.Key, pair.Value[0], pair.Value[1]));
                    }
                }
                else if (DestinationCollection is GovernorRules)
                {
                    // The governor file is read whole and decoded as JSON, not as tab-delimited
                    // text; this Path.Combine yields the same path as pathAndFileName.
                    var source = System.IO.File.ReadAllText(Path.Combine(path, FileName));
                    using(var stream = new MemoryStream(Encoding.UTF8.GetBytes(source)))
                    {
                      // The as cast leaves GovernorRules null when the JSON yields another type,
                      // and malformed JSON makes ReadObject throw out of Read and out of the
                      // constructor.
                      GovernorRules = new DataContractJsonSerializer(typeof(GovernorRules)).ReadObject(stream) as GovernorRules;
                    }
                }
                else if (DestinationCollection is InAddressPinCodes)
                {
                    // Pin codes come from two files, a companion states file read first and then
                    // the main file, and both feed the same InAddressPinCodes object.
                    var inAddressPinCodes = (InAddressPinCodes)DestinationCollection;
                    string extension = Path.GetExtension(pathAndFileName);
                    // The companion name inserts " STATES" before the extension, so "In Address
                    // Pin Codes.tsv" becomes "In Address Pin Codes STATES.tsv".
                    string stateNamesFilename = pathAndFileName.Insert(pathAndFileName.Length - extension.Length, " STATES");

                    var temp = new Dictionary<string, List<string>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp, stateNamesFilename, true, 1, true, true, true);
                    foreach (var pair in temp)
                    {
                        var stateName = pair.Key;
                        var pins = pair.Value;
                        inAddressPinCodes.AddPinState(stateName, pins);
                    }

                    // The main file is read into a table whose values are lists of lists, so one
                    // state name can carry several rows of data.
                    var temp2 = new Dictionary<string, List<List<string>>>();
                    StringReaderMicro.ReadTabDelimitedFile(temp2, pathAndFileName, true, 1, true, true, true);

                    foreach (var pair in temp2)
                    {
                        var stateName = pair.Key;
                        inAddressPinCodes.AddPin(stateName, pair.Value);
                    }
                }
                else if (DestinationCollection is AddressCache)
                {
                    ((AddressCache)DestinationCollection).LoadAddressMapping(AusAddressMappingFileName, true, 1, true, true, true);
                }

                // Timing stops after the matched branch, or right away when no branch matched.
                stopwatch.Stop();
                MillisecondsToRead = stopwatch.ElapsedMilliseconds;
            }

            #endregion Public Methods
        }

        #region File Names

        #region Governors files

        /// <summary>
        /// Although it ends in .tsv, this file is read as JSON by the reader's GovernorRules
        /// branch; the extension also brings it under MostRecentDate's *.tsv check.
        /// </summary>
        public const string GovernorRulesFileName = "Governor rules.tsv";
        #endregion Governors files

        /// <summary>
        /// File names are relative to the dictionaries folder and are joined to it either by
        /// Path.Combine in ParallelDictionaryReader or by concatenation with the folder's trailing
        /// separator. Every name here ends in .tsv, so edits to any of these files count in the
        /// reload date check.
        /// </summary>
        public const string AbbreviationPatternsFileName = "Abbreviation Patterns.tsv";
        public const string AbbreviationDelimitersFileName = "Abbreviation Delimiters.tsv";
        public const string AbbreviationUnknownPatternsFileName = "Abbreviation Unknown Patterns.tsv";
        public const string AbbreviationsCaseSensitiveFileName = "Abbreviations Case Sensitive.tsv";
        public const string AbbreviationsIgnoreUnlessInLoaFileName = "Abbreviations Ignore Unless In Loa.tsv";
        public const string AbbreviationsTableHeadingsFileName = "Abbreviations Table Heading Keywords.tsv";
        public const string AbbreviationsLoaTableHeadingsFileName = "Abbreviations Loa Table Heading Phrases.tsv";

        public const string AcronymSubstitutionsFileName = "Acronym substitutions.tsv";

        public const string AntecedentExclusionsFileName = "Antecedent exclusions.tsv";

        public const string AustralianBusinessNumbersFileName = "AUS and NZ business and tax number patterns.tsv";

        public const string BetweenPunctuationFileName = "Between punctuation.tsv";

        public const string CardinalFractionsFileName = "Cardinal fractions.tsv";
        public const string CardinalNumbersFileName = "Cardinal numbers.tsv";
        public const string UsCitationDbIdAndElectronicReportNumbersFilename = "US Citation DB ID and Electronic Report Numbers.tsv";

        public const string CitationLeadingTextFileName = "Citation Leading Text.tsv";

        public const string CitationSignalsFileName = "Citation Signals.tsv";

        public const string CorporationsFileName = "Corporations.tsv";
        public const string CompanyWordEquivalentsFileName = "Company word equivalents.tsv";
        public const string CorporationLocationsFileName = "Corporation locations.tsv";
        public const string CreditCardsFileName = "Credit cards.tsv";

        public const string DatePatternsFileName = "Date patterns.tsv";
        public const string DatePeriodsFileName = "Date periods.tsv";
        public const string DatePeriodModifiersFileName = "Date period modifiers.tsv";
        public const string DatePeriodRelativeFileName = "Date period relative.tsv";
        /// <summary>
        /// Values in this file are codes whose hundreds choose the full, abbreviated or short form
        /// and whose last two digits give the day number; ProcessDayAndMonth decodes them.
        /// </summary>
        public const string DaysOfWeekFileName = "Days of week.tsv";
        public const string ContractionsFileName = "Contractions.tsv";
        public const string EditingCheckerPrefixesIgnoredFileName = "Editing Checker Prefixes Ignored.tsv";
        public const string EditingMistakesCommonTyposFileName = "Editing mistakes common typos.tsv";
        public const string EditingMistakesNumberDiscrepancyStopWordsFileName = "Editing mistakes number Discrepancy stop words.tsv";
        public const string ElementReferenceBetweenFileName = "Element reference between.tsv";
        public const string ElementReferenceLeadingFileName = "Element reference leading.tsv";
        public const string ElementReferenceNotFileName = "Element reference not.tsv";
        public const string ElementReferenceRefersToAStepFileName = "Element reference refers to a step.tsv";
        public const string EndingParagraphFileName = "Ending paragraph.tsv";
        public const string EditingMistakesDuplicateStopWordsFileName = "Editing Mistakes Duplicate Stop Words.tsv";
        public const string EditingMistakesNotEndOfSentenceLexemesFileName = "Editing Mistakes Not End Of Sentence Lexemes.tsv";

        public const string FigureFileName = "Figure.tsv";
        public const string FontSymbolSubstitutionFileName = "Font Symbol substitution.tsv";
        public const string FontWingdingsSubstitutionFileName = "Font Wingdings substitution.tsv";
        public const string FontMarlettSubstitutionFileName = "Font Marlett substitution.tsv";
        public const string ForeignPatentAbbreviationsFileName = "Foreign patent abbreviations.tsv";
        public const string FractionsFileName = "Fractions.tsv";

        public const string GivenNamesFileName = "Given names.tsv";

        public const string InappropriateFileName = "Inappropriate.tsv";
        public const string InconsistentPhrasesWarningWordsFileName = "Inconsistent phrases warning words.tsv";
        public const string InconsistentPhrasesWeakWordsFileName = "Inconsistent phrases weak words.tsv";
        public const string IncorporatedCompanyNameDoesNotContainFileName = "Incorporated company name does not contain.tsv";
        public const string IncorporatedEndingNotImmediatelyPrecededByFileName = "Incorporated ending not immediately preceded by.tsv";
        /// <summary>
        /// Values in this file are decimal codes whose non-zero digits become IncorporatedFlag bits
        /// in ProcessIncorporated.
        /// </summary>
        public const string IncorporatedFileName = "Incorporated.tsv";
        public const string IrregularPluralsFileName = "Irregular plurals.tsv";

        public const string SingularNounsEndingWithSFileName = "Singular Nouns Ending With S.tsv";

        public const string LimitingLanguageFileName = "Limiting language.tsv";
        public const string MeasurementMagnitudeModifierFileName = "Measurement Magnitude Modifier.tsv";
        public const string MeasurementsFileName = "Measurements.tsv";
        /// <summary>
        /// Read both by the Months property and by the MonthNames localized type, each cached
        /// separately.
        /// </summary>
        public const string MonthsFileName = "Months.tsv";
        public const string MultiplicativeWordsFileName = "Multiplicative Words.tsv";
        public const string MustBeFollowedByFileName = "Must be followed by.tsv";
        public const string MustNotBeFollowedByFileName = "Must not be followed by.tsv";
        public const string MustBePrecededByFileName = "Must be preceded by.tsv";

        public const string NameHyphenatedSuffixesFileName = "Name hyphenated suffixes.tsv";
        public const string NamePrefixesFileName = "Name prefixes.tsv";
        public const string NameSuffixesFileName = "Name suffixes.tsv";
        public const string NumberLeadingFileName = "Number leading.tsv";

        public const string OrdinalNumbersFileName = "Ordinal numbers.tsv";
        public const string OrdinalNumberEndingsFileName = "Ordinal number endings.tsv";

        public const string PageFileName = "Page.tsv";
        public const string PhoneNumberPatternsFileName = "Phone numbers.tsv";
        public const string PrefixFileName = "Prefix.tsv";
        public const string PunctuatedFileName = "Punctuated.tsv";

        public const string QuarterYearsFileName = "Quarter years.tsv";

        public const string ReferencesExternalConnectorModifiersFileName = "References external connector modifiers.tsv";
        public const string ReferencesExternalConnectorsFileName = "References external connectors.tsv";
        public const string ReferencesExternalDocumentsFileName = "References external documents.tsv";
        public const string ReferencesExternalDocumentsWithoutLeadingWordFileName = "References external documents without leading word.tsv";
        public const string ReferencesExternalDocumentsMustContainFileName = "References external documents must contain.tsv";
        public const string ReferencesExternalMultipleSectionConnectorsFileName = "References external mutliple section connectors.tsv";
        public const string ReferencesExternalRelativeSectionFileName = "References external relative section.tsv";
        public const string ReferencesExternalSectionStopWordsFileName = "References external section stop words.tsv";
        public const string ReferencesExternalDocumentsConnectorsFileName = "References external documents connectors.tsv";
        public const string ReferencesFileName = "References.tsv";
        public const string WorldLocationsPrefixesFileName = "World Locations Prefixes.tsv";
        public const string SectionHeadingCategoryKeywordsFileName = "Section Heading Category Keywords.tsv";

        public const string SelfReinforcingPhrasesCaseSensitiveFileName = "Reinforcing phrases case sensitive.tsv";
        public const string SelfReinforcingPhrasesCaseInsensitiveFileName = "Reinforcing phrases.tsv";

        public const string SimilarSpellingExceptionsFileName = "Similar Spelling exceptions.tsv";
        public const string SimilarSpellingInsertSpaceBeforeNumberFileName = "Similar Spelling insert space before number.tsv";
        public const string SpellingInvalidFileName = "Spelling invalid.tsv";
        public const string SpellingValidFileName = "Spelling valid.tsv";
        public const string SpellingValidScientificFileName = "Spelling valid scientific.tsv";
        public const string SurnamesFileName = "Surnames.tsv";

        /// <summary>
        /// Read by TitleLowercase and by three localized types, each of which caches its own copy.
        /// </summary>
        public const string TitleLowercaseFileName = "Title lowercase.tsv";

        public const string UnitsFileName = "Units.tsv";
        public const string UnitsOfMeasurementFileName = "UnitsOfMeasurement.tsv";
        public const string UncountableMedicalSuffixesFileName = "Uncountable Medical Suffixes.tsv";

        public const string WebDomainsFileName = "Web domains.tsv";

        /// <summary>
        /// WordPhrases3 reads this file directly with string concatenation rather than through
        /// ParallelDictionaryReader.
        /// </summary>
        public const string WordPhrases3FileName = "Word phrases three (case sensitive).tsv";

        public const string YearPrecededByFileName = "Year preceded by.tsv";

        #region Antecedent Basis
        public const string AntecedentBasisQuantifiersFileName = "Quantifiers.tsv";
        public const string AntecedentBasisDemonstrativesFileName = "Demonstratives.tsv";
        public const string AntecedentBasisSubPhraseBreakingWordsFileName = "Antecedent subPhrase breaking words.tsv";
        public const string AntecedentBasisIndefiniteArticlesFileName = "Indefinite articles.tsv";
        public const string AntecedentBasisDefiniteArticlesFileName = "Definite articles.tsv";
        public const string AntecedentBasisIndefiniteSubstitutesFileName = "Indefinite substitutes.tsv";
        public const string AntecedentBasisIndefiniteSubstitutesPlusFileName = "Indefinite substitutes Plus.tsv";
        public const string AntecedentBasisTheExclusionsFileName = "Antecedent following the exclusions.tsv";
        public const string AntecedentBasisIgnoreWordsFileName = "Antecedent ignore words.tsv";
        public const string AntecedentBasisLastWordExclusionTagsFileName = "Antecedent last word exclusion tags.tsv";
        public const string AntecedentBasisUncountableNounsFileName = "Uncountable nouns.tsv";
        public const string AntecedentBasisPrecededIndefiniteArticleValidationPhrasesFileName = "Antecedent preceded indefinite article validation phrases.tsv";
        public const string AntecedentBasisFollowedIndefiniteArticleValidationPhrasesFileName = "Antecedent followed indefinite article validation phrases.tsv";
        #endregion

        #region Undefined Terms
        public const string UndefinedTermsExclusionsFileName = "UndefinedTerms exclusions.tsv";
        public const string UndefinedTermsStartExclusionTagsFileName = "UndefinedTerms start exclusion tags.tsv";
        #endregion

        public const string TaggerCorrectionsFileName = "TaggerCorrections.tsv";

        public const string CurrenciesFileName = "Currencies.tsv";

        public const string NamePatternsFileName = "Name Patterns.tsv";
        public const string NameSimplePatternsFileName = "Name Simple Patterns.tsv";
        public const string NameSingleWordExclusionsFileName = "Name Single Word Exclusions.tsv";

        #region Addresses

        #region U.S.

        public const string UsAddressPostalCodesFileName = "US Address Postal Codes.tsv";
        public const string UsAddressSecondaryUnitFileName = "US Address Secondary Unit.tsv";
        public const string UsAddressCountriesFileName = "US Address Countries.tsv";
        public const string UsAddressStreetSuffixesFileName = "US Address Street Suffixes.tsv";
        public const string UsAddressStreetPrefixesFileName = "US Address Street Prefixes.tsv";
        public const string UsAddressStatesFileName = "US Address States.tsv";
        public const string UsAddressCountiesFileName = "US Address Counties.tsv";
        public const string WorldLocationsFileName = "World Locations.tsv";

        #endregion U.S.

        public const string UsAddressPatternsFileName = "US Address Patterns.tsv";
        public const string AddressPoBoxFileName = "Address PoBox.tsv";
        public const string SurnamesPrefixesFileName = "Surnames Prefixes.tsv";

        #region UK

        public const string UkAddressPatternsFileName = "UK Address Patterns.tsv";

        public const string UkAddressCitiesFileName = "UK Address Cities.tsv";
        public const string UkAddressPostCodesFileName = "UK Address Post Codes.tsv";
        public const string UkAddressCountriesFileName = "UK Address Countries.tsv";
        public const string UkAddressCountiesFileName = "UK Address Counties.tsv";
        public const string UkAddressUnitsFileName = "UK Address Units.tsv";
        public const string UkAddressStreetTypesFileName = "UK Address Street Types.tsv";
        public const string UkAddressStreetDirectionsFileName = "UK Address Street Directions.tsv";
        public const string UkAddressFloorsFileName = "UK Address Floors.tsv";

        #endregion UK

        #region AUS

        public const string AusAddressPatternsFileName = "AUS Address Patterns.tsv";

        public const string AusAddressCitiesFileName = "AUS Address Cities.tsv";
        public const string AusAddressPostCodesFileName = "AUS Address Post Codes.tsv";
        public const string AusAddressCountriesFileName = "AUS Address Countries.tsv";
        public const string AusAddressStatesFileName = "AUS Address States.tsv";

        public const string AusAddressUnitsFileName = "AUS Address Units.tsv";

        public const string AusAddressFloorsFileName = "AUS Address Floors.tsv";
        public const string AusAddressPoBoxFileName = "AUS Address PoBox.tsv";
        public const string AusAddressStreetTypesFileName = "AUS Address Street Types.tsv";
        public const string AusAddressStreetDirectionsFileName = "AUS Address Street Directions.tsv";
        /// <summary>
        /// The reader's AddressCache branch passes this name to LoadAddressMapping whatever file
        /// name the reader was given.
        /// </summary>
        public const string AusAddressMappingFileName = "AUS Address Mapping.tsv";

        #endregion AUS

        #region CA

        public const string CaAddressPatternsFileName = "CA Address Patterns.tsv";

        public const string CaAddressCitiesFileName = "CA Address Cities.tsv";
        public const string CaAddressPostCodesFileName = "CA Address Post Codes.tsv";
        public const string CaAddressCountriesFileName = "CA Address Countries.tsv";
        public const string CaAddressStatesFileName = "CA Address States.tsv";
        public const string CaAddressUnitsFileName = "CA Address Units.tsv";
        public const string CaAddressPoBoxFileName = "CA Address PoBox.tsv";
        public const string CaAddressStationIdsFileName = "CA Address Station Identifiers.tsv";
        public const string CaAddressStreetDirectionsFileName = "CA Address Street Directions.tsv";
        public const string CaAddressStreetTypesFileName = "CA Address Street Types.tsv";
        public const string CaAddressDeliveryIdentifiersFileName = "CA Address Delivery Identifiers.tsv";
        public const string CaAddressFloorsFileName = "CA Address Floors.tsv";

        #endregion CA

        #region NZ

        public const string NzAddressPatternsFileName = "NZ Address Patterns.tsv";

        public const string NzAddressCitiesFileName = "NZ Address Cities.tsv";
        public const string NzAddressPostCodesFileName = "NZ Address Post Codes.tsv";
        public const string NzAddressCountriesFileName = "NZ Address Countries.tsv";
        public const string NzAddressUnitsFileName = "NZ Address Units.tsv";
        public const string NzAddressStreetTypesFileName = "NZ Address Street Types.tsv";
        public const string NzAddressStreetDirectionsFileName = "NZ Address Street Directions.tsv";
        public const string NzAddressFloorsFileName = "NZ Address Floors.tsv";
        public const string NzAddressPoBoxFileName = "NZ Address PoBox.tsv";

        #endregion NZ

        #region IN

        public const string InAddressPatternsFileName = "In Address Patterns.tsv";
        /// <summary>
        /// The reader also opens a companion file whose name inserts " STATES" before this name's
        /// extension.
        /// </summary>
        public const string InAddressPinCodesFileName = "In Address Pin Codes.tsv";
        public const string InAddressUnitsFileName = "In Address Units.tsv";
        public const string InAddressStreetTypesFileName = "In Address Street Types.tsv";
        public const string InAddressStreetDirectionsFileName = "In Address Street Directions.tsv";
        public const string InAddressFloorsFileName = "In Address Floors.tsv";
        public const string InAddressStatesFileName = "In Address States.tsv";
        public const string InAddressPostBoxFileName = "In Address Post Box.tsv";
        public const string InAddressCountriesFileName = "In Address Countries.tsv";

        #endregion IN

        #region A-Like

        public const string ALikeAddressPatternsFileName = "ALike Address Patterns.tsv";

        public const string ALikeAddressUnitsFileName = "ALike Address Units.tsv";
        public const string ALikeAddressStreetTypesFileName = "ALike Address Street Types.tsv";
        public const string ALikeAddressStreetDirectionsFileName = "ALike Address Street Directions.tsv";
        public const string ALikeAddressFloorsFileName = "ALike Address Floors.tsv";
        public const string ALikeAddressUnitTypesFileName = "ALike Address Unit Types.tsv";

        #endregion A-Like

        #endregion Addresses

        public const string NegotiablesKeywordsFileName = "Negotiables Keywords.tsv";
        public const string NegotiablesPatternsFileName = "Negotiables Patterns.tsv";

        public const string CurrencyPatternsFileName = "Currency Patterns.tsv";

        public const string TermsDefinitionPatternsFileName = "Terms Definition Patterns.tsv";

        public const string TermsDefinitionTableTitleTextFileName = "Terms Definition Table Title Text.tsv";
        public const string TermsDefinitionSectionTitleTextFileName = "Terms Definition Section Title Text.tsv";
        public const string TermDefinitionInsideDelimiterTextFileName = "Term Definition Inside Delimiter Text.tsv";
        public const string TermDefinitionSingleWordTermExclusionsFileName = "Term Definition Single Word Term Exclusions.tsv";

        public const string TermsDefinitionWithFormattingOnlyStartingWordsExclusionsFileName = "Terms Definition With Formatting Only Starting Words Exclusions.tsv";
        public const string TermDefinitionInconsistentCapsExclusionsFileName = "Terms Definition Inconsistent Caps Exclusions.tsv";
        #region File Names

        public const string PrepositionsFileName = "Prepositions.tsv";

        public const string FrenchPrepositionsFileName = "Prepositions-French.tsv";

        #endregion File Names

        #region Byte arrays

        #region last names

        public const string LastNamesInclusiveFileName = "Last Names Inclusive.tsv";

        #endregion last names


        #endregion Byte arrays

        #region Numbering/references

        #region Numbering

        public const string RawNumberingPatternsFileName = "Raw Numbering Patterns.tsv";

        public const string NumberingKeyWordsFileName = "Numbering Key Words.tsv";

        #endregion Numbering

        #region References

        public const string ReferenceKeyWordsFileName = "Reference Key Words.tsv";

        public const string ReferenceNumberingPatternsFileName = "Reference Numbering Patterns.tsv";

        public const string ReferenceNumberingKeywordsFileName = "Reference Numbering Keywords.tsv";

        public const string ReferenceDefinitionIndicatorKeywordsFileName = "Reference Definition Indicator Keywords.tsv";

        public const string ReferenceClusterPatternsFileName = "Reference Cluster Patterns.tsv";

        public const string ReferenceClusterSeparatorKeywordsFileName = "Reference Cluster Separator Keywords.tsv";

        public const string ReferenceClusterPrecedingKeywordsFileName = "Reference Cluster Preceding Keywords.tsv";

        public const string ReferenceClusterConjuctionKeywordsFileName = "Reference Cluster Conjunction Keywords.tsv";

        public const string ReferenceClausePrecedingKeywordsFileName = "Reference Clause Preceding Keywords.tsv";

        public const string ReferenceClauseFollowingKeywordsFileName = "Reference Clause Following Keywords.tsv";

        public const string ReferenceClausePatternsFileName = "Reference Clause Patterns.tsv";

        public const string ReferenceBrokenFileName = "Reference Broken.tsv";

        public const string ReferenceDefinitionPrecedingCommonWordsFileName = "Reference Definition Preceding Common Words.tsv";

        public const string ReferenceDefinitionPrecedingKeywordsFileName = "Reference Definition Preceding Keywords.tsv";

        public const string ReferenceDefinitionPatternsFileName = "Reference Definition Patterns.tsv";

        public const string ReferenceDirectionDependentAboveKeywordsFileName = "Reference Direction Dependent Above Keywords.tsv";

        public const string ReferenceDirectionIndependentAboveKeywordsFileName = "Reference Direction Independent Above Keywords.tsv";

        public const string ReferenceDirectionDependentBelowKeywordsFileName = "Reference Direction Dependent Below Keywords.tsv";

        public const string ReferenceDirectionIndependentBelowKeywordsFileName = "Reference Direction Independent Below Keywords.tsv";

        public const string ReferenceDirectionCurrentFileName = "Reference Direction Current Keywords.tsv";

        public const string ReferenceFirstLevelKeywordsFileName = "Reference First Level Keywords.tsv";

        public const string ReferenceIgnoredTextFollowingFileName = "Reference Ignored Text Following.tsv";

        public const string ReferenceNestedLevelKeywordsFileName = "Reference Nested Level Keywords.tsv";

        public const string ReferenceNotFoundIgnoredTextContainsFileName = "Reference Not Found Ignored Text Contains.tsv";

        public const string ReferenceNotFoundIgnoredTextFollowingFileName = "Reference Not Found Ignored Text Following.tsv";

        public const string ReferenceNotFoundIgnoredTextFileName = "Reference Not Found Ignored Text.tsv";

        public const string ReferenceNotFoundWithNoMatchingFormatIgnoredTextFilename = "Reference Not Found With No Matching Format Ignored Text.tsv";

        public const string ReferenceProximityHereKeywordsFileName = "Reference Proximity Here Keywords.tsv";

        public const string ReferenceProximityNearKeywordsFileName = "Reference Proximity Near Keywords.tsv";

        public const string ReferenceReferenceProximityFarKeywordsFileName = "Reference Proximity Far Keywords.tsv";

        public const string ReferenceRangeKeywordsFileName = "Reference Range Keywords.tsv";

        public const string ReferenceRelativeChildKeywordsFileName = "Reference Relative Child Keywords.tsv";

        public const string ReferenceTargetKeywordsFileName = "Reference Target Keywords.tsv";

        public const string TypedListHeadingKeywordsFileName = "Typed List Heading Keywords.tsv";

        #endregion References

        #endregion Numbering/references

        #region Legislation


        public const string LegislationAbbreviationsFileName = "Legislation Abbreviations.tsv";

        public const string UsLegislationKeywordsFileName = "US Legislation Keywords.tsv";

        public const string LegislationExtendedKeywordsFileName = "Legislation Extended Keywords.tsv";

        public const string UsLegislationPatternsFileName = "US Legislation Patterns.tsv";

        public const string LegislationExtendedPatternsFileName = "Legislation Extended Patterns.tsv";

        public const string LegislationUsStateBlueBookPatternsFileName = "US Legislation Patterns State Blue Book.tsv";

        public const string LegislationUsStateILPatternsFileName = "US Legislation Patterns State IL.tsv";

        public const string LegislationUsStateORPatternsFileName = "US Legislation Patterns State OR.tsv";

        public const string RulesUsStateORPatternsFileName = "US Rules Patterns State OR.tsv";

        public const string LegislationUsStateActsILFileName = "US Legislation Acts State IL.tsv";

        public const string UsLegislationSubjectsStateCAFileName = "US Legislation Subjects State CA.tsv";

        public const string UsLegislationSubjectsStateMDFileName = "US Legislation Subjects State MD.tsv";

        public const string UsLegislationSubjectsStateNYFileName = "US Legislation Subjects State NY.tsv";

        public const string UsLegislationSubjectsStateTXFileName = "US Legislation Subjects State TX.tsv";

        public const string UsLegislationCodeChaptersFileName = "US Legislation Code Chapters.tsv";

        public const string UsLegislationNamesOfActsFileName = "US Legislation Congressional Acts.tsv";

        public const string UsLegislationFullCodeNamePatternsFileName = "US Legislation Full Code Name Patterns.tsv";

        public const string LegislationTreasureRegulationKeywordsFileName = "Legislation Treasure Regulation Keywords.tsv";

        public const string CourtsOfAppealsFileName = "US Citation Courts of Appeals.tsv";
        public const string CourtsOfAppealsIdentifierFileName = "US Citation Courts of Appeals Identifiers.tsv";
        public const string UsDistrictFileName = "US Citation District and Orientation Abbreviations.tsv";
        public const string UsTerritoryFileName = "US Citation Territory Abbreviations.tsv";
        public const string UsCourtNameAndDateFileName = "US Citation Court Name And Date Patterns.tsv";
        public const string UsDocketNumberFileName = "US Citation Docket Number Patterns.tsv";
        public const string UsCitationNameSignalsFileName = "US Citation Name Signals.tsv";
        public const string UkLegislationPatternsFileName = "Uk Legislation Patterns.tsv";
        public const string UkLegislationActsFileName = "UK Legislation Acts.tsv";
        public const string UkCourtNamesFileName = "UK Court Names.tsv";
        public const string UkReporterAbbreviationsFileName = "UK Reporter Abbreviations.tsv";
        public const string UkRegnalYearsFileName = "UK Regnal Years.tsv";

        public const string CaLegislationPatternsFileName = "CA Legislation Patterns.tsv";
        public const string CaLegislationActsFileName = "CA Legislation Acts.tsv";
        public const string CaCourtNamesFileName = "CA Court Names.tsv";
        public const string CaReporterAbbreviationsFileName = "CA Reporter Abbreviations.tsv";

        public const string AusLegislationPatternsFileName = "AUS Legislation Patterns.tsv";
        public const string AusLegislationActsFileName = "AUS Legislation Acts.tsv";
        public const string AusCourtNamesFileName = "AUS Court Names.tsv";
        public const string AusReporterAbbreviationsFileName = "AUS Reporter Abbreviations.tsv";
        public const string AusParentheticalClausesFileName = "AUS Parenthetical Clauses.tsv";

        public const string NzLegislationPatternsFileName = "NZ Legislation Patterns.tsv";
        public const string NzLegislationActsFileName = "NZ Legislation Acts.tsv";
        public const string NzCourtNamesFileName = "NZ Court Names.tsv";
        public const string NzReporterAbbreviationsFileName = "NZ Reporter Abbreviations.tsv";
        public const string NzMaoriLandCourtNamesFileName = "NZ Maori Land Court Names.tsv";

        public const string UsCitationPatternsFileName = "US Citation Patterns.tsv";
        public const string UsCitationPatternsFederalFileName = "US Citation Patterns Federal.tsv";
        public const string UsCitationPatternsStateFileName = "US Citation Patterns State.tsv";
        public const string AusCitationPatternsFileName = "AUS Citation Patterns.tsv";
        public const string CaCitationPatternsFileName = "CA Citation Patterns.tsv";
        public const string NzCitationPatternsFileName = "NZ Citation Patterns.tsv";
        public const string UkCitationPatternsFileName = "UK Citation Patterns.tsv";
        public const string UsCitationDistrictAbbreviationsFileName = "US Citation District Abbreviations.tsv";
        public const string UsReporterAbbreviationsFileName = "US Reporter Abbreviations.tsv";
        public const string UsReporterAbbreviationsFederalFileName = "US Reporter Abbreviations Federal.tsv";
        public const string UsReporterAbbreviationsStateFileName = "US Reporter Abbreviations State.tsv";
        public const string JusticeTitlesFileName = "Justice Titles.tsv";
        public const string VersusKeywordsFileName = "Versus Keywords.tsv";

        #endregion Legislation

        #region Miscellaneous

        public const string BusinessTitlesFileName = "Business titles.tsv";

        #region Local/Law Enforcement

        public const string UsGovernmentAgenciesFileName = "US Government Agencies.tsv";

        public const string CanadianGovernmentAgenciesFileName = "Canadian Government Agencies.tsv";

        public const string EuropeanAgenciesFileName = "European Agencies.tsv";

        public const string UnitedNationsProgramsAndAgenciesFileName = "United Nations Programs and Agencies.tsv";

        public const string UkGovernmentAgenciesFileName = "UK Government Agencies.tsv";

        public const string NonGovernmentDepartmentsFileName = "Departments Non-Government.tsv";

        public const string AusGovernmentAgenciesFileName = "AUS Government Agencies.tsv";

        public const string DepartmentsAndAgenciesPatternsFileName = "Departments and Agencies Patterns.tsv";
        public const string DepartmentsAndAgenciesStopWordsFileName = "Departments and Agencies Stop Words.tsv";

        #endregion Local/Law Enforcement

        #region Place Names and directions

        public const string WorldLocationDirectionsFileName = "World Location Directions.tsv";

        public const string WorldLocationKeywordsFileName = "World Location Keywords.tsv";

        public const string WorldLocationPatternsFileName = "World Location Patterns.tsv";

        #endregion Place Names and directions

        public const string WorldLanguagesFileName = "World Languages.tsv";

        public const string TermsUndefinedExclusionsFileName = "Terms Undefined Exclusions.tsv";

        public const string TermsUndefinedHaveToBeFileName = "Terms Undefined Have To Be.tsv";

        public const string TermsUndefinedMustBeDividedByPrepositionsFileName = "Terms Undefined Must Be Divided By Prepositions.tsv";

        public const string TermsUndefinedLeadingWordsToDropFileName = "Terms Undefined Leading Words To Drop.tsv";

        public const string PronounsFileName = "Pronouns.tsv";

        public const string HolidaysFileName = "Holidays.tsv";

        public const string MiscellaneousTermsFileName = "Miscellaneous Terms.tsv";

        public const string UsTimeZonesFileName = "US Time Zones.tsv";
        public const string UsTimeZonePatternsFileName = "US Time Zones Patterns.tsv";
        public const string TermDefinitionIgnoreTriggersFileName = "Term Definition Ignore Triggers.tsv";
        public const string TermDefinitionIgnoreTriggersCommaFileName = "Term Definition Ignore Triggers Comma.tsv";
        public const string CulturesFileName = "Culture.tsv";
        public const string PoliciesAndStandardsFileName = "Policies and Standards.tsv";
        public const string WrittenNumberPatternsFileName = "Written Number Patterns.tsv";
        public const string UnitPatternsFileName = "Unit Patterns.tsv";
        public const string UnitExclusionsFileName = "Unit Exclusions.tsv";
        public const string OxfordCommaTriggersFileName = "Oxford Comma Triggers.tsv";
        public const string OxfordCommaPatternsSuggestionsFileName = "Oxford Comma Patterns Suggestions.tsv";
        public const string OxfordCommaPatternsHitsFileName = "Oxford Comma Patterns Hits.tsv";
        public const string OxfordCommaSentenceStartExclusionCategoryTriggerFileName = "Oxford Comma Sentence Start Exclusion Category Trigger.tsv";
        public const string OxfordCommaSentenceStartExclusionWordTriggerFileName = "Oxford Comma Sentence Start Exclusion Word Trigger.tsv";
        public const string OxfordCommaSentenceStartExclusionsTriggeredFileName = "Oxford Comma Sentence Start Exclusions Triggered.tsv";
        public const string OxfordCommaSentenceStartExclusionsFileName = "Oxford Comma Sentence Start Exclusions.tsv";

        #endregion Miscellaneous

        public const string ToaHeaderPatternsFileName = "Table of Authorities Header Patterns.tsv";

        public const string ToaEntryPatternsFileName = "Table of Authorities Entry Patterns.tsv";
        public const string CitationCaseNameKeyWordsPrecedingPotentialNumberFileName = "Citation Case Name KeyWords Preceding Potential Number.tsv";
        #endregion File Names

        #region Public Nested Type

        #region Preposition

        /// <summary>
        /// Keys DictionaryNameToFileName and, combined with language codes, the localized cache;
        /// each member needs an entry in that map before GetLocalizedHashSet can load it.
        /// </summary>
        public enum LocalizedDictionaryType
        {
            BusinessTitles,
            MiscellaneousTerms,
            Prepositions,
            WorldLanguages,
            WorldLocations,
            LastNameExclusion,
            MonthNames,
            NumberingKeyWordLowercaseWords,
            Words,
            IgnoreCapitalization
        }


        /// <summary>
        /// Cache key made of a dictionary type and a string of language codes. The struct overrides
        /// no equality members, so dictionary lookups rely on the default field-by-field value
        /// comparison of both fields.
        /// </summary>
        private struct LocalizedDictionaryKey
        {
            private readonly LocalizedDictionaryType _type;
            private readonly string _analysisLanguage;

            public LocalizedDictionaryKey(LocalizedDictionaryType type, SortedSet<string> analysisLanguage)
            {
                _type = type;
                // Codes are joined with no separator in the set's sorted order, so {"ES", "EN"}
                // and {"EN", "ES"} both give "ENES".
                _analysisLanguage = string.Join("", analysisLanguage);
            }

            /// <summary>
            /// A single code gives the same key as a one-element set, so a per-language entry
            /// stored by LoadLocalizedHashSet is found by a later single-language
            /// GetLocalizedHashSet request, and the other way round.
            /// </summary>
            public LocalizedDictionaryKey(LocalizedDictionaryType type, string analysisLanguage)
            {
                _type = type;
                _analysisLanguage = analysisLanguage;
            }
        }

        #endregion Preposition

        #endregion Public Nested Type

        /// <summary>
        /// Name of the thread data slot that holds the analysis language for the current thread.
        /// </summary>
        public static readonly string AnalysisLanguageThreadObjectName = "AnalysisLanguage";

        /// <summary>
        /// Returns the string stored in the current thread's named slot, or "EN" when the slot is
        /// empty or holds a non-string. Thread.GetNamedDataSlot allocates the slot on first use, so
        /// the read does not fail when nothing was ever stored.
        /// </summary>
        public static string GetCurrentAnalysisLanguage()
        {
            var r = Thread.GetData(Thread.GetNamedDataSlot(AnalysisLanguageThreadObjectName)) as string;

            return r ?? "EN";
        }

        /// <summary>
        /// Chooses the languages a localized set merges; a null language falls back to the current
        /// thread's language.
        /// </summary>
        private SortedSet<string> GetEffectiveAnalysisLanguage(LocalizedDictionaryType localizedDictionaryType, string analysisLanguage)
        {
            if (analysisLanguage == null)
            {
                analysisLanguage = GetCurrentAnalysisLanguage();
            }

            SortedSet<string> r;
            // Spanish is the one language merged with English: an ES request for Prepositions uses
            // ES alone, and for any other type EN plus ES. Every other code, EN included, stands
            // alone.
            if (analysisLanguage == "ES")
            {
                if (localizedDictionaryType == LocalizedDictionaryType.Prepositions)
                {
                    r = new SortedSet<string>() {analysisLanguage};
                }
                else
                {
                    r = new SortedSet<string>() {"EN", analysisLanguage};
                }
            }
            else
            {
                r = new SortedSet<string>() { analysisLanguage  };
            }

            return r;
        }

        /// <summary>
        /// Builds a localized set. With several languages, each language's set is loaded or taken
        /// from the cache and added to a new union; with one language, the file is read straight
        /// into the result, which the caller then caches.
        /// </summary>
        private HashSet<string> LoadLocalizedHashSet(LocalizedDictionaryType type, SortedSet<string> analysisLanguages)
        {
            var r = new HashSet<string>();
            if (analysisLanguages.Count > 1)
            {
                foreach (var language in analysisLanguages)
                {
                    var key = new LocalizedDictionaryKey(type, language);
                    // Per-language sets are cached under single-language keys, so later merges or
                    // single-language requests for the same type skip the file read.
                    if (!_hashSetDictionaries.TryGetValue(key, out var localizedHashSet))
                    {
                        localizedHashSet = new HashSet<string>();
                        var p = GetParallelDictionaryReader(localizedHashSet, DictionaryNameToFileName[type]);
                        // English files come from the DictionariesPath setting folder and other
                        // languages from a subfolder named by the code, for example ES\ under that
                        // folder for Spanish; neither uses this instance's
                        // _dictionariesFolderPath.
                        var path = language.Equals("EN") ? DictionariesPath : Path.Combine(DictionariesPath,  $@"{language}\");
                        p.Read(path);
                        _hashSetDictionaries[key] = localizedHashSet;
                    }

                    // The union r is a new set, so the cached per-language sets are not the object
                    // this method returns.
                    StringHelper.AddAllNotNullOrEmpty(r, localizedHashSet);
                }
            }
            else
            {
                // The single-language case reads straight into r without caching per language;
                // GetLocalizedHashSet stores r under the equivalent key.
                var language = analysisLanguages.First();
                var p = GetParallelDictionaryReader(r, DictionaryNameToFileName[type]);
                var path = language.Equals("EN") ? DictionariesPath : Path.Combine(DictionariesPath,  $@"{language}\");
                p.Read(path);
            }

            return r;
        }

        

        /// <summary>
        /// Returns the cached set for a type and language, loading it on a miss. With
        /// useEffectiveLocalization false, ES asks for Spanish alone even for types that would
        /// otherwise merge English. The cached object itself is returned, so changes a caller makes
        /// are seen by later callers.
        /// </summary>
        public HashSet<string> GetLocalizedHashSet(LocalizedDictionaryType type, string analysisLanguage = null, bool useEffectiveLocalization = true)
        {
            if (analysisLanguage == null)
            {
                analysisLanguage = GetCurrentAnalysisLanguage();
            }

            
            SortedSet<string> effectiveAnalysisLanguage;
            
            if (!useEffectiveLocalization)
            {
                effectiveAnalysisLanguage = new SortedSet<string>() {analysisLanguage};
            }
            else
            {
                effectiveAnalysisLanguage = GetEffectiveAnalysisLanguage(type, analysisLanguage);
            }

            // The key joins the effective languages, so an ES request for Words caches under
            // "ENES" while a non-effective ES request caches under "ES".
            var key = new LocalizedDictionaryKey(type, effectiveAnalysisLanguage);
            if (!_hashSetDictionaries.TryGetValue(key, out var result))
            {
                result = LoadLocalizedHashSet(type, effectiveAnalysisLanguage);
                // The indexer overwrites, so when two threads miss together both load, and the
                // later set replaces the earlier one in the cache.
                _hashSetDictionaries[key] = result;
            }
            
            return result;
        }

        public HashSet<string> WordPhrases3
        {
            get
            {
                // Emptiness, not null, marks the not-loaded state, so an empty file is read again
                // on every access. This getter takes _dictionaryLock while it checks and loads.
                lock (_dictionaryLock)
                {
                    if (_wordPhrases3.Count == 0)
                    {
                        StringReaderMicro.ReadTabDelimitedFile(_wordPhrases3, _dictionariesFolderPath + WordPhrases3FileName, true, true, 1, true, true);
                    }

                    return _wordPhrases3;
                }
            }
        }

        /// <summary>
        /// Builds or refreshes the shared instance under the static lock. A missing instance is
        /// always built; otherwise forceReload rebuilds unconditionally, and checkForUpdates
        /// rebuilds only when the newest .tsv date on disk is later than the one the current
        /// instance recorded. A rebuild replaces _shared wholesale, so every lazily loaded
        /// collection starts unloaded again.
        /// </summary>
        public static void InitializeShared(bool forceReload = false, bool checkForUpdates = true, string dictionariesFolderPath = null)
        {
            lock (LockForStaticSharedDictionaries)
            {
                if (_shared == null)
                {
                    forceReload = true;
                }
                else if (!forceReload)
                {
                    if (checkForUpdates)
                    {
                        var mostRecentDate = MostRecentDate(dictionariesFolderPath);

                        // Only a strictly later date reloads; an unchanged newest date, or one
                        // that moved backwards, keeps the current instance.
                        forceReload = _shared.MostRecentDictionaryModifiedDate < mostRecentDate;
                    }
                }


                if (forceReload)
                {
                    // Callers holding the old instance keep it, while Shared returns the new one
                    // from here on. When an old instance exists, a null folder resolves to its
                    // folder, since _shared is still set while the constructor runs.
                    _shared = new MicroDictionaries(dictionariesFolderPath);
                }
            }
        }

        #region Internal Properties

        /// <summary>
        /// Newest .tsv date in the folder when this instance was constructed; InitializeShared
        /// compares it with the disk to decide on a reload.
        /// </summary>
        public DateTime MostRecentDictionaryModifiedDate { get; }

        #endregion Internal Properties

        #region Backing Fields

        /// <summary>
        /// Backing fields for the lazy properties below. Each stays null until its property is
        /// first read, and the loaders assign the field before reading, so null means the
        /// collection was never requested.
        /// </summary>
        private HashSet<string> _abbreviationPatterns;
        private HashSet<string> _abbreviationDelimiters;
        private HashSet<string> _abbreviationUnknownPatterns;
        private HashSet<string> _abbreviationsCaseSensitive;
        private HashSet<string> _abbreviationsIgnoreUnlessInLoa;
        private HashSet<string> _abbreviationsTableHeadings;
        private HashSet<string> _abbreviationsLoaTableHeadings;
        private Dictionary<string, string> _acronymSubstitutions;
        private HashSet<string> _australianBusinessNumbers;
        private HashSet<string> _betweenPunctuation;
        private Dictionary<string, long> _cardinalNumbers;
        private HashSet<string> _citationLeadingText;
        private HashSet<string> _citationSignals;
        private Dictionary<string, long> _cardinalFractions;
        private HashSet<string> _corporationLocations;
        private DictionaryCompanyTreeNode _corporations;
        private Dictionary<string, string> _corporationWordEquivalents;
        private Dictionary<string, long> _datePeriods;
        private Dictionary<string, long> _datePeriodModifiers;
        private Dictionary<string, long> _datePeriodRelative;
        private Dictionary<string, long> _daysOfWeek;
        private Dictionary<string, long> _daysOfWeekCaseInsensitive;
        private Dictionary<string, string> _editingMistakesCommonTypos;
        private HashSet<string> _editingMistakesNumberDiscrepancyStopWords;
        private HashSet<string> _elementReferenceBetween;
        private HashSet<string> _elementReferenceLeading;
        private HashSet<string> _elementReferenceNot;
        private HashSet<string> _elementReferenceRefersToAStep;
        private HashSet<string> _endingParagraph;
        private HashSet<string> _contractions;
        private HashSet<string> _editingCheckerPrefixesIgnored;
        private HashSet<string> _editingMistakesDuplicateStopWords;
        private HashSet<string> _editingMistakesNotEndOfSentenceLexemes;
        private HashSet<string> _figure;
        private Dictionary<char, char> _fontSymbolSubstitution;
        private Dictionary<char, char> _fontWingdingsSubstitution;
        private Dictionary<char, char> _fontMarlettSubstitution;
        private HashSet<string> _foreignPatentAbbreviations;
        private HashSet<string> _fractions;
        private HashSet<string> _givenNames;
        private Dictionary<string, long> _inappropriate;
        private HashSet<string> _inconsistentPhrasesWarningWords;
        private HashSet<string> _inconsistentPhrasesWeakWords;
        private HashSet<string> _incorporatedCompanyNameDoesNotContain;
        private HashSet<string> _incorporatedEndingNotImmediatelyPrecededBy;
        private Dictionary<string, string> _irregularPlurals;
        private HashSet<string> _singularNounsEndingWithS;
        private HashSet<string> _measurementMagnitudeModifier;
        private HashSet<string> _measurements;
        private Dictionary<string, long> _months;
        private Dictionary<string, long> _multiplicativeWords;
        private Dictionary<string, HashSet<string>> _mustBeFollowedBy;
        private Dictionary<string, HashSet<string>> _mustNotBeFollowedBy;
        private Dictionary<string, HashSet<string>> _mustBePrecededBy;
        private HashSet<string> _nameHyphenatedSuffixes;
        private HashSet<string> _namePrefixes;
        private HashSet<string> _nameSuffixes;
        private HashSet<string> _numberLeading;
        private Dictionary<string, long> _ordinalNumbers;
        private HashSet<string> _ordinalNumberEndings;
        private HashSet<string> _page;
        private HashSet<string> _prefix;
        private DictionaryStringTreeNode _punctuated;
        private HashSet<string> _punctuatedAsHashSet;
        private Dictionary<string, long> _quarterYears;
        private Dictionary<string, string> _references;
        private DictionaryStringTreeNode _referencesExternalConnectors;
        private HashSet<string> _referencesExternalConnectorModifiers;
        private DictionaryStringTreeNode _referencesExternalConnectorsReverseOrder;
        private DictionaryStringTreeNode _referencesExternalDocuments;
        private DictionaryStringTreeNode _referencesExternalDocumentsWithoutLeadingWord;
        private HashSet<string> _referencesExternalDocumentsMustContain;
        private HashSet<string> _referencesExternalMultipleSectionConnectors;
        private HashSet<string> _referencesExternalRelativeSection;
        private HashSet<string> _referencesExternalSectionStopWords;
        private HashSet<string> _referencesExternalDocumentsConnectors;
        private HashSet<string> _worldLocationsPrefixes;
        private DictionaryStringTreeNode _selfReinforcingPhrasesCaseSensitive;
        private DictionaryStringTreeNode _selfReinforcingPhrasesCaseInsensitive;
        private Dictionary<string, HashSet<string>> _similarSpellingExceptions;
        private HashSet<string> _similarSpellingInsertSpaceBeforeNumber;
        private Dictionary<string, List<string>> _spellingInvalid;
        private Dictionary<string, DictionarySpelling> _spellingValid;
        private Dictionary<string, DictionarySpelling> _spellingValidScientific;
        private HashSet<string> _surnames;
        private HashSet<string> _titleLowercase;
        private Dictionary<string, string> _units;
        private HashSet<string> _unitsOfMeasurement;
        private HashSet<string> _uncountableMedicalSuffixes;
        private HashSet<string> _webDomains;
        private HashSet<string> _yearPrecededBy;
        private HashSet<string> _antecedentBasisQuantifiers;
        private HashSet<string> _antecedentBasisDemonstratives;
        private HashSet<string> _antecedentBasisSubPhraseBreakingWords;
        private HashSet<string> _antecedentBasisIndefiniteArticles;
        private HashSet<string> _antecedentBasisDefiniteArticles;
        private HashSet<string> _antecedentBasisIndefiniteSubstitutes;
        private DictionaryStringTreeNode _antecedentBasisIndefiniteSubstitutesPlus;
        private HashSet<string> _antecedentBasisTheExclusions;
        private HashSet<string> _antecedentBasisIgnoreWords;
        private HashSet<string> _antecedentBasisLastWordExclusionTags;
        private HashSet<string> _antecedentBasisUncountableNouns;
        private HashSet<string> _antecedentBasisPrecededIndefiniteArticleValidationPhrases;
        private HashSet<string> _antecedentBasisFollowedIndefiniteArticleValidationPhrases;
        private HashSet<string> _undefinedTermsExclusions;
        private HashSet<string> _undefinedTermsStartExclusionTags;
        private HashSet<string> _taggerCorrections;
        private HashSet<Currency> _currencies;
        private HashSet<string> _namePatterns;
        private HashSet<string> _nameSimplePatterns;
        private HashSet<string> _nameSingleWordExclusions;
        private Dictionary<string, UsPostalCode> _usAddressPostalCodes;
        private Dictionary<string, UsState> _usAddressStates;
        private HashSet<string> _usAddressSecondaryUnit;
        private HashSet<string> _usAddressCountries;
        private HashSet<string> _usAddressCounties;
        private HashSet<string> _usAddressStreetSuffixes;
        private HashSet<string> _usAddressStreetPrefixes;
        private HashSet<string> _usAddressPatterns;
        private HashSet<string> _addressPoBox;
        private HashSet<string> _ukAddressPatterns;
        private HashSet<string> _ukAddressCities;
        private HashSet<string> _ukAddressPostCodes;
        private HashSet<string> _ukAddressCountries;
        private HashSet<string> _ukAddressCounties;
        private HashSet<string> _ukAddressUnits;
        private HashSet<string> _ukAddressStreetTypes;
        private HashSet<string> _ukAddressStreetDirections;
        private HashSet<string> _ukAddressFloors;
        private HashSet<string> _ausAddressPatterns;
        private HashSet<string> _ausAddressCities;
        private HashSet<string> _ausAddressPostCodes;
        private HashSet<string> _ausAddressCountries;
        private HashSet<string> _ausAddressStates;
        private HashSet<string> _ausAddressUnits;
        private HashSet<string> _ausAddressFloors;
        private HashSet<string> _ausAddressPoBox;
        private HashSet<string> _ausAddressStreetTypes;
        private HashSet<string> _ausAddressStreetDirections;
        private AusAddressCache _ausAddressMapping;
        private HashSet<string> _caAddressPatterns;
        private HashSet<string> _caAddressCities;
        private HashSet<string> _caAddressPostCodes;
        private HashSet<string> _caAddressCountries;
        private HashSet<string> _caAddressStates;
        private HashSet<string> _caAddressUnits;
        private HashSet<string> _caAddressPoBox;
        private HashSet<string> _caAddressStationIds;
        private HashSet<string> _caAddressStreetDirections;
        private HashSet<string> _caAddressStreetTypes;
        private HashSet<string> _caAddressDeliveryIdentifiers;
        private HashSet<string> _caAddressFloors;
        private HashSet<string> _nzAddressPatterns;
        private HashSet<string> _nzAddressCities;
        private HashSet<string> _nzAddressPostCodes;
        private HashSet<string> _nzAddressCountries;
        private HashSet<string> _nzAddressUnits;
        private HashSet<string> _nzAddressStreetTypes;
        private HashSet<string> _nzAddressStreetDirections;
        private HashSet<string> _nzAddressFloors;
        private HashSet<string> _nzAddressPoBox;
        private HashSet<string> _aLikeAddressPatterns;
        private HashSet<string> _aLikeAddressStreetTypes;
        private HashSet<string> _aLikeAddressStreetDirections;
        private HashSet<string> _aLikeAddressUnits;
        private HashSet<string> _aLikeAddressFloors;
        private HashSet<string> _aLikeAddressUnitTypes;
        private HashSet<string> _inAddressPatterns;
        private InAddressPinCodes _inAddressPinCodes;
        private HashSet<string> _inAddressUnits;
        private HashSet<string> _inAddressStreetTypes;
        private HashSet<string> _inAddressStreetDirections;
        private HashSet<string> _inAddressFloors;
        private HashSet<string> _inAddressPostBox;
        private HashSet<string> _inAddressCountries;
        private HashSet<string> _negotiablesKeywords;
        private HashSet<string> _negotiablesPatterns;
        private HashSet<string> _currencyPatterns;
        private HashSet<string> _surnamesPrefixes;
        private HashSet<string> _termsDefintionPatterns;
        private HashSet<string> _termsDefintionTableTitleText;
        private HashSet<string> _termDefinitionInsideDelimiterText;
        private HashSet<string> _termDefinitionSingleWordTermExclusionsText;
        private HashSet<string> _termsDefinitionWithFormattingOnlyStartingWordsExclusions;
        private Dictionary<string, HashSet<string>> _termDefinitionInconsistentCapsExclusions;
        private HashSet<string> _termsDefintionSectionTitleText;
        private HashSet<string> _lastNamesInclusive;
        private HashSet<string> _rawNumberingPatterns;
        private HashSet<string> _numberingKeyWords;
        private HashSet<string> _referenceKeyWords;
        private HashSet<string> _referenceNumberingPatterns;
        private HashSet<string> _referenceNumberingKeywords;
        private HashSet<string> _referenceDefinitionIndicatorKeywords;
        private HashSet<string> _referenceClusterPatterns;
        private HashSet<string> _referenceClusterSeparatorKeywords;
        private HashSet<string> _referenceClusterPrecedingKeywords;
        private HashSet<string> _referenceClusterConjuctionKeywords;
        private HashSet<string> _referenceClausePrecedingKeywords;
        private HashSet<string> _referenceClauseFollowingKeywords;
        private HashSet<string> _referenceClausePatterns;
        private HashSet<string> _referenceBroken;
        private HashSet<string> _referenceDefinitionPrecedingCommonWords;
        private HashSet<string> _referenceDefinitionPrecedingKeywords;
        private HashSet<string> _referenceDefinitionPatterns;
        private HashSet<string> _referenceDirectionDependentAboveKeywords;
        private HashSet<string> _referenceDirectionIndependentAboveKeywords;
        private HashSet<string> _referenceDirectionDependentBelowKeywords;
        private HashSet<string> _referenceDirectionIndependentBelowKeywords;
        private HashSet<string> _referenceDirectionCurrentKeywords;
        private HashSet<string> _referenceFirstLevelKeywords;
        private HashSet<string> _referenceIgnoredTextFollowing;
        private HashSet<string> _referenceNestedLevelKeywords;
        private HashSet<string> _referenceNotFoundIgnoredTextContains;
        private HashSet<string> _referenceNotFoundIgnoredTextFollowing;
        private HashSet<string> _referenceNotFoundIgnoredText;
        private HashSet<string> _referenceNotFoundWithNoMatchingFormatIgnoredText;
        private HashSet<string> _referenceProximityHereKeywords;
        private HashSet<string> _referenceProximityNearKeywords;
        private HashSet<string> _referenceProximityFarKeywords;
        private HashSet<string> _referenceRangeKeywords;
        private HashSet<string> _referenceRelativeChildKeywords;
        private HashSet<string> _referenceTargetKeywords;
        private HashSet<string> _typedListHeadingKeywords;
        private Dictionary<string, string> _legislationAbbreviations;
        private HashSet<string> _usLegislationKeywords;
        private HashSet<string> _legislationExtendedKeywords;
        private HashSet<string> _usLegislationPatterns;
        private HashSet<string> _legislationExtendedPatterns;
        private List<string> _legislationUsStateBlueBookPatterns;
        private List<string> _legislationUsStateILPatterns;
        private List<string> _legislationUsStateORPatterns;
        private Dictionary<string, string> _usLegislationSubjectsStateCA;
        private Dictionary<string, string> _usLegislationSubjectsStateMD;
        private Dictionary<string, string> _usLegislationSubjectsStateNY;
        private Dictionary<string, string> _usLegislationSubjectsStateTX;
        private List<string> _rulesUsStateORPatterns;
        private Dictionary<string, HashSet<string>> _legislationUsStateILActs;
        private Dictionary<string, HashSet<string>> _usLegislationCodeChapters;
        private Dictionary<string, string> _usLegislationNamesOfActs;
        private Dictionary<string, string> _usCitationDistrictAbbreviations;
        private HashSet<string> _usLegislationFullCodeNamePatterns;
        private HashSet<string> _legislationTreasureRegulationKeywords;
        private HashSet<string> _usCitationDbIdAndElectronicReportNumbers;
        private HashSet<string> _usCitationPatterns;
        private HashSet<string> _usCitationPatternsFederal;
        private HashSet<string> _usCitationPatternsState;
        private Dictionary<string, string> _usReporterAbbreviations;
        private Dictionary<string, string> _usReporterAbbreviationsFederal;
        private Dictionary<string, string> _usReporterAbbreviationsState;
        private HashSet<string> _justiceTitles;
        private HashSet<string> _courtsOfAppeals;
        private HashSet<string> _courtsOfAppealsIdentifier;
        private HashSet<string> _usDistrict;
        private HashSet<string> _usTerritory;
        private HashSet<string> _usCourtNameAndDate;
        private HashSet<string> _usDocketNumber;
        private HashSet<string> _usCitationsNameSignals;
        private HashSet<string> _ukLegislationPatterns;
        private HashSet<string> _ukCitationPatterns;
        private HashSet<UkLegislationAct> _ukLegislationActs;
        private Dictionary<string, string> _ukCourtNames;
        private Dictionary<string, HashSet<string>> _ukReporterAbbreviations;
        private HashSet<string> _ukRegnalYears;
        private HashSet<string> _caLegislationPatterns;
        private HashSet<string> _caCitationPatterns;
        private HashSet<string> _caLegislationActs;
        private Dictionary<string, HashSet<string>> _caCourtNames;
        private Dictionary<string, HashSet<string>> _caReporterAbbreviations;
        private HashSet<string> _ausLegislationPatterns;
        private HashSet<string> _ausCitationPatterns;
        private HashSet<string> _ausLegislationActs;
        private Dictionary<string, HashSet<string>> _ausCourtNames;
        private Dictionary<string, HashSet<string>> _ausReporterAbbreviations;
        private HashSet<string> _ausParentheticalClauses;
        private HashSet<string> _nzLegislationPatterns;
        private HashSet<string> _nzCitationPatterns;
        private HashSet<string> _nzLegislationActs;
        private Dictionary<string, HashSet<string>> _nzCourtNames;
        private Dictionary<string, HashSet<string>> _nzReporterAbbreviations;
        private HashSet<string> _nzMaoriLandCourtNames;
        private HashSet<string> _versusKeywords;
        private HashSet<string> _usGovernmentAgencies;
        private HashSet<string> _canadianGovernmentAgencies;
        private HashSet<string> _europeanAgencies;
        private HashSet<string> _unitedNationsProgramsAndAgencies;
        private HashSet<string> _ukGovernmentAgencies;
        private HashSet<string> _nonGovernmentDepartments;
        private HashSet<string> _ausGovernmentAgencies;
        private HashSet<string> _departmentsAndAgenciesPatterns;
        private HashSet<string> _departmentsAndAgenciesStopWords;
        private HashSet<string> _worldLocationDirections;
        private HashSet<string> _worldLocationKeywords;
        private HashSet<string> _worldLocationPatterns;
        private Dictionary<string, long> _termsUndefinedExclusions;
        private HashSet<string> _termsUndefinedHaveToBe;
        private HashSet<string> _termsUndefinedMustBeDividedByPrepositions;
        private HashSet<string> _termsUndefinedLeadingWordsToDrop;
        private HashSet<string> _pronouns;
        private HashSet<string> _holidays;
        private HashSet<string> _termDefinitionIgnoreTriggers;
        private HashSet<string> _termDefinitionIgnoreTriggersComma;
        private HashSet<string> _usTimeZones;
        private HashSet<string> _usTimeZonePatterns;
        private HashSet<string> _cultures;
        private HashSet<string> _policiesAndStandards;
        private HashSet<string> _writtenNumberPatterns;
        private HashSet<string> _unitPatterns;
        private HashSet<string> _unitExclusions;
        private HashSet<string> _oxfordCommaTriggers;
        private HashSet<string> _oxfordCommaPatternsSuggestions;
        private HashSet<string> _oxfordCommaPatternsHits;
        private HashSet<string> _oxfordCommaSentenceStartExclusionCategoryTrigger;
        private HashSet<string> _oxfordCommaSentenceStartExclusionWordTrigger;
        private HashSet<string> _oxfordCommaSentenceStartExclusionsTriggered;
        private HashSet<string> _oxfordCommaSentenceStartExclusions;
        private HashSet<string> _toaHeaderNames;
        private HashSet<string> _toaEntryPatterns;
        private HashSet<string> _citationCaseNameKeyWordsPrecedingPotentialNumber;

        #endregion Backing Fields

        #region Properties

        /// <summary>
        /// Each property of this shape passes its backing field by reference, with its file name,
        /// to a loader that reads the file once on first access and returns the same object
        /// afterwards.
        /// </summary>
        public HashSet<string> AbbreviationPatterns => GetHashSetString(ref _abbreviationPatterns, AbbreviationPatternsFileName);

        /// <summary>
        /// The null check before the call lets reads after the first skip the lock once the field
        /// is set.
        /// </summary>
        public HashSet<string> AbbreviationDelimiters => _abbreviationDelimiters ?? GetHashSetString(ref _abbreviationDelimiters, AbbreviationDelimitersFileName);

        public HashSet<string> AbbreviationUnknownPatterns => GetHashSetString(ref _abbreviationUnknownPatterns, AbbreviationUnknownPatternsFileName);

        public HashSet<string> AbbreviationsCaseSensitive => GetHashSetString(ref _abbreviationsCaseSensitive, AbbreviationsCaseSensitiveFileName);

        public HashSet<string> AbbreviationsIgnoreUnlessInLoa => GetHashSetString(ref _abbreviationsIgnoreUnlessInLoa, AbbreviationsIgnoreUnlessInLoaFileName);

        public HashSet<string> AbbreviationsTableHeadings => GetHashSetString(ref _abbreviationsTableHeadings, AbbreviationsTableHeadingsFileName);
        public HashSet<string> AbbreviationsLoaTableHeadings => GetHashSetString(ref _abbreviationsLoaTableHeadings, AbbreviationsLoaTableHeadingsFileName);
        

        public Dictionary<string, string> AcronymSubstitutions => GetDictionaryString(ref _acronymSubstitutions, AcronymSubstitutionsFileName);

        public HashSet<string> AustralianBusinessNumbers => GetHashSetString(ref _australianBusinessNumbers, AustralianBusinessNumbersFileName);

        /// <summary>
        /// A single comparer argument is the storage comparer, so membership here ignores case;
        /// properties passing none compare members case-sensitively.
        /// </summary>
        public HashSet<string> BetweenPunctuation => GetHashSetString(ref _betweenPunctuation, BetweenPunctuationFileName, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Numeric tables like this one parse each value into a long; ProcessCardinal reads this
        /// one during construction to build CardinalNumbersByValue.
        /// </summary>
        public Dictionary<string, long> CardinalNumbers => GetDictionaryString(ref _cardinalNumbers, CardinalNumbersFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> CitationLeadingText => GetHashSetString(ref _citationLeadingText, CitationLeadingTextFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> CitationSignals => GetHashSetString(ref _citationSignals, CitationSignalsFileName, StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, long> CardinalFractions => GetDictionaryString(ref _cardinalFractions, CardinalFractionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> CorporationLocations => GetHashSetString(ref _corporationLocations, CorporationLocationsFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Company tree loaded from the corporations file on first access.
        /// </summary>
        public DictionaryCompanyTreeNode Corporations
        {
            get
            {
                lock (_dictionaryLock)
                {
                    if (_corporations == null)
                    {
                        // Reading Punctuated while holding _dictionaryLock re-enters the same lock
                        // on the same thread, which is allowed. If ReadCompanies throws,
                        // _corporations stays null, so the next access tries the file again,
                        // unlike the helper-based loaders.
                        _corporations = ReadCompanies(_dictionariesFolderPath + CorporationsFileName, Punctuated);
                    }

                    return _corporations;
                }
            }
        }

        /// <summary>
        /// ProcessIncorporated adds derived period and no-period pairs to this table during
        /// construction, on top of the file's entries.
        /// </summary>
        public Dictionary<string, string> CorporationWordEquivalents => GetDictionaryString(ref _corporationWordEquivalents, CompanyWordEquivalentsFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, long> DatePeriods => GetDictionaryString(ref _datePeriods, DatePeriodsFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, long> DatePeriodModifiers => GetDictionaryString(ref _datePeriodModifiers, DatePeriodModifiersFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, long> DatePeriodRelative => GetDictionaryString(ref _datePeriodRelative, DatePeriodRelativeFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// ProcessDayAndMonth rewrites its values during construction, so afterwards they hold day
        /// numbers rather than the file's codes.
        /// </summary>
        public Dictionary<string, long> DaysOfWeek => GetDictionaryString(ref _daysOfWeek, DaysOfWeekFileName);

        /// <summary>
        /// Its file name is empty; the constructor fills it through ProcessDayAndMonth with every
        /// day key and its reduced number.
        /// </summary>
        public Dictionary<string, long> DaysOfWeekCaseInsensitive => GetDictionaryString(ref _daysOfWeekCaseInsensitive, "", StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> EditingMistakesCommonTypos => GetDictionaryString(ref _editingMistakesCommonTypos, EditingMistakesCommonTyposFileName, StringComparer.OrdinalIgnoreCase);
        public HashSet<string> EditingMistakesNumberDiscrepancyStopWords => GetHashSetString(ref _editingMistakesNumberDiscrepancyStopWords, EditingMistakesNumberDiscrepancyStopWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ElementReferenceBetween => GetHashSetString(ref _elementReferenceBetween, ElementReferenceBetweenFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ElementReferenceLeading => GetHashSetString(ref _elementReferenceLeading, ElementReferenceLeadingFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ElementReferenceNot => GetHashSetString(ref _elementReferenceNot, ElementReferenceNotFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ElementReferenceRefersToAStep => GetHashSetString(ref _elementReferenceRefersToAStep, ElementReferenceRefersToAStepFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> EndingParagraph => GetHashSetString(ref _endingParagraph, EndingParagraphFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Contractions => GetHashSetString(ref _contractions, ContractionsFileName, StringComparer.OrdinalIgnoreCase);
        public HashSet<string> EditingCheckerPrefixesIgnored => GetHashSetString(ref _editingCheckerPrefixesIgnored, EditingCheckerPrefixesIgnoredFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> EditingMistakesDuplicateStopWords => GetHashSetString(ref _editingMistakesDuplicateStopWords, EditingMistakesDuplicateStopWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> EditingMistakesNotEndOfSentenceLexemes => GetHashSetString(ref _editingMistakesNotEndOfSentenceLexemes, EditingMistakesNotEndOfSentenceLexemesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Figure => GetHashSetString(ref _figure, FigureFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// These three are char-to-char tables; the reader decodes each file's string pairs through
        /// ConvertToCharacterDictionary.
        /// </summary>
        public Dictionary<char, char> FontSymbolSubstitution => GetDictionary(ref _fontSymbolSubstitution, FontSymbolSubstitutionFileName);
        public Dictionary<char, char> FontWingdingsSubstitution => GetDictionary(ref _fontWingdingsSubstitution, FontWingdingsSubstitutionFileName);
        public Dictionary<char, char> FontMarlettSubstitution => GetDictionary(ref _fontMarlettSubstitution, FontMarlettSubstitutionFileName);

        public HashSet<string> ForeignPatentAbbreviations => GetHashSetString(ref _foreignPatentAbbreviations, ForeignPatentAbbreviationsFileName);
        public HashSet<string> Fractions => GetHashSetString(ref _fractions, FractionsFileName);

        public HashSet<string> GivenNames => GetHashSetString(ref _givenNames, GivenNamesFileName);

        /// <summary>
        /// Numeric table whose keys ignore case; the meaning of its numbers is left to the code
        /// that reads it.
        /// </summary>
        public Dictionary<string, long> Inappropriate => GetDictionaryString(ref _inappropriate, InappropriateFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> InconsistentPhrasesWarningWords => GetHashSetString(ref _inconsistentPhrasesWarningWords, InconsistentPhrasesWarningWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> InconsistentPhrasesWeakWords => GetHashSetString(ref _inconsistentPhrasesWeakWords, InconsistentPhrasesWeakWordsFileName , StringComparer.OrdinalIgnoreCase);

        public HashSet<string> IncorporatedCompanyNameDoesNotContain => GetHashSetString(ref _incorporatedCompanyNameDoesNotContain, IncorporatedCompanyNameDoesNotContainFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> IncorporatedEndingNotImmediatelyPrecededBy => GetHashSetString(ref _incorporatedEndingNotImmediatelyPrecededBy, IncorporatedEndingNotImmediatelyPrecededByFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> IrregularPlurals => GetDictionaryString(ref _irregularPlurals, IrregularPluralsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> SingularNounsEndingWithS => GetHashSetString(ref _singularNounsEndingWithS, SingularNounsEndingWithSFileName, StringComparer.OrdinalIgnoreCase);
        public HashSet<string> MeasurementMagnitudeModifier => GetHashSetString(ref _measurementMagnitudeModifier, MeasurementMagnitudeModifierFileName);

        public HashSet<string> Measurements => GetHashSetString(ref _measurements, MeasurementsFileName);

        /// <summary>
        /// Like DaysOfWeek, its values are reduced to month numbers during construction.
        /// </summary>
        public Dictionary<string, long> Months => GetDictionaryString(ref _months, MonthsFileName);

        public Dictionary<string, long> MultiplicativeWords => GetDictionaryString(ref _multiplicativeWords, MultiplicativeWordsFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// These three pass OrdinalIgnoreCase twice: the first governs the outer keys and the
        /// second goes to the reader for the inner sets.
        /// </summary>
        public Dictionary<string, HashSet<string>> MustBeFollowedBy => GetDictionaryString(ref _mustBeFollowedBy, MustBeFollowedByFileName, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, HashSet<string>> MustNotBeFollowedBy => GetDictionaryString(ref _mustNotBeFollowedBy, MustNotBeFollowedByFileName, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, HashSet<string>> MustBePrecededBy => GetDictionaryString(ref _mustBePrecededBy, MustBePrecededByFileName, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> NameHyphenatedSuffixes => GetHashSetString(ref _nameHyphenatedSuffixes, NameHyphenatedSuffixesFileName, StringComparer.OrdinalIgnoreCase);
        public HashSet<string> NamePrefixes => GetHashSetString(ref _namePrefixes, NamePrefixesFileName);

        public HashSet<string> NameSuffixes => GetHashSetString(ref _nameSuffixes, NameSuffixesFileName);

        public HashSet<string> NumberLeading => GetHashSetString(ref _numberLeading, NumberLeadingFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keys match ignoring case; ProcessOrdinal splits this table into abbreviated and
        /// full-length tables during construction.
        /// </summary>
        public Dictionary<string, long> OrdinalNumbers => GetDictionaryString(ref _ordinalNumbers, OrdinalNumbersFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> OrdinalNumberEndings => GetHashSetString(ref _ordinalNumberEndings, OrdinalNumberEndingsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Page => GetHashSetString(ref _page, PageFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Prefix => GetHashSetString(ref _prefix, PrefixFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The punctuated tree is loaded with no comparers; ProcessCompanies uses it to tokenize
        /// company names.
        /// </summary>
        public DictionaryStringTreeNode Punctuated => GetDictionaryStringTreeNode(ref _punctuated, PunctuatedFileName);

        public HashSet<string> PunctuatedAsHashSet
        {
            get
            {
                lock (_dictionaryLock)
                {
                    // The set is assigned before it is filled, so if reading Punctuated throws,
                    // the empty set stays and is returned from then on.
                    if (_punctuatedAsHashSet == null)
                    {
                        _punctuatedAsHashSet = new HashSet<string>();
                        Punctuated.AddToCollection(_punctuatedAsHashSet, string.Empty);
                    }

                    return _punctuatedAsHashSet;
                }
            }
        }

        public Dictionary<string, long> QuarterYears => GetDictionaryString(ref _quarterYears, QuarterYearsFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> References => GetDictionaryString(ref _references, ReferencesFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This and ReferencesExternalConnectorsReverseOrder read the same file into two separate
        /// trees, the second with reverseLineOrder set, so each loads on its own first use.
        /// </summary>
        public DictionaryStringTreeNode ReferencesExternalConnectors => GetDictionaryStringTreeNode(ref _referencesExternalConnectors, ReferencesExternalConnectorsFileName, storageComparer: StringComparer.OrdinalIgnoreCase, readerComparer: StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalConnectorModifiers => GetHashSetString(ref _referencesExternalConnectorModifiers, ReferencesExternalConnectorModifiersFileName, StringComparer.OrdinalIgnoreCase);

        public DictionaryStringTreeNode ReferencesExternalConnectorsReverseOrder => GetDictionaryStringTreeNode(ref _referencesExternalConnectorsReverseOrder, ReferencesExternalConnectorsFileName, storageComparer: StringComparer.OrdinalIgnoreCase, readerComparer: StringComparer.OrdinalIgnoreCase, reverseLineOrder: true);

        /// <summary>
        /// The only tree here that sets normalizeApostrophe, which ReadFromFile receives.
        /// </summary>
        public DictionaryStringTreeNode ReferencesExternalDocuments => GetDictionaryStringTreeNode(ref _referencesExternalDocuments, ReferencesExternalDocumentsFileName, storageComparer: StringComparer.OrdinalIgnoreCase, readerComparer: StringComparer.OrdinalIgnoreCase, normalizeApostrophe: true);

        public DictionaryStringTreeNode ReferencesExternalDocumentsWithoutLeadingWord => GetDictionaryStringTreeNode(ref _referencesExternalDocumentsWithoutLeadingWord, ReferencesExternalDocumentsWithoutLeadingWordFileName, storageComparer: StringComparer.OrdinalIgnoreCase, readerComparer: StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalDocumentsMustContain => GetHashSetString(ref _referencesExternalDocumentsMustContain, ReferencesExternalDocumentsMustContainFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalMultipleSectionConnectors => GetHashSetString(ref _referencesExternalMultipleSectionConnectors, ReferencesExternalMultipleSectionConnectorsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalRelativeSection => GetHashSetString(ref _referencesExternalRelativeSection, ReferencesExternalRelativeSectionFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalSectionStopWords => GetHashSetString(ref _referencesExternalSectionStopWords, ReferencesExternalSectionStopWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferencesExternalDocumentsConnectors => GetHashSetString(ref _referencesExternalDocumentsConnectors, ReferencesExternalDocumentsConnectorsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> WorldLocationsPrefixes => GetHashSetString(ref _worldLocationsPrefixes, WorldLocationsPrefixesFileName);

        public DictionaryStringTreeNode SelfReinforcingPhrasesCaseSensitive => GetDictionaryStringTreeNode(ref _selfReinforcingPhrasesCaseSensitive, SelfReinforcingPhrasesCaseSensitiveFileName);

        public DictionaryStringTreeNode SelfReinforcingPhrasesCaseInsensitive => GetDictionaryStringTreeNode(ref _selfReinforcingPhrasesCaseInsensitive, SelfReinforcingPhrasesCaseInsensitiveFileName, storageComparer: StringComparer.OrdinalIgnoreCase, readerComparer: StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loaded first by this property and then read again in the constructor, that time with a
        /// case-insensitive comparer handed to the reader.
        /// </summary>
        public Dictionary<string, HashSet<string>> SimilarSpellingExceptions => GetDictionaryString(ref _similarSpellingExceptions, SimilarSpellingExceptionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> SimilarSpellingInsertSpaceBeforeNumber => GetHashSetString(ref _similarSpellingInsertSpaceBeforeNumber, SimilarSpellingInsertSpaceBeforeNumberFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Values are lists, so each key keeps all its values in file order.
        /// </summary>
        public Dictionary<string, List<string>> SpellingInvalid => GetDictionaryString(ref _spellingInvalid, SpellingInvalidFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Both spelling tables are read through DictionarySpelling.AddFromFile and ignore case in
        /// their keys.
        /// </summary>
        public Dictionary<string, DictionarySpelling> SpellingValid => GetDictionaryString(ref _spellingValid, SpellingValidFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, DictionarySpelling> SpellingValidScientific => GetDictionaryString(ref _spellingValidScientific, SpellingValidScientificFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Surnames => GetHashSetString(ref _surnames, SurnamesFileName);

        public HashSet<string> TitleLowercase => GetHashSetString(ref _titleLowercase, TitleLowercaseFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// IsUnit reads this table through the shared instance; its keys compare case-sensitively.
        /// </summary>
        public Dictionary<string, string> Units => GetDictionaryString(ref _units, UnitsFileName);

        public HashSet<string> UnitsOfMeasurement => GetHashSetString(ref _unitsOfMeasurement, UnitsOfMeasurementFileName);

        public HashSet<string> UncountableMedicalSuffixes => GetHashSetString(ref _uncountableMedicalSuffixes, UncountableMedicalSuffixesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> WebDomains => GetHashSetString(ref _webDomains, WebDomainsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> YearPrecededBy => GetHashSetString(ref _yearPrecededBy, YearPrecededByFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisQuantifiers => GetHashSetString(ref _antecedentBasisQuantifiers, AntecedentBasisQuantifiersFileName, StringComparer.OrdinalIgnoreCase);
        public HashSet<string> AntecedentBasisDemonstratives => GetHashSetString(ref _antecedentBasisDemonstratives, AntecedentBasisDemonstrativesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisSubPhraseBreakingWords => GetHashSetString(ref _antecedentBasisSubPhraseBreakingWords, AntecedentBasisSubPhraseBreakingWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisIndefiniteArticles => GetHashSetString(ref _antecedentBasisIndefiniteArticles, AntecedentBasisIndefiniteArticlesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisDefiniteArticles => GetHashSetString(ref _antecedentBasisDefiniteArticles, AntecedentBasisDefiniteArticlesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisIndefiniteSubstitutes => GetHashSetString(ref _antecedentBasisIndefiniteSubstitutes, AntecedentBasisIndefiniteSubstitutesFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Passes only a storage comparer, so the node ignores case while the reader receives no
        /// comparer.
        /// </summary>
        public DictionaryStringTreeNode AntecedentBasisIndefiniteSubstitutesPlus => GetDictionaryStringTreeNode(ref _antecedentBasisIndefiniteSubstitutesPlus, AntecedentBasisIndefiniteSubstitutesPlusFileName, storageComparer: StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisTheExclusions => GetHashSetString(ref _antecedentBasisTheExclusions, AntecedentBasisTheExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisIgnoreWords => GetHashSetString(ref _antecedentBasisIgnoreWords, AntecedentBasisIgnoreWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisLastWordExclusionTags => GetHashSetString(ref _antecedentBasisLastWordExclusionTags, AntecedentBasisLastWordExclusionTagsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisUncountableNouns => GetHashSetString(ref _antecedentBasisUncountableNouns, AntecedentBasisUncountableNounsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisPrecededIndefiniteArticleValidationPhrases => GetHashSetString(ref _antecedentBasisPrecededIndefiniteArticleValidationPhrases, AntecedentBasisPrecededIndefiniteArticleValidationPhrasesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> AntecedentBasisFollowedIndefiniteArticleValidationPhrases => GetHashSetString(ref _antecedentBasisFollowedIndefiniteArticleValidationPhrases, AntecedentBasisFollowedIndefiniteArticleValidationPhrasesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> UndefinedTermsExclusions => GetHashSetString(ref _undefinedTermsExclusions, UndefinedTermsExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> UndefinedTermsStartExclusionTags => GetHashSetString(ref _undefinedTermsStartExclusionTags, UndefinedTermsStartExclusionTagsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> TaggerCorrections => GetHashSetString(ref _taggerCorrections, TaggerCorrectionsFileName, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Set of Currency objects built from row values; duplicates are decided by Currency's own
        /// equality.
        /// </summary>
        public HashSet<Currency> Currencies => GetHashSet<Currency>(ref _currencies, CurrenciesFileName);
        public HashSet<string> NamePatterns => GetHashSetString(ref _namePatterns, NamePatternsFileName);
        public HashSet<string> NameSimplePatterns => GetHashSetString(ref _nameSimplePatterns, NameSimplePatternsFileName);

        public HashSet<string> NameSingleWordExclusions => GetHashSetString(ref _nameSingleWordExclusions, NameSingleWordExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        #region Address Properties

        /// <summary>
        /// Keys are the zero-padded five-character codes produced by the reader.
        /// </summary>
        public Dictionary<string, UsPostalCode> UsAddressPostalCodes => GetDictionaryString(ref _usAddressPostalCodes, UsAddressPostalCodesFileName);
        /// <summary>
        /// Keyed by state code, not by name; the constructor walks its values to build
        /// UsAddressStatesStartsWith.
        /// </summary>
        public Dictionary<string, Locations.US.UsState> UsAddressStates => GetDictionaryString(ref _usAddressStates, UsAddressStatesFileName);

        public HashSet<string> UsAddressSecondaryUnit => GetHashSetString(ref _usAddressSecondaryUnit, UsAddressSecondaryUnitFileName);

        public HashSet<string> UsAddressCountries => GetHashSetString(ref _usAddressCountries, UsAddressCountriesFileName);

        public HashSet<string> UsAddressCounties => GetHashSetString(ref _usAddressCounties, UsAddressCountiesFileName);

        public HashSet<string> UsAddressStreetSuffixes => GetHashSetString(ref _usAddressStreetSuffixes, UsAddressStreetSuffixesFileName);

        public HashSet<string> UsAddressStreetPrefixes => GetHashSetString(ref _usAddressStreetPrefixes, UsAddressStreetPrefixesFileName);

        public HashSet<string> UsAddressPatterns => GetHashSetString(ref _usAddressPatterns, UsAddressPatternsFileName);

        public HashSet<string> AddressPoBox => GetHashSetString(ref _addressPoBox, AddressPoBoxFileName);

        // ReSharper disable once CommentTypo
        public HashSet<string> UkAddressPatterns => GetHashSetString(ref _ukAddressPatterns, UkAddressPatternsFileName);

        public HashSet<string> UkAddressCities => GetHashSetString(ref _ukAddressCities, UkAddressCitiesFileName);

        public HashSet<string> UkAddressPostCodes => GetHashSetString(ref _ukAddressPostCodes, UkAddressPostCodesFileName);

        public HashSet<string> UkAddressCountries => GetHashSetString(ref _ukAddressCountries, UkAddressCountriesFileName);

        public HashSet<string> UkAddressCounties => GetHashSetString(ref _ukAddressCounties, UkAddressCountiesFileName);

        public HashSet<string> UkAddressUnits => GetHashSetString(ref _ukAddressUnits, UkAddressUnitsFileName);

        public HashSet<string> UkAddressStreetTypes => GetHashSetString(ref _ukAddressStreetTypes, UkAddressStreetTypesFileName);

        public HashSet<string> UkAddressStreetDirections => GetHashSetString(ref _ukAddressStreetDirections, UkAddressStreetDirectionsFileName);

        public HashSet<string> UkAddressFloors => GetHashSetString(ref _ukAddressFloors, UkAddressFloorsFileName);

        public HashSet<string> AusAddressPatterns => GetHashSetString(ref _ausAddressPatterns, AusAddressPatternsFileName);

        public HashSet<string> AusAddressCities => GetHashSetString(ref _ausAddressCities, AusAddressCitiesFileName);

        public HashSet<string> AusAddressPostCodes => GetHashSetString(ref _ausAddressPostCodes, AusAddressPostCodesFileName);

        public HashSet<string> AusAddressCountries => GetHashSetString(ref _ausAddressCountries, AusAddressCountriesFileName);

        public HashSet<string> AusAddressStates => GetHashSetString(ref _ausAddressStates, AusAddressStatesFileName);

        public HashSet<string> AusAddressUnits => GetHashSetString(ref _ausAddressUnits, AusAddressUnitsFileName);

        public HashSet<string> AusAddressFloors => GetHashSetString(ref _ausAddressFloors, AusAddressFloorsFileName);

        public HashSet<string> AusAddressPoBox => GetHashSetString(ref _ausAddressPoBox, AusAddressPoBoxFileName);

        public HashSet<string> AusAddressStreetTypes => GetHashSetString(ref _ausAddressStreetTypes, AusAddressStreetTypesFileName);

        public HashSet<string> AusAddressStreetDirections => GetHashSetString(ref _ausAddressStreetDirections, AusAddressStreetDirectionsFileName);

        public AusAddressCache AusAddressMapping
        {
            get
            {
                // Same lock, create, read pattern as the loader helpers, written out for the cache
                // type; the object is assigned before the read, so a failed read leaves it in
                // place.
                lock (_dictionaryLock)
                {
                    if (_ausAddressMapping == null)
                    {
                        _ausAddressMapping = new AusAddressCache();
                        GetParallelDictionaryReader(_ausAddressMapping, AusAddressMappingFileName).Read(_dictionariesFolderPath);
                    }


                    return _ausAddressMapping;
                }
            }
        }

        public HashSet<string> CaAddressPatterns => GetHashSetString(ref _caAddressPatterns, CaAddressPatternsFileName);

        public HashSet<string> CaAddressCities => GetHashSetString(ref _caAddressCities, CaAddressCitiesFileName);

        public HashSet<string> CaAddressPostCodes => GetHashSetString(ref _caAddressPostCodes, CaAddressPostCodesFileName);

        public HashSet<string> CaAddressCountries => GetHashSetString(ref _caAddressCountries, CaAddressCountriesFileName);

        public HashSet<string> CaAddressStates => GetHashSetString(ref _caAddressStates, CaAddressStatesFileName);

        public HashSet<string> CaAddressUnits => GetHashSetString(ref _caAddressUnits, CaAddressUnitsFileName);

        public HashSet<string> CaAddressPoBox => GetHashSetString(ref _caAddressPoBox, CaAddressPoBoxFileName);

        public HashSet<string> CaAddressStationIds => GetHashSetString(ref _caAddressStationIds, CaAddressStationIdsFileName);

        public HashSet<string> CaAddressStreetDirections => GetHashSetString(ref _caAddressStreetDirections, CaAddressStreetDirectionsFileName);

        public HashSet<string> CaAddressStreetTypes => GetHashSetString(ref _caAddressStreetTypes, CaAddressStreetTypesFileName);

        public HashSet<string> CaAddressDeliveryIdentifiers => GetHashSetString(ref _caAddressDeliveryIdentifiers, CaAddressDeliveryIdentifiersFileName);

        public HashSet<string> CaAddressFloors => GetHashSetString(ref _caAddressFloors, CaAddressFloorsFileName);

        public HashSet<string> NzAddressPatterns => GetHashSetString(ref _nzAddressPatterns, NzAddressPatternsFileName);

        public HashSet<string> NzAddressCities => GetHashSetString(ref _nzAddressCities, NzAddressCitiesFileName);

        public HashSet<string> NzAddressPostCodes => GetHashSetString(ref _nzAddressPostCodes, NzAddressPostCodesFileName);

        public HashSet<string> NzAddressCountries => GetHashSetString(ref _nzAddressCountries, NzAddressCountriesFileName);

        public HashSet<string> NzAddressUnits => GetHashSetString(ref _nzAddressUnits, NzAddressUnitsFileName);

        public HashSet<string> NzAddressStreetTypes => GetHashSetString(ref _nzAddressStreetTypes, NzAddressStreetTypesFileName);

        public HashSet<string> NzAddressStreetDirections => GetHashSetString(ref _nzAddressStreetDirections, NzAddressStreetDirectionsFileName);

        public HashSet<string> NzAddressFloors => GetHashSetString(ref _nzAddressFloors, NzAddressFloorsFileName);

        public HashSet<string> NzAddressPoBox => GetHashSetString(ref _nzAddressPoBox, NzAddressPoBoxFileName);

        public HashSet<string> ALikeAddressPatterns => GetHashSetString(ref _aLikeAddressPatterns, ALikeAddressPatternsFileName);

        /// <summary>
        /// Apart from the patterns file, the ALike sets ignore case, while the US, UK, AUS, CA and
        /// NZ address sets above compare case-sensitively.
        /// </summary>
        public HashSet<string> ALikeAddressStreetTypes => GetHashSetString(ref _aLikeAddressStreetTypes, ALikeAddressStreetTypesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ALikeAddressStreetDirections => GetHashSetString(ref _aLikeAddressStreetDirections, ALikeAddressStreetDirectionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ALikeAddressUnits => GetHashSetString(ref _aLikeAddressUnits, ALikeAddressUnitsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ALikeAddressFloors => GetHashSetString(ref _aLikeAddressFloors, ALikeAddressFloorsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ALikeAddressUnitTypes => GetHashSetString(ref _aLikeAddressUnitTypes, ALikeAddressUnitTypesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> InAddressPatterns => GetHashSetString(ref _inAddressPatterns, InAddressPatternsFileName);

        public InAddressPinCodes InAddressPinCodes
        {
            get
            {
                lock (_dictionaryLock)
                {
                    if (_inAddressPinCodes == null)
                    {
                        _inAddressPinCodes = new InAddressPinCodes();
                        // The reader opens the companion states file as well as this one.
                        GetParallelDictionaryReader(_inAddressPinCodes,InAddressPinCodesFileName).Read(_dictionariesFolderPath);
                    }

                    return _inAddressPinCodes;
                }
            }
        }

        public HashSet<string> InAddressUnits => GetHashSetString(ref _inAddressUnits, InAddressUnitsFileName);

        /// <summary>
        /// Among the IN address sets only the street types ignore case.
        /// </summary>
        public HashSet<string> InAddressStreetTypes => GetHashSetString(ref _inAddressStreetTypes, InAddressStreetTypesFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> InAddressStreetDirections => GetHashSetString(ref _inAddressStreetDirections, InAddressStreetDirectionsFileName);

        public HashSet<string> InAddressFloors => GetHashSetString(ref _inAddressFloors, InAddressFloorsFileName);

        public HashSet<string> InAddressPostBox => GetHashSetString(ref _inAddressPostBox, InAddressPostBoxFileName);

        public HashSet<string> InAddressCountries => GetHashSetString(ref _inAddressCountries, InAddressCountriesFileName);

        #endregion Address Properties

        #region Misc Properties

        public HashSet<string> NegotiablesKeywords => GetHashSetString(ref _negotiablesKeywords, NegotiablesKeywordsFileName);
        public HashSet<string> NegotiablesPatterns => GetHashSetString(ref _negotiablesPatterns, NegotiablesPatternsFileName);

        public HashSet<string> CurrencyPatterns => GetHashSetString(ref _currencyPatterns, CurrencyPatternsFileName);
        public HashSet<string> SurnamesPrefixes => GetHashSetString(ref _surnamesPrefixes, SurnamesPrefixesFileName);

        public HashSet<string> TermsDefintionPatterns => GetHashSetString(ref _termsDefintionPatterns, TermsDefinitionPatternsFileName);

        public HashSet<string> TermsDefintionTableTitleText => GetHashSetString(ref _termsDefintionTableTitleText, TermsDefinitionTableTitleTextFileName);

        public HashSet<string> TermDefinitionInsideDelimiterText => GetHashSetString(ref _termDefinitionInsideDelimiterText, TermDefinitionInsideDelimiterTextFileName);

        public HashSet<string> TermDefinitionSingleWordTermExclusionsText => GetHashSetString(ref _termDefinitionSingleWordTermExclusionsText, TermDefinitionSingleWordTermExclusionsFileName);

        public HashSet<string> TermsDefinitionWithFormattingOnlyStartingWordsExclusions => GetHashSetString(ref _termsDefinitionWithFormattingOnlyStartingWordsExclusions, TermsDefinitionWithFormattingOnlyStartingWordsExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, HashSet<string>> TermDefinitionInconsistentCapsExclusions => GetDictionaryString(ref _termDefinitionInconsistentCapsExclusions, TermDefinitionInconsistentCapsExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> TermsDefintionSectionTitleText => GetHashSetString(ref _termsDefintionSectionTitleText, TermsDefinitionSectionTitleTextFileName);

        #endregion Misc Properties

        #region Numbers/References Properties
        public HashSet<string> LastNamesInclusive => GetHashSetString(ref _lastNamesInclusive, LastNamesInclusiveFileName);

        public HashSet<string> RawNumberingPatterns => GetHashSetString(ref _rawNumberingPatterns, RawNumberingPatternsFileName);

        public HashSet<string> NumberingKeyWords => GetHashSetString(ref _numberingKeyWords, NumberingKeyWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceKeyWords => GetHashSetString(ref _referenceKeyWords, ReferenceKeyWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceNumberingPatterns => GetHashSetString(ref _referenceNumberingPatterns, ReferenceNumberingPatternsFileName);

        public HashSet<string> ReferenceNumberingKeywords => GetHashSetString(ref _referenceNumberingKeywords, ReferenceNumberingKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDefinitionIndicatorKeywords => GetHashSetString(ref _referenceDefinitionIndicatorKeywords, ReferenceDefinitionIndicatorKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClusterPatterns => GetHashSetString(ref _referenceClusterPatterns, ReferenceClusterPatternsFileName);

        public HashSet<string> ReferenceClusterSeparatorKeywords => GetHashSetString(ref _referenceClusterSeparatorKeywords, ReferenceClusterSeparatorKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClusterPrecedingKeywords => GetHashSetString(ref _referenceClusterPrecedingKeywords, ReferenceClusterPrecedingKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClusterConjuctionKeywords => GetHashSetString(ref _referenceClusterConjuctionKeywords, ReferenceClusterConjuctionKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClausePrecedingKeywords => GetHashSetString(ref _referenceClausePrecedingKeywords, ReferenceClausePrecedingKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClauseFollowingKeywords => GetHashSetString(ref _referenceClauseFollowingKeywords, ReferenceClauseFollowingKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceClausePatterns => GetHashSetString(ref _referenceClausePatterns, ReferenceClausePatternsFileName);

        public HashSet<string> ReferenceBroken => GetHashSetString(ref _referenceBroken, ReferenceBrokenFileName);

        public HashSet<string> ReferenceDefinitionPrecedingCommonWords => GetHashSetString(ref _referenceDefinitionPrecedingCommonWords, ReferenceDefinitionPrecedingCommonWordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDefinitionPrecedingKeywords => GetHashSetString(ref _referenceDefinitionPrecedingKeywords, ReferenceDefinitionPrecedingKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDefinitionPatterns => GetHashSetString(ref _referenceDefinitionPatterns, ReferenceDefinitionPatternsFileName);

        public HashSet<string> ReferenceDirectionDependentAboveKeywords => GetHashSetString(ref _referenceDirectionDependentAboveKeywords, ReferenceDirectionDependentAboveKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDirectionIndependentAboveKeywords => GetHashSetString(ref _referenceDirectionIndependentAboveKeywords, ReferenceDirectionIndependentAboveKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDirectionDependentBelowKeywords => GetHashSetString(ref _referenceDirectionDependentBelowKeywords, ReferenceDirectionDependentBelowKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDirectionIndependentBelowKeywords => GetHashSetString(ref _referenceDirectionIndependentBelowKeywords, ReferenceDirectionIndependentBelowKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceDirectionCurrentKeywords => GetHashSetString(ref _referenceDirectionCurrentKeywords, ReferenceDirectionCurrentFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceFirstLevelKeywords => GetHashSetString(ref _referenceFirstLevelKeywords, ReferenceFirstLevelKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceIgnoredTextFollowing => GetHashSetString(ref _referenceIgnoredTextFollowing, ReferenceIgnoredTextFollowingFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceNestedLevelKeywords => GetHashSetString(ref _referenceNestedLevelKeywords, ReferenceNestedLevelKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceNotFoundIgnoredTextContains => GetHashSetString(ref _referenceNotFoundIgnoredTextContains, ReferenceNotFoundIgnoredTextContainsFileName);

        public HashSet<string> ReferenceNotFoundIgnoredTextFollowing => GetHashSetString(ref _referenceNotFoundIgnoredTextFollowing, ReferenceNotFoundIgnoredTextFollowingFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceNotFoundIgnoredText => GetHashSetString(ref _referenceNotFoundIgnoredText, ReferenceNotFoundIgnoredTextFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceNotFoundWithNoMatchingFormatIgnoredText => GetHashSetString(ref _referenceNotFoundWithNoMatchingFormatIgnoredText, ReferenceNotFoundWithNoMatchingFormatIgnoredTextFilename);

        public HashSet<string> ReferenceProximityHereKeywords => GetHashSetString(ref _referenceProximityHereKeywords, ReferenceProximityHereKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceProximityNearKeywords => GetHashSetString(ref _referenceProximityNearKeywords, ReferenceProximityNearKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceProximityFarKeywords => GetHashSetString(ref _referenceProximityFarKeywords, ReferenceReferenceProximityFarKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceRangeKeywords => GetHashSetString(ref _referenceRangeKeywords, ReferenceRangeKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceRelativeChildKeywords => GetHashSetString(ref _referenceRelativeChildKeywords, ReferenceRelativeChildKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> ReferenceTargetKeywords => GetHashSetString(ref _referenceTargetKeywords, ReferenceTargetKeywordsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> TypedListHeadingKeywords => GetHashSetString(ref _typedListHeadingKeywords, TypedListHeadingKeywordsFileName);

        #endregion Numbers/References Properties
        #region Legislation Properties
        #region General Legislation Properties

        public Dictionary<string, string> LegislationAbbreviations => GetDictionaryString(ref _legislationAbbreviations, LegislationAbbreviationsFileName);

        public HashSet<string> UsLegislationKeywords => GetHashSetString(ref _usLegislationKeywords, UsLegislationKeywordsFileName);

        public HashSet<string> LegislationExtendedKeywords => GetHashSetString(ref _legislationExtendedKeywords, LegislationExtendedKeywordsFileName);

        public HashSet<string> UsLegislationPatterns => GetHashSetString(ref _usLegislationPatterns, UsLegislationPatternsFileName);

        public HashSet<string> LegislationExtendedPatterns => GetHashSetString(ref _legislationExtendedPatterns, LegislationExtendedPatternsFileName);
        #endregion
        #region U.S. State Legislation Properties

        /// <summary>
        /// The state pattern lists keep file order and duplicate lines, unlike the set-based
        /// pattern properties.
        /// </summary>
        public List<string> LegislationUsStateBlueBook => GetList(ref _legislationUsStateBlueBookPatterns, LegislationUsStateBlueBookPatternsFileName);

        public List<string> LegislationUsStateIL => GetList(ref _legislationUsStateILPatterns, LegislationUsStateILPatternsFileName);

        public List<string> LegislationUsStateOR => GetList(ref _legislationUsStateORPatterns, LegislationUsStateORPatternsFileName);

        public Dictionary<string, string> UsLegislationSubjectsStateCA => GetDictionaryString(ref _usLegislationSubjectsStateCA, UsLegislationSubjectsStateCAFileName);

        public Dictionary<string, string> UsLegislationSubjectsStateMD => GetDictionaryString(ref _usLegislationSubjectsStateMD, UsLegislationSubjectsStateMDFileName);

        public Dictionary<string, string> UsLegislationSubjectsStateNY => GetDictionaryString(ref _usLegislationSubjectsStateNY, UsLegislationSubjectsStateNYFileName);

        public Dictionary<string, string> UsLegislationSubjectsStateTX => GetDictionaryString(ref _usLegislationSubjectsStateTX, UsLegislationSubjectsStateTXFileName);

        public List<string> RulesUsStateOR => GetList(ref _rulesUsStateORPatterns, RulesUsStateORPatternsFileName);

        /// <summary>
        /// Uses the generic loader, which gives the outer dictionary no comparer, so its keys match
        /// case-sensitively.
        /// </summary>
        public Dictionary<string, HashSet<string>> LegislationUsStateActsIL => GetDictionary(ref _legislationUsStateILActs, LegislationUsStateActsILFileName);

        public Dictionary<string, HashSet<string>> UsLegislationCodeChapters => GetDictionaryString(ref _usLegislationCodeChapters, UsLegislationCodeChaptersFileName);

        public Dictionary<string, string> UsLegislationNamesOfActs => GetDictionaryString(ref _usLegislationNamesOfActs, UsLegislationNamesOfActsFileName);

        public Dictionary<string, string> UsCitationDistrictAbbreviations => GetDictionaryString(ref _usCitationDistrictAbbreviations, UsCitationDistrictAbbreviationsFileName);

        public HashSet<string> UsLegislationFullCodeNamePatterns => GetHashSetString(ref _usLegislationFullCodeNamePatterns, UsLegislationFullCodeNamePatternsFileName);

        public HashSet<string> LegislationTreasureRegulationKeywords => GetHashSetString(ref _legislationTreasureRegulationKeywords, LegislationTreasureRegulationKeywordsFileName);
        public HashSet<string> UsCitationDbIdAndElectronicReportNumbers => GetHashSetString(ref _usCitationDbIdAndElectronicReportNumbers, UsCitationDbIdAndElectronicReportNumbersFilename, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> UsCitationPatterns => GetHashSetString(ref _usCitationPatterns, UsCitationPatternsFileName);
        public HashSet<string> UsCitationPatternsFederal => GetHashSetString(ref _usCitationPatternsFederal, UsCitationPatternsFederalFileName);
        public HashSet<string> UsCitationPatternsState => GetHashSetString(ref _usCitationPatternsState, UsCitationPatternsStateFileName);

        public Dictionary<string, string> UsReporterAbbreviations => GetDictionaryString(ref _usReporterAbbreviations, UsReporterAbbreviationsFileName);
        public Dictionary<string, string> UsReporterAbbreviationsFederal => GetDictionaryString(ref _usReporterAbbreviationsFederal, UsReporterAbbreviationsFederalFileName);
        public Dictionary<string, string> UsReporterAbbreviationsState => GetDictionaryString(ref _usReporterAbbreviationsState, UsReporterAbbreviationsStateFileName);

        public HashSet<string> JusticeTitles => GetHashSetString(ref _justiceTitles, JusticeTitlesFileName);

        public HashSet<string> CourtsOfAppeals => GetHashSetString(ref _courtsOfAppeals, CourtsOfAppealsFileName);
        public HashSet<string> CourtsOfAppealsIdentifier => GetHashSetString(ref _courtsOfAppealsIdentifier, CourtsOfAppealsIdentifierFileName);
        public HashSet<string> UsDistrict => GetHashSetString(ref _usDistrict, UsDistrictFileName);
        public HashSet<string> UsTerritory => GetHashSetString(ref _usTerritory, UsTerritoryFileName);
        public HashSet<string> UsCourtNameAndDate => GetHashSetString(ref _usCourtNameAndDate, UsCourtNameAndDateFileName);
        public HashSet<string> UsDocketNumber => GetHashSetString(ref _usDocketNumber, UsDocketNumberFileName);

        public HashSet<string> USCitationsNameSignals => GetHashSetString(ref _usCitationsNameSignals, UsCitationNameSignalsFileName);
        #endregion
        #region U.K. Legislation Properties

        public HashSet<string> UkLegislationPatterns => GetHashSetString(ref _ukLegislationPatterns, UkLegislationPatternsFileName);
        public HashSet<string> UkCitationPatterns => GetHashSetString(ref _ukCitationPatterns, UkCitationPatternsFileName);
        /// <summary>
        /// UK acts are UkLegislationAct objects the reader builds from the name and two values.
        /// </summary>
        public HashSet<UkLegislationAct> UkLegislationActs => GetHashSet<UkLegislationAct>(ref _ukLegislationActs, UkLegislationActsFileName);
        public Dictionary<string, string> UkCourtNames => GetDictionaryString(ref _ukCourtNames, UkCourtNamesFileName);
        public Dictionary<string, HashSet<string>> UkReporterAbbreviations => GetDictionaryString(ref _ukReporterAbbreviations, UkReporterAbbreviationsFileName);
        public HashSet<string> UkRegnalYears => GetHashSetString(ref _ukRegnalYears, UkRegnalYearsFileName);
        #endregion
        #region Canadian Legislation Properties

        public HashSet<string> CaLegislationPatterns => GetHashSetString(ref _caLegislationPatterns, CaLegislationPatternsFileName);
        public HashSet<string> CaCitationPatterns => GetHashSetString(ref _caCitationPatterns, CaCitationPatternsFileName);
        public HashSet<string> CaLegislationActs => GetHashSetString(ref _caLegislationActs, CaLegislationActsFileName);
        public Dictionary<string, HashSet<string>> CaCourtNames => GetDictionaryString(ref _caCourtNames, CaCourtNamesFileName);
        public Dictionary<string, HashSet<string>> CaReporterAbbreviations => GetDictionaryString(ref _caReporterAbbreviations, CaReporterAbbreviationsFileName);
        #endregion
        #region Australian Legislation Properties

        public HashSet<string> AusLegislationPatterns => GetHashSetString(ref _ausLegislationPatterns, AusLegislationPatternsFileName);
        public HashSet<string> AusCitationPatterns => GetHashSetString(ref _ausCitationPatterns, AusCitationPatternsFileName);
        public HashSet<string> AusLegislationActs => GetHashSetString(ref _ausLegislationActs, AusLegislationActsFileName);
        public Dictionary<string, HashSet<string>> AusCourtNames => GetDictionaryString(ref _ausCourtNames, AusCourtNamesFileName);
        public Dictionary<string, HashSet<string>> AusReporterAbbreviations => GetDictionaryString(ref _ausReporterAbbreviations, AusReporterAbbreviationsFileName);
        public HashSet<string> AusParentheticalClauses => GetHashSetString(ref _ausParentheticalClauses, AusParentheticalClausesFileName);
        #endregion
        #region New Zealand Legislation Properties

        public HashSet<string> NzLegislationPatterns => GetHashSetString(ref _nzLegislationPatterns, NzLegislationPatternsFileName);
        public HashSet<string> NzCitationPatterns => GetHashSetString(ref _nzCitationPatterns, NzCitationPatternsFileName);
        public HashSet<string> NzLegislationActs => GetHashSetString(ref _nzLegislationActs, NzLegislationActsFileName);
        public Dictionary<string, HashSet<string>> NzCourtNames => GetDictionaryString(ref _nzCourtNames, NzCourtNamesFileName);
        public Dictionary<string, HashSet<string>> NzReporterAbbreviations => GetDictionaryString(ref _nzReporterAbbreviations, NzReporterAbbreviationsFileName);
        public HashSet<string> NzMaoriLandCourtNames => GetHashSetString(ref _nzMaoriLandCourtNames, NzMaoriLandCourtNamesFileName);
        #endregion
        #endregion Legislation Properties
        #region Miscellaneous Properties

        public HashSet<string> VersusKeywords => GetHashSetString(ref _versusKeywords, VersusKeywordsFileName);
        #region Government Agencies and Depts

        public HashSet<string> UsGovernmentAgencies => GetHashSetString(ref _usGovernmentAgencies, UsGovernmentAgenciesFileName);

        public HashSet<string> CanadianGovernmentAgencies => GetHashSetString(ref _canadianGovernmentAgencies, CanadianGovernmentAgenciesFileName);

        public HashSet<string> EuropeanAgencies => GetHashSetString(ref _europeanAgencies, EuropeanAgenciesFileName);

        public HashSet<string> UnitedNationsProgramsAndAgencies => GetHashSetString(ref _unitedNationsProgramsAndAgencies, UnitedNationsProgramsAndAgenciesFileName);

        public HashSet<string> UkGovernmentAgencies => GetHashSetString(ref _ukGovernmentAgencies, UkGovernmentAgenciesFileName);

        public HashSet<string> NonGovernmentDepartments => GetHashSetString(ref _nonGovernmentDepartments, NonGovernmentDepartmentsFileName);

        public HashSet<string> AusGovernmentAgencies => GetHashSetString(ref _ausGovernmentAgencies, AusGovernmentAgenciesFileName);

        public HashSet<string> DepartmentsAndAgenciesPatterns => GetHashSetString(ref _departmentsAndAgenciesPatterns, DepartmentsAndAgenciesPatternsFileName);

        public HashSet<string> DepartmentsAndAgenciesStopWords => GetHashSetString(ref _departmentsAndAgenciesStopWords, DepartmentsAndAgenciesStopWordsFileName, StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Place Names and directions

        public HashSet<string> WorldLocationDirections => GetHashSetString(ref _worldLocationDirections, WorldLocationDirectionsFileName);

        public HashSet<string> WorldLocationKeywords => GetHashSetString(ref _worldLocationKeywords, WorldLocationKeywordsFileName);

        public HashSet<string> WorldLocationPatterns => GetHashSetString(ref _worldLocationPatterns, WorldLocationPatternsFileName);
        #endregion Place Names and directions

        /// <summary>
        /// Numeric table with case-sensitive keys, unlike most term lists in this group.
        /// </summary>
        public Dictionary<string, long> TermsUndefinedExclusions => GetDictionaryString(ref _termsUndefinedExclusions, TermsUndefinedExclusionsFileName);

        public HashSet<string> TermsUndefinedHaveToBe => GetHashSetString(ref _termsUndefinedHaveToBe, TermsUndefinedHaveToBeFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> TermsUndefinedMustBeDividedByPrepositions => GetHashSetString(ref _termsUndefinedMustBeDividedByPrepositions, TermsUndefinedMustBeDividedByPrepositionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> TermsUndefinedLeadingWordsToDrop => GetHashSetString(ref _termsUndefinedLeadingWordsToDrop, TermsUndefinedLeadingWordsToDropFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Pronouns => GetHashSetString(ref _pronouns, PronounsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> Holidays => GetHashSetString(ref _holidays, HolidaysFileName);

        public HashSet<string> TermDefinitionIgnoreTriggers => GetHashSetString(ref _termDefinitionIgnoreTriggers, TermDefinitionIgnoreTriggersFileName);

        public HashSet<string> TermDefinitionIgnoreTriggersComma => GetHashSetString(ref _termDefinitionIgnoreTriggersComma, TermDefinitionIgnoreTriggersCommaFileName);

        public HashSet<string> UsTimeZones => GetHashSetString(ref _usTimeZones, UsTimeZonesFileName);
        public HashSet<string> UsTimeZonePatterns => GetHashSetString(ref _usTimeZonePatterns, UsTimeZonePatternsFileName);

        public HashSet<string> Cultures => GetHashSetString(ref _cultures, CulturesFileName);

        public HashSet<string> PoliciesAndStandards => GetHashSetString(ref _policiesAndStandards, PoliciesAndStandardsFileName);

        public HashSet<string> WrittenNumberPatterns => GetHashSetString(ref _writtenNumberPatterns, WrittenNumberPatternsFileName);

        public HashSet<string> UnitPatterns => GetHashSetString(ref _unitPatterns, UnitPatternsFileName);

        public HashSet<string> UnitExclusions => GetHashSetString(ref _unitExclusions, UnitExclusionsFileName, StringComparer.OrdinalIgnoreCase);

        public HashSet<string> OxfordCommaTriggers => GetHashSetString(ref _oxfordCommaTriggers, OxfordCommaTriggersFileName);

        // ReSharper disable once CommentTypo
        public HashSet<string> OxfordCommaPatternsSuggestions => GetHashSetString(ref _oxfordCommaPatternsSuggestions, OxfordCommaPatternsSuggestionsFileName);
        public HashSet<string> OxfordCommaPatternsHits => GetHashSetString(ref _oxfordCommaPatternsHits, OxfordCommaPatternsHitsFileName);
        public HashSet<string> OxfordCommaSentenceStartExclusionCategoryTrigger => GetHashSetString(ref _oxfordCommaSentenceStartExclusionCategoryTrigger, OxfordCommaSentenceStartExclusionCategoryTriggerFileName);
        public HashSet<string> OxfordCommaSentenceStartExclusionWordTrigger => GetHashSetString(ref _oxfordCommaSentenceStartExclusionWordTrigger, OxfordCommaSentenceStartExclusionWordTriggerFileName);
        public HashSet<string> OxfordCommaSentenceStartExclusionsTriggered => GetHashSetString(ref _oxfordCommaSentenceStartExclusionsTriggered, OxfordCommaSentenceStartExclusionsTriggeredFileName);
        public HashSet<string> OxfordCommaSentenceStartExclusions => GetHashSetString(ref _oxfordCommaSentenceStartExclusions, OxfordCommaSentenceStartExclusionsFileName);

        #endregion Misc Properties
        #region ToA Properties

        public HashSet<string> ToaHeaderNames => GetHashSetString(ref _toaHeaderNames, ToaHeaderPatternsFileName);

        public HashSet<string> ToaEntryPatterns => GetHashSetString(ref _toaEntryPatterns, ToaEntryPatternsFileName);

        public HashSet<string> CitationCaseNameKeyWordsPrecedingPotentialNumber => GetHashSetString(ref _citationCaseNameKeyWordsPrecedingPotentialNumber, CitationCaseNameKeyWordsPrecedingPotentialNumberFileName);

        #endregion

        #endregion Properties
    }
}
