/*
 * Carries a user's preferences as one XML string together with the client name; the XML is held as
 * text and not parsed here.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "UserPreferenceData", Namespace = "")]
   public class UserPreferenceData
    {

        [DataMember(Name = "UserPreferenceXml", Order = 1)]
        public string UserPreferenceXml { get; set; }

        [DataMember(Name = "ClientUsed", Order = 2)]
        public string ClientUsed { get; set; }
    }
}
