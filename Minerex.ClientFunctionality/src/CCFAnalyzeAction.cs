/*
 * Runs a citation check over the whole Word document. Analyze marks the document as checked and
 * wraps it in a new WordAbstractDoc on the shared CheckCiteFormat. It then extracts segmented
 * text, sets request flags, replaces the cite list with the CCFManager result and marks those
 * cites up in Word. The selection is captured before extraction so the cite under the cursor can
 * be restored afterwards. The cancel token is checked between the long steps.
 */
using System;
using System.Linq;
using System.Threading;

using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;

using Telbeno.Zalsatia.Common;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Client;
using Telbeno.ZALSATIA.Manager;
using Telbeno.ZALSATIA.Manager.Doctools;
using System.Reflection;
using Telbeno.Zalsatia.Logger;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public class CCFAnalyzeAction : BaseAnalyzeAction
    {
        public CCFAnalyzeAction(CheckCiteFormat ccf)
            : base(ccf)
        {

        }

        public void Analyze(ProgressFormViewModel progressViewModel, bool newDoc = false)
        {
            var zalsatiaAPI = ZalsatiaAPI.Instance;
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            try
            {
                //remove any psych or qic bookmarks in case test data was "scrubbed", but CITRUS_HAS_RUN_CCF remains
                if (newDoc)
                {
                    // For a new document, leftover psych and quote-confirmed bookmarks are cleared
                    // first, so stale markers do not survive when the has-run variable remains.
                    WordHelpers.clear_psych_bookmarks(oDoc, newDoc);
                    WordHelpers.clear_quote_is_confirmed_bookmarks(oDoc, false);
                }

                var wc = new WordControl(oDoc);
                // The has-run variable is added only when WordControl reports it absent.
                if (!wc.hasRunCCF())
                    oDoc.Variables.Add("CITRUS_HAS_RUN_CCF");

                // convert word document into a DE object
                _ccf.WDoc = new WordAbstractDoc(oDoc, zalsatiaAPI);

                //let's see if we have a "selection", if so let's get the bookmarks (ranges) in it as we need to remember if we are on one
                Range selectedRange = null;
                // Only an insertion point or a normal selection is remembered; other selection
                // types leave selectedRange null. Duplicate gives a separate Range that does not
                // follow later selection changes.
                if (oDoc.Application.Selection.Type == WdSelectionType.wdSelectionIP ||
                    oDoc.Application.Selection.Type == WdSelectionType.wdSelectionNormal)
                    selectedRange = oDoc.Application.Selection.Range.Duplicate;

                // A missing progress view model ends the run here, before any extraction or
                // markup.
                if (progressViewModel == null || progressViewModel.CancelToken.IsCancellationRequested) return;

                OfficeAppType appType = OfficeAppType.Unknown;
                if (OfficeWindowManager.Current.AddIn != null)
                {
                    if (OfficeWindowManager.Current.AddIn.AppType.Equals(OfficeAppType.Excel))
                        appType = OfficeAppType.Excel;
                }
                _ccf.WDoc.extractSegmentedText(null, newDoc, progressViewModel.CancelToken, "OneTouchCCF", appType);
                if (progressViewModel.CancelToken.IsCancellationRequested) return;

                // This runs before Process replaces _ccf.Cites, so the found-by, pattern and tab
                // name copied onto named ranges come from the cite list already held, if any.
                setAbstractDocFlags(newDoc);

                // call citationManager to find citations
                CCFManager ccfManager = new CCFManager(currentMethod);
                _ccf.Cites = ccfManager.Process(_ccf.WDoc.ADoc, progressViewModel);
                // With no cites found, the run ends, skipping markup and selection restore.
                if (_ccf.Cites.Count < 1) return;
                if (progressViewModel.CancelToken.IsCancellationRequested) return;

                markupDtCites(_ccf.Cites, progressViewModel, true);

                //save which cite we have selected in Word
                if (selectedRange != null)
                {
                    if (selectedRange.Bookmarks.Count > 0)
                    {
                        // Each bookmark overwrites the selection, so the last one in the range
                        // decides; a bookmark with no matching cite sets it to null.
                        foreach (Bookmark bm in selectedRange.Bookmarks)
                            _ccf.SelectedCitation = _ccf.Cites.Find(head => head.name.Equals(bm.Name));
                    }
                }
            }
            catch (TelbenoAuthenticationException)
            {
                // LogException, if any, will be handled within origin
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException jsEx)
            {
                // Job submission errors pass up without being logged here.
                throw jsEx;
            }
            catch (Exception e)
            {
                MinerexClientLoggingManager.Instance.LogException(currentMethod, e);
                throw;
            }
        }

        /// <summary>
        /// Copies cite metadata to named ranges with the same name, then writes request flags into
        /// the abstract doc's variables. A cancel during the cite loop returns before any flags are
        /// written.
        /// </summary>
        private void setAbstractDocFlags(bool newDoc, CancellationToken cancelToken = default(CancellationToken))
        {
            if (_ccf.Cites != null)
            {
                foreach (DocToolsCite cite in _ccf.Cites)
                {
                    // Abort possible
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }
                    //To populate Found By for legal citations which was not being populated for regular parsing

                    NamedRange source = _ccf.WDoc.ADoc.namedRanges.FirstOrDefault(a => a.Name.Equals(cite.name));
                    if (source != null)
                    {
                        source.foundBy = cite.foundBy;
                        source.pattern = cite.pattern;
                        source.tabName = cite.shortText;
                    }
                }
            }
            //this flag tells Minerex not to return (current) graphic representaion of DocToolsCite kernel (handled by GetRefersToNode in DocToolsCite class in the past)
            _ccf.WDoc.ADoc.variables["modification_serialize_changed"] = "";
            _ccf.WDoc.ADoc.variables["modification_get_refers_to"] = "";
            _ccf.WDoc.ADoc.variables["modification_client_version"] = "ZALSATIA 4.2";

            // Italics are requested unless the underline modification is present.
            if (_ccf.WDoc.modifications.ContainsKey("use_underline"))
                _ccf.WDoc.ADoc.variables["modification_use_underline"] = "";
            else
                _ccf.WDoc.ADoc.variables["modification_use_italics"] = "";

            if (_ccf.WDoc.modifications.ContainsKey("no_id_cites"))
                _ccf.WDoc.ADoc.variables["modification_no_id_cites"] = "";

            if (_ccf.WDoc.modifications.ContainsKey("use_bold"))
                _ccf.WDoc.ADoc.variables["modification_use_bold"] = "";

            if (VBAMacros.recordOn)
                _ccf.WDoc.ADoc.variables["modification_record"] = "1";

            if (newDoc)
                _ccf.WDoc.ADoc.variables["modification_new_doc"] = "";
        }
    }
}
