/*
 * Outcome of a token comparison: NoMatch is 0, FullMatch is 1 and PartialMatch is 2.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    [Flags]
    public enum CompareResult
    {
        NoMatch,
        FullMatch,
        PartialMatch
    }
}
