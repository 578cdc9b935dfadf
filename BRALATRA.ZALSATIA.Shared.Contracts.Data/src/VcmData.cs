using System;
using System.Runtime.Serialization;
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// Version control data for request
    /// </summary>
    [DataContract(Name = "VcmData", Namespace = "")]
    public class VcmData
    {
        /// <summary>
        /// The constructor prepares Instrumentationdata so that code building a request can assign
        /// its fields directly.
        /// </summary>
        public VcmData()
        {
            // When the serializer reads a message, this constructor is skipped, and
            // Instrumentationdata keeps whatever the message holds, null included.
            Initialize();
        }

        /// <summary>
        /// Any member added later that needs a default for locally built objects belongs here.
        /// Deserialized objects will not get it.
        /// </summary>
        void Initialize()
        {
            Instrumentationdata = new InstrumentationDataRequest();
        }

        /// <summary>
        /// Gets or sets the major version. This a mandatory field that has values 2.0, 1.0, 3.0 etc.
        /// </summary>
        [DataMember(Name = "MajorVersion", Order = 1)]
        public string MajorVersion { get; set; }
        /// <summary>
        /// Gets or sets the minor version. This a mandatory field that has values 1.0, 1.1, 2.0 etc.
        /// </summary>
        [DataMember(Name = "MinorVersion", Order = 2)]
        public string MinorVersion { get; set; }
        /// <summary>
        /// Gets or sets the zalsatia la service URL
        /// </summary>
        [DataMember(Name = "ZalsatiaLaServiceUrl", Order = 3)]
        public string ZalsatiaLaServiceUrl { get; set; }
        /// <summary>
        /// Gets or sets the Instrumentationdata for VcmData
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 4)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
