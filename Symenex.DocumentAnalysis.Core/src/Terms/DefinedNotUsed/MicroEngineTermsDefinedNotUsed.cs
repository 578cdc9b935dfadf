/*
 * Reports terms that are defined in the user document but not used. It takes the term-definition
 * results for document 0 and keeps those from the manual and automatic definition groups whose
 * tokens belong to that document. It then turns each qualifying definition into an error-severity
 * finding. A definition qualifies when it has no children, or when every child's ExpressionLevel
 * is below the governor threshold. The findings are stored on the document's matches and then
 * registered with the response.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.DefinedNotUsed
{
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using System.Collections.Generic;
    using System.Linq;

    public class MicroEngineTermsDefinedNotUsed : AEngine
    {
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0) //THIS IS THE USER DOC
                {
                    var definitionsTemp = response.GetExistingSet(document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinition].EngineName, string.Empty, EResultGroupingType.InstanceWithUniqueParentsText);

                    // Returning here ends Think entirely rather than moving to the next document,
                    // so nothing is set or registered when the definition set is missing or empty.
                    if (definitionsTemp == null || definitionsTemp.TokenResults == null || definitionsTemp.TokenResults.Count == 0) return;

                    // The second filter reads the first token of the first text source, so each
                    // kept result must have at least one source holding at least one token. It
                    // drops definitions whose tokens come from other documents.
                    var definitionsAll =
                        definitionsTemp.TokenResults
                        .Where(x => x.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionManual].GroupNameId || x.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinition].GroupNameId)
                        .ToList().Where(x => x.TextSources[0].Tokens[0].DocumentId == document.Id).ToList();

                    document.Matches.DefinedNotUsedTerms = DefinedNotUsedMatcher.ProcessTokens(definitionsAll);
                    // The findings are registered by text under the defined-not-used group, so
                    // later engines can read them back by that group id.
                    response.Register(document.Matches.DefinedNotUsedTerms, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionDefinedNotUsed].GroupNameId, Member.GetName(() => document.Matches.DefinedNotUsedTerms), EResultGroupingType.Text, false);
                }
            }
        }
    }

    internal static class DefinedNotUsedMatcher
    {
        internal static List<TokenResult> ProcessTokens(List<TokenResult> listToProcess)
        {
            var resultsList = new List<TokenResult>();
            // Null or empty input yields an empty list, not null.
            if (listToProcess != null && listToProcess.Count > 0)
            {
                foreach (var listResult in listToProcess)
                {
                    if (listResult.Children != null)
                    {
                        // Count minus the count below threshold is the number of children at or
                        // above it. For example, children at levels 1, 2 and 5 with a threshold of
                        // 3 give 3 - 2 = 1, so the definition is treated as used and skipped.
                        if (listResult.Children.Count - listResult.Children.Where(x => x.ExpressionLevel < MicroDictionaries.GovernorRules.ThresholdExpressionLevel).Count() > 0) continue;
                    }

                    // Severity is built as Warning and then overridden to Error by the
                    // initializer.
                    var addResult = new TokenResult(new List<ITokenResultPhrase>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionDefinedNotUsed].GroupNameId, null, null, TokenResultSeverity.Warning)
                    {
                        Text = listResult.Text,
                        Message = Properties.Resources.DefinedNotUsedMessage,
                        MessageTitle = Properties.Resources.DefinedNotUsedMessageTitle,
                        Severity = TokenResultSeverity.Error
                    };
                    // The finding carries the definition's own tokens as its text source, so it
                    // points back at where the term is defined.
                    addResult.AddToTextSources(Shared.GetDefinitionTokens(listResult));
                    resultsList.Add(addResult);
                }
            }
            return resultsList;
        }

        private static List<IToken> ListInstance(MicroEngineResponse<SequentialTokenPlus> microEngineResponse, MicroEnginePhrase microEnginePhrase)
        {
            var tokenList = new List<IToken>();
            foreach (var tokenId in microEnginePhrase.TokenIds)
            {
                tokenList.Add(microEngineResponse.GetToken(tokenId));
            }
            return tokenList;
        }

        private static MicroEnginePhrase GetDefinitionPhrase(MicroEngineResult microEngineResult)
        {
            foreach (var result in microEngineResult.Sources)
            {
                if (result.Anchor) return result;
            }
            return null;
        }
    }
}
