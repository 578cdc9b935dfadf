/*
 * Typed collections and lookup tables that hold document references and the search results found
 * for them, so later passes can find a reference by position, Id, format, keyword, number, story
 * line or section heading. Most tables map a key to a ReferencesById bucket, which is sorted by
 * reference Id, and they create that bucket on the first insert for the key. Nested caches such as
 * ReferencesByKeywordThenFormatThenNumberCache chain these levels, for example keyword to format
 * to undecorated number to Id. ReferenceIndex keeps an Id-sorted table and a positional list side
 * by side, and BuildIndexes rebuilds the list from the table. Most Add methods ignore null input
 * and return a bool, and each Load runs Add over a References list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// A list of references that also records how the set was retrieved, through flags set by the
    /// code that fills it.
    /// </summary>
    public class References : List<Reference>
    {
        public bool RetrievedUsingKeyword { get; set; }
        public bool RetrievedUsingKeywordSpecified { get; set; }
        /// <summary>
        /// True when either keyword flag is set, so callers need not check both.
        /// </summary>
        public bool RetrievedUsingKeywords => RetrievedUsingKeyword || RetrievedUsingKeywordSpecified;
        public bool ContainsNumberMatch { get; set; }
        public bool FullRangeUsed { get; set; }
        public References() : base() { }
        public References(IEnumerable<Reference> references) : base(references) { }
        /// <summary>
        /// The new list holds the same Reference objects as this one, not copies of them, and all
        /// four flags are carried over.
        /// </summary>
        public References GetCopy() =>
            new References(this)
            {
                RetrievedUsingKeyword = RetrievedUsingKeyword,
                RetrievedUsingKeywordSpecified = RetrievedUsingKeywordSpecified,
                ContainsNumberMatch = ContainsNumberMatch,
                FullRangeUsed = FullRangeUsed
            };
    }

    /// <summary>
    /// Plain typed lists with constructors that seed them from any sequence.
    /// </summary>
    public class ReferenceClauses : List<ReferenceClause> { public ReferenceClauses() : base() { } public ReferenceClauses(IEnumerable<ReferenceClause> referenceClauses) : base(referenceClauses) { } }

    public class ReferencesBroken : List<ReferenceBroken> { public ReferencesBroken() : base() { } public ReferencesBroken(IEnumerable<ReferenceBroken> referencesBroken) : base(referencesBroken) { } }

    /// <summary>
    /// Collects references that were skipped while matching another format, as long as each new one
    /// follows on from the last under one shared format.
    /// </summary>
    public class ReferenceFormatCandidates : References
    {
        /// <summary>
        /// Set only by the first accepted reference, and left unchanged when later references are
        /// accepted through the fallback check.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Add a skipped reference (which was skipped because it wasn't matching the current format).
        /// This method checks to see if the format is acceptable (meaning it doesn't differ from the most recently
        /// added (but skipped) reference by more than the acceptable amounts)
        /// </summary>
        /// <param name="skippedReference">The _skipped_ reference</param>
        /// <param name="skippedDifference">The difference (between the references) for the format that the <paramref name="skippedReference"/> belongs to</param>
        /// <param name="skippedBestFitFormat">The format that the <paramref name="skippedReference"/> belongs to.</param>
        /// <param name="differencesAllowed">Differences like 10, 100, allowed between the most recently added, skipped reference and the skipped format</param>
        /// <returns>bool (true if added, false if not)</returns>
        public bool AddIfAcceptable(Reference skippedReference, decimal skippedDifference, string skippedBestFitFormat, params decimal[] differencesAllowed)
        {
            // Stays false when the reference is null, the format is empty or both checks fail, so
            // the caller can tell nothing was added.
            bool added = false;

            if (skippedReference != null && !String.IsNullOrEmpty(skippedBestFitFormat))
            {
                // The first reference is accepted without any check and sets the format that later
                // references must match.
                if (Count == 0)
                {
                    Add(skippedReference);
                    Format = skippedBestFitFormat; // format
                    added = true;
                }
                else
                {
                    // difference between the _most_ recently added reference and this skipped reference
                    Reference reference = this[Count - 1]; // most recently added
                    decimal differenceFormat;
                    // Compares the last accepted reference's number with the new one and gives
                    // back the format with the smallest value difference, with that difference in
                    // differenceFormat.
                    string bestFitFormat = reference.Number.GetFormatWithLeastValueDifference(skippedReference.Number, out differenceFormat);
                    // First check: the best-fit format must be a real result, must equal the
                    // recorded Format, and its difference must be one of the allowed steps.
                    if (bestFitFormat != "Inconclusive" && bestFitFormat == Format && Reference.IsDifferenceAcceptable(differenceFormat, differencesAllowed))
                    {
                        Add(skippedReference);
                        added = true;
                    }
                    else
                    {
                        // Fallback check: looks for a format whose difference is one of the
                        // allowed values. Here the format need not equal Format, so a reference
                        // can join under another format.
                        bestFitFormat = reference.Number.GetFormatWithSpecifiedValueDifference(skippedReference.Number, out differenceFormat, differencesAllowed);
                        if (bestFitFormat != "Inconclusive" && Reference.IsDifferenceAcceptable(differenceFormat, differencesAllowed))
                        {
                            Add(skippedReference);
                            added = true;
                        }
                    }
                }
            }

            return added;
        }
    }

    /// <summary>
    /// A dictionary from any key to a single Reference, where the first reference stored for a key
    /// wins.
    /// </summary>
    public class ReferenceCache<TKey> : Dictionary<TKey, Reference>
    {
        public ReferenceCache() : base() { }

        public ReferenceCache(IEqualityComparer<TKey> comparer) : base(comparer) { }

        /// <summary>
        /// Takes the place of the dictionary's own Add, so a duplicate key or a null reference
        /// gives false and leaves the stored value alone instead of throwing.
        /// </summary>
        public virtual bool Add(TKey key, Reference reference)
        {
            bool added = false;

            try
            {
                if (reference != null && !ContainsKey(key))
                {
                    base.Add(key, reference);
                    added = true;
                }
            }
            catch { }

            return added;
        }

        /// <summary>
        /// Returns null for a missing key, so callers can test the result for null instead of
        /// catching KeyNotFoundException.
        /// </summary>
        public virtual Reference Get(TKey key) => TryGetValue(key, out var result) ? result : null;
    }

    /// <summary>
    /// A table of references per Id (which represents where, in document, the reference appears).
    /// Add method - adds to the table per Id of the reference.
    /// Get method - Get from the table per Id.
    /// </summary>
    public class ReferencesById : SortedList<int, Reference>
    {
        /// <summary>
        /// Keyed by the reference's Id. The first reference with a given Id is kept, and later ones
        /// with that Id give false.
        /// </summary>
        public virtual bool Add(Reference reference)
        {
            bool added = false;

            try
            {
                if (reference != null && !ContainsKey(reference.Id))
                {
                    // Calls SortedList.Add(int, Reference), the base overload, not this method.
                    Add(reference.Id, reference);
                    added = true;
                }
            }
            catch { }

            return added;
        }

        public virtual Reference Get(Reference reference)
        {
            if (reference != null && TryGetValue(reference.Id, out var result))
                return reference;

            return null;
        }

        /// <summary>
        /// Returns false for null or a missing Id without calling the base Remove, so nothing
        /// throws.
        /// </summary>
        public bool Remove(Reference reference) => reference != null && ContainsKey(reference.Id) && Remove(reference.Id);

        /// <summary>
        /// Values are sorted by Id, so index 0 is the reference with the lowest Id. An index out of
        /// range gives null.
        /// </summary>
        public Reference GetReferenceAtIndex(int index)
        {
            if (index >= 0 && index < Count)
                return this.Values[index];
            return null;
        }

        public int GetReferenceIndex(Reference reference) => Array.BinarySearch(this.Values.ToArray(), reference);

        /// <summary>
        /// Binary search over the sorted Ids. A hit returns its index; a miss returns the bitwise
        /// complement of the index where the Id would go. For Ids 3, 7 and 12, searching 8 gives ~2
        /// = -3, and ~result then gives the next larger Id's position.
        /// </summary>
        public int GetNearestReferenceIndex(int referenceId) => Array.BinarySearch(this.Keys.ToArray(), referenceId);
    }

    /// <summary>
    /// Keeps every accepted reference in an Id-sorted table. References added with indexing on also
    /// go into a positional list, with a reverse map from reference to position and, if enabled, a
    /// parallel list of their nodes.
    /// </summary>
    public class ReferenceIndex
    {
        public const int InvalidIndex = -1;
        /// <summary>
        /// When true, ReferenceNodes is kept in step with References, so the node at position i
        /// belongs to the reference at position i.
        /// </summary>
        protected bool CacheNodes { get; set; }
        private Dictionary<Reference, int> _referencesByIndex;
        public int Count => ReferencesList.Count;
        private References _referencesList;
        private List<ReferenceNode> _referenceNodesList;
        public References References => ReferencesList;
        public List<ReferenceNode> ReferenceNodes => ReferenceNodesList;
        private ReferencesById _referencesById;

        /// <summary>
        /// Maps each indexed reference to its position in ReferencesList. It is used to skip
        /// duplicates and to answer GetIndex in constant time.
        /// </summary>
        protected Dictionary<Reference, int> ReferencesByIndex
        {
            // These backing collections are created on first access, so none of the members below
            // need to check for null.
            get => _referencesByIndex ?? (_referencesByIndex = new Dictionary<Reference, int>());
            set => _referencesByIndex = value;
        }

        protected References ReferencesList
        {
            get => _referencesList ?? (_referencesList = new References());
            set => _referencesList = value;
        }

        protected List<ReferenceNode> ReferenceNodesList
        {
            // The lazy default is a ReferenceNodes, which is assigned to a List<ReferenceNode>.
            get => _referenceNodesList ?? (_referenceNodesList = new ReferenceNodes());
            set => _referenceNodesList = value;
        }

        protected ReferencesById ReferencesById
        {
            get => _referencesById ?? (_referencesById = new ReferencesById());
            set => _referencesById = value;
        }

        public ReferenceIndex(bool cacheNodes)
        {
            CacheNodes = cacheNodes;
        }

        public void Clear()
        {
            ReferencesByIndex.Clear();
            ReferencesList.Clear();
            ReferencesById.Clear();

            // The node list is cleared only when nodes are cached, which matches the only case in
            // which it is filled.
            if (CacheNodes)
                ReferenceNodesList.Clear();
        }

        /// <summary>
        /// A reference that passes the optional filter always goes into the Id table. It gets a
        /// position only when indexReference is true and it isn't already indexed. The result is
        /// true for any accepted reference, even when nothing new was stored.
        /// </summary>
        public bool Add(Reference reference, bool indexReference, Reference.RequirementsMet requirementsMet = null)
        {
            if (reference != null && (requirementsMet == null || requirementsMet(reference)))
            {
                ReferencesById.Add(reference);
                if (indexReference && !ReferencesByIndex.ContainsKey(reference))
                {
                    ReferencesList.Add(reference);
                    // The reference was just appended, so its position is the last index of the
                    // list.
                    ReferencesByIndex.Add(reference, ReferencesList.Count - 1);
                    if (CacheNodes)
                        ReferenceNodesList.Add(reference.Node);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads every reference without a filter, so each non-null one is accepted.
        /// </summary>
        public void Load(References references, bool indexReference)
        {
            if (references != null)
            {
                foreach (var item in references)
                    Add(item, indexReference);
            }
        }

        /// <summary>
        /// Throws away the positional list and rebuilds it from the Id table in ascending Id order.
        /// References with Ids 9, 2 and 5, added in that order, end up at positions 0, 1 and 2 as
        /// 2, 5 and 9. Call it after adding with indexReference false, so those references get
        /// positions.
        /// </summary>
        public void BuildIndexes()
        {
            ReferencesList.Clear();
            ReferencesByIndex.Clear();
            if (CacheNodes)
                ReferenceNodesList.Clear();

            foreach (var reference in ReferencesById.Values)
            {
                if (reference != null && !ReferencesByIndex.ContainsKey(reference))
                {
                    ReferencesList.Add(reference);
                    ReferencesByIndex.Add(reference, ReferencesList.Count - 1);
                    if (CacheNodes)
                        ReferenceNodesList.Add(reference.Node);
                }
            }
        }

        /// <summary>
        /// Returns null for any out-of-range index instead of throwing.
        /// </summary>
        public Reference GetAt(int index) => index >= 0 && index < ReferencesList.Count ? ReferencesList[index] : null;

        /// <summary>
        /// Gives InvalidIndex (-1) for null or for a reference that was never indexed.
        /// </summary>
        public int GetIndex(Reference reference) => reference != null && ReferencesByIndex.TryGetValue(reference, out var index) ? index : InvalidIndex;

        /// <summary>
        /// Scans forward from the position after the given reference and returns the first later
        /// reference that passes the filter, or any later one when there is no filter. It returns
        /// null if the reference isn't indexed or nothing later qualifies.
        /// </summary>
        public Reference GetNextReference(Reference reference, Reference.RequirementsMet requirementsMet = null)
        {
            Reference foundReference = null;

            if (reference != null)
            {
                int index = GetIndex(reference);

                if (index != InvalidIndex)
                {
                    for (int nextIndex = index + 1; nextIndex < Count; nextIndex++)
                    {
                        var nextReference = GetAt(nextIndex);
                        if (requirementsMet == null || requirementsMet(nextReference))
                        {
                            foundReference = nextReference;
                            break;
                        }
                    }
                }
            }

            return foundReference;
        }
    }

    /// <summary>
    /// Maps each key to an Id-sorted bucket of references and creates the bucket on the first
    /// insert for a key.
    /// </summary>
    public class ReferencesCache<TKey> : Dictionary<TKey, ReferencesById>
    {
        public virtual bool Add(TKey key, Reference value)
        {
            bool added = false;

            try
            {
                if (value != null)
                {
                    if (!TryGetValue(key, out var referencesById))
                    {
                        referencesById = new ReferencesById();
                        Add(key, referencesById);
                    }

                    // A reference whose Id is already in the bucket is not stored again, yet the
                    // method still returns true.
                    if (!referencesById.ContainsKey(value.Id))
                        referencesById.Add(value.Id, value);

                    added = true;
                }
            }
            catch { }

            return added;
        }

        public virtual ReferencesById Get(TKey key) => TryGetValue(key, out var result) ? result : null;
    }

    /// <summary>
    /// Keyed by a caller-supplied string, with a bucket per key. References whose number format is
    /// inconclusive are left out.
    /// </summary>
    public class ReferencesByStringCache : Dictionary<string, ReferencesById>
    {
        public ReferencesByStringCache(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(string key, Reference reference)
        {
            if (!String.IsNullOrEmpty(key) && reference != null && !reference.Number.FormatInconclusive)
            {
                if (!TryGetValue(key, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    Add(key, referencesById);
                }

                // Adds through ReferencesById.Add, so a second reference with the same Id in the
                // same bucket is ignored.
                referencesById.Add(reference);
            }

            return false;
        }

        public ReferencesById Get(string format) => !String.IsNullOrEmpty(format) && TryGetValue(format, out var result) ? result : null;

        /// <summary>
        /// Removes by Id from the key's bucket, and removes the key itself once its bucket is
        /// empty, so Count and the keys list only show keys that still hold references.
        /// </summary>
        public virtual bool Remove(string key, Reference reference)
        {
            bool removed = false;

            if (!String.IsNullOrEmpty(key) && reference != null && TryGetValue(key, out var referencesById))
            {
                removed = referencesById.Remove(reference.Id);
                if (referencesById.Count == 0)
                    Remove(key);
            }

            return removed;
        }
    }

    /// <summary>
    /// Groups references by their number format, used as the key in ReferencesByStringCache.
    /// </summary>
    public class ReferencesByFormat : ReferencesByStringCache
    {
        public ReferencesByFormat(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference, bool removeTrailingPeriods = true)
        {
            if (reference != null)
            {
                string format = reference.Number.Format;
                // Strips a single trailing period, so a format X. is stored under X, and X..
                // becomes X. with only the last period dropped.
                if (removeTrailingPeriods && format.EndsWith("."))
                    format = reference.Number.Format.Substring(0, reference.Number.Format.Length - 1);
                this.Add(format, reference);
            }
            return false;
        }

        public void Load(References numberingItems)
        {
            if (numberingItems != null)
            {
                foreach (var item in numberingItems)
                    this.Add(item);
            }
        }

        /// <summary>
        /// Removes under the key that Add uses by default, the format with a single trailing period
        /// removed.
        /// </summary>
        public virtual bool Remove(Reference reference) => reference != null && this.Remove(reference.Number.Format.EndsWith(".") ? reference.Number.Format.Substring(0, reference.Number.Format.Length - 1) : reference.Number.Format, reference);

        /// <summary>
        /// Returns 0 for an empty format or a format that isn't present, so callers can compare the
        /// result directly.
        /// </summary>
        public int GetNumberOfItemsWithFormat(string format)
        {
            if (!String.IsNullOrEmpty(format) && TryGetValue(format, out var referencesById))
                return referencesById.Count;
            return 0;
        }
    }

    /// <summary>
    /// Groups references by keyword, using the keyword after
    /// NaturalWordHelper.RemovePluralAndPossessive as the key.
    /// </summary>
    public class ReferencesByKeywordCache : Dictionary<string, ReferencesById>
    {
        public ReferencesByKeywordCache(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference, string specifiedKeyword = null)
        {
            if (reference != null)
            {
                // A keyword given by the caller takes the place of the reference's own keyword.
                string key = reference.Number.Keyword;
                if (!String.IsNullOrEmpty(specifiedKeyword))
                    key = specifiedKeyword;

                string singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(key);
                // References whose reduced keyword is empty are not stored.
                if (!String.IsNullOrEmpty(singularKeyword))
                {
                    if (!TryGetValue(singularKeyword, out var referencesById))
                    {
                        referencesById = new ReferencesById();
                        this.Add(singularKeyword, referencesById);
                    }
                    return referencesById.Add(reference);
                }
            }
            return false;
        }

        public void Load(References references)
        {
            if (references != null)
            {
                foreach (var item in references)
                    Add(item);
            }
        }

        /// <summary>
        /// Looks up the key exactly as given, so callers must pass the already-reduced keyword that
        /// Add used as the key.
        /// </summary>
        public ReferencesById Get(string format) => !String.IsNullOrEmpty(format) && TryGetValue(format, out var result) ? result : null;
    }

    /// <summary>
    /// Maps a string key to the search results gathered under it. Empty keys and missing keys both
    /// give null.
    /// </summary>
    public class ReferenceSearchResultsByString : Dictionary<string, ReferenceSearchResults>
    {
        public ReferenceSearchResultsByString(IEqualityComparer<string> comparer) : base(comparer) { }

        public ReferenceSearchResults Get(string key) => !String.IsNullOrEmpty(key) && TryGetValue(key, out var result) ? result : null;
    }

    /// <summary>
    /// Groups search results by keyword. When the search criteria name a keyword, that keyword is
    /// used, and otherwise the keyword of the reference being sought.
    /// </summary>
    public class ReferenceSearchResultsByKeyword : ReferenceSearchResultsByString
    {
        public ReferenceSearchResultsByKeyword(IEqualityComparer<string> comparer) : base(comparer) { }

        public ReferenceSearchResultsByKeyword(IEqualityComparer<string> comparer, ReferenceSearchResults referenceSearchResults) : base(comparer)
        {
            if (referenceSearchResults != null)
            {
                foreach (var referenceSearchResult in referenceSearchResults)
                    Add(referenceSearchResult);
            }
        }

        public bool Add(ReferenceSearchResult referenceSearchResult)
        {
            if (referenceSearchResult?.SearchCriteria != null && referenceSearchResult.ReferenceToFind != null)
            {
                string keyword;
                if (!String.IsNullOrEmpty(referenceSearchResult.SearchCriteria.SpecifiedKeyword))
                    keyword = referenceSearchResult.SearchCriteria.SpecifiedKeyword;
                else
                    keyword = referenceSearchResult.ReferenceToFind.Keyword;

                // The keyword is used here exactly as chosen, without singular reduction, unlike
                // in ReferenceSearchResultsByKeywordThenFormat.
                if (!TryGetValue(keyword, out var referenceSearchResults))
                {
                    referenceSearchResults = new ReferenceSearchResults();
                    this.Add(keyword, referenceSearchResults);
                }
                return referenceSearchResults.Add(referenceSearchResult);
            }
            return false;
        }
    }

    /// <summary>
    /// Groups search results by the number format of the reference being sought, and skips results
    /// whose format is inconclusive.
    /// </summary>
    public class ReferenceSearchResultsByFormat : ReferenceSearchResultsByString
    {
        public ReferenceSearchResultsByFormat(IEqualityComparer<string> comparer) : base(comparer) { }

        public ReferenceSearchResultsByFormat(IEqualityComparer<string> comparer, ReferenceSearchResults referenceSearchResults) : base(comparer)
        {
            if (referenceSearchResults != null)
            {
                foreach (var referenceSearchResult in referenceSearchResults)
                    Add(referenceSearchResult);
            }
        }

        public bool Add(ReferenceSearchResult referenceSearchResult)
        {
            if (referenceSearchResult?.SearchCriteria != null && referenceSearchResult.ReferenceToFind != null && !referenceSearchResult.ReferenceToFind.Number.FormatInconclusive)
            {
                if (!TryGetValue(referenceSearchResult.ReferenceToFind.Number.Format, out var searchResults))
                {
                    searchResults = new ReferenceSearchResults();
                    this.Add(referenceSearchResult.ReferenceToFind.Number.Format, searchResults);
                }
                return searchResults.Add(referenceSearchResult);
            }
            return false;
        }
    }

    /// <summary>
    /// Two-level grouping: reduced keyword, then format. Here the sought reference's own keyword,
    /// when it has one, comes before the keyword in the criteria, which is the reverse of
    /// ReferenceSearchResultsByKeyword.
    /// </summary>
    public class ReferenceSearchResultsByKeywordThenFormat : Dictionary<string, ReferenceSearchResultsByFormat>
    {
        public ReferenceSearchResultsByKeywordThenFormat(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(ReferenceSearchResult referenceSearchResult)
        {
            if (referenceSearchResult?.SearchCriteria != null && referenceSearchResult.ReferenceToFind != null)
            {
                string keyword = null;
                if (referenceSearchResult.ReferenceToFind.HasKeyword())
                    keyword = referenceSearchResult.ReferenceToFind.Keyword;
                else
                    keyword = referenceSearchResult.SearchCriteria.SpecifiedKeyword;

                String singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!String.IsNullOrEmpty(singularKeyword))
                {
                    if (!TryGetValue(singularKeyword, out var referenceSearchResultsByFormat))
                    {
                        // The inner level always compares formats with ordinal, case-sensitive
                        // matching, whatever comparer the outer level was given.
                        referenceSearchResultsByFormat = new ReferenceSearchResultsByFormat(StringComparer.Ordinal);
                        this.Add(singularKeyword, referenceSearchResultsByFormat);
                    }
                    return referenceSearchResultsByFormat.Add(referenceSearchResult);
                }
            }
            return false;
        }

        /// <summary>
        /// Reduces the keyword the same way Add does, removes the format entry, and drops the
        /// keyword once it has no formats left.
        /// </summary>
        public bool Remove(string keyword, string format)
        {
            if (!String.IsNullOrEmpty(keyword) && !String.IsNullOrEmpty(format))
            {
                string singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!String.IsNullOrEmpty(singularKeyword) && TryGetValue(singularKeyword, out var referenceSearchResultsByFormat))
                {
                    bool removed = referenceSearchResultsByFormat.Remove(format);
                    if (referenceSearchResultsByFormat.Count == 0)
                        Remove(singularKeyword);
                    return removed;
                }
            }
            return false;
        }

        /// <summary>
        /// Callers may pass the keyword as written, since it is reduced here before the lookup.
        /// Null means the keyword or the format is missing.
        /// </summary>
        public ReferenceSearchResults Get(string keyword, string format)
        {
            if (!String.IsNullOrEmpty(keyword) && !String.IsNullOrEmpty(format))
            {
                string singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!String.IsNullOrEmpty(singularKeyword) && TryGetValue(singularKeyword, out var formats))
                    return formats.Get(format);
            }
            return null;
        }
    }

    /// <summary>
    /// Two-level grouping, format first and then keyword. The inner level uses ordinal keyword
    /// matching and chooses the keyword the same way ReferenceSearchResultsByKeyword does.
    /// </summary>
    public class ReferenceSearchResultsByFormatThenKeyword : Dictionary<string, ReferenceSearchResultsByKeyword>
    {
        public ReferenceSearchResultsByFormatThenKeyword(IEqualityComparer<string> comparer) : base(comparer) { }

        public ReferenceSearchResultsByFormatThenKeyword(IEqualityComparer<string> comparer, ReferenceSearchResults referenceSearchResults) : base(comparer)
        {
            if (referenceSearchResults != null)
            {
                foreach (var referenceSearchResult in referenceSearchResults)
                    this.Add(referenceSearchResult);
            }
        }

        public bool Add(ReferenceSearchResult referenceSearchResult)
        {
            if (referenceSearchResult?.SearchCriteria != null && referenceSearchResult.ReferenceToFind != null && !referenceSearchResult.ReferenceToFind.Number.FormatInconclusive)
            {
                if (!TryGetValue(referenceSearchResult.ReferenceToFind.Number.Format, out var referenceSearchResultsByKeyword))
                {
                    referenceSearchResultsByKeyword = new ReferenceSearchResultsByKeyword(StringComparer.Ordinal);
                    Add(referenceSearchResult.ReferenceToFind.Number.Format, referenceSearchResultsByKeyword);
                }
                return referenceSearchResultsByKeyword.Add(referenceSearchResult);
            }
            return false;
        }
    }

    /// <summary>
    /// Groups references by their primitive format.
    /// </summary>
    public class ReferencesByPrimitiveFormatCache : Dictionary<string, ReferencesById>
    {
        public bool Add(Reference reference)
        {
            if (reference != null)
            {
                if (!TryGetValue(reference.Number.FormatPrimitive, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    Add(reference.Number.FormatPrimitive, referencesById);
                }
                return referencesById.Add(reference);
            }
            return false;
        }

        public void Load(References references)
        {
            if (references != null)
            {
                foreach (var item in references)
                    Add(item);
            }
        }

        public ReferencesById Get(string format) => !String.IsNullOrEmpty(format) && TryGetValue(format, out var result) ? result : null;

        /// <summary>
        /// Looks in this cache under the reference's undecorated number, not its primitive format,
        /// and returns null when the number is empty or not a key.
        /// </summary>
        public ReferencesById GetMatchingUndecoratedNumbers(Reference reference)
        {
            if (reference?.Number != null && !String.IsNullOrEmpty(reference.Number.NumberUndecorated) && TryGetValue(reference.Number.NumberUndecorated, out var result))
                return result;
            return null;
        }
    }

    /// <summary>
    /// Groups references by their number written without decoration, so the same number in
    /// different formats lands in one bucket.
    /// </summary>
    public class ReferencesByNumberUndecoratedCache : Dictionary<string, ReferencesById>
    {
        public ReferencesByNumberUndecoratedCache(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference)
        {
            if (reference != null)
            {
                if (!TryGetValue(reference.Number.NumberUndecorated, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    Add(reference.Number.NumberUndecorated, referencesById);
                }
                return referencesById.Add(reference);
            }
            return false;
        }

        public void Load(References references)
        {
            if (references != null)
            {
                foreach (var item in references)
                    Add(item);
            }
        }

        public ReferencesById Get(string format) => !String.IsNullOrEmpty(format) && TryGetValue(format, out var result) ? result : null;

        /// <summary>
        /// Same lookup as Get, but takes the key from the reference's undecorated number.
        /// </summary>
        public ReferencesById GetMatchingUndecoratedNumbers(Reference reference)
        {
            if (reference?.Number != null && !String.IsNullOrEmpty(reference.Number.NumberUndecorated) && TryGetValue(reference.Number.NumberUndecorated, out var result))
                return result;
            return null;
        }
    }

    /// <summary>
    /// Two-level grouping: format, then undecorated number. References with an empty format are
    /// skipped, and number keys inside each format are matched ordinally.
    /// </summary>
    public class ReferencesByFormatThenNumberCache : Dictionary<string, ReferencesByNumberUndecoratedCache>
    {
        public ReferencesByFormatThenNumberCache(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference)
        {
            if (reference != null && !String.IsNullOrEmpty(reference.Number.Format))
            {
                if (!TryGetValue(reference.Number.Format, out var referencesByNumberCache))
                {
                    referencesByNumberCache = new ReferencesByNumberUndecoratedCache(StringComparer.Ordinal);
                    this.Add(reference.Number.Format, referencesByNumberCache);
                }
                return referencesByNumberCache.Add(reference);
            }
            return false;
        }

        /// <summary>
        /// Loads <paramref name="references"/> into this cache if they meet the delegate's requirements.
        /// </summary>
        public void Load(References references, Reference.RequirementsMet requirementsMet = null)
        {
            if (references != null)
            {
                foreach (var item in references)
                {
                    if (requirementsMet == null || requirementsMet(item))
                        Add(item);
                }
            }
        }

        public ReferencesByNumberUndecoratedCache Get(string format) => !String.IsNullOrEmpty(format) && TryGetValue(format, out var result) ? result : null;
    }

    /// <summary>
    /// Three-level grouping: reduced keyword, then format, then undecorated number, ending in an
    /// Id-sorted bucket. Format matching ignores case and number matching does not.
    /// </summary>
    public class ReferencesByKeywordThenFormatThenNumberCache : Dictionary<string, ReferencesByFormatThenNumberCache>
    {
        public ReferencesByKeywordThenFormatThenNumberCache(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference)
        {
            if (reference != null)
            {
                // References whose reduced keyword is empty are not stored.
                var keyword = NaturalWordHelper.RemovePluralAndPossessive(reference.Number.Keyword);
                if (!String.IsNullOrEmpty(keyword))
                {
                    if (!TryGetValue(keyword, out var referencesByTypeNumberCache))
                    {
                        referencesByTypeNumberCache = new ReferencesByFormatThenNumberCache(StringComparer.OrdinalIgnoreCase);
                        this.Add(keyword, referencesByTypeNumberCache);
                    }
                    return referencesByTypeNumberCache.Add(reference);
                }
            }
            return false;
        }

        /// <summary>
        /// Loads <paramref name="references"/> into this cache if they meet the delegate's requirements.
        /// </summary>
        public void Load(References references, Reference.RequirementsMet requirementsMet = null)
        {
            if (references != null)
            {
                foreach (var item in references)
                {
                    if (requirementsMet == null || requirementsMet(item))
                        Add(item);
                }
            }
        }

        public ReferencesByFormatThenNumberCache Get(string keyword) => !String.IsNullOrEmpty(keyword) && TryGetValue(keyword, out var result) ? result : null;

        /// <summary>
        /// Goes two levels down and returns the number table for one keyword and format. Neither
        /// key is reduced here, so the keyword must already be in its stored form.
        /// </summary>
        public ReferencesByNumberUndecoratedCache Get(string keyword, string format)
        {
            if (!String.IsNullOrEmpty(keyword) && !String.IsNullOrEmpty(format) && TryGetValue(keyword, out var referencesByFormatCache))
                if (referencesByFormatCache.TryGetValue(format, out var result))
                    return result;
            return null;
        }
    }

    /// <summary>
    /// Groups references by the story line they belong to.
    /// </summary>
    public class ReferencesByStoryLineNumberCache : Dictionary<int, ReferencesById>
    {
        public bool Add(Reference reference)
        {
            if (reference != null)
            {
                if (!TryGetValue(reference.StoryLineNumber, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    Add(reference.StoryLineNumber, referencesById);
                }
                referencesById.Add(reference);
                // Returns true for any non-null reference, even when one with the same Id was
                // already in that line's bucket.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new References list in Id order on each call, so changing the result doesn't
        /// change the cache.
        /// </summary>
        public References Get(int storyLineNumber) => TryGetValue(storyLineNumber, out var referencesById) ? new References(referencesById.Values) : null;
    }

    /// <summary>
    /// Groups references under a caller-supplied text key. Empty text is ignored.
    /// </summary>
    public class ReferencesByString : Dictionary<string, ReferencesById>
    {
        public ReferencesByString(IEqualityComparer<string> comparer) : base(comparer) { }

        public bool Add(Reference reference, string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                if (!TryGetValue(text, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    Add(text, referencesById);
                }
                return referencesById.Add(reference);
            }
            return false;
        }

        public ReferencesById Get(string text) => !String.IsNullOrEmpty(text) && TryGetValue(text, out var result) ? result : null;
    }

    /// <summary>
    /// Indexes references used as section headings in three tables: by their first word, by their
    /// last word, and by their whole description text. A reference is added only when it passes the
    /// filter given to the constructor.
    /// </summary>
    public class ReferencesBySectionHeadingCache : Dictionary<string, ReferencesById>
    {
        /// <summary>
        /// When set, the first or last word is reduced with
        /// NaturalWordHelper.RemovePluralAndPossessive before being used as a key.
        /// </summary>
        protected bool SingularizeFirst { get; set; }
        protected bool SingularizeLast { get; set; }
        protected Reference.RequirementsMet LoadCriteriaMet;
        protected ReferencesByString SectionHeadingsStart;
        protected ReferencesByString SectionHeadingsEnd;

        public ReferencesBySectionHeadingCache(IEqualityComparer<string> comparer, Reference.RequirementsMet isCriteriaMet, bool singularizeFirst, bool singularizeLast) : base(comparer)
        {
            LoadCriteriaMet = isCriteriaMet;
            SingularizeFirst = singularizeFirst;
            SingularizeLast = singularizeLast;
            // Both word tables use the same comparer as the whole-text table.
            SectionHeadingsStart = new ReferencesByString(comparer);
            SectionHeadingsEnd = new ReferencesByString(comparer);
        }

        /// <summary>
        /// Assumes <paramref name="reference"/> isn't null and DescriptionTokens isn't null.
        /// Adds the first and last word (for section headings).
        /// For example, a caption like "Letter of credit" would have a key "Letter" (start of caption) and a key
        /// "credit" (end of caption). If either was added, the reference is also keyed by its whole description text.
        /// </summary>
        private bool AddSectionHeadingTokens(Reference reference)
        {
            var token = reference.DescriptionTokens.GetFirstNonPunctuationToken();
            bool added = false;
            if (token != null)
                added = SectionHeadingsStart.Add(reference, SingularizeFirst ? NaturalWordHelper.RemovePluralAndPossessive(token.Text) : token.Text);
            token = reference.DescriptionTokens.GetLastNonPunctuationToken();
            if (token != null)
                added = SectionHeadingsEnd.Add(reference, SingularizeLast ? NaturalWordHelper.RemovePluralAndPossessive(token.Text) : token.Text);

            // The whole description is indexed only when a word insert just returned true and the
            // description text isn't empty.
            if (added && !String.IsNullOrEmpty(reference.DescriptionText))
            {
                if (!TryGetValue(reference.DescriptionText, out var referencesById))
                {
                    referencesById = new ReferencesById();
                    this.Add(reference.DescriptionText, referencesById);
                }
                return referencesById.Add(reference);
            }

            return added;
        }

        public bool Add(Reference reference)
        {
            if (reference?.DescriptionTokens != null && (LoadCriteriaMet == null || LoadCriteriaMet(reference)))
                return AddSectionHeadingTokens(reference);
            return false;
        }

        public void Load(References references)
        {
            if (references != null)
            {
                foreach (var item in references)
                    Add(item);
            }
        }

        /// <summary>
        /// The word passed in has to be in the same form as the stored key: reduced if
        /// SingularizeFirst was set, and SingularizeLast for GetWithEnding.
        /// </summary>
        public ReferencesById GetWithStarting(string sectionHeadingText) => SectionHeadingsStart.Get(sectionHeadingText);

        public ReferencesById GetWithEnding(string sectionHeadingText) => SectionHeadingsEnd.Get(sectionHeadingText);

        public static void WriteCountToFile(System.IO.FileStream fileStream, int count)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Number of section headings: {0}", count);
            sb.Append(Environment.NewLine);

            // The flag passed to UTF8Encoding only affects GetPreamble. GetBytes returns just the
            // encoded text, so no byte-order mark goes into the stream.
            byte[] info = new System.Text.UTF8Encoding(true).GetBytes(sb.ToString());
            fileStream.Write(info, 0, info.Length);
        }

        /// <summary>
        /// Writes the heading on its own line, then each non-null reference after a tab, then one
        /// line break. Empty headings write nothing.
        /// </summary>
        public static void WriteSectionHeadingToFile(System.IO.FileStream fileStream, string sectionHeading, ReferencesById referencesById)
        {
            if (!String.IsNullOrEmpty(sectionHeading))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(sectionHeading);
                sb.Append(Environment.NewLine);
                foreach (var reference in referencesById.Values)
                {
                    if (reference != null)
                        sb.AppendFormat("{0}{1}", "\t", reference.ToString(-1));
                }
                sb.Append(Environment.NewLine);

                byte[] info = new System.Text.UTF8Encoding(true).GetBytes(sb.ToString());
                fileStream.Write(info, 0, info.Length);
            }
        }

        /// <summary>
        /// Creates the file in the directory of the running assembly and overwrites any file
        /// already there. The count written is the number of whole-description keys, not of the
        /// word tables.
        /// </summary>
        public void WriteToFile(string filename)
        {
            var filePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            using (var fs = System.IO.File.Create(string.Format("{0}\\{1}", filePath, filename)))
            {
                WriteCountToFile(fs, Count);

                foreach (var kvp in this)
                    WriteSectionHeadingToFile(fs, kvp.Key, kvp.Value);

                fs.Flush();
            }
        }
    }

    /// <summary>
    /// Groups term instances by story line, in the order they were added, and keeps duplicates.
    /// </summary>
    public class TermInstancesByStoryLineNumberCache : Dictionary<int, List<TermInstance>>
    {
        public bool Add(TermInstance termInstance)
        {
            if (termInstance != null)
            {
                if (TryGetValue(termInstance.StoryLineNumber, out var termInstances))
                    termInstances.Add(termInstance);
                else
                {
                    termInstances = new List<TermInstance>();
                    this.Add(termInstance.StoryLineNumber, termInstances);
                    termInstances.Add(termInstance);
                }
                return true;
            }
            return false;
        }

        public List<TermInstance> Get(int storyLineNumber) => TryGetValue(storyLineNumber, out var result) ? result : null;
    }

    /// <summary>
    /// Maps each term instance to one reference. The first mapping stays, and later ones for the
    /// same instance give false.
    /// </summary>
    public class TermInstanceToReferenceMap : Dictionary<TermInstance, Reference>
    {
        public bool Add(TermInstance termInstance, Reference reference)
        {
            if (termInstance != null && reference != null && !ContainsKey(termInstance))
            {
                base.Add(termInstance, reference);
                return true;
            }
            return false;
        }

        public Reference Get(TermInstance termInstance) => termInstance != null && TryGetValue(termInstance, out var result) ? result : null;
    }
}
