using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// All three values are strings and are null when the service leaves them out. Callers should
    /// check for null before building a URL from LsaFappBaseUrl.
    /// </summary>
    [DataContract(Name = "LsaVcmResponse", Namespace = "")]
    public class LsaVcmResponse
    {
        /// <summary>
        ///  This contains the configuration url for LSA based upon the customer Id
        /// </summary>
        [DataMember(Name = "LsaFappBaseUrl", Order = 1)]
        public string LsaFappBaseUrl { get; set; }

        /// <summary>
        ///  This contains the configuration onebox Category name for LSA based upon the customer Id
        /// </summary>
        [DataMember(Name = "CategoryName", Order = 2)]
        public string CategoryName { get; set; }

        /// <summary>
        ///  This contains the configuration onebox ResultList name for LSA based upon the customer Id
        /// </summary>
        [DataMember(Name = "ResultsName", Order = 3)]
        public string ResultsName { get; set; }
    }

}
