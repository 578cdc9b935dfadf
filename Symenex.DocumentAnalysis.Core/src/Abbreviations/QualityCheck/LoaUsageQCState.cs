/*
 * Usage-check state for LoaAbbreviationDefinition entries. Its results are
 * LoaUsageQualityCheckResult objects anchored on the definition's tokens.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System.Collections.Generic;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.NaturalLanguageProcessor;

  internal class LoaUsageQcState : UsageQcStateBase
  {
    public LoaUsageQcState(IAbbreviationDefinition definition)
      : base(definition)
    {
      this.ResultAnchor = this.AbbreviationDefinition.Tokens;
    }

    /// <summary>
    /// The result copies the anchor tokens and receives the message and the first instance at once.
    /// A null anchor gives a null result.
    /// </summary>
    protected override IUsageQualityCheckResult OnFirstInstanceAdded(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
    {
      IUsageQualityCheckResult result = null;

      if (this.ResultAnchor != null)
      {
        result = new LoaUsageQualityCheckResult(new List<IToken>(this.ResultAnchor), categoryGroupName, this.AbbreviationDefinition.ResultDisplayFormat)
        {
          Message = message
        };

        result.AddInstance(instanceTokens, categoryGroupName, message);
      }

      return result;
    }
  }
}
