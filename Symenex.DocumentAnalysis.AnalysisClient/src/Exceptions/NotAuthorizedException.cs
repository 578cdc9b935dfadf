/*
 * Thrown for 401 or 403 replies, and for login pages returned in place of JSON.
 */
using System;

namespace Symenex.DocumentAnalysis.AnalysisClient.Exceptions
{
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException()
            : base("Not Authorized")
        {
        }
    }
}
