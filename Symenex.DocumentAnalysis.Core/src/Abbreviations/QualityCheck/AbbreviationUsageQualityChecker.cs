/*
 * Checks one abbreviation use against its definition's instance form and against the
 * inconsistencies recorded on it, adding any issues to the shared qcState. The form checks run
 * first and produce at most one result. After that, each inconsistency flag adds a result or
 * rewrites one.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Properties;
  using Symenex.DocumentAnalysis.Core.Subjects;
  using Symenex.NaturalLanguageProcessor;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;

  internal static class AbbreviationUsageQualityChecker
  {
    /// <summary>
    /// Returns only the form-related result. Inconsistency results are added to qcState but not
    /// returned.
    /// </summary>
    internal static ITokenResult Check(IAbbreviationInstance instance, IAbbreviationDefinition definition, IUsageQcState qcState)
    {
      ITokenResult tokenResult = null;

      // AlwaysAbbreviate uses raise no form issue, so only the inconsistency checks below apply to
      // them.
      if (definition.InstanceForm != AbbreviationInstanceForm.AlwaysAbbreviate)
      {
        if (definition.InstanceForm == AbbreviationInstanceForm.AlwaysExpand)
        {
          tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, Resources.AbbreviationUsageQCExpandAlways);
        }
        else if (!SubjectHelpers.IsLikelyInHeading(instance))
        {
          // Outside headings, a missing inline definition takes precedence. A use at the start of
          // a sentence is flagged for expansion only once an inline-defined candidate has been
          // found.
          if (!qcState.InlineDefinedCandidateFound)
          {
            tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldHaveInlineDefinition, Resources.AbbreviationUsageQCDefineInlineFirstUsage);
          }
          else if (SubjectHelpers.IsLikelyAtStartOfSentence(instance))
          {
            tokenResult = qcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, Resources.AbbreviationUsageQCExpandAtStartOfSentence);
          }
        }
      }

      if (instance.Inconsistencies != InconsistencyKind.None)
      {
        IUsageQualityCheckResult result = null;

        if (instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSubscript))
        {
          result = qcState.AddResult(instance, EGroupName.AbbreviationUsageInconsistent, Resources.AbbreviationUsageQCMissingSubscript);
        }

        // When both the subscript and superscript flags are set, two results are added and result
        // refers to the superscript one. Only that message can then be replaced below.
        if (instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSuperscript))
        {
          result = qcState.AddResult(instance, EGroupName.AbbreviationUsageInconsistent, Resources.AbbreviationUsageQCMissingSuperscript);
        }

        // When a subscript or superscript result already exists for this instance, its message is
        // replaced with the capitalization message instead of adding a second result. The earlier
        // message is lost.
        if (instance.Inconsistencies.HasFlag(InconsistencyKind.Capitalization))
        {
          if (result == null)
          {
            qcState.AddResult(instance, EGroupName.AbbreviationUsageInconsistent, Resources.AbbreviationUsageQCInconsistentCapitalization);
          }
          else
          {
            result.Message = Resources.AbbreviationUsageQCInconsistentCapitalization;
          }
        }
      }

      // Null when no form check fired, for example for AlwaysAbbreviate, or for a use in a heading
      // whose form is not AlwaysExpand.
      return tokenResult;
    }
  }
}
