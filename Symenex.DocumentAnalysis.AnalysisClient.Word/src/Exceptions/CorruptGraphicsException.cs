/*
 * Carries a caught exception as its inner exception, with the message "Corrupt Document".
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Exceptions
{
    using System;

    public class CorruptGraphicsException : Exception
    {
        public CorruptGraphicsException(Exception ex)
            : base("Corrupt Document", ex)
        {
        }
    }
}
