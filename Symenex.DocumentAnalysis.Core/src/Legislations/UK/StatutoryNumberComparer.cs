/*
 * Group comparer for a UK statutory number of the form integer, "/" and integer, e.g. the tokens
 * "2005", "/", "12". The group can be made optional through the constructor.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK
{
    internal class StatutoryNumberComparer : GroupComparer
    {
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        private static readonly TokenComparerPlus SlashTextComparer = new TokenComparerPlus("/", System.StringComparison.OrdinalIgnoreCase, false, false);

        /// <summary>
        /// The same NumberComparer instance is used for both integers, so both are checked against
        /// the Integer category.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers =
            new List<ITokenComparerPlus>
            {
                NumberComparer,
                SlashTextComparer, 
                NumberComparer
            };

        public StatutoryNumberComparer(bool optional) : base(Comparers, optional)
        {
        }
    }
}
