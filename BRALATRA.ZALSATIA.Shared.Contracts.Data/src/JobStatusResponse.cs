using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
	/// <summary>
	/// Response of a job status
	/// </summary>
	[DataContract(Name = "JobStatusResponse", Namespace = "")]
    public class JobStatusResponse
    {
		/// <summary>
		/// Gets or sets the job status.
		/// </summary>
		[DataMember(Name = "Status", Order = 1)]
		public string Status { get; set; }
		/// <summary>
		/// Gets or sets the response code.
		/// </summary>
		[DataMember(Name = "ResponseCode", Order = 2)]
		public int ResponseCode { get; set; }
	}
}
