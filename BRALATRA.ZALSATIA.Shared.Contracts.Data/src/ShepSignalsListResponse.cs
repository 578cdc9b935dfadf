/*
 * Returns lists of citation and page strings with application and session tokens and a response
 * code; the class does not create the lists, so an instance made with new has both null until
 * assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "ShepSignalsListResponse", Namespace = "")]
    public class ShepSignalsListResponse
    {
        [DataMember(Name = "Citations", Order = 1)]
        public List<string> Citations { get; set; }

        [DataMember(Name = "Pages", Order = 2)]
        public List<string> Pages { get; set; }

        [DataMember(Name = "ApplicationToken", Order = 3)]
        public string ApplicationToken { get; set; }

        [DataMember(Name = "SessionToken", Order = 4)]
        public string SessionToken { get; set; }

        [DataMember(Name = "ResponseCode", Order = 5)]
        public int ResponseCode { get; set; }
    }
}
