/*
 * Connects NZ address matching to the shared address micro-engine: GetMatcher hands the base a
 * fresh NzAddressMatcher, Register stores the token results on the document as its NZ addresses
 * and registers them with the response under the NzAddress group's id, and Think passes the
 * response and preferences straight to the base's ProcessResponse.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.NZ
{
    public class MicroEngineNzAddress: MicroEngineAddressBase
    {
        protected override EGroupName GroupName
        { get { return EGroupName.NzAddress; } }

        protected override AddressMatcherBase GetMatcher()
        {
            return new NzAddressMatcher();
        }

        public override void Register(SoftResponse response,
                MicroEngineDocument<SequentialTokenPlus> document,
                List<TokenResult> tokenResults)
        {
            document.Matches.AddressesNz = tokenResults;
            response.Register(tokenResults, document.Id, GetMicroEngineType(),
                    MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, 
                    Member.GetName(()=>document.Matches.AddressesNz));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences);
        }
    }
}
