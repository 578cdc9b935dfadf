using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
	/// <summary>
	/// This is a general envelope. Output carries the service result as a plain string, and the
	/// caller decides how to parse it. ResponseCode is an int and defaults to 0 when the sender
	/// leaves it unset, so 0 cannot be told apart from a missing value.
	/// </summary>
	[DataContract(Name = "ServiceResponse", Namespace = "")]
    public class ServiceResponse
    {
        /// <summary>
        ///  This contains the service output in string.
        /// </summary>
        [DataMember(Name = "Output", Order = 1)]
        public string Output { get; set; }
		/// <summary>
		///  This contains the Application token key.
		/// </summary>
		[DataMember(Name = "ApplicationToken", Order = 2)]
		public string ApplicationToken { get; set; }
		/// <summary>
		///  This contains the Session token key.
		/// </summary>
		[DataMember(Name = "SessionToken", Order = 3)]
		public string SessionToken { get; set; }
		/// <summary>
		/// Gets or sets the response code.
		/// </summary>
		[DataMember(Name = "ResponseCode", Order = 4)]
		public int ResponseCode { get; set; }
		/// <summary>
		/// URI of the REST service endpoint
		/// </summary>
		[DataMember(Name = "ResponseUri", Order = 5)]
		public string ResponseUri { get; set; }
    }
}
