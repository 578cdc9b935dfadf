/*
 * Micro engine that runs DetectAusExtendedLegislationsMatcher for the AusLegislationTreeTriggers
 * group. Register stores the results on the document as LegislationsAus and registers them with
 * the response under that property's name. Think calls ProcessResponse with true, where the plain
 * AUS engine passes false.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS.ExtendedLegislations
{
    internal class MicroEngineDetectAusExtendedLegislations : MicroEngineDetectLegislationsBase
    {
        #region Overrides
        protected override EGroupName GroupName { get { return EGroupName.AusLegislationTreeTriggers; } }
        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectAusExtendedLegislationsMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            // Assigned before registering, so the document holds the same list that the response
            // receives.
            document.Matches.LegislationsAus = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.LegislationsAus));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, true);
        }
        #endregion
    }
}
