/*
 * Runs the used-but-not-defined terms check only on the response document whose Id is 0. The
 * matcher collects candidate tokens from that document's token list, and the governor elects
 * semantic units from them, given the matches already on the document. Each unit becomes a warning
 * TokenResult carrying the unit's message. The list is stored on the document's matches and then
 * registered with the response.
 */
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
	internal class MicroEngineTermsUsedButNotDefined : AEngine
	{
		public override void Think(SoftResponse response, PreferencesPlus preferences)
		{
			foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
			{
				// Every other document in the response is skipped.
				if (document.Id == 0)
				{
					var candidates = TermsUsedButNotDefinedMatcher.MatchCandidates(document.TokenLinkedList, false);
					var semanticUnits = TermsUsedButNotDefinedGovernor.Elect(candidates, document.Matches);
					var notDefinedTermsMatches = semanticUnits
						.Select(c=> new TokenResult(c.Tokens.Cast<IToken>().ToList()
							, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionUsedNotDefined].GroupNameId
							, null
							, c.Message
							, TokenResultSeverity.Warning))
						.ToList();
					document.Matches.UsedButNotDefinedTerms = notDefinedTermsMatches;
					// The last argument is the name of the UsedButNotDefinedTerms property
					// assigned just above, taken from the lambda.
					response.Register(notDefinedTermsMatches, document.Id, this.GetMicroEngineType()
						, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionUsedNotDefined].GroupNameId
						, Member.GetName(() => document.Matches.UsedButNotDefinedTerms));
				}
			}
		}

	}
}
