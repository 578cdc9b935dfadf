/*
 * Marks analysis results in the active Word document as shaded bookmarks and scores them against
 * bookmarks the user sets by hand. Each bookmark name is a prefix (auto or user), a
 * three-character group id, an underscore and a number. The marking methods turn token spans from
 * the analysis Response into document ranges and pass them to CreateBookmark, and user selections
 * go through that same method. Score pairs user and auto bookmarks on identical ranges into
 * per-group results, and GenerateOutput writes those results out. Word's selection-change event
 * keeps CurrentMarkings matched to the bookmarks under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using Bookmark = Microsoft.Office.Interop.Word.Bookmark;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// Marks GroupsResults, DocumentName and DateTimeGenerated as the serialized contract that
    /// GenerateOutput writes out through SerializationHelper.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MarkDocumentViewModel : BaseViewModel
    {
        private readonly IAnalysisContextWordUi _analysisContext;
        private readonly Response _response;
        private readonly IBookmarker _bookmarker;
        private readonly TileDashboardViewModel _dashboard;
        /// <summary>
        /// Numeric suffixes that CreateBookmark has already claimed in this instance. The set is
        /// shared across all prefixes and groups, so a number is never reused here, even after its
        /// bookmark is deleted.
        /// </summary>
        private readonly HashSet<int> _bookmarkValidator;
        /// <summary>
        /// Supplies the Word document and builds ranges from token start and end points.
        /// </summary>
        private readonly DocumentNavigation _documentNavigation;

        public static ETitleType TileTypeInfo { get { return ETitleType.ETitleMarkDocument; } }
        /// <summary>
        /// Fixed list of marking choices built in the constructor; none of them is bound to a
        /// bookmark.
        /// </summary>
        public ObservableCollection<MarkingChoice> MarkingAllChoices { get; private set; }
        /// <summary>
        /// Rebuilt on every Word selection change to show the group bookmarks under the current
        /// selection.
        /// </summary>
        public ObservableCollection<MarkingChoice> CurrentMarkings { get; private set; }

        // Here we will save the results
        [DataMember]
        public ObservableCollection<GroupResults> GroupsResults { get; private set; }

        #region COMMANDS

        /// <summary>
        /// Given to each MarkingChoice so that a choice can select or delete its own bookmark.
        /// </summary>
        private System.Windows.Input.ICommand MarkSelectionByUserInDocumentCommand { get; set; }
        private System.Windows.Input.ICommand SelectkMarkDocumentCommand { get; set; }
        private System.Windows.Input.ICommand DeleteBookmarkCommand { get; set; }

        public System.Windows.Input.ICommand GoBackCommand { get; private set; }
        public System.Windows.Input.ICommand MarkDocumentWithResultsCommand { get; private set; }
        public System.Windows.Input.ICommand MarkDocumentWithGroupResultsCommand { get; private set; }
        public System.Windows.Input.ICommand ResetDocumentForGroupCommand { get; private set; }
        public System.Windows.Input.ICommand MarkDocumentWithSpecificsCommand { get; private set; }
        public System.Windows.Input.ICommand MarkDocumentWithDefinitionsCommand { get; private set; }
        public System.Windows.Input.ICommand MarkDocumentWithUbndCommand { get; private set; }
        public System.Windows.Input.ICommand ResetResultsCommand { get; private set; }
        public System.Windows.Input.ICommand GoToPreviousCommand { get; private set; }
        public System.Windows.Input.ICommand GoToNextCommand { get; private set; }

        public System.Windows.Input.ICommand ScoreCommand { get; private set; }
        public System.Windows.Input.ICommand GenerateOutputCommand { get; private set; }
        public System.Windows.Input.ICommand ReApplyColorsCommand { get; private set; }
        public System.Windows.Input.ICommand ResetColorToWhiteCommand { get; private set; }

        #endregion

        /// <summary>
        /// The empty setter discards assigned values, so the property always reports the live
        /// document's name.
        /// </summary>
        [DataMember]
        public string DocumentName { get { return _documentNavigation.Document.Name; } set {} }

        /// <summary>
        /// Evaluated on each read, so it shows the moment of serialization in round-trip "O" format
        /// with the local offset.
        /// </summary>
        [DataMember]
        public string DateTimeGenerated { get { return DateTime.Now.ToString("O"); } set {} }

        private void GenerateOutput()
        {
            // The default name uses hh, the 12-hour hour with no AM/PM marker, so morning and
            // evening saves can produce the same suggested name.
            using (var dialog = new SaveFileDialog { CheckPathExists = true, FileName = _documentNavigation.Document.Name + "_" + DateTime.Now.ToString("yyyyMMdd_hhmmss") + ".xml", OverwritePrompt = true })
            {
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK || result == DialogResult.Yes)
                {
                    // Serializes the current GroupsResults, which start out empty. Run Score
                    // first, or the file holds whatever the last Score produced.
                    var output = SerializationHelper.Serialize(this, false, false);
                    System.IO.File.WriteAllText(dialog.FileName, output);
                }
            }
        }

        /// <summary>
        /// Rebuilds GroupsResults by pairing bookmarks that cover exactly the same range. A user
        /// bookmark with a same-group auto partner counts as total, and one alone counts as a miss.
        /// An auto bookmark alone counts as a false positive. Whenever an Ignore-group bookmark
        /// shares the range, the result is not scored instead. The partner names go into
        /// checkedBookmarks so that a pair is counted once, whichever member the loop reaches
        /// first.
        /// </summary>
        private void Score()
        {
            if (GroupsResults.Count > 0)
            {
                GroupsResults.Clear();
            }

            // Example: a user and an auto bookmark of one group cover the same range. If the user
            // bookmark comes first, it is added as total and the auto name is skipped later. If
            // the auto bookmark comes first, the auto one is added as total instead.
            var bookmarks = _documentNavigation.Document.Bookmarks;

            var checkedBookmarks = new HashSet<string>();
            foreach (var bookmark in bookmarks.Cast<Bookmark>())
            {
                // conditions for scoring
                if (bookmark.GroupBookmark() && !checkedBookmarks.Contains(bookmark.Name))
                {
                    var groupName = bookmark.GroupName(_analysisContext.EGroupNameToGroupName);
                    // Bookmarks whose group cannot be resolved through EGroupNameToGroupName are
                    // skipped and not recorded as checked.
                    if (string.IsNullOrEmpty(groupName)) continue;

                    // get group for this result
                    GroupResults group = null;
                    // The loop has no break, so if two groups shared a name, the last one would
                    // receive the result.
                    foreach (var checkGroup in GroupsResults)
                    {
                        if (checkGroup.GroupName == groupName)
                        {
                            group = checkGroup;
                        }
                    }
                    if (group == null)
                    {
                        group = new GroupResults(groupName);
                        GroupsResults.Add(group);
                    }

                    // get all bookmarks which are marking the same range
                    var sameRangeBookmarks = GetSameRangeBookmarks(bookmark);

                    var matchingBookmarkName = string.Empty;
                    var ignoreBookmarkName = string.Empty;

                    // user has group selected in selected range
                    if (bookmark.User())
                    {
                        // user is missing a result
                        if (sameRangeBookmarks.Count == 1)
                        {
                            group.AddMissBookmark(bookmark);
                            checkedBookmarks.Add(bookmark.Name);
                            continue;
                        }

                        // auto and user have selected some group in selected range
                        matchingBookmarkName = MatchingAutoBookmark(sameRangeBookmarks, bookmark, _analysisContext.EGroupNameToGroupName);
                        if (!string.IsNullOrEmpty(matchingBookmarkName))
                        {
                            // An Ignore-group bookmark on the same range turns a matched pair into
                            // not scored.
                            ignoreBookmarkName = IgnoreResult(sameRangeBookmarks, _analysisContext.EGroupNameToGroupName);

                            if (string.IsNullOrEmpty(ignoreBookmarkName))
                            {
                                group.AddTotalBookmark(bookmark);
                            }
                            else
                            {
                                group.AddNotScoredBookmark(bookmark);
                            }

                            // Records both partners and the Ignore bookmark so that none of them
                            // is scored again when the outer loop reaches them.
                            checkedBookmarks.Add(matchingBookmarkName);
                            checkedBookmarks.Add(bookmark.Name);
                            checkedBookmarks.Add(ignoreBookmarkName);
                            continue;
                        }

                        // Other bookmarks share the range but none is a same-group auto bookmark,
                        // so this is still a miss unless an Ignore bookmark is present.
                        ignoreBookmarkName =  IgnoreResult(sameRangeBookmarks, _analysisContext.EGroupNameToGroupName);

                        if (string.IsNullOrEmpty(ignoreBookmarkName))
                        {
                            group.AddMissBookmark(bookmark);
                        }
                        else
                        {
                            group.AddNotScoredBookmark(bookmark);
                        }

                        checkedBookmarks.Add(matchingBookmarkName);
                        checkedBookmarks.Add(bookmark.Name);
                        checkedBookmarks.Add(ignoreBookmarkName);
                        continue;
                    }
                    
                    // Auto has group selected
                    if (sameRangeBookmarks.Count == 1)
                    {
                        group.AddFalsePositiveBookmark(bookmark);
                        checkedBookmarks.Add(bookmark.Name);
                        continue;
                    }

                    // Looks for a user bookmark of the same group among the bookmarks on the same
                    // range.
                    matchingBookmarkName = MatchingUserBookmark(sameRangeBookmarks, bookmark, _analysisContext.EGroupNameToGroupName);
                    if (string.IsNullOrEmpty(matchingBookmarkName))
                    {
                        ignoreBookmarkName = IgnoreResult(sameRangeBookmarks, _analysisContext.EGroupNameToGroupName);

                        if (string.IsNullOrEmpty(ignoreBookmarkName))
                        {
                            group.AddFalsePositiveBookmark(bookmark);
                        }
                        else
                        {
                            group.AddNotScoredBookmark(bookmark);
                        }

                        checkedBookmarks.Add(matchingBookmarkName);
                        checkedBookmarks.Add(bookmark.Name);
                        checkedBookmarks.Add(ignoreBookmarkName);
                        continue;
                    }

                    // Reached only when a same-group user bookmark exists, so this auto result
                    // counts as total unless an Ignore bookmark is present.
                    ignoreBookmarkName = IgnoreResult(sameRangeBookmarks, _analysisContext.EGroupNameToGroupName);

                    if (string.IsNullOrEmpty(ignoreBookmarkName))
                    {
                        group.AddTotalBookmark(bookmark);
                    }
                    else
                    {
                        group.AddNotScoredBookmark(bookmark);
                    }

                    checkedBookmarks.Add(matchingBookmarkName);
                    checkedBookmarks.Add(bookmark.Name);
                    checkedBookmarks.Add(ignoreBookmarkName);
                }
            }
        }

        /// <summary>
        /// Returns the name of the first Auto bookmark in the list whose resolved group equals the
        /// given bookmark's group, or an empty string when there is none.
        /// </summary>
        private static string MatchingAutoBookmark(List<Bookmark> sameRangeBookmarks, Bookmark bookmark, Dictionary<EGroupName, string> groupNameLookup)
        {
            var matchingBookmarkName = string.Empty;
            foreach (var sameBookmark in sameRangeBookmarks)
            {
                if (sameBookmark.Auto() && bookmark.GroupName(groupNameLookup) == sameBookmark.GroupName(groupNameLookup))
                {
                    matchingBookmarkName = sameBookmark.Name;
                    break;
                }
            }
            return matchingBookmarkName;
        }
        /// <summary>
        /// Same search as MatchingAutoBookmark, but looks for User bookmarks.
        /// </summary>
        private static string MatchingUserBookmark(List<Bookmark> sameRangeBookmarks, Bookmark bookmark, Dictionary<EGroupName, string> groupNameLookup)
        {
            var matchingBookmarkName = string.Empty;
            foreach (var sameBookmark in sameRangeBookmarks)
            {
                if (sameBookmark.User() && bookmark.GroupName(groupNameLookup) == sameBookmark.GroupName(groupNameLookup))
                {
                    matchingBookmarkName = sameBookmark.Name;
                    break;
                }
            }
            return matchingBookmarkName;
        }

        /// <summary>
        /// Takes the bookmarks Word reports inside this bookmark's range and keeps those whose
        /// Start and End are both equal to it. The bookmark itself passes this test.
        /// </summary>
        private List<Bookmark> GetSameRangeBookmarks(Bookmark bookmark)
        {
            var sameRangeBookmarks = new List<Bookmark>();
            var start = bookmark.Start;
            var end = bookmark.End;
            foreach (var otherBookmark in bookmark.Range.Bookmarks.Cast<Bookmark>())
            {
                if (otherBookmark.Start == start && otherBookmark.End == end)
                {
                    sameRangeBookmarks.Add(otherBookmark);
                }
            }
            return sameRangeBookmarks;
        }

        /// <summary>
        /// Returns the first bookmark whose group resolves to the name mapped for
        /// EGroupName.Ignore, or an empty string. The lookup must contain an Ignore entry.
        /// </summary>
        private static string IgnoreResult(List<Bookmark> bookmarks, Dictionary<EGroupName, string> groupNameLookup)
        {
            var bookmarkName = string.Empty;
            foreach (var bookmark in bookmarks)
            {
                if (bookmark.GroupName(groupNameLookup) == groupNameLookup[EGroupName.Ignore])
                {
                    bookmarkName = bookmark.Name;
                    break;
                }
            }
            return bookmarkName;
        }

        private void GoToNext()
        {
            MoveSelection(true);
        }

        /// <summary>
        /// Moves a collapsed probe one character at a time from the selection start and stops where
        /// the set of bookmarks differs from the set at the selection. It then selects the smallest
        /// qualifying bookmark at that point. If it reaches the document bound first, the selection
        /// is left as it was.
        /// </summary>
        private void MoveSelection(bool moveForward)
        {
            var increment = 1;

            var document = _documentNavigation.Document;
            // The probe stops when it passes end going forward or start (0) going backward; the
            // backward assignment to end is not used by that test.
            int end = document.Range().End, start = 0;

            if (!moveForward)
            {
                increment = -1;
                end = 0;
            }

            var bookmarks = new List<string>();
            var bookmarkOld = _documentNavigation.Document.Application.Selection.Range.Bookmarks;
            // Names of the bookmarks at the starting selection, used as the baseline for
            // comparison.
            if (bookmarkOld != null) bookmarks.AddRange(bookmarkOld.Cast<Bookmark>().Select(bookmark => bookmark.Name));

            var range = _documentNavigation.Document.Application.Selection.Range;
            while (true)
            {
                var position = range.Start + increment;
                if ((moveForward && position > end) || (!moveForward && position < start)) break;

                // Collapses the probe to a single point so that its Bookmarks reflect only that
                // position.
                range.Start = position;
                range.End = range.Start;

                var newBookmarks = new List<string>();
                var bookmarkNew = range.Bookmarks;
                if (bookmarkNew != null) newBookmarks.AddRange(bookmarkNew.Cast<Bookmark>().Select(bookmark => bookmark.Name));

                // Stops when the probe has left at least one baseline bookmark and is inside
                // another. Example: the cursor starts in A, plain text follows, and then B: at B
                // the intersection of {A} and {B} is empty, which is not 1, so B is selected.
                if (newBookmarks.Count > 0 && bookmarks.Count > 0 && bookmarks.Intersect(newBookmarks, StringComparer.InvariantCulture).Count() != bookmarks.Count)
                {
                    range.Select();
                    SelectSmallestBookmark(range);
                    return;
                }

                // Keeps going over bookmark-free points, and also over points that still hold
                // every baseline bookmark. Bookmarks nested inside the current one are therefore
                // passed over.
                if (newBookmarks.Count <= 0 || (bookmarks.Count != 0 && bookmarks.Intersect(newBookmarks, StringComparer.InvariantCulture).Count() == bookmarks.Count))
                {
                    continue;
                }

                // If we are here it means that we started outside any bookmark and have reached one
                range.Select();
                SelectSmallestBookmark(range);
                return;
            }
        }

        /// <summary>
        /// Selects the longest non-empty auto or user bookmark in the range, skipping names that
        /// start with an underscore (Word's hidden bookmarks). On a tie, the first one found is
        /// kept.
        /// </summary>
        private void SelectBiggestBookmark(Range range)
        {            
            Bookmark selectedBookmark = null;
            var size = 0;
            foreach (var bookmark in range.Bookmarks.Cast<Bookmark>().Where(bookmark => !bookmark.Empty))
            {
                var name = bookmark.Name;

                if (name.StartsWith("_")) continue;
                if (!name.StartsWith(BookmarkExtensions.StartBookmarkAuto) && !name.StartsWith(BookmarkExtensions.StartBookmarkUser)) continue;

                var currentSize = bookmark.End - bookmark.Start;

                if (size >= currentSize) continue;

                size = currentSize;
                selectedBookmark = bookmark;
            }

            if (selectedBookmark != null)
            {
                selectedBookmark.Range.Select();
            }
        }

        private void SelectSmallestBookmark(Range range)
        {
            Bookmark selectedBookmark = null;
            // Sentinel starting size: a span of 10,000,000 characters or more is never chosen. On
            // a tie, the first one found is kept.
            var size = 10000000;
            foreach (var bookmark in range.Bookmarks.Cast<Bookmark>().Where(bookmark => !bookmark.Empty))
            {
                var name = bookmark.Name;

                if (name.StartsWith("_")) continue;
                if (!name.StartsWith(BookmarkExtensions.StartBookmarkAuto) && !name.StartsWith(BookmarkExtensions.StartBookmarkUser)) continue;

                var currentSize = bookmark.End - bookmark.Start;

                if (size <= currentSize) continue;

                size = currentSize;
                selectedBookmark = bookmark;
            }

            if (selectedBookmark != null)
            {
                selectedBookmark.Range.Select();
            }
        }

        private void GoToPrevious()
        {
            MoveSelection(false);
        }

        /// <summary>
        /// The command parameter is used as the bookmark prefix, and bookmarks of every group with
        /// that prefix are removed.
        /// </summary>
        private void ResetResults(object bookmarkType)
        {
            ResetBookmarks(bookmarkType.ToString());
        }

        /// <summary>
        /// Chains to the private constructor with the context's own Response.
        /// </summary>
        public MarkDocumentViewModel(IAnalysisContextWordUi analysisContext, IBookmarker bookmarker, TileDashboardViewModel dashboard)
            : this(analysisContext, analysisContext.Response, bookmarker, dashboard)
        {
        }

        private MarkDocumentViewModel(
            IAnalysisContextWordUi analysisContext,
            Response results,
            IBookmarker bookmarker,
            TileDashboardViewModel dashboard)
        {
            _analysisContext = analysisContext;
            _response = results;
            _bookmarker = bookmarker;
            _dashboard = dashboard;
            _documentNavigation = analysisContext.Navigation;
            // Eight choices: four bracketed user labels and the upper-case names of four
            // EGroupName values.
            MarkingAllChoices = new ObservableCollection<MarkingChoice>
                {
                    new MarkingChoice("[EXCLUDE USER]", SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice("[DEFINITION USER]", SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice("[UNBOUNDED USER]", SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice("[SPECIFIC USER]", SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice(EGroupName.Exclude.ToString().ToUpperInvariant(), SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice(EGroupName.Definition.ToString().ToUpperInvariant(), SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice(EGroupName.Unbounded.ToString().ToUpperInvariant(), SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                    new MarkingChoice(EGroupName.StartSpecific.ToString().ToUpperInvariant(), SelectkMarkDocumentCommand, DeleteBookmarkCommand, null),
                };

            // Subscribes to Word's selection change so that CurrentMarkings follows the cursor for
            // as long as this instance stays attached.
            _documentNavigation.Document.Application.WindowSelectionChange += Application_WindowSelectionChange;
            CurrentMarkings = new ObservableCollection<MarkingChoice>();
            GroupsResults = new ObservableCollection<GroupResults>();
            GoBackCommand = new DelegateCommand(p => GoBack());

            MarkSelectionByUserInDocumentCommand = new DelegateCommand(MarkSelectionByUserInDocument);
            SelectkMarkDocumentCommand = new DelegateCommand(SelectMarkDocument);
            DeleteBookmarkCommand = new DelegateCommand(DeleteBookmark);
            MarkDocumentWithResultsCommand = new DelegateCommand(MarkDocumentWithResults);
            MarkDocumentWithSpecificsCommand = new DelegateCommand(MarkDocumentWithSpecific);
            MarkDocumentWithDefinitionsCommand = new DelegateCommand(MarkDocumentWithDefinitions);
            MarkDocumentWithUbndCommand = new DelegateCommand(MarkDocumentWithUbnd);
            ResetResultsCommand = new DelegateCommand(ResetResults);
            GoToNextCommand = new DelegateCommand(p => GoToNext());
            GoToPreviousCommand = new DelegateCommand(p => GoToPrevious());
            ScoreCommand = new DelegateCommand(p => Score());
            GenerateOutputCommand = new DelegateCommand(p => GenerateOutput());
            ReApplyColorsCommand = new DelegateCommand(p => ReApplyColors());
            ResetColorToWhiteCommand = new DelegateCommand(p => ResetColorsToWhite());
            // The parameter's string is used as a group-name id.
            MarkDocumentWithGroupResultsCommand = new DelegateCommand(parameter => MarkDocumentWithGroupResults(parameter.ToString()));
            ResetDocumentForGroupCommand = new DelegateCommand(parameter => ResetResultBookmarks(parameter.ToString()));

            this._bookmarkValidator = new HashSet<int>();
        }

        /// <summary>
        /// Clears only the auto bookmarks of the one group named.
        /// </summary>
        private void ResetResultBookmarks(string groupName)
        {
            this.ResetBookmarks(BookmarkExtensions.StartBookmarkAuto, groupName);
        }

        /// <summary>
        /// Removes the non-empty, non-hidden bookmarks with the prefix, optionally limited to one
        /// group, and turns their shading white first. Deletion happens in a second pass so that
        /// the document's Bookmarks collection is not changed while it is being enumerated.
        /// </summary>
        private void ResetBookmarks(string bookmarkPrefix, string groupName = null)
        {
            var removeBookmarks = new List<Bookmark>();

            foreach (Bookmark bookmark in this._documentNavigation.Document.Bookmarks)
            {
                if (bookmark.Empty)
                {
                    continue;
                }

                var name = bookmark.Name;
                if (name.StartsWith("_"))
                {
                    continue;
                }
                
                if (!name.StartsWith(bookmarkPrefix))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(groupName))
                {
                    // The three characters after the prefix are compared with the group's GroupId,
                    // so names must have at least three characters after the prefix.
                    if (!name.Substring(bookmarkPrefix.Length, 3)
                        .Equals(MicroEngineGroupNames.GroupsByGroupNameId[groupName].GroupId))
                    {
                        continue;
                    }
                }

                bookmark.Range.Font.Shading.BackgroundPatternColor = WdColor.wdColorWhite;

                removeBookmarks.Add(bookmark);
            }

            for (var i = 0; i < removeBookmarks.Count; i++)
            {
                var element = removeBookmarks[i];
                element.Delete();
                // Releases the COM wrapper of each deleted bookmark.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(element);
            }
        }

        /// <summary>
        /// These three wrappers take the command parameter as the prefix and restrict marking to
        /// one processing group.
        /// </summary>
        private void MarkDocumentWithUbnd(object bookmarkType)
        {
            this.MarkDocumentWithResults(bookmarkType.ToString(), EGroup.ProcessingUnbounded);
        }

        private void MarkDocumentWithDefinitions(object bookmarkType)
        {
            this.MarkDocumentWithResults(bookmarkType.ToString(), EGroup.ProcessingDefinition);
        }

        private void MarkDocumentWithSpecific(object bookmarkType)
        {
            this.MarkDocumentWithResults(bookmarkType.ToString(), EGroup.ProcessingSpecific);
        }

        /// <summary>
        /// Rebuilds CurrentMarkings from the group bookmarks in the new selection. Auto bookmarks
        /// are appended under their group name. User bookmarks are inserted at the front in
        /// brackets, so all user markings are listed before auto ones.
        /// </summary>
        private void Application_WindowSelectionChange(Microsoft.Office.Interop.Word.Selection sel)
        {
            if (CurrentMarkings.Count > 0)
            {
                CurrentMarkings.Clear();
            }

            foreach (Bookmark bookmark in sel.Range.Bookmarks)
            {
                if (bookmark.Empty)
                {
                    continue;
                }

                var name = bookmark.Name;
                if (name.StartsWith("_"))
                {
                    continue;
                }

                if (!name.StartsWith(BookmarkExtensions.StartBookmarkAuto) && !name.StartsWith(BookmarkExtensions.StartBookmarkUser))
                {
                    continue;
                }
                
                // The group id is read as the three characters at the auto prefix's length; ids
                // not found in GroupsByGroupId are skipped.
                var groupId = name.Substring(BookmarkExtensions.StartBookmarkAuto.Length, 3);
                if (!MicroEngineGroupNames.GroupsByGroupId.ContainsKey(groupId))
                {
                    continue;
                }

                if (name.StartsWith(BookmarkExtensions.StartBookmarkAuto))
                {
                    CurrentMarkings.Add(new MarkingChoice(MicroEngineGroupNames.GroupsByGroupId[groupId].GroupName, this.SelectkMarkDocumentCommand, this.DeleteBookmarkCommand, bookmark));
                    continue;
                }

                if (name.StartsWith(BookmarkExtensions.StartBookmarkUser))
                {
                    CurrentMarkings.Insert(0, new MarkingChoice(string.Format("[{0}]", MicroEngineGroupNames.GroupsByGroupId[groupId].GroupName), this.SelectkMarkDocumentCommand, this.DeleteBookmarkCommand, bookmark));
                }
            }
        }

        private void GoBack()
        {
            this._dashboard.Show();
        }

        private void MarkSelectionByUserInDocument(object parameter)
        {
            var selection = _documentNavigation.Document.Application.Selection;
            // Only a non-empty selection is marked; a bare caret does nothing.
            if (selection.Start - selection.End != 0)
            {
                var groupName = parameter.ToString();

                var range = selection.Range;
                CreateBookmark(BookmarkExtensions.StartBookmarkUser, groupName, range);
                // Called directly so that the marking list shows the new bookmark without waiting
                // for a selection change.
                Application_WindowSelectionChange(selection);
            }
        }

        /// <summary>
        /// Creates a prefix+GroupId+"_"+number bookmark on the range and shades it with the group's
        /// colour. groupName is the key into GroupsByGroupId.
        /// </summary>
        private void CreateBookmark(string startBookmarkString, string groupName, Range range)
        {
            var bookmarkId = 0;

            // Each try claims the number in _bookmarkValidator, even if the document already has
            // that name. Example: with {0,1} claimed and a document bookmark ending in _2, the
            // loop claims 2 and then settles on 3.
            while (!_bookmarkValidator.Add(bookmarkId) || _documentNavigation.Document.Bookmarks.Exists(string.Format("{0}{1}_{2}", startBookmarkString,
                MicroEngineGroupNames.GroupsByGroupId[groupName].GroupId, bookmarkId)))
            {
                bookmarkId++;
            }

            // If the same prefix and group already mark exactly this range, no new bookmark is
            // made, although the number claimed above stays used.
            if (range.Bookmarks.Count > 0)
            {
                var rangeStart = range.Start;
                var rangeEnd = range.End;
                var startString = string.Format("{0}{1}", startBookmarkString,
                    MicroEngineGroupNames.GroupsByGroupId[groupName].GroupId);

                foreach (Bookmark range1 in range.Bookmarks)
                {
                    if (range1.Name.StartsWith(startString) && range1.Range.Start == rangeStart &&
                        range1.Range.End == rangeEnd)
                    {
                        return;
                    }
                }
            }

            var bookmarkTitle = string.Format("{0}{1}_{2}", startBookmarkString,
                MicroEngineGroupNames.GroupsByGroupId[groupName].GroupId, bookmarkId);

            var bookmark = range.Bookmarks.Add(bookmarkTitle, range);
            WdColor colorResult;
            // The colour name is parsed case-insensitively as a WdColor; if it does not parse, the
            // bookmark stays but is not shaded.
            if (!Enum.TryParse(MicroEngineGroupNames.GroupsByGroupId[groupName].WdColor, true, out colorResult))
            {
                return;
            }

            bookmark.Range.Font.Shading.BackgroundPatternColor = colorResult;
        }

        private void SelectMarkDocument(object parameter)
        {
            // The parameter is the bookmark a MarkingChoice carries; any other value is ignored.
            var bookmark = parameter as Bookmark;
            if (bookmark != null)
            {
                bookmark.Range.Select();
            }
        }

        private void DeleteBookmark(object parameter)
        {
            var bookmark = parameter as Bookmark;
            if (bookmark == null)
            {
                return;
            }

            // The shading is cleared before deletion, while the bookmark's range is still at hand;
            // the range is then selected and the marking list refreshed.
            var range = bookmark.Range;
            range.Font.Shading.BackgroundPatternColor = WdColor.wdColorWhite;
            bookmark.Delete();
            range.Select();

            var sel = _documentNavigation.Document.Application.Selection;
            Application_WindowSelectionChange(sel);
        }

        private void MarkDocumentWithResults(object parameter)
        {
            // Uses EGroup.Auto as the mask of processing groups to mark.
            MarkDocumentWithResults(parameter.ToString(), EGroup.Auto);
        }

        private void ReApplyColors()
        {
            foreach (Bookmark bookmark in _documentNavigation.Document.Bookmarks)
            {
                bookmark.ReApplyColor();
            }
        }

        private void ResetColorsToWhite()
        {
            foreach (Bookmark bookmark in _documentNavigation.Document.Bookmarks)
            {
                bookmark.ResetColorToWhite();
            }
        }

        /// <summary>
        /// For each result list whose group is known and allowed by the mask, bookmarks every
        /// source span from its first token's start to its last token's end.
        /// </summary>
        private void MarkDocumentWithResults(string bookmarkPrefix, EGroup eGroup)
        {
            // Indexes all tokens of all documents by Id; ToDictionary throws if two tokens share
            // an Id.
            var tokenIds = _response.Documents.SelectMany(x => x.Tokens).ToDictionary(x => x.Id);
            foreach (var responseResult in this._response.Lists)
            {
                var groupName = responseResult.GroupNameId;
                if (!MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(groupName)) continue;
                
                var resultGroup = MicroEngineGroupNames.GroupsByGroupNameId[groupName].ProcessingGroup;
                // eGroup is a flag mask: a result is kept only when all its ProcessingGroup bits
                // are set in eGroup. Example: mask 0b001 and group 0b011 gives 0b001, which is not
                // equal to the group, so the result is skipped. A group of 0 always passes.
                if ((eGroup & resultGroup) != resultGroup) continue;

                foreach (var source in responseResult.Sources)
                {
                    // Sources without tokens have no span to mark.
                    if (source.TokenIds == null || source.TokenIds.Length == 0) continue;

                    var start = tokenIds[source.TokenIds.First().Id].GetStartPoint();
                    var end = tokenIds[source.TokenIds.Last().Id].GetEndPoint();

                    var sourceRange = this._documentNavigation.GetNavigationRange(start, end, true, true);
                    // Passes the result's GroupName, which CreateBookmark uses as the key into
                    // GroupsByGroupId.
                    CreateBookmark(bookmarkPrefix, responseResult.GroupName, sourceRange);
                }
            }
        }

        /// <summary>
        /// Marks the document with results. The results are all from the given group.
        /// </summary>
        /// <param name="groupNameToMark">The group identifier.</param>
        private void MarkDocumentWithGroupResults(string groupNameToMark)
        {
            // Unlike the mask-based overload, this one needs an exact GroupNameId match and always
            // uses the auto prefix.
            var tokenIds = this._response.Documents.SelectMany(x => x.Tokens).ToDictionary(x => x.Id);
            foreach (var responseResult in this._response.Lists)
            {
                var groupName = responseResult.GroupNameId;
                if (!MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(groupName)) continue;

                // Results from other groups are skipped, so only the requested group's sources get
                // bookmarks.
                if (groupName != groupNameToMark) continue;

                foreach (var source in responseResult.Sources)
                {
                    if (source.TokenIds == null || source.TokenIds.Length == 0) continue;

                    var start = tokenIds[source.TokenIds.First().Id].GetStartPoint();
                    var end = tokenIds[source.TokenIds.Last().Id].GetEndPoint();

                    var sourceRange = this._documentNavigation.GetNavigationRange(start, end, true, true);
                    CreateBookmark(BookmarkExtensions.StartBookmarkAuto, responseResult.GroupName, sourceRange);
                }
            }
        }
    }
}
