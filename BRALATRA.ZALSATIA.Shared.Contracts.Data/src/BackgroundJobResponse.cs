/*
 * Returns the identifier and creation time of a started background job as a data contract with
 * fixed element names and order.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "BackgroundJobResponse", Namespace = "")]
    public class BackgroundJobResponse
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }

        [DataMember(Name = "CreateTime", Order = 2)]
        public DateTime CreateTime { get; set; }
    }
}
