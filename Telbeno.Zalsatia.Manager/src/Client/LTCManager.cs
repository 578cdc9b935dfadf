/*
 * Sends the document's HTML to the LTCCitations endpoint of the service that finds citations and
 * returns the citations it reports. FindCitations fills an ErrdDtRequest from the static
 * MinerexManager.DocumentText and the given document and operation, then posts it through the
 * supplied client under its base URL. Authentication and job-submission failures reach the caller
 * as exceptions; any other failure is logged and yields null, so callers must handle null as well
 * as a list.
 */
using System;
using System.Collections.Generic;

using System.Net;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Telbeno.ZALSATIA.Manager.Client
{
    public class LTCManager : MinerexManager
    {
        public List<DocToolsCite> FindCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel, MinerexServiceClient minerexServiceObj)
        {
            List<DocToolsCite> errdResult = new List<DocToolsCite>();
            try
            {
                ErrdDtRequest serviceRequest = new ErrdDtRequest
                {
                    JurisdictionId = "1",
                    HtmlText = MinerexManager.DocumentText,
                    Document = pDoc,
                    Operation = operation,
                    EntitySourceNames = "citation"
                };

                // Legislation titles are requested besides citations only under Word1510934 or
                // Word1001039, and only for the GetCitedDocs and PermanentHyperlink operations,
                // compared case-sensitively.
                if ((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Word1510934) || (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Word1001039))
                {
                    if ((operation.Equals("GetCitedDocs")) || (operation.Equals("PermanentHyperlink")))
                    {
                        serviceRequest.EntitySourceNames = "citation|legislationtitles.codelist";
                    }
                }

                string endPointUrl = minerexServiceObj.ServiceUrl + "/ERRDService/Process/LTCCitations";
                // The call receives the progress view model but no cancellation token.
                errdResult = minerexServiceObj.FindEntitiesAndCitations(endPointUrl, serviceRequest, progressViewModel);
            }
            catch (JobSubmissionServerException ex)
            {
                // Both rethrown failures are new exceptions: this one is built from the operation
                // name alone, and the authentication one below carries no inner exception, so the
                // original details are not passed on.
                throw new JobSubmissionServerException(operation);
            }
            catch (TelbenoAuthenticationException laEx)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException ag)
            {
                // Authentication and job submission failures escape to the caller; any other inner
                // exception is logged and marked handled, so null is returned.
                ag.Handle(exc =>
                {
                    if (exc is TelbenoAuthenticationException)
                        throw new TelbenoAuthenticationException();
                    if (exc is JobSubmissionServerException)
                        throw exc;

                    AddInTrace.WriteException(exc);
                    return true;
                });
                return null;
            }
            catch (WebException webex)
            {
                AddInTrace.WriteException(webex);
                return null;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                return null;
            }
            return errdResult;
        }
    }
}
