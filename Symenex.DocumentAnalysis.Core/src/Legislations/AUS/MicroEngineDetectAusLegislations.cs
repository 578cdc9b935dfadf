/*
 * Micro engine that runs DetectAusLegislationsMatcher for the AusLegislationTreeTriggers group.
 * Register has an empty body, so its results are neither stored on the document nor registered
 * with the response, and Think calls ProcessResponse with false, unlike the extended AUS engine.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.AUS
{
    internal class MicroEngineDetectAusLegislations : MicroEngineDetectLegislationsBase
    {
        #region Overrides

        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectAusLegislationsMatcher();
        }

        protected override EGroupName GroupName { get { return EGroupName.AusLegislationTreeTriggers; } }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, false);
        }
        #endregion
    }
}
