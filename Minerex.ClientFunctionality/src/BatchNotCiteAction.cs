using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ExceptionHandler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace Minerex.ClientFunctionality
{
    public class BatchNotCiteAction
    {
        #region Private and Protected Variables

        private CheckCiteFormat _ccf;
        protected CheckCiteFormatHelpers ccfHelperMethods;

        #endregion

        #region Constructors

        public BatchNotCiteAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
            ccfHelperMethods = new CheckCiteFormatHelpers(ccf.ODoc);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Marks every citation bookmark in the selection, including those in its footnotes, as a
        /// non-citation, then re-analyses the document.
        /// </summary>
        public void BatchNotCite(dynamic progressViewModel)
        {
            MinerexClientMethodLogger mthdLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            try
            {
                Microsoft.Office.Interop.Word.Selection selection = _ccf.ODoc.Application.Selection;
                bool bFootnotesExist = false;
                // A selection whose only citations sit in footnotes would otherwise fail the "no
                // citations" check further down.
                if (selection.Footnotes.Count > 0)
                {
                    foreach (object o in selection.Footnotes)
                    {
                        if (((Microsoft.Office.Interop.Word.Footnote)o).Range.Bookmarks.Cast<Microsoft.Office.Interop.Word.Bookmark>().Any(bm => WordHelpers.IsAnyDocToolsBookmark(bm.Name)))
                        {
                            bFootnotesExist = true;
                            break;
                        }
                    }
                }

                // Check that there is selected text and bookmarks to work with
                if (selection.Type == Microsoft.Office.Interop.Word.WdSelectionType.wdSelectionIP || selection.Range.Text.Length < 3)
                    throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
                if (!selection.Bookmarks.Cast<Microsoft.Office.Interop.Word.Bookmark>().Any(bm => WordHelpers.IsAnyDocToolsBookmark(bm.Name)) && !bFootnotesExist)
                    throw new CheckCiteFormatException("No citations were found in the selected text.");

                int runCount = 0;
                // Turns the selection handler off while bookmarks are replaced, so the cursor
                // tracking does not react to each change.
                VBAMacros.DisableSelectionHandler();

                // Create a list of all citation bookmarks in selection
                List<string> bookmarkStrings = new List<string>();

                // Get names of bookmarks existing in main doc
                foreach (Microsoft.Office.Interop.Word.Bookmark bookmark in selection.Bookmarks)
                {
                    // Keeps the UI responsive between calls into Word during long loops.
                    Application.DoEvents();
                    // Run NotCite Action for all non-CITRUS_IGNORE Docktools bookmarks in the main body of document
                    if (WordHelpers.IsAnyDocToolsBookmark(bookmark) && !(WordHelpers.IsCitrusIgnoreBookmark(bookmark)))
                    {
                        bookmarkStrings.Add(bookmark.Name);
                    }
                }

                if (selection.Footnotes.Count > 0)
                {
                    // Get names of bookmarks existing in footnotes;
                    // Will be none if footnotes were not originally included in selection
                    foreach (object o in selection.Footnotes)
                    {
                        foreach (Microsoft.Office.Interop.Word.Bookmark bookmark in ((Microsoft.Office.Interop.Word.Footnote)o).Range.Bookmarks)
                        {
                            Application.DoEvents();
                            // Run NotCite Action for all non-CITRUS_IGNORE DocTools Bookmarks in the footnotes of selection
                            // CASE: bookmark.Name represents a cite that is NOT CITRUS_IGNORE and not already identified as target for update within document body
                            if (WordHelpers.IsAnyDocToolsBookmark(bookmark) && !(WordHelpers.IsCitrusIgnoreBookmark(bookmark)) && (!bookmarkStrings.Contains(bookmark.Name)))
                            {
                                bookmarkStrings.Add(bookmark.Name);
                            }
                        }
                    }
                }

                // Apply Update Action to identified bookmarks
                foreach (string bookmarkString in bookmarkStrings)
                {
                    Application.DoEvents();
                    // The bookmark is replaced under a new name, which is why names are collected
                    // first rather than changed while the Bookmarks collection is enumerated.
                    ccfHelperMethods.MarkAsNotACite(bookmarkString);
                    runCount++;
                }
                VBAMacros.EnableSelectionHandler();

                // Cancellation is only checked after every mark has been applied.
                if (progressViewModel != null && progressViewModel.CancelToken.IsCancellationRequested)
                    return;

                // All bookmarks found may already have been ignore marks, in which case nothing
                // was marked.
                if (runCount == 0)
                    throw new CheckCiteFormatException("No citations were found in the selected text.");

                CCFAnalyzeAction analyzeAction = new CCFAnalyzeAction(_ccf);
                analyzeAction.Analyze(progressViewModel);
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), ex);
                throw ex;
            }
            finally
            {
                mthdLogger.LogMethodExit();
            }
        }

        #endregion
    }
}
