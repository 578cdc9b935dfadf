using System.Threading;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the table of authorities service.</summary>
    public class TOAServiceClient
    {
        /// <summary>
        /// Sends an ErrdDtRequest XML; returns the authorities found (ErrdResponse XML, each
        /// citation's EntityType naming its kind, grouped by kind).
        /// </summary>
        public string CallServer(string requestXml, ProgressFormViewModel progressScreen, CancellationToken cancelToken)
        {
            return ServiceCaller.PostXml(ServiceCaller.ServiceUrl + "/TOAService/Process", requestXml, cancelToken);
        }
    }
}
