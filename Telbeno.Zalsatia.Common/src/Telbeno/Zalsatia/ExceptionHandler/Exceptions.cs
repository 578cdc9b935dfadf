using System;
using System.Runtime.Serialization;

namespace Telbeno.Zalsatia.ExceptionHandler
{
    /// <summary>The user is not signed in, or the service refused the session.</summary>
    [Serializable]
    public class TelbenoAuthenticationException : Exception
    {
        /// <summary>
        /// Only this exception brings its own default text; the others take the base Exception
        /// default.
        /// </summary>
        public TelbenoAuthenticationException() : base("The user is not authenticated.") { }
        public TelbenoAuthenticationException(string message) : base(message) { }
        public TelbenoAuthenticationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Needed so the runtime can rebuild the exception when it is deserialized; [Serializable]
        /// alone does not restore the base fields.
        /// </summary>
        protected TelbenoAuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A web service call failed.</summary>
    [Serializable]
    public class TelbenoServiceException : Exception
    {
        public TelbenoServiceException() { }
        public TelbenoServiceException(string message) : base(message) { }
        public TelbenoServiceException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Every exception in this file keeps this constructor, so any of them can cross a
        /// serialization boundary.
        /// </summary>
        protected TelbenoServiceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The job server refused or failed a submitted job; the message names the operation.</summary>
    [Serializable]
    public class JobSubmissionServerException : Exception
    {
        public JobSubmissionServerException() { }
        /// <summary>
        /// The operation name becomes Message as it stands, with nothing added.
        /// </summary>
        public JobSubmissionServerException(string operation) : base(operation) { }
        public JobSubmissionServerException(string operation, Exception innerException) : base(operation, innerException) { }
        protected JobSubmissionServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Gives the same text as Message, which here is the operation name passed in.
        /// </summary>
        public string JobSubmissionServerExceptionMessage { get { return Message; } }
    }

    /// <summary>The selection cannot be checked for cite format.</summary>
    [Serializable]
    public class CheckCiteFormatException : Exception
    {
        public CheckCiteFormatException() { }
        public CheckCiteFormatException(string message) : base(message) { }
        public CheckCiteFormatException(string message, Exception innerException) : base(message, innerException) { }
        protected CheckCiteFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A business rule or input failed.</summary>
    [Serializable]
    public class TelbenoBusinessException : Exception
    {
        public TelbenoBusinessException() { }
        public TelbenoBusinessException(string message) : base(message) { }
        public TelbenoBusinessException(string message, Exception innerException) : base(message, innerException) { }
        protected TelbenoBusinessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A table of authorities heading or entry is missing or invalid.</summary>
    [Serializable]
    public class TableOfAuthorityException : Exception
    {
        public TableOfAuthorityException() { }
        public TableOfAuthorityException(string message) : base(message) { }
        public TableOfAuthorityException(string message, Exception innerException) : base(message, innerException) { }
        protected TableOfAuthorityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
