/*
 * Group comparer for a bracketed addition to a UK statutory number. The group is an opening
 * parenthesis, then an uppercase token, then an integer, then a closing parenthesis, e.g. the
 * tokens "(", "S", "12", ")". Whether the whole group may be absent is set by the constructor's
 * optional flag.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK
{
    internal class StatutoryNumberAdditionalComparer : GroupComparer
    {
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", System.StringComparison.OrdinalIgnoreCase, false, false);
        private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", System.StringComparison.OrdinalIgnoreCase, false, false);
        private static readonly TokenComparerPlus TextComparer = new TokenComparerPlus(false, "Uppercase", false, false, false);

        /// <summary>
        /// The order of this list is the order the tokens are expected in.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers =
            new List<ITokenComparerPlus>
            {
                OpenParenthesisTextComparer,
                TextComparer, 
                NumberComparer,
                CloseParenthesisTextComparer, 
            };

        /// <summary>
        /// The comparer list is shared by all instances, and only the optional flag differs between
        /// them.
        /// </summary>
        public StatutoryNumberAdditionalComparer(bool optional) : base(Comparers, optional)
        {
        }
    }
}
