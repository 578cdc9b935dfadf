/*
 * Connects the CaAddress group to the micro-engine pipeline. GetMatcher supplies a fresh
 * CaAddressMatcher. Register stores the matched token results on the document's AddressesCa slot
 * and records them in the response under this group's id. Think hands the response and preferences
 * to the shared ProcessResponse.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Locations.CA
{
    public class MicroEngineCaAddress : MicroEngineAddressBase
    {
        protected override EGroupName GroupName => EGroupName.CaAddress;

        public MicroEngineCaAddress()
        {
        }

        protected override AddressMatcherBase GetMatcher()
        {
            return new CaAddressMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.AddressesCa = tokenResults;
            // nameof yields the literal "AddressesCa", so the name recorded in the response
            // follows that property's name.
            response.Register(tokenResults,
                              document.Id,
                              GetMicroEngineType(),
                              MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId,
                              nameof(document.Matches.AddressesCa));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            this.ProcessResponse(response, preferences);
        }
    }
}
