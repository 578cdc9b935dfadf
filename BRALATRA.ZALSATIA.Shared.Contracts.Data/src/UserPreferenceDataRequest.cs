/*
 * Requests preferences for a customer id and client name; both are plain strings, neither
 * validated nor required.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "UserPreferenceDataRequest", Namespace = "")]
   public class UserPreferenceDataRequest
    {

        [DataMember(Name = "CustomerID", Order = 1)]
        public string CustomerID { get; set; }

        [DataMember(Name = "ClientUsed", Order = 2)]
        public string ClientUsed { get; set; }
    }
}
