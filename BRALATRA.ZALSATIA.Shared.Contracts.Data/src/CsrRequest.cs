/*
 * Data contract carrying an input payload, a user type code, a transaction id, five resolved and
 * unresolved counters, and start and end times; it only holds values for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "CsrRequest", Namespace = "")]
   public class CsrRequest
    {
        [DataMember(Name = "InputData", Order = 1)]
        public string InputData { get; set; }

        /// <summary>
        /// Plain int with no allowed range checked here, so any integer round-trips.
        /// </summary>
        [DataMember(Name = "UserType", Order = 2)]
        public int UserType { get; set; }

        [DataMember(Name = "TransId", Order = 3)]
        public string TransId { get; set; }

        [DataMember(Name = "DocToolResolvedCount", Order = 4)]
        public int DocToolResolvedCount { get; set; }

        [DataMember(Name = "CfeUnResolvedCount", Order = 5)]
        public int CfeUnResolvedCount { get; set; }

        [DataMember(Name = "CfeResolvedCount", Order = 6)]
        public int CfeResolvedCount { get; set; }

        [DataMember(Name = "CsnrUnResolvedCount", Order = 7)]
        public int CsnrUnResolvedCount { get; set; }

        [DataMember(Name = "CsnrResolvedCount", Order = 8)]
        public int CsnrResolvedCount { get; set; }

        /// <summary>
        /// Unset times default to DateTime.MinValue, and the contract does not require EndTime to
        /// follow StartTime.
        /// </summary>
        [DataMember(Name = "StartTime", Order = 9)]
        public DateTime StartTime { get; set; }

        [DataMember(Name = "EndTime", Order = 10)]
        public DateTime EndTime { get; set; }
    }
}
