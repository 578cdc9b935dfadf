/*
 * Serializable result of a tokenize-and-analyze call, with the response body, a success flag, a
 * wait time, version strings and engine messages. AddMessage is the only behaviour: it creates the
 * message list on first use and appends one entry per call.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class TokenizeAndAnalyzeResponse
    {
        [DataMember]
        public SoftResponse Response { get; set; }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public int LiveLinkWaitTime { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SupportedInternalClientVersion { get; set; }

        [DataMember]
        public List<MicroEngineMessage> Messages { get; set; }

        /// <summary>
        /// Add a message to the Messages collection 
        /// </summary>
        public void AddMessage(string engineName, Severity severity, string text)
        {
            // Messages starts null after construction or deserialization, so the list is created
            // on the first add; a null text is stored as an empty string.
            if (Messages==null)
            {
                Messages = new List<MicroEngineMessage>();
            }

            Messages.Add(new MicroEngineMessage
            {
                EngineName = engineName,
                Severity = severity,
                Message = text ?? string.Empty
            });
        }
    }
}
