/*
 * Asks for a template by page identifier and client name; both are strings, and the contract
 * neither validates nor requires them.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "DUITemplateRequest", Namespace = "")]
    public class DUITemplateRequest
    {
        [DataMember(Name = "PageId", Order = 1)]
        public string PageId { get; set; }

        [DataMember(Name = "ClientUsed", Order = 2)]
        public string ClientUsed { get; set; }
    }
}
