/*
 * Finds culture names in each document whose Id is 0, reading the document's text and category
 * seed dictionaries instead of its raw token list. The results are stored on the document's
 * matches and registered under the culture group. GetSeedType declares which seeds the engine
 * needs.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Cultures
{
    /// <summary>
    /// Cultures such as country names, cities, states, provinces, etc.
    /// </summary>
    public class MicroEngineDetectCultures : AEngine
    {
		public override EMicroEngineSeedType GetSeedType()
		{
			// The document's tokens by text and by category, as the currency engine reads them.
			return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
		}
		public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
				if (document.Id != 0) continue;
                var seedsByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
				var seedsByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
				// Only the text seeds are checked. A null category dictionary is passed to the
				// matcher as is, whereas the currency engine checks both.
				if (seedsByText == null) 
                {
                    response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = string.Format("Document: {0} - missing seed data", document.Name) });
                    continue;
                }

                //  Identifies all Cultures
				var startingOrdinal = 0;
				var cultures = new DetectCultureMatcher().ProcessTokens(seedsByText, seedsByCategory, ref startingOrdinal, null);
				
                document.Matches.Cultures = cultures;
                response.Register(cultures, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.Culture].GroupNameId, Member.GetName(()=>document.Matches.Cultures));
            }
        }
    }
}
