/*
 * Detects US state rule citations in the document with Id 0, following the same flow as the
 * legislation engine but for the OR code only. Think verifies that both seed dictionaries exist,
 * logging a critical message otherwise, then runs Process for "OR". Process fetches a matcher from
 * this class's own static cache, merges its results as authorities and appends them to the
 * document's rule list.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations.US.US_State
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

    public class MicroEngineDetectUsRuleState : MicroEngineDetectAuthoritiesBase
    {
        /// <summary>
        /// Separate from the legislation engine's cache, keyed by the exact code string and shared
        /// by all instances of this class.
        /// </summary>
        private static readonly Dictionary<string, MatcherBase> Matchers = new Dictionary<string, MatcherBase>();
        private static readonly HashSet<string> Categories = new HashSet<string> { "UsRuleState", "Legislation" };

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Documents other than the one with Id 0 are skipped.
                if (document.Id != 0) continue;

                var seedDataSortByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var seedDataSortByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                // Without both seed views the document gets a critical message and no rule
                // matching.
                if (seedDataSortByText == null || seedDataSortByCategory == null)
                {
                    response.Messages.Add(
                        new MicroEngineMessage
                        {
                            EngineName = this.GetMicroEngineType(),
                            Severity = Severity.Critical,
                            Message = string.Format(Properties.Resources.DocumentMissingSeedDataMessage, document.Name)
                        });

                    continue;
                }

                this.Process("OR", seedDataSortByText, seedDataSortByCategory, document, preferences);
            }
        }

        private void Process(
            string stateCode,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory,
            MicroEngineDocument<SequentialTokenPlus> document,
            PreferencesPlus preferences)
        {
            var matcher = this.GetStateMatcher(stateCode);

            // Reset to zero for each run and passed by reference; not read afterward.
            var addPositionOnPhrase = 0;
            var top = matcher.ProcessTokens(
                seedDataSortByText,
                seedDataSortByCategory,
                ref addPositionOnPhrase,
                SpecializedTokenCategories.ExcludedFromResultsEmpty);

            // A null result leaves RulesUs untouched.
            if (top == null) return;

            this.MergeTaCodeResults(top, EAuthorityType.Authority, document);

            // Created from the first results, extended by any later ones.
            if (document.Matches.RulesUs == null)
            {
                document.Matches.RulesUs = new List<TokenResult>(top);
            }
            else
            {
                document.Matches.RulesUs.AddRange(top);
            }
        }

        private MatcherBase GetStateMatcher(string stateCode)
        {
            MatcherBase matcher;
            // Built on the first request for a code, then reused for later documents.
            if (!Matchers.TryGetValue(stateCode, out matcher))
            {
                matcher = this.CreateMatcherForState(stateCode);
                Matchers[stateCode] = matcher;
            }

            return matcher;
        }

        private MatcherBase CreateMatcherForState(string stateCode)
        {
            ClauseSequenceMatcherBase sequenceMatcher = null;

            // Only OR builds a sequence matcher; any other code leaves it null, and acts are null
            // here in every case.
            switch (stateCode.ToUpper())
            {
                case "OR":
                    sequenceMatcher = new DetectUsStateAuthoritiesSequenceMatchers(MicroDictionaries.Shared.RulesUsStateOR, "RulesUsStateOR");
                    break;
            }

            return new DetectUsStateAuthoritiesMatcher(sequenceMatcher, Categories, EGroupName.RulesUsStatesFound, null);
        }
    }
}
