/*
 * Treats a list of alternative comparers as one pattern that matches a token when any still-active
 * alternative matches it, and lets multi-token alternatives go on matching over later tokens. Per
 * search context a State holds the active alternatives plus two parallel stacks of snapshots, one
 * entry for each matched token. EqualsPlus asks every active alternative, drops those that return
 * NoMatch or exactly FullMatch, ORs the partial and full flags into its result and pushes a
 * snapshot on a match. ReleaseResult pops the latest snapshot, releases the alternatives that
 * matched that token and restores the active list from before it, so releases undo matches in
 * last-in, first-out order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class AnyComparer : CustomComparerBase
    {
        #region Constructors

        /// <summary>
        /// Every alternative in construction order; it is never trimmed, and each reset copies the
        /// active list from it.
        /// </summary>
        private List<ITokenComparerPlus> _allComparers = new List<ITokenComparerPlus>();
        /// <summary>
        /// Each alternative's Texts and Categories are merged into this comparer before the
        /// alternative is stored.
        /// </summary>
        public AnyComparer(List<ITokenComparerPlus> comparers, bool optional = false)
            : base(string.Empty, true)
        {
            Optional = optional;

            SetComparers(comparers);
        }

        #endregion

        #region Properties

        internal IEnumerable<ITokenComparerPlus> Comparers
        {
            get { return _allComparers; }
        }

        #endregion

        #region Inner Types

        /// <summary>
        /// Per-search-context matching state, fetched through GetState&lt;State&gt;; the two stacks
        /// are created together on the first match and set back to null together on reset, so index
        /// i of each describes the same matched token.
        /// </summary>
        protected class State
        {
            public List<List<ITokenComparerPlus>> ComparersStack;
            public List<List<ITokenComparerPlus>> ActiveStack;
            /// <summary>
            /// The alternatives asked on the next token; it starts empty and is filled by
            /// ResetComparers before the first comparison.
            /// </summary>
            public List<ITokenComparerPlus> ActiveComparers = new List<ITokenComparerPlus>();

            public bool HasResults
            {
                get { return ComparersStack != null && ComparersStack.Count > 0; }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Renders the base criteria and then each alternative's criteria from ToString(true),
        /// separated by spaces, before optional formatting is applied.
        /// </summary>
        public override string ToString(bool ignoreOptional)
        {
            StringBuilder sb = new StringBuilder(base.ToString(true));

            foreach (ITokenComparerPlus comparer in _allComparers)
            {
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, comparer.ToString(true));
            }

            return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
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
            _allComparers.Add(comparer);
        }

        /// <summary>
        /// Returns the context to a fresh start, with every alternative active again and no
        /// snapshots.
        /// </summary>
        private void ResetComparers(SearchContext searchContext)
        {
            State state = GetState<State>(searchContext);

            state.ActiveComparers.Clear();
            state.ActiveComparers.AddRange(_allComparers);
            state.ComparersStack = null;
            state.ActiveStack = null;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Gives the clone the list CloneComparers builds from this instance's alternatives in
        /// place of the one base.Clone copied.
        /// </summary>
        public override object Clone()
        {
            AnyComparer clone = (AnyComparer)base.Clone();

            // Reset the clone
            clone._allComparers = TokenComparerPlus.CloneComparers(_allComparers);

            // Done
            return clone;
        }

        /// <summary>
        /// Example with alternatives A, B and C: if A returns PartialMatch, B returns FullMatch and
        /// C returns NoMatch, the result is PartialMatch|FullMatch, only A stays active for the
        /// next token, and the snapshot holds [A, B] with [A, B, C] as the list from before.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            State state = GetState<State>(searchContext);

            // Initialize
            CompareResult result = CompareResult.NoMatch;

            // Reset comparers when there are no results yet
            if (!HasResults(searchContext))
            {
                // With no results recorded for this context, no match is in progress, so every
                // alternative becomes active again.
                ResetComparers(searchContext);
            }

            // Copied before the loop trims the list, so ReleaseResult can restore exactly this
            // set.
            List<ITokenComparerPlus> activeBefore = new List<ITokenComparerPlus>(state.ActiveComparers);
            List<ITokenComparerPlus> matched = new List<ITokenComparerPlus>();
            bool hasPartial = false;
            bool hasFull = false;
            // Iterates over a copy because alternatives are removed from ActiveComparers inside
            // the loop.
            foreach (ITokenComparerPlus comparer in state.ActiveComparers.ToList())
            {
                CompareResult localResult = comparer.EqualsPlus(searchContext, token);

                if (localResult != CompareResult.NoMatch)
                {
                    matched.Add(comparer);
                }

                if ((localResult & CompareResult.FullMatch) > 0)
                {
                    hasFull = true;
                }

                if ((localResult & CompareResult.PartialMatch) > 0)
                {
                    hasPartial = true;
                }

                // An alternative stays active only while it is mid-match; one that returned
                // PartialMatch|FullMatch also stays, since that value is not equal to FullMatch
                // alone.
                if (localResult == CompareResult.NoMatch || localResult == CompareResult.FullMatch)
                {
                    state.ActiveComparers.Remove(comparer);
                }
            }

            if (hasPartial)
            {
                result |= CompareResult.PartialMatch;
            }
            if (hasFull)
            {
                result |= CompareResult.FullMatch;
            }

            if (result == CompareResult.NoMatch)
            {
                // Reset comparers on a failed match
                if (!state.HasResults)
                {
                    // Without earlier snapshots the attempt is abandoned and all alternatives come
                    // back; with snapshots the trimmed list is kept until ReleaseResult restores
                    // it.
                    ResetComparers(searchContext);
                }
            }
            else
            {
                // Each successful call pushes one base result and one snapshot, so each
                // ReleaseResult pops one of each.
                PushResultIfMatch(searchContext, result);

                // Push onto stack the active comparers when there was a match
                if (state.ComparersStack==null)
                {
                    state.ComparersStack = new List<List<ITokenComparerPlus>>();
                    state.ActiveStack = new List<List<ITokenComparerPlus>>();
                }
                // The snapshot records which alternatives matched this token, and which were
                // active before it.
                state.ComparersStack.Add(matched);
                state.ActiveStack.Add(activeBefore);
            }

            // Done
            return result;
        }

         /// <summary>
         /// Pops snapshots one at a time until the base reports no results; a null context is
         /// ignored.
         /// </summary>
         public override void ReleaseAllResults(SearchContext searchContext)
        {
            if (searchContext!=null)
            {
                while (HasResults(searchContext))
                {
                    ReleaseResult(searchContext);
                }
            }
        }
       /// <summary>
       /// A call with no snapshot stack does nothing here beyond the base release.
       /// </summary>
       public override void ReleaseResult(SearchContext searchContext)
        {
            State state = GetState<State>(searchContext);

            if (state.ComparersStack != null)
            {
                // Pop the most recent one off the stack and release it
                int indexLast = state.ComparersStack.Count - 1;

                // Releases only the alternatives that matched that token. Alternatives
                // removed earlier are not released here.
                if (indexLast >= 0)
                {
                    // Loop through and release each child comparer/descendant
                    foreach (var comparer in state.ComparersStack[indexLast])
                    {
                        comparer.ReleaseResult(searchContext);
                    }
                    // Restore the alternatives active before that token
                    state.ActiveComparers = state.ActiveStack[indexLast];
                    // Remove  from parent
                    state.ComparersStack.RemoveAt(indexLast);
                    state.ActiveStack.RemoveAt(indexLast);

                }
                // Also reached when the stack exists but is already empty, in which case only the
                // reset happens.
                if (state.ComparersStack.Count==0)
                {
                    // State is empty, all added comparers removed, therefore reset state
                    state.ActiveComparers.Clear();
                    state.ActiveComparers.AddRange(_allComparers);
                    state.ComparersStack = null;
                    state.ActiveStack = null;
                }
            }
            // Always call base implementation
            base.ReleaseResult(searchContext);
        }
        
        #endregion
    }
}
