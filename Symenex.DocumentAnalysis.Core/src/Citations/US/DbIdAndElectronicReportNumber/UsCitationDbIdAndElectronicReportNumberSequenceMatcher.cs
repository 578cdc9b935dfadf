/*
 * Supplies the shared database-ID and electronic-report-number patterns to the sequence matcher
 * base, and overrides how named pattern conditions become token comparers.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.US.DbIdAndElectronicReportNumber
{
    /// <summary>
    /// Maps the Year and ArabicNumber pattern conditions to category comparers. ArabicNumber
    /// matches tokens tagged Integer.
    /// </summary>
    public class UsCitationDbIdAndElectronicReportNumberSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns { get { return Shared.UsCitationDbIdAndElectronicReportNumbers; } }

        protected override Common.Comparers.ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            // Condition names are compared ordinal and case-insensitive, so "year" and "YEAR" both
            // select this comparer.
            if (String.Compare(tokenCondition.Text, "Year", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The matcher's current Optional flag is passed on to the new comparer.
                return new Common.Comparers.TokenComparerPlus(false, "Year", Optional);
            }
            if (String.Compare(tokenCondition.Text, "ArabicNumber", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new Common.Comparers.TokenComparerPlus(false, "Integer", Optional);
            }
            // Any other condition text is left to the base class.
            return base.GetComparer(tokenCondition, comparerCount);
        }
    }
}
