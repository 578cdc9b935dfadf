using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the version management service.</summary>
    public class VersionMgmtServiceClient
    {
        /// <summary>The LSA FAPP address and names configured for the user's customer.</summary>
        public LsaVcmResponse GetLsaFappDetails()
        {
            var entitlement = Telbeno.Zalsatia.Helper.Preferences.Current.TelbenoUserEntitlement;
            var request = new LsaVcmRequest { CustomerId = entitlement == null ? null : entitlement.CustomerId };
            return ServiceCaller.Call<LsaVcmResponse>("/VersionMgmtService/GetLsaFappDetails", typeof(LsaVcmRequest), request);
        }
    }
}
