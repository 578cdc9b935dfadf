using Minerex.AbstractDocLibrary;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using System.Reflection;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public class AddCiteAction
    {
        public void Process(CheckCiteFormat ccf, dynamic progressScreen = null, bool isRevertToCite = false)
        {
            var logger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                Selection selection = ccf.ODoc.Application.Selection;

                // An insertion point or a selection under three characters is rejected before any
                // bookmark work, so nothing in the document changes for an empty or tiny
                // selection.
                if (selection.Type == WdSelectionType.wdSelectionIP ||
                    selection.Range.Text.Length < 3)
                    throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
                // A citation must sit inside one paragraph; a selection spanning two or more is
                // refused up front.
                if (selection.Paragraphs.Count > 1)
                    throw new CheckCiteFormatException("Selection too large to contain a valid citation (e.g. multiple paragraphs).");
                if (selection.Hyperlinks.Count > 0)
                    throw new CheckCiteFormatException("Selection contains invalid element(s).");

                // get Add Cite range & trim it
                Utility.Instance.trimRange(ccf.ODoc.Application.Selection.Range);

                // Ignore bookmarks are collected first and deleted in a later loop, because
                // deleting them while enumerating the range's Bookmarks collection would change
                // that collection mid-loop.
                var removeIgnore = new List<Bookmark>();

                // do not allow citrus cites to reside within our Add Cite range
                foreach (Bookmark bm in ccf.ODoc.Application.Selection.Range.Bookmarks)
                {
                    System.Windows.Forms.Application.DoEvents();

                    string name = bm.Name;
                    // Any existing citation bookmark inside the selection aborts the add, so one
                    // range never carries two citation marks.
                    if (WordHelpers.IsCitrusBookmark(name) || WordHelpers.IsPsychBookmark(name) || WordHelpers.IsCitrusTempBookmark(name))
                        throw new CheckCiteFormatException("Selection contains known citation.");

                    if (WordHelpers.IsCitrusIgnoreBookmark(name))
                        removeIgnore.Add(bm);
                }

                // disable bookmark event handler (Word 2010 only)
                VBAMacros.DisableSelectionHandler();

                // remove any citrus ignore bookmarks in our Add Cite range
                if (removeIgnore.Count > 0)
                {
                    foreach (Bookmark bookmark in removeIgnore)
                    {
                        System.Windows.Forms.Application.DoEvents();

                        // Each deleted ignore bookmark also loses its matching cite entry, keeping
                        // ccf.Cites in step with the bookmarks left in the document.
                        DocToolsCite cite = ccf.Cites.Find(x => x.name == bookmark.Name);
                        if (cite != null)
                            ccf.Cites.Remove(cite);

                        WordHelpers.DeleteMarkIfExists(ccf.ODoc, bookmark.Name);
                    }
                }

                // add a citrus bookmark at our Add Cite range
                Range oRange = selection.Range;
                // The new bookmark is created on the same oRange later passed to FocusedAnalyze
                // and read back below, so all three steps work on one range.
                WordHelpers.CreateCitrusBookmark(ccf.ODoc, "Psych_Cite", oRange, null, true); // the Psych_Cite bookmark removes quotes so just send full selection thru

                // enable bookmark event handler (Word 2010 only)
                VBAMacros.EnableSelectionHandler();

                // analyze our range to get a DtCite
                var analyzeAction = new FocusedAnalyzeAction(ccf);
                // Analysis runs only after the bookmark exists and the selection handler is
                // enabled again.
                analyzeAction.FocusedAnalyze(oRange, false, progressScreen, true, null, isRevertToCite);

                // mark-up/update the found DtCite
                var refreshAction = new RefreshDocumentCites();
                // The refresh must come before the lookup below, because SelectedCitation is
                // searched for in ccf.Cites by bookmark name.
                refreshAction.Process(ccf, true); // true = update ListView

                // determine if a new citation has been found (may contain more than one if overlap/intersection occurs)
                string bmName = string.Empty;
                if (oRange.Bookmarks.Count > 0)
                {
                    // Only the first bookmark on the range is used; if the analysis produced more
                    // than one, the rest are not selected.
                    foreach (Bookmark bm in oRange.Bookmarks) // Psych_Cite should be bookmark collection of 1
                    {
                        bmName = bm.Name;
                        break;
                    }

                    // If no cite has that name, SelectedCitation becomes null.
                    ccf.SelectedCitation = ccf.Cites.Find(citation => citation.name.Equals(bmName)); // cite = new citation
                }
            }
            catch (Exception exception)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), exception);
                // This rethrow replaces the exception's original stack trace with this line.
                throw exception;
            }
            finally
            {
                logger.LogMethodExit();
            }
        }
    }
}
