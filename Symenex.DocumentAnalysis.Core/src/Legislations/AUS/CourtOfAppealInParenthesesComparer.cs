/*
 * Matches the fixed phrase "( Court of Appeal )" by giving GroupComparer an ordered list of five
 * literal token comparers, one for each word or parenthesis, together with the optional flag.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS
{
    internal class CourtOfAppealInParenthesesComparer : GroupComparer
    {
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(");
        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")");

        /// <summary>
        /// The list is static, so every instance, optional or not, shares the same comparer
        /// objects.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
                                                                     {
                                                                         OpenParenthesisTextComparer,
                                                                         new TokenComparerPlus("Court"),
                                                                         new TokenComparerPlus("of"),
                                                                         new TokenComparerPlus("Appeal"),
                                                                         CloseParenthesisTextComparer
                                                                     };
        
        /// <summary>
        /// Instances differ only in the optional flag.
        /// </summary>
        public CourtOfAppealInParenthesesComparer(bool optional)
            : base(Comparers, optional)
        {
        }
    }
}
