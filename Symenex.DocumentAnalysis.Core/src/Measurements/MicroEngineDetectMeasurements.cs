/*
 * Runs measurement detection over the document with Id 0 of a response. It fetches the token-text
 * seed dictionaries, adds an error message and moves on if either is missing, and runs a new
 * MeasurementPatternMatcher over them. It then drops results whose trailing unit text is
 * blacklisted. The rest are registered on the response and appended to the document's measurement
 * list, since Think uses the default of registering.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Measurements
{
  public class MicroEngineDetectMeasurements : AEngine
  {
    protected PatternMatcherBase GetMatcher()
    {
      return new MeasurementPatternMatcher();
    }

    protected EGroupName GroupName => EGroupName.Measurements;

    public override void Think(SoftResponse response, PreferencesPlus preferences)
    {
      ProcessResponse(response, preferences);
    }

    protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
    {
      foreach (var document in response.Documents)
      {
        // Only the document whose Id is 0 is analysed, and every other document is skipped.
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
          var index = 0;
          var results = matcher.ProcessTokens(hitSeeds, trumpSeeds, ref index, SpecializedTokenCategories.ExcludedFromResultsEmpty);
          if (results != null)
          {
            // Filtering happens before registration, so blacklisted measurements reach neither the
            // response nor the document's list.
            ProcessTokens(results);
            if (registerResults)
            {
              response.Register(results, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.Measurements].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.Measurements].GroupNameId, Member.GetName(() => document.Matches.Measurements));
              // Appending keeps measurements already on the document, and a new list is created
              // only when none exists.
              if (document.Matches.Measurements != null)
              {
                document.Matches.Measurements.AddRange(results);
              }
              else
              {
                document.Matches.Measurements = new List<TokenResult>(results);
              }
            }
          }
        }
      }
    }

    protected void ProcessTokens(List<TokenResult> results)
    {
      FilterBlacklist(results);
    }

    protected void FilterBlacklist(List<TokenResult> results)
    {
      // Walking backwards lets Remove drop the current result without shifting any result still to
      // be visited.
      for (var i = results.Count - 1; i >= 0; i--)
      {
        var measurement = results[i];
        if (measurement != null && measurement.Tokens != null)
        {
          var tokens = measurement.Tokens;
          var units = new List<IToken>();
          // Collects the unit tokens at the end of the match, from the last token backwards, and
          // stops at the first token without the UnitOfMeasurement category. A result that ends in
          // a non-unit token yields no units and is always kept.
          for (var j = tokens.Count - 1; j >= 0; j--)
          {
            if (!tokens[j].HasCategory("UnitOfMeasurement"))
            {
              break;
            }
            units.Add(tokens[j]);
          }
          if (units.Count > 0)
          {
            // Reversing restores reading order before the texts are combined. For example, a match
            // "30 SEC" whose last token is a unit gives units [SEC], and if the combined text is
            // "SEC" the whole result is removed.
            units.Reverse();
            var text = TokenHelper.GetCombinedText(units);
            if (BlacklistedUnits.Contains(text))
            {
              results.Remove(measurement);
            }
          }
        }
      }
    }

    /// <summary>
    /// Looked up with the default string comparer, so the blacklist match is case-sensitive.
    /// </summary>
    static readonly HashSet<string> BlacklistedUnits = new HashSet<string> { "SEC" };
  }
}
