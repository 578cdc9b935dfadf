/*
 * Matches a pinpoint reference, which is a list of page or paragraph items separated by commas.
 * Each non-comma token is fed to both the page comparer and the paragraph comparer, and their
 * results are merged. A flag kept per search context tracks whether a comma may come next. A
 * finished item allows a comma, while an unfinished one forbids it. Accepting a comma releases
 * both sub-comparers, so the next item is matched from scratch.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS
{
    class PinpointReferenceComparer : CustomComparerBase
    {
        /// <summary>
        /// Per-search state; IsAllowedComma starts true so a fresh search can accept a comma.
        /// </summary>
        class PinpointReferenceComparerState
        {
            public bool IsAllowedComma = true;
        }

        /// <summary>
        /// The comma comparer, created once and shared by every instance.
        /// </summary>
        static readonly ITokenComparerPlus CommaTextComparer = Legislations.LegislationSequenceMatcherBase.GetCommaTextComparer(false);

        /// <summary>
        /// The page and paragraph comparers are static, so every instance uses the same two
        /// comparers. Their results are kept in the search context that is passed in.
        /// </summary>
        static readonly TokenComparerPlus PinpointPagesComparer = new Legislations.AUS.PinpointPagesComparer(true);
        static readonly TokenComparerPlus PinpointParagraphsComparer = new Legislations.AUS.PinpointParagraphsComparer(true);

        internal PinpointReferenceComparer(bool optional)
            : base(true, CommaTextComparer.Texts, true)
        {
            Optional = optional;
        }

        /// <summary>
        /// Resets the comma flag and clears both sub-comparers before the base release, so a
        /// released match leaves no item half-built.
        /// </summary>
        public override void ReleaseResult(SearchContext searchContext)
        {
            this.GetState<PinpointReferenceComparerState>(searchContext).IsAllowedComma = true;
            PinpointPagesComparer.ReleaseResult(searchContext);
            PinpointParagraphsComparer.ReleaseResult(searchContext);
            base.ReleaseResult(searchContext);
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult result = CompareResult.NoMatch;

            PinpointReferenceComparerState state = this.GetState<PinpointReferenceComparerState>(searchContext);
            // With no results yet this is a new reference, so any stale flag from an earlier
            // attempt is cleared.
            if (this.GetResultsCount(searchContext) == 0)
            {
                state.IsAllowedComma = true;
            }

            if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
                if (state.IsAllowedComma)
                {
                    // A comma only continues the reference and never ends it, so it is
                    // PartialMatch rather than FullMatch.
                    result = CompareResult.PartialMatch;

                    // Clears the previous item so the page and paragraph comparers begin the next
                    // item cleanly.
                    PinpointPagesComparer.ReleaseAllResults(searchContext);
                    PinpointParagraphsComparer.ReleaseAllResults(searchContext);
                }
            }
            else
            {
                // Any token that is not a comma, including a comma refused by the flag check
                // above, leaves the result as NoMatch.
                result = ComparePinpointPagesAndParagraphsResult(state, searchContext, token, result);
            }

            this.PushResultIfMatch(searchContext, result);
            return result;
        }

        private CompareResult ComparePinpointPagesAndParagraphsResult(PinpointReferenceComparerState state, SearchContext searchContext, ISequentialTokenPlus token, CompareResult result)
        {
            // Forbids a comma by default; only a matched or completed item below turns it back on.
            state.IsAllowedComma = false;

            CompareResult pinpointPageResult = PinpointPagesComparer.EqualsPlus(searchContext, token);
            CompareResult pinpointParagraphsResult = PinpointParagraphsComparer.EqualsPlus(searchContext, token);

            // Example: for "12, 15" the token 12 gives a page FullMatch, so the result is
            // FullMatch|PartialMatch and a comma is allowed. The comma then yields PartialMatch,
            // and 15 is matched as a new item.
            if ((pinpointPageResult == CompareResult.FullMatch) || (pinpointPageResult == (CompareResult.FullMatch | CompareResult.PartialMatch)))
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }

            // A paragraph match that is complete but could extend also marks the item as finished
            // enough for a comma.
            if (pinpointParagraphsResult == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }

            // A full paragraph match takes priority; a PartialMatch alone (inside an item) from
            // either comparer counts only when no paragraph matched, and it forbids a comma.
            if (pinpointParagraphsResult == CompareResult.FullMatch)
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }
            else if ((pinpointPageResult == CompareResult.PartialMatch) || (pinpointParagraphsResult == CompareResult.PartialMatch))
            {
                result = CompareResult.PartialMatch;
                state.IsAllowedComma = false;
            }

            return result;
        }
    }
}
