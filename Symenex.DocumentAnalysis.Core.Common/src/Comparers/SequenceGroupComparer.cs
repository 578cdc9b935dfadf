/*
 * Wraps a GroupComparer so that its sequence can repeat within one search. Each token goes to the
 * group; when the group completes with FullMatch, the result gains PartialMatch as well, the group
 * is released back to its first child and ResetLastFullMatch is called, so the following token
 * starts a new round. Releasing this comparer also releases the group.
 */
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class SequenceGroupComparer : CustomComparerBase
    {
        #region Fields

        /// <summary>
        /// Must be set before EqualsPlus, ReleaseResult, ToString or Clone are used; the protected
        /// constructor leaves it null for a subclass to fill through SetGroupComparer.
        /// </summary>
        private GroupComparer _groupComparer;

        #endregion

        #region Constructors

        public SequenceGroupComparer(GroupComparer groupComparer)
            : base(string.Empty, true)
        {
            SetGroupComparer(groupComparer);
        }

        protected SequenceGroupComparer()
            : base(string.Empty, true)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Merges the group's Categories and Texts into this comparer and then keeps the group.
        /// </summary>
        protected void SetGroupComparer(GroupComparer groupComparer)
        {
            AddCategories(groupComparer.Categories);
            AddTexts(groupComparer.Texts);
            _groupComparer = groupComparer;
        }

        public override void ReleaseResult(SearchContext searchContext)
        {
            // Reset the group comparers
            _groupComparer.ReleaseResult(searchContext);

            // Continue with normal logic
            base.ReleaseResult(searchContext);
        }

        #endregion

        #region Overrides

        public override string ToString(bool ignoreOptional)
        {
            StringBuilder sb = new StringBuilder(base.ToString(true));
            TokenComparer.GetCriteria(sb, _groupComparer.ToString(true));
            return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
        }

        public override object Clone()
        {
            SequenceGroupComparer clone = (SequenceGroupComparer)base.Clone();
            clone._groupComparer = (GroupComparer)_groupComparer.Clone();
            return clone;
        }

        /// <summary>
        /// Example with a group of X then Y: X's token gives PartialMatch, Y's token gives
        /// FullMatch|PartialMatch and resets the group, so the next token is tried against X again.
        /// A null token goes to the group, which returns NoMatch.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // Ignoring optional
            CompareResult result = _groupComparer.EqualsPlus(searchContext, token);

            if (result == CompareResult.FullMatch)
            {
                // Also flag a partial match
                result |= CompareResult.PartialMatch;

                // Reset the group
                _groupComparer.ReleaseResult(searchContext);

                // Reset so that the whole comparer can be applied again
                ResetLastFullMatch(searchContext);
            }

            PushResultIfMatch(searchContext, result);

            return result;
        }


      
        #endregion
    }
}
