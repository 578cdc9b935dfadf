/*
 * Finds defined terms used earlier than their in-line definition, for the document with Id 0 only.
 * GetSeedType declares token text and token category type as seeds. Think copies the document's
 * term definitions that have a usable first text source and hands them to
 * TermsUsedBeforeDefinedMatcher. It stores the returned parents, with their early-use children, on
 * the document and registers them under this engine's micro-engine type and the lowercase-sentence
 * group.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Terms;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedBeforeDefined
{
    public class MicroEngineTermsUsedBeforeDefined : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both seed kinds are combined as bit flags into one value.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Only the document with Id 0 is analysed; others are skipped.
            foreach (var document in response.Documents)
            {
                if (document.Id != 0)
                    continue;

                var listTermDefinitions = new List<TokenResult>();
                foreach (TokenResult term in document.Matches.TermDefinitions)
                {
                    // Definitions without a first text source holding tokens are dropped, since
                    // the matcher reads TextSources[0].Tokens.
                    if (term == null || term.TextSources == null || term.TextSources.Count <= 0
                        || term.TextSources[0].Tokens == null || term.TextSources[0].Tokens.Count <= 0)
                    {
                        continue;
                    }

                    listTermDefinitions.Add(term);
                }

                // The matcher always returns a list, so an empty list is stored and registered
                // when no definition qualifies, replacing any earlier value.
                document.Matches.UsedBeforeDefinedTerms = TermsUsedBeforeDefinedMatcher.ProcessTokens(listTermDefinitions);

                response.Register(document.Matches.UsedBeforeDefinedTerms, document.Id, this.GetMicroEngineType(),
                    MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsUsedBeforeBeingDefinedTermsUsedInSentenceWithLowercase].GroupNameId,
                    Member.GetName(() => document.Matches.UsedBeforeDefinedTerms), EResultGroupingType.InstanceChildrenNotNecessaryParentGuiState);

            }
        }
    }
}
