/*
 * Flattens an exception chain into one string of messages, outermost first, one per line. An
 * exception "A" with an inner "B" gives "A", a newline, then "B".
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    public static class ExceptionExtensions
    {
        public static string InnerMessagesCombined(this Exception exception)
        {
            string exceptionDetails = exception.Message;
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
                exceptionDetails += Environment.NewLine + exception.Message;
            }
            return exceptionDetails;
        }
    }
}
