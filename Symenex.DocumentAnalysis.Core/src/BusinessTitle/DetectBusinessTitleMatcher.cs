/*
 * Finds business titles in a token stream. Trigger words come from the localized BusinessTitles
 * dictionary and are merged into the text trigger tree under the category BusinessTitlePart.
 * Before a token is used, a candidate filter runs. Outside Spanish analysis, that filter requires
 * words to be capitalised, mixed-case, uppercase or a preposition, or to follow a hyphen that
 * comes after such a word. Matches are reported under the detect-business-titles group with the
 * category BusinessTitle.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.BusinessTitle
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectBusinessTitleMatcher : MatcherBase
    {
        #region Fields

        private TextTreeNode _textTriggers;
        private static readonly object Lock = new object();

        /// <summary>
        /// A word token with any one of these categories is accepted as a candidate.
        /// </summary>
        private static readonly string[] ValidCategories = {
            "Capitalized", "MixedCase", "Uppercase", "Preposition"
        };
        
        /// <summary>
        /// Resolved once from the shared group table; it is also the group the engine registers
        /// results under.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.GrpDetectBusinessTitles].GroupNameId;

        private static readonly HashSet<string> MatchCategories = new HashSet<string>
        {
           "BusinessTitle"
        };

        #endregion

        #region MatcherBase Overrides
        /// <summary>
        /// The lock is static, so all instances of this matcher serialise on the same object.
        /// </summary>
        protected override object LockingObject => Lock;
        protected override TextTreeNode TextTriggers { get => _textTriggers; set => _textTriggers = value; }

        protected override void BuildTriggers()
        {
            var matcherCategories = new HashSet<string>
            {
                "BusinessTitlePart"
            };
            var localizedWords = Shared.GetLocalizedHashSet(LocalizedDictionaryType.BusinessTitles);
            // Triggers are cached by version and by localized cache name, so each language keeps
            // its own merged set.
            MergeTriggers(CacheVersion, GetLocalizedCacheName("BusinessTitles"), TextTriggers, localizedWords, matcherCategories);

        }

        protected override string GroupNameId => GrpName;

        protected override string GroupCategory => "BusinessTitlePart";

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override bool IsValidCandidate(ISequentialTokenPlus token)
        {
            // The capitalisation rule applies only to word tokens when the analysis language is
            // not ES. Non-word tokens, and every token under ES, fall to the else branch and are
            // accepted.
            if (token.HasCategory("Word") && MicroDictionaries.GetCurrentAnalysisLanguage() != "ES")
            {
                if (token.HasCategory(ValidCategories))
                {
                    return true;
                }

                var previousToken = token.Previous;
                // This lets the lowercase part of a hyphenated title pass, for example a word
                // after "-" whose preceding token is capitalised.
                if (previousToken != null && previousToken.Text.IsHyphen() && previousToken.Previous != null && previousToken.Previous.HasCategory(ValidCategories))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
