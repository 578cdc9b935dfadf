/*
 * Finds currency mentions and negotiable amounts in each document whose Id is 0. It runs two
 * matchers over the same text and category seeds and reports their combined results. Both seed
 * dictionaries must exist; if either is missing, an error message is added and the document is
 * skipped. Currency matches are post-processed before the negotiable matches are appended. The
 * merged list is then stored on the document and registered with text grouping.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Currency;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Currency
{
    /// <summary>
    /// Looks for names of currencies, such as USD, US$, Euro E, £Pounds, €, Yen¥, ¥, etc. in a deck.
    /// </summary>
    public class MicroEngineCurrency : AEngine
    {
		public override EMicroEngineSeedType GetSeedType()
		{
			return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
		}

		public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id != 0) continue;

				var seedsByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
				var seedsByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
				if (seedsByText == null) 
                {
                    response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = string.Format("Document: {0} - missing seed data By Text", document.Name) });
					continue;
                }
				else if (seedsByCategory == null)
				{
					response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = string.Format("Document: {0} - missing seed data By Category", document.Name) });
					continue;
				}
				
				// Identify all Symbols
				var startingOrdinal = 0;
				CurrencyMatcher matcher = new CurrencyMatcher();
				var values = matcher.ProcessTokens(seedsByText, seedsByCategory, ref startingOrdinal, null);
				NegotiablesMatcher cmatcher = new NegotiablesMatcher();
				var cvalues = cmatcher.ProcessTokens(seedsByText, seedsByCategory, ref startingOrdinal, null);

				// ProcessResults sees only the currency matches, because cvalues is appended on
				// the next line. Swapping these two lines would run it over the negotiables too.
				matcher.ProcessResults(values);
				values.AddRange(cvalues);
				document.Matches.CurrencyInstances = values;
                // This is the only Register call among these engines that passes the trailing
                // false.
                response.Register(values, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.Currency].GroupNameId, Member.GetName(() => document.Matches.CurrencyInstances), EResultGroupingType.Text, false);
			}
        }
    }
}
