/*
 * Wraps a caught exception as the inner exception; its message is also "Corrupt Document".
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Exceptions
{
    using System;

    public class GetXmlOutOfMemoryException : Exception
    {
        public GetXmlOutOfMemoryException(Exception ex)
            : base("Corrupt Document", ex)
        {
        }
    }
}
