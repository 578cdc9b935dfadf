/*
 * Matches, as a wildcard, a run of non-Date tokens that stays within one sentence. The run can
 * only begin on a token that shares its sentence with the token before it. Once the comparer holds
 * results, it offers a token selection criteria that includes ","; before that it returns none.
 */
using Symenex.DocumentAnalysis.Core.Comparers;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS
{
    class TextBeforeDateComparer : TokenComparerPlus
    {
        /// <summary>
        /// Built once and reused. The set with "," is the only selection detail spelled out here.
        /// </summary>
        private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, true, true, new HashSet<string> { "," });

        public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            // The criteria applies only after the first token has matched; before that, null
            // leaves selection to the default.
            if (GetResultsCount(searchContext) > 0)
            {
                return TokenSelectCriteria;
            }
            return null;
        }

        public TextBeforeDateComparer(
            Boolean optional)
            : base(false, optional, true, true)
        {
            // Any token carrying the Date category is refused, so the run stops where the date
            // begins.
            AddNotCategories("Date");
            IsWildcard = true;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            var previous = token.Previous;
            // A token whose previous token lies in another sentence is refused.
            if ((previous != null) && (previous.SentenceNumber != token.SentenceNumber))
            {
                return CompareResult.NoMatch;
            }

            return base.EqualsPlus(searchContext, token);
        }
    }
}
