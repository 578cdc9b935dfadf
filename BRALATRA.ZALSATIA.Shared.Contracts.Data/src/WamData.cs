using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
	/// <summary>
	/// The entitlement travels as a raw XElement, so its inner structure is not fixed by this
	/// contract. The reader has to inspect the element itself.
	/// </summary>
	[DataContract(Name = "WamRequest", Namespace = "")]
	public class WamRequest
	{
		/// <summary>
		/// Gets or sets the entitlement.
		/// </summary>
		[DataMember(Name = "Entitlement", Order = 1)]
		public XElement Entitlement { get; set; }
	}

	/// <summary>
	/// Entitlement is a string here but an XElement in the request. ClientValidationFlag reads
	/// false when absent. UserEntitlement must be a data-contract-serializable type for this
	/// response to serialize.
	/// </summary>
	[DataContract(Name = "WamResponseData", Namespace = "")]
	public class WamResponseData
	{
		/// <summary>
		/// Gets or sets the entitlement.
		/// </summary>
		[DataMember(Name = "Entitlement", Order = 1)]
		public string Entitlement { get; set; }
		/// <summary>
		/// Gets or sets the entitlementvalue.
		/// </summary>
		[DataMember(Name = "EntitlementValue", Order = 2)]
		public string EntitlementValue { get; set; }
		/// <summary>
		/// Gets or sets the Client Validation Flag.
		/// </summary>
		[DataMember(Name = "ClientValidationFlag", Order = 3)]
		public Boolean ClientValidationFlag { get; set; }
		/// <summary>
		/// Gets or sets the CustomerID.
		/// </summary>
		[DataMember(Name = "CustomerId", Order = 4)]
		public string CustomerId { get; set; }
		/// <summary>
		/// Gets or sets the User Entitlement.
		/// </summary>
		[DataMember(Name = "UserEntitlement", Order = 5)]
		public UserEntitlement UserEntitlement { get; set; }
	}
	/// <summary>
	/// ClientFlag reads false when the sender omits it, so false also covers a missing value.
	/// </summary>
	[DataContract(Name = "WamClientResponse", Namespace = "")]
	public class WamClientResponse
	{
		/// <summary>
		/// Gets or sets ClientFlag.
		/// </summary>
		[DataMember(Name = "ClientFlag", Order = 1)]
		public bool ClientFlag { get; set; }
		/// <summary>
		/// Gets or sets ClientIdProdUrl.
		/// </summary>
		[DataMember(Name = "ClientIdProdUrl", Order = 2)]
		public string ClientIdProdUrl { get; set; }
	}
}
