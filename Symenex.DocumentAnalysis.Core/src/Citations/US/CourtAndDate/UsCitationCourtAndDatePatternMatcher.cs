/*
 * Tags court identifiers, appeals courts, US districts, US territories and justice titles so that
 * dates and courts in citations can be recognised. BuildTriggers merges five word lists from
 * Shared into the trigger tree. The sequence work goes to a UsCitationCourtAndDateSequenceMatcher,
 * which is created on first use. Matches get the category "UsCitationCourt&Date".
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.US.CourtAndDate
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class UsCitationCourtAndDatePatternMatcher : PatternMatcherBase
    {
        private UsCitationCourtAndDateSequenceMatcher _matchers;
        protected override TextTreeNode TextTriggers { get; set; }
        /// <summary>
        /// The five calls pass the same flag arguments. They differ only in cache name, source list
        /// and a single-category set, which is rebuilt before each call.
        /// </summary>
        protected override void BuildTriggers()
        {
            HashSet<string> categories = new HashSet<string> { "CourtsOfAppealsIdentifier" };
            MergeTriggers(CacheVersion, "CourtsOfAppealsIdentifier", Triggers, Shared.CourtsOfAppealsIdentifier, categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "CourtsOfAppeals" };
            MergeTriggers(CacheVersion, "CourtsOfAppeals", Triggers, Shared.CourtsOfAppeals, categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "UsDistrict" };
            MergeTriggers(CacheVersion, "UsDistrict", Triggers, Shared.UsDistrict, categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "UsTerritory" };
            MergeTriggers(CacheVersion, "UsTerritory", Triggers, Shared.UsTerritory, categories, true, false, true, true, true, false);

            categories = new HashSet<string> { "JusticeTitle" };
            MergeTriggers(CacheVersion, "JusticeTitles", Triggers, Shared.JusticeTitles, categories, true, false, true, true, true, false);
        }

        /// <summary>
        /// A new set is built on each access, so callers that change it do not affect later reads.
        /// </summary>
        protected override HashSet<string> MatcherCategories => new HashSet<string> { "UsCitationCourt&Date" };

        /// <summary>
        /// Created lazily and cached per instance, unlike the static caches in the other citation
        /// matchers.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new UsCitationCourtAndDateSequenceMatcher());

        /// <summary>
        /// A separate lock object for each matcher instance, so separate instances do not block
        /// each other.
        /// </summary>
        protected override object LockingObject { get; } = new object();

        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true);
    }
}
