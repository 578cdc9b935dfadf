/*
 * Runs US time zone detection for the document with Id 0. It reads two seed dictionaries and adds
 * a critical missing-seed message if either is null. Otherwise it runs DetectUsTimeZonesMatcher,
 * stores the results as the document's UsTimeZones and registers them under the DESIGNATION_TZ_US
 * group.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.TimeZones
{
	public class MicroEngineTimeZones : AEngine
	{
		public override EMicroEngineSeedType GetSeedType()
		{
			return ((EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType));
		}

		public override void Think(
			SoftResponse response,
			PreferencesPlus preferences)
		{
			foreach (var document in response.Documents)
			{
				// Documents with any other Id are skipped.
				if (document.Id == 0)
				{
					var resultTypeDictionary = document.Seeds.GetMicroEngineSeedDictionary(
						document.Id, EMicroEngineSeedType.TokenText);
					var tokenTypeDictionary = document.Seeds.GetMicroEngineSeedDictionary(
						document.Id, EMicroEngineSeedType.TokenText);

					if (resultTypeDictionary == null || tokenTypeDictionary == null)
					{
						response.Messages.Add(
							new MicroEngineMessage
							{
								EngineName = GetMicroEngineType(),
								Severity = Severity.Critical,
								Message = string.Format(
									"Document: {0} - missing seed data", document.Name)
							});
					}
					else
					{
						// Result ids start at 0 for this document and are passed by ref into
						// ProcessTokens.
						int resultId = 0;

						var timeZones =
							new DetectUsTimeZonesMatcher()
								.ProcessTokens(resultTypeDictionary, tokenTypeDictionary, ref resultId,
									SpecializedTokenCategories.ExcludedFromResultsEmpty);

						document.Matches.UsTimeZones = timeZones;

						response.Register(
							timeZones, document.Id, GetMicroEngineType(),
							MicroEngineGroupNames.GroupsByGroup[EGroupName.DESIGNATION_TZ_US].GroupNameId,
							Member.GetName(() => document.Matches.UsTimeZones));
					}
				}
			}
		}
	}
}
