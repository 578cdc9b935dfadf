/*
 * Runs citation analysis over a supplied list of parent cites rather than the whole document.
 * AnalyzeParentTree wraps the Word document in a new WordAbstractDoc on the shared CheckCiteFormat
 * and feeds the parent cites' text into it. It then builds a variable dictionary from the document
 * and the abstract doc's modifications, and asks CCFManager for parent and child cites. The result
 * is marked up in Word. For the RevertToCitation operation, ignore bookmarks in the current
 * selection are first removed from both the cite list and the document.
 */
using Minerex.AbstractDocLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Client;
using Telbeno.ZALSATIA.Manager;
using Telbeno.ZALSATIA.Manager.Doctools;
using System.Reflection;
using Telbeno.Zalsatia.Common;

namespace Minerex.ClientFunctionality
{
    public partial class AnalyzeParentTreeAction : BaseAnalyzeAction
    {
        public AnalyzeParentTreeAction(CheckCiteFormat ccf)
            : base(ccf)
        {

        }

        public void AnalyzeParentTree(List<DocToolsCite> parentTree, string operation, ProgressFormViewModel progressViewModel)
        {
            var zalsatiaAPI = ZalsatiaAPI.Instance;
            try
            {
                // This must run before SetVariables, which reads modifications from this new
                // abstract doc.
                _ccf.WDoc = new WordAbstractDoc(oDoc, zalsatiaAPI);

                // Only Excel is distinguished; any other host, or no add-in, leaves Unknown.
                OfficeAppType appType = OfficeAppType.Unknown;
                if (OfficeWindowManager.Current.AddIn != null)
                {
                    if (OfficeWindowManager.Current.AddIn.AppType.Equals(OfficeAppType.Excel))
                        appType = OfficeAppType.Excel;
                }
                AddTextSegments(parentTree, _ccf.WDoc, progressViewModel.CancelToken, operation, appType);

                SerializableDictionary<string, string> variables = SetVariables(oDoc);

                //call citationManager to find citations
                List<DocToolsCite> listOfDTCites = new CCFManager(MethodBase.GetCurrentMethod())
                    .GetParentChildCites(parentTree, variables, operation, progressViewModel);

                // Cancellation is checked only after the manager call returns, so a cancelled run
                // skips the bookmark cleanup and the markup.
                if (progressViewModel!=null)
                if (progressViewModel.CancelToken.IsCancellationRequested) return;

                if (operation.Equals("RevertToCitation"))
                {
                    // ToList takes a snapshot of the bookmarks, so deleting them inside the loop
                    // does not alter the collection being enumerated.
                    foreach (Bookmark bm in oDoc.Application.Selection.Range.Bookmarks.Cast<Bookmark>().ToList())
                    {

                        if (bm.Name.Contains("CITRUS_IGNORE_BOOKMARK"))
                        {
                            var cite = _ccf.Cites.Find(x => x.name == bm.Name);
                            if (cite != null)
                                _ccf.Cites.Remove(cite);
                            WordHelpers.DeleteMarkIfExists(oDoc, bm.Name);
                        }
                    }
                }

                markupDtCites(listOfDTCites, progressViewModel);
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
                // Any other failure is logged, then rethrown with its original stack.
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), e);
                throw;
            }
        }

        private SerializableDictionary<string, string> SetVariables(Document document)
        {
            var variables = new SerializableDictionary<string, string>();

            //pull variables from Word and place into Abstract Doc
            foreach (Variable variable in document.Variables)
            {
                System.Windows.Forms.Application.DoEvents();

                // Only the jurisdiction variable is copied from the document; other names are
                // skipped.
                if (variable.Name.Equals("_CITRUS_JURISDICTION"))
                    variables[variable.Name] = variable.Value;
                // A new GUID is written on every pass, so the last one stands; a document with no
                // variables gets no GUID key.
                variables["CITRUS_DOC_GUID"] = Guid.NewGuid().ToString();
            }

            //this flag tells Minerex not to return (current) graphic representaion of DocToolsCite kernel (handled by GetRefersToNode in DocToolsCite class)
            variables["modification_serialize_changed"] = "";
            variables["modification_get_refers_to"] = "";
            variables["modification_client_version"] = "ZALSATIA 4.2";

            // Italics are the default emphasis; underline replaces it only when the abstract doc
            // lists that modification.
            if (_ccf.WDoc.modifications.ContainsKey("use_underline"))
                variables["modification_use_underline"] = "";
            else
                variables["modification_use_italics"] = "";

            if (_ccf.WDoc.modifications.ContainsKey("no_id_cites"))
                variables["modification_no_id_cites"] = "";

            if (_ccf.WDoc.modifications.ContainsKey("use_bold"))
                variables["modification_use_bold"] = "";

            if (VBAMacros.recordOn)
                variables["modification_record"] = "1";

            return variables;
        }
    }
}
