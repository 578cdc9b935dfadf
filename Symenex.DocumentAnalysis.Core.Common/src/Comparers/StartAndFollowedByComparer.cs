using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    /// <summary>
    /// StartAndFollowedByComparer can be used to find a string of '<b>start sequence</b>' tokens which are followed
    /// by 0 or any number of '<b>following sequence</b>' tokens. The complete match result is given only if one or
    /// more start sequence tokens are followed immediately by a following sequence token.
    /// 
    /// The '<b>start sequence</b>' is a list of one or more <see cref="TokenComparerPlus"/>s which can be repeated as
    /// many times as it occurs.
    /// 
    /// The '<b>following sequence</b>' can include more than one <see cref="TokenComparerPlus"/>; but they can't 
    /// repeat, and in fact only the first <see cref="TokenComparerPlus"/> instance with a non-zero compare result 
    /// will be considered.
    /// </summary>
    public class StartAndFollowedByComparer : CustomComparerBase
    {
        /// <summary>
        /// Start comparers may repeat up to MaxRepeats times; only one following comparer is ever
        /// consulted per token.
        /// </summary>
        protected List<ITokenComparerPlus> StartComparers;
        protected List<ITokenComparerPlus> FollowingComparers;
        /// <summary>
        /// Caps how many start tokens one search may count; with the default of 20, a 21st start
        /// token gets no match.
        /// </summary>
        protected readonly int MaxRepeats;

        /// <summary>
        /// Per-search state holding how often the start comparers have matched
        /// </summary>
        protected class State
        {
            /// <summary>
            /// Kept per search context, so one instance can serve several searches at once without
            /// sharing counts.
            /// </summary>
            public int RepeatsCount;
        }

        /// <summary>
        /// Constructs an instance of the class and sets values for member variables
        /// </summary>
        /// <param name="startComparers"></param>
        /// <param name="followingComparers"></param>
        /// <param name="maxRepeats"></param>
        public StartAndFollowedByComparer(List<ITokenComparerPlus> startComparers, List<ITokenComparerPlus> followingComparers, int maxRepeats = 20)
            : base("", true)
        {
            // Both lists are created here and filled through the Add methods, so categories and
            // texts of the start comparers are merged into this comparer's own.
            StartComparers = new List<ITokenComparerPlus>();
            FollowingComparers = new List<ITokenComparerPlus>();
            MaxRepeats = maxRepeats;
            SetStartComparers(startComparers);
            SetFollowingComparers(followingComparers);
        }

        /// <summary>
        /// Returns a string representation of the object's criteria
        /// </summary>
        /// <param name="ignoreOptional"></param>
        /// <returns></returns>
        public override string ToString(bool ignoreOptional)
        {
            var builder = new StringBuilder(base.ToString(true));

            foreach (ITokenComparerPlus startComparer in StartComparers)
            {
                builder.Append(" ");
                TokenComparer.GetCriteria(builder, startComparer.ToString(true));
            }

            foreach (ITokenComparerPlus followingComparer in FollowingComparers)
            {
                builder.Append(" ");
                TokenComparer.GetCriteria(builder, followingComparer.ToString(true));
            }

            // Written with the invariant culture so the criteria text does not change with the
            // thread culture.
            TokenComparer.GetCriteria(builder, MaxRepeats.ToString(CultureInfo.InvariantCulture), "MR");

            return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
        }

        /// <summary>
        /// Adds each of the passed comparers as a start comparer
        /// </summary>
        /// <param name="startComparers"></param>
        private void SetStartComparers(List<ITokenComparerPlus> startComparers)
        {
            foreach (ITokenComparerPlus startComparer in startComparers)
            {
                AddStartComparer(startComparer);
            }
        }

        /// <summary>
        /// Adds a start comparer to the internal list and also copies its categories and texts to own categories
        /// and texts collection
        /// </summary>
        /// <param name="comparer"></param>
        protected void AddStartComparer(ITokenComparerPlus comparer)
        {
            StartComparers.Add(comparer);
            AddCategories(comparer.Categories);
            AddTexts(comparer.Texts);
        }

        /// <summary>
        /// Add following comparers to the list, up to and including the first non-optional one. A null entry ends
        /// the list.
        /// </summary>
        /// <param name="followingComparers"></param>
        private void SetFollowingComparers(List<ITokenComparerPlus> followingComparers)
        {
            foreach (ITokenComparerPlus followingComparer in followingComparers)
            {
                // A null entry ends the list at once; entries before it are kept.
                if (followingComparer != null)
                {
                    FollowingComparers.Add(followingComparer);
                }

                if (followingComparer == null)
                {
                    break;
                }

                // Optional entries are kept until the first required one, which is kept and ends
                // the list. For [opt A, opt B, C, D] the list holds A, B and C.
                if (!followingComparer.Optional)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Before passing to the base class method, reset the compare results by setting the state value to zero
        /// </summary>
        /// <param name="searchContext"></param>
        public override void ReleaseResult(SearchContext searchContext)
        {
            // The repeat count must be cleared on release, or the next match in the same search
            // would start near MaxRepeats.
            GetState<State>(searchContext).RepeatsCount = 0;
            base.ReleaseResult(searchContext);
        }

        /// <summary>
        /// Clones this instance and returns the clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = (StartAndFollowedByComparer) base.Clone();
            clone.FollowingComparers = CloneComparers(FollowingComparers);
            clone.StartComparers = CloneComparers(StartComparers);
            return clone;
        }

        private CompareResult CheckComparers(SearchContext searchContext, ISequentialTokenPlus token, List<ITokenComparerPlus> comparers, bool startComparers)
        {
            var result = CompareResult.NoMatch;
            State state = GetState<State>(searchContext);

            // Only the start list is capped; following comparers are still checked once the cap is
            // reached.
            if (startComparers && state.RepeatsCount >= MaxRepeats)
            {
                return result;
            }

            //Walk the list of comparers
            foreach (ITokenComparerPlus comparer in comparers)
            {
                //Stop at the first comparer that matches
                if (comparer.EqualsPlus(searchContext, token) != CompareResult.NoMatch)
                {
                    // Any non-zero child result, full or partial, is reported as a partial match;
                    // the full match is set only in EqualsPlus.
                    result = CompareResult.PartialMatch;

                    if (startComparers)
                    {
                        state.RepeatsCount++;
                    }

                    // The child's stacked result is released at once, so each token is judged
                    // afresh by the child rather than as part of a child sequence.
                    comparer.ReleaseResult(searchContext);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the compare results for the token based on the instance start and following comparers 
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;

            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            // A following token upgrades the last stacked result to a full match only when at
            // least one start token already matched.
            if ((GetResultsCount(searchContext) > 0) && CheckComparers(searchContext, token, FollowingComparers, false) != CompareResult.NoMatch)
            {
                SetLastResult(searchContext, CompareResult.FullMatch);
            }

            // The same token is also tried as a start token, so a token matching both can end one
            // sequence and continue it.
            if (CheckComparers(searchContext, token, StartComparers, true) != CompareResult.NoMatch)
            {
                result = CompareResult.PartialMatch;
            }

            PushResultIfMatch(searchContext, result);
            return result;
        }
    }
}
