/*
 * Extracts the cites of a Word document. The constructor wraps the document in a WordAbstractDoc
 * tied to the shared ZalsatiaAPI instance. GetCiteList uses the adaptation, the operation name and
 * a user preference to decide whether to clear existing bookmarks and strip internal marks. It
 * then segments the text, optionally only a selected range, and passes the abstract document to
 * the manager, which returns the cites. A progress screen, when given, supplies the cancellation
 * token, and a cancellation skips the manager call, so the list comes back empty.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using Document = Microsoft.Office.Interop.Word.Document;
using Telbeno.Zalsatia.Client;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Logger;
using stdole;

using Telbeno.Zalsatia.Client.Instrumentation;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using BRALATRA.ZALSATIA.Shared.Contracts;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System.Threading;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public partial class FindDocumentCites
    {
        const string CallerIsOutlook = "Microsoft.Outlook";
        /// <summary>
        /// Used directly for the bookmark clearing in GetCiteList, while extraction works through
        /// the wrapped document.
        /// </summary>
        Document oDoc; // reference the ODOC since each function works different with this , we haveto detect what reference we have here ,reference to a client of CitationAPIs,     
       
        /// <summary>
        /// Keeps the document and builds the abstract document over it with the shared ZalsatiaAPI
        /// instance. Failures other than ArgumentException are logged before being rethrown.
        /// </summary>
        public FindDocumentCites(Document d)
        {
            // Entry is logged here and exit in the finally block, whether construction succeeds or
            // throws.
            MinerexClientMethodLogger log = new MinerexClientMethodLogger(System.Reflection.MethodBase.GetCurrentMethod());
            try
            {
                 oDoc = d;
                _zalsatiaApi = ZalsatiaAPI.Instance;
                wDoc = new WordAbstractDoc(d, _zalsatiaApi, null);
            }
            catch (ArgumentException exception)
            {
                throw exception;
            }
            catch (Exception exception)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), exception);
                throw exception;
            }
            finally
            {
                log.LogMethodExit();
            }
                              
        }


        /// <summary>
        /// Get the list of cites in the Document
        /// </summary>
        /// <returns></returns>
        public List<DocToolsCite> GetCiteList(string Operation, ProgressFormViewModel progressScreen = null, Range selectedRange = null)
        {
            ClientMethodManager clientMethod = new ClientMethodManager(MethodBase.GetCurrentMethod(), _zalsatiaApi);
            List<DocToolsCite> cs = new List<DocToolsCite>();
            try
            {
                // By default, internal marks are stripped and the psych and quote-confirmed
                // bookmarks are cleared before extraction; only the LtcOSP adaptation changes
                // these flags below.
                bool shouldStripInternalMarks = true;
                bool skipBookmarkCleanup = false;
                // if osp add in , do not stirp. we do not use any previous cite exists
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LtcOSP))
                {
                    if (!string.IsNullOrWhiteSpace(Operation))
                    {
                        // Example: under LtcOSP, an Operation of "PermanentHyperlink" matches
                        // case-insensitively, and with CreateLtcHyperlinksInToa on, both marks and
                        // bookmarks are kept; with the preference off, the default path runs.
                        if (Operation.Equals(MenuItems.permanenthyperlink.ToString(), StringComparison.OrdinalIgnoreCase) ||
                            Operation.Equals(MenuItems.permanentsheplink.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            if (Preferences.Current.CreateLtcHyperlinksInToa)
                            {
                                shouldStripInternalMarks = false;
                                skipBookmarkCleanup = true;
                            }
                        }
                    }
                }
                if (!skipBookmarkCleanup)
                {
                    // For appendciteddocs under LtcOSP, internal marks are kept, and the bookmark
                    // clearing is skipped too because it sits only in the else branch.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LtcOSP) &&
                        !string.IsNullOrEmpty(Operation) && Operation.Equals(MenuItems.appendciteddocs.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        shouldStripInternalMarks = false;
                    }
                    else
                    {
                        Telbeno.Zalsatia.Manager.WordHelpers.clear_psych_bookmarks(oDoc, false);
                        Telbeno.Zalsatia.Manager.WordHelpers.clear_quote_is_confirmed_bookmarks(oDoc, false);
                    }
                }
                // Outlook is chosen only when an add-in is present and reports Outlook; with no
                // add-in the value stays Word.
                OfficeAppType appType = OfficeAppType.Word;
                if (OfficeWindowManager.Current.AddIn != null)
                {
                    if (OfficeWindowManager.Current.AddIn.AppType.Equals(OfficeAppType.Outlook))
                    {
                        appType = OfficeAppType.Outlook;
                    }
                }
                // A default CancellationToken can never be cancelled, so without a progress screen
                // the extraction always runs to its end.
                CancellationToken cancelToken = new CancellationToken ();
                if(!(progressScreen is null))
                {
                    cancelToken = progressScreen.CancelToken;
                }
                (wDoc as WordAbstractDoc).extractSegmentedText(selectedRange, shouldStripInternalMarks, cancelToken , Operation, appType);
                // After a cancelled extraction the manager is not called, and the empty list
                // created above is returned.
                if (progressScreen is null || !progressScreen.CancelToken.IsCancellationRequested)
                {
                    cs = clientMethod.CallMinerexManagerGetDocumentCites(wDoc.ADoc, Operation, progressScreen);
                }
            }
            catch (TelbenoAuthenticationException)
            {
                // Authentication failures are rethrown as a new TelbenoAuthenticationException,
                // and job submission errors are rethrown as they are; neither is logged.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException je)
            {
                throw je;
            }
            catch (Exception exception)
            {
                // Any other exception is logged against this method before it is rethrown.
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), exception);
                throw exception;
            }
            finally
            {
                // Runs on every path, so each call logs its exit exactly once.
                clientMethod.LogMethodExit();
            }
          
            return cs;
        }
    }
    /*END CLASS FindDocumentCites: contains all the find functions of BF Cites.*/   
}
