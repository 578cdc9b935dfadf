/*
 * Engine that runs the full-code-name matcher over application-input documents, using both the
 * token-text and the token-category seed dictionaries declared in GetSeedType.
 */
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.FullCodeNames
{
	/// <summary>
	/// This class detects UsLegislationFullCodeName
	/// </summary>
	public class MicroEngineDetectLegislationFullCodeName : AEngine
	{
		public override EMicroEngineSeedType GetSeedType()
		{
			return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
		}

		public override void Think(SoftResponse response, PreferencesPlus preferences)
		{
			var mResponse = (MicroEngineResponse<SequentialTokenPlus>)response;

			foreach (var document in mResponse.Documents.Where(_ => _.Id == DocumentId.Inputs.ApplicationDocument))
			{
				var tokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
				var tokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
				// A document missing either seed dictionary is reported as an error message and
				// skipped, so the remaining documents still run.
				if (tokensByText == null || tokensByCategory == null)
				{
					mResponse.Messages.Add(new MicroEngineMessage
					{
						EngineName = GetMicroEngineType(),
						Severity = Severity.Error,
						Message = $"Document: {document.Name} - missing seed data"
					});
					continue;
				}

				// A fresh matcher and category counter are used per document. No result is kept
				// here, so the lasting effect shown is the category the matcher adds to matched
				// tokens.
				var categoryId = 0;
				var matcher = new DetectLegislationFullCodeNameMatcher();
				matcher.ProcessTokens(tokensByText, tokensByCategory, ref categoryId, SpecializedTokenCategories.ExcludedFromResultsEmpty);
			}


		}
	}
}
