using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>Client of the dynamic UI service, which serves the template of a page.</summary>
    public class DynamicUIServiceClient
    {
        public string GetDUIforPageId(DUITemplateRequest request)
        {
            return ServiceCaller.Call("/DynamicUIService/GetDUIforPageId", typeof(DUITemplateRequest), request);
        }
    }
}
