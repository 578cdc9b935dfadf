/*
 * Finds written numbers among a document's tokens and tags them WrittenNumber. Triggers are built
 * from every key of the shared cardinal-number dictionary, and candidates are checked against the
 * written-number patterns by the sequence matcher. Matching skips Field-category tokens and hyphen
 * and underscore punctuation. OnPatternMatch filters each candidate before tagging it. The trigger
 * tree, sequence matcher and lock are static, so every instance shares them.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.WrittenNumbers
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectWrittenNumbersMatcher : PatternMatcherBase
    {
        /// <summary>
        /// _lockObject
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// LockingObject
        /// </summary>
        protected override object LockingObject => Lock;

        /// <summary>
        /// MatchCategories
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>{"WrittenNumber"};
       
        /// <summary>
        /// TextTriggers
        /// </summary>
        private static TextTreeNode _textTriggers;
        /// <summary>
        /// TextTriggers
        /// </summary>
        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        /// <summary>
        /// BuildTriggers
        /// </summary>
        protected override void BuildTriggers()
        {
            // Every trigger added from the dictionary is tagged with this one category.
            var addedCategories = new HashSet<string> { "CardinalNumber" };

            foreach (var writtenNumber in Shared.CardinalNumbers)
            {
                MergeTriggersWithProcessingHCharacters(TextTriggers, writtenNumber.Key, addedCategories);
            }
        }

        /// <summary>
        /// _matchers
        /// </summary>
        private static DetectWrittenNumberSequenceMatcher _matchers;
        /// <summary>
        /// SequenceMatchers
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on first use and then returned to every instance.
                return _matchers ?? (_matchers = new DetectWrittenNumberSequenceMatcher());
            }
        }

        /// <summary>
        /// MatcherCategories
        /// </summary>
        protected override HashSet<string> MatcherCategories => MatchCategories;

        /// <summary>
        /// PunctuationIgnored
        /// </summary>
        private static readonly HashSet<string> PunctuationIgnored = new HashSet<string>(StringHelper.HyphenStrings) {"_"};
        /// <summary>
        /// CategoriesIgnored
        /// </summary>
        private static readonly HashSet<string> CategoriesIgnored = new HashSet<string> { "Field" };
        /// <summary>
        /// SearchCriteria
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, CategoriesIgnored,false,PunctuationIgnored);

        /// <summary>
        /// GrpName
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.WrittenNumber].GroupNameId;
        /// <summary>
        /// GroupNameId
        /// </summary>
        protected override string GroupNameId => GrpName;

        /// <summary>
        /// OnPatternMatch
        /// </summary>
        /// <param name="searchResults"></param>
        /// <param name="searchContext"></param>
        /// <returns></returns>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // A match is kept only if ContainsCapitalizedWord finds a capitalized word in it.
            if (!ContainsCapitalizedWord(searchResults.Match))
            {
                return null;
            }
            // The span from the first to the last matched token must also pass the governor's
            // placement check. Either failure returns null, and nothing is tagged.
            if (!TermsUsedButNotDefinedGovernor.IsCandidateInGoodPlace(new SemanticUnit(searchResults.Match[0], searchResults.Match[searchResults.MatchCount - 1])))
            {
                return null;
            }
            // Each matched token receives the WrittenNumber category, and the result lists the
            // same tokens under the written-number group id.
            Token.AddCategory(searchResults.Match, MatcherCategories);
            return new TokenResult(new List<IToken>(searchResults.Match), GroupNameId); ;
        }
    }
}
