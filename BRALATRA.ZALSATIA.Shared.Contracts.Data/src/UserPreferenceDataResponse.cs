/*
 * Returns the user's preference XML alongside the default preference XML and a banner flag, which
 * is false when that element is omitted.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "UserPreferenceDataResponse", Namespace = "")]
   public class UserPreferenceDataResponse
    {

        [DataMember(Name = "UserPreferenceXml", Order = 1)]
        public string UserPreferenceXml { get; set; }

        [DataMember(Name = "DefaultPreferenceXml", Order = 2)]
        public string DefaultPreferenceXml { get; set; }

        [DataMember(Name = "ShowBanner", Order = 3)]
        public bool ShowBanner { get; set; }

    }
}
