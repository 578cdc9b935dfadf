/*
 * Abstract pattern matcher whose lock, trigger tree and sequence-matcher set are static, so every
 * derived class shares them. Triggers are merged from the shared LegislationExtendedKeywords
 * micro-dictionary with the "LegislationExtendedKeyWord" dictionary excluded. A matched span is
 * tagged with MatcherCategories and returned as a token result under GroupNameId, unless all of
 * its tokens already carry those categories.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations
{
    using System.Collections.Generic;
    using Common;
    using NaturalLanguageProcessor;
    using static NaturalLanguageProcessor.MicroDictionaries;

    internal abstract class DetectExtendedLegislationsMatcherBase : PatternMatcherBase
    {
        /// <summary>
        /// Static, so all derived matchers return this same object from LockingObject.
        /// </summary>
        private static readonly object Lock = new object();

        private static TextTreeNode _textTriggers;

        private static DetectExtendedLegislationSequenceMatchersBase _matchersBase;

        // Properties

        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        // Methods
        protected override void BuildTriggers()
        {
            var excludedDictionaries = new HashSet<string> { "LegislationExtendedKeyWord" };

            MergeTriggers(CacheVersion, "LegislationExtendedKeywords", TextTriggers, MicroDictionaries.Shared.LegislationExtendedKeywords,
                excludedDictionaries);
        }

        /// <summary>
        /// Created on first access and then reused by every subclass through the static field.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers => _matchersBase ?? (_matchersBase = new DetectExtendedLegislationSequenceMatchersBase());

        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null, false, null);

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // Every jurisdiction's extended pass shares these patterns: a span an earlier pass
            // already tagged stays with that jurisdiction.
            if (searchResults.Match.TrueForAll(t => t.HasCategory(MatcherCategories)))
                return null;
            // Tagging the tokens makes the TrueForAll check above return null when this same span
            // is matched again.
            Token.AddCategory(searchResults.Match, MatcherCategories);

            // The match is copied into a new list, so the result does not hold the list owned by
            // searchResults.
            return new TokenResult(new List<IToken>(searchResults.Match), GroupNameId);
        }
    }
}
