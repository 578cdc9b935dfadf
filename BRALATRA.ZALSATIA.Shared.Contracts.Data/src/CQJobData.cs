/*
 * Holds one job record: a string job id, integer job and quotation status codes, a stored response
 * string, creation and last-edit timestamps and the owning user id.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "CQJobData", Namespace = "")]
public class CQJobData
{
    public int id { get; set; }

    public string JobId { get; set; }

    public int JobStatus { get; set; }

    public int QuotationStatus { get; set; }

    public string QuotationReponse { get; set; }

    public DateTime CreateTime { get; set; }

    public DateTime LastEditTime { get; set; }

    public string UserId { get; set; }

}
