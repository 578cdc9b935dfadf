/*
 * Sends token strings, a version string and the client name when requesting tokens; all members
 * are optional strings, so omitted elements deserialize as null.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
   [DataContract(Name = "TokenRequest", Namespace = "")]
   public class TokenRequest
    {
       [DataMember(Name = "RMToken", Order = 1)]
       public string RMToken { get; set; }

       [DataMember(Name = "ZalsatiaVersion", Order = 2)]
       public string ZalsatiaVersion { get; set; }

       [DataMember(Name = "Lna2Token", Order = 3)]
       public string Lna2Token { get; set; }

       [DataMember(Name = "ClientUsed", Order = 4)]
       public string ClientUsed { get; set; }
    }
}
