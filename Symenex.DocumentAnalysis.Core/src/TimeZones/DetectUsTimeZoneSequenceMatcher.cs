/*
 * Supplies the token comparers for the US time zone patterns in Shared.UsTimeZonePatterns. Literal
 * pattern tokens are compared by their text, ignoring case. A TimeZone placeholder, in any case,
 * matches tokens with the UsTimeZonePart category that DetectUsTimeZonesMatcher gives its
 * triggers.
 */
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.TimeZones
{
    internal class DetectUsTimeZoneSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get { return Shared.UsTimeZonePatterns; }
        }

        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            // Built for each token from that token's own text, so "abc" and "ABC" compare equal.
            return (new TokenComparerPlus(token.Text, StringComparison.OrdinalIgnoreCase, false, false));
        }

        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;

            if (string.Compare(tokenCondition.Text, "TimeZone", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "UsTimeZonePart", Optional, true, false);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return (comparer);
        }
    }
}
