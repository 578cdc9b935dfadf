/*
 * Engine for US legislations in extended format. It creates the extended matcher and, unlike the
 * plain US engine, stores and registers its results.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.ExtendedLegislations
{
	public class MicroEngineDetectUsExtendedLegislations : MicroEngineDetectLegislationsBase
	{
		protected override EGroupName GroupName { get { return EGroupName.LegislationUs; } }

		protected override PatternMatcherBase GetMatcher()
		{
			return new DetectUsExtendedLegislationsMatcher();
		}

		/// <summary>
		/// Results are kept on the document's LegislationsUs and registered on the response under
		/// the engine type, the US group id and that property's name.
		/// </summary>
		public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
		{
			document.Matches.LegislationsUs = tokenResults;
			response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.LegislationsUs));
		}

		public override void Think(SoftResponse response, PreferencesPlus preferences)
		{
			ProcessResponse(response, preferences, true);
		}
	}
}
