/*
 * Returns job detail as string key-value pairs with a zip flag, file type and response code; IsZip
 * is a string here, unlike the bool Iszip of the delivery request.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "JobDetailResponse", Namespace = "")]
    public class JobDetailResponse
    {
        [DataMember(Name = "Detail", Order = 1)]
        public Dictionary<string, string> Detail { get; set; }

        [DataMember(Name = "IsZip", Order = 2)]
        public string IsZip { get; set; }

        [DataMember(Name = "FileType", Order = 3)]
        public string FileType { get; set; }

        [DataMember(Name = "ResponseCode", Order = 4)]
        public int ResponseCode { get; set; }
    }
}
