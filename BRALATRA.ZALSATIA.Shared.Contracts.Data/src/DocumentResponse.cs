using Minerex.AbstractDocLibrary;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// DocumentResponse include FullDocContent
    /// </summary>
    [DataContract(Name = "DocumentResponse", Namespace = "")]
    public class DocumentResponse
    {
        /// <summary>
        /// Full content of the document
        /// </summary>
        [DataMember(Name = "FullDocContent", Order = 1)]
        public string FullDocContent { get; set; }
    }
}
