/*
 * Matches a single token when any of several alternative comparers fully matches it. Alternatives
 * are asked in list order and the search stops at the first whose result includes FullMatch, so
 * later ones are not called for that token; a PartialMatch alone counts as no match. It keeps no
 * per-context state of its own and records the outcome with PushResultIfMatch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class AnySingleTokenComparer : CustomComparerBase
    {
        /// <summary>
        /// Alternatives in construction order; each one's Texts and Categories are merged into this
        /// comparer when it is added.
        /// </summary>
        private List<ITokenComparerPlus> _comparers = new List<ITokenComparerPlus>();

        public AnySingleTokenComparer(List<ITokenComparerPlus> comparers, bool optional = false)
            : base(string.Empty, false)
        {
            Optional = optional;

            SetComparers(comparers);
        }

        private void SetComparers(List<ITokenComparerPlus> comparers)
        {
            foreach (ITokenComparerPlus comparer in comparers)
            {
                AddComparer(comparer);
            }
        }
        
        private void AddComparer(ITokenComparerPlus comparer)
        {
            AddTexts(comparer.Texts);
            AddCategories(comparer.Categories);
            _comparers.Add(comparer);
        }

        public override string ToString(bool ignoreOptional)
        {
            StringBuilder sb = new StringBuilder(base.ToString(true));

            foreach (ITokenComparerPlus comparer in _comparers)
            {
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, comparer.ToString(true));
            }

            return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
        }

        /// <summary>
        /// Gives the clone the list CloneComparers builds from this instance's alternatives in
        /// place of the one base.Clone copied.
        /// </summary>
        public override object Clone()
        {
            AnySingleTokenComparer clone = (AnySingleTokenComparer)base.Clone();
            clone._comparers = TokenComparerPlus.CloneComparers(_comparers);
            return clone;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            // Initialize
            CompareResult result = CompareResult.NoMatch;

            // Exit on first comparator that matches fully
            foreach (ITokenComparerPlus comparer in _comparers)
            {
                // Tests the FullMatch bit, so an alternative returning PartialMatch|FullMatch also
                // ends the search, while the result is plain FullMatch.
                if ((comparer.EqualsPlus(searchContext, token) & CompareResult.FullMatch) == CompareResult.FullMatch)
                {
                    result = CompareResult.FullMatch;
                    break;
                }
            }

            // Done
            PushResultIfMatch(searchContext, result);
            return result;
        }
    }
}
