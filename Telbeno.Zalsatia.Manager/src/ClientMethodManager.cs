/*
 * Wraps calls from the add-in to the Minerex service and to the cite-analysis managers, tracing
 * each one under the name of the method that created the wrapper. A caller builds one instance
 * with its own MethodBase, makes one or more Call... requests, then calls LogMethodExit when it
 * finishes. CallMinerexManagerProcessDoc sends document XML and turns any failure into a null
 * result. CallMinerexManagerGetDocumentCites chooses a manager class by operation name and returns
 * that manager's cites. CallGetCitePreferences reads the current citation-format preference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.ZALSATIA.Manager.Doctools;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using System.Windows;


namespace Telbeno.Zalsatia.Manager
{
    public partial class ClientMethodManager
    {
        private const string MinerexManagerProcessDoc = "MinerexManager.ProcessDoc";
        private const string MinerexManagerGetDocumentCites = "MinerexManger.GetDocumentCites";
        private const string MinerexManagerCheckQuotes = "MinerexManager.CheckQuotes";

        /// <summary>
        /// The caller's MethodBase; every trace line this class writes is built from its declaring
        /// type and name.
        /// </summary>
        protected MethodBase TheMethod;
        private IZalsatiaAPI _zalsatiaAPI;

        public ClientMethodManager(MethodBase theMethod, IZalsatiaAPI zalsatiaApi)
        {
            TheMethod = theMethod;
            _zalsatiaAPI = zalsatiaApi;
            // TrimStart('.') drops the leading dot of special member names, so a constructor
            // traces as "CitrusHandlers.ctor" rather than "CitrusHandlers..ctor". The entry line
            // written here has the same text as the exit line.
            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }

        public void LogMethodExit()
        {
            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }

        /// <summary>
        /// Calls Telbeno.Zalsatia.ClientProxy.MinerexServiceClient to process the doc.
        /// </summary>
        /// <param name="aDocXml"></param>
        /// <returns></returns>
        public string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                LogPartnerMethodCall(MinerexManagerProcessDoc);
                // A new service client is created for each call, and whatever string the service
                // returns for the XML is passed straight back.
                return (new MinerexServiceClient().ExecuteProcessDoc(aDocXml));
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                // Any exception is traced and swallowed, so callers get null instead of an
                // exception and must check for null before using the result.
                return (null);
            }
            finally
            {
                LogPartnerMethodReturn();
            }
        }

        /// <summary>
        /// Main cite analysis routine.
        /// </summary>
        /// <param name="aDoc">Document to be analyzed</param>
        /// <param name="operation">What sort of operation the Minerex should perform on the doc</param>
        /// <param name="progressViewModel">Our way to track actions on the pop up</param>
        /// <returns>List of Minerex.AbstractDocLibrary.DocToolsCite's</returns>
        /// <exception cref="ArgumentNullException">When we expect that a member is not null</exception>
        /// <exception cref="CitrusException">A custom exception that is raised in the buried functions</exception>
        /// <exception cref="Exception">General exception that is thrown when name checking time out is occurred</exception>
        /// <exception cref="TelbenoAuthenticationException">Exception for BRALATRA issues</exception>
        /// <exception cref="SocketException">Exception for connection issues</exception>
        public List<DocToolsCite> CallMinerexManagerGetDocumentCites(AbstractDoc aDoc, string operation,
            ProgressFormViewModel progressViewModel)
        {
            List<DocToolsCite> citeList = null;
            try
            {
                LogPartnerMethodCall(MinerexManagerGetDocumentCites);
                MinerexManager manager = new MinerexManager();

                // Tags the request as coming from this client. This runs before the argument
                // checks, so aDoc is changed even when the call then throws.
                var instrumentationData = new InstrumentationDataRequest();
                instrumentationData.ClientUsed = "VSTO Client";
                aDoc.Instrumentationdata = instrumentationData;

                List<DocToolsCite> result = new List<DocToolsCite>();
                if (progressViewModel == null)
                {
                    // A null progress model is rejected because every manager below receives it;
                    // the exception reports the parameter name "worker".
                    throw new ArgumentNullException("worker");
                }

                if (progressViewModel.CancelToken.IsCancellationRequested)
                {
                    // If cancellation was already requested, the method returns an empty list
                    // rather than null and contacts no manager.
                    return result;
                }

                // One service client is shared with whichever manager is chosen below.
                var serviceClient = new MinerexServiceClient();

                // A null or whitespace operation skips the dispatch entirely, so in that case the
                // method returns null.
                if (!string.IsNullOrWhiteSpace(operation))
                {
                    // Matching ignores case, e.g. "Shepardize" and "SHEPARDIZE" both reach
                    // ShepardManager. Each manager still receives the operation string exactly as
                    // the caller passed it.
                    switch (operation.ToLower())
                    {
                        case "analyzecasesstatutesandregs":
                        case "analyzeforms":
                        case "background":
                        case "analyzeall":
                        case "analyzecompanies":
                        case "analyzeorganizations":
                        case "analyzeattorney":
                        case "analyzecitations":
                        case "analyzeclauses":
                        case "analyzedefinedterms":
                        case "analyzejudges":
                        case "analyzelawfirms":
                        case "analyzelawyers":
                        case "analyzelegalterms":
                        case "analyzelegislationtitles":
                        case "analyzeprecedents":
                            var analyzeManager=new AnalyzeManager();
                            citeList = analyzeManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "getciteddocs":
                            var gcdManager=new GCDManager();
                            citeList = gcdManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "appendciteddocs":
                            var appendCitedDocManager = new AppendCitedDocManager();
                            citeList = appendCitedDocManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "findcitations":
                        case "shepardize":
                            var shepardManager = new ShepardManager();
                            citeList = shepardManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "permanenthyperlink":
                        case "permanentsheplink":
                            var ltcManager = new LTCManager();
                            citeList = ltcManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "checkciteformat":
                        case "onetouchccf":
                            var ccfManager = new CCFManager(MethodInfo.GetCurrentMethod());
                            citeList = ccfManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "onetouchcq":
                            var checkQuotesManager = new CheckQuotesManager();
                            citeList = checkQuotesManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        case "onetouchtoa":
                            var toaManager = new TOAManager();
                            citeList = toaManager.FindCitations(aDoc, operation, progressViewModel, serviceClient);
                            break;
                        // Any operation name not listed above ends up here and raises
                        // ArgumentNullException naming "operation", even though the argument is
                        // not null.
                        default:
                            throw new ArgumentNullException("operation");
                    }

                }

                return citeList;
            }
            catch (TelbenoAuthenticationException ex)
            {
                // An authentication failure surfaces as a new exception of the same type, without
                // the original's details, and is not logged here.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                // Job submission errors pass through unlogged. All other exceptions are logged
                // against the caller's method and then rethrown.
                throw ex;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(TheMethod, ex);
                throw ex;
            }
            finally
            {
                // Runs on every exit path, including the early empty-list return and every
                // rethrow.
                LogPartnerMethodReturn();
            }
        }

        /// <summary>
        /// Retrieve the string for this user's cite preferences.
        /// </summary>
        /// <returns></returns>
        public string CallGetCitePreferences()
        {
            string retval = null;
            try
            {
                // Returns null when no citation format element is set; otherwise returns its
                // string form.
                if (Helper.Preferences.Current.CitationFormatElement != null)
                {
                    retval = Helper.Preferences.Current.CitationFormatElement.ToString();
                }

                return retval;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(TheMethod, ex);
                throw ex;
            }
            finally
            {
                LogPartnerMethodReturn();
            }
        }

        private void LogPartnerMethodCall(string methodCalled)
        {
            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }

        private void LogPartnerMethodReturn()
        {
            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }
    }
}
