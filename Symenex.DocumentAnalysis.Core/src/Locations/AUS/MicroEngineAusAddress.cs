/*
 * Connects the AusAddress group to the micro-engine pipeline. GetMatcher supplies a fresh
 * AusAddressMatcher. Register stores the matched token results on the document's AddressesAu slot
 * and records them in the response under this group's id. Think hands the response and preferences
 * to the shared ProcessResponse.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Locations.AUS
{
    public class MicroEngineAusAddress : MicroEngineAddressBase
    {
        protected override EGroupName GroupName  => EGroupName.AusAddress;

        public MicroEngineAusAddress()
        {
        }

        protected override AddressMatcherBase GetMatcher()
        {
            return new AusAddressMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            document.Matches.AddressesAu = tokenResults;
            // nameof yields the literal "AddressesAu", so renaming that property also changes the
            // name recorded in the response.
            response.Register(tokenResults,
                              document.Id,
                              GetMicroEngineType(),
                              MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId,
                              nameof(document.Matches.AddressesAu));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            this.ProcessResponse(response, preferences);
        }
    }
}
