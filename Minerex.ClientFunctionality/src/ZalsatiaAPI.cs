/*
 * Provides one process-wide ZalsatiaAPI object, created lazily on first access to Instance, whose
 * methods keep the Office ribbon and per-window state in step with a document.
 * SetDocumentCiteFormat moves the cite-format checkmark from the previous format's button to the
 * new one. UndoAnalysis clears the analysis results, labels and toggles of the document's window
 * while keeping the user's selection. IsBackgroundToggledOn reads one window flag. Each method
 * finds the window through OfficeWindowManager.Current from the document's active window, and no
 * exception leaves any of them: failures are written to AddInTrace and the method returns.
 */
using System;
using Telbeno.Zalsatia.Common;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Helper;

using System.Linq;
using Telbeno.Zalsatia.ClientProxy;
using System.Windows.Forms;

namespace Minerex.ClientFunctionality 
{
    // Singleton Class

    #region Singleton Lazy Instance

    public sealed class ZalsatiaAPI : IZalsatiaAPI
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, on the first read of
        /// Instance, even when several threads ask at the same time; the private constructor stops
        /// other code from making more.
        /// </summary>
        private static readonly Lazy<ZalsatiaAPI> _instance =
            new Lazy<ZalsatiaAPI>(() => { return new ZalsatiaAPI(); });

        private delegate void InstrumentDelegateLog(string functionality, string category, string moreInfo);

        public static ZalsatiaAPI Instance
        {
            get
            {
                return _instance.Value;
                
            }
        }

        #endregion

        #region Constructor & Destructors

        /// <summary>
        /// Constructor of class ZalsatiaAPI 
        /// </summary>
        private ZalsatiaAPI()
        {
        }



        #endregion

        #region Public Methods


