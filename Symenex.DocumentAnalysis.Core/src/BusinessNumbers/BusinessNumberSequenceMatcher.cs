/*
 * Supplies the Australian business number patterns from Shared and maps their condition words to
 * the comparers that check each number format, leaving any other condition to the base class.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
    internal class BusinessNumberSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get { return Shared.AustralianBusinessNumbers; }
        }

        /// <summary>
        /// Condition names are matched ignoring case, and each call builds a new comparer; the
        /// business number comparer gets a new AustralianBusinessNumberValidator to check its
        /// eleven digits.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            if (String.Compare(tokenCondition.Text, "AustralianCompanyNumberOrAustralianTaxFileNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new AustralianCompanyNumberOrAustralianTaxFileNumberComparer("Integer");
            }

            else if (String.Compare(tokenCondition.Text, "AustralianBusinessNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                var validator = new AustralianBusinessNumberValidator();
                comparer = new AustralianBusinessNumberComparer("Integer", validator);
            }
            else if (String.Compare(tokenCondition.Text, "NewZealandBusinessNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new NewZealandBusinessNumberComparer("Integer", null);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }
    }
}
