using System;

namespace Symenex.DocumentAnalysis.AnalysisClient.Exceptions
{
    /// <summary>
    /// Exception to indicate an exception has occured at the Api server
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }
    }
}
