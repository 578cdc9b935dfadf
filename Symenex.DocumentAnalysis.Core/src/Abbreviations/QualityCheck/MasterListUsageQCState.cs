/*
 * Usage-check state for master-list definitions. Its result anchor starts as null and can later
 * move to the tokens of a proper inline-defined use.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System.Collections.Generic;
  using System.Linq;

  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.NaturalLanguageProcessor;

  internal class MasterListUsageQcState : UsageQcStateBase
  {
    public MasterListUsageQcState(IAbbreviationDefinition definition)
      : base(definition)
    {
      this.ResultAnchor = null;
    }

    /// <summary>
    /// Unlike the inline and Loa states, the result is anchored on the first instance's own tokens,
    /// and the instance is not added to it here.
    /// </summary>
    protected override IUsageQualityCheckResult OnFirstInstanceAdded(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
    {
      return new MasterListUsageQualityCheckResult(new List<IToken>(instanceTokens), categoryGroupName, this.AbbreviationDefinition.ResultDisplayFormat)
      {
        Message = message
      };
    }

    /// <summary>
    /// Only a non-null use with at least one token replaces the anchor. Null or empty input keeps
    /// the previous one.
    /// </summary>
    protected override void OnProperInlineDefinedUsageSet(IDefinitionUsageInstance inlineDefinedUsage)
    {
      if (inlineDefinedUsage?.Tokens != null)
      {
        if (inlineDefinedUsage.Tokens.Any())
        {
          this.ResultAnchor = inlineDefinedUsage.Tokens;
        } 
      }
    }
  }
}
