/*
 * One entry of CitationData's MultiSignalList: an integer signal code with a signal link and a
 * signal report URL.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "SignalListData", Namespace = "")]
    public class SignalListData
    {
        [DataMember(Order = 1)]
        public int ShepardsSignal { get; set; }

        [DataMember(Order = 2)]
        public string ShepardsSignalLink { get; set; }

        [DataMember(Order = 3)]
        public string ShepardSignalReportUrl { get; set; }
    }
}
