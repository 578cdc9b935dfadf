using System.Collections.Generic;
using System.Threading;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.ClientProxy.TokenizationHelper;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>
    /// Client of the citation (ERRD) and Minerex services: finds the cites and entities of a
    /// document and runs the cite kernel on a document.
    /// </summary>
    public class MinerexServiceClient
    {
        /// <summary>
        /// The citations and entities (ErrdResponse XML) of the last FindEntitiesAndCitations
        /// call; the ribbon clears it before a run and reads it after.
        /// </summary>
        public static string CitationsAndEntites { get; set; }

        public string ServiceUrl
        {
            get { return ServiceCaller.ServiceUrl; }
        }

        /// <summary>
        /// Posts the request to the given endpoint and returns the document cites; the citations
        /// and entities found are kept in CitationsAndEntites.
        /// </summary>
        public List<DocToolsCite> FindEntitiesAndCitations(string url, ErrdDtRequest request, ProgressFormViewModel progressViewModel, CancellationToken cancelToken = default(CancellationToken))
        {
            string body = Telbeno.Zalsatia.Common.CommonFunctions.DataContractSerialize(typeof(ErrdDtRequest), request);
            ErrdDtResponse response = CiteTokenReader.ReadResponse(ServiceCaller.PostXml(url, body, cancelToken));
            CitationsAndEntites = response.LsaData;
            return CiteTokenReader.ReadCites(response.DtCite);
        }

        /// <summary>Runs the document tools operation on the abstract document.</summary>
        public List<DocToolsCite> ProcessCitations(AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel)
        {
            var request = new ErrdDtRequest { Document = pDoc, Operation = operation, JurisdictionId = "1", EntitySourceNames = "citation" };
            request.Instrumentationdata.ClientUsed = "VSTO Client";
            CancellationToken cancelToken = progressViewModel != null ? progressViewModel.CancelToken : default(CancellationToken);
            return FindEntitiesAndCitations(ServiceUrl + "/ERRDService/Process/DocTools", request, progressViewModel, cancelToken);
        }

        /// <summary>Sends the abstract document XML to the cite kernel and returns its answer XML.</summary>
        public string ExecuteProcessDoc(string aDocXml)
        {
            return ServiceCaller.PostXml(ServiceUrl + "/MinerexService/ProcessDoc", aDocXml);
        }
    }
}
