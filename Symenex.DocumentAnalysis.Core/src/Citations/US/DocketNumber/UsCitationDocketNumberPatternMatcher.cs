/*
 * Wraps the docket number sequence matcher as a pattern matcher. Each pattern match has its
 * matched tokens tagged with the docket candidate category and is returned as one TokenResult. A
 * match that is only a bare integer is dropped. The trigger tree is only an empty placeholder, and
 * each instance has its own lock.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber
{
    internal class UsCitationDocketNumberPatternMatcher : PatternMatcherBase
    {
        private UsCitationDocketNumberSequenceMatcher _matchers;

        protected override TextTreeNode TextTriggers { get; set; }

        protected override object LockingObject { get; } = new object();

        protected override void BuildTriggers()
        {
            if (TextTriggers == null)
            {
                TextTriggers = new TextTreeNode();
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            // A new set is built on every access, so callers never share or alter one instance.
            get { return new HashSet<string> { "UsCitationDocketNbrCandidate" }; }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get { return _matchers ?? (_matchers = new UsCitationDocketNumberSequenceMatcher()); }
        }

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // matchers will filter, don't filter twice. Because the matchers filter and this class will used the 
                // original search results but we don't want other matchers to step on filtered results. extremly messy but it works
                return new SearchCriteria(null, true, null);
            }
        }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // A match of exactly one Integer token is rejected by returning null, so a lone number
            // such as "12" never becomes a docket candidate. A match such as "CV" "12" is tagged
            // and returned with combined text "CV 12".
            if (searchResults.MatchFound == true && searchResults.Match.Count == 1 && searchResults.Match[0].HasCategory("Integer"))
            {
                return null;
            }

            // Tagging writes the category onto the matched tokens themselves before the result is
            // built.
            Token.AddCategory(searchResults.Match, MatcherCategories);
            return new TokenResult(new List<IToken>(searchResults.Match), string.Empty, TokenHelper.GetCombinedText(searchResults.Match, " "));
        }
    }  
}
