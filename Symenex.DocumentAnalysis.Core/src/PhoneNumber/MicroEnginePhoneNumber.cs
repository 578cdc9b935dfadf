/*
 * For the document with Id 0, runs PhoneTokenSequenceMatcher over the token linked list, stores
 * the phone numbers on the document's matches and registers them under the PhoneNumber group.
 * Unlike the seed-based engines here, it reads no seed dictionaries and posts no missing-seed
 * message.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.PhoneNumber
{
    public class MicroEnginePhoneNumber : AEngine
    {
        public override void Think(
            SoftResponse response,
            PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    var phoneNumbers =
                        PhoneTokenSequenceMatcher.GetResults(document.TokenLinkedList);

                    document.Matches.PhoneNumbers = phoneNumbers;

                    response.Register(phoneNumbers, document.Id, GetMicroEngineType(),
                                      MicroEngineGroupNames.GroupsByGroup[EGroupName.PhoneNumber].GroupNameId,
                        Member.GetName(() => document.Matches.PhoneNumbers));


                }
            }
        }
    }


}
