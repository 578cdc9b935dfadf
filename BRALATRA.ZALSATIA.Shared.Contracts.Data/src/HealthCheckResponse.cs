/*
 * Groups a list of health check items with one integer response code for the whole response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "HealthCheckResponse", Namespace = "")]
public class HealthCheckResponse
{
    [DataMember(Order = 1)]
    public List<HealthCheckItem> Items { get; set; }

    [DataMember(Order = 2)]
    public int ResponseCode { get; set; }
}
