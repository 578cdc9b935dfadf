using System;

namespace Symenex.DocumentAnalysis.AnalysisClient.Exceptions
{
    /// <summary>
    /// This exception indicates that there was a problem with the response returned from the analysis request
    /// </summary>
    public class ResponseDeserializationException : Exception
    {
        /// <summary>
        /// Wraps the parse failure as the inner exception, while the message stays generic.
        /// </summary>
        public ResponseDeserializationException(Exception innerException) : base("An error occurred while reading the server response", innerException)
        {
        }
    }
}
