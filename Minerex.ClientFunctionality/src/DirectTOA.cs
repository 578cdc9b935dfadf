/*
 * Builds, edits and inserts a table of authorities for a Word document from citations returned by
 * the citation services. Two paths exist: GetTOACiteList analyzes tagged text, maps each citation
 * offset to a Word range, marks those ranges and writes the table at the cursor through
 * InsertTOAForCA; Analyze fetches DocToolsCite objects, marks them up and parses the first cite's
 * parallel XML into TOA_List, a list of heading tuples that each hold their entries. The public
 * move, rename, merge and delete methods edit TOA_List in place, most then write layout snapshots,
 * and they raise OnTOAListUpdate so listeners can reload. Shared state is _toaHelper, set by
 * Analyze, base_Layout_Value, set when a default layout is built, and the citations list that
 * MarkupToaCites fills for InsertTOAForCA, so those calls must come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Minerex.AbstractDocLibrary;
using Minerex.Common.Data;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.ZALSATIA.Manager.Doctools;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Microsoft.Office.Interop.Word;
using Application = System.Windows.Forms.Application;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public partial class DirectTOA
    {
        /// <summary>
        /// The Word document every operation reads and edits; it is fixed at construction, while
        /// _wDoc is rebuilt around it by each Analyze.
        /// </summary>
        private readonly Document _oDoc;
        /// <summary>
        /// Preferences parsed from TOA preference XML; replaced by Analyze, InsertTOAForCA and
        /// UpdatePreferences, and read by layout building, sorting and page lookup, so those
        /// methods expect an Analyze or an insert to have run first.
        /// </summary>
        private TOAPreferenceHelper _toaHelper;

        /// <summary>
        /// Maps the enum name of the main text, footnotes and endnotes story types back to the enum
        /// value, so a story type held as a string can be turned back into a WdStoryType.
        /// </summary>
        private static Dictionary<string, WdStoryType> stories = new Dictionary<string, WdStoryType>
        {
            {WdStoryType.wdMainTextStory.ToString(), WdStoryType.wdMainTextStory},
            {WdStoryType.wdFootnotesStory.ToString(), WdStoryType.wdFootnotesStory},
            {WdStoryType.wdEndnotesStory.ToString(), WdStoryType.wdEndnotesStory}
        };

        /// <summary>
        /// Heading name given to the single heading that extractToaList creates when the server XML
        /// has no heading elements; AddTOAHeading moves that heading's entries into the first named
        /// heading added and drops it.
        /// </summary>
        public static string NO_HEADING_NAME = "MINEREX_NO_HEADING_IDENTIFIER";

        /// <summary>
        /// Fixed list of category names handed out by get_system_category_list; readonly only stops
        /// the field being reassigned, and the same list instance is returned, so a caller that
        /// changes it changes it for every caller.
        /// </summary>
        public static readonly List<string> toa_system_category_list = new List<string>
        {
            "Supreme Court Opinions", "U.S. Constitution", "Federal Court Opinions",
            "First Circuit Opinions", "Second Circuit Opinions", "Third Circuit Opinions",
            "Fourth Circuit Opinions", "Fifth Circuit Opinions", "Sixth Circuit Opinions",
            "Seventh Circuit Opinions", "Eighth Circuit Opinions", "Ninth Circuit Opinions",
            "Tenth Circuit Opinions", "Eleventh Circuit Opinions", "D.C. Circuit Opinions",
            "Federal Court Opinions", "Alaska State Constitution", "Alabama State Constitution",
            "Arkansas State Constitution", "Arizona State Constitution", "California State Constitution",
            "Colorado State Constitution", "Connecticut State Constitution", "Canal Zone State Constitution",
            "Delaware State Constitution", "Florida State Constitution", "Georgia State Constitution",
            "Guam State Constitution", "Hawaii State Constitution", "Iowa State Constitution", "Idaho State Constitution",
            "Illinois State Constitution", "Indiana State Constitution", "Kansas State Constitution",
            "Kentucky State Constitution", "Louisiana State Constitution", "Massachusetts State Constitution",
            "Maryland State Constitution", "Maine State Constitution", "Michigan State Constitution",
            "Minnesota State Constitution", "Missouri State Constitution", "Mississippi State Constitution",
            "Montana State Constitution", "North Carolina State Constitution", "North Minerex State Constitution",
            "Nebraska State Constitution", "New Hampshire State Constitution", "New Jersey State Constitution",
            "New Mexico State Constitution", "Nevada State Constitution", "New York State Constitution",
            "Ohio State Constitution", "Oklahoma State Constitution", "Oregon State Constitution", "Pennsylvania State Constitution",
            "Puerto Rico State Constitution", "Rhode Island State Constitution", "South Carolina State Constitution",
            "South Minerex State Constitution", "Tennessee State Constitution", "Texas State Constitution", "Utah State Constitution",
            "Virginia State Constitution", "Virgin Islands State Constitution", "Vermont State Constitution",
            "Washington State Constitution", "Wisconsin State Constitution", "West Virginia State Constitution",
            "Wyoming State Constitution", "State Constitution", "Alaska State Opinions", "Alabama State Opinions",
            "Arkansas State Opinions", "Arizona State Opinions", "California State Opinions", "Colorado State Opinions",
            "Connecticut State Opinions", "Canal Zone State Opinions", "District of Columbia Opinions",
            "Delaware State Opinions", "Florida State Opinions", "Georgia State Opinions", "Guam State Opinions",
            "Hawaii State Opinions", "Iowa State Opinions", "Idaho State Opinions", "Illinois State Opinions",
            "Indiana State Opinions", "Kansas State Opinions", "Kentucky State Opinions", "Louisiana State Opinions",
            "Massachusetts State Opinions", "Maryland State Opinions", "Maine State Opinions", "Michigan State Opinions",
            "Minnesota State Opinions", "Missouri State Opinions", "Mississippi State Opinions", "Montana State Opinions",
            "North Carolina State Opinions", "North Minerex State Opinions", "Nebraska State Opinions", "New Hampshire State Opinions",
            "New Jersey State Opinions", "New Mexico State Opinions", "Nevada State Opinions", "New York State Opinions",
            "Ohio State Opinions", "Oklahoma State Opinions", "Oregon State Opinions", "Pennsylvania State Opinions",
            "Puerto Rico State Opinions", "Rhode Island State Opinions", "South Carolina State Opinions", "South Minerex State Opinions",
            "Tennessee State Opinions", "Texas State Opinions", "Utah State Opinions", "Virginia State Opinions",
            "Virgin Islands State Opinions", "Vermont State Opinions", "Washington State Opinions", "Wisconsin State Opinions",
            "West Virginia State Opinions", "Wyoming State Opinions", "State Court Opinions", "Alaska State Statutes",
            "Alabama State Statutes", "Arkansas State Statutes", "Arizona State Statutes", "California State Statutes",
            "Colorado State Statutes", "Connecticut State Statutes", "Canal Zone State Statutes", "District of Columbia Statutes",
            "Delaware State Statutes", "Florida State Statutes", "Georgia State Statutes", "Guam State Statutes",
            "Hawaii State Statutes", "Iowa State Statutes", "Idaho State Statutes", "Illinois State Statutes",
            "Indiana State Statutes", "Kansas State Statutes", "Kentucky State Statutes", "Louisiana State Statutes",
            "Massachusetts State Statutes", "Maryland State Statutes", "Maine State Statutes", "Michigan State Statutes",
            "Minnesota State Statutes", "Missouri State Statutes", "Mississippi State Statutes", "Montana State Statutes",
            "North Carolina State Statutes", "North Minerex State Statutes", "Nebraska State Statutes",
            "New Hampshire State Statutes", "New Jersey State Statutes", "New Mexico State Statutes", "Nevada State Statutes",
            "New York State Statutes", "Ohio State Statutes", "Oklahoma State Statutes", "Oregon State Statutes",
            "Pennsylvania State Statutes", "Puerto Rico State Statutes", "Rhode Island State Statutes", "South Carolina State Statutes",
            "South Minerex State Statutes", "Tennessee State Statutes", "Texas State Statutes", "Utah State Statutes",
            "Virginia State Statutes", "Virgin Islands State Statutes", "Vermont State Statutes", "Washington State Statutes",
            "Wisconsin State Statutes", "West Virginia State Statutes", "Wyoming State Statutes", "State Statutes",
            "State Constitution", "State Court Opinions", "State Statutes"
        };

        /// <summary>
        /// Base layout name written into the layout strings and into both snapshots; cleared and
        /// then set by loadDefaultLayout and createJurisdictionSpecific, and left as it was when a
        /// custom user layout is in use.
        /// </summary>
        private string base_Layout_Value;

        /// <summary>
        /// Placeholder element that extractToaList puts in place of the space between two italic
        /// runs before loading the XML and turns back into that space afterwards; the text must
        /// match how XmlDocument writes an empty element, with a space before the slash, for the
        /// restore to find it.
        /// </summary>
        private const string EnditalicsSpaceStartitalics = @"<MINEREX_ENDITALICS_SPACE_STARTITALICS />";
        /// <summary>
        /// Same as the italics placeholder, for a space between two underlined runs.
        /// </summary>
        private const string EndunderlineSpaceStartunderline = @"<MINEREX_ENDUNDERLINE_SPACE_STARTUNDERLINE />";

        #region - Events -

        /// <summary>
        /// Raised with empty EventArgs after TOA_List changes so a view can reload headings and
        /// entries; fireListUpdatedEvent skips it when nobody has subscribed.
        /// </summary>
        public event TOAListUpdate OnTOAListUpdate;

        #endregion //Events

        #region - Constructor -

        public DirectTOA(Document doc)
        {
            _oDoc = doc;
            // The API instance is the shared singleton, also handed to the ClientMethodManager
            // objects that Analyze and InsertTOAForCA create per call.
            _zalsatiaApi = ZalsatiaAPI.Instance;
            _wDoc = new WordAbstractDoc(doc, _zalsatiaApi, null);
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Cites from the last Analyze, merged and sorted by markupCites; extractToaList looks up
        /// each handle here by name, so it must be filled before the list is parsed.
        /// </summary>
        public List<DocToolsCite> Cites;

        /// <summary>
        /// Read again on every access from the document's CITRUS_USER_LAYOUT variable, so it
        /// follows changes made elsewhere without any refresh.
        /// </summary>
        public bool isUserLayout => hasCustomTOALayout();

        /// <summary>
        /// Citation count from the last GetTOACiteList analysis, set even when it is zero and
        /// nothing else happens.
        /// </summary>
        public int TOACACitationsCount { get; set; }

        #endregion //Properties

        #region - Get TOA Absoption Method -

        /// <summary>
        /// Runs the table-insertion path: it extracts the text of selectedRange, sends it off for
        /// tagging, analyzes the tags into a Context, marks the cited ranges and writes the table.
        /// Cancellation is checked before and after the tagging call; if the token is set, the
        /// method returns before any markup, and if the analysis finds no citations it returns
        /// after only setting TOACACitationsCount.
        /// </summary>
        public void GetTOACiteList(IOfficeWindow officeWindow, string docText, ProgressFormViewModel progressScreen,
            CancellationToken cancelToken, Range selectedRange)
        {
            // Kept for the exception log and for the trace in finally, which writes the declaring
            // type and method name, here DirectTOA.GetTOACiteList.
            var mb = MethodBase.GetCurrentMethod();
            string tagText = string.Empty;
            try
            {
                #region - Clear Temp Bookmarks -

                //Remove quote_is_confirmed bookmarks
                WordHelpers.clear_psych_bookmarks(_oDoc);
                WordHelpers.clear_quote_is_confirmed_bookmarks(_oDoc);

                #endregion //Clear Temp Bookmarks

                var analyzer = new AnalyzeManager();

                #region set for TRU
                // Only a TransactionalDrafting add-in changes the type; with no add-in or any
                // other type, text is extracted as NotCertified.
                OfficeAppType appType = OfficeAppType.NotCertified;
                if (OfficeWindowManager.Current.AddIn != null)
                {
                    if (OfficeWindowManager.Current.AddIn.AppType.Equals(OfficeAppType.TransactionalDrafting))
                    {
                        appType = OfficeAppType.TransactionalDrafting;
                    }
                }
                #endregion

                // Extraction fills _wDoc.ADoc from the selected range, which GetTOACites reads
                // next.
                _wDoc.extractSegmentedText(selectedRange, true, cancelToken, "tableofauthorities", appType, null);

                var context = officeWindow.Context;
                //StoryRanges of OfficeWindow isn't refreshed with the latest changes (like adding CITRUS_TOA bookmark) as synchronizing is always set with false
                // This call responsible for that refresh
                context.InitCitationRangeOffsets(officeWindow.TelbenoDocument.RangeOffsets);
                // If cancellation was asked for already, tagText stays empty and the check below
                // returns.
                if (!cancelToken.IsCancellationRequested)
                {
                    tagText = new TOAManager().GetTOACites(_wDoc.ADoc, docText, progressScreen, cancelToken);
                }
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                // Analyze turns the tagged text into citations with offsets into the extracted
                // text; the context's CitationRangeOffsets, refreshed above, are what later map
                // those offsets back to Word positions.
                context = analyzer.Analyze(tagText, context, officeWindow.TelbenoDocument);
                TOACACitationsCount = context.CitationCount;
                // With no citations, no markup is done and no table is written, so any table
                // already in the document is left as it is.
                if (context.CitationCount < 1) return;
                // MarkupToaCites must run first: it fills the citations field that InsertTOAForCA
                // reads.
                MarkupToaCites(context, progressScreen);
                InsertTOAForCA(progressScreen);
            }
            catch (TelbenoAuthenticationException)
            {
                // A new instance is thrown, so callers see only the exception type and not the
                // original details.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch (TableOfAuthorityException toaException)
            {
                throw toaException; //NOTE: This is to allow when you try to create TOA again after it is created
            }
            catch (Exception exception)
            {
                // Any other failure is logged here and then passed on to the caller.
                MinerexClientLoggingManager.Instance.LogException(mb, exception);
                throw exception;
            }
            finally
            {
                AddInTrace.WriteInfo($"{mb.DeclaringType.Name}.{mb.Name.TrimStart('.')}");
            }
        }
        /// <summary>
        /// Maps the analyzed citations to Word ranges, stores them in the citations field and loads
        /// the cite data of each range into the document, reporting progress per range. A failure
        /// on one range is logged and the loop goes on with the next, so one bad citation does not
        /// stop the rest.
        /// </summary>
        private void MarkupToaCites(Context zalsatiaContext, dynamic progressScreen = null)
        {
            ProgressUserState progressScreenStatus = new ProgressUserState();
            var count = 1;
            // Progress starts at 1 and grows by 100 divided by the range count, so for 4 ranges
            // the bar is set to 26, 51, 76 and 101 percent.
            var refreshProgress = 1.0;
            var stepSpan = 0.0;

            citations = PrepareCitations(zalsatiaContext);

            if (citations != null && citations.Count > 0)
            {
                stepSpan = citations.Count == 1 ? 100.0 : 100.0 / citations.Count;
            }

            // Called once for the whole document before any per-range LoadCiteData call.
            WordControl.GetCommentsInDocument(_oDoc);

            foreach (var range in citations)
            {
                try
                {

                    if (progressScreen != null)
                    {
                        refreshProgress += stepSpan;
                        progressScreenStatus.UserState = string.Format("{0} ({1} of {2})", "MarkingDoc", count.ToString(), citations.Count.ToString());
                        progressScreen.UpdateProgress(Convert.ToInt32(refreshProgress), progressScreenStatus.UserState);
                        // Lets the progress form repaint while this loop holds the UI thread.
                        Application.DoEvents();

                    }

                    // Each range carries its Citation, set by PrepareCitations, for LoadCiteData
                    // to use.
                    WordControl.LoadCiteData(_oDoc, range);

                    // Inside the try, so after a failed range the next one shows the same 'n of m'
                    // number.
                    count++;
                }
                catch (Exception exc)
                {
                    MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), exc);
                }
            }

            if(progressScreen != null)
            {
                // Final status once every range has been tried, whatever the failures.
                progressScreen.UpdateProgress("ProcessingCites");
                Application.DoEvents();
            }

            
        }

        //TOA need IncludeNonCitrusBookmarks, hence PrepareCitations method differs from the base class one.
        private List<StoryRange> PrepareCitations(Context zalsatiaContext)
        {
            // Each offset of each citation becomes its own StoryRange pointing back to the
            // citation, so a citation found at three places yields three ranges; offsets that fall
            // outside every known range are skipped. A null context or citation list gives an
            // empty list.
            List<StoryRange> mappedCitations = new List<StoryRange>();
            if (zalsatiaContext != null)
            {
                if (zalsatiaContext.Citations != null)
                {
                    foreach (ICitation citation in zalsatiaContext.Citations)
                    {
                        foreach (Offset offset in citation.Offsets)
                        {
                            StoryRange range = TelbenoRange(offset, zalsatiaContext);
                            if (range == null)
                            {
                                continue;
                            }
                            range.Citation = citation;
                            mappedCitations.Add(range);
                        }
                    }
                }

                // The sort uses StoryRange's own ordering, which relies on RangeStartForSorting
                // being set in TelbenoRange.
                mappedCitations.Sort();

            }
            return mappedCitations;
        }

        /// <summary>
        /// Turns one text offset into a StoryRange by mapping its start and end through
        /// GetRangePoint; returns null if either end has no mapping or if anything throws, and
        /// PrepareCitations drops such offsets.
        /// </summary>
        private StoryRange TelbenoRange(Offset offset, Context zalsatiaContext)
        {
            try
            {
                int start = GetRangePoint(offset.Position, zalsatiaContext);
                int end = GetRangePoint(offset.Position + offset.Length, zalsatiaContext);

                // -1 is GetRangePoint's value for a position outside every range binder.
                if (start.Equals(-1) || end.Equals(-1))
                {
                    return null;
                }

                //For a cite in footnotes and a pair cite in doc, only pair cite was getting added to TOA. 
                //Now foonote bookmarks are added to Context.Offset in server side.
                //... For cite in footnote, we are dynamically positionbing the range to the footnote reference as for footnotes Client still uses doc range to markup

                int rangeOrderIndex = start;
                Footnotes footnotes = _oDoc.Footnotes;
                // Example: a cite at 5200 to 5230 inside a footnote whose range is 5100 to 5400
                // and whose reference mark sits at 812 sorts at 812, between the body cites around
                // that mark, while Start and End stay 5200 and 5230.
                if (WdStoryType.wdFootnotesStory == offset.WordStoryType.WordStoryType)
                {
                    // Only the first footnote whose range holds the whole cite is used; a cite not
                    // wholly inside one footnote keeps its own start for sorting.
                    foreach (Footnote footnote in footnotes)
                    {
                        if (start >= footnote.Range.Start && end <= footnote.Range.End)
                        {
                            rangeOrderIndex = footnote.Reference.Start;
                            break;
                        }
                    }
                }

                return new StoryRange
                {
                    Start = start,
                    End = end,
                    WordStoryType = offset.WordStoryType,
                    RangeStartForSorting = rangeOrderIndex
                };
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return null;
            }

        }

        /// <summary>
        /// Finds the first range binder whose offset span holds the position, both ends included,
        /// and converts the offset to a Word character position. When the binder's text span is no
        /// longer than its Word range, or exactly two longer, the position is shifted linearly:
        /// offsets 100 to 150 over range 1000 to 1060 map position 120 to 1020. Otherwise the
        /// mapping snaps: a position equal to OffsetEnd maps to RangeEnd, any other to RangeStart,
        /// so 150 gives 1060 and 120 gives 1000.
        /// </summary>
        private int GetRangePoint(int offsetPosition, Context zalsatiaContext)
        {
            try
            {
                // With adjacent binders sharing a boundary, a position on that boundary goes to
                // whichever binder comes first in the list.
                RangeOffsetBinder telbenoRange = zalsatiaContext.CitationRangeOffsets.Where(p => p.OffsetStart <= offsetPosition && !(p.OffsetEnd < offsetPosition)).FirstOrDefault();
                if (telbenoRange == null) { return -1; }

                int offsetStart = telbenoRange.OffsetStart;
                int rangeStart = telbenoRange.RangeStart;
                int pos = 0;

                if (
                    (telbenoRange.OffsetEnd - telbenoRange.OffsetStart) <= (telbenoRange.RangeEnd - telbenoRange.RangeStart) ||
                    ((telbenoRange.OffsetEnd - telbenoRange.OffsetStart) == ((telbenoRange.RangeEnd - telbenoRange.RangeStart) + 2)))
                {
                    pos = (offsetPosition - offsetStart) + rangeStart;
                }
                else
                {
                    if (telbenoRange.OffsetEnd == offsetPosition)
                        pos = telbenoRange.RangeEnd;
                    else
                        pos = telbenoRange.RangeStart;
                }

                return pos;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return 0;
            }

        }
        #endregion

        #region - Public Add and Delete Methods -

        /// <summary>
        /// Adds the selected text as a new citation and rebuilds the list. The selection must be
        /// more than an insertion point, hold no known DocTools bookmark, stay inside one paragraph
        /// and be plain text, checked in that order, each failure throwing a
        /// TableOfAuthorityException with its own message before anything changes.
        /// </summary>
        public void AddToaEntry()
        {
            Selection selection = _oDoc.Application.Selection;

            if (selection.Type == WdSelectionType.wdSelectionIP)
            {
                throw new TableOfAuthorityException("Selection too short to contain a valid citation.");
            }

            if (selection.Bookmarks.Cast<Bookmark>().Any(bm => WordHelpers.IsAnyDocToolsBookmark(bm.Name)))
            {
                throw new TableOfAuthorityException("Selection contains known citation.");
            }

            if (selection.Paragraphs.Count > 1)
            {
                throw new TableOfAuthorityException(
                    "Selection too large to contain a valid citation (e.g. multiple paragraphs).");
            }

            if (selection.Type != WdSelectionType.wdSelectionNormal)
            {
                throw new TableOfAuthorityException("Selection contains invalid element(s).");
            }

            // Ignore bookmarks inside the selection are deleted so the new text is not skipped;
            // the bookmarks are copied to a list first because deleting them while walking the
            // live collection would change it under the loop.
            foreach (Bookmark bookmark in selection.Bookmarks.Cast<Bookmark>().ToList())
            {
                var bookmarkName = bookmark.Name;
                if (WordHelpers.IsCitrusIgnoreBookmark(bookmarkName))
                {
                    WordHelpers.DeleteMarkIfExists(_oDoc, bookmarkName);
                }
            }

            // The new CITRUS_BOOKMARK over the selection is what the following Analyze picks up as
            // a cite.
            WordHelpers.CreateCitrusBookmark(_oDoc, "CITRUS_BOOKMARK", selection.Range, null);

            using (ProgressForm progressScreen = new ProgressForm(DocumentOperation.TOANew))
            {
                progressScreen.ViewModel.SetCancelVisiblity(false);
                // Re-runs Analyze with the current preferences as a clean refresh; the form is
                // closed by the private overload and then disposed by the using block.
                AddToaEntry(progressScreen);
            }

            fireListUpdatedEvent();

        }

        /// <summary>
        /// Hands _toaHelper.ToString() to Analyze as its preference string, so the refresh keeps
        /// the preferences already in use. The form is closed in catch before the exception goes
        /// up, and again in finally.
        /// </summary>
        private void AddToaEntry(ProgressForm progressScreen)
        {
            try
            {
                // Requires _toaHelper to be set by an earlier Analyze; before that, ToString on
                // null throws here, and the exception is traced and passed on to the caller.
                Analyze(_toaHelper.ToString(), true, progressScreen.ViewModel);

            }
            catch (Exception exc)
            {
                progressScreen.Close();
                AddInTrace.WriteException(exc);
                throw;
            }
            finally
            {
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }
            }

        }

        /// <summary>
        /// Returns the heading whose name matches ignoring case, or appends a new one at the end.
        /// An existing match is returned at once with no snapshot or event. TOA_List must hold at
        /// least one heading, since TOA_List[0] is read whenever a new heading is made.
        /// </summary>
        public Tuple<string, List<WordAbstractDoc.TOA_Entry>> AddTOAHeading(string heading)
        {
            if (string.IsNullOrEmpty(heading))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null or empty.");
            }

            Tuple<string, List<WordAbstractDoc.TOA_Entry>> result = TOA_List.Find(head => head.Item1.Equals(heading, StringComparison.InvariantCultureIgnoreCase));
            if (result == null)
            {
                result = new Tuple<string, List<WordAbstractDoc.TOA_Entry>>(heading, new List<WordAbstractDoc.TOA_Entry>());
                // When the list still starts with the NO_HEADING_NAME placeholder, the new heading
                // takes all its entries and the placeholder is removed, so a list of bare entries
                // becomes one named heading.
                if (TOA_List[0].Item1.Equals(NO_HEADING_NAME))
                {
                    foreach (WordAbstractDoc.TOA_Entry toa_element in TOA_List[0].Item2)
                    {
                        result.Item2.Add(toa_element);
                    }

                    TOA_List.RemoveAt(0);
                }
            }
            else
            {
                return result;
            }

            TOA_List.Add(result);
            // Both snapshots record the new heading and its place in the order.
            SnapShot();
            CustomSnapShot();
            fireListUpdatedEvent();
            return result;
        }

        #endregion

        #region - Analyze -

        /// <summary>
        /// Rebuilds Cites and TOA_List from the whole document: preferences are parsed, text is
        /// extracted, flags are written as document variables, cites are fetched, marked up, parsed
        /// into headings and sorted, and the list event is raised. progressScreen is read for its
        /// CancelToken without a null check, so a caller must pass one. If no cites come back, or
        /// cancellation is asked for, TOA_List keeps its old value.
        /// </summary>
        public void Analyze(string toaPreferences = null, bool cleanRefresh = false, dynamic progressScreen = null, bool isCitesMergeChanged = false)
        {
            ClientMethodManager ml = new ClientMethodManager(MethodBase.GetCurrentMethod(), _zalsatiaApi);
            try
            {
                // A null argument means the stored TableOfAuthoritiesPreferenceXml;
                // UpdatePreferences and AddToaEntry pass their own strings.
                _toaHelper = (toaPreferences == null) ? new TOAPreferenceHelper(GetTOAPreferences()) : new TOAPreferenceHelper(toaPreferences);

                // A new WordAbstractDoc replaces the one from the constructor or an earlier run
                // before extraction.
                _wDoc = new WordAbstractDoc(_oDoc, _zalsatiaApi, null);

                //UPDATE: We should ultimately implement a way to let neutrals work in TOA
                OfficeAppType appType = OfficeAppType.NotCertified;
                if (OfficeWindowManager.Current.AddIn != null)
                {
                    if (OfficeWindowManager.Current.AddIn.AppType.Equals(OfficeAppType.TransactionalDrafting))
                    {
                        appType = OfficeAppType.TransactionalDrafting;
                    }
                }
                _wDoc.extractSegmentedText(null, true, progressScreen.CancelToken, "OneTouchTOA", appType);
                // Flags are set after extraction, since they go into the variables of the
                // extracted abstract document, and before the cite call that passes that document
                // on.
                setAbstractDocFlags(cleanRefresh, ml, isCitesMergeChanged);

                Cites = ml.CallMinerexManagerGetDocumentCites(_wDoc.ADoc, "OneTouchTOA", progressScreen);

                // Returning here keeps extractToaList, which reads Cites[0], from running on an
                // empty list.
                if (Cites.Count < 1) return;

                if (!progressScreen.CancelToken.IsCancellationRequested)
                {
                    markupCites(Cites, progressScreen);
                    // extractToaList reads Cites as merged by markupCites, and sorting follows so
                    // each heading matches the sort preference or the custom layout.
                    TOA_List = extractToaList();
                    sort_toa_list();
                    fireListUpdatedEvent();
                }
                else
                {
                    return;
                }

            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException)
            {
                throw new JobSubmissionServerException();
            }
            catch (ArgumentException)
            {
                // ArgumentException passes through unchanged; every other failure below is logged
                // and not passed on.
                throw;
            }
            catch (Exception e)
            {
                //Throwing exception causes Toa properties to be null, which leads to exception if addition of citations are performed before Create TOA is successful
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), e);
            }
            finally
            {
                ml.LogMethodExit();
            }
        }

        #region - TOA Functions -
        /// <summary>
        /// Trims spaces and newline characters from both ends only; tabs, carriage returns and
        /// inner whitespace stay.
        /// </summary>
        private string cleanString(string str)
        {
            char[] arr = { ' ', '\n' };
            return str.Trim(arr);
        }
        /// <summary>
        /// Adds layout tags for a single-jurisdiction table. Any JurisdictionCourt containing
        /// 'circuit' or 'court', ignoring case, is federal: 'Ninth Circuit' becomes
        /// FEDERAL_NINTH_CIRCUIT_COURT and 'D.C. Circuit' becomes FEDERAL_DC_CIRCUIT_COURT, with
        /// spaces turned to underscores and dots removed before upper-casing. Other names are
        /// looked up among states; with no match, the sort string comes back unchanged and
        /// base_Layout_Value stays empty.
        /// </summary>
        private string createJurisdictionSpecific(string layoutString)
        {
           if ((_toaHelper.JurisdictionCourt.ToLower().IndexOf("circuit", StringComparison.Ordinal) != -1) || (_toaHelper.JurisdictionCourt.ToLower().IndexOf("court", StringComparison.Ordinal) != -1))
           {
                    string courtType = "FEDERAL_" + _toaHelper.JurisdictionCourt.Replace(" ", "_").Replace(".", "") + "_COURT";


                    // These two names, compared ignoring case, get fixed court types in place of
                    // the built one.
                    if (_toaHelper.JurisdictionCourt.ToLower().Equals("federal circuit"))
                    {
                        courtType = "FEDERAL_CIRCUIT_OPINION";
                    }
                    if (_toaHelper.JurisdictionCourt.ToLower().Equals("united states supreme court"))
                    {
                        courtType = "US_FEDERAL_COURTS";
                    }
                    base_Layout_Value = "FEDERAL_SPECIFIC_TOA_LAYOUT";
                    layoutString = layoutString + "<layout>" + base_Layout_Value + "</layout><base_layout>" + base_Layout_Value + "</base_layout>" +
                                    "<FEDERAL_COURT_TYPE>" + courtType.ToUpper() + "</FEDERAL_COURT_TYPE>";

           }
           else
           {
                // The name must be a key of StateTwoLetterAbbr; its value, followed by
                // _STATE_CONST_COURT_STAT and upper-cased, becomes the state type.
                if (CitrusConstants.StateTwoLetterAbbr.ContainsKey(_toaHelper.JurisdictionCourt))
                {
                    string stateType = CitrusConstants.StateTwoLetterAbbr[_toaHelper.JurisdictionCourt] + "_STATE_CONST_COURT_STAT";
                    base_Layout_Value = "STATE_SPECIFIC_TOA_LAYOUT";
                    layoutString = layoutString + "<layout>" + base_Layout_Value + "</layout><base_layout>" + base_Layout_Value + "</base_layout>" +
                                    "<STATE_TYPE>" + stateType.ToUpper() + "</STATE_TYPE>";
                }
           }
           return layoutString;
        }

        /// <summary>
        /// Writes the request flags into the abstract document's variables. Many flags are written
        /// with an empty value and only added when they apply, so a flag that does not apply is
        /// missing rather than false; two preferences are written as 'true' or 'false' every time.
        /// modification_TOA carries the stored user layout when the document has one and the
        /// default layout otherwise, and in the first case _toaHelper is marked custom so
        /// sort_toa_list follows that layout.
        /// </summary>
        private void setAbstractDocFlags(bool cleanRefresh, ClientMethodManager ml, bool isMergeChanged)
        {
            var docVariables = _wDoc.ADoc.variables;

            docVariables["modification_serialize_change"] = "";
            docVariables["modification_get_refers_to"] = "";
            docVariables["modification_new_doc"] = "";
            docVariables["modification_client_version"] = "ZALSATIA 4.2";

            if (cleanRefresh)
            {
                docVariables["modification_clean_refresh"] = "";
                if (isMergeChanged)
                {
                    docVariables["modification_clean_refresh_merge_toa_changed"] = "";
                }
            }

            // The cite preferences fetched through the method manager are added to the abstract
            // document as a tag variable as well.
            _wDoc.addDocumentTagAsVariable(ml.CallGetCitePreferences());

            if (_toaHelper.isCitesInParentheticals)
            {
                docVariables["modification_include_parenthetical_cites_in_toa"] = "";
            }
            else
            {
                docVariables["modification_parenthetical_cites_not_in_toa"] = "";
            }

            if (_toaHelper.isRecordsCites)
            {
                docVariables["modification_include_r_cites_in_toa"] = "true";
            }

            docVariables["Do_Not_Correct_Cite_In_TOA"] = _toaHelper.ShouldNotStandardizeTOACitation ? "true" : "false";
            docVariables["MERGE_STAT_CITES_SAME_SECTIONS"] = _toaHelper.isMergeStatutoryCitations ? "true" : "false";

            if (hasCustomTOALayout())
            {
                docVariables["modification_TOA"] = loadUserLayout();
                _toaHelper.isCustomTOA = true;
            }
            else
            {
                docVariables["modification_TOA"] = loadDefaultLayout();
            }
        }

        /// <summary>
        /// Removes a heading or a citation entry, then marks the entry's cites as not cites, writes
        /// the custom snapshot and raises the list event.
        /// </summary>
        public void DeleteEntry(WordAbstractDoc.TOA_Entry entry)
        {
            // An entry without cites stands for a heading. Its entries move to an "Other" heading,
            // which is created if missing, rather than being lost; "Other" itself, while it holds
            // entries, stays, as they have no other heading to move to.
            if ((entry.cites == null) || (entry.cites.Count == 0))
            {
                if (string.IsNullOrEmpty(entry.entry_text))
                {
                    throw new TableOfAuthorityException("Table of Authority entry cannot be null or empty.");
                }

                Tuple<string, List<WordAbstractDoc.TOA_Entry>> result = TOA_List.Find(head => head.Item1.Equals(entry.entry_text, StringComparison.InvariantCultureIgnoreCase));
                if (result == null)
                {
                    throw new TableOfAuthorityException("Table of Authority entry was not found.");
                }

                List<WordAbstractDoc.TOA_Entry> resultItemList = result.Item2;
                // An empty heading is simply dropped.
                if (resultItemList.Count == 0)
                {
                    TOA_List.Remove(result);
                }
                else if (!result.Item1.Equals("Other", StringComparison.InvariantCultureIgnoreCase))
                {
                    // AddTOAHeading also writes both snapshots and raises the event; if the list
                    // still starts with NO_HEADING_NAME, the new Other heading takes those entries
                    // too.
                    Tuple<string, List<WordAbstractDoc.TOA_Entry>> otherTOAHeading = TOA_List.Find(head => head.Item1.Equals("Other", StringComparison.InvariantCultureIgnoreCase))
                                                                                        ?? AddTOAHeading("Other");
                    foreach (var resultItem in resultItemList)
                    {
                        otherTOAHeading.Item2.Add(resultItem);
                    }

                    TOA_List.Remove(result);
                }
            }
            else
            {
                // An entry is found by its first cite, compared with ==, in each heading in turn,
                // and only the first heading holding it loses it.
                foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
                {
                    WordAbstractDoc.TOA_Entry deletedEntry = category.Item2.Find(head => head.cites[0] == entry.cites[0]);
                    if ((deletedEntry.entry_text != null) && (deletedEntry.cites != null))
                    {
                        category.Item2.Remove(deletedEntry);
                        break;
                    }
                }
            }

            // For a heading the entry has no cites, so nothing is marked here.
            TOAChangeCiteEntry(entry);
            CustomSnapShot();
            fireListUpdatedEvent();
        }
        /// <summary>
        /// Marks every cite of the entry as not a cite through MarkAsNotACite; an entry with null
        /// or no cites is left alone.
        /// </summary>
        private void TOAChangeCiteEntry(WordAbstractDoc.TOA_Entry entry)
        {
            if (entry.cites != null && entry.cites.Count > 0)
            {
                for (int i = 0; i < entry.cites.Count; i++)
                {
                    MarkAsNotACite(entry.cites[i]);
                }
            }
        }
        /// <summary>
        /// Removes the cite by name: from each entry of the first heading that holds one, the first
        /// cite with that name is taken out, then the cite is marked as not a cite and the list
        /// event raised. Entries left with no cites stay in the list, and no snapshot is written.
        /// Throws if cite is null or no heading holds it.
        /// </summary>
        public void DeleteEntry(DocToolsCite cite)
        {
            if (cite == null)
            {
                throw new TableOfAuthorityException("Table of Authority cite cannot be null.");
            }

            bool foundCite = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (!foundCite)
                {
                    foreach (WordAbstractDoc.TOA_Entry element in category.Item2)
                    {
                        DocToolsCite result;
                        if ((result = element.cites.Find(dtc => dtc.name.Equals(cite.name))) != null)
                        {
                            element.cites.RemoveAt(element.cites.IndexOf(result));
                            foundCite = true;
                        }
                    }
                }

            }

            if (!foundCite)
            {
                throw new TableOfAuthorityException("Table of Authority cite was not found.");
            }

            MarkAsNotACite(cite);
            fireListUpdatedEvent();

        }

        /// <summary>
        /// Moves a recognized cite's bookmark onto range. The checks read the current selection,
        /// not range: it must hold at least 3 characters and exactly one DocTools mark, whose name
        /// is then used to look up its '[0]' document variable, create the new CITRUS_BOOKMARK and
        /// update the cite.
        /// </summary>
        private void EditCiteBoundary(Range range)
        {
            if (_oDoc.Application.Selection.Range.Text == null || _oDoc.Application.Selection.Range.Text.Length < 3)
            {
                throw new TableOfAuthorityException("Selection too short to contain a valid citation.");
            }

            List<string> toaBookmarks = WordHelpers.GetDocToolsMarksInRange(_oDoc, _oDoc.Application.Selection.Range);
            if (toaBookmarks.Count == 0) throw new TableOfAuthorityException("Selection contains no recognized citation.");
            if (toaBookmarks.Count > 1) throw new TableOfAuthorityException("Selection contains multiple recognized citations.");

            Bookmark newRange = WordHelpers.CreateCitrusBookmark(_oDoc,
                                                                    "CITRUS_BOOKMARK",
                                                                    range,
                                                                    WordHelpers.WordVariableExists(_oDoc,
                                                                        String.Concat(toaBookmarks[0],"[0]"))
                                                                );

            updateCite(toaBookmarks[0], newRange);

            Selection selection = _oDoc.Application.Selection;
            object collapseDirection = WdCollapseDirection.wdCollapseEnd;
            // Collapsing leaves an insertion point at the selection's end, so the selection no
            // longer covers the cite text.
            selection.Collapse(ref collapseDirection);

            fireListUpdatedEvent();

        }

        /// <summary>
        /// Helper for widening and narrowing a cite: _textRange is a window of text around the cite
        /// range, Text with citeStart and citeEnd tell where the cite sits in that window, and
        /// Commit turns a chosen substring of the window into the new cite boundary through
        /// EditCiteBoundary.
        /// </summary>
        public class EditCiteBoundaryClass
        {
            private readonly DirectTOA _dToa;
            private readonly Range _textRange;
            private readonly Range _citeRange;

            private int _leftOffset;
            private int _rightOffset;

            public DocToolsCite Cite;

            /// <summary>
            /// Example: if Text is 'see Alpha v. Delta, 1 F.3d 2' starting at 500 and newText is
            /// 'Alpha v. Delta, 1 F.3d 2', IndexOf gives 4, so the cite range becomes 504 to 528.
            /// The first ordinal match wins when newText occurs twice in the window.
            /// </summary>
            public void Commit(string newText)
            {
                // update start/end
                int citeStart = Text.IndexOf(newText, StringComparison.Ordinal);

                _citeRange.Start = _textRange.Start + citeStart;
                _citeRange.End = _citeRange.Start + newText.Length;
                _dToa.EditCiteBoundary(_citeRange);
            }

            /// <summary>
            /// Offsets add up over calls, and setRange applies them to the window.
            /// </summary>
            public void IncreaseRange(int increaseLeft, int increaseRight)
            {
                _leftOffset += increaseLeft;
                _rightOffset += increaseRight;
                setRange();
            }

            /// <summary>
            /// End is set from the cite's end plus the running right offset, so widening on the
            /// right always counts from the cite rather than from the previous window.
            /// </summary>
            private void setRange()
            {
                _textRange.Start = _textRange.Start - _leftOffset;
                _textRange.End = _citeRange.End + _rightOffset;
            }

            public string Text { get { return _textRange.Text; } }
            /// <summary>
            /// Position of the cite's text inside Text, by its first ordinal match; citeEnd adds
            /// the cite length to it.
            /// </summary>
            public int citeStart { get { return Text.IndexOf(_citeRange.Text, StringComparison.Ordinal); } }
            public int citeEnd { get { return citeStart + _citeRange.Text.Length; } }

        }

        /// <summary>
        /// Parses the TOA XML carried in the first cite's parallel field into the heading list.
        /// With heading elements, each heading that has a category child becomes a tuple named by
        /// its own text, holding one entry per entry element; without any, all entry elements go
        /// under one NO_HEADING_NAME heading. Each entry's handle elements name its cites, looked
        /// up in Cites by name. Cites must hold at least one cite.
        /// </summary>
        private List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> extractToaList()
        {
            List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> toaList = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();
            XmlDocument xDoc = new XmlDocument();

            //Validation error in xml fetched from server
            //There are cases where parallel may have & which will never be &amp; in the xml becuase its reserved character
            //Hence even XmlElement.OwnerDocument.CreateTextNode will fail to convert it
            //Solution is to parse the xml as string and replace the only inherent scenario where we are joining basic formatting tags by a space 
            //</i> <i> to  </i><MINEREX_ENDITALICS_SPACE_STARTITALICS/><i>
            string someParallel = Cites[0].parallel.Replace("</i> <i>", EnditalicsSpaceStartitalics).Replace("</u> <u>", EndunderlineSpaceStartunderline);
            // LoadXml throws on text that is not well-formed; Analyze's general catch then logs it
            // and TOA_List is not replaced.
            xDoc.LoadXml(someParallel);
            XmlNodeList headList = xDoc.GetElementsByTagName("heading");
            if (headList.Count > 0 && headList != null)
            {
                foreach (XmlNode headNode in headList)
                {
                    // The heading name is the last text node directly under the heading element,
                    // trimmed, so the text of nested category and entry elements is left out.
                    string heading = cleanString(extractTextChildNode(headNode));
                    XmlNode categoryNode = headNode.SelectSingleNode("category");

                    if (categoryNode != null && categoryNode != null)
                    {
                        string category = categoryNode.InnerText;
                        Tuple<string, List<WordAbstractDoc.TOA_Entry>> headingTuple = new Tuple<string, List<WordAbstractDoc.TOA_Entry>>(heading, new List<WordAbstractDoc.TOA_Entry>());
                        toaList.Add(headingTuple);

                        XmlNodeList entryList = headNode.SelectNodes("entry");

                        if (entryList != null)
                        {
                            foreach (XmlNode entryNode in entryList)
                            {
                                // Example: '<i>A</i> <i>v. B</i><handle>h1</handle>' is loaded
                                // with the placeholder between the italic runs; InnerXml gives
                                // '<i>A</i><MINEREX_ENDITALICS_SPACE_STARTITALICS /><i>v.
                                // B</i><handle>h1</handle>', the handle is cut, the placeholder
                                // turns back into '</i> <i>', and the text is HTML-decoded with
                                // the i tags kept as markup.
                                string entryText = HttpUtility.HtmlDecode(cleanString(Regex.Replace(entryNode.InnerXml, "<handle>.+?</handle>", ""))
                                        .Replace(EnditalicsSpaceStartitalics, "</i> <i>")
                                        .Replace(EndunderlineSpaceStartunderline, "</u> <u>")
                                        .Replace("&amp;", "&")
                                    );
                                XmlNodeList handleList = entryNode.SelectNodes("handle");
                                // Every entry under this heading gets the heading's category text,
                                // and the current removeModifiersFromSort preference is passed to
                                // each entry; RenormalizeTOAList rebuilds entries when that
                                // preference changes.
                                WordAbstractDoc.TOA_Entry toaEntry = new WordAbstractDoc.TOA_Entry(entryText, category, _toaHelper.removeModifiersFromSort);
                                if (handleList != null)
                                {
                                    foreach (XmlNode handleNode in handleList)
                                    {
                                        string handleText = handleNode.InnerText;
                                        // The handle text is used as it stands here, while the
                                        // branch without headings trims it first.
                                        toaEntry.cites.Add(Cites.Find(dtc => dtc.name == handleText));
                                    }
                                }

                                headingTuple.Item2.Add(toaEntry);
                            }

                            // An Other heading that ends up without entries is dropped; headings
                            // with other names stay even when empty.
                            if (headingTuple.Item1.Equals("Other", StringComparison.InvariantCultureIgnoreCase) &&
                                headingTuple.Item2.Count < 1)
                            {
                                toaList.Remove(headingTuple);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without heading elements, entries are gathered from anywhere in the document, in
                // document order.
                Tuple<string, List<WordAbstractDoc.TOA_Entry>> headingTuple = new Tuple<string, List<WordAbstractDoc.TOA_Entry>>(NO_HEADING_NAME, new List<WordAbstractDoc.TOA_Entry>());
                toaList.Add(headingTuple);

                foreach (XmlNode entryNode in xDoc.GetElementsByTagName("entry"))
                {
                    string entryText = HttpUtility.HtmlDecode(cleanString(Regex.Replace(entryNode.InnerXml, "<handle>.+?</handle>", ""))
                            .Replace(EnditalicsSpaceStartitalics, "</i> <i>")
                            .Replace(EndunderlineSpaceStartunderline, "</u> <u>")
                            .Replace("&amp;", "&")
                        );
                    XmlNodeList handleList = entryNode.SelectNodes("handle");
                    WordAbstractDoc.TOA_Entry toaEntry = new WordAbstractDoc.TOA_Entry(entryText, NO_HEADING_NAME, _toaHelper.removeModifiersFromSort);

                    if (handleList != null)
                    {
                        foreach (XmlNode handleNode in handleList)
                        {
                            var handleText = cleanString(handleNode.InnerText);
                            toaEntry.cites.Add(Cites.Find(dtc => dtc.name == handleText));
                        }
                    }

                    headingTuple.Item2.Add(toaEntry);
                }
            }
            return toaList;
        }

        /// <summary>
        /// Returns the value of the last direct text child, or an empty string when there is none;
        /// earlier text children are overwritten, so '&lt;heading&gt;A&lt;x/&gt;B&lt;/heading&gt;'
        /// gives 'B'.
        /// </summary>
        private string extractTextChildNode(XmlNode node)
        {
            string str = "";
            foreach (XmlNode individualNode in node.ChildNodes)
            {
                if (individualNode.NodeType == XmlNodeType.Text)
                {
                    str = individualNode.Value;
                }
            }
            return str;
        }

        /// <summary>
        /// Finds the first entry, in heading order, whose first cite Equals the given entry's first
        /// cite. When none matches, the first entry of the first heading is returned instead;
        /// TOA_List[0] must hold at least one entry.
        /// </summary>
        private WordAbstractDoc.TOA_Entry findEntry(WordAbstractDoc.TOA_Entry searchingFor)
        {
            WordAbstractDoc.TOA_Entry found = TOA_List[0].Item2[0];
            bool foundEntry = false;


            foreach (var item in TOA_List)
            {
                foreach (WordAbstractDoc.TOA_Entry entry in item.Item2)
                {
                    if (entry.cites[0].Equals(searchingFor.cites[0]))
                    {
                        found = entry;
                        foundEntry = true;
                        break;
                    }
                }
                if (foundEntry)
                {
                    break;
                }
            }

            return found;
        }

        private void fireListUpdatedEvent()
        {
            // If there are no event handlers, value will be null
            if (OnTOAListUpdate != null)
            {
                OnTOAListUpdate(this, new EventArgs());
            }
        }

        #endregion

        #region - Get System Metrics -

        /// <summary>
        /// Get the master system category list.  Essentially, this list
        /// will have Supreme Court Opinions, State Statutes
        /// </summary>
        /// <returns></returns>
        public List<string> get_system_category_list()
        {
            return toa_system_category_list;
        }

        #endregion

        #region - Get TOA/Page Metrics -

        /// <summary>
        /// Get the list of table of authority Headings
        /// </summary>
        /// <returns></returns>
        public List<string> get_toa_heading_list()
        {
            // A new list of names in current heading order, so changing it does not touch
            // TOA_List.
            return TOA_List.Select(s => s.Item1).ToList();
        }

        /// <summary>
        /// Given a heading, get the list of entries under the heading.
        /// </summary>
        /// <param name="heading"></param>
        /// <returns></returns>
        public List<string> get_toa_entry_by_heading(string heading)
        {
            if (string.IsNullOrEmpty(heading))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null.");
            }

            // Unlike AddTOAHeading, the heading must match exactly, case included.
            Predicate<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> findHeading =
                entry => entry.Item1 == heading;

            Tuple<string, List<WordAbstractDoc.TOA_Entry>> foundHeading = TOA_List.Find(findHeading);
            if (foundHeading == null)
            {
                throw new TableOfAuthorityException("Table of Authority heading was not found.");
            }

            // Entry texts come back with their i and u markup still in them.
            return foundHeading.Item2.Select(s => s.entry_text).ToList();
        }

        //FOR THE MASTER TEST CASE
        //At this point, the only way to get pages at the fronend is to
        //1. Select a heading
        //2. Select an Cite Entry
        //3 call this function

        /// <summary>
        /// Assumes the user gives you a heading from tob_heading_list and an entry from get_toa_entry_by_heading()
        /// </summary>
        /// <param name="heading"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        /// 
        public List<string> get_toa_entry_pages(string heading, string entry)
        {
            if (string.IsNullOrEmpty(entry))
            {
                throw new TableOfAuthorityException("Table of Authority entry cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(heading))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null.");
            }

            // Collects the pages of every cite of each entry under heading whose text matches
            // entry exactly; a page already stored on the cite wins over the computed one, and a
            // cite without one gets the computed value stored. Each page string appears once, in
            // first-seen order, so cites on '3', '3' and '4-5' give '3' and '4-5'.
            List<string> entry_pages = new List<string>();

            Predicate<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> findHeading =
                element => element.Item1 == heading;
            Tuple<string, List<WordAbstractDoc.TOA_Entry>> foundHeading = TOA_List.Find(findHeading);
            if (foundHeading == null)
            {
                throw new TableOfAuthorityException("Table of Authority heading was not found.");
            }

            bool foundEntry = false;
            foreach (WordAbstractDoc.TOA_Entry fElement in foundHeading.Item2)
            {
                if (fElement.entry_text.Equals(entry))
                {
                    foundEntry = true;
                    foreach (DocToolsCite citElement in fElement.cites)
                    {
                        var range = get_toa_entry_start_range(citElement.name);

                        string strPageNumber = string.Empty;

                        // With paragraph numbering chosen, the list number of the cite's paragraph
                        // stands in for the page.
                        if (_toaHelper.IncludeParagraphNumbersTag)
                        {
                            strPageNumber = CalculateCitationParagraphNumber(range);
                        }
                        else
                        {
                            strPageNumber = CalculateCitationPageNumber(range);
                        }

                        // Stored pages come from markupCites through get_cite_page and are kept;
                        // only blank ones are filled from the value just computed.
                        if (string.IsNullOrWhiteSpace(citElement.page))
                        {
                            citElement.page = strPageNumber;

                            if (!entry_pages.Contains(strPageNumber))
                            {
                                entry_pages.Add(strPageNumber);
                            }
                        }
                        else
                        {
                            if (!entry_pages.Contains(citElement.page))
                            {
                                entry_pages.Add(citElement.page);
                            }
                        }
                    }
                }
            }
            if (!foundEntry)
            {
                throw new TableOfAuthorityException("Table of Authority entry was not found.");
            }

            return entry_pages;
        }

        #endregion

        #region - Get Preferences -

        private string GetTOAPreferences()
        {
            return Preferences.Current.TableOfAuthoritiesPreferenceXml;
        }

        #endregion

        #region - Reflecting User Changes  -

        /// <summary>
        /// A non-null result from WordVariableExists counts as a custom layout being present.
        /// </summary>
        public bool hasCustomTOALayout()
        {
            return WordHelpers.WordVariableExists(_oDoc, "CITRUS_USER_LAYOUT") != null;
        }

        private string loadDefaultLayout()
        {
            // There are for 'base_layout'
            // CASES_STATUTES_OTHER
            // CASES_STATUTES_OTHER_FED_STATE_SPLIT
            // CASES_STATUTES_OTHER_RULES
            // CASES_STATUTES_OTHER_FED_STATE_SPLIT_RULES
            // SEGMENTED_TOA_LAYOUT
            // FEDERAL_SPECIFIC_TOA_LAYOUT
            // STATE_SPECIFIC_TOA_LAYOUT

            base_Layout_Value = string.Empty;

            string layoutString;

            // Three cases: a general-purpose table only sets the sort, 'Alphabetic' or 'Order of
            // appearance', and leaves base_Layout_Value empty; a jurisdiction table sets
            // 'Jurisdiction,Alphabetic' or 'Jurisdiction,Appearance' and adds court tags when a
            // court is chosen; anything else builds a base layout name. For example, separate
            // state and federal plus a rule heading gives
            // CASES_STATUTES_OTHER_FED_STATE_SPLIT_RULES in both layout and base_layout.
            if (_toaHelper.isGenPurposeTOA) //Pick the sort order
            {
                var sortValue = _toaHelper.isAlphabetic ? "Alphabetic" : "Order of appearance";
                layoutString = "<sort>" + sortValue + "</sort>";
            }
            else if (_toaHelper.isJurisdictionTOA)
            {
                layoutString = _toaHelper.isAlphabetic ? "<sort>Jurisdiction,Alphabetic</sort>" : "<sort>Jurisdiction,Appearance</sort>";
                // With no court chosen, the sort string alone is returned.
                if (string.IsNullOrEmpty(_toaHelper.JurisdictionCourt))
                {
                    return layoutString;
                }

                layoutString = createJurisdictionSpecific(layoutString);

            }
            else //Create the custom layout
            {
                base_Layout_Value = (_toaHelper.isSeparateStateFed) ? "CASES_STATUTES_OTHER_FED_STATE_SPLIT" : "CASES_STATUTES_OTHER";
                base_Layout_Value = (_toaHelper.isIncludeRuleHeading) ? base_Layout_Value + "_RULES" : base_Layout_Value;
                layoutString = "<layout>" + base_Layout_Value + "</layout><base_layout>" + base_Layout_Value + "</base_layout>";
            }
            return layoutString;
        }

        /// <summary>
        /// Writes the current heading order as a user layout: each non-empty heading other than
        /// Other becomes a user_category listing its entries' texts as master elements, and a final
        /// category element named OTHER is added. The XML goes to Save_SnapShot and _toaHelper is
        /// marked custom, so later sorts follow the saved layout.
        /// </summary>
        private void SnapShot()
        {
            XmlDocument layoutDoc = new XmlDocument();
            XmlDeclaration declaration = layoutDoc.CreateXmlDeclaration("1.0", "windows-1252", null);
            layoutDoc.AppendChild(declaration);

            XmlElement toaElement = layoutDoc.CreateElement("TOA");
            XmlElement baseLayoutElement = layoutDoc.CreateElement("base_layout");
            baseLayoutElement.InnerText = base_Layout_Value;
            toaElement.AppendChild(baseLayoutElement);

            XmlElement userLayoutElement = layoutDoc.CreateElement("user_layout");
            layoutDoc.AppendChild(toaElement);

            XmlElement nameElement = layoutDoc.CreateElement("name");
            nameElement.InnerText = "USER_LAYOUT";
            userLayoutElement.AppendChild(nameElement);

            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (category.Item2.Count < 1 || category.Item1.Equals("Other", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                XmlElement userCategoryElement = layoutDoc.CreateElement("user_category");
                XmlElement headingElement = layoutDoc.CreateElement("heading");
                headingElement.InnerText = category.Item1;
                userCategoryElement.AppendChild(headingElement);

                XmlElement matchMasterElement = layoutDoc.CreateElement("match_master");
                foreach (WordAbstractDoc.TOA_Entry entry in category.Item2)
                {
                    XmlElement masterElement = layoutDoc.CreateElement("master");
                    // Italic and underline tags are stripped, so '<i>Alpha v. Delta</i>, 1 F.3d 2'
                    // becomes 'Alpha v. Delta, 1 F.3d 2'. The pattern takes one or two of '/', 'i'
                    // and 'u' between angle brackets, so '<i>', '</u>' and '<ui>' all go.
                    masterElement.InnerText = Regex.Replace(entry.entry_text, "<[/iu]{1,2}>", "", RegexOptions.IgnoreCase);
                    matchMasterElement.AppendChild(masterElement);
                }

                userCategoryElement.AppendChild(matchMasterElement);
                userLayoutElement.AppendChild(userCategoryElement);
            }

            // Entries of Other are left out above, and this single category element stands for
            // that heading instead.
            XmlElement otherCategoryElement = layoutDoc.CreateElement("category");
            otherCategoryElement.InnerText = "OTHER";
            userLayoutElement.AppendChild(otherCategoryElement);

            toaElement.AppendChild(userLayoutElement);
            Save_SnapShot(toaElement);
            _toaHelper.isCustomTOA = true;
        }

        /// <summary>
        /// Same layout XML as SnapShot, but every non-empty heading is written, Other included, and
        /// no trailing OTHER category is added; the result goes to Save_Custom_SnapShot. Most list
        /// edits call both snapshots, while DeleteEntry and MergeEntries call only this one.
        /// </summary>
        private void CustomSnapShot()
        {
            XmlDocument layoutDoc = new XmlDocument();
            XmlDeclaration declaration = layoutDoc.CreateXmlDeclaration("1.0", "windows-1252", null);
            layoutDoc.AppendChild(declaration);

            XmlElement toaElement = layoutDoc.CreateElement("TOA");
            XmlElement baseLayoutElement = layoutDoc.CreateElement("base_layout");
            baseLayoutElement.InnerText = base_Layout_Value;
            toaElement.AppendChild(baseLayoutElement);

            XmlElement userLayoutElement = layoutDoc.CreateElement("user_layout");
            layoutDoc.AppendChild(toaElement);

            XmlElement nameElement = layoutDoc.CreateElement("name");
            nameElement.InnerText = "USER_LAYOUT";
            userLayoutElement.AppendChild(nameElement);

            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (category.Item2.Count < 1)
                {
                    continue;
                }

                XmlElement userCategoryElement = layoutDoc.CreateElement("user_category");
                XmlElement headingElement = layoutDoc.CreateElement("heading");
                headingElement.InnerText = category.Item1;
                userCategoryElement.AppendChild(headingElement);

                XmlElement matchMasterElement = layoutDoc.CreateElement("match_master");
                foreach (WordAbstractDoc.TOA_Entry entry in category.Item2)
                {
                    XmlElement masterElement = layoutDoc.CreateElement("master");
                    masterElement.InnerText = Regex.Replace(entry.entry_text, "<[/iu]{1,2}>", "", RegexOptions.IgnoreCase);
                    matchMasterElement.AppendChild(masterElement);
                }

                userCategoryElement.AppendChild(matchMasterElement);
                userLayoutElement.AppendChild(userCategoryElement);
            }

            toaElement.AppendChild(userLayoutElement);
            Save_Custom_SnapShot(toaElement);
            _toaHelper.isCustomTOA = true;
        }

        #endregion

        #region - Citation/Markup Methods -

        /// <summary>
        /// Loads each cite's kernel data into the document, looks up its page and derives its
        /// status flags from the error text and the managed and unknown flags; a cite that throws
        /// is logged and skipped. The cites are then merged into Cites by name and sorted with a
        /// DocToolsCiteComparer built on the document.
        /// </summary>
        private void markupCites(List<DocToolsCite> theCites, dynamic progressScreen = null)
        {
            ProgressUserState progressScreenStatus = new ProgressUserState();
            var count = 1;
            var refreshProgress = 1.0;
            var stepSpan = 0.0;
            if (theCites == null) return;

            if (theCites != null && theCites.Any())
            {
                stepSpan = theCites.Count == 1 ? 100.0 : 100.0 / theCites.Count;

            }

            WordControl.GetCommentsInDocument(_oDoc);

            foreach (DocToolsCite cite in theCites) // just do cites for now
            {
                try
                {
                    if (progressScreen != null)
                    {
                        refreshProgress += stepSpan;
                        progressScreenStatus.UserState = string.Format("{0} ({1} of {2})", "MarkingDoc", count.ToString(), theCites.Count.ToString());
                        progressScreen.UpdateProgress(Convert.ToInt32(refreshProgress), progressScreenStatus.UserState);
                        // If there are more Minerex things that should be used for Progress percent, add this after the refresh
                        // progress percentage is complete
                        Application.DoEvents();

                    }

                    XmlDocument xDoc = new XmlDocument();
                    // kernel_data must be well-formed XML; otherwise LoadXml throws and the catch
                    // below skips this cite.
                    xDoc.LoadXml(cite.kernel_data);

                    XmlNode node;
                    node = xDoc.DocumentElement;

                    WordControl.loadNodeData(_oDoc, cite, node);

                    // The page is stored now, so get_toa_entry_pages can reuse it without working
                    // it out again.
                    cite.page = get_cite_page(cite);

                    //ADDED FOR FRONTEND

                    if (!string.IsNullOrWhiteSpace(cite.error))
                    {
                        // Ambiguous citations have this error message with the tags ambiguity between a ||| and tags master ||| and a | the function
                        // which is handling this string at some point in time might breakdown as has regex condition to stop matching 
                        string detailedError = cite.error;
                        // Any error text marks the cite not understandable, whatever kind of error
                        // it is; the branches below only add detail.
                        cite.isNotUnderstandable = true;
                        cite.suggestions = new List<string>();
                        if (detailedError.IndexOf("excAmbiguousCitation", StringComparison.Ordinal) != -1)
                        {
                            // Each match takes two ambiguity pairs, the first giving a suggestion
                            // and the second the master. For 'ambiguity=A|x
                            // ambiguity=B|ambiguity=C|y ambiguity=D|' the matches give suggestions
                            // A and C, and master ends as D because each match overwrites it.
                            var regex = new Regex(@"ambiguity\s*=\s*(.+?)\|.*?ambiguity\s*=\s*(.+?)\|", RegexOptions.IgnoreCase);
                            for (Match match = regex.Match(detailedError); match.Success; match = match.NextMatch())
                            {
                                cite.master = match.Result("$2").Trim();
                                cite.suggestions.Add(match.Result("$1").Trim());
                            }
                            // With no match the cite keeps its not-understandable flag but gets no
                            // suggestions list at all.
                            if (cite.suggestions.Count > 0)
                            {
                                cite.isAmbiguous = true;
                            }
                            else
                            {
                                cite.suggestions = null;
                            }

                        }
                        else if ((detailedError.IndexOf("excNotACitation", StringComparison.Ordinal) != -1) || (detailedError.IndexOf("excGeneralException", StringComparison.Ordinal) != -1))
                        {
                            //only a single error, Not A Citation. Mark as not a cite
                            cite.isNotUnderstandable = true;
                        }
                    } //if (!string.IsNullOrWhiteSpace(cite.error))
                    // An unknown cite that is not unmanaged is correct if its full text equals the
                    // string returned for it, after non-breaking spaces become plain spaces in
                    // both; otherwise that string is offered as its one suggestion.
                    if (cite.isUnknown && !cite.isUnmanaged)
                    {
                        cite.suggestions = new List<string>();
                        //We had non breaking white space characters in the cite_text, we needed to remove this.
                        cite.fullText = cite.fullText.Replace("\u00A0", " ");
                        cite.current_string = cite.current_string.Replace("\u00A0", " ");
                        if (cite.fullText.Equals(cite.current_string))
                        {
                            cite.isCorrect = true;
                        }
                        else
                        {
                            cite.isCorrectable = true;
                            cite.suggestions.Add(cite.current_string);
                        }
                    }
                    else if (cite.isManaged)
                    {
                        cite.isCorrect = true;
                    }

                }
                catch (Exception exc)
                {
                   MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), exc);
                }
                // Raised after the try, so a failed cite still advances the 'n of m' text.
                count++;
            }

            if (progressScreen != null)
            {
                progressScreen.UpdateProgress("ProcessingCites");
                Application.DoEvents();
            }

            // Cites is replaced by the merged list; when theCites is Cites itself, as it is from
            // Analyze, nothing is merged.
            Cites = mergeIntoCiteList(theCites);

            DocToolsCiteComparer cmp = new DocToolsCiteComparer(_oDoc);

            Cites.Sort(cmp);
        }

        /// <summary>
        /// Replaces each existing cite with the incoming cite of the same name, in its old
        /// position, and appends cites with new names; the reference check returns at once when the
        /// list is merged into itself.
        /// </summary>
        private List<DocToolsCite> mergeIntoCiteList(IEnumerable<DocToolsCite> theCites)
        {

            if (theCites == Cites) return Cites; // if new optimized way, just return;
            foreach (DocToolsCite cite in theCites)
            {
                DocToolsCite found;
                if ((found = Cites.Find(dtc => dtc.name.Equals(cite.name))) != null)
                {
                    Cites[Cites.IndexOf(found)] = cite;
                }
                else
                {
                    Cites.Add(cite);
                }
            }

            return Cites;
        }

        #endregion

        #region - Reordering & Renaming -

        /// <summary>
        /// Swaps the named heading with the one before it by building a copy of the list. Trace for
        /// A, B, C, D moving C: A is held as previous, B adds A and becomes previous, C adds C and
        /// then B, and D is added, giving A, C, B, D. The first heading cannot move up, and any
        /// heading sharing the first one's name, ignoring case, is passed over by the loop.
        /// </summary>
        public void MoveHeadingUp(WordAbstractDoc.TOA_Entry heading)
        {
            if (string.IsNullOrEmpty(heading.entry_text))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null or empty.");
            }

            List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> copyTOAList = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();

            if (TOA_List[0].Item1.Equals(heading.entry_text, StringComparison.InvariantCultureIgnoreCase)) return;

            Tuple<string, List<WordAbstractDoc.TOA_Entry>> previousElement = TOA_List[0];
            bool foundHeading = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (!category.Item1.Equals(TOA_List[0].Item1, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (foundHeading)
                    {
                        copyTOAList.Add(category);
                    }
                    else
                    {
                        if (category.Item1.Equals(heading.entry_text, StringComparison.InvariantCultureIgnoreCase))
                        {
                            copyTOAList.Add(category);
                            copyTOAList.Add(previousElement);
                            foundHeading = true;
                        }
                        else
                        {
                            copyTOAList.Add(previousElement);
                            previousElement = category;
                        }
                    }
                }
            }

            if (!foundHeading)
            {
                throw new TableOfAuthorityException("Table of Authority heading was not found.");
            }

            TOA_List = copyTOAList;
            SnapShot();
            CustomSnapShot();
            fireListUpdatedEvent();
        }

        /// <summary>
        /// Swaps the named heading with the one after it by holding it back one step. For A, B, C,
        /// D moving B: A is added, B is held, C is added and then B, then D, giving A, C, B, D. The
        /// early check compares the last name case-sensitively; a last heading matched only
        /// ignoring case goes through the loop and is re-added at the end, leaving the order as it
        /// was.
        /// </summary>
        public void MoveHeadingDown(WordAbstractDoc.TOA_Entry heading)
        {
            if (string.IsNullOrEmpty(heading.entry_text))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null or empty.");
            }

            List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> copyTOAList = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();

            if (TOA_List[TOA_List.Count - 1].Item1.Equals(heading.entry_text)) return;

            Tuple<string, List<WordAbstractDoc.TOA_Entry>> delayedElement = null;
            bool foundHeading = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (category.Item1.Equals(heading.entry_text, StringComparison.InvariantCultureIgnoreCase))
                {
                    delayedElement = category;
                    foundHeading = true;
                }
                else
                {
                    if (delayedElement == null)
                    {
                        copyTOAList.Add(category);
                    }
                    else
                    {
                        copyTOAList.Add(category);
                        copyTOAList.Add(delayedElement);
                        delayedElement = null;
                    }
                }
            }

            if (delayedElement != null)
            {
                copyTOAList.Add(delayedElement);
            }
            else
            {
                if (!foundHeading)
                {
                    throw new TableOfAuthorityException("Table of Authority heading was not found.");
                }
            }

            TOA_List = copyTOAList;
            SnapShot();
            CustomSnapShot();
            fireListUpdatedEvent();
        }

        /// <summary>
        /// Moves the entry one place down within its heading, found by the first cite's Equals; an
        /// entry already at the bottom is left alone with no snapshot or event. The entry must have
        /// a cite, and TOA_List[0] must hold an entry, since that entry is read as a starting
        /// value.
        /// </summary>
        public void MoveEntryDown(WordAbstractDoc.TOA_Entry entry)
        {
            if (entry.cites.Count < 1)
            {
                throw new TableOfAuthorityException("Table of Authority entry cannot be null or empty.");
            }

            List<WordAbstractDoc.TOA_Entry> category = null;
            WordAbstractDoc.TOA_Entry foundEntry = TOA_List[0].Item2[0];
            int headingIndex = -1;

            bool foundEntryValue = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> element in TOA_List)
            {
                headingIndex++;
                foreach (WordAbstractDoc.TOA_Entry foundEntryElement in element.Item2)
                {
                    if (foundEntryElement.cites[0].Equals(entry.cites[0]))
                    {
                        category = element.Item2;
                        foundEntry = foundEntryElement;
                        foundEntryValue = true;
                        break;
                    }
                }
                if (foundEntryValue)
                {
                    break;
                }
            }

            if ((category == null) || (headingIndex == -1))
            {
                throw new TableOfAuthorityException("Table of Authority entry was not found.");
            }

            // The swap removes the entry and inserts it at index + 1, so an entry at index 1 of 4
            // ends at index 2.
            int index = TOA_List[headingIndex].Item2.IndexOf(foundEntry);
            if (index < (TOA_List[headingIndex].Item2.Count - 1))
            {
                TOA_List[headingIndex].Item2.RemoveAt(index);
                TOA_List[headingIndex].Item2.Insert(index+1, foundEntry);
                SnapShot();
                CustomSnapShot();
                fireListUpdatedEvent();
            }
        }

        /// <summary>
        /// Moves an entry, found by its first cite, from its heading to the heading named
        /// newHeading, matched ignoring case, then sorts that heading by the current sort
        /// preference and writes both snapshots. Throws when the entry or the new heading is
        /// missing.
        /// </summary>
        public void MoveTOACitation(WordAbstractDoc.TOA_Entry entry, string newHeading)
        {
            if (entry.cites.Count < 1)
            {
                throw new TableOfAuthorityException("Table of Authority entry cannot be null or empty.");
            }

            List<WordAbstractDoc.TOA_Entry> category = null;
            WordAbstractDoc.TOA_Entry foundEntry = new WordAbstractDoc.TOA_Entry();
            if (TOA_List[0].Item2.Count > 0)
                foundEntry = TOA_List[0].Item2[0];

            int headingIndex = -1;

            bool foundEntryValue = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> element in TOA_List)
            {
                headingIndex++;
                foreach (WordAbstractDoc.TOA_Entry foundEntryElement in element.Item2)
                {
                    if (foundEntryElement.cites[0].Equals(entry.cites[0]))
                    {
                        category = element.Item2;
                        foundEntry = foundEntryElement;
                        foundEntryValue = true;
                        break;
                    }
                }
                if (foundEntryValue)
                {
                    break;
                }
            }

            if ((category == null) || (headingIndex == -1))
            {
                throw new TableOfAuthorityException("Table of Authority entry was not found.");
            }

            foundEntryValue = false;
            foreach (var element in TOA_List)
            {
                // Heading names are compared without regard to case, as elsewhere; the entry leaves
                // its heading only once the new heading is found.
                if (element.Item1.Equals(newHeading, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Remove and Add act on the live entry lists, so the same entry object moves
                    // with all its cites.
                    category.Remove(foundEntry);
                    element.Item2.Add(foundEntry);
                    sort_category_entries(element.Item2);
                    SnapShot();
                    CustomSnapShot();
                    fireListUpdatedEvent();
                    foundEntryValue = true;
                    break;
                }
            }

            if (!foundEntryValue)
            {
                throw new TableOfAuthorityException("Table of Authority heading was not found.");
            }
        }

        /// <summary>
        /// Mirror of MoveEntryDown: the entry moves one place up in its heading, and an entry
        /// already first is left alone with no snapshot or event.
        /// </summary>
        public void MoveEntryUp(WordAbstractDoc.TOA_Entry entry)
        {
            if (entry.cites.Count < 1)
            {
                throw new TableOfAuthorityException("Table of Authority entry cannot be null or empty.");
            }

            List<WordAbstractDoc.TOA_Entry> category = null;
            WordAbstractDoc.TOA_Entry foundEntry = entry;
            int headingIndex = -1;

            bool foundEntryValue = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> element in TOA_List)
            {
                headingIndex++;
                foreach (WordAbstractDoc.TOA_Entry foundEntryElement in element.Item2)
                {
                    if (foundEntryElement.cites[0].Equals(entry.cites[0]))
                    {
                        category = element.Item2;
                        foundEntry = foundEntryElement;
                        foundEntryValue = true;
                        break;
                    }
                }
                if (foundEntryValue)
                {
                    break;
                }
            }

            if ((category == null) || (headingIndex == -1))
            {
                throw new TableOfAuthorityException("Table of Authority entry was not found.");
            }

            int index = TOA_List[headingIndex].Item2.IndexOf(foundEntry);
            if (index > 0)
            {
                TOA_List[headingIndex].Item2.RemoveAt(index);
                TOA_List[headingIndex].Item2.Insert(index-1, foundEntry);
                SnapShot();
                CustomSnapShot();
                fireListUpdatedEvent();
            }
        }

        public void MergeEntries(List<WordAbstractDoc.TOA_Entry> itemList)
        {
            if (itemList.Count < 2)
            {
                return;
            }

            // Cites of the other entries are added to the first entry, and those entries are then
            // taken out of their headings; their cites stay cites in the document.
            WordAbstractDoc.TOA_Entry mergedEntry = findEntry(itemList[0]);
            for (int i = 1; i < itemList.Count; i++)
            {
                foreach (DocToolsCite cite in itemList[i].cites)
                {
                    mergedEntry.cites.Add(cite);
                }

                WordAbstractDoc.TOA_Entry merged = itemList[i];
                // In every heading, each entry whose first cite is this item's first cite,
                // compared with ==, is removed.
                TOA_List.ForEach(category => category.Item2.RemoveAll(head => head.cites[0] == merged.cites[0]));
            }

            // Only the custom snapshot is written, and the list is not sorted again, so the merged
            // entry keeps its place.
            CustomSnapShot();
            fireListUpdatedEvent();
        }

        /// <summary>
        /// Tuples cannot change, so the list is copied with a new tuple for each heading matching
        /// heading.entry_text, ignoring case, each keeping its own entry list; every such heading
        /// takes the new name, which is not checked against the names already in the list.
        /// </summary>
        public void RenameHeading(WordAbstractDoc.TOA_Entry heading, string newName)
        {
            List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> copyTOAList = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();

            if (string.IsNullOrEmpty(heading.entry_text))
            {
                throw new TableOfAuthorityException("Table of Authority heading cannot be null.");
            }

            if (string.IsNullOrEmpty(newName))
            {
                throw new TableOfAuthorityException("The heading name specified is invalid.");
            }

            bool foundHeading = false;
            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                if (category.Item1.Equals(heading.entry_text, StringComparison.InvariantCultureIgnoreCase))
                {
                    copyTOAList.Add(new Tuple<string, List<WordAbstractDoc.TOA_Entry>>(newName, category.Item2));
                    foundHeading = true;
                }
                else
                {
                    copyTOAList.Add(category);
                }
            }

            if (!foundHeading)
            {
                throw new TableOfAuthorityException("Table of Authority heading was not found.");
            }

            TOA_List = copyTOAList;
            SnapShot();
            CustomSnapShot();
            fireListUpdatedEvent();
        }

        /// <summary>
        /// Sorts in place: alphabetically by sort text with numbers compared by value, or by the
        /// reading order of each entry's first cite.
        /// </summary>
        private void sort_category_entries(List<WordAbstractDoc.TOA_Entry> category)
        {
            if (_toaHelper.isAlphabetic)
            {
                category.Sort(new WordAbAlphaCompare());
            }
            else
            {
                category.Sort(new WordAbOrderCompare());
            }
        }

        /// <summary>
        /// With a custom layout each heading is arranged by SortEntriesToCustomLayout using its
        /// name; otherwise each heading is sorted on its own by sort_category_entries. The order of
        /// the headings themselves is not changed here.
        /// </summary>
        private void sort_toa_list()
        {
            if (_toaHelper.isCustomTOA)
            {
                foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
                {
                    SortEntriesToCustomLayout(category.Item1, category.Item2);
                }
            }
            else
            {
                foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
                {
                    sort_category_entries(category.Item2);
                }
            }
        }

        /// <summary>
        /// Collects into _toaEntries, created on first use, each entry of category whose sort text,
        /// with non-breaking spaces made plain, equals none of entryTextList ignoring case. An
        /// entry already held, by Equals and the same first-cite start, is not added twice, so
        /// repeated calls build up one list.
        /// </summary>
        public void AddUnmatchedToaEntries(List<WordAbstractDoc.TOA_Entry> category, List<string> entryTextList)
        {
            if (_toaEntries == null)
            {
                _toaEntries = new List<WordAbstractDoc.TOA_Entry>();
            }

            foreach (WordAbstractDoc.TOA_Entry toaEntry in category)
            {
                bool shouldAdd = true;
                foreach (string entryTextItem in entryTextList)
                {
                    var sortText = Regex.Replace(toaEntry.sort_text, "\\u00A0", " ");
                    if (sortText.Equals(entryTextItem, StringComparison.OrdinalIgnoreCase))
                    {
                        shouldAdd = false;
                        break;
                    }
                }
                if (shouldAdd && !IsToAEntryPresent(_toaEntries, toaEntry))
                    _toaEntries.Add(toaEntry);
            }
        }

        /// <summary>
        /// Present means Contains finds an equal entry and the first such entry's first cite starts
        /// where toaEntry's first cite starts.
        /// </summary>
        private bool IsToAEntryPresent(List<WordAbstractDoc.TOA_Entry> toaEntryList, WordAbstractDoc.TOA_Entry toaEntry)
        {
            if (toaEntryList.Contains(toaEntry))
            {
                int index = toaEntryList.IndexOf(toaEntry);
                if (toaEntry.cites[0].start.Equals(toaEntryList[index].cites[0].start))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trims entryTextList when the category holds more entries than texts matched to them.
        /// Example: entries 'Smith' and 'Jones' with texts 'Smith' and 'Smith, supra': only 'Smith'
        /// matches, 2 &gt; 1, both texts contain 'Smith', and 'Smith, supra', not itself a match,
        /// is removed, leaving just 'Smith'.
        /// </summary>
        public void UpdateEntryList(List<WordAbstractDoc.TOA_Entry> category, List<string> entryTextList)
        {
            // One item per entry and text pair that match ignoring case, so a text matching two
            // entries is listed twice.
            var categoryTextItems = category.SelectMany(toaEntry => entryTextList,
                                                        (toaEntry, entryText) => new { toaEntry, entryText })
                                    .Select(pair =>
                                                new
                                                {
                                                    pair,
                                                    sortText = pair.toaEntry.sort_text.Replace("\u00A0", " "),
                                                })
                                    .Where(a => a.sortText.Equals(a.pair.entryText, StringComparison.OrdinalIgnoreCase))
                                    .Select(a => a.pair.entryText).ToList();

            //entry removed from UI and not present in buisness logic
            if (category.Count > categoryTextItems.Count)
            {
                // Contains here is ordinal and case-sensitive, unlike the match above.
                List<string> textPresentInBuisnessLogic = (from entry in categoryTextItems
                                                           from entryText in entryTextList
                                                           select new { entry, entryText }).Where(a => a.entryText.Contains(a.entry)).Select(a => a.entryText).ToList();

                foreach (var entryToMove in textPresentInBuisnessLogic.Where(entryToMove => !categoryTextItems.Contains(entryToMove)))
                {
                    entryTextList.Remove(entryToMove);
                }
            }
        }


        /// <summary>
        /// Applies new preference XML with the least work the change needs: a difference reported
        /// by != on the helper clears the user layout and runs a clean Analyze; a change only in
        /// cite standardizing, parenthetical cites, record cites or statute merging runs a clean
        /// Analyze, flagging a merge change; a change only in sort order, or in modifier removal
        /// while alphabetic, rebuilds and sorts the list locally without a service call.
        /// </summary>
        public void UpdatePreferences(string newToaPrefs, ProgressForm progressForm)
        {
            if (string.IsNullOrEmpty(newToaPrefs))
            {
                throw new ArgumentNullException("newToaPrefs");
            }

            // isInvalid is checked before any comparison, so incomplete XML throws and changes
            // nothing.
            TOAPreferenceHelper localPrefs = new TOAPreferenceHelper(newToaPrefs);
            if (localPrefs.isInvalid)
            {
                throw new TableOfAuthorityException("The TOA Preferences are incomplete or corrupted.");
            }

            // Lets diff from current TOA Prefs
            if (localPrefs != _toaHelper)
            {
                // The user layout is removed before the Analyze, whose layout choice depends on
                // whether one is found in the document.
                var officeManager = new WordControl(_oDoc);
                officeManager.RemoveUserLayout();
                Analyze(newToaPrefs, true, progressForm.ViewModel);
            }
            else if (localPrefs.ShouldNotStandardizeTOACitation != _toaHelper.ShouldNotStandardizeTOACitation ||
                     localPrefs.isCitesInParentheticals != _toaHelper.isCitesInParentheticals ||
                     localPrefs.isRecordsCites != _toaHelper.isRecordsCites ||
                     localPrefs.isMergeStatutoryCitations != _toaHelper.isMergeStatutoryCitations)
            {
                bool isCitesMergeChange = false;
                if (localPrefs.isMergeStatutoryCitations != _toaHelper.isMergeStatutoryCitations)
                {
                    isCitesMergeChange = true;
                }
                Analyze(newToaPrefs, true, progressForm.ViewModel, isCitesMergeChange);
            }
            else if (localPrefs.isAlphabetic != _toaHelper.isAlphabetic || (_toaHelper.isAlphabetic && _toaHelper.removeModifiersFromSort != localPrefs.removeModifiersFromSort))
            {
                // _toaHelper must be replaced before RenormalizeTOAList, which reads
                // removeModifiersFromSort from it.
                _toaHelper = localPrefs;
                RenormalizeTOAList();
                sort_toa_list();
                fireListUpdatedEvent();
            }


            // Also runs after the Analyze branches, which built their own helper from the same
            // XML.
            _toaHelper = localPrefs;

        }

        /// <summary>
        /// Rebuilds every entry from its text and category with the current
        /// removeModifiersFromSort, keeping its cites and the heading order, so entries reflect the
        /// changed preference before sorting.
        /// </summary>
        private void RenormalizeTOAList()
        {
            List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>> copyTOAList = new List<Tuple<string, List<WordAbstractDoc.TOA_Entry>>>();

            foreach (Tuple<string, List<WordAbstractDoc.TOA_Entry>> category in TOA_List)
            {
                Tuple<string, List<WordAbstractDoc.TOA_Entry>> newCategory = new Tuple<string, List<WordAbstractDoc.TOA_Entry>>(category.Item1, new List<WordAbstractDoc.TOA_Entry>());
                copyTOAList.Add(newCategory);
                foreach (WordAbstractDoc.TOA_Entry oldEntry in category.Item2)
                {
                    WordAbstractDoc.TOA_Entry newEntry = new WordAbstractDoc.TOA_Entry(oldEntry.entry_text, oldEntry.category, _toaHelper.removeModifiersFromSort);
                    if (oldEntry.cites != null)
                    {
                        foreach (DocToolsCite citElement in oldEntry.cites)
                        {
                            newEntry.cites.Add(citElement);
                        }
                    }
                    newCategory.Item2.Add(newEntry);
                }
            }

            TOA_List = copyTOAList;
        }

        /// <summary>
        /// Uses the list number of the first paragraph of the range, as ListFormat.ListValue
        /// reports it, turned into text.
        /// </summary>
        private string CalculateCitationParagraphNumber(Range rng)
        {
            Range paraRange = rng.Paragraphs.First.Range;
            var paragraphNumber = paraRange.ListFormat.ListValue.ToString();

            return paragraphNumber;
        }

        /// <summary>
        /// Gives the page or page span of a range in its section's page number style: a cite on
        /// page 3 gives '3', a cite running from 3 to 4 gives '3-4', and lower-case roman pages
        /// give ArabicToRoman's text lower-cased. The end page is read first; the start page is
        /// read after moving and collapsing the range, so the given Range object is changed. A
        /// failure is traced, and an empty string comes back when the start page was not reached.
        /// </summary>
        private string CalculateCitationPageNumber(Range rng)
        {
            string startPageNumber = string.Empty;
            string endPageNumber = string.Empty;

            int startPage = 1;
            int endPage = 1;

            try
            {
                // The adjusted page number takes any starting number set for the page numbers into
                // account, matching the number printed on the page.
                endPage = Convert.ToInt32(rng.Information[WdInformation.wdActiveEndAdjustedPageNumber]);

                //Calculate End Page and numbering style
                WdPageNumberStyle pageNumberStyle = GetPageNumberStyle(rng);
                endPageNumber = SetPageNumnber(pageNumberStyle, endPage);

                //Remove the page break if it exists in the citation range
                const string pageBreakComparision = "\f|\v";
                // \f is Word's page or section break and \v its manual line break; when the range
                // holds one, the start moves past the last such break. Example: 'Id.\fAlpha v.
                // Delta' leaves 'Alpha v. Delta', 14 characters after trimming, so Start becomes
                // End minus 14 and the start page is read after the break.
                if (Regex.IsMatch(rng.Text, pageBreakComparision))
                {
                    MatchCollection matchCollection = Regex.Matches(rng.Text, pageBreakComparision);
                    Match match = matchCollection[matchCollection.Count - 1];
                    int adjustRange = rng.Text.Substring(match.Index).Trim().Length;
                    rng.Start = rng.End - adjustRange;
                }

                //Collapse the range so as to get the proper start of range page number
                // and avoid erroneous behavior with the 3 or more line citation
                rng.End = rng.Start;

                //Calculate Start Page and numbering style
                startPage = Convert.ToInt32(rng.Information[WdInformation.wdActiveEndAdjustedPageNumber]);
                pageNumberStyle = GetPageNumberStyle(rng);
                startPageNumber = SetPageNumnber(pageNumberStyle, startPage);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteInfo(exc.Message);
            }

            string finalPageNumber = string.Empty;
            if (!string.IsNullOrWhiteSpace(startPageNumber))
            {
                finalPageNumber = startPageNumber;

                if ((!string.IsNullOrWhiteSpace(endPageNumber)) && (!startPageNumber.Equals(endPageNumber)))
                {
                    finalPageNumber += "-" + endPageNumber;
                }
            }
            return finalPageNumber;
        }

        /// <summary>
        /// Walks the range's sections and, in the first one whose primary, even-page or first-page
        /// footer or header, footers checked first, carries page numbers, turns off restarting at
        /// that section so numbering continues from the section before. The break leaves the whole
        /// loop after that one change.
        /// </summary>
        private void ContinuePageNumberFromPreviousSection(Range rng)
        {
            HeaderFooter hOrF = null;
            Section sect = null;
            // Sections are indexed from 1 in Word's object model.
            for (int counter = 1; counter <= rng.Sections.Count; counter++)
            {
                try
                {
                    sect = rng.Sections[counter];

                    if (sect != null)
                    {
                        //Checking footer
                        hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                        if (HeaderOrFooterHasPageNumber(hOrF))
                        {
                            hOrF.PageNumbers.RestartNumberingAtSection = false;
                            break;
                        }
                        else
                        {
                            hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterEvenPages];
                            if (HeaderOrFooterHasPageNumber(hOrF))
                            {
                                hOrF.PageNumbers.RestartNumberingAtSection = false;
                                break;
                            }
                            else
                            {
                                hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage];
                                if (HeaderOrFooterHasPageNumber(hOrF))
                                {
                                    hOrF.PageNumbers.RestartNumberingAtSection = false;
                                    break;
                                }
                                else
                                {
                                    //Checking header
                                    hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                                    if (HeaderOrFooterHasPageNumber(hOrF))
                                    {
                                        hOrF.PageNumbers.RestartNumberingAtSection = false;
                                        break;
                                    }
                                    else
                                    {
                                        hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterEvenPages];
                                        if (HeaderOrFooterHasPageNumber(hOrF))
                                        {
                                            hOrF.PageNumbers.RestartNumberingAtSection = false;
                                            break;
                                        }
                                        else
                                        {
                                            hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage];
                                            if (HeaderOrFooterHasPageNumber(hOrF))
                                            {
                                                hOrF.PageNumbers.RestartNumberingAtSection = false;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }

                }
                finally
                {
                    // finally runs on each pass, including after break, releasing the header or
                    // footer held last and the section.
                    if (hOrF != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(hOrF);
                        hOrF = null;
                    }
                    if (sect != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sect);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the number style of the first header or footer with page numbers, in the same
        /// search order, scanning sections in turn; Arabic when none has any.
        /// </summary>
        private WdPageNumberStyle GetPageNumberStyle(Range rng)
        {
            HeaderFooter hOrF = null;
            Section sect = null;
            for (int counter = 1; counter <= rng.Sections.Count; counter++)
            {
                try
                {
                    sect = rng.Sections[counter];

                    if (sect != null)
                    {
                        //Checking footer
                        hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                        if (HeaderOrFooterHasPageNumber(hOrF))
                        {
                            // The style is read before finally releases the COM object, since the
                            // return value is evaluated first.
                            return hOrF.PageNumbers.NumberStyle;
                        }
                        else
                        {
                            hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterEvenPages];
                            if (HeaderOrFooterHasPageNumber(hOrF))
                            {
                                return hOrF.PageNumbers.NumberStyle;
                            }
                            else
                            {
                                hOrF = sect.Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage];
                                if (HeaderOrFooterHasPageNumber(hOrF))
                                {
                                    return hOrF.PageNumbers.NumberStyle;
                                }
                                else
                                {
                                    //Checking header
                                    hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                                    if (HeaderOrFooterHasPageNumber(hOrF))
                                    {
                                        return hOrF.PageNumbers.NumberStyle;
                                    }
                                    else
                                    {
                                        hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterEvenPages];
                                        if (HeaderOrFooterHasPageNumber(hOrF))
                                        {
                                            return hOrF.PageNumbers.NumberStyle;
                                        }
                                        else
                                        {
                                            hOrF = sect.Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage];
                                            if (HeaderOrFooterHasPageNumber(hOrF))
                                            {
                                                return hOrF.PageNumbers.NumberStyle;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                finally
                {
                    if (hOrF != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(hOrF);
                        hOrF = null;
                    }
                    if (sect != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sect);
                    }
                }
            }

            return WdPageNumberStyle.wdPageNumberStyleArabic; //Default page style
        }

        private bool HeaderOrFooterHasPageNumber(HeaderFooter headOrFooter)
        {
            return headOrFooter != null && (headOrFooter.PageNumbers.Count > 0);
        }

        /// <summary>
        /// True for a roman numeral up to MMMMCMXCIX in either case, a single letter, or a whole
        /// number after trimming: 'xiv', 'b' and ' 12 ' pass, '12a' does not, and null or blank
        /// gives false.
        /// </summary>
        private bool ValidateNumericText(string number)
        {
            bool isRomanNumeral = false;
            bool isCharNumeral = false;
            bool isArabicNumeral = false;

            if (!string.IsNullOrWhiteSpace(number))
            {
                var romanPattern = @"^M{0,4}(CM|CD|D?C{0,3})(XC|XL|L?X{0,3})(IX|IV|V?I{0,3})$";
                isRomanNumeral = Regex.IsMatch(number, romanPattern, RegexOptions.IgnoreCase);
            }

            if (!string.IsNullOrWhiteSpace(number))
            {
                if (number.Trim().Length.Equals(1))
                {
                    isCharNumeral = Regex.IsMatch(number, "[a-z]|[A-Z]");
                }
            }

            if (!string.IsNullOrWhiteSpace(number))
            {
                int arabicValue;
                if (Int32.TryParse(number.Trim(), out arabicValue))
                {
                    isArabicNumeral = true;
                }
            }

            if (isRomanNumeral | isCharNumeral | isArabicNumeral)
                return true;

            return false;
        }

        /// <summary>
        /// Formats a page number for its style: the two roman styles use ArabicToRoman, lower-cased
        /// for the lower-case style, and every other style, letter styles included, gives plain
        /// digits.
        /// </summary>
        private string SetPageNumnber(WdPageNumberStyle numberStyle, int pageNumber)
        {
            string pageNumberStr = string.Empty;
            switch (numberStyle)
            {
                case WdPageNumberStyle.wdPageNumberStyleUppercaseRoman:
                    pageNumberStr = pageNumber.ArabicToRoman();
                    break;
                case WdPageNumberStyle.wdPageNumberStyleLowercaseRoman:
                    pageNumberStr = pageNumber.ArabicToRoman().ToLower();
                    break;
                default:
                    pageNumberStr = pageNumber.ToString();
                    break;
            }

            return pageNumberStr;
        }

        /// <summary>
        /// Writes the table at the cursor from the citations field filled by MarkupToaCites: any
        /// existing table is removed, styles and the page heading are written, one entry per
        /// citation bookmark follows, each page-number link is filled in, and the whole span is
        /// bookmarked CITRUS_TOA. Entries go in the reverse of the dictionary's order, or by
        /// display text when alphabetic sorting is set.
        /// </summary>
        public void InsertTOAForCA(dynamic progressScreen = null)
        {
            ClientMethodManager ml = new ClientMethodManager(MethodBase.GetCurrentMethod(), _zalsatiaApi);
            Dictionary<string, StoryRange> allCitations = new Dictionary<string, StoryRange>();
            // Keyed by bookmark name; a name seen twice makes Add throw before anything is
            // written, outside the try below.
            foreach (var citation in citations)
            {
                allCitations.Add(citation.bookmark.Name, citation);
            }

            // An insertion point is required unless the document already has a table to replace.
            if (_oDoc.Application.Selection.Type != WdSelectionType.wdSelectionIP && !WordHelpers.TOAExists(_oDoc))
            {
                throw new TableOfAuthorityException("Selection contains text that would be deleted by inserting the Table of Authorities.");
            }

            try
            {
                // Preferences are read again from the stored XML rather than taken from an earlier
                // Analyze.
                _toaHelper = new TOAPreferenceHelper(GetTOAPreferences());

                setStyles_CA();
                // The returned position, where the table begins, becomes the start of the
                // CITRUS_TOA bookmark at the end.
                int startPosition = remove_existing_TOA_CA();

                // this is just here for performance sake.  This will be true only 0.1% of the time???
                bool useUnderline = false;
                if (_wDoc.modifications.ContainsKey("use_underline"))
                {
                    useUnderline = true;
                }
                else
                {
                    useUnderline = false;
                }

                emit_TOA_Page_Heading_CA();

                bool first = true;

                ProgressUserState progressScreenStatus = new ProgressUserState();
                var count = 1;
                var refreshProgress = 1.0;
                var stepSpan = 0.0;
                if (citations != null && citations.Count > 0)
                {
                    stepSpan = citations.Count == 1 ? 100.0 : 100.0 / citations.Count;
                }

                IEnumerable<KeyValuePair<string, StoryRange>> reversedCitations = allCitations.Reverse();
                Dictionary<string, StoryRange> sortedCitations = new Dictionary<string, StoryRange>();
                int counterTemp = 0;
                Dictionary<int, string> citationNames = new Dictionary<int, string>();
                if (_toaHelper.isAlphabetic)
                {
                    foreach (KeyValuePair<string, StoryRange> citation in allCitations)
                    {
                        if (!string.IsNullOrEmpty(citation.Value.Citation.CaseNameForDelivery))
                        {
                            // Alphabetic order uses 'case name, cite' when a case name exists and
                            // the cite alone otherwise, so 'Beta v. Gamma, 2 F.3d 3' comes after
                            // 'Alpha v. Delta, 1 F.3d 2'; OrderBy uses the default culture-aware
                            // string order.
                            citationNames.Add(counterTemp, citation.Value.Citation.CaseNameForDelivery + ", " + citation.Value.Citation.Name);
                        }
                        else
                        {
                            citationNames.Add(counterTemp, citation.Value.Citation.Name);
                        }
                        counterTemp++;
                    }

                    foreach (var key in citationNames.OrderBy(x => x.Value))
                    {
                        // Each entry keeps the mark of its own citation, whatever its number.
                        sortedCitations.Add(allCitations.Keys.ElementAt(key.Key), allCitations.Values.ElementAt(key.Key));
                    }
                    reversedCitations = sortedCitations;
                }

                foreach (KeyValuePair<string, StoryRange> element in reversedCitations)
                {
                    if (progressScreen != null)
                    {
                        refreshProgress += stepSpan;
                        progressScreen.UpdateProgress(Convert.ToInt32(refreshProgress), progressScreenStatus.UserState);
                        Application.DoEvents();
                    }

                    if (!string.IsNullOrEmpty(element.Value.Citation.CaseNameForDelivery))
                    {
                        string nonItalicisedComma = string.Empty;
                        // A comma goes between case name and cite unless the case name already
                        // ends with one: 'Alpha v. Delta' and '1 F.3d 2' give '<cni>Alpha v.
                        // Delta</cni>, 1 F.3d 2'.
                        if (element.Value.Citation.CaseNameForDelivery.EndsWith(",") || element.Value.Citation.CaseNameForDelivery.EndsWith(", "))
                        {
                            nonItalicisedComma = @"<cni>" + element.Value.Citation.CaseNameForDelivery + @"</cni>" + element.Value.Citation.Name;
                        }
                        else
                        {
                            nonItalicisedComma = @"<cni>" + element.Value.Citation.CaseNameForDelivery + @"</cni>, " + element.Value.Citation.Name;
                        }
                        writeToaElementAtCursorForCA(nonItalicisedComma, "Citrus TOA Body", element.Value, useUnderline, element.Key, false, first);
                    }
                    else
                    {
                        writeToaElementAtCursorForCA(element.Value.Citation.Name, "Citrus TOA Body", element.Value, useUnderline, element.Key, false, first);
                    }

                    first = false; //just skip the break before adding first category.

                    count++;
                }

                // The table's one paragraph mark, after its last entry and inside its mark, keeps the
                // text after the table on a line of its own.
                _oDoc.Application.Selection.TypeText("\r");

                // Each hyperlink targeting 'toapagenumberlink' shows the page of the cite named by
                // its SubAddress, worked out after all entries are written so the numbers reflect
                // the document with the table in it; the screen tip repeats the number.
                foreach (Hyperlink hyperlink in _oDoc.Hyperlinks)
                {
                    if (!string.IsNullOrWhiteSpace(hyperlink.Target) &&
                        hyperlink.Target.Equals("toapagenumberlink"))
                    {
                        var range = get_toa_entry_start_range(hyperlink.SubAddress);
                        var pageNumberText = CalculateCitationPageNumber(range);
                        var screenTipText = "Jump to this authority on page " + pageNumberText;

                        hyperlink.TextToDisplay = pageNumberText;
                        hyperlink.ScreenTip = screenTipText;
                    }
                }

                // The bookmark runs from the recorded start to the cursor, which sits after the
                // last character written.
                Range newTOARange = _oDoc.Application.Selection.Range;
                newTOARange.Start = startPosition;

                _oDoc.Bookmarks.Add("CITRUS_TOA", newTOARange);
            }
            catch (ArgumentException)
            {
                // An ArgumentException from inside the try goes up without being logged.
                throw;
            }
            catch (Exception e)
            {
                // The failure is passed on, so the caller does not report a table that was not written.
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), e);
                throw;
            }
            finally
            {
                ml.LogMethodExit();
            }
        }

        /// <summary>
        /// Queues the close on the UI dispatcher at Render priority and returns before it runs;
        /// only an error in queuing is traced here, not one raised later by Close.
        /// </summary>
        public void CloseProgressBar(dynamic progressScreen = null)
        {
            try
            {
                UIThreadSynchronization.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (progressScreen != null)
                    {
                        progressScreen.Close();
                    }
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }

        }

        /// <summary>
        /// Natural-order compare on sort_text: each text is cut into runs of digits and non-digits,
        /// two digit runs compare as numbers and anything else compares ordinally, case included.
        /// So '9 U.S.C. 5' sorts before '10 U.S.C. 5', since 9 &lt; 10, where a plain string
        /// compare would put it after.
        /// </summary>
        private class WordAbAlphaCompare : IComparer<WordAbstractDoc.TOA_Entry>
        {
            public int Compare(WordAbstractDoc.TOA_Entry entry, WordAbstractDoc.TOA_Entry nextEntry)
            {
                string firstText = entry.sort_text;
                // A null sort text on either side counts as equal to anything.
                if (firstText == null)
                {
                    return 0;
                }

                string secondText = nextEntry.sort_text;
                if (secondText == null)
                {
                    return 0;
                }

                int firstLength = firstText.Length;
                int secondLength = secondText.Length;
                int firstIndex = 0;
                int secondIndex = 0;

                while (firstIndex < firstLength && secondIndex < secondLength)
                {
                    char firstChar = firstText[firstIndex];
                    char secondChar = secondText[secondIndex];
                    bool firstIsDigit = char.IsDigit(firstChar);
                    bool secondIsDigit = char.IsDigit(secondChar);

                    string firstChunk = string.Empty;
                    string secondChunk = string.Empty;

                    // Collect the run of characters that are all digits or all non-digits
                    do
                    {
                        firstChunk += firstChar.ToString();
                        firstIndex++;
                        if (firstIndex >= firstLength)
                        {
                            break;
                        }
                        firstChar = firstText[firstIndex];
                    } while (char.IsDigit(firstChar) == firstIsDigit);

                    do
                    {
                        secondChunk += secondChar.ToString();
                        secondIndex++;
                        if (secondIndex >= secondLength)
                        {
                            break;
                        }
                        secondChar = secondText[secondIndex];
                    } while (char.IsDigit(secondChar) == secondIsDigit);

                    int result;
                    if (firstIsDigit & secondIsDigit)
                    {
                        // A digit run too long for int makes int.Parse throw an OverflowException,
                        // which List.Sort passes on wrapped in an InvalidOperationException.
                        result = int.Parse(firstChunk).CompareTo(int.Parse(secondChunk));
                    }
                    else
                    {
                        // A digit run against a text run also lands here, so '5' against 'A'
                        // compares the characters and digits come before capital letters.
                        result = string.Compare(firstChunk, secondChunk, StringComparison.Ordinal);
                    }

                    if (result != 0)
                    {
                        return result;
                    }
                }

                // All runs matched until one text ran out, so the shorter text comes first: 'Alpha
                // 2' against 'Alpha 2a' matches 'Alpha ' and '2', then 7 - 8 gives -1.
                return firstLength - secondLength;
            }
        }

        /// <summary>
        /// Orders entries by the reading order index of their first cite; every entry compared must
        /// have at least one cite.
        /// </summary>
        private class WordAbOrderCompare : IComparer<WordAbstractDoc.TOA_Entry>
        {
            public int Compare(WordAbstractDoc.TOA_Entry entry, WordAbstractDoc.TOA_Entry nextEntry)
            {
                if (entry.cites[0].readOrderIndex > nextEntry.cites[0].readOrderIndex)
                {
                    return 1;
                }

                if (entry.cites[0].readOrderIndex < nextEntry.cites[0].readOrderIndex)
                {
                    return -1;
                }

                return 0;
            }
        }

        #endregion
    }
    #endregion
}
