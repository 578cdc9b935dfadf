using System;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Logger;

namespace Minerex.ClientFunctionality
{
    public class RefreshDocumentCites
    {
        public string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                // A new client is created for every call.
                return (new MinerexServiceClient().ExecuteProcessDoc(aDocXml));
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into null, so callers must handle a null result.
                AddInTrace.WriteException(ex);
                return null;
            }
            
        }
    }
}
