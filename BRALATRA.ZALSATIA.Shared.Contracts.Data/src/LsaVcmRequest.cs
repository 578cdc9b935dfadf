using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// lsa vcm request data
    /// </summary>
    [DataContract(Name = "LsaVcmRequest", Namespace = "")]
    public class LsaVcmRequest
    {
        /// <summary>
        /// Gets or sets the customer id
        /// </summary>
        [DataMember(Name = "CustomerId", Order = 1)]
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the Instrumentationdata for VCM response
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 2)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
