/*
 * Keeps entries in a Dictionary keyed case-insensitively by Text. When an added entry lands on an
 * occupied key but differs under Comparison from every entry in that key's chain, it is linked on
 * through NextEntry; when an equal one exists, the new entry is rejected and the stored one
 * returned. With a case-sensitive Comparison, for instance, 'Bill' and 'bill' share a key and are
 * both kept. Enumeration, Get and Remove walk these chains, so each reaches chained entries as
 * well as chain heads. Merge combines dictionaries entry by entry, and WriteToFile and
 * ReadFromFile round-trip a sorted flat list of entries.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor {

    public class MicroDictionary<T> : IEnumerable<T> where T: MicroDictionaryEntry, new() {

        /// <summary>
        /// Each key holds the head of a chain of entries whose Text differ only in case.
        /// </summary>
        public readonly Dictionary<string, T> Entries;
        /// <summary>
        /// Decides whether two texts are one entry inside a chain; setting it to Ordinal keeps
        /// 'Bill' and 'bill' as separate chained entries.
        /// </summary>
        public StringComparison Comparison = StringComparison.InvariantCultureIgnoreCase; //uses OrdinalIgnoreCase for Entries dictionary

        public MicroDictionary()
        {
            Entries = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        }

        public MicroDictionary(int capacity)
        {
            Entries = new Dictionary<string, T>(capacity, StringComparer.OrdinalIgnoreCase);
        }

        public int Count => Entries.Count;

        public void Clear()
        {
            Entries.Clear();
        }

        /// <summary>
        /// Null dictionaries in the sequence are skipped.
        /// </summary>
        public static void Clear(IEnumerable<MicroDictionary<T>> dictionaries)
        {
            if (dictionaries != null)
            {
                foreach (var dictionary in dictionaries)
                {
                    if (dictionary != null)
                    {
                        dictionary.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Includes chained entries and sorts them with the culture-aware, case-sensitive
        /// CaseSensitiveCompareByText.
        /// </summary>
        public List<T> ToSortedList()
        {
            List<T> list = new List<T>(this);
            list.Sort(MicroDictionaryEntry.CaseSensitiveCompareByText);
            return list;
        }

        /// <summary>
        /// A null input gives an empty dictionary; an entry equal to one already added under
        /// Comparison is dropped, not merged.
        /// </summary>
        public static MicroDictionary<T> FromList(IEnumerable<T> entries)
        {
            MicroDictionary<T> fullDictionary = new MicroDictionary<T>();
            if (entries != null)
            {
                foreach (T entry in entries)
                {
                    fullDictionary.Add(entry);
                }
            }
            return fullDictionary;
        }

        /// <summary>
        /// Returns the stored equal entry when there is one and leaves the dictionary unchanged;
        /// otherwise it stores entry as a new chain head or at the end of its key's chain and
        /// returns null. Null entries and empty Text also return null. E.g. with Comparison Ordinal
        /// and 'Bill' stored, adding 'bill' finds no Ordinal match in the chain and is linked after
        /// 'Bill'.
        /// </summary>
        public T Add(T entry)
        {
            T found = default(T);
            do
            {
                if (entry != null)
                {
                    string text = entry.Text;
                    if (!String.IsNullOrEmpty(text))
                    {
                        if (Entries.TryGetValue(text, out found) && found != null)
                        {
                            //exact dictionary did not find entry, so we need to add a duplicate
                            var previousEntry = found;
                            while (found != null && !String.Equals(found.Text, text, Comparison))
                            {
                                previousEntry = found;
                                found = found.NextEntry as T;
                            }
                            if (found == null)
                            {
                                previousEntry.NextEntry = entry;
                            }
                        }
                        else
                        {
                            //new entry
                            Entries[entry.Text] = entry;
                        }
                    }
                }
            } while (false);
            return found;
        }

        /// <summary>
        /// Yields each chain head followed by its chained entries; changing Entries during this
        /// walk makes the Dictionary enumerator throw, which is why RemoveMarked and Merge avoid
        /// doing so.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (var keyValuePair in Entries)
            {
                var movableEntry = keyValuePair.Value;
                while (movableEntry != null)
                {
                    yield return movableEntry;
                    movableEntry = movableEntry.NextEntry as T;
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void SetAllIsMarked(bool isMarked)
        {
            foreach (var nextEntry in this)
            {
                nextEntry.IsMarked = isMarked;
            }
        }

        /// <summary>
        /// Includes chained entries and returns a separate list, so callers may change the
        /// dictionary while going through it.
        /// </summary>
        public List<T> GetAllIsMarked(bool isMarked = true)
        {
            List<T> list = new List<T>();
            foreach (var nextEntry in this)
            {
                if (nextEntry.IsMarked == isMarked)
                {
                    list.Add(nextEntry);
                }
            }
            return list;
        }

        /// <summary>
        /// Removal goes by Text, so each marked entry is found again through its chain under
        /// Comparison.
        /// </summary>
        public void RemoveMarked(bool isMarked = true)
        {
            var markedSublist = GetAllIsMarked(isMarked); //avoids collection was modified
            foreach (var nextEntry in markedSublist)
            {
                this.Remove(nextEntry.Text);
            }
        }

        /// <summary>
        /// Unlinks the first chain entry equal to key under Comparison: a head with successors is
        /// replaced by its NextEntry, a lone head removes the key, and a later entry is bypassed by
        /// its predecessor. A key whose chain has no equal entry is left alone, and a key mapped to
        /// null is removed.
        /// </summary>
        public void Remove(string key)
        {
            T found;
            if (! String.IsNullOrEmpty(key) && Entries.TryGetValue(key, out found))
            {
                if (found == null)
                {
                    Entries.Remove(key);
                }
                else
                {
                    T previousEntry = default(T);
                    while (found != null && !String.Equals(found.Text, key, Comparison))
                    {
                        previousEntry = found;
                        found = found.NextEntry as T;
                    }
                    if (found != null)
                    {
                        if (previousEntry == null)
                        {
                            if (found.NextEntry != null)
                            {
                                Entries[key] = found.NextEntry as T;
                            }
                            else
                            {
                                Entries.Remove(key);
                            }
                        }
                        else
                        {
                            previousEntry.NextEntry = found.NextEntry;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new object even when Add found an equal entry and did not store it; in that
        /// case the returned object is not in the dictionary.
        /// </summary>
        public T Add(string text, string seeText, params string[] categories)
        {
            T entry = default(T);
            if (!String.IsNullOrEmpty(text))
            {
                entry = new T { Text = text, SeeText = seeText };
                entry.AddCategories(categories);
                Add(entry);
            }
            return entry;
        }

        /// <summary>
        /// The head is found under OrdinalIgnoreCase and need not equal text under Comparison; Get
        /// walks on from it.
        /// </summary>
        public T GetInitialEntry(string text)
        {
            T entry;
            if (!String.IsNullOrEmpty(text) && this.Entries.TryGetValue(text, out entry))
            {
                return entry;
            }
            return default(T);
        }
        public T Get(string text) => Get(text, Comparison);
        /// <summary>
        /// Walks the chain until an entry equals text under comparison, giving null if none does.
        /// </summary>
        public T Get(string text, StringComparison comparison)
        {
            var entry = GetInitialEntry(text);
            while (entry != null && !string.Equals(text, entry.Text, comparison))
            {
                entry = entry.NextEntry as T;
            }
            return entry;
        }

        /// <summary>
        /// Takes every entry of the other dictionary, chained variants included. An entry already
        /// present gets the incoming categories, SeeText and custom values; a new one is stored as
        /// a copy without the NextEntry link, so the two dictionaries share no chain.
        /// </summary>
        public void Merge(MicroDictionary<T> overallDictionary)
        {
            // The second test keeps a dictionary from merging into itself, which would add to
            // Entries while enumerating them.
            if (overallDictionary != null && overallDictionary != this)
            {
                foreach (var hint in overallDictionary)
                {
                    // The copy shares hint's PartsOfSpeech list but gets its own categories and
                    // custom values through Merge; when Add returns an existing entry the copy is
                    // discarded and hint is merged into that entry instead.
                    var copy = new T { Text = hint.Text, PartsOfSpeech = hint.PartsOfSpeech };
                    copy.Merge(hint);
                    var hint2 = this.Add(copy);
                    if (hint2 != null)
                    {
                        hint2.Merge(hint);
                    }
                }
            }
        }

        /// <summary>
        /// NextEntry carries no DataMember attribute; the sorted list already holds every chained
        /// entry as its own item.
        /// </summary>
        public void WriteToFile(string pathAndFileName)
        {
            var list = this.ToSortedList();
            SerializationHelper.SerializeToFile(pathAndFileName, list, false, true);
        }
        /// <summary>
        /// FromList rebuilds the chains by adding each item again; a null deserialized list yields
        /// an empty dictionary.
        /// </summary>
        public static MicroDictionary<T> ReadFromFile(string pathAndFileName)
        {
            var list = SerializationHelper.DeserializeFromFile<List<T>>(pathAndFileName, false);
            return MicroDictionary<T>.FromList(list);
        }
    }

    /// <summary>
    /// Adds case-insensitive sets of words allowed before and after the entry, each created on
    /// first add.
    /// </summary>
    public class SupportiveMicroDictionaryEntry : MicroDictionaryEntry
    {
        public SupportiveMicroDictionaryEntry() : base()
        { }

        public HashSet<string> PrecededBy;
        public HashSet<string> FollowedBy;

        public void AddPrecededBy(params string[] precededBy)
        {
            if (PrecededBy == null)
            {
                PrecededBy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            PrecededBy.AddAllNotNullOrWhitespace(precededBy);
        }

        public void AddFollowedBy(params string[] followedBy)
        {
            if (FollowedBy == null)
            {
                FollowedBy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            FollowedBy.AddAllNotNullOrWhitespace(followedBy);
        }

        /// <summary>
        /// False when the set was never created or the value is null or empty.
        /// </summary>
        public bool IsPrecededBy(string value) => PrecededBy != null && !string.IsNullOrEmpty(value) && PrecededBy.Contains(value);
        public bool IsFollowedBy(string value) => FollowedBy != null && !string.IsNullOrEmpty(value) && FollowedBy.Contains(value);
    }

    [DataContract]
    public class MicroDictionaryEntry
    {
        string _text;
        /// <summary>
        /// The setter turns null into an empty string, but an entry from the parameterless
        /// constructor keeps a null Text until set, which is why Add tests with IsNullOrEmpty.
        /// </summary>
        [DataMember(Order = 10, EmitDefaultValue = true)]
        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        /// <summary>
        /// Links entries that share a key in MicroDictionary; it is not a DataMember.
        /// </summary>
        public MicroDictionaryEntry NextEntry;

        string _seeText;
        [DataMember(Order = 20, EmitDefaultValue = false)]
        public string SeeText
        { get { return _seeText; }  set { _seeText = value ?? String.Empty; } }

        [DataMember(Order = 100, EmitDefaultValue = false)]
        public List<MicroDictionaryEntryPartOfSpeech> PartsOfSpeech;

        [DataMember(Order = 200, EmitDefaultValue = false)]
        public HashSet<string> Categories;

        /// <summary>
        /// Serialized although private, since DataContract serialization reads fields marked
        /// DataMember whatever their access.
        /// </summary>
        [DataMember(Order = 300, EmitDefaultValue = false)]
        Dictionary<string, string> _customValues;

        /// <summary>
        /// Working flag for SetAllIsMarked, GetAllIsMarked and RemoveMarked; not a DataMember.
        /// </summary>
        public bool IsMarked;

        public MicroDictionaryEntry(string text, string seeText, params string[] categories)
        : this(text)
        {
            SeeText = seeText;
            AddCategories(categories);
        }

        public MicroDictionaryEntry(string text)
        {
            Text = text;
        }

        public MicroDictionaryEntry()
        {
        }

        /// <summary>
        /// Creates the set even for null or empty input, unlike the single-string overload; the set
        /// compares case-sensitively.
        /// </summary>
        public void AddCategories(IEnumerable<string> categories)
        {
            if (Categories == null)
            {
                Categories = new HashSet<string>();
            }
            Categories.AddAllNotNullOrWhitespace(categories);
        }
        public void AddCategories(string category)
        {
            if (!String.IsNullOrEmpty(category))
            {
                if (Categories == null)
                {
                    Categories = new HashSet<string>();
                }
                Categories.Add(category);
            }
        }

        /// <summary>
        /// Categories are unioned, SeeText is taken only when this entry has none, and custom
        /// values are merged through MergeCustomValue; Text, PartsOfSpeech and NextEntry stay as
        /// they are.
        /// </summary>
        public virtual void Merge(MicroDictionaryEntry entry)
        {
            if (entry != null)
            {
                if (entry.Categories != null)
                {
                    if (Categories == null)
                    {
                        Categories = new HashSet<string>(entry.Categories);
                    }
                    else
                    {
                        Categories.UnionWith(entry.Categories);
                    }
                }
                if (String.IsNullOrEmpty(SeeText) && !String.IsNullOrEmpty(entry.SeeText))
                {
                    SeeText = entry.SeeText;
                }

                if (entry._customValues != null)
                {
                    if (this._customValues == null)
                    {
                        _customValues = new Dictionary<string, string>(entry._customValues);
                    }
                    else
                    {
                        foreach (var kvp in entry._customValues)
                        {
                            var key = kvp.Key;
                            var value = kvp.Value;

                            _customValues.TryGetValue(key, out string original);
                            MergeCustomValue(key, original, value);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// The incoming value is written whenever the key is missing, holds null, or differs, so by
        /// default incoming values win; an override can keep originals instead.
        /// </summary>
        protected virtual void MergeCustomValue(string key, string originalValue, string newValue)
        {
            if (originalValue == null || originalValue != newValue)
            {
                this.SetCustomValue(key, newValue);
            }
        }
        /// <summary>
        /// Null or empty keys are ignored; a null value is stored as given.
        /// </summary>
        public void SetCustomValue(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (this._customValues == null)
                {
                    this._customValues = new Dictionary<string, string>();
                }
                this._customValues[key] = value;
            }
        }
        public string GetCustomValue(string key) => GetCustomValue(key, string.Empty);
        /// <summary>
        /// Gives the default for no store, an empty key or an absent key; a stored null comes back
        /// as null.
        /// </summary>
        public string GetCustomValue(string key, string defaultValueIfNotFound) => _customValues != null && !String.IsNullOrEmpty(key) && _customValues.TryGetValue(key, out string value) ? value : defaultValueIfNotFound;

        /// <summary>
        /// Same reference compares equal and null sorts first; otherwise Text is compared with
        /// invariant-culture, case-sensitive rules.
        /// </summary>
        public static int CaseSensitiveCompareByText(MicroDictionaryEntry first, MicroDictionaryEntry second)
        {
            if (first == second)
            {
                return 0;
            }
            if (first == null)
            {
                return -1;
            }
            if (second == null)
            {
                return 1;
            }
            return string.Compare(first.Text, second.Text, System.StringComparison.InvariantCulture);
        }
    }
}
