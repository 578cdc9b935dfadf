/*
 * Runs category marking over the documents of a response. Only documents with Id 0 are handled:
 * their text-sorted seed tokens go to a CategoryMarker chosen by the preferred analysis language.
 * Markers are kept in a static dictionary keyed by language code, so a marker's trigger tree is
 * reused across calls. A document without seed data gets an error message and is skipped.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core
{
    public class MicroEngineCategoryMarker : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // Declares both seed kinds, combined as flags.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Shared by all engine instances and calls, keyed by language code such as "EN".
        /// </summary>
        static readonly Dictionary<string, CategoryMarker> MatchersByAnalysisLanguage = new Dictionary<string, CategoryMarker>();
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var doc in response.Documents)
            {
                // Every document with a non-zero Id is passed over.
                if (doc.Id == 0)
                {
                    Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                    if (seedDataSortByText == null)
                    {
                        response.Messages.Add(new MicroEngineMessage
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = String.Format(@"Document: {0} - missing seed data", doc.Name)
                        });

                        continue;
                    }

                    // The category counter restarts at 0 for each document.
                    var id = 0;

                    var languageCode = preferences.AnalysisLanguage;
                    CategoryMarker matcher;
                    // With no language set, a new marker with its default "EN" is created on every
                    // call and overwrites the "EN" entry, so its triggers are built again.
                    if (languageCode == null)
                    {
                        matcher = new CategoryMarker();
                        MatchersByAnalysisLanguage["EN"] = matcher;
                    }
                    else if (!MatchersByAnalysisLanguage.TryGetValue(languageCode, out matcher))
                    {
                        matcher = new CategoryMarker();
                        matcher.AnalysisLanguage = languageCode;
                        MatchersByAnalysisLanguage[languageCode] = matcher;
                    }
                    matcher.ProcessTokens(seedDataSortByText, ref id);

                }
            }
        }
    }
}
