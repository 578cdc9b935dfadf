/*
 * Sends documents and citation trees to remote services on a background task and returns the cites
 * those services find. Process serializes the whole document for the CCF service.
 * GetParentChildCites packs a cite list and variables into a parent-tree request and hands it to
 * GetParentTreeCites. FindCitations delegates to a MinerexServiceClient passed in. Calls tag their
 * requests as coming from the VSTO client, pump UI events while waiting, and report stages through
 * the progress model; authentication and job-submission failures are thrown back to the caller,
 * while a WebException caught directly is traced and turns into an empty list or null.
 */
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Common;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Minerex.AbstractDocLibrary;
using System.Net;
using System.Reflection;

namespace Telbeno.ZALSATIA.Manager.Doctools
{
    public class CCFManager
    {
        private string _citationsAndEntities;

        /// <summary>
        /// Set by the constructor and passed to the client logger only when Process meets an
        /// exception outside its specific catches.
        /// </summary>
        protected MethodBase TheMethod;

        public string CitationsAndEntites
        {
            get
            {
                return _citationsAndEntities;
            }
            set
            {
                _citationsAndEntities = value;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theMethod"></param>
        public CCFManager(MethodBase theMethod)
        {
            TheMethod = theMethod;
        }

        /// <summary>
        /// Process the document to find the citations, Entities and their Adornments
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="progressViewModel"></param>
        /// <returns></returns>
        public List<DocToolsCite> Process(AbstractDoc pDoc, ProgressFormViewModel progressViewModel)
        {
            CancellationToken cancelToken;
            var returnResult = new List<DocToolsCite>();

            // Set before serializing so the client tag travels inside the request; any
            // instrumentation the caller put on pDoc is replaced.
            pDoc.Instrumentationdata = new InstrumentationDataRequest() { ClientUsed = "VSTO Client" };
            // The task sends this XML snapshot, so later changes to pDoc are not seen. A null
            // progress model is rejected only after this step.
            var request = CommonFunctions.DataContractSerialize(typeof(AbstractDoc), pDoc);

            if (progressViewModel == null)
            {
                throw new ArgumentNullException("worker");
            }

            // A cancellation already requested returns the empty list without contacting the
            // service or starting the timer.
            if (progressViewModel.CancelToken.IsCancellationRequested)
            {
                return returnResult;
            }

            progressViewModel.UpdateProgress(0, "ProcessingDoc");
            System.Windows.Forms.Application.DoEvents();

            // ServiceStart here and ServiceEnd in the finally block bracket the whole service
            // round trip, failed ones included.
            PerformanceTimer.ServiceStart = DateTime.Now;

            try
            {
                // The same token goes to the client and to StartNew, so a cancel requested before
                // the task starts leaves it canceled without running.
                cancelToken = ((progressViewModel != null) ? progressViewModel.CancelToken : default(CancellationToken));
                var executeCCFProcessTask = Task.Factory.StartNew(() =>
                {
                    var client = new CCFServiceClient();
                    return client.CallServer(request, progressViewModel, cancelToken);
                }, cancelToken);

                CommonFunctions.WaitWithPumping(executeCCFProcessTask);
                // IsCompleted is also true for a faulted or canceled task; reading Result then
                // throws an AggregateException, handled below.
                if (executeCCFProcessTask.IsCompleted)
                {
                    var result = executeCCFProcessTask.Result;
                    returnResult = result;
                }
            }
            catch (JobSubmissionServerException)
            {
                // The caught instance is replaced by one labelled "OneTouchCCF" and is not passed
                // on.
                throw new JobSubmissionServerException("OneTouchCCF");
            }            
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException ae)
            {
                // Handle checks each inner exception. An authentication failure becomes a fresh
                // TelbenoAuthenticationException and a job-submission failure is rethrown as is;
                // both escape this catch block. Any other inner exception returns false, so Handle
                // throws a new AggregateException holding it. For example, a task canceled through
                // the token leaves a TaskCanceledException, which ends up in that new
                // AggregateException.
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

                return returnResult;
            }
            catch (WebException exweb)
            {
                // The caller receives the empty list, so an empty result can mean either no cites
                // or a failed call.
                AddInTrace.WriteException(exweb);
                return returnResult;
            }
            catch (Exception ex)
            {
                // Traced and logged with TheMethod, then rethrown.
                AddInTrace.WriteException(ex);                
                MinerexClientLoggingManager.Instance.LogException(TheMethod, ex);
                throw ex;
            }
            finally
            {
                // Runs on every exit from the try, rethrows included, so the progress text moves
                // to MarkingDoc and ServiceEnd is set once the call was attempted.
                progressViewModel.UpdateProgress(0, "MarkingDoc");
                System.Windows.Forms.Application.DoEvents();
                PerformanceTimer.ServiceEnd = DateTime.Now;
            }
            return returnResult;
        }
        
        /// <summary>
        /// get parent child cites
        /// </summary>
        /// <param name="dtCites"></param>
        /// <param name="variables"></param>
        /// <param name="operation"></param>
        /// <param name="progressViewModel"></param>
        public List<DocToolsCite> GetParentChildCites(List<DocToolsCite> dtCites, dynamic variables, string operation, ProgressFormViewModel progressViewModel)
        {
            // Stays empty on cancellation or a blank operation; web or other failures return null
            // instead.
            var returnResult = new List<DocToolsCite>();

            if (progressViewModel == null)
            {
                throw new ArgumentNullException("worker");
            }

            if (progressViewModel.CancelToken.IsCancellationRequested)
            {
                return returnResult;
            }

            try
            {
                // The dynamic variables are cast at run time. A value that is not a
                // SerializableDictionary<string, string> fails here, and the general catch then
                // returns null.
                var parentTree = new ParentTreeRequest() { Operation = operation, parentTree = dtCites, Variables = (SerializableDictionary<string, string>)variables };
                // GetParentTreeCites writes ClientUsed without a null check, so the
                // instrumentation object must exist before the request goes there.
                if (parentTree.Instrumentationdata == null)
                    parentTree.Instrumentationdata = new InstrumentationDataRequest();
                parentTree.Instrumentationdata.ClientUsed = "VSTO Client";

                // A null or whitespace operation skips the switch and returns the empty list
                // without calling the service.
                if (!string.IsNullOrWhiteSpace(operation))
                {
                    switch (operation)
                    {
                        case "NotACitation": 
                        case "RevertToCitation":
                            returnResult = this.GetParentTreeCites(parentTree, progressViewModel);
                            if (progressViewModel != null)
                            {
                                progressViewModel.UpdateProgress(0, "MarkingDoc");
                            }
                            System.Windows.Forms.Application.DoEvents();
                            break;                        
                        default:
                            // Any other operation, for example "Merge", throws inside the try; the
                            // general catch traces it and the method returns null.
                            throw new ArgumentNullException("operation");
                    }
                }
            }            
            catch (JobSubmissionServerException)
            {
                // Rethrown labelled with the operation that was requested.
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

        /// <summary>
        /// Serializes the prepared request, runs CallGetParentTreeCites on a background task while
        /// pumping UI events, and returns its list; Instrumentationdata must already be non-null.
        /// </summary>
        private List<DocToolsCite> GetParentTreeCites(ParentTreeRequest parentTree, ProgressFormViewModel progressScreen)
        {
            CancellationToken cancelToken;
            var returnResult = new List<DocToolsCite>();

            parentTree.Instrumentationdata.ClientUsed = "VSTO Client";
            var request = CommonFunctions.DataContractSerialize(typeof(ParentTreeRequest), parentTree);

            if (progressScreen != null)
            {
                progressScreen.UpdateProgress(0, "ProcessingDoc");
                progressScreen.IsCancelEnabled = true;
                System.Windows.Forms.Application.DoEvents();
            }

            try
            {
                // Without a progress screen the default token is used, which can never be
                // cancelled.
                cancelToken = ((progressScreen != null) ? progressScreen.CancelToken : default(CancellationToken));
                var executeGetParentTreeTask = Task.Factory.StartNew(() => 
                { 
                    var client = new CCFServiceClient();
                    return client.CallGetParentTreeCites(request, progressScreen, cancelToken); 
                }, cancelToken);

                CommonFunctions.WaitWithPumping(executeGetParentTreeTask);
                // A faulted or canceled task also counts as completed; Result then throws an
                // AggregateException, handled below.
                if (executeGetParentTreeTask.IsCompleted)
                    returnResult = executeGetParentTreeTask.Result;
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
            catch (Exception)
            {
                // Rethrows with the original stack, so the catches in GetParentChildCites decide
                // the outcome.
                throw;
            }

            return returnResult;
        }

        /// <summary>
        /// Processes the results from the CCF web service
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
