/*
 * Error details parsed from a failed reply. ToString joins the non-empty Message and
 * ExceptionMessage with a newline; with only one set it returns that text alone, and with neither
 * it returns an empty string.
 */
using System;

namespace Symenex.DocumentAnalysis.AnalysisClient.Exceptions
{
    /// <summary>
    /// Error details returned by the Api server
    /// </summary>
    public class ServerExceptionResponse
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }

        public override string ToString()
        {
            string returnvalue = string.Empty;
            
            if (! string.IsNullOrEmpty(Message))
            {
                returnvalue += Message;
            }

            if (!string.IsNullOrEmpty(ExceptionMessage))
            {
                if (returnvalue != string.Empty)
                {
                    returnvalue += Environment.NewLine;
                }
                returnvalue += ExceptionMessage;
            }

            return returnvalue;
        }
    }
}
