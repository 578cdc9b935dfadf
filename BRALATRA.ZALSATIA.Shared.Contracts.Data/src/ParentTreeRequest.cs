using Minerex.AbstractDocLibrary;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// Parent tree request concept has been added to only have transacted citations in the parent tree
    /// </summary>
    [DataContract(Name = "ParentTreeRequest", Namespace = "")]
    public class ParentTreeRequest
    {
        /// <summary>
        /// Gets or sets parent tree data
        /// </summary>
        [DataMember(Name = "ParentTree", Order = 1)]
        public List<DocToolsCite> parentTree { get; set; }

        /// <summary>
        /// Gets or sets variables
        /// </summary>
        [DataMember(Name = "Variables", Order = 2)]
        public SerializableDictionary<string, string> Variables { get; set; }

        /// <summary>
        /// Gets or sets operation
        /// </summary>
        [DataMember(Name = "Operation", Order = 3)]
        public string Operation { get; set; }

        /// <summary>
        /// Gets or sets instrumentation information
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 4)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
