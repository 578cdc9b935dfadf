using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Terms.Instances
{
    /// <summary>
    /// Finds the uses of the defined terms found by the definitions engine, and the uses written
    /// with another capitalization.
    /// </summary>
    public class MicroEngineTermsInstances : AEngine
    {
        /// <summary>
        /// Seeds are keyed by token text, which is the dictionary Think reads.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return EMicroEngineSeedType.TokenText;
        }

        /// <summary>
        /// Matches the filtered definitions against the token-text seeds, replaces both result
        /// lists on the document, and then registers them.
        /// </summary>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // Definitions are stored on the document with Id 0 only.
            foreach (var document in response.Documents)
            {
                if (document.Id != 0 || document.Matches.TermDefinitions == null)
                    continue;

                var listTermDefinitions = new List<TokenResult>();
                foreach (TokenResult term in document.Matches.TermDefinitions)
                {
                    // The matcher reads TextSources[0].Tokens of every definition.
                    if (term == null || term.TextSources == null || term.TextSources.Count <= 0
                        || term.TextSources[0].Tokens == null || term.TextSources[0].Tokens.Count <= 0)
                    {
                        continue;
                    }

                    listTermDefinitions.Add(term);
                }

                var tokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var result = TermsInstancesMatcher.ProcessTokens(tokensByText, listTermDefinitions);

                // Overwrites any earlier results rather than merging with them.
                document.Matches.TermInstances = result.TermInstances;
                document.Matches.InconsistentCapitalizedInstances = result.TermInconsistentCapitalization;

                response.Register(document.Matches.TermInstances, document.Id, GetMicroEngineType(), string.Empty,
                    Member.GetName(() => document.Matches.TermInstances));
                // Filed under the TermNameInconsistentCapitalization group's engine name and group
                // id, not under this engine's type.
                response.Register(document.Matches.InconsistentCapitalizedInstances, document.Id,
                    MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].EngineName,
                    MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].GroupNameId,
                    Member.GetName(() => document.Matches.InconsistentCapitalizedInstances), EResultGroupingType.InstanceChildrenNotNecessaryParentGuiState);
            }
        }
    }
}
