using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the ERRD service: background citations, citation data, full documents.</summary>
    public class ERRDServiceClient
    {
        /// <summary>The citations and entities (ErrdResponse XML) found in the request text.</summary>
        public string GetCitations(BackgroundRequest request)
        {
            return ServiceCaller.Call("/ERRDService/GetCitations", typeof(BackgroundRequest), request);
        }

        /// <summary>The citation data (ErrdResponse XML) of the cites in the request text.</summary>
        public string GetCitationData(CitationRequest request)
        {
            return ServiceCaller.Call("/ERRDService/GetCitationData", typeof(CitationRequest), request);
        }

        /// <summary>The full text of the cited document.</summary>
        public string GetCSRFullDocument(DocumentRequest request)
        {
            return ServiceCaller.Call("/ERRDService/GetCSRFullDocument", typeof(DocumentRequest), request);
        }
    }
}
