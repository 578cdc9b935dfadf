using System.Collections.Generic;
using System.Runtime.Serialization;
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// ErrdResponse Collection of contexts
    /// </summary>
    [DataContract(Name = "BackgroundResponse", Namespace = "")]
    public class ErrdResponse
    {
        /// <summary>
        /// CitationList
        /// </summary>
        [DataMember(Name = "CitationList", Order = 1)]
        public List<CitationData> CitationList { get; set; }

        /// <summary>
        /// EntityList
        /// </summary>
        [DataMember(Name = "EntityList", Order = 2)]
        public List<EntityData> EntityList { get; set; }

        /// <summary>
        /// CiteContexts
        /// </summary>
        [DataMember(Name = "CiteContexts", Order = 3)]
        public List<CiteContextData> CiteContexts { get; set; }
    }
}
