/*
 * Raised when an analysis reply arrives with IsSuccess false. It keeps the server's message list
 * and exposes the texts joined end to end as Message, so "A." and "B." give "A.B.".
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Exceptions
{
    public class BadResponseException : Exception
    {
        readonly string _combinedMessages = null;

        public BadResponseException(List<MicroEngineMessage> messages)
        {
            // With a null or empty list, _combinedMessages stays null, so Message returns null.
            if (messages != null)
            {
                foreach (MicroEngineMessage message in messages)
                {
                    _combinedMessages += message.Message;
                }
            }

            Messages = messages;
        }

        /// <summary>
        /// Gets the combined messages
        /// </summary>
        public override string Message
        {
            get { return _combinedMessages; }
        }

        /// <summary>
        /// Gets the messages
        /// </summary>
        public List<MicroEngineMessage> Messages { get; private set; }
    }
}
