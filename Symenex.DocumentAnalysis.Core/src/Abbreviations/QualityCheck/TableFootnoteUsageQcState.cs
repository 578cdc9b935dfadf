/*
 * Usage QC state for abbreviations defined in a table footnote. Each group's result is anchored on
 * the definition's own tokens rather than on where the finding occurred, and it carries Info
 * severity. The occurrence that triggered it is recorded as the group's first instance.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class TableFootnoteUsageQcState : UsageQcStateBase
    {
        public TableFootnoteUsageQcState(IAbbreviationDefinition definition) : base(definition)
        {
            ResultAnchor = AbbreviationDefinition.Tokens;
        }

        protected override IUsageQualityCheckResult OnFirstInstanceAdded(
            IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
        {
            IUsageQualityCheckResult result = null;
            // With no definition tokens no result is made; the base class then stores nothing, so
            // every later call for that group also returns null.
            if (ResultAnchor != null)
            {
                result = new TableFootnoteUsageQualityCheckResult(
                    new List<IToken>(ResultAnchor), categoryGroupName,
                    AbbreviationDefinition.ResultDisplayFormat, null, TokenResultSeverity.Info) { Message = message };

                result.AddInstance(instanceTokens, categoryGroupName, message);
            }

            return result;
        }
    }
}
