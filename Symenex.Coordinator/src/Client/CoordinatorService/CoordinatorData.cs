using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.Coordinator.Client.CoordinatorService
{
    /// <summary>
    /// One coordinator event. Data[0] names the request ("AnalysisStart", "TaskPaneOpenCount",
    /// "DocumentName", "DocumentXml"), and each subscriber that answers adds to Data after it.
    /// </summary>
    [DataContract]
    public class CoordinatorData
    {
        [DataMember]
        public Application TargetApplication { get; set; }

        [DataMember]
        public Operation TargetOperation { get; set; }

        /// <summary>The document a request is about, e.g. the name whose XML is wanted.</summary>
        [DataMember]
        public string TargetId { get; set; }

        [DataMember]
        public List<string> Data { get; set; }
    }

    [DataContract]
    public enum Application
    {
        [EnumMember] AnalysisEngineService,
        [EnumMember] AnalysisService,
        [EnumMember] Word
    }

    [DataContract]
    public enum Operation
    {
        /// <summary>A message for the application that hosts the coordinator; it arrives there as Watching.</summary>
        [EnumMember] MessageCoordinatorApplication,
        /// <summary>The host's dormancy watch; a request from it is answered by every Word as OperatingSystemDocumentCount.</summary>
        [EnumMember] Watching,
        /// <summary>A request from an analysis for other open documents; every Word answers it as AppraiseAnalysisXml.</summary>
        [EnumMember] Analysis,
        [EnumMember] OperatingSystemDocumentCount,
        [EnumMember] AppraiseAnalysisXml
    }
}
