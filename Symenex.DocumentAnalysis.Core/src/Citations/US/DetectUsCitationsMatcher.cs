/*
 * Detects US citations from text triggers: the section sign, each district abbreviation and its
 * full name, and the phrase "In re". DetectUsCitationSequenceMatchers does the sequence matching.
 * On a match, OnPatternMatch first tags the leading run of "In re" case-name tokens in the first
 * matched sequence as "NameOfCase". It then wraps the matched tokens in an error-severity
 * TokenResult for the DetectUSCitations group and adds the "UsCitation" and "Citation" categories.
 * Triggers, sequence matchers and lock are static, so all instances share them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.Core.Citations.US
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectUsCitationsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// An empty set shared by all instances and exposed through ApplyGroupSequenceCategories.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>();
        private static readonly object Lock = new object();
        /// <summary>
        /// Resolved once, when the type is initialised, from the group table entry for
        /// DetectUSCitations.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.DetectUSCitations].GroupNameId;
        private static readonly HashSet<string> MatchCategories = new HashSet<string> {"UsCitation", "Citation"};
        /// <summary>
        /// Static backing for TextTriggers, so triggers built by one instance are seen by every
        /// instance.
        /// </summary>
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
            // This local refers to the same node as TextTriggers; only the section-sign merge uses
            // it.
            var searchTriggers = TextTriggers;

            MergeTriggers(searchTriggers, Characters.SectionChar.ToString(CultureInfo.InvariantCulture), new HashSet<string> {"SectionSign"});
            var indicatorsName = new HashSet<string> {"UsCitationDistrictAbbreviation"};
            var valuesName = new HashSet<string> {"UsCitationDistrictName"};
            // Both sides of each pair become triggers: the key as an abbreviation and the value as
            // a full district name.
            foreach (var d in Shared.UsCitationDistrictAbbreviations)
            {
                MergeTriggers(TextTriggers, d.Key, indicatorsName);
                MergeTriggers(TextTriggers, d.Value, valuesName);
            }

            MergeTriggers(TextTriggers, "In re", new HashSet<string> {"InRe"});
        }

        protected override HashSet<string> GroupSequenceExcludedPunctuations => null;

        protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new DetectUsCitationSequenceMatchers());

        protected override string GroupNameId => GrpName;

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // This changes tokens of the first matched sequence in place, before the result is
            // built from the match.
            CategorizeInReNameOfTheCaseTokens(searchResults);

            var resultTokens = new List<ISequentialToken>(searchResults.Match);
            var retSeed = new TokenResult(new List<IToken>(resultTokens), GroupNameId, null, Resources.CitationMessage, TokenResultSeverity.Error);
            // Categories are added through the ISequentialToken list after the TokenResult has
            // been created from its copy.
            resultTokens.AddCategory(MatcherCategories);
            return retSeed;
        }

        /// <summary>
        /// Returns without change if the results are null, there are no matched sequences, or the
        /// first entry holds no sequence. Comparers and Tokens are read by the same index. A token
        /// is tagged when its comparer is InReNameOfTheCase, and the loop stops at the first other
        /// comparer after a tagged one. Example: comparers [X, InRe, InRe, Y, InRe] tag tokens 1
        /// and 2 only.
        /// </summary>
        private static void CategorizeInReNameOfTheCaseTokens(SearchResults searchResults)
        {
            if (searchResults == null || searchResults.MatchedSequences.Count <= 0)
            {
                return;
            }

            var firstMatchedSequence = searchResults.MatchedSequences.First();

            var matchedSequence = firstMatchedSequence.Value?.FirstOrDefault();
            var first = false;

            if(matchedSequence == null) { return; }

            // Assumes Tokens has at least as many entries as Comparers.
            for (var i = 0; i < matchedSequence.Comparers.Count; i++)
            {
                if (matchedSequence.Comparers[i] is InReNameOfTheCase)
                {
                    first = true;
                    matchedSequence.Tokens[i].AddCategories("NameOfCase");
                }
                else if (first)
                {
                    break;
                }
            }
        }

        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true);

        protected override HashSet<string> MatcherCategories => MatchCategories;
    }
}
