/*
 * Connects the Canadian citation matcher to the shared citation micro-engine flow. It supplies the
 * categories and group, stores the results on the document and registers them with the response
 * under the group's id.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.CA
{
  internal class MicroEngineDetectCaCitations: MicroEngineDetectCitationsBase
  {
    private static readonly HashSet<string> CitationCategories = new HashSet<string>
      (
        new[] { "CaCitation", "NameOfCaseParty" }
      );

    protected override HashSet<string> GetCitationCategories()
      {
      return CitationCategories;
      }

    protected override PatternMatcherBase GetMatcher()
    {
      // A new matcher instance is returned on every call.
      return new DetectCaCitationsMatcher();
    }

    protected override EGroupName GroupName => EGroupName.CitationReferencesCa;

    public override void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document,
      List<TokenResult> tokenResults)
    {
      // Results are stored before registration, and the name passed to Register is taken from this
      // same CitationsCa member.
      document.Matches.CitationsCa = tokenResults;
      response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.CitationsCa));
    }

    public override void Think(SoftResponse response, PreferencesPlus preferences)
    {
      ProcessResponse(response, preferences, true);
    }
  }
}
