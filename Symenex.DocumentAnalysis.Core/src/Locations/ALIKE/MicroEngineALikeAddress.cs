/*
 * Detects address-alike text by plugging an ALikeAddressMatcher and the ALikeAddress group into
 * the shared address engine base. Register stores the token results on the document's matches,
 * then registers them with the response under that group's id.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.ALIKE
{
    /// <summary>
    /// Detection of Addresses/Addresses-ALIKE
    /// </summary>
    public class MicroEngineALikeAddress : MicroEngineAddressBase
    {
        protected override EGroupName GroupName => EGroupName.ALikeAddress;

        protected override AddressMatcherBase GetMatcher()
        {
            return new ALikeAddressMatcher();
        }

        public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            // The results are stored before registering, and the registered name is read from this
            // same AddressesALike property, so the stored list and its registered name stay
            // paired.
            document.Matches.AddressesALike = tokenResults;

            response.Register(
                tokenResults, 
                document.Id, 
                GetMicroEngineType(),
                MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, 
                Member.GetName(() => document.Matches.AddressesALike));
        }
        
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessResponse(response, preferences);
        }
    }
}
