/*
 * Finds typed-list matches in the token documents of a response and records them. For the document
 * with Id 0, it reads the token-text seed and runs a matcher kept per analysis language and shared
 * across calls. It adds the matches to the document's typed-list set and registers them under the
 * section-association group. A document without seed data gets a warning instead.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TypedList
{
    internal class MicroEngineTypedList : AEngine
    {
        /// <summary>
        /// Static, so every instance shares these matchers; Think fetches one for each analysis
        /// language.
        /// </summary>
        private static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();

        #region IMicroEngine Members

        /// <summary>
        /// Gets the seed type of this Micro Engine.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            // The bitwise OR combines both flags, declaring token text and token category seeds.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in ((MicroEngineResponse<SequentialTokenPlus>)response).Documents)
            {
                // Only the document whose Id is 0 is analysed; all others are skipped.
                if (document.Id == 0)
                {
                    // Prepare analysis for tokens
                    var seed = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var concatenatedSeed = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                    if (seed == null)
                    {
                        ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Warning, Message = string.Format("Document: {0} - missing seed data", document.Name) });
                        // Skips matching and registration for this document.
                        continue;
                    }
                    var matcher = MatcherStore.GetMatcher<TypedListMatcher>(preferences.AnalysisLanguage);
                    // The matcher instance is reused, so it is pointed at this document's match
                    // set before ProcessTokens runs.
                    matcher.DocumentMatchSet = document.Matches;
                    int tableIndex = 0;
                    // tableIndex starts at 0 and is passed by reference, so the matcher may change
                    // it.
                    var foundMatches = matcher.ProcessTokens(seed, concatenatedSeed, ref tableIndex, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                    if (foundMatches != null)
                    {
                        // Appending keeps earlier typed-list matches; when there are none, the new
                        // list becomes the set.
                        if (document.Matches.ListTyped != null)
                            document.Matches.ListTyped.AddRange(foundMatches);
                        else
                            document.Matches.ListTyped = foundMatches;
                    }

                    // Registration runs even when foundMatches is null, using the
                    // section-association group id and the property name ListTyped.
                    response.Register(foundMatches, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionAssociation].GroupNameId, Member.GetName(() => document.Matches.ListTyped));
                }
            }
        }

        #endregion
    }
}
