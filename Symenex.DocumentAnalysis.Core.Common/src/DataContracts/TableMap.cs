using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class TableMap.
    /// </summary>
    [DataContract]
    public class TableMap
    {
        /// <summary>
        /// Starts with an empty list so NestingLevel never throws on a new instance.
        /// </summary>
        public TableMap()
        {
            TableKeys = new List<TableKey>();
        }

        /// <summary>
        /// Derived from TableKeys; its private setter exists only for serializers and ignores the
        /// value read. It throws if TableKeys is set to null.
        /// </summary>
        [DataMember]
        public int NestingLevel
        {
            get { return TableKeys.Count; }
            private set { }
        }
        [DataMember]
        public List<TableKey> TableKeys { get; set; }

        [DataMember]
        public string TableId { get; set; }

    }
}
