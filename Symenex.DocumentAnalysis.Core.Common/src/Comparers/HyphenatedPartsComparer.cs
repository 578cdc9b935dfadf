using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    /// <summary>
    /// Matches a name made of two parts joined by a hyphen or another separator, where the first part has one of
    /// the first part categories and the second part has one of the second part categories. Optionally the first
    /// part alone counts as a full match.
    /// 
    /// Once the first part has matched, a selection criteria on the next token makes the separators available to
    /// the search, so hyphenated names are not missed.
    /// </summary>
    public abstract class HyphenatedPartsComparer : CustomComparerBase
    {
        /// <summary>
        /// Held per instance, so extra separators apply only to the instance that was given them.
        /// </summary>
        private readonly HashSet<string> Separators = new HashSet<string>(StringHelper.HyphenStrings);
        private readonly HashSet<string> _firstPartCategories;
        private readonly HashSet<string> _secondPartCategories;
        private readonly bool _matchFirstPartAlone;
        /// <summary>
        /// Built from this instance's set, so it sees separators added later by the constructors.
        /// </summary>
        private readonly TokenSelectionCriteria TokenSelectCriteria;

        /// <summary>
        /// Member variable matchFirstPartAlone, specifies whether to treat the hyphen token as optional within the
        /// compare, i.e., whether to have a one/two parter or three parter result if the hyphenate and second
        /// part have not been passed.
        /// </summary>
        /// <param name="firstPartCategories"></param>
        /// <param name="secondPartCategories"></param>
        /// <param name="matchFirstPartAlone"></param>
        protected HyphenatedPartsComparer(HashSet<string> firstPartCategories, HashSet<string> secondPartCategories, bool matchFirstPartAlone)
            : base(firstPartCategories, true)
        {
            _firstPartCategories = firstPartCategories;
            _secondPartCategories = secondPartCategories;
            _matchFirstPartAlone = matchFirstPartAlone;
            TokenSelectCriteria = new TokenSelectionCriteria(null, false, true, Separators);
        }

        /// <summary>
        /// Member variable matchFirstPartAlone, specifies whether to treat the hyphen token as optional within the
        /// compare, i.e., whether to have a one/two parter or three parter result if the hyphenate and second
        /// part have not been passed.
        /// </summary>
        /// <param name="firstPartCategories"></param>
        /// <param name="secondPartCategories"></param>
        /// <param name="matchFirstPartAlone"></param>
        /// <param name="additionalSeparators"></param>
        protected HyphenatedPartsComparer(HashSet<string> firstPartCategories, HashSet<string> secondPartCategories, bool matchFirstPartAlone, HashSet<string> additionalSeparators)
            : this(firstPartCategories, secondPartCategories, matchFirstPartAlone)
        {
            if (additionalSeparators != null)
            {
                // UnionWith changes this instance's set, so extra separators apply only here.
                Separators.UnionWith(additionalSeparators);
            }
        }

        /// <summary>
        /// Member variable matchFirstPartAlone, specifies whether to treat the hyphen token as optional within the
        /// compare, i.e., whether to have a one/two parter or three parter result if the hyphenate and second
        /// part have not been passed.
        /// </summary>
        /// <param name="firstPartCategories"></param>
        /// <param name="secondPartCategories"></param>
        /// <param name="matchFirstPartAlone"></param>
        /// <param name="additionalSeparators"></param>
        protected HyphenatedPartsComparer(HashSet<string> firstPartCategories, HashSet<string> secondPartCategories, bool matchFirstPartAlone, params string[] additionalSeparators)
            : this(firstPartCategories, secondPartCategories, matchFirstPartAlone)
        {
            if (additionalSeparators != null)
            {
                Separators.UnionWith(additionalSeparators);
            }
        }

        /// <summary>
        /// Returns a string representation of the object's criteria
        /// </summary>
        /// <param name="ignoreOptional"></param>
        /// <returns></returns>
        public override string ToString(bool ignoreOptional)
        {
            var builder = new StringBuilder(base.ToString(true));
            TokenComparer.GetCriteria(builder, _firstPartCategories, "HPFC", false);
            TokenComparer.GetCriteria(builder, Separators, "SEP", false);
            TokenComparer.GetCriteria(builder, _secondPartCategories, "HPSC", false);
            if (_matchFirstPartAlone)
            {
                TokenComparer.GetCriteria(builder, "HPMF");
            }

            return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
        }

        /// <summary>
        /// Gets the token selection criteria object if there are results or returns null if no results
        /// </summary>
        /// <param name="searchContext"></param>
        /// <returns></returns>
        public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            // Separators are offered only after the first part has matched, when a separator may
            // follow.
            return GetResultsCount(searchContext) <= 0 ? null : TokenSelectCriteria;
        }

        protected virtual CompareResult PartsAdditionalProcessing(SearchContext searchContext, ISequentialTokenPlus token, CompareResult initialResult)
        {
            return initialResult;
        }

        /// <summary>
        /// Gets the result of the match
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;

            // The stacked result count tells the step: 0 first part, 1 separator, 2 second part;
            // with more results nothing matches.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    // The token is used without a null check, so callers must pass a token.
                    if (token.HasCategory(_firstPartCategories))
                    {
                        result = CompareResult.PartialMatch;
                        if (_matchFirstPartAlone)
                        {
                            result |= CompareResult.FullMatch;
                        }
                    }

                    result = PartsAdditionalProcessing(searchContext, token, result);

                    break;

                case 1:
                    // Separators are matched on exact text, with the comparison of the set's
                    // default comparer.
                    if (Separators.Contains(token.Text))
                    {
                        result = CompareResult.PartialMatch;
                    }

                    result = PartsAdditionalProcessing(searchContext, token, result);

                    break;

                case 2:
                    if (token.HasCategory(_secondPartCategories))
                    {
                        result = CompareResult.FullMatch;
                    }

                    result = PartsAdditionalProcessing(searchContext, token, result);
                    
                    // Only a pure full match clears the earlier results; a derived result that
                    // also holds PartialMatch keeps them.
                    if (result == CompareResult.FullMatch)
                    {
                        //Clear the stacked results of the earlier parts before the full match is pushed.
                        ChangeAllResults(searchContext, CompareResult.NoMatch);
                    }

                    break;
            }

            PushResultIfMatch(searchContext, result);
            return result;
        }
    }
}
