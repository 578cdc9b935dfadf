/*
 * Runs the extended Ca legislation matcher under the DetectCaLegislations group. Register stores
 * the results on document.Matches.LegislationsCa and registers the same list with the response
 * under that property's name. Think passes true to ProcessResponse, where the plain Ca engine
 * passes false.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.CA.ExtendedLegislations
{
    internal class MicroEngineDetectCaExtendedLegislations : MicroEngineDetectLegislationsBase
    {
        protected override EGroupName GroupName => EGroupName.DetectCaLegislations;

        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectCaExtendedLegislationsMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.LegislationsCa = tokenResults;
            // The property is named through an expression rather than a string literal.
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.LegislationsCa));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            //Matches are added to the document in base called by ProcessResponse method
            ProcessResponse(response, preferences, true);
        }
    }
}
