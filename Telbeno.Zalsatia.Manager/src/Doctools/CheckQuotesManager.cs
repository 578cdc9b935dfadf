/*
 * Sends a list of quotations to the quote-checking service on a background task and returns the
 * list the service sends back. It also offers the same citation lookup through a
 * MinerexServiceClient. ExecuteCheckQuotes returns an empty list on early cancellation and null
 * when the task faults with an ordinary error; authentication and job-submission failures are
 * rethrown.
 */
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Minerex.AbstractDocLibrary;
using System.Net;
using Minerex.Common;
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 'method name'

namespace Telbeno.ZALSATIA.Manager.Doctools
{
    public class CheckQuotesManager
    {

		
        public List<Quotation> ExecuteCheckQuotes(List<Quotation> qList, ProgressFormViewModel progressScreen)
        {
            
            try
            {

                var retQuotationList = new List<Quotation>();
                // The task sends this XML, so changes to qList after this point do not reach the
                // service.
                var request = CommonFunctions.DataContractSerialize(typeof(List<Quotation>), qList);
                CancellationToken cancelToken;
                
                
                // Without a progress screen the default token is used; it never cancels, so the
                // early return applies only when a screen exists.
                cancelToken = (progressScreen != null) ? progressScreen.CancelToken : default(CancellationToken);
                if (progressScreen != null && cancelToken.IsCancellationRequested) return retQuotationList;
                // The token goes to StartNew only, not to CallServer, so it can stop the task from
                // starting but cannot interrupt a running call.
                var executeExecuteEDRNValidationTask = Task.Factory.StartNew(() =>
                {
                    var client = new CQServiceClient();
                    return client.CallServer(request, progressScreen);
                }, cancelToken);

                if (progressScreen != null)
                {
                    progressScreen.UpdateProgress(0, "ValidatingQuotes");
                    System.Windows.Forms.Application.DoEvents();                    
                }
                CommonFunctions.WaitWithPumping(executeExecuteEDRNValidationTask);
                // Only a task that ran to completion supplies a result. A canceled task matches
                // neither branch, so the method returns the empty list.
                if (executeExecuteEDRNValidationTask.Status == TaskStatus.RanToCompletion)
                {

                    retQuotationList = executeExecuteEDRNValidationTask.Result;

                }
                else if (executeExecuteEDRNValidationTask.IsFaulted)
                {
                    // Authentication and job-submission failures are thrown on. Anything else is
                    // traced and marked handled, so Handle returns normally and the method gives
                    // null.
                    executeExecuteEDRNValidationTask.Exception.Handle(exc =>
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
			
				// Set only on the completed and canceled paths; a faulted task or a thrown
				// exception leaves ServiceEnd unchanged.
				PerformanceTimer.ServiceEnd = DateTime.Now;
                return retQuotationList;

            }
            catch (WebException exWeb)
            {
                AddInTrace.WriteException(exWeb);
                return null;
            }

        }

        /// <summary>
        /// Processes the citations of the document
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="operation"></param>
        /// <param name="progressViewModel"></param>
        /// <param name="minerexServiceObj"></param>
        /// <returns>List of Minerex Cites</returns>
        public List<DocToolsCite> FindCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel, MinerexServiceClient minerexServiceObj)
        {
            var returnResult = new List<DocToolsCite>();

            try
            {
                returnResult = minerexServiceObj.ProcessCitations(pDoc, operation, progressViewModel);
                // The stage shown afterwards is ProcessingCites. A null progressViewModel fails
                // here, and the general catch then turns the result into null.
                progressViewModel.UpdateProgress(0, "ProcessingCites");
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
