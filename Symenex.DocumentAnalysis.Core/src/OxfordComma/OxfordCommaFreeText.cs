/*
 * Comparer for one free-text word in an Oxford-comma pattern. A word must fall in the
 * IncludeInOxfordCommaWord categories and must not carry "OCT", with a hyphen comparer passed as
 * the secondary list. Both comparers are static, built once and shared by every instance.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Categories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    internal class OxfordCommaFreeText : GroupedTypeComparer
    {
        private static readonly TokenComparerPlus WordComparer;
        private static readonly TokenComparerPlus HyphonComparer;

        static OxfordCommaFreeText()
        {
            WordComparer = new TokenComparerPlus(SpecializedTokenCategories.IncludeInOxfordCommaWord, false) { NotCategories = new HashSet<string> { "OCT" } };
            HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
        }

        internal OxfordCommaFreeText(bool optional)
            : base(WordComparer, new List<ITokenComparerPlus> { HyphonComparer }, optional)
        {
            // Optional is also passed to the base constructor; it is set again here after that
            // constructor runs.
            Optional = optional;
        }
    }
}
