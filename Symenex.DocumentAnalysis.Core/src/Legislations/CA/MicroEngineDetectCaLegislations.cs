/*
 * Runs DetectCaLegislationsMatcher under the DetectCaLegislations group. Its Register override
 * does nothing, and Think calls ProcessResponse with false, whereas the extended Ca engine passes
 * true and stores its results on the document itself.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.CA
{
    internal class MicroEngineDetectCaLegislations : MicroEngineDetectLegislationsBase
    {
        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectCaLegislationsMatcher();
        }

        protected override EGroupName GroupName => EGroupName.DetectCaLegislations;

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences, false);
        }
    }
}
