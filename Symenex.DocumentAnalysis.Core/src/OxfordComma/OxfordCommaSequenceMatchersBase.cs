/*
 * Turns named conditions in an Oxford-comma sequence pattern into comparers. The name is compared
 * case-insensitively against FreeText, FreeTextCapitalized, FreeNumber, FreeTextNumber,
 * OxfordCommaTrigger and Comma, and any other name goes to the base implementation. Each call
 * builds a new comparer that carries the matcher's Optional flag. The FreeText, FreeNumber,
 * FreeTextNumber and Comma comparers reject tokens tagged "OCH", so tokens already claimed by the
 * hits pass cannot match them. The FreeTextCapitalized and trigger comparers have no such
 * exclusion.
 */
using System;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Environment = System.Environment;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    internal abstract class OxfordCommaSequenceMatchersBase : SequenceMatcherBase
    {
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            if (String.Compare(tokenCondition.Text, "FreeText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new OxfordCommaFreeText(Optional) { NotCategories = new System.Collections.Generic.HashSet<string> { "OCH" } };
            }
            else if (String.Compare(tokenCondition.Text, "FreeTextCapitalized", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new OxfordCommaFreeTextCapitalized(Optional);
            }
            else if (String.Compare(tokenCondition.Text, "FreeNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new OxfordCommaFreeNumber(Optional) { NotCategories = new System.Collections.Generic.HashSet<string> { "OCH" } };
            }
            else if (String.Compare(tokenCondition.Text, "FreeTextNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new OxfordCommaFreeTextNumber(Optional) { NotCategories = new System.Collections.Generic.HashSet<string> { "OCH" } };
            }
            else if (String.Compare(tokenCondition.Text, "OxfordCommaTrigger", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches tokens carrying the "OCT" trigger category. Under EnforcedCategories,
                // "OCT" maps to a set holding Lowercase.
                comparer = new TokenComparerPlus(false, "OCT", Optional, false, false);
                comparer.EnforcedCategories = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>();
                comparer.EnforcedCategories["OCT"] = new System.Collections.Generic.HashSet<string>(new[] { NaturalLanguageProcessor.TokenCategory.Lowercase });
            }
            else if (String.Compare(tokenCondition.Text, "Comma", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches a literal "," token that is not tagged "OCH".
                comparer = new TokenComparerPlus(true, ",", Optional, false, false) { NotCategories = new System.Collections.Generic.HashSet<string> { "OCH" } };
            }
            else
            {
                // Any unrecognized name, including a misspelled one, falls through here instead of
                // raising an error.
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }
    }
}
