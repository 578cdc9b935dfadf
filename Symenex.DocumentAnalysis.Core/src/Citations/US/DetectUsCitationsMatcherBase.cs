/*
 * A public variant of the US citation matcher. It has the same section-sign and district triggers,
 * but no "In re" trigger and no case-name tagging. Its match category set is empty, and
 * GroupNameId is not overridden here. It keeps its own static triggers, lock and sequence-matcher
 * cache, separate from those of DetectUsCitationsMatcher and shared among its instances.
 */
using System.Collections.Generic;
using System.Globalization;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.Core.Citations.US
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    public class DetectUsCitationsMatcherBase : PatternMatcherBase
    {
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>();
        private static readonly object Lock = new object();
        /// <summary>
        /// Empty, so OnPatternMatch passes no category names to the matched tokens.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>();
        private static TextTreeNode _textTriggers;
        private static DetectUsCitationSequenceMatchers _matchers;
        protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;

        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            var searchTriggers = TextTriggers;

            // Same trigger setup as DetectUsCitationsMatcher, minus the "In re" trigger.
            MergeTriggers(searchTriggers, Characters.SectionChar.ToString(CultureInfo.InvariantCulture), new HashSet<string> {"SectionSign"});
            var indicatorsName = new HashSet<string> {"UsCitationDistrictAbbreviation"};
            var valuesName = new HashSet<string> {"UsCitationDistrictName"};
            foreach (var d in Shared.UsCitationDistrictAbbreviations)
            {
                MergeTriggers(TextTriggers, d.Key, indicatorsName);
                MergeTriggers(TextTriggers, d.Value, valuesName);
            }
        }

        protected override HashSet<string> GroupSequenceExcludedPunctuations => null;

        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new DetectUsCitationSequenceMatchers());

        /// <summary>
        /// Uses the base GroupNameId, because this class does not supply its own.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            var resultTokens = new List<ISequentialToken>(searchResults.Match);
            var retSeed = new TokenResult(new List<IToken>(resultTokens), GroupNameId, null, Resources.CitationMessage, TokenResultSeverity.Error);
            resultTokens.AddCategory(MatcherCategories);
            return retSeed;
        }

        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true);

        protected override HashSet<string> MatcherCategories => MatchCategories;
    }
}
