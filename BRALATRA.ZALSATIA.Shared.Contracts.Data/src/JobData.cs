/*
 * Stores one processing job: its record id and string job id, integer job type and overall status,
 * and response text. Citation and entity work each have their own status code and response string,
 * and there is also a citation context response. Creation and last-edit timestamps and the owning
 * user id complete the record, each member carrying an explicit DataMember order from 1 to 13.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "JobData", Namespace = "")]
public class JobData
{
    [DataMember(Order = 1)]
    public int Id { get; set; }

    [DataMember(Order = 2)]
    public string JobId { get; set; }

    [DataMember(Order = 3)]
    public int JobType { get; set; }

    [DataMember(Order = 4)]
    public int JobStatus { get; set; }

    [DataMember(Order = 5)]
    public string Response { get; set; }

    [DataMember(Order = 6)]
    public int CitationStatus { get; set; }

    [DataMember(Order = 7)]
    public int EntityStatus { get; set; }

    [DataMember(Order = 8)]
    public string CitationResponse { get; set; }

    [DataMember(Order = 9)]
    public string EntityResponse { get; set; }

    [DataMember(Order = 10)]
    public string CitationContextResponse { get; set; }

    [DataMember(Order = 11)]
    public DateTime CreateTime { get; set; }

    [DataMember(Order = 12)]
    public DateTime LastEditTime { get; set; }

    [DataMember(Order = 13)]
    public string UserId { get; set; }

}
