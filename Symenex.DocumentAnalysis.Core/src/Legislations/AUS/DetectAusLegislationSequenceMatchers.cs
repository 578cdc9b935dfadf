/*
 * Provides the Aus legislation sequence matcher and the custom comparers it uses. The matcher maps
 * each named slot in the shared Aus patterns to a comparer, and the other comparers handle
 * pinpoint pages and paragraphs, additions to a starting page, and free text before a date. The
 * step-based comparers read their current step from the number of results already pushed for the
 * search context. They push a result only when a token matches, so a failed token never moves them
 * forward. PinpointReferenceComparer runs a page comparer and a paragraph comparer side by side
 * over a comma-separated list and clears both after each accepted comma.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    class DetectAusLegislationSequenceMatchers : LegislationSequenceMatcherBase
    {
        /// <summary>
        /// The patterns are the shared Aus list passed through ReplaceQuotes, and the expression
        /// runs again on every access to the property.
        /// </summary>
        protected override IEnumerable<string> Patterns => ReplaceQuotes(Shared.AusLegislationPatterns);

        /// <summary>
        /// The condition text is compared ordinally and case-insensitively, and the first matching
        /// name wins. Any name not listed here goes to the base implementation together with
        /// comparerCount. Most branches pass the inherited Optional flag, but NameOfAct passes
        /// false in that position, so the act-name comparer gets the same value whatever Optional
        /// holds.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;

            if (string.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusLegislationNameOfAct", false, true);
            }
            else if (string.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusCourtAbbreviation", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusCourtName", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusReporterAbbreviation", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusReporterName", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // RegnalYear uses the UkRegnalYear category; there is no Aus-specific one here.
                comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "StartingPageWithParagraphMark", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new StartingPageWithParagraphMarkComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AdditionToStartingPage", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new AdditionToStartingPageComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PinpointPages", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PinpointPagesComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PinpointParagraphs", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PinpointParagraphsComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "PinpointReference", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new PinpointReferenceComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "TextBeforeDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TextBeforeDateComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "CourtOfAppealInParentheses", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CourtOfAppealInParenthesesComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AusParentheticalClause", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "AusParentheticalClause", Optional, true);
            }
            else if (string.Compare(tokenCondition.Text, "CourtNameInParentheses", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CourtNameInParenthesesComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Unlike the other category comparers built in this method, this one passes false
                // as its last constructor argument.
                comparer = new TokenComparerPlus(false, "AusAuthorAndLegislationTitle", Optional, false);
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }
            return comparer;
        }
    }

    /// <summary>
    /// Groups four comparers in this order: paragraph sign, integer, hyphen, integer.
    /// </summary>
    class StartingPageWithParagraphMarkComparer : GroupComparer
    {
        private static readonly TokenComparerPlus ParagraphSignTextComparer = new TokenComparerPlus(Characters.ParagraphSign.ToString(), StringComparison.OrdinalIgnoreCase);
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        private static readonly ITokenComparerPlus HyphenTextComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);
        /// <summary>
        /// One NumberComparer instance fills both integer positions, and this static list is handed
        /// to every instance through the base constructor.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus> { ParagraphSignTextComparer, NumberComparer, HyphenTextComparer, NumberComparer };

        public StartingPageWithParagraphMarkComparer(bool optional) : base(Comparers, optional)
        {
        }
    }

    class AdditionToStartingPageComparer : GroupComparer
    {
        private static readonly ITokenComparerPlus CommaTextComparer = LegislationSequenceMatcherBase.GetCommaTextComparer(false);
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        /// <summary>
        /// The order is comma, integer, integer, with a single NumberComparer instance reused for
        /// both numbers.
        /// </summary>
        private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus> { CommaTextComparer, NumberComparer, NumberComparer };

        public AdditionToStartingPageComparer(bool optional) : base(Comparers, optional)
        {
        }
    }

    /// <summary>
    /// Page range "12 - 15": a single number already reports FullMatch | PartialMatch, so a lone page is a valid
    /// stopping point.
    /// </summary>
    class PinpointPagesComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        private static readonly ITokenComparerPlus HyphenComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);

        internal PinpointPagesComparer(bool optional) : base("Integer", true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult compareResult = CompareResult.NoMatch;
            // The count of pushed results selects the step. For "12 - 15", "12" at count 0 gives
            // FullMatch | PartialMatch, "-" at count 1 gives PartialMatch, and "15" at count 2
            // gives FullMatch. A fourth token falls through the switch and returns NoMatch.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = (CompareResult.FullMatch | CompareResult.PartialMatch);
                    break;
                case 1:
                    // A hyphen gives PartialMatch alone, because the range cannot end on it.
                    if (HyphenComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 2:
                    // This step returns a bare FullMatch, with no PartialMatch, so a closed range
                    // takes no further tokens.
                    if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.FullMatch;
                    break;
            }
            // Only a match is pushed, so a NoMatch leaves the position unchanged.
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }
    }

    /// <summary>
    /// Paragraph pinpoint "[12]" or a range "[12]-[15]"; FullMatch | PartialMatch after the first closing
    /// bracket lets a single paragraph end the match.
    /// </summary>
    class PinpointParagraphsComparer : CustomComparerBase
    {
        private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        private static readonly ITokenComparerPlus HyphenComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);
        private static readonly TokenComparerPlus OpenBracketTextComparer = new TokenComparerPlus("[", StringComparison.OrdinalIgnoreCase);
        private static readonly TokenComparerPlus CloseBracketTextComparer = new TokenComparerPlus("]", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The base receives the open-bracket texts, which are the texts step 0 accepts.
        /// </summary>
        internal PinpointParagraphsComparer(bool optional) : base(true, OpenBracketTextComparer.Texts, true)
        {
            Optional = optional;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult compareResult = CompareResult.NoMatch;
            // For "[12]-[15]", steps 0 to 6 take "[", "12", "]", "-", "[", "15", "]" in turn. Each
            // step accepts one kind of token, and a mismatch at any step returns NoMatch without
            // pushing a result.
            switch (GetResultsCount(searchContext))
            {
                case 0:
                    if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 1:
                    if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 2:
                    // State 3 is reached only after this FullMatch | PartialMatch has been pushed.
                    if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = (CompareResult.FullMatch | CompareResult.PartialMatch);
                    break;
                case 3:
                    if (HyphenComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 4:
                    if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 5:
                    if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.PartialMatch;
                    break;
                case 6:
                    // The closing bracket of a range gives a bare FullMatch, so nothing can follow
                    // it; counts of 7 or more fall through as NoMatch.
                    if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch) compareResult = CompareResult.FullMatch;
                    break;
            }
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }
    }

    class PinpointReferenceComparer : CustomComparerBase
    {
        private static readonly ITokenComparerPlus CommaTextComparer = LegislationSequenceMatcherBase.GetCommaTextComparer(false);
        /// <summary>
        /// Both nested comparers are static and built as optional, so one pair serves every
        /// PinpointReferenceComparer, with their progress read from the search context they are
        /// given.
        /// </summary>
        private static readonly TokenComparerPlus PinpointPagesComparer = new PinpointPagesComparer(true);
        private static readonly TokenComparerPlus PinpointParagraphsComparer = new PinpointParagraphsComparer(true);

        internal PinpointReferenceComparer(bool optional) : base(true, CommaTextComparer.Texts, true)
        {
            Optional = optional;
        }

        /// <summary>
        /// Resets the comma flag and passes the release to both nested comparers before the base
        /// releases this comparer's own result.
        /// </summary>
        public override void ReleaseResult(SearchContext searchContext)
        {
            GetState<PinpointReferenceComparerState>(searchContext).IsAllowedComma = true;
            PinpointPagesComparer.ReleaseResult(searchContext);
            PinpointParagraphsComparer.ReleaseResult(searchContext);
            base.ReleaseResult(searchContext);
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult compareResult = CompareResult.NoMatch;
            PinpointReferenceComparerState state = GetState<PinpointReferenceComparerState>(searchContext);
            // With no results pushed yet, the flag is set back to true whatever it held before, so
            // a leading comma is also accepted as PartialMatch.
            if (GetResultsCount(searchContext) == 0)
                state.IsAllowedComma = true;
            if (CommaTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)               
            {
                // A comma is taken only after a complete page or paragraph item; two commas in a
                // row, or a comma inside an open range, give NoMatch.
                if (state.IsAllowedComma)
                {
                    compareResult = CompareResult.PartialMatch;
                    // Both nested comparers drop all their results, so the item after the comma is
                    // matched from their first step as a new page or paragraph pinpoint.
                    PinpointPagesComparer.ReleaseAllResults(searchContext);
                    PinpointParagraphsComparer.ReleaseAllResults(searchContext);
                }
            }
            else
            {
                compareResult = ComparePinpointPagesAndParagraphsResult(state, searchContext, token, compareResult);
            }
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }

        /// <summary>
        /// Every non-comma token goes to both nested comparers, and each moves forward on its own.
        /// Example "12-15": "12" gives pages FullMatch | PartialMatch and paragraphs NoMatch, so
        /// the result is FullMatch | PartialMatch and a comma is allowed. "-" gives pages
        /// PartialMatch, so the result is PartialMatch and a comma is not allowed. "15" gives pages
        /// FullMatch, so the result is FullMatch | PartialMatch again.
        /// </summary>
        private CompareResult ComparePinpointPagesAndParagraphsResult(PinpointReferenceComparerState state, SearchContext searchContext, ISequentialTokenPlus token, CompareResult result)
        {
            // The flag stays false unless one of the checks below sees a complete item.
            state.IsAllowedComma = false;
            CompareResult pinpointPagesResult = PinpointPagesComparer.EqualsPlus(searchContext, token);
            CompareResult pinpointParagraphsResult = PinpointParagraphsComparer.EqualsPlus(searchContext, token);
            if (pinpointPagesResult == CompareResult.FullMatch || pinpointPagesResult == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }
            if (pinpointParagraphsResult == (CompareResult.FullMatch | CompareResult.PartialMatch))
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }
            // A finished paragraph range takes precedence; in every case the list stays
            // FullMatch | PartialMatch so that more items may follow.
            if (pinpointParagraphsResult == CompareResult.FullMatch)
            {
                result = (CompareResult.FullMatch | CompareResult.PartialMatch);
                state.IsAllowedComma = true;
            }
            else if (pinpointPagesResult == CompareResult.PartialMatch || pinpointParagraphsResult == CompareResult.PartialMatch)
            {
                result = CompareResult.PartialMatch;
                state.IsAllowedComma = false;
            }
            return result;
        }

        /// <summary>
        /// Per-search state fetched through GetState; IsAllowedComma is true at the start of a list
        /// or right after a complete item.
        /// </summary>
        private class PinpointReferenceComparerState
        {
            public bool IsAllowedComma = true;
        }
    }

    /// <summary>
    /// A wildcard comparer that takes tokens outside the Date category and stays within one
    /// sentence.
    /// </summary>
    class TextBeforeDateComparer : TokenComparerPlus
    {
        private static readonly TokenSelectionCriteria TokenSelectCriteria = new TokenSelectionCriteria(null, true, true, new HashSet<string> { ","});
        public override TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            // No criteria are returned before the first result; once a token has been taken, the
            // static criteria built with the comma set apply.
            return GetResultsCount(searchContext) > 0 ? TokenSelectCriteria : null;
        }

        public TextBeforeDateComparer(bool optional) : base(false, optional, true, true)
        {
            // Tokens in the Date category are refused, so the wildcard run ends at a date token.
            AddNotCategories("Date");
            IsWildcard = true;
        }

        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            if (token == null)
                return CompareResult.NoMatch;
            ISequentialToken previous = token.Previous;
            // A token whose previous token is in another sentence is refused, so the run cannot
            // cross a sentence boundary; a token with no previous token goes on to the base check.
            if (previous != null && previous.SentenceNumber != token.SentenceNumber)
                return CompareResult.NoMatch;
            return base.EqualsPlus(searchContext, token);
        }
    }
}
