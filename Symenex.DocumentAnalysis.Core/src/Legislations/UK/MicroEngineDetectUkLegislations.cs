/*
 * Micro-engine that runs DetectUkLegislationsMatcher for the Legislations group. Unlike the
 * extended UK engine, it neither stores nor registers results through Register.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Legislations.UK
{
    internal class MicroEngineDetectUkLegislations : MicroEngineDetectLegislationsBase
    {
        protected override PatternMatcherBase GetMatcher()
        {
            return new DetectUkLegislationsMatcher();
        }

        protected override EGroupName GroupName => EGroupName.Legislations;

        /// <summary>
        /// Left empty, so results passed here are not written to the document or registered with
        /// the response.
        /// </summary>
        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Passes false here, where the extended UK engine passes true.
            ProcessResponse(response, preferences, false);
        }
    }
}
