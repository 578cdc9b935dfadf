/*
 * Matches a run of tokens in which each token is matched by at least one of a set of start
 * comparers, up to a limit of MaxRepeats tokens per search context. Every accepted token gives
 * PartialMatch and never FullMatch, while FullMatch is what gets pushed into the result history. A
 * child that matches is released straight after testing, so it starts fresh on the next token. A
 * State per search context counts the accepted tokens, and ReleaseResult sets that count back to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class StartComparer : CustomComparerBase
    {
        #region Fields

        /// <summary>
        /// Alternatives tried in list order for each token; the first to return anything other than
        /// NoMatch decides.
        /// </summary>
        protected List<ITokenComparerPlus> StartComparers;
        /// <summary>
        /// Upper bound on tokens accepted per search context; the default is 20.
        /// </summary>
        protected readonly int MaxRepeats;

        #endregion

        #region Constructors

        public StartComparer(List<ITokenComparerPlus> startComparers, int maxRepeats = 20)
            : base(string.Empty, true)
        {
            StartComparers = new List<ITokenComparerPlus>();

            MaxRepeats = maxRepeats;

            SetStartComparers(startComparers);
        }

        #endregion

        #region Methods

        public override string ToString(bool ignoreOptional)
        {
            StringBuilder sb = new StringBuilder(base.ToString(true));

            foreach (ITokenComparerPlus comparer in StartComparers)
            {
                sb.Append(" ");
                TokenComparer.GetCriteria(sb, comparer.ToString(true));
            }

            // Appends MaxRepeats labelled MR, formatted with the invariant culture so the text
            // does not vary by locale.
            TokenComparer.GetCriteria(sb, MaxRepeats.ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture), "MR");

            return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
        }

        private void SetStartComparers(List<ITokenComparerPlus> startComparers)
        {
            foreach (ITokenComparerPlus comparer in startComparers)
            {
                AddStartComparer(comparer);
            }
        }

        protected void AddStartComparer(ITokenComparerPlus comparer)
        {
            StartComparers.Add(comparer);
            AddCategories(comparer.Categories);
            AddTexts(comparer.Texts);
        }

        /// <summary>
        /// Clears the counter on any single release, not only the last one.
        /// </summary>
        public override void ReleaseResult(SearchContext searchContext)
        {
            State state = GetState<State>(searchContext);

            state.RepeatsCount = 0;

            base.ReleaseResult(searchContext);
        }

        #endregion

        #region Overrides

        public override object Clone()
        {
            StartComparer clone = (StartComparer)base.Clone();
            clone.StartComparers = TokenComparerPlus.CloneComparers(StartComparers);
            return clone;
        }

        /// <summary>
        /// Returns PartialMatch for the first comparer that matches at all, or NoMatch; the repeat
        /// limit and the counter apply only when startComparers is true, which is how EqualsPlus
        /// calls it.
        /// </summary>
        private CompareResult CheckComparers(SearchContext searchContext, ISequentialTokenPlus token, List<ITokenComparerPlus> comparers, bool startComparers)
        {
            CompareResult compareResultTemp = CompareResult.NoMatch;

            State state = GetState<State>(searchContext);

            if (startComparers)
            {
                // Once the limit is reached no child is asked. Example: with MaxRepeats 2, the
                // first two accepted tokens raise the count to 2, and a third gets NoMatch without
                // any child being called.
                if (state.RepeatsCount >= MaxRepeats)
                {
                    return compareResultTemp;
                }
            }

            // Start Comparer Section
            foreach (ITokenComparerPlus comp in comparers)
            {
                CompareResult startResult = comp.EqualsPlus(searchContext, token);

                if (startResult != CompareResult.NoMatch)
                {
                    compareResultTemp = CompareResult.PartialMatch;
                    if (startComparers)
                    {
                        state.RepeatsCount++;
                    }
                    comp.ReleaseResult(searchContext);
                    break;
                }
            }

            return compareResultTemp;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {

            // Initialize
            CompareResult result = CompareResult.NoMatch;

            if (token == null)
            {
                return CompareResult.NoMatch;
            }

            if (CheckComparers(searchContext, token, StartComparers, true) != CompareResult.NoMatch)
            {
                result = CompareResult.PartialMatch;
            }

            if (result != CompareResult.NoMatch)
            {
                // Pushes FullMatch, not the PartialMatch that is returned.
                PushResultIfMatch(searchContext, CompareResult.FullMatch);
            }

            return result;
        }

        protected class State
        {
            public int RepeatsCount;
        }

        #endregion
    }
}
