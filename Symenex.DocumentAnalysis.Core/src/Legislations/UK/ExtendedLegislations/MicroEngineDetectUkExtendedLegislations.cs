/*
 * Micro-engine that runs DetectUkExtendedLegislationsMatcher over a document in the Legislations
 * group. It stores its results in the document's LegislationsUk matches and registers them with
 * the response.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK.ExtendedLegislations
{
    internal class MicroEngineDetectUkExtendedLegislations : MicroEngineDetectLegislationsBase
    {
        protected override EGroupName GroupName => EGroupName.Legislations;

        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectUkExtendedLegislationsMatcher();
        }

        /// <summary>
        /// The property name from Member.GetName is passed to the response along with the results,
        /// the document id, the engine type and the group id.
        /// </summary>
        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.LegislationsUk = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.LegislationsUk));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Passes true here, where MicroEngineDetectUkLegislations passes false.
            ProcessResponse(response, preferences, true);
        }
    }
}
