using System.Collections.Generic;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Manager;
using Word = Microsoft.Office.Interop.Word;
using Telbeno.ZALSATIA.Manager.Doctools;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Common;
using System.Reflection;
using System.Diagnostics;
using Telbeno.Zalsatia.Client;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Minerex.ClientFunctionality
{
    public class FocusedAnalyzeAction : BaseAnalyzeAction
    {
        public FocusedAnalyzeAction(CheckCiteFormat ccf)
            : base(ccf)
        {
        }
 
        /// <summary>
        /// Extracts the range, tags it with preferences and flags, processes its cites and marks
        /// them up unless cancelled.
        /// </summary>
        public void FocusedAnalyze(Word.Range range, bool fromStart = false, dynamic progressScreen = null, bool fireCiteUpdateEvent = true, List<string> parentList = null, bool isRevertToCite = false)
        {
            var zalsatiaAPI = ZalsatiaAPI.Instance;

            if (fromStart)
            {
                // Moving the start to 0 widens the range to cover everything from the document
                // start up to the range's existing end.
                range.Start = 0;
            }

            _ccf.WDoc = new WordAbstractDoc(oDoc, zalsatiaAPI, (UserPreferenceDataResponse)null);

            //Setting the area type as Preview Footnotes or Preview Endnotes when focus analyze action performs
            //For fix where we are not doing the refresh cite, the footnote/endnote ranges are not able to get appropriate preview footnote/preview endnote type when focus command runs.
            var currentAddInType = OfficeAppType.WORD;

            // The default is plain WORD; only the footnote preview add-in changes the area type
            // passed to extraction, so footnote and endnote ranges get their preview type.
            if ((OfficeWindowManager.Current.AddIn != null))
            {
                OfficeAppType currentAppType = OfficeWindowManager.Current.AddIn.AppType;
                if ((currentAppType.Equals(OfficeAppType.WORD_FOOTNOTE_PREVIEW)))
                {
                    currentAddInType = OfficeAppType.WORD_FOOTNOTE_PREVIEW;
                }
            }

            // A null progressScreen passes an empty cancellation token here; processing below
            // is still skipped when progressScreen is null.
            _ccf.WDoc.extractSegmentedText(range, false, progressScreen != null ? progressScreen.CancelToken : System.Threading.CancellationToken.None, null, currentAddInType, parentList);

            // These variables are reset on every run, so values from an earlier analysis are not
            // carried into this document.
            _ccf.WDoc.ADoc.variables["modification_serialize_changed"] = "";
            _ccf.WDoc.ADoc.variables["modification_get_refers_to"] = "";
            _ccf.WDoc.ADoc.variables["modification_client_version"] = "ZALSATIA 4.2";


            // A null preference element is passed through unchanged when no citation format is
            // set.
            _ccf.WDoc.addDocumentTagAsVariable(CallGetCitePreferences());
            // Added below code to pass this tag in case of Revert to cite
            if (isRevertToCite)
                _ccf.WDoc.ADoc.variables["isRevertToCite"] = "true";
            if (progressScreen != null)
                if (progressScreen.CancelToken.IsCancellationRequested == false)
                {
                    var cite_manager = new CCFManager(MethodBase.GetCurrentMethod());
                    List<DocToolsCite> dtCites = cite_manager.Process(_ccf.WDoc.ADoc, progressScreen);
                    // Cancellation is checked again after processing, so a cancel made while
                    // processing skips markup of the returned cites.
                    if (progressScreen.CancelToken.IsCancellationRequested == false)
                    {
                        markupDtCites(dtCites, null, fireCiteUpdateEvent);
                    }
                }
        }

        private string CallGetCitePreferences()
        {
            if (Preferences.Current.CitationFormatElement != null)
                return Preferences.Current.CitationFormatElement.ToString();
            else
                return null;
        }
    }
}
