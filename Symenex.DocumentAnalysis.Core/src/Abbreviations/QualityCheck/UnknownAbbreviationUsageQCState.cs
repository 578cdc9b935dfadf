/*
 * Usage-check state for abbreviations with an unknown definition. It sets no anchor, so each
 * result is built around the instance that triggered it.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System.Collections.Generic;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.NaturalLanguageProcessor;

  internal class UnknownAbbreviationUsageQcState : UsageQcStateBase
  {
    public UnknownAbbreviationUsageQcState(IAbbreviationDefinition definition)
      : base(definition)
    {
    }

    /// <summary>
    /// The result copies the instance's tokens and takes the message, and the instance is not added
    /// to it separately.
    /// </summary>
    protected override IUsageQualityCheckResult OnFirstInstanceAdded(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
    {
      return new UnknownAbbreviationUsageQualityCheckResult(new List<IToken>(instanceTokens), categoryGroupName, this.AbbreviationDefinition.ResultDisplayFormat)
      {
        Message = message
      };
    }
  }
}
