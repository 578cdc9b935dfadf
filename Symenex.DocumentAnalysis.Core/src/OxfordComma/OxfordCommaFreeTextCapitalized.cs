/*
 * Comparer for a capitalized free-text word in an Oxford-comma pattern. It has the same layout as
 * OxfordCommaFreeText, but its word comparer is built on the Word category, with Capitalized and
 * Preposition as its categories and "OCT" excluded. Its static comparers are shared across
 * instances.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    internal class OxfordCommaFreeTextCapitalized : GroupedTypeComparer
    {
        private static readonly TokenComparerPlus WordComparer;
        private static readonly TokenComparerPlus HyphonComparer;

        static OxfordCommaFreeTextCapitalized()
        {
            // Unlike the FreeText word comparer, this one is built from the Word category plus an
            // explicit Categories set. OxfordCommaSequenceMatchersBase also adds no "OCH"
            // exclusion when it creates this class.
            WordComparer = new TokenComparerPlus(false, NaturalLanguageProcessor.TokenCategory.Word, false, false, false) { NotCategories = new HashSet<string> { "OCT" }, Categories = new HashSet<string> { NaturalLanguageProcessor.TokenCategory.Capitalized, NaturalLanguageProcessor.TokenCategory.Preposition } };
            HyphonComparer = new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());
        }

        internal OxfordCommaFreeTextCapitalized(bool optional)
            : base(WordComparer, new List<ITokenComparerPlus> { HyphonComparer }, optional)
        {
            Optional = optional;
        }
    }
}
