using System.Collections.Generic;
using Minerex.Common;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the check quotes service.</summary>
    public class CQServiceClient
    {
        /// <summary>Sends the serialized quotations; returns them with the comparison filled in.</summary>
        public List<Quotation> CallServer(string request, ProgressFormViewModel progressScreen)
        {
            string output = ServiceCaller.PostXml(ServiceCaller.ServiceUrl + "/CQService/Process", request);
            return (List<Quotation>)CommonFunctions.DataContractDeserializeObject(output, typeof(List<Quotation>)) ?? new List<Quotation>();
        }
    }
}
