using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// DocumentRequest include FullDocContent
    /// </summary>
    [DataContract(Name = "DocumentRequest", Namespace = "")]
    public class DocumentRequest
    {
        /// <summary>
        /// Citation
        /// </summary>
        [DataMember(Name = "Citation", Order = 1)]
        public string Citation { get; set; }

        /// <summary>
        /// LniTerm
        /// </summary>
        [DataMember(Name = "LniTerm", Order = 2)]
        public string LniTerm { get; set; }

        /// <summary>
        /// DocumentUrl
        /// </summary>
        [DataMember(Name = "DocumentUrl", Order = 3)]
        public string DocumentUrl { get; set; }

        /// <summary>
        /// Instrumentationdata data for Document
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 4)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
