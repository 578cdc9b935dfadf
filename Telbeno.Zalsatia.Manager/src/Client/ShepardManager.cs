using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Handles the interaction with the Background service, for doc-level citation/entity identification.
    /// </summary>
    public class ShepardManager :MinerexManager
    {
        /// <summary>
        /// Gets a list of all doc-level (background) citations for the specified document.
        /// This is the primary entry point for setting up the service call that will return the backend doc-level citations.
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        public List<DocToolsCite> FindCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel, MinerexServiceClient minerexServiceObj)
        {
            List<DocToolsCite> citations = new List<DocToolsCite>();
            try
            {
                // Defaults to jurisdiction "1" and citations only; DocumentText comes from the
                // MinerexManager base.
                ErrdDtRequest request = new ErrdDtRequest
                {
                    JurisdictionId = "1",
                    HtmlText = DocumentText,
                    Document = pDoc,
                    Operation = operation,
                    EntitySourceNames = "citation"
                };

                //For Insight since we need Source only in case of Cites Tried Link, Get Doc Citations and Permalink
                if ((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Insight || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.MSWord2010)
                    && (operation.Equals("GetCitedDocs") || operation.Equals("PermanentHyperlink")))
                {
                    request.EntitySourceNames = "citation|legislationtitles.codelist";
                }

                string serviceUrl = (minerexServiceObj).ServiceUrl + "/ERRDService/Process/Entities";
                citations = minerexServiceObj.FindEntitiesAndCitations(serviceUrl, request, progressViewModel, progressViewModel.CancelToken);
            }
            catch (JobSubmissionServerException)
            {
                // Rethrown as a new exception built from the operation name, so the original stack
                // trace is lost.
                throw new JobSubmissionServerException(operation);
            }
            catch(TelbenoAuthenticationException)
            {
                // Rethrow the exception. The dialog box for re-authentication will be opened from ErrHandler class.
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException aggExcep)
            {
                // Handle rethrows from the predicate for authentication and job submission errors;
                // every other inner exception returns false, so Handle throws a new
                // AggregateException that propagates to the caller rather than being swallowed by
                // the catch blocks below.
                aggExcep.Handle(exc =>
                           {
                               if (exc is TelbenoAuthenticationException)
                               {
                                   // Rethrow the exception. The dialog box for re-authentication will be opened from ErrHandler class.
                                   throw new TelbenoAuthenticationException();
                               }

                               if (exc is JobSubmissionServerException)
                               {
                                   throw exc;
                               }

                               return false;
                           });
            }
            catch (WebException webExcep)
            {
                // Network failures return null rather than an empty list, so callers must check
                // for null.
                AddInTrace.WriteException(webExcep);
                return null;
            }        
            catch (Exception executeAddinExcep)
            {
                // Any other failure is also logged and reported as null.
                AddInTrace.WriteException(executeAddinExcep);
                return null;
            }                      
            
            return citations;
        }
    }
}
