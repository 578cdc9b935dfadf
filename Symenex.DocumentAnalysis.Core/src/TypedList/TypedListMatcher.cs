/*
 * Finds typed lists, which are runs of numbered or keyword-led entries below a heading, and tags
 * each accepted entry with the ListTyped category. PopulateTokensToProcess collects trigger tokens
 * that open a paragraph, a soft line break or a table row. It also stores heading tokens ordered
 * by line, and Process must run after it because it reads those headings. Process feeds each
 * trigger to a lazily built matcher tree, widens each match to a whole-line candidate, and groups
 * candidates that lie close together below a heading. ProcessLineCandidates then drops any group
 * that is too small, too long or too broken up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;

namespace Symenex.DocumentAnalysis.Core.TypedList
{
    using static Symenex.DocumentAnalysis.Core.Common.Shared;
    /// <summary>
    /// Heading positions live in an instance field between the two overrides, while the lock and
    /// the cached sequence list behind the matcher tree are static and shared by every instance.
    /// </summary>
    internal class TypedListMatcher : MatcherBase
    {
        #region Constants used to filter out false positives

        // This number specifies the maximum number of lines that can exist between the typed list heading and the first typed list entry.
        private const int MaxLineGapBetweenHeadingAndTypedList = 3;

        // This is the minimum number of typed list entries that need to exist in a group in order for that group to be considered a list.
        private const int MinRequiredTypedListEntries = 2;

        // This is the maximum number of lines that can exist between two typed list candidates in order for the two candidates to be considered as part of
        // the same list.
        private const int MaxLineGapBetweenTypedListEntries = 2;

        // If an entry has a character count greater than the following number, then the entry is considered a "long" entry.
        private const int LongEntryCharacterThreshold = 185;

        // If one or more entries are classified as "long" entries, and these entries exceed the following percentage, then the group should be discarded as a false positive.
        private const double LongCandidatePercentThreshold = 0.2;

        // Spaces are used between entries.  If a "chunk" of text is found within one of these gaps, and these chunks exceed the following percentage,
        // then the group should be discarded as a false positive.
        private const double InterveningChunkPercentThreshold = 0.2;
        #endregion

        /// <summary>
        /// Supplies the numbering instances and the typed table-of-contents results. The setter
        /// rejects null, but the field stays null until it is first assigned, which is why
        /// PopulateTokensToProcess checks it.
        /// </summary>
        private DocumentMatchSet _documentMatchSet;
        /// <summary>
        /// Built on the first call to GetRootMatcherTreeNode and reused by every later Process call
        /// on this instance.
        /// </summary>
        private MatcherTreeNode _rootMatcherTreeNode;
        private SearchCriteria _searchCriteria;
        /// <summary>
        /// Heading-like tokens in line-number order, one per line. PopulateTokensToProcess sets
        /// them and Process reads them, walking forward with a single index; an empty list makes
        /// Process return nothing.
        /// </summary>
        private List<ISequentialTokenPlus> _headings;

        private readonly HashSet<string> MatchCategories = new HashSet<string>();
        /// <summary>
        /// Tokens already claimed by a table of contents or a table of authorities are skipped,
        /// both as list triggers and as headings.
        /// </summary>
        private static readonly string[] ExcludedCategories = new string[] { "Toc", "Toa", "TocTyped" };
        /// <summary>
        /// Adding NumberingTyped means a list number itself can never be picked as a heading.
        /// </summary>
        private static readonly HashSet<string> ExcludedHeadingCategories = new HashSet<string>(ExcludedCategories) { "NumberingTyped" };
        /// <summary>
        /// Each name selects one branch of the trigger search in PopulateTokensToProcess.
        /// </summary>
        private static readonly string[] TypedListCategoryTriggers = new string[] { "NumberingTyped", "NumberingKeyWord" };
        /// <summary>
        /// Static, so the lazy builds in GetRootMatcherTreeNode and SearchCriteria are serialized
        /// across all instances, which share the static sequence list.
        /// </summary>
        private static readonly object Lock = new object();

        #region Properties

        protected override Object LockingObject => Lock;

        /// <summary>
        /// This matcher supplies no text triggers; the tokens it scans are gathered in
        /// PopulateTokensToProcess instead.
        /// </summary>
        protected override TextTreeNode TextTriggers { get => null; set { } }

        protected override void BuildTriggers() { }

        public DocumentMatchSet DocumentMatchSet
        {
            get => _documentMatchSet;
            // Reading before any assignment still returns null, even though assigning null throws.
            set => _documentMatchSet = value ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Builds the tree on the first call from the sequence matchers for the given criteria.
        /// Later calls return the cached tree, whatever criteria they pass.
        /// </summary>
        protected MatcherTreeNode GetRootMatcherTreeNode(SearchCriteria searchCriteria)
        {
            // If a system-wide mutex with this name already exists, the thread blocks until it
            // owns it, so the build is serialized with other holders of that mutex. If none
            // exists, mutex is null and only the in-process lock applies.
            var processWaitMutex = Mutex.TryOpenExisting("CC Integration Test", out Mutex mutex);
            try
            {
                if (mutex != null)
                {
                    // An AbandonedMutexException still hands ownership to the waiting thread, so
                    // it is swallowed, the build goes ahead, and the finally block releases the
                    // mutex.
                    try { mutex.WaitOne(); }
                    catch (AbandonedMutexException) { }
                    // If we reach this point the Mutex has been acquired, now we check the single-run lock.
                }

                lock (LockingObject) // Only one thread can access this section of code at a time.
                {
                    // The check sits inside the lock so that two threads racing on the first call
                    // cannot both build the tree.
                    if (_rootMatcherTreeNode == null)
                    {
                        var sequenceMatchers = SequenceMatchers.Get(searchCriteria);
                        // The sort runs in place on the cached static list, so all instances see
                        // the same ordering. Sorting with this comparison and then reversing
                        // leaves the matchers in the opposite of the comparison's ascending order.
                        sequenceMatchers.Sort(Comparisons.GetCompareTokenSequenceMatcherPlusComparerCount());
                        sequenceMatchers.Reverse();
                        _rootMatcherTreeNode = new MatcherTreeNode(sequenceMatchers);
                    }
                }

            }
            finally
            {
                // Releases the ownership taken by WaitOne before closing the handle. Both calls
                // are skipped when no mutex was opened.
                mutex?.ReleaseMutex();
                mutex?.Dispose();
            }
            return _rootMatcherTreeNode;
        }

        /// <summary>
        /// Lazily created criteria used by the tree build and by each FindMatch call, guarded by
        /// the same named mutex and static lock as GetRootMatcherTreeNode.
        /// </summary>
        protected SearchCriteria SearchCriteria
        {
            get
            {
                var processWaitMutex = Mutex.TryOpenExisting("CC Integration Test", out Mutex mutex);
                try
                {
                    if (mutex != null)
                    {
                        try { mutex.WaitOne(); }
                        catch (AbandonedMutexException) { }
                        // If we reach this point the Mutex has been acquired, now we check the single-run lock.
                    }

                    lock (LockingObject) // Only one thread can access this section of code at a time.
                    {
                        if (_searchCriteria == null)
                        {
                            _searchCriteria = new SearchCriteria(null, true, null, false, null);
                        }
                    }
                }
                finally
                {
                    mutex?.ReleaseMutex();
                    mutex?.Dispose();
                }
                return _searchCriteria;
            }
        }
        #endregion

        #region Methods

        #region Overrides
        /// <summary>
        /// Both trigger kinds go into one dictionary keyed by token Id. A token found by both
        /// searches is therefore added once, and the appended triggers come out in ascending Id
        /// order.
        /// </summary>
        protected override void PopulateTokensToProcess
        (
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory,
            List<ISequentialTokenPlus> tokens,
            ref int categoryId
        )
        {
            #region Find all typed list identifier triggers
            // Typed list identifiers are defined by typed list identifier triggers, and those triggers are:
            // NumberingTyped
            // NumberingKeyWord
            var allTypedListIdentifierTriggers = new SortedDictionary<int, ISequentialTokenPlus>();

            foreach (var category in TypedListCategoryTriggers)
            {
                // NumberingTyped triggers come from the document's numbering instances rather than
                // from the seed dictionaries.
                if (category == "NumberingTyped")
                {
                    // Only NumberingTyped instances of the table of contents, table of authorities and typed table of contents groups are considered.
                    var tocGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.GroupToc].GroupNameId;
                    var toaGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.GroupToa].GroupNameId;
                    var tocTypedGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.TocTyped].GroupNameId;

                    if (DocumentMatchSet != null)
                    {
                        if (DocumentMatchSet.NumberingInstances != null)
                        {
                            foreach (var numberingInstance in DocumentMatchSet.NumberingInstances)
                            {
                                if (numberingInstance.GroupNameId != tocGroupNameId && numberingInstance.GroupNameId != toaGroupNameId && numberingInstance.GroupNameId != tocTypedGroupNameId)
                                {
                                    continue;
                                }

                                // Empty instances are skipped, since only an instance's first
                                // token can become a trigger.
                                if (numberingInstance.Tokens.Count > 0)
                                {
                                    // Only the first token of the numbering instance is used.
                                    if (numberingInstance.Tokens.First() is ISequentialTokenPlus numberingToken)
                                    {
                                        // Exclude tokens in exclusion categories.
                                        if (numberingToken.HasCategory(ExcludedCategories))
                                        {
                                            continue;
                                        }

                                        // A trigger must open a line: either the first word of a
                                        // paragraph or a soft line break outside a table, or the
                                        // first column of a non-header table row. Numbers in
                                        // mid-line are never triggers.
                                        if (StartOfParagraphOrSoftLineBreakOutsideTable(numberingToken) || StartOfTableRow(numberingToken))
                                        {
                                            allTypedListIdentifierTriggers[numberingToken.Id] = numberingToken;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                else if (category == "NumberingKeyWord")
                {
                    /*
                     * Some typed lists use a typed list numbering prefix as a header for the typed list.  Let's check for those prefixes now.
                     *
                     * While this approach could add some false positives, there seems to be more benefit to including the header text as an identifier.
                     */
                    foreach (var typedListHeading in MicroDictionaries.Shared.NumberingKeyWords)
                    {
                        // Add the heading plus all its singular and plural variations.
                        var phHeading = new PluralPossessiveHelper(typedListHeading, true, true, true, false);
                        // Each singular, plural or possessive form is looked up separately in the
                        // text-keyed seed data; forms with no entry add nothing.
                        foreach (var heading in phHeading)
                        {
                            if (seedDataSortByText.TryGetValue(heading, out List<ISequentialTokenPlus> sTokensHeadings))
                            {
                                foreach (var sTokensHeading in sTokensHeadings)
                                {
                                    if (sTokensHeading == null)
                                    {
                                        continue;
                                    }

                                    if (sTokensHeading.HasCategory(ExcludedCategories))
                                    {
                                        continue;
                                    }

                                    if (StartOfParagraphOrSoftLineBreakOutsideTable(sTokensHeading) || StartOfTableRow(sTokensHeading))
                                    {
                                        allTypedListIdentifierTriggers[sTokensHeading.Id] = sTokensHeading;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every token passed on to Process has met one of the line-start tests above.
            tokens.AddRange(allTypedListIdentifierTriggers.Values.ToList());
            #endregion

            #region Identify typed list headings
            // - Identify tokens that look like headings.
            _headings = IdentifyHeadingTokens(seedDataSortByText, seedDataSortByCategory);
            #endregion
        }

        protected override HashSet<string> MatcherCategories => MatchCategories;

        /// <summary>
        /// Returns true only when every token that carries extended data has the NumberingKeyWord
        /// category; tokens without extended data are skipped rather than failing the test. A null
        /// or empty line yields false. A line of one keyword token plus one ordinary word token
        /// yields false.
        /// </summary>
        private bool HasKeywordsOnly(List<ISequentialToken> lineCandidate)
        {
            if (lineCandidate != null && lineCandidate.Count > 0)
            {
                for (var i = 0; i < lineCandidate.Count; i++)
                {
                    if (!(lineCandidate[i] is ISequentialTokenPlus token) || token.HasCategory("NumberingKeyWord"))
                    {
                        continue;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Judges the whole line by its first token's justification. A first token without extended
        /// data counts as not centered.
        /// </summary>
        private bool IsCentered(List<ISequentialToken> lineCandidate)
        {
            if (lineCandidate != null && lineCandidate.Count > 0)
            {
                if (lineCandidate[0] is ISequentialTokenPlus token && token.Justification == EJustfication.Center)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a line that is keywords only or is not centered. A centered line of ordinary
        /// words is accepted only inside a table. Null or empty lines fail.
        /// </summary>
        private bool MeetsTypedListCriteria(List<ISequentialToken> lineCandidate)
        {
            if (lineCandidate != null && lineCandidate.Count > 0)
            {
                if (HasKeywordsOnly(lineCandidate) || !IsCentered(lineCandidate))
                {
                    return true;
                }
                if (Table.InTable(lineCandidate[0]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the trigger tokens and groups the matched lines. A group is flushed through
        /// ProcessLineCandidates when a gap grows too large or the table context changes, and a new
        /// group may only start within a few lines after a heading.
        /// </summary>
        protected override List<TokenResult> Process
        (
            List<ISequentialTokenPlus> tokens
        )
        {
            #region Identify typed lists
            var results = new List<TokenResult>();
            var lineCandidates = new List<List<ISequentialToken>>();
            var lowercaseLineCount = 0;
            var rootMatcherTreeNode = GetRootMatcherTreeNode(SearchCriteria);
            var headingIndex = 0;
            // Null until a group has an entry. After that it decides whether gaps are measured in
            // table rows or in lines.
            bool? firstLineCandidateInTable = null;

            // With no headings no list can be anchored, so the result stays empty.
            if (tokens != null && tokens.Count > 0 && _headings.Count > 0)
            {
                var searchContext = new SearchContext();

                foreach (var token in tokens.Where(token => token != null))
                {
                    var lineNumber = token.LineNumber;

                    if (lineCandidates.Count > 0)
                    {
                        bool hasIntervening = false;
                        var lastLineCandidate = lineCandidates.Last();
                        // A group that began in a table ends at the first token outside a table,
                        // or at one more than MaxLineGapBetweenTypedListEntries rows past the last
                        // entry's row. Example: a last entry in row 4 allows rows up to 7, and row
                        // 8 ends the group.
                        if (firstLineCandidateInTable == true)
                        {
                            if (!Table.InTable(token) || GetRowNumber(token) > (GetRowNumber(lastLineCandidate.First()) + 1 + MaxLineGapBetweenTypedListEntries))
                            {
                                hasIntervening = true;
                            }
                        }
                        else
                        {
                            var prevLineNumber = lastLineCandidate.First().LineNumber;
                            if (Table.InTable(token) || lineNumber > (prevLineNumber + 1 + MaxLineGapBetweenTypedListEntries))
                            {
                                hasIntervening = true;
                            }
                        }

                        if (hasIntervening)
                        {
                            // The finished group is judged and, if accepted, tagged now. The state
                            // is then reset so the current token can become the first entry of a
                            // new group.
                            ProcessLineCandidates(results, lineCandidates, lowercaseLineCount);
                            lineCandidates.Clear();
                            lowercaseLineCount = 0;
                            firstLineCandidateInTable = null;
                        }
                    }
                    if (lineCandidates.Count == 0)
                    {
                        while ((headingIndex < _headings.Count) && (lineNumber > _headings[headingIndex].LineNumber + 1 + MaxLineGapBetweenHeadingAndTypedList))
                        {
                            headingIndex++;
                        }

                        // Leaving the loop loses nothing here, because this point is reached only
                        // when no group is pending.
                        if (_headings.Count <= headingIndex)
                        {
                            // No more headings, and no more valid typed lists, so just exit.
                            break;
                        }

                        // A token on or above the heading line cannot start that heading's list,
                        // but the heading stays current for later tokens.
                        if (lineNumber <= _headings[headingIndex].LineNumber)
                        {
                            continue;
                        }
                    }

                    var searchResults = MatcherTreeNode.FindMatch
                    (
                        rootMatcherTreeNode,
                        token,
                        SearchCriteria,
                        searchContext,
                        false
                    );

                    if (searchResults != null && searchResults.Match != null && searchResults.Match.Count > 0)
                    {
                        // The candidate runs from the first matched token to the end of its line
                        // or table row, so an entry holds the whole line and not just its number.
                        var lineCandidate = CreateLineCandidate(searchResults, out var hasLowercaseWord);
                        if (lineCandidate != null && lineCandidate.Count > 0)
                        {
                            // A rejected line is dropped without ending the current group.
                            if (MeetsTypedListCriteria(lineCandidate))
                            {
                                lineCandidates.Add(lineCandidate);
                            }
                            // Whenever the group holds exactly one entry after this step, its
                            // table context is taken from the current token, which fixes the gap
                            // rule for later tokens.
                            if (lineCandidates.Count == 1)
                            {
                                firstLineCandidateInTable = Table.InTable(token);
                            }
                        }
                    }
                }

                // Check last line candidates (if any).
                if (lineCandidates.Count > 0)
                {
                    // The last group has no following token to trigger a flush, so it is judged
                    // here.
                    ProcessLineCandidates(results, lineCandidates, lowercaseLineCount);
                }
            }
            #endregion

            return results;
        }

        /// <summary>
        /// Returns true for the first word of a line's first sentence when the token has no table
        /// cell, or for a token preceded by a line break outside a table. It is used both to pick
        /// triggers and to anchor the first token of two sequence comparers.
        /// </summary>
        private static bool StartOfParagraphOrSoftLineBreakOutsideTable(ISequentialTokenPlus token)
        {
            if (token.LineSentenceIndex == 0 && token.WordNumber == 1 && token.TableCell == null)
            {
                return true;
            }

            if (token.LineBreakBefore && !Table.InTable(token))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for a token in the first column of a non-header row, so header labels never
        /// start an entry.
        /// </summary>
        private static bool StartOfTableRow(ISequentialTokenPlus token)
        {
            return (token.TableCell != null && token.TableCell.Column == 0 && !token.TableCell.HeaderRow);
        }

        /// <summary>
        /// Keyword matches are added first, so on a line with several keywords the first one found
        /// is kept. The table-of-contents ending tokens are then added for lines not yet used,
        /// which lets a list directly after a table of contents be anchored.
        /// </summary>
        private List<ISequentialTokenPlus> IdentifyHeadingTokens
        (
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory
        )
        {
            var headingCandidates = new SortedList<int, ISequentialTokenPlus>();

            // Every word of the heading keywords is added individually.
            foreach (var word in MicroDictionaries.Shared.TypedListHeadingKeywords)
            {
                var phWord = new PluralPossessiveHelper(word, true, true, true, false);
                foreach (var wordVariation in phWord)
                {
                    // Add the heading plus all its singular and plural variations.
                    if (seedDataSortByText.TryGetValue(wordVariation, out List<ISequentialTokenPlus> sTokensWords))
                    {
                        foreach (var sTokensWord in sTokensWords)
                        {
                            if (sTokensWord == null)
                            {
                                continue;
                            }

                            if (sTokensWord.HasCategory(ExcludedHeadingCategories))
                            {
                                continue;
                            }

                            if (!MeetsHeadingCriteria(sTokensWord))
                            {
                                continue;
                            }

                            if (!headingCandidates.ContainsKey(sTokensWord.LineNumber))
                            {
                                // Do not allow duplicates.
                                headingCandidates.Add(sTokensWord.LineNumber, sTokensWord);
                            }
                        }
                    }
                }
            }

            // Adds at most two extra headings: the end of a plain table of contents and the end of
            // a typed one.
            var tocEndingTokens = GetTocEndingTokens(DocumentMatchSet.TocTyped, seedDataSortByCategory);
            foreach (var tocToken in tocEndingTokens.Where(tocToken => !headingCandidates.ContainsKey(tocToken.LineNumber)))
            {
                headingCandidates.Add(tocToken.LineNumber, tocToken);
            }

            return headingCandidates.Values.ToList();
        }

        /// <summary>
        /// Accepts a keyword token as a heading only when it lies in its line's first sentence and
        /// every lowercase word on that line, before it and within its sentence after it, is a
        /// numbering-keyword lowercase word. Inside a table it must also be in the first column of
        /// the first row or of a header row.
        /// </summary>
        private bool MeetsHeadingCriteria(ISequentialTokenPlus token)
        {
            // A heading line may only contain lowercase words that are numbering keyword lowercase words,
            // and the token must start its line sentence.
            var numberingKeyWordLowercaseWords = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.NumberingKeyWordLowercaseWords, null, true);

            // Because && binds tighter than ||, the middle test is one clause: a disallowed
            // lowercase word fails, and so does any token outside the line's first sentence.
            if (token == null ||
                token.HasCategories(new[] { "Word", "Lowercase" }) && !numberingKeyWordLowercaseWords.Contains(token.Text) ||
                token.LineSentenceIndex != 0)
            {
                return false;
            }

            var tableCell = Table.GetTableCell(token);
            if (tableCell != null)
            {
                // This reads as (not the first row and not a header row) or not the first column.
                // Example: row 0 column 0 passes, a header row in column 0 passes, row 2 column 0
                // fails, and any cell in column 1 fails.
                if (tableCell.Row != 0 && !tableCell.HeaderRow || tableCell.Column != 0)
                {
                    return false;
                }
            }

            // The backward walk covers earlier tokens on the same line whose WordNumber is at
            // least 1. It stops at a token on another line or with a lower word number.
            var lineNumber = token.LineNumber;

            // Backward
            for (var prev = token.Previous as ISequentialTokenPlus; prev != null && (prev.LineNumber == lineNumber && prev.WordNumber >= 1); prev = prev.Previous as ISequentialTokenPlus)
            {
                // Lowercase words are only allowed when they are numbering keyword lowercase words.
                if (prev.HasCategories(new[] { "Word", "Lowercase" }) && !numberingKeyWordLowercaseWords.Contains(prev.Text))
                {
                    return false;
                }
            }

            // Forward
            var next = token.Next as ISequentialTokenPlus;
            // When this loop stops, next is null or is the first token beyond the line's first
            // sentence.
            for (; next != null && (next.LineNumber == lineNumber && next.LineSentenceIndex == 0); next = next.Next as ISequentialTokenPlus)
            {
                // Lowercase words are only allowed when they are numbering keyword lowercase words.
                if (next.HasCategories(new[] { "Word", "Lowercase" }) && !numberingKeyWordLowercaseWords.Contains(next.Text))
                {
                    return false;
                }
            }

            // Example: for a line holding only the keyword, next is the following line's first
            // token with LineSentenceIndex 0, so the check passes. If a second sentence follows on
            // the same line, next has a nonzero index and the token is rejected.
            return (next == null || next.LineSentenceIndex == 0);
        }

        /// <summary>
        /// Returns the row of the token's table cell, or -1 when it has none.
        /// </summary>
        private static int GetRowNumber(ISequentialToken token)
        {
            var tableCell = Table.GetTableCell(token);
            return tableCell?.Row ?? -1;
        }

        private static List<ISequentialToken> CreateLineCandidate
        (
            SearchResults searchResults,
            out bool hasLowercaseWord
        )
        {
            List<ISequentialToken> searchResultTokens = null;
            hasLowercaseWord = false;

            if (searchResults != null && searchResults.Match.Count > 0)
            {
                var searchResultToken = searchResults.Match.First() as ISequentialTokenPlus;

                var inTable = false;
                var indexOffset = searchResultToken.LineNumber;

                // In a table the row number replaces the line number as the boundary, so the cells
                // of one row join into one entry.
                if (searchResultToken.TableCell != null)
                {
                    inTable = true;
                    indexOffset = searchResultToken.TableCell.Row;
                }

                searchResultTokens = new List<ISequentialToken>();

                // Capture all the tokens in the entry.
                for (; searchResultToken != null; searchResultToken = searchResultToken.Next as ISequentialTokenPlus)
                {
                    if (!inTable)
                    {
                        if (searchResultToken.LineNumber != indexOffset)
                        {
                            break;
                        }
                    }
                    else if (GetRowNumber(searchResultToken) != indexOffset)
                    {
                        break;
                    }

                    // The first token is kept even when a break precedes it, since it opens the
                    // entry; a break before any later token ends the entry at a soft line break.
                    if (searchResultToken.LineBreakBefore && searchResultTokens.Count > 0)
                    {
                        break;
                    }

                    searchResultTokens.Add(searchResultToken);
                }
            }


            return searchResultTokens;
        }

        /// <summary>
        /// If the group passes, each entry becomes a result whose text is its tokens joined with
        /// spaces, and all of its tokens get the ListTyped category. A rejected group adds and tags
        /// nothing.
        /// </summary>
        private static void ProcessLineCandidates(List<TokenResult> results, List<List<ISequentialToken>> lineCandidates, int lowercaseLineCount)
        {
            if (!DoCandidatesLookLikeAProperList(lineCandidates))
            {
                return;
            }
            #region The minimum required entries have been found
            foreach (var lineCandidate in lineCandidates)
            {
                var tokenResult = new TokenResult
                (
                    new List<IToken>(lineCandidate),
                    string.Empty,
                    TokenHelper.GetCombinedText
                    (
                        lineCandidate, " ", null, null, true, true, null, false
                    ),
                    null,
                    default(TokenResultSeverity)
                );
                results.Add(tokenResult);
                Token.AddCategory(lineCandidate, "ListTyped");
            }
            #endregion
        }

        /// <summary>
        /// Rejects groups with fewer than MinRequiredTypedListEntries entries. Groups whose first
        /// entry is outside a table are also rejected when too large a share of entries is long or
        /// is followed by intervening text. Table groups skip these ratio checks.
        /// </summary>
        private static bool DoCandidatesLookLikeAProperList(List<List<ISequentialToken>> lineCandidates)
        {
            var doCandidatesLookLikeAProperList = true;

            if (lineCandidates == null || lineCandidates.Count < MinRequiredTypedListEntries)
            {
                doCandidatesLookLikeAProperList = false;
            }
            else if (((ISequentialTokenPlus)lineCandidates[0].First()).TableCell == null)
            {
                var longCandidateCount = 0;
                var interveningCandidatesCount = 0;

                // Each entry is paired with the next, so the last entry is never tested, yet both
                // ratios still divide by the full entry count.
                for (var i = 0; i < lineCandidates.Count - 1; i++)
                {
                    var lineCandidate1 = lineCandidates[i];
                    var lineCandidate2 = lineCandidates[i + 1];

                    // An entry is long when its last token ends past character offset
                    // LongEntryCharacterThreshold in its paragraph.
                    if (lineCandidate1.Last() is ISequentialTokenPlus token && token.ParagraphCharacterOffsetEnd > LongEntryCharacterThreshold)
                    {
                        longCandidateCount++;
                    }

                    // Account for text between the last token of line1 and the first token of line2 that isn't a typed list entry.
                    if (lineCandidate1.Last().Next != lineCandidate2.First() && lineCandidate2.First().SentenceNumber - lineCandidate1.Last().Next.SentenceNumber > 1)
                    {
                        // Counted when something lies between two entries and the next entry's
                        // sentence number is more than one past that of the token right after the
                        // previous entry. Example: sentence 7 then sentence 9 counts, while
                        // sentence 8 does not.
                        interveningCandidatesCount++;
                    }
                }

                // Both limits are strict. Example: five entries with one long entry give 0.2 and
                // are kept, while two long entries give 0.4 and the group is dropped. With two
                // entries, one long or interrupted entry gives 0.5 and rejects the group.
                if ((float)interveningCandidatesCount / lineCandidates.Count > InterveningChunkPercentThreshold || (longCandidateCount / (float)lineCandidates.Count) > LongCandidatePercentThreshold)
                {
                    doCandidatesLookLikeAProperList = false;
                }
            }
            return doCandidatesLookLikeAProperList;
        }

        /// <summary>
        /// Returns zero, one or two tokens; any token without extended data is left out.
        /// </summary>
        private static List<ISequentialTokenPlus> GetTocEndingTokens(List<TokenResult> typedTocResults, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
            var toc = new List<ISequentialTokenPlus>();

            // Find the last token of a non-typed TOC.
            if (GetLastTocToken(seedDataSortByCategory) is ISequentialTokenPlus lastToken)
            {
                toc.Add(lastToken);
            }

            // Find the last token of a typed TOC.
            if (GetLastTypedTocToken(typedTocResults) is ISequentialTokenPlus lastTypedTocToken)
            {
                toc.Add(lastTypedTocToken);
            }

            return toc;
        }

        /// <summary>
        /// Returns the last entry of the Toc category list, or null when the dictionary, the key or
        /// the list is missing or empty.
        /// </summary>
        private static ISequentialToken GetLastTocToken(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
            ISequentialToken lastToken = null;
            if (seedDataSortByCategory != null && seedDataSortByCategory.TryGetValue("Toc", out List<ISequentialTokenPlus> tokens) && tokens.Count > 0)
            {
                lastToken = tokens.Last();
            }

            return lastToken;
        }

        /// <summary>
        /// Only the last result is consulted; if it has no tokens, the method returns null even
        /// when earlier results have tokens.
        /// </summary>
        private static ISequentialToken GetLastTypedTocToken(List<TokenResult> typedTocResults)
        {
            ISequentialToken lastToken = null;

            if (typedTocResults != null && typedTocResults.Count > 0)
            {
                var lastTypedTocResult = typedTocResults.Last();
                if (lastTypedTocResult.Tokens != null && lastTypedTocResult.Tokens.Count > 0)
                {
                    lastToken = lastTypedTocResult.Tokens.Last();
                }
            }

            return lastToken;
        }

        #endregion

        #region Classes


        // Begin TypedListMatcherSequences
        private static class SequenceMatchers
        {
            /// <summary>
            /// The list is created on the first Get and returned by every later call, whatever
            /// criteria those calls pass. GetRootMatcherTreeNode sorts it in place under the static
            /// lock, so all callers share one ordering.
            /// </summary>
            private static List<TokenSequenceMatcherPlus> _sequenceMatchers;

            internal static List<TokenSequenceMatcherPlus> Get(SearchCriteria searchCriteria)
            {
                return _sequenceMatchers ?? (_sequenceMatchers = Create(searchCriteria));
            }

            /// <summary>
            /// Builds five matchers, each an ordered list of comparers; the first three end with a
            /// wildcard comparer after the numbering part.
            /// </summary>
            private static List<TokenSequenceMatcherPlus> Create(SearchCriteria searchCriteria)
            {
                var tokenSequenceMatchers = new List<TokenSequenceMatcherPlus>();
                TokenSequenceMatcherPlus tokenSequenceMatcher = null;

                // Example:  1.) , A.) , 1. , A. , (a) , (1) , 1(1):
                tokenSequenceMatcher = new TokenSequenceMatcherPlus();
                // The 20 is the maxRepeats limit handed to the base comparer.
                tokenSequenceMatcher.AddComparer(new LeadingTypedNumberSequenceFollowedBySeparator(20));
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("", false) { IsWildcard = true });
                tokenSequenceMatchers.Add(tokenSequenceMatcher);

                // Example:  .2.2, .2.12, .2.14, .3.9, .3.12, .3.14, 1.2, 1.3, 5.1, 5.5:
                tokenSequenceMatcher = new TokenSequenceMatcherPlus();
                // This matcher has no line-start check of its own, but Process only offers it
                // trigger tokens that already passed one.
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("NumberingTyped", false));
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("NumberingTyped", false));
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("", false) { IsWildcard = true });
                tokenSequenceMatchers.Add(tokenSequenceMatcher);

                // Example:  1., 2., ... 18., .3.9, .3.12, .3.14:
                tokenSequenceMatcher = new TokenSequenceMatcherPlus();
                tokenSequenceMatcher.AddComparer(new LeadingCategorySequenceFollowedByTab(new HashSet<string>() { "NumberingTyped", "ReferenceTyped", "ReferenceList" }));
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("", false) { IsWildcard = true });
                tokenSequenceMatchers.Add(tokenSequenceMatcher);

                //Some typed list numbers have been matching as TOAs for outline-styled lists, so this catches those now.
                tokenSequenceMatcher = new TokenSequenceMatcherPlus();
                // This matcher has no wildcard, so the match is the numbering alone;
                // CreateLineCandidate still widens it to the whole row.
                tokenSequenceMatcher.AddComparer(new LeadingTypedNumberSequenceInTable());
                tokenSequenceMatchers.Add(tokenSequenceMatcher);

                // A numbering keyword followed by a reference list.
                tokenSequenceMatcher = new TokenSequenceMatcherPlus();
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("NumberingKeyWord", false));
                tokenSequenceMatcher.AddComparer(new TokenComparerPlus("ReferenceList", false));
                tokenSequenceMatchers.Add(tokenSequenceMatcher);

                return tokenSequenceMatchers;
            }

            /// <summary>
            /// Matches NumberingTyped or ReferenceTyped tokens followed by one of the separators
            /// shown beside FollowedBy.
            /// </summary>
            private class LeadingTypedNumberSequenceFollowedBySeparator : StartAndFollowedByComparer
            {
                private static readonly List<ITokenComparerPlus> StartsWith = new List<ITokenComparerPlus>()
                {
                    new TokenComparerPlus("NumberingTyped", false) { Sequence = true }
                    , new TokenComparerPlus("ReferenceTyped", false) { Sequence = true }
                };

                private static readonly List<ITokenComparerPlus> FollowedBy = new List<ITokenComparerPlus>()
                {
                    new TokenComparerPlus("-", StringComparison.Ordinal, true, false) // e.g. 1.-5.
                    , new TokenComparerPlus(":", StringComparison.Ordinal, true, false) // e.g. 13:  9.
                    , new TokenComparerPlus("=", StringComparison.Ordinal, true, false) // e.g. 1 = 4.
                };

                public LeadingTypedNumberSequenceFollowedBySeparator(int maxRepeats = 20)
                    : base(StartsWith, FollowedBy, maxRepeats) { }

                /// <summary>
                /// RepeatsCount in this comparer's state shows whether this is the first token, and
                /// only then is the line-start test applied.
                /// </summary>
                public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
                {
                    // The first number of the sequence must start a paragraph or a soft line break outside a table.
                    if (GetState<State>(searchContext).RepeatsCount == 0 && !StartOfParagraphOrSoftLineBreakOutsideTable(token))
                    {
                        return CompareResult.NoMatch;
                    }

                    return base.EqualsPlus(searchContext, token);
                }
            }

            // Matches typed numbering that starts a table row.
            private class LeadingTypedNumberSequenceInTable : CustomComparerBase
            {
                public LeadingTypedNumberSequenceInTable()
                    : base("NumberingTyped", true)
                {
                    Sequence = true;
                }

                /// <summary>
                /// Once the search context holds results for this comparer, later tokens skip the
                /// row-start test, so only the first token must open a non-header row in column 0.
                /// </summary>
                public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
                {
                    // Only match when the sequence has already started or the token starts a table row.
                    if (GetResultsCount(searchContext) > 0 || StartOfTableRow(token))
                    {
                        return base.EqualsPlus(searchContext, token);
                    }
                    return CompareResult.NoMatch;
                }

                /// <summary>
                /// Adds a TBL marker to the base criteria text.
                /// </summary>
                public override string ToString(bool ignoreOptional)
                {
                    var sb = new StringBuilder(base.ToString(true));
                    TokenComparer.GetCriteria(sb, "TBL");
                    return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
                }
            }

            /// <summary>
            /// Matches a run of tokens from any of the given categories, starting at a line start
            /// outside a table; the result is full only when the matched token is followed by a
            /// tab.
            /// </summary>
            private class LeadingCategorySequenceFollowedByTab : CustomComparerBase
            {
                public LeadingCategorySequenceFollowedByTab(HashSet<string> categories)
                    : base(categories, false)
                {
                    Sequence = true;
                }

                public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
                {
                    var compareResult = CompareResult.NoMatch;

                    // The first token of the sequence must start a paragraph or a soft line break outside a table.
                    if (GetResultsCount(searchContext) == 0 && !StartOfParagraphOrSoftLineBreakOutsideTable(token))
                    {
                        return CompareResult.NoMatch;
                    }

                    if (base.EqualsPlus(searchContext, token) != CompareResult.NoMatch)
                    {
                        // A matching token with no tab after it gives only a partial match, which
                        // SetLastResult records in the search context. Example: "1." followed by a
                        // tab is a full match at once.
                        compareResult = token.HasTabAfter ? CompareResult.FullMatch : CompareResult.PartialMatch;
                        SetLastResult(searchContext, compareResult);
                    }

                    return compareResult;
                }

                /// <summary>
                /// Adds SEQ and TA markers to the base criteria text.
                /// </summary>
                public override string ToString(bool ignoreOptional)
                {
                    var sb = new StringBuilder(base.ToString(true));
                    TokenComparer.GetCriteria(sb, "SEQ");
                    TokenComparer.GetCriteria(sb, "TA");
                    return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
                }

            }

        }
        #endregion Class TypedListMatcherSequences

        #endregion

    }
}
