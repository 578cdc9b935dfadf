using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    /// <summary>
    /// Token comparer implementing the TOKEN* wildcard 
    /// </summary>
    public class TextBeforeLegislationComparer : TokenComparerPlus
    {
        /// <summary>
        /// The empty stop set means selection is not cut off at any particular text once matching
        /// has begun.
        /// </summary>
        private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria((HashSet<string>)null, true, true, new HashSet<string>());

        /// <summary>
        /// Returns a TokenSelectionCriteria object if there are any contexts in the 
        /// searchContext that have begun an attempt to match, otherwise null.
        /// </summary>
        public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            return GetResultsCount(searchContext) > 0 ? TokenSelectCriteria : null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBeforeLegislationComparer"/> class.
        /// </summary>
        /// <param name="optional">Indicates whether this comparer is optional</param>
        public TextBeforeLegislationComparer(bool optional) : base(false, optional, true, true)
        {
            // Legislation-name tokens are excluded, so the wildcard stops before the statute name
            // and does not swallow it.
            this.AddNotCategories("UsLegislation");
            this.AddNotCategories("UkLegislation");
            this.AddNotCategories("CaLegislation");
            this.AddNotCategories("AusLegislation");
            this.AddNotCategories("NzLegislation");
            // Marks this comparer as a wildcard, so it can take a run of tokens.
            IsWildcard = true;
        }

        /// <summary>
        /// Rejects tokens that start a new sentence, otherwise compares as the base comparer
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            var previousToken = token.Previous;
            // Unlike PublicationInfoComparer, a colon gives no exception here; any sentence break
            // ends the wildcard.
            if (previousToken != null && previousToken.SentenceNumber != token.SentenceNumber)
            {
                return CompareResult.NoMatch;
            }

            return base.EqualsPlus(searchContext, token);
        }
    }

    /// <summary>
    /// TokenComparer that matches the words 'Rule' or 'Rules', rejecting a token tagged with the
    /// category TermInstance when a neighbouring token is tagged with the same category.
    /// </summary>
    public class RuleSpecifierComparer : TokenComparerPlus
    {
        public RuleSpecifierComparer() : base(true, new HashSet<string> {"Rule", "Rules"}, false) { }

        /// <summary>
        /// Compares the token, rejecting adjacent TermInstance tokens
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            // A lone "Rule" tagged TermInstance is still accepted; it is rejected only when it
            // sits next to another TermInstance token, which suggests it is part of a defined
            // term.
            if (token.HasCategory("TermInstance"))
            {
                var prevToken = token.Previous;
                var nextToken = token.Next;

                // && binds tighter than ||, so each side checks its own neighbour for null before
                // testing the category.
                if (prevToken != null && prevToken.HasCategory("TermInstance") ||
                    nextToken != null && nextToken.HasCategory("TermInstance"))
                {
                    return CompareResult.NoMatch;
                }
            }

            return base.EqualsPlus(searchContext, token);
        }
    }
}
