using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// ErrdDtResponse
    /// </summary>
    [DataContract(Name = "ErrdDtResponse", Namespace = "")]
    public class ErrdDtResponse
    {
        /// <summary>
        /// DtCite
        /// </summary>
        [DataMember(Name = "DtCite", Order = 1)]
        public string DtCite { get; set; }
        /// <summary>
        /// LsaData
        /// </summary>
        [DataMember(Name = "LsaData", Order = 2)]
        public string LsaData { get; set; }
    }
}
