/*
 * For the document with Id 0, stores the results that TokenResultsByCategory.GetSpecificsResults
 * builds from the token linked list. It also registers them with an empty group name. It reads
 * neither seed dictionaries nor preferences.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.SocialEmailUkHealth
{
    class MicroEngineSocialEmailUkHealth : AEngine
    {
        public override void Think(
            SoftResponse response,
            PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    var results = TokenResultsByCategory.GetSpecificsResults(document.TokenLinkedList);
                    document.Matches.SocialEmailUkHealth = results;

                    response.Register(results, document.Id, GetMicroEngineType(),
                        string.Empty, Member.GetName(() => document.Matches.SocialEmailUkHealth));
                }
            }
        }
    }
}
