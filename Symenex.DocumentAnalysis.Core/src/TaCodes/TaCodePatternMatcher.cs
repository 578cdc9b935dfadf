/*
 * Builds a trigger tree of reference phrases and labels each pattern match with a reference group
 * id. BuildTriggers reads ten public phrase sets and merges every phrase into the base class's
 * Triggers, tagging it with one category name per set. OnPatternMatch then reads the categories on
 * the match's head token and maps the first one it finds to a group id. The ten sets are read only
 * inside BuildTriggers, so phrases added after a build are not in the triggers that build
 * produced.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TaCodes
{
    internal class TaCodePatternMatcher : PatternMatcherBase
    {
        #region triggers

        /// <summary>
        /// Public, mutable phrase sets that callers fill; each set's phrases are tagged with one
        /// fixed category when BuildTriggers runs.
        /// </summary>
        public HashSet<string> GeneralCitationTriggers = new HashSet<string>();
        public HashSet<string> CitationStateTriggers = new HashSet<string>();
        public HashSet<string> CitationFederalTriggers = new HashSet<string>();

        public HashSet<string> GeneralLegislationTriggers = new HashSet<string>();
        public HashSet<string> LegislationStateTriggers = new HashSet<string>();
        public HashSet<string> LegislationFederalTriggers = new HashSet<string>();

        public HashSet<string> GeneralRuleTriggers = new HashSet<string>();
        public HashSet<string> RuleStateTriggers = new HashSet<string>();
        public HashSet<string> RuleFederalTriggers = new HashSet<string>();

        public HashSet<string> CustomTriggers = new HashSet<string>();

        protected override void BuildTriggers()
        {
            // Each group gets its own one-element category set. Every phrase from the matching
            // phrase set is merged into Triggers under that category, with the same three flags
            // for all ten groups.
            var triggers = new HashSet<string> {"TaCitation"};
            foreach (var t in GeneralCitationTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            triggers = new HashSet<string> { "TaCitationState" };
            foreach (var t in CitationStateTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            triggers = new HashSet<string> { "TaCitationFederal" };
            foreach (var t in CitationFederalTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }

            triggers = new HashSet<string> { "TaLegislation" };
            foreach (var t in GeneralLegislationTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            // Legislation and rule groups are merged Federal before State, while citations go
            // State before Federal. A phrase that appears in several sets is merged once per set,
            // each time with that set's category.
            triggers = new HashSet<string> { "TaLegislationFederal" };
            foreach (var t in LegislationFederalTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            triggers = new HashSet<string> { "TaLegislationState" };
            foreach (var t in LegislationStateTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }

            triggers = new HashSet<string> { "TaRule" };
            foreach (var t in GeneralRuleTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            triggers = new HashSet<string> { "TaRuleFederal" };
            foreach (var t in RuleFederalTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            triggers = new HashSet<string> { "TaRuleState" };
            foreach (var t in RuleStateTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }

            // OnPatternMatch has no branch for TaCustom, so a match whose head token carries only
            // this category keeps the default TaCode group id.
            triggers = new HashSet<string> { "TaCustom" };
            foreach (var t in CustomTriggers)
            {
                MergeTriggers(Triggers, t, triggers, true, false, true);
            }
            
        }

        #endregion triggers

        #region matching

        /// <summary>
        /// Returns a new empty set on each access.
        /// </summary>
        protected override HashSet<string> MatcherCategories => new HashSet<string>();

        protected override TextTreeNode TextTriggers { get; set; }

        #region sequences

        private TaCodeSequenceMatcher _matchers;
        /// <summary>
        /// The sequence matcher is created on first access and then reused for the life of this
        /// instance.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers =>  _matchers ?? (_matchers = new TaCodeSequenceMatcher());

        #endregion sequences
        #region patterns

        /// <summary>
        /// All group ids are looked up once per instance, when it is constructed, from the shared
        /// group table keyed by EGroupName.
        /// </summary>
        private readonly string _taCodeGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.TaCode].GroupNameId;
        private readonly string _citationUsGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.CitationReferencesUs].GroupNameId;
        private readonly string _citationUsFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.CitationReferencesUsFederal].GroupNameId;
        private readonly string _citationStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.CitationReferencesUsState].GroupNameId;
        private readonly string _legislationGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationReferencesUs].GroupNameId;
        private readonly string _legislationFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationReferencesUsFederal].GroupNameId;
        private readonly string _legislationStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationReferencesUsState].GroupNameId;
        private readonly string _ruleGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.RuleReferencesUs].GroupNameId;
        private readonly string _ruleFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.RuleReferencesUsFederal].GroupNameId;
        private readonly string _ruleStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.RuleReferencesUsState].GroupNameId;

        /// <summary>
        /// One lock object per instance, created with it.
        /// </summary>
        protected override object LockingObject { get; } = new object();

        /// <summary>
        /// Builds a new SearchCriteria on every access, always with the same arguments.
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null, false, null);

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult matchResult = base.OnPatternMatch(searchResults, searchContext);
            string groupName = _taCodeGroupNameId;
            // The checks run in a fixed order and the first category found wins. For example, a
            // head token tagged both TaCitation and TaCitationState gets the citation US group,
            // not the state group. A head token that has none of the nine categories keeps the
            // TaCode group id set just above.
            if (matchResult.HeadToken.HasCategory("TaCitation"))
            {
                groupName = _citationUsGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaCitationFederal"))
            {
                groupName = _citationUsFederalGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaCitationState"))
            {
                groupName = _citationStateGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaLegislation"))
            {
                groupName = _legislationGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaLegislationFederal"))
            {
                groupName = _legislationFederalGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaLegislationState"))
            {
                groupName = _legislationStateGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaRule"))
            {
                groupName = _ruleGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaRuleFederal"))
            {
                groupName = _ruleFederalGroupNameId;
            }
            else if (matchResult.HeadToken.HasCategory("TaRuleState"))
            {
                groupName = _ruleStateGroupNameId;
            }
            // Overwrites whatever group id the base OnPatternMatch put on the result, so the head
            // token's category alone decides the group.
            matchResult.GroupNameId = groupName;
            return matchResult;
            
        }


        #endregion patterns
        #endregion matching
    }
}
