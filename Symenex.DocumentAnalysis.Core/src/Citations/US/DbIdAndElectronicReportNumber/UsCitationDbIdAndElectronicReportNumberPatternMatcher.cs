/*
 * Sets up the pattern matcher for database identifiers and electronic report numbers. Matches come
 * from a lazily created UsCitationDbIdAndElectronicReportNumberSequenceMatcher and are tagged
 * UsCitationDbIdAndERN. Each instance has its own lock and trigger tree.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US.DbIdAndElectronicReportNumber
{
    public class UsCitationDbIdAndElectronicReportNumberPatternMatcher : PatternMatcherBase
    {
        private UsCitationDbIdAndElectronicReportNumberSequenceMatcher _matchers;

        protected override object LockingObject { get; } = new object();

        protected override HashSet<string> MatcherCategories { get; } = new HashSet<string> { "UsCitationDbIdAndERN" };

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // The first and third criteria are null and the second is true, as in the docket
                // number matcher.
                return new SearchCriteria(null, true, null);
            }
        }

        protected override TextTreeNode TextTriggers { get; set; }

        protected override void BuildTriggers()
        {
            // No entries are merged, so the tree stays empty. A tree that is already set is left
            // unchanged.
            if (TextTriggers == null)
            {
                TextTriggers = new TextTreeNode();
            }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get { return _matchers ?? (_matchers = new UsCitationDbIdAndElectronicReportNumberSequenceMatcher()); }
        }
    }
}
