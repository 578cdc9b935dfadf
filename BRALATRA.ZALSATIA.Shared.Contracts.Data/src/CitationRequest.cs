/*
 * Request contract for citation work on HTML text; it adds a citation list string to the
 * application, jurisdiction and entity-source fields that the background request also has, and
 * element order follows the Order values.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "CitationRequest", Namespace = "")]
    public class CitationRequest
    {
        [DataMember(Name = "HtmlText", Order = 1)]
        public string HtmlText { get; set; }

        [DataMember(Name = "AppId", Order = 2)]
        public string AppId { get; set; }

        [DataMember(Name = "JurisdictionId", Order = 3)]
        public string JurisdictionId { get; set; }

        [DataMember(Name = "CitationListString", Order = 4)]
        public string CitationListString { get; set; }

        [DataMember(Name = "EntitySourceNames", Order = 5)]
        public string EntitySourceNames { get; set; }

        [DataMember(Name = "Instrumentationdata", Order = 6)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }

        /// <summary>
        /// New instances start with an empty InstrumentationDataRequest; deserialized ones do not,
        /// because DataContractSerializer bypasses this constructor.
        /// </summary>
        public CitationRequest()
        {
            Initialize();
        }

        private void Initialize()
        {
            Instrumentationdata = new InstrumentationDataRequest();
        }
    }
}
