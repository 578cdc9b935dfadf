/*
 * Detects US state legislation citations in the document with Id 0 and stores them in its matches.
 * Think checks that both the text and category seed dictionaries exist, reports a critical message
 * when either is absent, and otherwise runs Process once per state code in a fixed order. Process
 * takes a matcher from a static per-code cache, runs it over the seeds, merges the results as
 * authorities and appends them to the document's state legislation list. Matchers are built on
 * first use and then reused by every instance of this class.
 */
namespace Symenex.DocumentAnalysis.Core.Legislations.US.US_State
{
    using System;
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

    public class MicroEngineDetectUsLegislationsState : MicroEngineDetectAuthoritiesBase
    {
        /// <summary>
        /// Keyed by the exact state code string, so lookup is case-sensitive even though matcher
        /// creation ignores case; "il" and "IL" would each get their own entry.
        /// </summary>
        private static readonly Dictionary<string, MatcherBase> Matchers = new Dictionary<string, MatcherBase>();
        private static readonly HashSet<string> Categories = new HashSet<string> { "UsLegislationState", "Legislation" };

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Only the document with Id 0 is analysed; every other document in the response is
                // skipped.
                if (document.Id != 0) continue;

                var seedDataSortByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var seedDataSortByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                // The matchers need both seed views; without either, a critical message naming the
                // document is recorded and no state code is run for it.
                if (seedDataSortByText == null || seedDataSortByCategory == null)
                {
                    response.Messages.Add(
                        new MicroEngineMessage
                        {
                            EngineName = this.GetMicroEngineType(),
                            Severity = Severity.Critical,
                            Message = string.Format(Properties.Resources.DocumentMissingSeedDataMessage, document.Name),
                        });

                    continue;
                }

                // Each call appends to the same list, so it holds BlueBook matches first, then IL,
                // then OR.
                this.Process("BlueBook", seedDataSortByText, seedDataSortByCategory, document, preferences);
                this.Process("IL", seedDataSortByText, seedDataSortByCategory, document, preferences);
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
            var matcher = this.GetMatcher(stateCode);

            // Reset to zero for each state code and passed by reference; its value afterward is
            // not read here.
            var addPositionOnPhrase = 0;
            var top = matcher.ProcessTokens(
                seedDataSortByText,
                seedDataSortByCategory,
                ref addPositionOnPhrase,
                SpecializedTokenCategories.ExcludedFromResultsEmpty);

            // A null result means nothing is merged or stored for this state code.
            if (top == null) return;

            this.MergeTaCodeResults(top, EAuthorityType.Authority, document);

            // The first state code with results creates the list; later codes extend it.
            if (document.Matches.LegislationsUs == null)
            {
                document.Matches.LegislationsUs = new List<TokenResult>(top);
            }
            else
            {
                document.Matches.LegislationsUs.AddRange(top);
            }
        }

        private MatcherBase GetMatcher(string stateCode)
        {
            MatcherBase matcher;
            // On a miss the matcher is created once and stored for later documents and instances.
            if (!Matchers.TryGetValue(stateCode, out matcher))
            {
                matcher = this.CreateMatcherForState(stateCode);
                Matchers[stateCode] = matcher;
            }

            return matcher;
        }

        private MatcherBase CreateMatcherForState(string stateCode)
        {
            MatcherBase result;
            ClauseSequenceMatcherBase sequenceMatcher = null;

            // BlueBook gets its own matcher type with no acts; every other code goes to
            // DetectUsStateAuthoritiesMatcher.
            if (string.Equals(stateCode, "BlueBook", StringComparison.InvariantCultureIgnoreCase))
            {
                sequenceMatcher = new DetectUsStateAuthoritiesSequenceMatchers(MicroDictionaries.Shared.LegislationUsStateBlueBook, "LegislationUsStateBlueBook");
                result = new DetectUsStateBlueBookMatcher(sequenceMatcher, Categories, EGroupName.LegislationUsStatesFound);
            }
            else
            {

                Dictionary<string, HashSet<string>> acts = null;
                // Only IL supplies an acts dictionary; OR passes null acts, and any other code
                // reaches the constructor with a null sequence matcher and null acts.
                switch (stateCode.ToUpper())
                {
                    case "IL":
                        sequenceMatcher = new DetectUsStateAuthoritiesSequenceMatchers(MicroDictionaries.Shared.LegislationUsStateIL, "LegislationUsStateIL");
                        acts = MicroDictionaries.Shared.LegislationUsStateActsIL;
                        break;
                    case "OR":
                        sequenceMatcher = new DetectUsStateAuthoritiesSequenceMatchers(MicroDictionaries.Shared.LegislationUsStateOR, "LegislationUsStateOR");
                        break;
                }
                result = new DetectUsStateAuthoritiesMatcher(sequenceMatcher, Categories, EGroupName.LegislationUsStatesFound, acts);
            }

            return result;
        }
    }
}
