/*
 * Builds comparers for US docket number patterns from Shared.UsDocketNumber. GetComparer maps
 * Uppercase and MixedLettersAndDigits to category comparers. Any condition beginning with
 * "Integer" becomes an IntegerLengthComparer whose length is parsed from the rest of the name.
 * IntegerLengthComparer first requires a full Integer category match, then requires an exact
 * character length with no comma.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber
{
    internal class IntegerLengthComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus ArabicNumberComparer = new TokenComparerPlus(false, "Integer", false);
        private readonly int _length;

        internal IntegerLengthComparer(string tokenCategory, bool optional, int length):base(tokenCategory, false)
        {
            Optional = optional;
            _length = length;
        }

        /// <summary>
        /// Only a FullMatch from the Integer comparer can survive; any weaker result is passed on
        /// unchanged. With a length of 5, "12345" stays FullMatch, while "1234" and "12,34" become
        /// NoMatch. The final status is pushed to the search context before it is returned.
        /// </summary>
        public override CompareResult EqualsPlus(Common.SearchContext searchContext, Common.Plus.ISequentialTokenPlus token)
        {
            var status = ArabicNumberComparer.EqualsPlus(searchContext, token);
            if (status == CompareResult.FullMatch)
            {
                if (token.Text.Contains(",") == true || token.Text.Length != _length)
                {
                    status = CompareResult.NoMatch;
                }
            }
            PushResultIfMatch(searchContext, status);
            return status;
        }

        /// <summary>
        /// Adds the required length to the base description with the "L" marker, so comparers with
        /// different lengths produce different text.
        /// </summary>
        public override string ToString(bool ignoreOptional)
        {
            var result = new System.Text.StringBuilder(base.ToString(true));
            TokenComparer.GetCriteria(result, _length.ToString(System.Globalization.CultureInfo.InvariantCulture), "L");
            return ApplyOptionalFormattingIfRequired(result, ignoreOptional);
        }
    }

    public class UsCitationDocketNumberSequenceMatcher : SequenceMatcherBase
    {
        private const string IntegerFollowedByInteger = "Integer";
        protected const int DefaultMaxNumberOfDigits = 7;

        protected override IEnumerable<string> Patterns { get { return Shared.UsDocketNumber; } }

        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            if (String.Compare(tokenCondition.Text, "Uppercase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "Uppercase", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "MixedLettersAndDigits", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "MixedLettersAndDigits", Optional, true);
            }
            // Checked after the two exact names and matched by prefix, case-insensitively, so
            // "Integer5" and "integer" both reach this branch.
            if (tokenCondition.Text.StartsWith(IntegerFollowedByInteger, StringComparison.OrdinalIgnoreCase))
            {
                return GetIntegerFollowedByComparer(tokenCondition.Text, IntegerFollowedByInteger, IntegerFollowedByInteger, Optional);
            }
            return base.GetComparer(tokenCondition, comparerCount);
        }

        /// <summary>
        /// The text after the keyword is parsed as the digit count. "Integer5" gives 5. Plain
        /// "Integer" leaves an empty suffix, which fails TryParse and falls back to
        /// DefaultMaxNumberOfDigits, 7. The parsed number is used as the exact length the comparer
        /// requires.
        /// </summary>
        private static ITokenComparerPlus GetIntegerFollowedByComparer(string tokenCondition, string keyword, string tokenCategory, bool optional)
        {
            int maxNumberOfDigits;
            if (!Int32.TryParse(tokenCondition.Substring(keyword.Length), out maxNumberOfDigits))
            {
                maxNumberOfDigits = DefaultMaxNumberOfDigits;
            }
            return new IntegerLengthComparer(tokenCategory, optional, maxNumberOfDigits);
        }
    }
}
