/*
 * Finds Oxford-comma suggestions in the application document only; other documents are ignored. It
 * reads two seed dictionaries, keyed by token text and by token category, matching the flags
 * returned by GetSeedType. A hits matcher runs first and its results are discarded, but it
 * advances the shared lastTokenIndex and tags the tokens it matched with "OCH", a category that
 * several comparers in OxfordCommaSequenceMatchersBase reject. The suggestions matcher then runs
 * from that index, and its output goes through ApplySecondaryLogic. The results are stored on the
 * document's matches and registered on the response under the Oxford comma group.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using Environment = System.Environment;
using System.Linq.Expressions;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    internal class MicroEngineOxfordComma : AEngine
    {
        /// <summary>
        /// Both flags are combined so the seed dictionaries by text and by category requested in
        /// Think are both available.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                if (document.Id == DocumentId.Inputs.ApplicationDocument)
                {
                    Dictionary<string, List<ISequentialTokenPlus>> seedsByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    Dictionary<string, List<ISequentialTokenPlus>> seedsByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // Text seeds are checked first, so a document missing both kinds gets only the
                    // "By Text" error, and no matching runs for it.
                    if (seedsByText == null)
                    {
                        response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = String.Format("Document: {0} - missing seed data By Text", document.Name) });
                    }
                    else if (seedsByCategory == null)
                    {
                        response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = String.Format("Document: {0} - missing seed data By Category", document.Name) });
                    }
                    else
                    {
                        // The same variable is passed by ref to both passes, so the suggestions
                        // pass starts wherever the hits pass left the index.
                        int lastTokenIndex = 0;
                        OxfordCommaMatcherHits noHits = new OxfordCommaMatcherHits();

                        //No need to get the results.
                        List<TokenResult> noHitResults = noHits.ProcessTokens(seedsByText, seedsByCategory, ref lastTokenIndex, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                        OxfordCommaMatcherSuggestions suggestions = new OxfordCommaMatcherSuggestions();
                        List<TokenResult> results = suggestions.ApplySecondaryLogic(suggestions.ProcessTokens(seedsByText, seedsByCategory, ref lastTokenIndex, SpecializedTokenCategories.ExcludedFromResultsEmpty));

                        document.Matches.OxfordCommaSuggestions = results;

                        // Registration uses the Oxford comma group id and gets the property name
                        // through Member.GetName, not a string literal.
                        response.Register(results, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.OxfordComma].GroupNameId, Member.GetName(() => document.Matches.OxfordCommaSuggestions));
                    }
                }
            }
        }
    }
}
