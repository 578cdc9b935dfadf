/*
 * Usage-check state for inline abbreviation definitions, which anchors every result on the
 * definition's own tokens.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System.Collections.Generic;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.NaturalLanguageProcessor;

  internal class InlineUsageQcState : UsageQcStateBase
  {
    public InlineUsageQcState(IAbbreviationDefinition definition)
      : base(definition)
    {
      this.ResultAnchor = this.AbbreviationDefinition.Tokens;
    }

    /// <summary>
    /// Builds the result on a copy of the anchor tokens, sets its message and adds the triggering
    /// instance right away. With no anchor it returns null.
    /// </summary>
    protected override IUsageQualityCheckResult OnFirstInstanceAdded(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
    {
      IUsageQualityCheckResult result = null;

      if (this.ResultAnchor != null)
      {
        result = new InlineUsageQualityCheckResult(new List<IToken>(this.ResultAnchor), categoryGroupName, this.AbbreviationDefinition.ResultDisplayFormat)
        {
          Message = message
        };

        result.AddInstance(instanceTokens, categoryGroupName, message);
      }

      return result;
    }
  }
}
