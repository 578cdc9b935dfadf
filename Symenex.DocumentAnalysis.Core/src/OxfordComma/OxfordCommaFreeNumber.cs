/*
 * Matches a numeric list item for the serial-comma sequence patterns: a math-number token, with
 * hyphen tokens allowed as joiners, built from two comparers that every instance shares.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    /// <summary>
    /// Matches numeric list items, which may be joined by hyphens. Tokens tagged as trigger words
    /// are excluded.
    /// </summary>
    internal class OxfordCommaFreeNumber : GroupedTypeComparer
    {
        private static readonly TokenComparerPlus NumberComparer;
        private static readonly TokenComparerPlus HyphonComparer;

        static OxfordCommaFreeNumber()
        {
            // Tokens that the trigger tree tagged "OCT" are refused here, so a trigger word never
            // counts as a number item.
            NumberComparer = new TokenComparerPlus(false, NaturalLanguageProcessor.TokenCategory.MathNumber, false, false, false) { NotCategories = new HashSet<string> { "OCT" } };
            HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
        }

        /// <summary>
        /// Instances differ only in whether the item is optional.
        /// </summary>
        internal OxfordCommaFreeNumber(bool optional)
            : base(NumberComparer, new List<ITokenComparerPlus> { HyphonComparer }, optional)
        {
            Optional = optional;
        }
    }
}
