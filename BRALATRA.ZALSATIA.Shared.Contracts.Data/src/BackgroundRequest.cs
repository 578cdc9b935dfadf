/*
 * Request contract for background processing of HTML text, tagged with application, jurisdiction
 * and entity-source identifiers; members serialize in the listed order under an empty XML
 * namespace.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "BackgroundRequest", Namespace = "")]
    public class BackgroundRequest
    {
        [DataMember(Name = "HtmlText", Order = 1)]
        public string HtmlText { get; set; }

        [DataMember(Name = "AppId", Order = 2)]
        public string AppId { get; set; }

        [DataMember(Name = "JurisdictionId", Order = 3)]
        public string JurisdictionId { get; set; }

        [DataMember(Name = "EntitySourceNames", Order = 4)]
        public string EntitySourceNames { get; set; }

        [DataMember(Name = "Instrumentationdata", Order = 5)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }

        /// <summary>
        /// Constructing with new leaves Instrumentationdata non-null, but DataContractSerializer
        /// skips constructors, so a deserialized request whose XML lacks that element has it null.
        /// </summary>
        public BackgroundRequest()
        {
            Initialize();
        }

        private void Initialize()
        {
            Instrumentationdata = new InstrumentationDataRequest();
        }
    }
}
