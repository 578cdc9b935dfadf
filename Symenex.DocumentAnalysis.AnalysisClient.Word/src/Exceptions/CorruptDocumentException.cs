/*
 * Wraps a caught exception as the inner exception under the fixed message "Corrupt Document".
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Exceptions
{
    using System;

    public class CorruptDocumentException : Exception
    {
        public CorruptDocumentException(Exception ex)
            : base("Corrupt Document", ex)
        {
        }
    }
}
