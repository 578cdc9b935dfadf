using System.Collections.Generic;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.NZ
{
    // <RULE> RULE1083: MicroEngine New Zealand Legislations </RULE>
    internal class MicroEngineDetectNzLegislations : MicroEngineDetectLegislationsBase
    {
        protected override EGroupName GroupName => EGroupName.LegislationReferencesNz;

        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectNzLegislationsMatcher();
        }
        /// <summary>
        /// Results are not stored on the document here. Only
        /// MicroEngineDetectNzExtendedLegislations sets LegislationsNz.
        /// </summary>
        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            //nothing to do.
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Results are not merged with TA codes nor registered here, unlike in the extended engine, which passes true.
            ProcessResponse(response, preferences, registerResults: false);
        }
    }
}
