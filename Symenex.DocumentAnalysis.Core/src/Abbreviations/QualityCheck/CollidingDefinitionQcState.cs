/*
 * Builds the quality-check result raised when the first instance of a colliding abbreviation
 * definition is added. For category groups listed in ShouldNotHaveDescriptionInResult, the result
 * shows the abbreviation's tokens alone, wrapped in WhitespaceTrimmedAbbreviation. Every other
 * group shows the definition's ResultDisplayFormat. The result has Info severity and carries the
 * given message.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
	internal class CollidingDefinitionQcState : UsageQcStateBase
	{
		protected HashSet<EGroupName> ShouldNotHaveDescriptionInResult = new HashSet<EGroupName>
		{
			EGroupName.P2P11P14P3,
		};

		public CollidingDefinitionQcState(IAbbreviationDefinition definition)
			: base(definition)
		{
			
		}

		protected override IUsageQualityCheckResult OnFirstInstanceAdded(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message)
		{
			System.Collections.Generic.IEnumerable<IToken> resultDisplayFormat;
			if(ShouldNotHaveDescriptionInResult.Contains(categoryGroupName))
			{
				IEnumerable<IToken> abbreviation = new Abbreviation.WhitespaceTrimmedAbbreviation(AbbreviationDefinition.Abbreviation.Tokens);
				resultDisplayFormat = abbreviation;
			}
			else
			{
				resultDisplayFormat = AbbreviationDefinition.ResultDisplayFormat;
			}

			// The instance tokens are copied into a new list, so later changes to the caller's
			// sequence do not reach the result.
			return new CollidingDefinitionQualityCheckResult(new List<IToken>(instanceTokens), categoryGroupName, resultDisplayFormat, null, TokenResultSeverity.Info) { Message = message };
		}
	}
}
