using System;
using System.Net;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    /// <summary>
    /// The empty namespace leaves the elements unqualified. ResponseErrorCode is an enum, so it is
    /// written by member name, for example BadRequest, and not by number. Date defaults to
    /// DateTime.MinValue if it is never set.
    /// </summary>
    [DataContract(Name = "Error", Namespace = "")]
    public class Error
    {
        /// <summary>
        /// Response error code, 400 or 500. 
        /// </summary>
        [DataMember(Name = "ResponseErrorCode", Order = 1)]
        public HttpStatusCode ResponseErrorCode { get; set; }
        /// <summary>
        /// Date time.
        /// </summary>
        [DataMember(Name = "Date", Order = 2)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Error message.
        /// </summary>
        [DataMember(Name = "Name", Order = 3)]
        public string Name { get; set; }
        /// <summary>
        /// Suggestion for issue fixing.
        /// </summary>
        [DataMember(Name = "Suggestion", Order = 4)]
        public string Suggestion { get; set; }
    }
}
