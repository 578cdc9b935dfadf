/*
 * Returns a template string with application and session tokens and an integer response code; the
 * code is plain data whose meaning is set by whatever fills it.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "DUITemplateResponse", Namespace = "")]
    public class DUITemplateResponse
    {
        [DataMember(Name = "DUITemplate", Order = 1)]
        public string DUITemplate { get; set; }

        [DataMember(Name = "ApplicationToken", Order = 2)]
        public string ApplicationToken { get; set; }

        [DataMember(Name = "SessionToken", Order = 3)]
        public string SessionToken { get; set; }

        [DataMember(Name = "ResponseCode", Order = 4)]
        public int ResponseCode { get; set; }

    }
}
