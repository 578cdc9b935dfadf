/*
 * Sends application and configuration version numbers, each split into major and minor strings,
 * plus a service URL and instrumentation data. Nothing here parses the version strings, so any
 * text is accepted. The two suppression attributes only silence code-analysis warnings and do not
 * change behavior.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "VcmRequestData", Namespace = "")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "System.Runtime.Serialization.DataMemberAttribute.#ctor()",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "System.Runtime.Serialization.DataMemberAttribute.#ctor(System.String)",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    public class VcmRequestData
    {
        [DataMember(Name = "ApplicationMajorVersion", Order = 1)]
        public string ApplicationMajorVersion { get; set; }

        [DataMember(Name = "ApplicationMinorVersion", Order = 2)]
        public string ApplicationMinorVersion { get; set; }

        [DataMember(Name = "ConfigMajorVersion", Order = 3)]
        public string ConfigMajorVersion { get; set; }

        [DataMember(Name = "ConfigMinorVersion", Order = 4)]
        public string ConfigMinorVersion { get; set; }

        /// <summary>
        /// The URL is stored as plain text and not validated by this type.
        /// </summary>
        [DataMember(Name = "ZalsatiaLaServiceUrl", Order = 5)]
        public string ZalsatiaLaServiceUrl { get; set; }

        [DataMember(Name = "Instrumentationdata", Order = 6)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }

        /// <summary>
        /// Only construction with new fills Instrumentationdata; DataContractSerializer skips
        /// constructors, so a deserialized instance without that element holds null.
        /// </summary>
        public VcmRequestData()
        {
            Initialize();
        }

        private void Initialize()
        {
            Instrumentationdata = new InstrumentationDataRequest();
        }
    }
}
