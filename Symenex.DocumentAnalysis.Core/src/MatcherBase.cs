/*
 * Builds and searches trigger trees for text matchers. Derived classes supply a lock, storage for
 * a TextTreeNode and a BuildTriggers routine, and the base builds the tree lazily on first access
 * to Triggers, guarded by that lock and, when it already exists, a named mutex. The static merge
 * methods turn word lists, dictionaries, currency sets or act sets into token string lists. They
 * save these as tab-separated files in the temp folder, keyed by cache version and name, and
 * reload them later unless the dictionaries have changed since; each list is added to the tree
 * with plural and possessive variants. At search time ProcessTokens fills a token list from seed
 * data against Triggers, purges overlapping duplicates, and Process walks the sorted tokens,
 * taking the longest valid group at each position and skipping past it.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Symenex.DocumentAnalysis.Core
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Derived matchers customise behaviour through the abstract members and the virtual grouping,
    /// validation and match hooks below.
    /// </summary>
    public abstract class MatcherBase : ILocalizable
    {
        /// <summary>
        /// Supplied by the derived class; CacheVersion and Triggers lock on it so lazy
        /// initialisation runs once per shared object.
        /// </summary>
        protected abstract object LockingObject { get; }
        /// <summary>
        /// Backing store for Triggers; null means the tree has not been built yet, or has been
        /// reset, and will be rebuilt on the next read.
        /// </summary>
        protected abstract TextTreeNode TextTriggers { get; set; }
        protected abstract void BuildTriggers();
        /// <summary>
        /// Categories stamped onto every token of a match by OnMatch.
        /// </summary>
        protected abstract HashSet<string> MatcherCategories { get; }

        /// <summary>
        /// Filled lazily by CacheVersion; an empty or null value triggers recomputation.
        /// </summary>
        private string _cacheVersion;
        public string CacheVersion
        {
            // The named mutex is opened only if it already exists, so when no other party has
            // created it the getter relies on the in-process lock alone.
            get
            {
                Mutex dbMutex;
                Mutex.TryOpenExisting("CC Integration Test", out dbMutex);
                try
                {
                    if (dbMutex != null)
                    {
                        try
                        {
                            // An AbandonedMutexException from WaitOne still hands ownership to
                            // this thread, so swallowing it keeps the finally block's ReleaseMutex
                            // valid.
                            dbMutex.WaitOne();
                        }
                        catch (AbandonedMutexException)
                        {
                            // Handle the exception to stop the application from crashing
                        }
                    }

                    lock (LockingObject)
                    {
                        if (string.IsNullOrEmpty(_cacheVersion))
                            _cacheVersion = GetCacheVersion();

                        return _cacheVersion;
                    }
                }
                finally
                {
                    // Release and dispose run only when the mutex was opened, so a failed
                    // TryOpenExisting leaves a null reference that is skipped here.
                    dbMutex?.ReleaseMutex();
                    dbMutex?.Dispose();
                }
            }
        }

        protected internal static string GetCacheVersion()
        {
            // The cache folder name follows the executing assembly's version, so a new build
            // writes to a fresh folder instead of reading tab files from an older one.
            return "MCC_" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        #region Triggers Access 

        public string AnalysisLanguage { get; set; }

        /// <summary>
        /// Plain concatenation with no separator: base "Names" with language "en" gives "Namesen".
        /// </summary>
        public string GetLocalizedCacheName(string baseName)
        {
            return baseName + AnalysisLanguage;
        }

        /// <summary>
        /// Reads are serialised first by the optional cross-process mutex, then by LockingObject,
        /// so only one caller builds the tree.
        /// </summary>
        public TextTreeNode Triggers
        {
            get
            {
                Mutex dbMutex;
                Mutex.TryOpenExisting("CC Integration Test", out dbMutex);
                try
                {
                    if (dbMutex != null)
                    {
                        try
                        {
                            dbMutex.WaitOne();
                        }
                        catch (AbandonedMutexException)
                        {
                            // Handle the exception to stop the application from crashing
                        }
                    }
                    lock (LockingObject)   // All matchers derive from this class and should be treated as single threadedc
                    {
                        var triggers = TextTriggers;
                        if (triggers != null) return triggers;
                        // An empty node is stored before BuildTriggers runs so the derived builder
                        // has a target to fill. Because both the monitor and the mutex are
                        // re-entrant for the owning thread, a nested read of Triggers from inside
                        // BuildTriggers returns this node instead of rebuilding.
                        TextTriggers = new TextTreeNode();
                        BuildTriggers();
                        return TextTriggers;
                    }
                }
                finally
                {
                    dbMutex?.ReleaseMutex();
                    dbMutex?.Dispose();
                }
            }
        }

        /// <summary>
        /// Takes no lock; it only clears the field so the next Triggers read rebuilds the tree.
        /// </summary>
        public void ResetTextTriggers()
        {
            TextTriggers = null;
        }

        #endregion

        #region trigger building code

        /// <summary>
        /// On a cache miss the source strings are written to the cache along with copies in which
        /// Characters.Quote is swapped for Characters.QuoteH, so both spellings become triggers.
        /// The tokenize flag is not used here, because SetCache always tokenizes.
        /// </summary>
        public static void MergeTriggersWithProcessingHCharacters(string cacheVersion, string cacheName, TextTreeNode triggers, HashSet<string> dataToProcess, HashSet<string> tokenCategories, bool tokenize = false
            , bool pluralPossessive = true, bool stripTextOfParenthesizedBracketedEss = true, bool singularizeText = true, bool returnSingularPlurals = true, bool checkCanBeMadePossesive = false)
        {
            var cacheStringLists = GetCache(cacheVersion, cacheName);
            if (cacheStringLists == null)
            {
                // With no cache file and no data there is nothing to merge, and no cache file is
                // created.
                if (dataToProcess == null) return;
                var dataAll = new List<string>(dataToProcess);
                // Walking backwards from the original last index means the appended replacement
                // copies are never revisited, so each quoted entry gains exactly one variant.
                for (var i = dataAll.Count - 1; i >= 0; i--)
                    if (dataAll[i].Contains(Characters.Quote))
                        dataAll.Add(dataAll[i].Replace(Characters.Quote, Characters.QuoteH));

                cacheStringLists = SetCache(cacheVersion, cacheName, dataAll);
            }
            foreach (var stringList in cacheStringLists)
                MergeStringListIntoTriggers(triggers, stringList, tokenCategories, pluralPossessive, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive);
        }

        /// <summary>
        /// Uncached variant for a single string: it merges the text as given and, if it contains
        /// Characters.Quote, merges a second time with QuoteH substituted.
        /// </summary>
        public static void MergeTriggersWithProcessingHCharacters(TextTreeNode triggers, string textToTokenize, HashSet<string> tokenCategories, bool tokenize = false
              , bool pluralPossessive = true, bool stripTextOfParenthesizedBracketedEss = true, bool singularizeText = true, bool returnSingularPlurals = true, bool checkCanBeMadePossesive = false)
        {
            MergeTriggers(triggers, textToTokenize, tokenCategories, tokenize, pluralPossessive, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive);
            if (textToTokenize.Contains(Characters.Quote))
            {
                var textToTokenizeWithH = textToTokenize.Replace(Characters.Quote, Characters.QuoteH);
                MergeTriggers(triggers, textToTokenizeWithH, tokenCategories, tokenize, pluralPossessive, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive);
            }
        }

        /// <summary>
        /// Returns null when there is no usable cache, which tells callers to rebuild it with
        /// SetCache.
        /// </summary>
        public static List<List<string>> GetCache(string stringCacheVersion, string stringCacheName)
        {
            var cacheStringLists = new List<List<string>>();
            var fi = GetCacheFileInfo(stringCacheVersion, stringCacheName);
            if (!fi.Exists)
                return null;
            // A cache file older than the most recent dictionary change is deleted, so the caller
            // regenerates it from current data.
            if (Shared.MostRecentDictionaryModifiedDate > fi.LastWriteTime)
            {
                fi.Delete();
                return null;
            }

            using (var reader = fi.OpenText())
            {
                while (true)
                {
                    var line = reader.ReadLine();
                    // Reading stops at the first empty line or end of file. Each line is one token
                    // sequence, split on tabs and interned to share repeated strings.
                    if (string.IsNullOrEmpty(line)) break;
                    var stringList = new List<string>();
                    foreach (var item in line.Split(new[] { '\t' }))
                        stringList.Add(StringHelper.InternString(item));
                    cacheStringLists.Add(stringList);
                }
            }
            return cacheStringLists;
        }

        /// <summary>
        /// Each non-empty pattern is tokenized, and every resulting sequence is written as a
        /// tab-separated line and also returned, so the first run needs no read-back. CreateText
        /// overwrites any existing file.
        /// </summary>
        public static List<List<string>> SetCache(string stringCacheVersion, string stringCacheName, List<string> patternsToProcess)
        {
            var cacheStringLists = new List<List<string>>();

            using (var file = GetCacheFileInfo(stringCacheVersion, stringCacheName).CreateText())
            {
                var sb = new StringBuilder(20000);
                foreach (var pattern in patternsToProcess)
                {
                    if (string.IsNullOrEmpty(pattern)) continue;
                    // A single-item list, so the inner loop runs exactly once per pattern.
                    var patterns = new List<string> { pattern };
                    foreach (var p in patterns)
                    {
                        var l = GetStringListForTriggerMerge(p, true);
                        foreach (var sl in l)
                            WriteTabDelimitedLine(file, sl, sb);
                        cacheStringLists.AddRange(l);
                    }
                }
            }
            return cacheStringLists;
        }

        private static FileInfo GetCacheFileInfo(string stringCacheVersion, string stringCacheName)
        {
            // The path is temp folder, then cache version folder, then name plus ".tsv"; the
            // version folder is created on demand.
            var fi = new FileInfo(Path.Combine(Path.Combine(Path.GetTempPath(), stringCacheVersion), stringCacheName) + ".tsv");
            if (fi.Directory != null && !fi.Directory.Exists) fi.Directory.Create();

            return fi;
        }

        /// <summary>
        /// The caller passes one StringBuilder that is cleared and reused for every line of the
        /// file.
        /// </summary>
        private static void WriteTabDelimitedLine(StreamWriter file, List<string> strings, StringBuilder sb)
        {
            sb.Clear();
            foreach (var item in strings)
            {
                if (sb.Length > 0) sb.Append('\t');
                sb.Append(item);
            }
            file.WriteLine(sb.ToString());
        }

        /// <summary>
        /// Chooses the source strings by the runtime type of dataToProcess. Dictionaries contribute
        /// keys, or values when keyOrValue is not None. Currency sets contribute the symbol, code
        /// or name picked by keyOrValue, leaving out "*" entries. Any other type, or a currency set
        /// with keyOrValue None, leaves the cache unset and merges nothing. purgePunctuation is not
        /// read here.
        /// </summary>
        public static void MergeTriggers(string cacheVersion, string cacheName, TextTreeNode triggers, object dataToProcess, HashSet<string> tokenCategories, bool tokenize = false
            , bool pluralPossessive = true, bool stripTextOfParenthesizedBracketedEss = true, bool singularizeText = true, bool returnSingularPlurals = true, bool checkCanBeMadePossesive = false
            , EValueToList keyOrValue = EValueToList.None, bool purgePunctuation = false)
        {
            var cacheStringLists = GetCache(cacheVersion, cacheName);
            if (cacheStringLists == null)
            {
                if (dataToProcess == null) return;
                if (dataToProcess is HashSet<string>)
                {
                    cacheStringLists = SetCache(cacheVersion, cacheName, ((HashSet<string>)dataToProcess).ToList());
                }
                else if (dataToProcess is Dictionary<string, string>)
                {
                    if (keyOrValue == EValueToList.None)
                    {
                        var keyList = ((Dictionary<string, string>)dataToProcess).Keys.ToList();
                        // The count is captured before the loop, so appended variants are not
                        // rescanned; a key "U.S." adds "US" alongside itself.
                        for (int i = 0, count = keyList.Count; i < count; i++)
                        {
                            var val = keyList[i];
                            var noPeriods = val.Replace(Characters.Dot.ToString(), string.Empty);
                            if (string.Compare(val, noPeriods, StringComparison.Ordinal) != 0)
                                keyList.Add(noPeriods);
                        }
                        cacheStringLists = SetCache(cacheVersion, cacheName, keyList);
                    }
                    else
                    {
                        cacheStringLists = SetCache(cacheVersion, cacheName, ((Dictionary<string, string>)dataToProcess).Values.ToList());
                    }
                }
                else if (dataToProcess is Dictionary<string, HashSet<string>>)
                {
                    if (keyOrValue == EValueToList.None)
                    {
                        cacheStringLists = SetCache(cacheVersion, cacheName, ((Dictionary<string, HashSet<string>>)dataToProcess).Keys.ToList());
                    }
                    else
                    {
                        var valList = new List<string>();
                        foreach (var item in ((Dictionary<string, HashSet<string>>)dataToProcess).Values)
                        {
                            valList.AddRange(item);
                        }
                        cacheStringLists = SetCache(cacheVersion, cacheName, valList);
                    }
                }
                else if (dataToProcess is HashSet<UkLegislationAct>)
                    cacheStringLists = SetCache(cacheVersion, cacheName, ((HashSet<UkLegislationAct>)dataToProcess).Select(x => x.ActName).ToList());
                else if (dataToProcess is HashSet<Symenex.NaturalLanguageProcessor.Currency>)
                {
                    if (keyOrValue == EValueToList.Symbol)
                        cacheStringLists = SetCache(cacheVersion, cacheName, ((HashSet<Symenex.NaturalLanguageProcessor.Currency>)dataToProcess).Where(x => x.Symbol != "*").Select(x => x.Symbol).ToList());
                    else if (keyOrValue == EValueToList.Code)
                        cacheStringLists = SetCache(cacheVersion, cacheName, ((HashSet<Symenex.NaturalLanguageProcessor.Currency>)dataToProcess).Where(x => x.Code != "*").Select(x => x.Code).ToList());
                    else if (keyOrValue == EValueToList.Name)
                        cacheStringLists = SetCache(cacheVersion, cacheName, ((HashSet<Symenex.NaturalLanguageProcessor.Currency>)dataToProcess).Where(x => x.Name != "*").Select(x => x.Name).ToList());
                }
                else if (dataToProcess is Dictionary<string, long>)
                    cacheStringLists = SetCache(cacheVersion, cacheName, ((Dictionary<string, long>)dataToProcess).Keys.ToList());
                else if (dataToProcess is List<string>)
                    cacheStringLists = SetCache(cacheVersion, cacheName, (List<string>)dataToProcess);
            }

            // Guards against unsupported input types, where no cache was built.
            if (cacheStringLists == null) return;
            foreach (var stringList in cacheStringLists)
                MergeStringListIntoTriggers(triggers, stringList, tokenCategories, pluralPossessive, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive);
        }

        public static void MergeTriggers(TextTreeNode triggers, string stringToProcess, HashSet<string> tokenCategories, bool tokenize = false, bool pluralPossessive = true, bool stripTextOfParenthesizedBracketedEss = true, bool singularizeText = true, bool returnSingularPlurals = true, bool checkCanBeMadePossesive = false)
        {
            // A lone "*" is skipped, matching the wildcard filtering used for currencies above.
            if (stringToProcess == "*") return;
            var stringLists = GetStringListForTriggerMerge(stringToProcess, tokenize);
            foreach (var stringList in stringLists)
                MergeStringListIntoTriggers(triggers, stringList, tokenCategories, pluralPossessive, stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive);
        }

        /// <summary>
        /// Without tokenizing, the whole text becomes one single-element sequence. With tokenizing,
        /// each token starts a slot holding its text followed by its matched alternative versions.
        /// </summary>
        public static List<List<string>> GetStringListForTriggerMerge(string textToTokenize, bool tokenize)
        {
            var result = new List<List<string>>();
            if (tokenize)
            {
                var sequentialTokens = TokenizerPlus.GetSequentialTokens(
                    new XmlParserData(0, textToTokenize, false, ETrackChangesView.Final, EStoryType.Main)
                    , true);
                var sequentialTokensPlus = new List<List<string>>();
                var noTextMatchesSubstitutes = true;
                foreach (var token in sequentialTokens)
                {
                    var sequentialTokenPlus = token as ISequentialTokenPlus;
                    if (sequentialTokenPlus == null) continue;
                    sequentialTokensPlus.Add(new List<string> { sequentialTokenPlus.Text });
                    if (sequentialTokenPlus.TextMatchedVersions == null || sequentialTokenPlus.TextMatchedVersions.Count <= 0) continue;
                    sequentialTokensPlus[sequentialTokensPlus.Count - 1].AddRange(sequentialTokenPlus.TextMatchedVersions);
                    noTextMatchesSubstitutes = false;
                }
                // If no token has alternatives, only the plain token texts are used. Otherwise
                // every combination is produced: two tokens where the first has one alternative
                // give 2 × 1 = 2 sequences.
                if (noTextMatchesSubstitutes)
                    result.Add(sequentialTokensPlus.Select(x => x[0]).ToList());
                else
                    result.AddRange(CreateAllCombinations(sequentialTokensPlus));
            }
            else
                result.Add(new List<string> { textToTokenize });
            return result;
        }

        /// <summary>
        /// Results are keyed by their joined text, so identical combinations that come from
        /// duplicate alternatives appear only once.
        /// </summary>
        private static List<List<string>> CreateAllCombinations(List<List<string>> baseList)
        {
            var results = new Dictionary<string, List<string>>();
            GetCombinations(results, baseList, new List<string>(), 0);
            return results.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Depth-first: level i appends each choice from slot i to a copy of the prefix, and once
        /// every slot is filled the finished list is stored under its items joined with '|'.
        /// </summary>
        private static void GetCombinations(Dictionary<string, List<string>> results, List<List<string>> baseLists, List<string> tmpResultsList, int i)
        {
            if (i < baseLists.Count)
            {
                var tmpResults = baseLists[i];
                for (var j = 0; j < tmpResults.Count; j++)
                {
                    var newResults = new List<string>(tmpResultsList) { tmpResults[j] };
                    GetCombinations(results, baseLists, newResults, (i + 1));
                }
            }
            else
            {
                var sb = new StringBuilder();
                foreach (var r in tmpResultsList)
                {
                    sb.Append(r);
                    sb.Append('|');
                }
                // Indexer assignment rather than Add, so a repeated key overwrites instead of
                // throwing.
                results[sb.ToString()] = tmpResultsList;
            }
        }

        /// <summary>
        /// Empty sequences are ignored. The category bit id is looked up once per sequence and
        /// shared by every variant added.
        /// </summary>
        public static void MergeStringListIntoTriggers(TextTreeNode triggers, List<string> stringList, HashSet<string> tokenCategories, bool pluralPossessive, bool stripTextOfParenthesizedBracketedEss, bool singularizeText, bool returnSingularPlurals, bool checkCanBeMadePossesive)
        {
            if (stringList.Count > 0)
            {
                var tokenCategoryId = CategoryBrooker.GetBitId(triggers, tokenCategories);

                if (pluralPossessive)
                {
                    var lastElementIdx = stringList.Count - 1;
                    // Only the last word is inflected. The caller's list is changed in place for
                    // each variant and added each time, so afterwards its last item holds the
                    // final variant yielded.
                    foreach (var pluralPossessiveHelper in new PluralPossessiveHelper(stringList[lastElementIdx], stripTextOfParenthesizedBracketedEss, singularizeText, returnSingularPlurals, checkCanBeMadePossesive))
                    {
                        stringList[lastElementIdx] = pluralPossessiveHelper;
                        triggers.AddPattern(stringList, tokenCategoryId);
                    }
                }
                else
                    triggers.AddPattern(stringList, tokenCategoryId);
            }
        }

        #endregion

        #region New Trigger Search Code

        /// <summary>
        /// Runs the three stages in order: collect candidate tokens, drop overlaps, then group them
        /// into matches. categoryId is threaded through by reference for the caller to keep.
        /// </summary>
        public virtual List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory, ref int categoryId, HashSet<string> excludedFromAllResults)
        {
            var tokens = new List<ISequentialTokenPlus>();
            PopulateTokensToProcess(seedDataSortByText, seedDataSortByCategory, tokens, ref categoryId);
            PurgeDuplicateTokens(tokens, excludedFromAllResults);
            return Process(tokens);
        }

        /// <summary>
        /// Creates the list of tokens with Dictionary categories.
        /// </summary>
        protected virtual void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            // Reading Triggers here forces the lazy tree build if it has not happened yet.
            TokenSequenceMatcherHelper.PopulateTokensToProcess(seedDataSortByText, Triggers, tokens, false, ref categoryId);
        }

        /// <summary>
        /// sorts the tokens by position and deletes overlapping duplicates (keeps the largest)
        /// </summary>
        protected virtual void PurgeDuplicateTokens(List<ISequentialTokenPlus> tokens, HashSet<string> excludedFromAllResults)
        {
            // A null exclusion set falls back to the shared
            // SpecializedTokenCategories.ExcludedFromResults.
            TokenSequenceMatcherPlus.PurgeDuplicatesSortByPosition(tokens, excludedFromAllResults ?? SpecializedTokenCategories.ExcludedFromResults);
        }

        // can be overriden in the derived classes to use other categories
        protected virtual string GroupNameId { get { return string.Empty; } }
        /// <summary>
        /// The default empty string selects the group id list stored under the "" key in each
        /// token's GroupIds.
        /// </summary>
        protected virtual string GroupCategory { get { return string.Empty; } }

        /// <summary>
        /// Relies on tokens being sorted by position, as PurgeDuplicateTokens leaves them. A null
        /// list yields an empty result.
        /// </summary>
        protected virtual List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
            var matchTokenResults = new List<TokenResult>();
            if (tokens == null) return matchTokenResults;
            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                var matchedGroups = SplitMatchesByGroup(token, GroupCategory);
                if (matchedGroups.Count <= 0) continue;
                // Picks the group spanning the most tokens; among equal lengths the first in the
                // dictionary's enumeration wins.
                var longestMatch = matchedGroups.OrderByDescending(mg => mg.Value.Count).FirstOrDefault().Value;
                if (longestMatch.Count <= 0) continue;
                var matchToken = OnMatch(longestMatch);
                // An override of OnMatch can return null to reject a match, in which case the loop
                // moves on one token.
                if (matchToken == null) continue;
                matchTokenResults.Add(matchToken);
                // Jumps to the last token inside the match so the loop's increment resumes after
                // it, preventing overlapping matches.
                i = SetIndexToTheNext(tokens, i, longestMatch);
            }
            return matchTokenResults;
        }

        protected virtual TokenResult OnMatch(List<ISequentialTokenPlus> match)
        {
            // The result keeps the matched tokens under GroupNameId, and each token is tagged with
            // MatcherCategories as a side effect.
            var matchToken = new TokenResult(new List<IToken>(match), GroupNameId);
            foreach (ISequentialTokenPlus matchTokenItem in match)
                matchTokenItem.AddCategories(MatcherCategories);
            return matchToken;
        }

        // all current triggers are grouped to the last trigger; all passing them to the new trigger when token sequence ends
        protected virtual Dictionary<int, List<ISequentialTokenPlus>> SplitMatchesByGroup(ISequentialTokenPlus token, string tokenCategory)
        {
            var result = new Dictionary<int, List<ISequentialTokenPlus>>();
            // For every group id on the starting token, the walk follows Next while each following
            // token carries the same group id in this category.
            foreach (var groupId in token.GroupIds[tokenCategory])
            {
                var tmpTokenUp = token;
                result.Add(groupId, new List<ISequentialTokenPlus>());
                while (tmpTokenUp != null && tmpTokenUp.GroupIds != null && tmpTokenUp.GroupIds.ContainsKey(tokenCategory) && tmpTokenUp.GroupIds[tokenCategory].Contains(groupId))
                {
                    if (IsValidCandidate(tmpTokenUp))
                    {
                        result[groupId].Add(tmpTokenUp);
                        tmpTokenUp = tmpTokenUp.Next as ISequentialTokenPlus;
                    }
                    else
                    {
                        // A single token that fails IsValidCandidate discards the whole group, not
                        // just the remaining tail.
                        result.Remove(groupId);
                        break;
                    }
                }
            }
            return result;
        }

        // override in derived class to add additional validation conditions
        protected virtual bool IsValidCandidate(ISequentialTokenPlus token)
        {
            return true;
        }

        /// <summary>
        /// Finds the last index whose Id does not pass the match's final Id. With Ids 5, 6, 7, 9, a
        /// start at index 0 and a match ending at Id 7, it returns 2, and the caller's increment
        /// lands on Id 9. The postfix increment returns i unchanged.
        /// </summary>
        protected virtual int SetIndexToTheNext(List<ISequentialTokenPlus> tokens, int i, List<ISequentialTokenPlus> longestMatch)
        {
            // move the loop to the last item in the match set
            for (var k = i; k < tokens.Count; k++)
            {
                if (tokens[k].Id > longestMatch[longestMatch.Count - 1].Id)
                    break;
                i = k;
            }

            return i++;
        }

        /// <summary>
        /// True as soon as one token is a Word without the Lowercase category; tokens that are not
        /// words, such as punctuation, are ignored.
        /// </summary>
        protected static bool ContainsNonLowercaseWord(IEnumerable<ISequentialToken> longestMatch)
        {
            var hasNonLowercase = false;
            foreach (var matchToken in longestMatch)
            {
                if (matchToken.HasCategory("Lowercase") || !matchToken.HasCategory("Word")) continue;
                hasNonLowercase = true;
                break;
            }
            return hasNonLowercase;
        }
        #endregion
    }
}
