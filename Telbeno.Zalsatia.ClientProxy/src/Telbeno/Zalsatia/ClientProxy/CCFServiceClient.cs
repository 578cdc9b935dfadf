using System.Collections.Generic;
using System.Threading;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.ClientProxy.TokenizationHelper;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the cite format service.</summary>
    public class CCFServiceClient
    {
        /// <summary>Sends the abstract document XML; returns its cites in the requested format.</summary>
        public List<DocToolsCite> CallServer(string request, ProgressFormViewModel progressViewModel, CancellationToken cancelToken)
        {
            return CiteTokenReader.ReadCites(ServiceCaller.PostXml(ServiceCaller.ServiceUrl + "/CCFService/Process", request, cancelToken));
        }

        /// <summary>Sends a ParentTreeRequest XML; returns the tree's cites in the requested format.</summary>
        public List<DocToolsCite> CallGetParentTreeCites(string request, ProgressFormViewModel progressViewModel, CancellationToken cancelToken)
        {
            return CiteTokenReader.ReadCites(ServiceCaller.PostXml(ServiceCaller.ServiceUrl + "/CCFService/ParentTree", request, cancelToken));
        }
    }
}