        #region local _SetDocumentCiteFormat
        /// <summary>
        /// Called whenever CITATION FORMAT is changed
        /// </summary>
        /// <param name="newciteFormat"></param>
        public void SetDocumentCiteFormat(String newciteFormat, _Document documentHandle)
        {
            try
            {
                IOfficeWindow currentWindow = null;
                // Each missing piece (the document, an office window for its active window, the
                // ribbon) is traced as an error and ends the call with nothing changed.
                if (documentHandle == null)
                {
                    AddInTrace.WriteError("ZalsatiaAPI::SetDocumentCiteFormat - Document handle is null.");
                    return;
                }
                AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - Document name - " + documentHandle.Name);

                currentWindow = OfficeWindowManager.Current.HaveOfficeWindow(documentHandle.ActiveWindow);
                if (currentWindow == null)
                {
                    AddInTrace.WriteError("ZalsatiaAPI::SetDocumentCiteFormat - Office window is null. No active window.");
                    return;
                }
                if (OfficeWindowManager.Current.Ribbon == null)
                {
                    AddInTrace.WriteError("ZalsatiaAPI::SetDocumentCiteFormat - Ribbon is null.");
                    return;
                }

                // Remove check mark on citation format for previous menu button
                CitationFormat previousCitationFormat = CitationFormat.GetCitationFormat(currentWindow.PreviousCitationFormat);
                CitationFormat currentCitationFormat = CitationFormat.GetCitationFormat(newciteFormat);

                // When the previous format is not recognised, nothing is unchecked, but the new
                // format is still stored and checked.
                if (previousCitationFormat != null)
                {
                    // Example: if the window's previous format string and the new one resolve to
                    // equal formats, CompareTo gives 0, and the call returns before touching the
                    // window fields or the ribbon.
                    if (previousCitationFormat.CompareTo(currentCitationFormat) == 0)
                    {
                        AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - Previous and current citation formats are the same. Ribbon not updated.");
                        return;
                    }

                    AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - Removing checkmark from cite format menu button " + previousCitationFormat.Id);
                    // Invalidating a control makes the ribbon query its callbacks again, which is
                    // how the old button loses its checkmark.
                    OfficeWindowManager.Current.Ribbon.Invalidate(previousCitationFormat.Id);
                }
                else
                {
                    AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - Previous citation format is null.");
                }

                // Both fields get the new string, so the next call compares against this format
                // and unchecks this format's button.
                currentWindow.PreviousCitationFormat = currentWindow.CurrentCitationFormat = newciteFormat;

                // Formats without an Id still become the window's format but get no checkmark,
                // since there is no button to refresh.
                if (currentCitationFormat != null && currentCitationFormat.HasId)
                {
                    AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - Putting checkmark against " + currentCitationFormat.Id);
                    OfficeWindowManager.Current.Ribbon.Invalidate(currentCitationFormat.Id);
                }
                else
                {
                    AddInTrace.WriteInfo("ZalsatiaAPI::SetDocumentCiteFormat - No checkmark added since current citation format is either invalid or null.");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
        #region Undo Analysis
        /// <summary>
        /// This function is used to exit the Citation Core mode  of minerex . Generally used
        /// when the document (as we have received ) does not have valid ZALSATIA cites . 
        /// </summary>
        /// <param name="document">word document being edited</param>
        public void UndoAnalysis(_Document document)
        {
            try
            {
                // This exception is thrown inside the try, so, like every other failure here, it
                // is only traced, and the caller sees no exception.
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }
                Telbeno.Zalsatia.Common.IView view = null;
                Telbeno.Zalsatia.Common.IOfficeWindow window = null;
                Microsoft.Office.Interop.Word.Range selectionRange = null;

                // The selection's range is saved before the undo calls and applied again
                // afterwards, so the user's selection keeps the same start and end.
                if (document.Application.Selection != null)
                {
                    selectionRange = document.Application.Selection.Range;
                }


                window = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow, true);


                if (window != null)
                {
                    // The wait cursor stays on through the notifier undos and label resets, and it
                    // is switched back only after the selection is restored below.
                    window.ShowWaitCursor();
                    view = window as IView;
                    // The four undos clear the analysis, cited-case, Shepard and entity results,
                    // and the button labels are then set back to their default captions.
                    view.Notifier.UndoAnalyze();
                    view.Notifier.UndoShowCitedCases();
                    view.Notifier.UndoShepardize();
                    view.Notifier.UndoAnalyzeEntities();
                    window.AnalyzeButtonLabel = "Analyse";
                    window.CasesandLegislationButtonLabel = "Cases and Legislation";
                    window.GetCitedDocButtonLabel = "Get Cited Docs";
                    // SMA 2021 - Rolling Changes 1 - 7 OSCOLA Library Background Button
                    if (window.IsBackgroundClicked == true)
                    {
                        // Clearing the background flag also invalidates btnAnalyze, so that button
                        // is redrawn from the new state.
                        window.IsBackgroundClicked = false;
                        OfficeWindowManager.Current.Ribbon.Invalidate("btnAnalyze");
                    }
                    // SMA 22.1 - New Check for the Shep enabling/ Disabling.
                    if (window.IsShepardPressed == true)
                    {
                         // This flag is reset without invalidating any ribbon control.
                         window.IsShepardPressed = false;                        
                    }

                    // SMA 2022 - Rolling changes 3 - 0 OSCOLA Library ShepLinks/Hyperlink buttons getting disabled
                    // This issue arise because of tracking the multiple steps in the workflow and each function is toggling 
                    // the state of these booleans, so in the end we get the wrong state.
                    if (window.IsPermanentHyperlinkPressed == true)
                    {
                        // Each link toggle is reset, and only its own button is invalidated, so a
                        // button is redrawn only when its flag was actually set.
                        window.IsPermanentHyperlinkPressed = false;
                        OfficeWindowManager.Current.Ribbon.Invalidate("btnPermanentHyperlink");
                    }
                    if (window.IsPermanentShepLinkPressed == true)
                    {
                        window.IsPermanentShepLinkPressed = false;
                        OfficeWindowManager.Current.Ribbon.Invalidate("btnShepPermanentHyperlink");
                    }
                    // SMA 2022 end
                }
               
                if (selectionRange != null)
                {
                   document.Application.Selection.SetRange(selectionRange.Start, selectionRange.End);
                }

                if (window != null)
                {
                    window.ShowNormalCursor();
                }
              
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
        /// <summary>
        /// Public method to get the current state of Background Button
        /// </summary>
        /// <param name="document"> name of Document </param>
        /// <returns></returns>
        public bool IsBackgroundToggledOn(_Document document)
        {
            // The result is false when the document is null, when no window is found for its
            // active window, or when the lookup throws; otherwise it is the window's
            // IsBackgroundClicked flag.
            bool isBackgroundToggledOn = false;
            if (document == null)
            {
                return false;
            }
            try
            {
                IOfficeWindow window = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow, true);
                if (window != null)
                {
                    isBackgroundToggledOn = window.IsBackgroundClicked;
                }
            }
           catch(Exception)
            {
                // The exception itself is not traced, only a fixed message, and the caller gets
                // false.
                AddInTrace.WriteError("Exception occured while extracting IsBackgroundClicked");
                return false;
            }
            return isBackgroundToggledOn;
        }

        #endregion


    }

}
