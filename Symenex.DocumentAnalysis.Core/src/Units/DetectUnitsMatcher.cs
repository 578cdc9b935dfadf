/*
 * Finds currency and unit mentions in a token stream. BuildTriggers loads currency names and unit
 * keys into the trigger tree, tagged with the names that DetectUnitSequenceMatcher's comparers
 * look for. The base class then runs the unit patterns, and OnPatternMatch filters each hit and
 * turns it into a result for the Unit group. The trigger tree, lock and sequence matcher are
 * static fields, so every instance shares them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Units
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectUnitsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Returned as LockingObject; because it is static, all instances lock on the same object.
        /// </summary>
        private static readonly object Lock = new object();
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Unit].GroupNameId;
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "CommonTermUnit" };
        private static TextTreeNode _textTriggers;

        private static DetectUnitSequenceMatcher _matchers;

        protected override object LockingObject
        {
            get { return Lock; }
        }
        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            // Currency names are tagged CurrencyName and unit keys CommonTermUnitName. These are
            // the names the sequence matcher's CurrencyName and UnitName comparers accept.
            var triggers = new HashSet<string> { "CurrencyName" };
            var unitTriggers = new HashSet<string> { "CommonTermUnitName" };
            foreach (var currency in Shared.Currencies)
            {
                MergeTriggersWithProcessingHCharacters(TextTriggers, currency.Name, triggers);
            }
            foreach (var unit in Shared.Units)
            {
                MergeTriggersWithProcessingHCharacters(TextTriggers, unit.Key, unitTriggers);
            }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                if (_matchers == null)
                {
                    _matchers = new DetectUnitSequenceMatcher();
                }
                return _matchers;
            }
        }

        protected override string GroupNameId
        {
            get { return GrpName; }
        }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // A match with no capitalized word is rejected before the exclusion lookup.
            if (!ContainsCapitalizedWord(searchResults.Match))
            {
                return null;
            }

            // The matched tokens are joined with single spaces, so a two-token match gives one
            // spaced name. That name must not appear in the exclusion set.
            var name = searchResults.Match.GetCombinedText(" ", null, null, true, true, null, false);
            if (Shared.UnitExclusions.Contains(name))
            {
                return null;
            }

            // A surviving match is tagged with the CommonTermUnit category, then its tokens are
            // copied into a new list and wrapped in a result under the Unit group id.
            searchResults.Match.AddCategory(MatcherCategories);
            return new TokenResult(new List<IToken>(searchResults.Match), GroupNameId);
        }

        protected override SearchCriteria SearchCriteria
        {
            get { return new SearchCriteria(null, true, null, false, null); }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }
    }
}
