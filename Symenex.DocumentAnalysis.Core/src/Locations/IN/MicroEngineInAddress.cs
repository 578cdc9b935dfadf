/*
 * Plugs InAddress matching into the shared address engine base by supplying its matcher, storing
 * matched tokens on the document and recording them in the response.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Locations.IN
{
    public class MicroEngineInAddress : MicroEngineAddressBase
    {
        protected override EGroupName GroupName { get { return EGroupName.InAddress; } }

        protected override AddressMatcherBase GetMatcher()
        {
            return new InAddressMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<NaturalLanguageProcessor.TokenResult> tokenResults)
        {
            // The document keeps its own copy of the results reference before registration, so
            // both hold the same list.
            document.Matches.AddressesIn = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.AddressesIn));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Adds no step of its own and passes both arguments straight to ProcessResponse.
            ProcessResponse(response, preferences);
        }
    }
}
