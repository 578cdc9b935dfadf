/*
 * Builds the token comparers for US court-name-and-date citation patterns taken from
 * Shared.UsCourtNameAndDate. GetComparer turns each named pattern condition into a category
 * comparer, a capitalized free-text group, or the base behaviour. The nested comparer classes
 * cover three cases: capitalized words joined by commas and hyphens, four-character integers such
 * as years, and a choice between a year-like integer and a date token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.US.CourtAndDate
{
    internal class UsCitationCourtAndDateSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns { get { return Shared.UsCourtNameAndDate; } }

        /// <summary>
        /// Condition names are compared case-insensitively, so "date" and "Date" both give the Date
        /// comparer. Most names map to a category of the same name, but JusticeName looks up
        /// PersonsName and JusticeLastName looks up Surname. Any name not listed falls through to
        /// the base comparer.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            if (String.Compare(tokenCondition.Text, "Date", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "Date", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "CourtsOfAppealsIdentifier", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "CourtsOfAppealsIdentifier", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "CourtsOfAppeals", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "CourtsOfAppeals", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "UsDistrict", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "UsDistrict", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "UsTerritory", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "UsTerritory", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "JusticeTitle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "JusticeTitle", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "JusticeName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "PersonsName", Optional, true);
            }
            if (String.Compare(tokenCondition.Text, "JusticeLastName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new TokenComparerPlus(false, "Surname", Optional, true);
            }
            // Unlike the other branches, this one returns a grouped comparer instead of a
            // single-category comparer.
            if (String.Compare(tokenCondition.Text, "FreeTextCapitalized", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new FreeTextCapitalized(Optional);
            }
            return base.GetComparer(tokenCondition, comparerCount);
        }

        // for methods like use ,def., 2nd Cir. Jan. 28, 2013 (unreported)
        internal class FreeTextCapitalized : GroupedTypeComparer
        {
            /// <summary>
            /// Matches a literal comma, compared with ordinal ignore-case.
            /// </summary>
            private static readonly TokenComparerPlus CommaTextComparer = new TokenComparerPlus(",",
                                                                                                StringComparison.
                                                                                                    OrdinalIgnoreCase,
                                                                                                true);

            private static readonly TokenComparerPlus WordComparer = new TokenComparerPlus(false, "Capitalized",
                                                                                                    true);


            /// <summary>
            /// Matches any character in Common.Characters.Hyphens, passed as an array.
            /// </summary>
            private static readonly TokenComparerPlus HyphonComparer = new TokenComparerPlus(true, false, false, false,
                                                                                            Common.Characters.Hyphens.ToArray());

            /// <summary>
            /// Capitalized words form the main comparer, and commas and hyphens are the companion
            /// comparers in the group. This lets free text such as a court abbreviation with
            /// punctuation be taken as one run.
            /// </summary>
            internal FreeTextCapitalized(bool optional)
                : base(WordComparer, new List<ITokenComparerPlus> { CommaTextComparer, HyphonComparer }, optional)
            {
                Optional = optional;
            }
        }


        /// <summary>
        /// Accepts a token only when the base Integer category comparer gives FullMatch or
        /// FullMatch combined with PartialMatch, and the text is exactly four characters long. For
        /// example, "2013" gives FullMatch, while "13" or "20130" give NoMatch.
        /// </summary>
        internal class TokenCompererPlusInteger4 : TokenComparerPlus
        {
            internal TokenCompererPlusInteger4()
                : base(false, "Integer", false)
            {
            }

            public override CompareResult EqualsPlus(Common.SearchContext searchContext,
                                                     Common.Plus.ISequentialTokenPlus token)
            {
                // A FullMatch | PartialMatch from the base comparer is accepted as well as FullMatch,
                // but either way the result is upgraded to FullMatch once the length check passes.
                if (base.EqualsPlus(searchContext, token) != CompareResult.FullMatch &&
                    base.EqualsPlus(searchContext, token) != (CompareResult.FullMatch | CompareResult.PartialMatch))
                {
                    return CompareResult.NoMatch;
                }
                // The length test counts characters of the raw text, so a value written as "2,013"
                // is five characters long and fails.
                if (String.IsNullOrEmpty(token.Text) || token.Text.Length != 4)
                {
                    return CompareResult.NoMatch;
                }
                return CompareResult.FullMatch;
            }
        }

        /// <summary>
        /// Accepts a single token matched by either the four-character integer comparer or the Date
        /// category comparer. The integer comparer is listed first in the list handed to
        /// AnySingleTokenComparer.
        /// </summary>
        internal class DateOrInteger4 : AnySingleTokenComparer
        {
            private static readonly TokenComparerPlus DateComparer = new TokenComparerPlus(false, "Date", false, true);

            private static readonly TokenComparerPlus Integer4Comparer = new TokenCompererPlusInteger4();

            internal DateOrInteger4(bool optional)
                : base(new List<ITokenComparerPlus> { Integer4Comparer, DateComparer }, optional)
            {
                Optional = optional;
            }
        }
    }
}
