/*
 * Extension methods that drive a Word document through COM interop: they read view state (hidden
 * text, split panes, track-changes markup, protection), remove or list fields and bookmarks, and
 * move, highlight and clear the on-screen selection. Highlighting uses Word's Find hit-highlight.
 * Each highlighted range is recorded in a static registry keyed by GetDocIdPlus, so
 * RemoveHighlight can later clear it, and DocsHighlightedFromCode records which documents carry
 * such a highlight. The public static IsSelectingFromCode flag is raised around selection and view
 * changes made here and lowered after them. Most view operations swallow COM exceptions, so a
 * failed step leaves the view as it was instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.XmlParser;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Mappers;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;
using Field = Microsoft.Office.Interop.Word.Field;
using Bookmark = Microsoft.Office.Interop.Word.Bookmark;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions
{
    public static partial class DocumentExtensions
    {
        private const int ShapeMemoryError = -2146823137;
        private const int ShapeMemoryError1 = -2147024882;
        private const int LowestSupportableWordVersion = 12;
        private const string ObjectDeletedExceptionMessage = "Object has been deleted.";
        /// <summary>
        /// Maps a document key from GetDocIdPlus to the ranges given a hit-highlight.
        /// StoreHighlightedRange adds to it and RemoveHighlight clears it. The sets hold the Range
        /// COM objects themselves, so membership is by object reference, not by position.
        /// </summary>
        private static readonly Dictionary<int, HashSet<Range>> RangesWithHitHighlight = new Dictionary<int, HashSet<Range>>();
        private static readonly HashSet<Document> DocsHighlightedFromCode = new HashSet<Document>();

        /// <summary>
        /// Set true by SelectRange, RemoveScreenSplit, HitHighlightRange and
        /// IsShowHiddenTextForDocument while they change or read the selection or view, and reset
        /// to false when they finish.
        /// </summary>
        public static bool IsSelectingFromCode;

        public static bool IsShowHiddenText(this Document document)
        {
            // True if either the view's hidden-text option is on or Show All (formatting marks) is
            // on. The hidden-text check returns false for read-only documents or on any error, so
            // Show All decides in those cases.
            return IsShowHiddenTextForDocument(document) || document.ActiveWindow.View.ShowAll;
        }

        public static bool IsSplitted(this Document document)
        {
            // True only for an ordinary split of the active window, where no special pane is shown
            // in place of the second pane.
            return document.ActiveWindow.Split && document.ActiveWindow.View.SplitSpecial == WdSpecialPane.wdPaneNone;
        }

        public static string TryGetXml(this Document document)
        {
            // Passing Missing.Value for both ends gives a range covering the whole main document.
            object missing = Missing.Value;
            var range = document.Range(ref missing, ref missing);
            return TryGetRangeXml(document, range, false);
        }

        public static bool IsProtected(this Document document)
        {
            if (document != null)
            {
                // Four protection modes count as protected. When none applies, marked-as-final and
                // locked content controls are checked next.
                var isProtected = document.ProtectionType == WdProtectionType.wdAllowOnlyFormFields ||
                                  document.ProtectionType == WdProtectionType.wdAllowOnlyReading ||
                                  document.ProtectionType == WdProtectionType.wdAllowOnlyComments ||
                                  document.ProtectionType == WdProtectionType.wdAllowOnlyRevisions;

                if (isProtected) return true;

                // Reading Final can throw. The exception is swallowed and the value from the
                // protection-type check, false at this point, is kept.
                try
                {
                    isProtected = document.Final;
                }
                catch (Exception)
                {
                }

                if (isProtected) return true;

                return document.HasLockedContentControl();
            }

            return false;
        }

        public static bool HasLockedContentControl(this Document document)
        {
            var lockedControl = false;
            // Stops at the first content control whose contents are locked. No controls, or none
            // locked, gives false.
            foreach (var cc in document.ContentControls)
            {
                var cctrl = cc as ContentControl;
                if (cctrl != null && cctrl.LockContents)
                {
                    lockedControl = true;
                    break;
                }
            }

            return lockedControl;
        }

        public static ETrackChangesView GetTrackChangesView(this Document document)
        {
            var trackChangesView = ETrackChangesView.None;            
            // From version 15 the markup state is read through RevisionsFilter on a dynamic view
            // object. Older versions use the RevisionsView, ShowRevisionsAndComments and
            // MarkupMode properties of the typed view.
            if (GetWordVersion(document) >= 15)
            {
                dynamic view = document.ActiveWindow.View;
                var revisionsFilter = view.RevisionsFilter;
                var markup = revisionsFilter.Markup;
                var revisionView = revisionsFilter.View;
                var viewIndex = (int) view.MarkupMode;
                // Markup 2 with MarkupMode 0 and markup 0 both map the revisions view: 0 gives
                // MarkIn, 1 gives MarkOut. Markup 2 with any other mode gives NoMarkups, markup 1
                // always gives MarkIn, and anything else stays None.
                switch ((int) markup)
                {
                    case 2:
                        if (viewIndex==0)
                        {
                            // If the dynamic View value is not a boxed WdRevisionsView, the cast
                            // gives null and the result stays None.
                            var wdRevisionsView = revisionView as WdRevisionsView?;
                            if (wdRevisionsView != null)
                            {
                                switch ((int)wdRevisionsView)
                                {
                                    case 0:
                                        trackChangesView = ETrackChangesView.MarkIn;
                                        break;
                                    case 1:
                                        trackChangesView = ETrackChangesView.MarkOut;
                                        break;
                                }
                            }
                        }
                        else

                        {
                            trackChangesView = ETrackChangesView.NoMarkups;
                        }
                        break;
                    case 0:
                        var revisionsView = revisionView as WdRevisionsView?;
                        if (revisionsView != null)
                        {
                            switch ((int) revisionsView)
                            {
                                case 0:
                                    trackChangesView = ETrackChangesView.MarkIn;
                                    break;
                                case 1:
                                    trackChangesView = ETrackChangesView.MarkOut;
                                    break;
                            }
                        }

                        break;
                    case 1:
                        trackChangesView = ETrackChangesView.MarkIn;
                        break;
                }
            }
            else
            {
                var view = document.ActiveWindow.View;
                var revisionsView = view.RevisionsView;
                var showRevisionsAndComments = view.ShowRevisionsAndComments;
                var markupMode = view.MarkupMode;                
                // When revisions and comments are shown, a non-zero markup mode means NoMarkups.
                // Otherwise, and whenever they are hidden, Final maps to MarkIn and Original to
                // MarkOut.
                if (showRevisionsAndComments)
                {
                    if ((int) markupMode == 0)
                    {
                        if (revisionsView == WdRevisionsView.wdRevisionsViewFinal)
                        {
                            trackChangesView = ETrackChangesView.MarkIn;
                        }
                        else if (revisionsView == WdRevisionsView.wdRevisionsViewOriginal)
                        {
                            trackChangesView = ETrackChangesView.MarkOut;
                        }
                    }
                    else
                    {
                        trackChangesView = ETrackChangesView.NoMarkups;
                    }
                }
                else
                {
                    if (revisionsView == WdRevisionsView.wdRevisionsViewFinal)
                    {
                        trackChangesView = ETrackChangesView.MarkIn;
                    }
                    else if (revisionsView == WdRevisionsView.wdRevisionsViewOriginal)
                    {
                        trackChangesView = ETrackChangesView.MarkOut;
                    }
                }
            }
            
            return trackChangesView;
        }

        public static bool DeleteFieldCodes(this Document document, WdFieldType fieldType, char? withParameter = null, string withParameterValue = null, bool deleteIfParameterisMissing = false, Range excludeRange = null)
        {
            var hasDeleted = false;

            // Deleting on a missing parameter only makes sense when a parameter switch is named,
            // so that combination without withParameter throws.
            if (deleteIfParameterisMissing && !withParameter.HasValue)
            {
                throw new ArgumentException();
            }

            foreach (Range range in document.StoryRanges)
            {
                if (range != null)
                {
                    // The fields are copied to a list first, so deleting one does not disturb the
                    // enumeration of the story's Fields collection.
                    foreach (Field field in range.Fields.Cast<Field>().ToList())
                    {
                        if (field.Type == fieldType)
                        {
                            // Fields whose code lies inside excludeRange are kept whatever their
                            // parameters.
                            if (excludeRange != null && field.Code.InRange(excludeRange))
                            {
                                continue;
                            }

                            var toDelete = true;

                            // With no parameter named, every field of the type is deleted.
                            // Otherwise deleteIfParameterisMissing inverts the test. For example,
                            // with withParameterValue "x": a field whose switch equals "x" is
                            // deleted only when the flag is false; a field whose switch differs,
                            // or that lacks the switch, is deleted only when the flag is true.
                            if (withParameter.HasValue)
                            {
                                string parameterValue;
                                if (FieldCodeHelper.GetCodesFromFieldString(field.Code.Text).TryGetValue(withParameter.Value, out parameterValue))
                                {
                                    if (withParameterValue != null)
                                    {
                                        // The value match ignores case under the current culture.
                                        var equals = String.Equals(parameterValue, withParameterValue, StringComparison.CurrentCultureIgnoreCase);

                                        toDelete = (equals && !deleteIfParameterisMissing) || (!equals && deleteIfParameterisMissing);
                                    }
                                    else
                                    {
                                        toDelete = !deleteIfParameterisMissing;
                                    }
                                }
                                else
                                {
                                    toDelete = deleteIfParameterisMissing;
                                }
                            }

                            if (toDelete)
                            {
                                field.Delete();
                                hasDeleted = true;
                            }
                        }
                    }
                }
            }
            return hasDeleted;
        }

        /// <summary>
        /// Collects TOA entry fields keyed by their \l long name and, when present, their \s short
        /// name. A field without \l is skipped even if it has \s. When two fields share a name, the
        /// later field overwrites the earlier one.
        /// </summary>
        public static IDictionary<string, Field> TaCodes(this Document document)
        {
            var results = new Dictionary<string, Field>();

            foreach (Field field in document.Fields)
            {
                if (field.Type == WdFieldType.wdFieldTOAEntry)
                {
                    var codes = FieldCodeHelper.GetCodesFromFieldString(field.Code.Text);
                    string longName;
                    if (codes.TryGetValue('l', out longName))
                    {
                        results[longName] = field;

                        string shortName;
                        if (codes.TryGetValue('s', out shortName))
                        {
                            results[shortName] = field;
                        }
                    }
                }
            }

            return results;
        }
		
        public static IList<Field> FieldsOfType(this Document document, WdFieldType fieldType)
        {
            var results = new List<Field>();

            // Walks each story range, not only the main text. Null story ranges are skipped.
            foreach (Range range in document.StoryRanges)
            {
                if (range != null)
                {
                    foreach (Field field in range.Fields)
                    {
                        if (field.Type == fieldType)
                        {
                            results.Add(field);                           
                        }
                    }
                }
            }

            return results;
        }

        public static void PrepareViewForSelection(this Document document, int sectionIndex, WdSeekView? storyView)
        {
            // A null storyView means no pane change is needed, so nothing is selected either.
            if (storyView == null) return;

            try
            {
                // Collapses a range to the start of the one-based section and selects it, so that
                // switching SeekView opens the header or footer of that section.
                var nStart = document.Sections[sectionIndex].Range.Start;
                var r = document.Sections[sectionIndex].Range;
                r.Start = nStart;
                r.End = r.Start;
                document.SelectRange(r);
                document.Application.ActiveWindow.View.SeekView = storyView.Value;
            }
            catch
            {
                // When any step fails, the view falls back to running the built-in command that
                // opens header editing.
                document.Application.CommandBars.ExecuteMso(WordUtilities.MsoIdHelper.HeaderFooterEditHeader);
            }
        }

        /// <summary>
        /// Picks one of three paths: a split view with the selection in the top pane, a split view
        /// selecting in the bottom pane (main text only), or an unsplit view. After that, the range
        /// is scrolled into view.
        /// </summary>
        public static void Highlight(this Document document, Range range, bool splitScreen, bool isSelectInTopScreen, int sectionIndex, EStoryType story)
        {
            if (range != null)
            {
                if (splitScreen & isSelectInTopScreen)
                {
                    // Clears every stored highlight except this range's, then re-highlights it in
                    // the top pane.
                    RemoveHighlight(document, range);
                    SplitScreen(document, true);
                    document.Highlight(range);
                }
                else if (splitScreen && (range.StoryType == WdStoryType.wdMainTextStory))
                {
                    SplitScreen(document, false);
                    range.Document.PrepareViewForSelection(sectionIndex + 1,
                        story.EStoryTypeToWdSeekView());
                    document.SelectRange(range);
                }
                else
                {
                    // Without a usable split, the split is removed, all highlights are cleared and
                    // the range is selected through the section's story view.
                    document.RemoveScreenSplit();
                    RemoveHighlight(document);
                    range.Document.PrepareViewForSelection(sectionIndex + 1,
                        story.EStoryTypeToWdSeekView());
                    document.SelectRange(range);
                }

                // A null Text is treated as an automatic paragraph number. Its hit highlight is
                // cleared and the cursor is moved left with a key press.
                if (range.Text == null)
                {
                    range.Document.SelectAutomatedParagraphNumber();
                }

                document.ScrollIntoView(range);
            }
        }

        public static void DoubleHighlight(this Document document, Range range, bool splitScreen,
            bool isSelectInTopScreen, int sectionIndex, EStoryType story)
        {
            if (range != null)
            {
                // Sets up the panes as Highlight does. Then it hit-highlights the exact range and
                // selects the whole paragraphs around it.
                if (splitScreen & isSelectInTopScreen)
                {
                    RemoveHighlight(document);
                    SplitScreen(document, true);
                }
                else if (splitScreen && (range.StoryType == WdStoryType.wdMainTextStory))
                {
                    SplitScreen(document, false);
                }
                else
                {                    
                    RemoveHighlight(document);
                    document.RemoveScreenSplit();
                }

                document.Highlight(range, WdColor.wdColorDarkBlue, WdColor.wdColorWhite);
                if (range.Paragraphs != null && range.Paragraphs.Count>0)
                { 
                    // The caller's Range object is widened to cover its first to last paragraph
                    // for the selection, then given back its original bounds.
                    var rangeStart = range.Start;
                    var rangeEnd = range.End;
                    range.Document.PrepareViewForSelection(sectionIndex + 1,
                        story.EStoryTypeToWdSeekView());
                    range.Start = range.Paragraphs[1].Range.Start;
                    range.End = range.Paragraphs[range.Paragraphs.Count].Range.End;
                    document.SelectRange(range);
                    range.Start = rangeStart;
                    range.End = rangeEnd;
                }

                document.ScrollIntoView(range);
            }
        }

        public static void RemoveHighlight(this Document document, Range ignoredRange = null)
        {
            // The document's flag in DocsHighlightedFromCode is cleared even if the registry has
            // no ranges for it.
            DocsHighlightedFromCode.Remove(document);

            try
            {
                HashSet<Range> rangesFoundRanges;
                if (RangesWithHitHighlight.TryGetValue(document.GetDocIdPlus(), out rangesFoundRanges))
                {
                    var needToSave = false;
                    foreach (var range in rangesFoundRanges)
                    {
                        try
                        {
                            // A stored range counts as the ignored one when its Start and Text
                            // both match ignoredRange. With ignoredRange null, every range matches
                            // neither and is cleared.
                            if (range.Start != ignoredRange?.Start || range.Text != ignoredRange?.Text)
                            {
                                // The clear is run on a duplicate widened by one character on each
                                // side. The stored range keeps its bounds, and the duplicate's COM
                                // object is released right away.
                                var rangeBis = range.Duplicate;
                                rangeBis.Start--;
                                rangeBis.End++;
                                rangeBis.Find.ClearHitHighlight();
                                Marshal.ReleaseComObject(rangeBis);
                            }
                            else
                            {
                                needToSave = true;
                            }
                        }
                        catch (Exception) { }
                    }

                    if (needToSave)
                    {
                        // When the ignored range was found, the entry stays and only the
                        // ignoredRange object itself is kept in the set. Otherwise the document's
                        // whole entry is dropped.
                        rangesFoundRanges.RemoveWhere(range => range != ignoredRange);
                    }
                    else
                    {
                        RangesWithHitHighlight.Remove(document.GetDocIdPlus());
                    }
                }

                document.Application.ScreenRefresh();
            }
            catch (Exception) { }
        }

        public static void SelectRange(this Document document, Range range)
        {
            // The flag is raised only for the duration of the selection.
            IsSelectingFromCode = true;
            EnsureRangeTextSelected(range);
            IsSelectingFromCode = false;
        }
        
        public static int GetWordVersion(this Document document)
        {
            return document.Application.GetWordVersion();
        }

        public static void SplitScreen(this Document document, bool activateTopPane)
        {
            var currentWindow = document.ActiveWindow;

            // If the window is not already a plain split, any existing split is removed and a new
            // pane is added. A failure here is swallowed, and the IsSplitted check below decides
            // whether to go on.
            if (!document.IsSplitted())
            {
                try
                {
                    document.RemoveScreenSplit();
                    var panes = currentWindow.Panes;
                    panes.Add(27);
                }
                catch (Exception) { }
            }

            if (document.IsSplitted())
            {
                if (activateTopPane)
                {
                    currentWindow.Panes[1].Activate();
                }
                else
                {
                    // For the bottom pane, the first pane is activated first if needed. Then the
                    // last pane in the Next chain from there is activated.
                    try
                    {
                        if (currentWindow.ActivePane.Index > 1)
                        {
                            currentWindow.Panes[1].Activate();
                        }

                        GetLastPane(currentWindow.ActivePane).Activate();
                    }
                    catch (Exception) { }
                }
            }
        }

        public static bool IsHighlightedFromCode(this Document document)
        {
            return DocsHighlightedFromCode.Contains(document);
        }

        public static void Highlight(this Document document, Range range)
        {
            document.Highlight(range, WdColor.wdColorDarkBlue, WdColor.wdColorWhite);
        }

        public static void Highlight(this Document document, Range range, WdColor highlightColor, WdColor textColor)
        {
            // When the range has no visible text, field codes are turned on to get text to search
            // for. The highlight then uses light blue instead of the requested colour, and the
            // mode is switched back afterwards.
            var rangeText = range.Text;
            var includeFieldCodes = false;

            if (string.IsNullOrEmpty(rangeText) && !range.TextRetrievalMode.IncludeFieldCodes)
            {
                includeFieldCodes = true;
                range.TextRetrievalMode.IncludeFieldCodes = true;
                rangeText = range.Text;
            }

            // https://answers.microsoft.com/en-us/msoffice/forum/msoffice_word-mso_win10-mso_365/hit-highlight-not-working-for-large-strings-16-bits/54329e86-2db2-41ce-a6b7-a957af29b25d
            if (rangeText != null && rangeText.Length > 254)
            {
                // The search text is capped at its first 254 characters.
                rangeText = rangeText.Substring(0, 254);
            }

            if (includeFieldCodes)
            {
                highlightColor = WdColor.wdColorLightBlue;
            }

            // The range bounds are saved because HitHighlightRange can move Start and End. They
            // are restored after the highlight.
            var start = range.Start;
            var end = range.End;

            if (rangeText != null)
            {
                HitHighlightRange(rangeText, range, highlightColor, textColor);
            }

            range.Application.ScreenRefresh();

            if (includeFieldCodes)
            {
                range.TextRetrievalMode.IncludeFieldCodes = false;
            }

            range.Start = start;
            range.End = end;

            if (!DocsHighlightedFromCode.Contains(document))
            {
                DocsHighlightedFromCode.Add(document);
            }
        }

        public static void ScrollIntoView(this Document document, Range range)
        {
            // Only a non-empty range not at position 0 gets an offset. The start is moved past
            // leading line or page breaks so the visible text is scrolled to, then restored after
            // scrolling.
            var start = range.Start;
            var end = range.End;
            var offsetApplied = false;
            if (start > 0 && start < end)
            {
                var text = range.Text;
                // An empty text is read again with field codes, and the mode is turned off
                // straight away.
                if (string.IsNullOrEmpty(text) && !range.TextRetrievalMode.IncludeFieldCodes)
                {
                    range.TextRetrievalMode.IncludeFieldCodes = true;
                    text = range.Text;
                    range.TextRetrievalMode.IncludeFieldCodes = false;
                }

                if (text != null)
                {
                    var offsetStart = GetStartOffset(text);
                    if (offsetStart > 0)
                    {
                        range.Start = start + offsetStart;
                        offsetApplied = true;
                    }
                }
            }

            range.Application.ActiveWindow.ScrollIntoView(range, true);

            if (offsetApplied)
            {
                range.Start = start;
            }
        }

        public static void RemoveScreenSplitAndAllSelections(this Document document)
        {
            document.RemoveScreenSplit();
            document.RemoveHighlight();
            document.RemoveSelection();
        }

        public static void RemoveScreenSplit(this Document document)
        {
            try
            {
                if (document.ActiveWindow.Split)
                {
                    // The selection bounds are saved before un-splitting and put back afterwards,
                    // so the cursor stays where it was and stays in view.
                    document.RunWhenDocumentIsActive(() =>
                    {
                        IsSelectingFromCode = true;
                        var r = document.Application.Selection.Range;
                        var nStart = r.Start;
                        var nEnd = r.End;
                        document.ActiveWindow.Split = false;
                        var s = document.Application.Selection;
                        s.SetRange(nStart, nEnd);
                        s.Select();
                        document.ActiveWindow.ScrollIntoView(s.Range);
                        IsSelectingFromCode = false;
                    });
                }
            }
            catch (Exception) { }
        }

        public static void RemoveSelection(this Document document)
        {
            try
            {
                // From version 15 the selection collapses to a caret at its end, which runs only
                // while the document is active. Older versions collapse the selection directly.
                if (document.GetWordVersion() >= 15)
                {
                    document.RunWhenDocumentIsActive(() =>
                    {
                        try
                        {
                            var selectionEnd = document.Application.Selection.Range.End;

                            // When the selection reaches the end of the document, the caret is put
                            // one position before it instead.
                            if (document.Range().End == selectionEnd)
                            {
                                selectionEnd--;
                            }

                            document.SelectRange(document.Range(selectionEnd, selectionEnd));
                        }
                        catch
                        {
                            // A failure, for example inside a header or footer, runs the built-in
                            // command that closes header and footer editing.
                            document.Application.CommandBars.ExecuteMso(WordUtilities.MsoIdHelper.HeaderFooterClose);
                        }
                    });
                }
                else
                {
                    var currentSelection = document.Application.Selection;
                    // ReSharper disable once RedundantArgumentDefaultValue
                    currentSelection.Collapse(Type.Missing);
                }
            }
            catch (Exception) { }
        }

        public static void SelectAutomatedParagraphNumber(this Document document)
        {
            document.Application.Selection.Range.Find.ClearHitHighlight();

            // SendWait sends the keystroke to whichever window has focus and waits until it is
            // processed.
            SendKeys.SendWait("{LEFT}");
        }

        public static int GetDocIdPlus(this Document document)
        {
            try
            {
                // Up to version 12 the key is the hash of the document's path. Newer versions use
                // DocID.
                if (document.GetWordVersion() <= LowestSupportableWordVersion)
                {
                    return document.Path.GetHashCode();
                }

                return document.DocID;
            }
            catch (Exception e) when (e.Message.Contains(ObjectDeletedExceptionMessage))
            {
                return LowestSupportableWordVersion;
            }
        }

        public static void RemoveSymenexBookmarks(this Document document)
        {
            var show = document.Bookmarks.ShowHidden;
            // ShowHidden is turned on so that hidden bookmarks are enumerated too. The user's
            // setting is put back afterwards.
            document.Bookmarks.ShowHidden = true;

            foreach (Bookmark bookmark in document.Bookmarks.Cast<Bookmark>().ToList())
            {
                // Only bookmarks whose names start with the "_9k" prefix are removed.
                if (bookmark.Name.StartsWith("_9k"))
                {
                    // The loop walks a snapshot of the collection, so deleting does not skip
                    // items.
                    bookmark.Delete();
                }
            }

            document.Bookmarks.ShowHidden = show;
        }

        public static IEnumerable<Range> GetAllRanges(this Document document)
        {
            try
            {
                // Starts from the story ranges, then adds each section's header and footer ranges
                // unless an equal range is already listed. Any failure gives an empty list instead
                // of a partial one.
                var result = document.StoryRanges.Cast<Range>().ToList();

                var sectionsCount = document.Sections.Count;

                for (var sectionIndex = 1; sectionIndex <= sectionsCount; sectionIndex++)
                {
                    result = AddUniqRangesFromHeaderFooter(result, document.Sections[sectionIndex].Headers);
                    result = AddUniqRangesFromHeaderFooter(result, document.Sections[sectionIndex].Footers);
                }

                return result;
            }
            catch (Exception)
            {
                return new List<Range>();
            }
        }

        public static bool IsLessThanParagraphSelected(this Document document)
        {
            // Returns true when the selection has fewer than 3 characters. It also returns true
            // when one paragraph is only partly covered, or when two paragraphs are covered with
            // neither the first start nor the last end matching. In all other cases, including
            // three or more paragraphs, it returns false.
            var selection = document.ActiveWindow.Selection;
            var range = selection.Range;

            var answer = false;

            if (string.IsNullOrEmpty(range.Text) || range.Text.Length < 3)
            {
                answer = true;
            }
            else
            {
                if (range.Paragraphs.Count == 1)
                {
                    if (range.Start != range.Paragraphs.First.Range.Start || range.End != range.Paragraphs.Last.Range.End)
                    {
                        answer = true;
                    }
                }
                else if (range.Paragraphs.Count == 2)
                {
                    if (range.Start != range.Paragraphs.First.Range.Start && range.End != range.Paragraphs.Last.Range.End)
                    {
                        answer = true;
                    }
                }
            }

            return answer;
        }
		
        public static bool AreMultipleRangesSelected(this Document document)
        {           
            return false; 
        }

        // ReSharper disable once InconsistentNaming
        private static bool IsShowHiddenTextForDocument(Document document)
        {
            try
            {
                // A null or read-only document reports false without reading the view.
                if (document == null || document.ReadOnly) return false;

                IsSelectingFromCode = true;
                var isShowHiddenText = false;

                // The setting is read inside ScreenUpdating.Stop with the flag raised. Any
                // exception makes the method return false.
                WordUtilities.ScreenUpdating.Stop(document, () =>
                {
                    isShowHiddenText = document.ActiveWindow.View.ShowHiddenText;
                }, false);
                IsSelectingFromCode = false;

                return isShowHiddenText;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// GetStartOffset uses these to detect line, page and paragraph breaks at the start of
        /// range text.
        /// </summary>
        public static readonly string[] EscapeChars = {"\r", "\f", "\v", "\n"};

        private static bool IsTextHasSingleLeadingSpace(string text)
        {
            // True for text such as " a" but false for "  a", for a lone space and for empty text.
            return !string.IsNullOrEmpty(text) && text.Length > 1 && text[0] == ' ' && text[1] != ' ';
        }

        private static void EnsureRangeTextSelected(Range range)
        {
            var screenUpdating = range.Application.ScreenUpdating;

            // Screen updating is turned on so the selection takes effect. If the selected text
            // differs from the range's text, the range is selected once more. The previous
            // updating state is restored even on failure.
            try
            {
                range.Application.ScreenUpdating = true;
                range.Select();
                if (range.Application.Selection.Range.Text != range.Text)
                {
                    range.Select();
                }
            }
            finally
            {
                range.Application.ScreenUpdating = screenUpdating;
            }
        }

        private static Pane GetLastPane(Pane basePane)
        {
            var newPane = basePane;

            // Follows Next until the next pane has the starting pane's index, so it returns the
            // pane just before the start in the cycle. With one pane, it returns that pane.
            while (newPane.Next.Index != basePane.Index)
            {
                newPane = newPane.Next;
            }

            return newPane;
        }
        
        private static void HitHighlightRange(string rangeText, Range range, WdColor highlightColor, WdColor textColor)
        {
            IsSelectingFromCode = true;

            // The range is recorded before highlighting so RemoveHighlight can find it later.
            StoreHighlightedRange(range);

            WordUtilities.ScreenUpdating.Stop(range, () =>
            {
                // A text of zero or one character is searched for by itself. The range is first
                // widened by one character at the end so a match at its edge is found.
                if (rangeText.Length <= 1)
                {
                    // Explanation: this is to protect against symbol like "(", that have not been populate with W:sym
                    rangeText = TryToUpdateRangeTextForSymbol(rangeText, range);

                    range.End++;
                    // If the widened range ends on a table object end, the window is moved one
                    // character left. If that window then starts on one, it is moved back.
                    if (range.Text.EndsWith(Characters.TableObjectEnd) && range.Start > 0)
                    {
                        range.End--;
                        range.Start--;
                        if (range.Text.StartsWith(Characters.TableObjectEnd))
                        {
                            range.Start++;
                            range.End++;
                        }
                    }

                    range.Find.HitHighlight(rangeText, highlightColor, textColor);
                }
                else if (rangeText.HasStartOrEndCarriageReturnCharacters())
                {
                    range.Find.HitHighlight(rangeText, highlightColor, textColor);
                }
                else
                {
                    // In any other case the wildcard "?" matches each single character, so every
                    // character in the range is highlighted.
                    var wildcard = "?";
                    range.Find.HitHighlight(wildcard, highlightColor, textColor, MatchWildcards: true);
                }
            }, false);

            IsSelectingFromCode = false;
        }

        private static bool HasStartOrEndCarriageReturnCharacters(this string text)
        {
            if (string.IsNullOrEmpty(text)) return false;

            var length = text.Length;

            if (length == 1) return false;

            // Text starting with a control character, or of length 1, returns false. Otherwise the
            // result is true only if every character after the first is a carriage return.
            if (char.IsControl(text[0]))
            {
                return false;
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            for (var i = 1; i < length; i++)
            {
                if (text[i] != '\r')
                {
                    return false;
                }
            }

            return true;
        }
        
        private static string TryToUpdateRangeTextForSymbol(string rangeText, Range range)
        {
            // Only "(" is checked. The range's WordOpenXML is parsed, and if a symbol is found
            // under key 0, the first one found replaces the text. Its hex value is parsed as an
            // unsigned number and turned into a single char. A value above 0xFFFF makes
            // Convert.ToChar throw an OverflowException.
            if (rangeText == "(")
            {
                var trackChangesView = GetTrackChangesView(range.Document);
                var showHiddenText = IsShowHiddenText(range.Document);
                using (var xmlParserData = new XmlParserData(0, range.WordOpenXML, false, showHiddenText,
                    trackChangesView, NumberingFactory.HashSetNumberingKeyWords, false,
                    EStoryType.Figure))
                {
                    // ReSharper disable once InvertIf
                    if (xmlParserData.MapSymbols != null && xmlParserData.MapSymbols.Count > 0)
                    {
                        Dictionary<int, Symbol> mapValues;
                        if (xmlParserData.MapSymbols.TryGetValue(0, out mapValues))
                        {
                            var symbol = mapValues.Values.FirstOrDefault();

                            if (symbol != null)
                            {
                                rangeText = Convert.ToChar(Convert.ToUInt32(symbol.HexValue, 16)).ToString();
                            }
                        }
                    }
                }
            }

            return rangeText;
        }

        private static void StoreHighlightedRange(Range range)
        {
            HashSet<Range> rangesFoundRanges;
            // The document key is computed again for each lookup. Adding the same Range object
            // twice leaves one entry.
            if (RangesWithHitHighlight.TryGetValue(range.Document.GetDocIdPlus(), out rangesFoundRanges))
            {
                rangesFoundRanges.Add(range);
            }
            else
            {
                RangesWithHitHighlight.Add(range.Document.GetDocIdPlus(), new HashSet<Range> { range });
            }
        }

        private static int GetStartOffset(string text)
        {
            var offset = 0;

            // While the text starts with one of EscapeChars and is longer than 2 characters, one
            // is added to the offset and two characters are dropped. For example, "\r\r\rA" gives
            // offset 1, then leaves "\rA", which is too short to go on.
            while (EscapeChars.Any(text.StartsWith) && text.Length > 2)
            {
                offset++;
                text = text.Substring(2);
            }

            return offset;
        }

        private static List<Range> AddUniqRangesFromHeaderFooter(List<Range> results, HeadersFooters headerFooters)
        {
            foreach (HeaderFooter headerFooter in headerFooters)
            {
                // The list passed in is extended and returned as is. The duplicate check uses
                // Range.IsEqual, so a header that is linked to an earlier section or a story range
                // is added once.
                if (!results.Any(range => range.IsEqual(headerFooter.Range)))
                {
                    results.Add(headerFooter.Range);
                }
            }

            return results;
        }
    }
}
