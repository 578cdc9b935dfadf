/*
 * Request contract carrying input XML as an unparsed string plus the client identifier, serialized
 * as InputXml then ClientUsed.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ClauseBankFolderRequest", Namespace = "")]
    public class ClauseBankFolderRequest
    {
        [DataMember(Name = "InputXml", Order = 1)]
        public string InputXml { get; set; }

        [DataMember(Name = "ClientUsed", Order = 2)]
        public string ClientUsed { get; set; }
    }
}
