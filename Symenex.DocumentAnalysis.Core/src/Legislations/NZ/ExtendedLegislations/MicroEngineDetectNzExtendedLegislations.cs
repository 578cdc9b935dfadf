/*
 * Connects DetectNzExtendedLegislationsMatcher to the micro-engine pipeline under the NZ
 * legislation references group, and publishes its results.
 */
using System.Collections.Generic;


using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.NZ.ExtendedLegislations
{
    // <RULE> RULE1084: MicroEngine Detect New Zealand Extended Legislations</RULE>
    internal class MicroEngineDetectNzExtendedLegislations : MicroEngineDetectLegislationsBase
    {
        protected override EGroupName GroupName => EGroupName.LegislationReferencesNz;

        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectNzExtendedLegislationsMatcher();
        }
        /// <summary>
        /// Keeps the results on document.Matches.LegislationsNz and registers the same list with
        /// the response under the group's name id. Member.GetName takes the property name from the
        /// lambda.
        /// </summary>
        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.LegislationsNz = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.LegislationsNz));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Results overlapped by TA codes are dropped and the rest registered here, while MicroEngineDetectNzLegislations
            // registers none.
            ProcessResponse(response, preferences, registerResults: true);
        }
    }
}
