/*
 * Supplies the written-number patterns from the shared dictionaries and the comparers used to
 * match tokens against them. Token text is compared ignoring case. The pattern token
 * AndCardinalNumbers is matched by an AndCardinalNumbersComparer built with Optional, while every
 * other pattern token gets the base comparer.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using static Symenex.DocumentAnalysis.Core.Currency.NegotiablesSequenceMatchers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.WrittenNumbers
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectWrittenNumberSequenceMatcher : SequenceMatcherBase
    {
        /// <summary>
        /// _patterns
        /// </summary>
        protected override IEnumerable<string> Patterns => Shared.WrittenNumberPatterns;

        /// <summary>
        /// GetEnforcedTextComparer
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            return new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase, false);
        }
        
        /// <summary>
        /// GetComparer
        /// </summary>
        /// <param name="patternToken"></param>
        /// <param name="comparerCount"></param>
        /// <returns></returns>
        protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // The placeholder name itself is compared ignoring case, so any casing of it in the
            // patterns selects the special comparer.
            if (string.Compare(patternToken.Text, "AndCardinalNumbers", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new AndCardinalNumbersComparer(Optional);
            }
            else
            {
                comparer = base.GetComparer(patternToken,comparerCount);
            }
            return comparer;
        }
    }
}
