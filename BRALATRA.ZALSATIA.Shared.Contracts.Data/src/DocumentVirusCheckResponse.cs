/*
 * Result of a virus scan on a document, given as three strings: the scan result, virus information
 * and any scan error details.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "DocumentVirusCheckResponse", Namespace = "")]
public class DocumentVirusCheckResponse
{
    [DataMember(Order = 1)]
    public string ScanResult { get; set; }

    [DataMember(Order = 2)]
    public string VirusInformation { get; set; }

    [DataMember(Order = 3)]
    public string VirusScanErrorDetails { get; set; }
}
