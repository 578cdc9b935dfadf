/*
 * Matches world-language names in a token sequence, keeping a match only if its lowercase words
 * follow hyphens. The base matcher drives matching; this subclass supplies a static lock, group
 * name, categories and a trigger tree. BuildTriggers fills that tree by merging the localized
 * world-language word set under the category WorldLanguagePart. OnMatch passes each candidate
 * through IsValidMatch and returns null to reject it.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Languages
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectWorldLanguageMatcher : MatcherBase
    {
        /// <summary>
        /// Static, so every instance of this matcher hands out the same lock through LockingObject.
        /// </summary>
        private static readonly object Lock = new object();
        private static readonly string GrpName =
            MicroEngineGroupNames.GroupsByGroup[EGroupName.WorldLanguage].GroupNameId;
        private static readonly HashSet<string> MatchCategories = new HashSet<string> {
            "WorldLanguage"
        };

        protected override object LockingObject => Lock;

        private TextTreeNode _textTriggers;

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            HashSet<string> tokenCategories = new HashSet<string> { "WorldLanguagePart" };
            HashSet<string> tokenHash = Shared.GetLocalizedHashSet(LocalizedDictionaryType.WorldLanguages);
            MergeTriggers(CacheVersion, GetLocalizedCacheName("WorldLanguagePart"), TextTriggers, tokenHash, tokenCategories);
        }

        protected override string GroupNameId => GrpName;

        protected override string GroupCategory => "WorldLanguagePart";

        protected override HashSet<string> MatcherCategories => MatchCategories;

        protected override TokenResult OnMatch(List<ISequentialTokenPlus> match)
        {
            if (IsValidMatch(match))
                return base.OnMatch(match);
            return null;
        }

        protected static bool IsValidMatch(List<ISequentialTokenPlus> match)
        {
            foreach (ISequentialTokenPlus iToken in match)
            {
                // Tokens that are not both Word and Lowercase are not checked at all.
                if (!iToken.HasCategory("Word") || !iToken.HasCategory("Lowercase"))
                    continue;
                // A lowercase word passes only when the token before it is a hyphen; a missing or
                // non-hyphen previous token rejects the whole match, so a lowercase language name
                // at the start of the text fails.
                if (iToken.Previous == null || iToken.Previous != null && !iToken.Previous.Text.IsHyphen())
                    return false;
            }
            // An empty match, or one with no lowercase words, is valid.
            return true;
        }
    }
}
