/*
 * Runs fraction detection over a response. For the document with Id 0 it fetches the token-text
 * seed dictionaries and adds an error message and skips the document when either is missing.
 * Otherwise it gives both to a new FractionPatternMatcher starting at token index 0. Matches can
 * be registered on the response and appended to the document's fraction list when registration is
 * on, and Think calls ProcessResponse with registration turned off.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Measurements.Fractions
{
  public class MicroEngineFractions : AEngine
  {
    protected PatternMatcherBase GetMatcher()
    {
      return new FractionPatternMatcher();
    }

    protected EGroupName GroupName => EGroupName.Fractions;

    public override void Think(SoftResponse response, PreferencesPlus preferences)
    {
      ProcessResponse(response, preferences, false);
    }

    protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
    {
      foreach (var document in response.Documents)
      {
        // Only the document whose Id is 0 is analysed, and every other document is passed over.
        if (document.Id == 0)
        {
          var hitSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
          var trumpSeeds = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

          if (hitSeeds == null || trumpSeeds == null)
          {
            response.Messages.Add(new MicroEngineMessage
            {
              EngineName = GetMicroEngineType(),
              Severity = Severity.Error,
              Message = string.Format(Resources.DocumentMissingSeedDataMessage, document.Name)
            });
            continue;
          }

          PatternMatcherBase matcher = GetMatcher();
          // The index is passed by reference, so ProcessTokens can move it. It starts at the first
          // token.
          var index = 0;
          var results = matcher.ProcessTokens(hitSeeds, trumpSeeds, ref index, SpecializedTokenCategories.ExcludedFromResultsEmpty);
          if (results != null)
          {
            if (registerResults)
            {
              response.Register(results, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.Fractions].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.Fractions].GroupNameId, Member.GetName(() => document.Matches.Fractions));
              // Results are appended when a fraction list already exists, and otherwise a new list
              // is made from them, so fractions already on the document are kept.
              if (document.Matches.Fractions != null)
              {
                document.Matches.Fractions.AddRange(results);
              }
              else
              {
                document.Matches.Fractions = new List<TokenResult>(results);
              }
            }
          }
        }
      }
    }
  }
}
