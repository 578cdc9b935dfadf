/*
 * Decides how one use that spells out an abbreviation's definition should be reported. The choice
 * depends on the definition's required form, on whether an earlier inline-defined candidate was
 * already seen, and on where this use sits in the text. The chosen result, or none, is recorded
 * through the shared usage state and then drives the markup on the instance.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Properties;
  using Symenex.DocumentAnalysis.Core.Subjects;
  using Symenex.NaturalLanguageProcessor;

  internal static class DefinitionUsageQualityChecker
  {
    /// <summary>
    /// One rule object is shared by every call. Validate stores the zone it matched in FoundInZone,
    /// and that property is read right after Validate on the same instance.
    /// </summary>
    private static InDescriptionAllowedZone InDescriptionAllowedZoneRule { get; } = new InDescriptionAllowedZone();
    internal static ITokenResult Check(IDefinitionUsageInstance instance, IAbbreviationDefinition definition, IUsageQcState qcState)
    {
      ITokenResult tokenResult = null;

      // The definition's fixed form wins over every positional rule: AlwaysAbbreviate and
      // AlwaysExpand produce their result whatever the context.
      if (definition.InstanceForm == AbbreviationInstanceForm.AlwaysAbbreviate)
      {
        tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldBeAbbreviated, Resources.AbbreviationUsageQCAbbreviateAlways);
      }
      else if (definition.InstanceForm == AbbreviationInstanceForm.AlwaysExpand)
      {
        tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, Resources.AbbreviationUsageQCExpandAlways);
      }
      else if (qcState.InlineDefinedCandidateFound)
      {
        if (!InDescriptionAllowedZoneRule.Validate(instance))
        {
          tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldBeAbbreviated, Resources.AbbreviationUsageQCAbbreviateSubsequentUses);
        }
        else
        {
          string message = string.Empty;

          // Zones other than the five listed leave the message empty, but the result is still
          // recorded.
          switch (InDescriptionAllowedZoneRule.FoundInZone)
          {
            case InDescriptionAllowedZone.ZoneKind.StartOfSentence:
            case InDescriptionAllowedZone.ZoneKind.StartOfBulletedList:
              message = Resources.AbbreviationUsageQCExpandAtStartOfSentence;
              break;
            case InDescriptionAllowedZone.ZoneKind.Heading:
            case InDescriptionAllowedZone.ZoneKind.TableHeading:
              message = Resources.AbbreviationUsageQCExpandHeadingDefinition;
              break;
            case InDescriptionAllowedZone.ZoneKind.UnitOfMeasurePrecededByCardinalNumber:
              message = Resources.AbbreviationUsageQCExpandUnitsOfMeasurePrecededByCardinalNumbers;
              break;
          }

          tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, message);
        }
      }
      else if (SubjectHelpers.IsLikelyInHeading(instance))
      {
        tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, Resources.AbbreviationUsageQCExpandHeadingDefinition);
      }
      else
      {
        // No issue is raised here. This use is recorded as the proper inline-defined usage, and
        // tokenResult stays null.
        qcState.ProperInlineDefinedUsage = instance;
      }

      // This runs on every branch, including the null-result one, so markups cover both flagged
      // uses and the clean case.
      AbbreviationHelpers.ApplyMarkupsForDefinitionInstance(instance, tokenResult, definition);

      return tokenResult;
    }
  }
}
