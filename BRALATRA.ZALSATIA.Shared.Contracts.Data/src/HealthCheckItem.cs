/*
 * Reports the outcome of one health check: a name, a boolean status, result text, the checked URL,
 * the API name and a duration, with the duration held as a string.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "HealthCheckItem", Namespace = "")]
public class HealthCheckItem
{
    [DataMember(Order = 1)]
    public string Name { get; set; }

    [DataMember(Order = 2)]
    public bool Status { get; set; }

    [DataMember(Order = 3)]
    public string Result { get; set; }

    [DataMember(Order = 4)]
    public string Url { get; set; }

    [DataMember(Order = 5)]
    public string ApiName { get; set; }

    [DataMember(Order = 6)]
    public string Duration { get; set; }
}
