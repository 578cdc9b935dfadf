/*
 * Common reply fields for every analysis call: a success flag inherited from
 * AnalysisResponseIsSuccess, LiveLinkWaitTime, the server's messages and a version string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response")]
    public class AnalysisResponseBase : AnalysisResponseIsSuccess
    {
        [DataMember]
        public int LiveLinkWaitTime { get; set; }

        /// <summary>
        /// Passed to BadResponseException when IsSuccess is false.
        /// </summary>
        [DataMember]
        public List<MicroEngineMessage> Messages { get; set; }

        /// <summary>
        /// Gets or sets the Version number
        /// </summary>
        [DataMember]
        public String Version { get; set; }
    }
}
