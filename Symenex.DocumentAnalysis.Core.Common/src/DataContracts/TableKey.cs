/*
 * Serializable position inside a table, giving the table index, row and column indexes and a
 * Terminal flag.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Class TableKey.
    /// </summary>
    [DataContract]
    public class TableKey
    {
        [DataMember]
        public int TableIndex { get; set; }

        [DataMember]
        public bool Terminal { get; set; }

        [DataMember]
        public int RowIndex { get; set; }

        [DataMember]
        public int ColumnIndex { get; set; }
    }
}
