/*
 * Reports a job's status by job id, with a nested JobStatusResponse, failure details text and an
 * integer courier id.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "DocumentStatusResponse", Namespace = "")]
public class DocumentStatusResponse
{
    [DataMember(Order = 1)]
    public string JobID { get; set; }

    [DataMember(Order = 2)]
    public JobStatusResponse JobStatusResponse { get; set; }

    [DataMember(Order = 3)]
    public string JobFailureDetails { get; set; }

    [DataMember(Order = 4)]
    public int CourierId { get; set; }
}
