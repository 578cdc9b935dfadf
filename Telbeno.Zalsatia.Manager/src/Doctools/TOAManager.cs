/*
 * Requests a table-of-authorities result for a document from the TOA service and returns the
 * service's answer as a string. GetTOACites stores the document text in a field. FindTOA then
 * builds an ErrdDtRequest that carries that text and the document, serializes it, and runs the
 * service call on a background task while pumping UI events. Authentication and job-submission
 * failures are thrown back to the caller; other failures are traced and give null. Early
 * cancellation gives an empty string. FindCitations offers the same citation lookup through a
 * MinerexServiceClient.
 */
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Common;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Minerex.AbstractDocLibrary;
using System.Net;

#pragma warning disable 1591

namespace Telbeno.ZALSATIA.Manager.Doctools
{
    public class TOAManager
    {
        /// <summary>
        /// Written by GetTOACites and read by FindTOA as the request's HTML text, so FindTOA sees
        /// whatever the latest GetTOACites call on this instance stored.
        /// </summary>
        private string _documentText;

        /// <summary>
        /// Gets the TOA citations
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="docText"></param>
        /// <param name="progressViewModel"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public string GetTOACites(AbstractDoc pDoc, string docText, ProgressFormViewModel progressViewModel, CancellationToken cancelToken)
        {
            _documentText = docText;
            // Replaces any instrumentation on pDoc; FindTOA puts pDoc inside its request, so this
            // tag goes along.
            pDoc.Instrumentationdata = new InstrumentationDataRequest() { ClientUsed = "VSTO Client" };
            string tableOfAuthCitations = string.Empty;

            if (progressViewModel == null)
            {
                throw new ArgumentNullException("worker");
            }

            // Cancellation here is read from the token argument, while FindTOA's service call uses
            // the progress model's own token; the two can differ.
            if (cancelToken.IsCancellationRequested)
            {
                return String.Empty;
            }

            try
            {
                tableOfAuthCitations = FindTOA(pDoc, progressViewModel);
            }
            
            catch (JobSubmissionServerException)
            {
                // The caught instance is replaced by one labelled "tableofauthorities" and is not
                // passed on.
                throw new JobSubmissionServerException("tableofauthorities");
            }            
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException ae)
            {
                // FindTOA's own Handle rethrows leftover inner exceptions as a new
                // AggregateException. Here they are traced and marked handled, so Handle returns
                // and the method gives null. For example, a canceled service task arrives as a
                // TaskCanceledException and yields null.
                ae.Handle(exc =>
                {
                    if (exc is TelbenoAuthenticationException)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    if (exc is JobSubmissionServerException)
                    {
                        throw exc;
                    }
                    AddInTrace.WriteException(exc);
                    return true;
                });
                return null;
            }
            catch (WebException exWeb)
            {
                AddInTrace.WriteException(exWeb);
                return null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
            return tableOfAuthCitations;
        }

        /// <summary>
        /// Builds the request from pDoc and the stored document text, sends it on a background task
        /// and returns the service's string; GetTOACites must have set the text first.
        /// </summary>
        private string FindTOA(AbstractDoc pDoc, ProgressFormViewModel progressScreen)
        {
            CancellationToken cancelToken;
            string retCitations = string.Empty;
            
            ErrdDtRequest errdDtObj = new ErrdDtRequest()
            { 
              JurisdictionId = "1", HtmlText = _documentText, Document = pDoc, Operation = "tableofauthorities", EntitySourceNames = "citation",
            };
            errdDtObj.Instrumentationdata.ClientUsed = "VSTO Client";

            // If any frame of the current stack trace contains "OutlookRibbon", the request gets
            // AppId "2"; otherwise it gets "1".
            if (!Environment.StackTrace.ToString().Contains("OutlookRibbon"))
            {
                errdDtObj.AppId = "1";
            }
            else
            {
                errdDtObj.AppId = "2";
            }

            // The helper's object replaces the instrumentation touched above, which is why the
            // client tag is written a second time.
            errdDtObj.Instrumentationdata = InstrumentationHelper.PrepareInstrumentationDataRequest();
            errdDtObj.Instrumentationdata.ClientUsed = "VSTO Client";

            string requestXml = CommonFunctions.DataContractSerialize(typeof(ErrdDtRequest), errdDtObj);      
      
            if (progressScreen != null)
            {
                progressScreen.UpdateProgress(0, "ProcessingDoc");
                progressScreen.IsCancelEnabled = true;
                System.Windows.Forms.Application.DoEvents();
            }

            try
            {
                // Without a progress screen the default token is used, and the call cannot be
                // cancelled.
                cancelToken = ((progressScreen != null) ? progressScreen.CancelToken : default(CancellationToken));
                var executeTOATask = Task.Factory.StartNew(() => 
                { 
                    var client = new TOAServiceClient();
                    return client.CallServer(requestXml, progressScreen, cancelToken); 
                }, cancelToken);

                CommonFunctions.WaitWithPumping(executeTOATask);
                // A faulted or canceled task also counts as completed; Result then throws an
                // AggregateException, handled below.
                if (executeTOATask.IsCompleted)
                {
                    var result = executeTOATask.Result;
                    retCitations = result;
                }
            }            
            catch (AggregateException ae)
            {
                // Authentication and job-submission failures escape to GetTOACites. Any other
                // inner exception returns false, so Handle throws a new AggregateException, which
                // GetTOACites traces.
                ae.Handle(exc =>
                {
                    if (exc is TelbenoAuthenticationException)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    if (exc is JobSubmissionServerException)
                    {
                        throw exc;
                    }
                    return false;
                });
            }
            catch (Exception)
            {
                throw;
            }
            
            // Reached only after a successful wait, so failed calls leave ServiceEnd unchanged.
            PerformanceTimer.ServiceEnd = DateTime.Now;
            return (retCitations);
        }

            /// <summary>
            /// Processes the results from the TOA web service
            /// </summary>
            /// <param name="pDoc"></param>
            /// <param name="operation"></param>
            /// <param name="progressViewModel"></param>
            /// <returns>List of Minerex Cites</returns>
            public List<DocToolsCite> FindCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel, MinerexServiceClient minerexServiceObj)
        {
            var returnResult = new List<DocToolsCite>();

            try
            {
                returnResult = minerexServiceObj.ProcessCitations(pDoc, operation, progressViewModel);
                // Reached only after the service returns. A null progressViewModel fails here, and
                // the general catch then makes the result null.
                progressViewModel.UpdateProgress(0, "MarkingDoc");
                System.Windows.Forms.Application.DoEvents();
            }                        
            catch (JobSubmissionServerException)
            {
                throw new JobSubmissionServerException(operation);
            }            
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException ae)
            {
                ae.Handle(exc =>
                {
                    if (exc is TelbenoAuthenticationException)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    if (exc is JobSubmissionServerException)
                    {
                        throw exc;
                    }
                    return false;
                });
            }
            catch (WebException exWeb)
            {
                AddInTrace.WriteException(exWeb);
                return null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }

            return returnResult;
        }
    }
}
