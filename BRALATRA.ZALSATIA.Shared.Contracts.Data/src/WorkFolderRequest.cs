/*
 * Request contract carrying input XML as an unparsed string plus the client identifier, serialized
 * in that order.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "WorkFolderRequest", Namespace = "")]
    public class WorkFolderRequest
    {
        [DataMember(Name = "InputXml", Order = 1)]
        public string InputXml { get; set; }

        [DataMember(Name = "ClientUsed", Order = 2)]
        public string ClientUsed { get; set; }
    }
}
