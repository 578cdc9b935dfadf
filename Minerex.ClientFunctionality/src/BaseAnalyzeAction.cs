/*
 * Holds the CheckCiteFormat, its Word document and a helper built on that document, for subclasses
 * to use. markupDtCites turns off the selection handler and reads the document's comments once.
 * For each cite it parses kernel_data as XML, loads the root element into the document and runs
 * UpdateCite. After the loop it updates merged cites and the cite list, then turns the handler
 * back on. When a progress screen is given, progress is reported once per cite.
 */
using Minerex.ClientFunctionality;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Helper;

using Telbeno.Zalsatia.Helper.ViewModels;
using System;
using Range_=Microsoft.Office.Interop.Word.Range;
using Document_ = Microsoft.Office.Interop.Word.Document;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Client;
using System.Reflection;
using Minerex.AbstractDocLibrary;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.Logger;

namespace Minerex.ClientFunctionality
{
    public class BaseAnalyzeAction
    {
        /// <summary>
        /// All three fields are set once in the constructor; oDoc is ccf.ODoc as it was at that
        /// moment.
        /// </summary>
        protected CheckCiteFormat _ccf;
        protected Document_ oDoc;
        protected CheckCiteFormatHelpers ccfHelperMethods;

        public BaseAnalyzeAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
            oDoc = ccf.ODoc;
            ccfHelperMethods = new CheckCiteFormatHelpers(oDoc);
        }

        /// <summary>
        /// Each cite's kernel_data must be well-formed XML, or LoadXml throws and the selection
        /// handler stays disabled.
        /// </summary>
        public void markupDtCites(List<DocToolsCite> theCites, dynamic progressScreen = null, bool fireCiteUpdateEvent=true)
        {
            var zalsatiaAPI = ZalsatiaAPI.Instance;
            VBAMacros.DisableSelectionHandler();

            var clientManager = new ClientMethodManager(MethodBase.GetCurrentMethod(), zalsatiaAPI);

            ProgressUserState pus = new ProgressUserState();

            // i is the 1-based count shown as "n of total". The percentage starts at 1 and grows
            // by one share per cite: with 4 cites each share is 25, so the reported values are 26,
            // 51, 76 and 101.
            int i = 1;
            double percentComplete = 1.0;
            double oneCitePercentage = 0;
            // A null list re-enables the handler before returning.
            if (theCites == null) { VBAMacros.EnableSelectionHandler(); return; }
            // With an empty list the share stays 0 and the loop is skipped, but merged cites and
            // the cite list are still updated.
            if (theCites.Count > 0)
                    oneCitePercentage = (theCites.Count == 1) ? 100 : 100.0 / theCites.Count;

            //for performance, get/set comments only at this time
            WordControl.GetCommentsInDocument(oDoc);

            foreach (DocToolsCite theCite in theCites)
            {
                if (progressScreen != null)
                {
                    percentComplete = percentComplete + oneCitePercentage;
                    pus.UserState = string.Format("{0} ({1} of {2})", "MarkingDoc", i.ToString(), theCites.Count.ToString());
                    progressScreen.UpdateProgress(Convert.ToInt32(percentComplete), pus.UserState);
                    System.Windows.Forms.Application.DoEvents();
                }
                
                XmlDocument theCitationXML = new XmlDocument();
                theCitationXML.LoadXml(theCite.kernel_data);
                XmlNode theCitationXML_body = theCitationXML.DocumentElement;
                 WordControl.loadNodeData(oDoc, theCite, theCitationXML_body);

                //updating DT Cite
                UpdateCite ccfUpdateCite = new UpdateCite();
                // A new UpdateCite is made for every cite, but all of them share one
                // clientManager.
                ccfUpdateCite.Update(_ccf, theCite, clientManager);
                
                i++;
            }
            // Merged cites and the cite list are updated once, after every cite has been loaded
            // and updated.
            ccfHelperMethods.UpdateMergeCites(_ccf, theCites, progressScreen);
            ccfHelperMethods.UpdateCiteList(_ccf, fireCiteUpdateEvent);

            //WordControl problem for Word 2010
            VBAMacros.EnableSelectionHandler();

            return;
        }


        /// <summary>
        /// Only cites that are both managed and changed have their bookmark text replaced; all
        /// others are left as they are.
        /// </summary>
        private void updateManagedCitesText(List<DocToolsCite> theCites)
        {
            foreach (DocToolsCite theCite in theCites)
            {
                if (theCite.isManaged && theCite.changed)
                    ccfHelperMethods.ReplaceBookmarkText(theCite);
            }
            return;
        }
    }
}
