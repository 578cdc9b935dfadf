/*
 * Holds a first and a last table token as a read-only pair, set once through the constructor.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal struct TableTokenBoundary
    {
        internal TableTokenBoundary(ISequentialTokenPlus firstToken, ISequentialTokenPlus lastToken)
        {
            FirstToken = firstToken;
            LastToken = lastToken;
        }

        internal ISequentialTokenPlus FirstToken { get; }

        internal ISequentialTokenPlus LastToken { get; }
    }
}
