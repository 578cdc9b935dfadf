/*
 * Matches a fixed sequence of child comparers, giving each consecutive token to one child. Per
 * search context a State holds the index of the child that gets the next token; a child returning
 * exactly FullMatch advances the index, and the group reports PartialMatch until its last child
 * completes, then FullMatch. Any other child result, including NoMatch and PartialMatch, is
 * returned unchanged without advancing. ReleaseResult returns the whole group to its first child
 * and releases every child.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class GroupComparer : CustomComparerBase
    {
        #region Fields

        /// <summary>
        /// Children in sequence order; the index reaching their count means the group is complete.
        /// </summary>
        private List<ITokenComparerPlus> _comparers = new List<ITokenComparerPlus>();

        #endregion

        #region Constructors

        public GroupComparer(List<ITokenComparerPlus> comparers, bool optional = false)
            : base(string.Empty, false)
        {
            Optional = optional;

            SetComparers(comparers);
        }

        #endregion

        #region Properties

        internal IEnumerable<ITokenComparerPlus> Comparers
        {
            get { return _comparers; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the first child's Texts and Categories are merged into this comparer, since a match
        /// can only begin with that child.
        /// </summary>
        private void SetComparers(List<ITokenComparerPlus> comparers)
        {
            bool isFirst = true;
            foreach (ITokenComparerPlus comparer in comparers)
            {
                if (isFirst)
                {
                    AddTexts(comparer.Texts);
                    AddCategories(comparer.Categories);
                    isFirst = false;
                }


                _comparers.Add(comparer);
            }
        }

        /// <summary>
        /// A single release resets the whole group, however many tokens had matched.
        /// </summary>
        public override void ReleaseResult(SearchContext searchContext)
        {
            State state = GetState<State>(searchContext);

            // Reset the group
            state.Index = 0;

            // Reset the group comparers
            foreach (ITokenComparerPlus comparer in _comparers)
            {
                comparer.ReleaseResult(searchContext);
            }

            // Continue with normal logic
            base.ReleaseResult(searchContext);
        }

        #endregion

        #region Overrides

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

        public override object Clone()
        {
            GroupComparer clone = (GroupComparer)base.Clone();
            clone._comparers = TokenComparerPlus.CloneComparers(_comparers);
            return clone;
        }

        /// <summary>
        /// Example with children X, Y and Z, each fully matching one token: the first token gives
        /// PartialMatch with index 1, the second PartialMatch with index 2 and the third FullMatch
        /// with index 3; a further token gets NoMatch until ReleaseResult resets the index.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            //Token Null Check
            if (token == null)

            {
                return CompareResult.NoMatch;
            }
            // Initialize
            CompareResult result = CompareResult.NoMatch;

            State state = GetState<State>(searchContext);

            if (state.Index < _comparers.Count)
            {
                result = _comparers[state.Index].EqualsPlus(searchContext, token);

                // A child returning PartialMatch|FullMatch is not equal to FullMatch, so it is
                // returned as is and the same child gets the next token.
                if (result == CompareResult.FullMatch)
                {
                    // Increment and return if anything is pending
                    state.Index++;

                    result = (state.Index == _comparers.Count ? CompareResult.FullMatch : CompareResult.PartialMatch);
                }
            }
            PushResultIfMatch(searchContext, result);

            return result;
        }

        #endregion


        #region Inner Types

        /// <summary>
        /// Per-context position in the sequence, starting at 0.
        /// </summary>
        private class State
        {
            public int Index;
        }

        #endregion
    }
}
