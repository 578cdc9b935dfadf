/*
 * Supplies the unit patterns and the token comparers used to match them. A pattern token named
 * CurrencyName or UnitName becomes a comparer that accepts tokens tagged with those trigger names.
 * Any other pattern token falls back to the base comparer.
 */
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Units
{
    internal class DetectUnitSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get { return Shared.UnitPatterns; }
        }
        /// <summary>
        /// Literal pattern text is compared ordinally without regard to case, so a pattern word
        /// matches tokens in any capitalization.
        /// </summary>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            return new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase);
        }
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // The placeholder check also ignores case, so a pattern token "unitname" takes the
            // second branch. That branch accepts either of two names, letting one pattern slot
            // cover both MeasurementUnit and CommonTermUnitName tokens.
            if (string.Compare(tokenCondition.Text, "CurrencyName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus("CurrencyName", false);
            }
            else if (string.Compare(tokenCondition.Text, "UnitName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(new string[] { "MeasurementUnit", "CommonTermUnitName" }, false);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }
            return comparer;
        }
    }
}
