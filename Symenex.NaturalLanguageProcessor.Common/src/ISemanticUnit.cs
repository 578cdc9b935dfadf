/*
 * Contract for a span of sequential tokens: its first and last tokens, a settable expression level
 * and message, and two text views of the span.
 */
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public interface ISemanticUnit
    {
        IList<ISequentialToken> Tokens { get; }
        ISequentialToken HeadToken { get; }
        ISequentialToken TailToken { get; }
        double ExpressionLevel { get; set; }
        string Message { get; set; }
        string BaseLexView { get; }
        string LexView { get; }
    }
}
