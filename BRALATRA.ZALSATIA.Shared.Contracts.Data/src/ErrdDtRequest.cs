using Minerex.AbstractDocLibrary;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// ErrdDtRequest
    /// </summary>
    [DataContract(Name = "ErrdDtRequest", Namespace = "")]
    public class ErrdDtRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ErrdDtRequest()
        {
            // The serializer does not run constructors when it reads a message, so
            // Instrumentationdata is set here only for objects built in code. A deserialized
            // request can still have a null Instrumentationdata.
            Initialize();
        }

        /// <summary>
        /// Sub classes are not initialized automatic
        /// </summary>
        void Initialize()
        {
            // Only this nested object is pre-created. Callers can fill its fields without a null
            // check; Document and the string members start out null.
            Instrumentationdata = new InstrumentationDataRequest();
        }

        /// <summary>
        /// Text is highlighted as per shortcuts/Entities
        /// </summary>
        [DataMember(Name = "HtmlText", Order = 1)]
        public string HtmlText { get; set; }

        /// <summary>
        /// The wire order follows the Order values, not the order of declaration. Keep each Order
        /// unchanged so existing peers still read the members.
        /// </summary>
        [DataMember(Name= "AppId", Order = 2)]
        public string AppId { get; set; }

        [DataMember(Name = "JurisdictionId", Order = 3)]
        public string JurisdictionId { get; set; }

        /// <summary>
        /// AbstractDoc must itself be serializable by the data contract serializer, or this whole
        /// request fails to serialize.
        /// </summary>
        [DataMember(Name = "Document", Order = 4)]
        public AbstractDoc Document { get; set; }

        /// <summary>
        /// This is a free-form string, and the code here checks no value set.
        /// </summary>
        [DataMember(Name = "Operation", Order = 5)]
        public string Operation { get; set; }

        /// <summary>
        /// EntitySourceNames
        /// </summary>
        [DataMember(Name = "EntitySourceNames", Order = 6)]
        public string EntitySourceNames { get; set; }

        /// <summary>
        /// Instrumentation data for ErrdDtRequest
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 7)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
