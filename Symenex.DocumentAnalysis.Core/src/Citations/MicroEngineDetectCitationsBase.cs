/*
 * Runs a shared citation-detection pipeline over a response. ProcessResponse handles each document
 * whose Id is 0. It reads that document's seed dictionaries keyed by token text and by token
 * category, then lets a subclass pre-categorize components. It then runs the subclass's pattern
 * matcher and prunes the results it returns. Subclasses supply the matcher, the citation
 * categories and the final Register step, and may override the categorize, recategorize and
 * docket-candidate hooks. After matching, the order is fixed: drop lowercase single-token party
 * names, merge, recategorize, clear docket candidate categories, drop pure number results, then
 * register.
 */
namespace Symenex.DocumentAnalysis.Core.Citations
{
    using Common;
    using Common.Plus;
    using NaturalLanguageProcessor;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base class for all Micro Engines that detect citations.
    /// </summary>
    public abstract class MicroEngineDetectCitationsBase : MicroEngineDetectAuthoritiesBase
    {
        /// <summary>
        /// Holds the preferences from the latest ProcessResponse call. It is assigned only once the
        /// matcher returns a non-null list, so CategorizeCitationComponents runs before it is set
        /// and may see null or a previous call's value.
        /// </summary>
        protected PreferencesPlus CurrentPreferences;
        private static readonly HashSet<string> PartyNameRequiredCategories = new HashSet<string>(new string[] { "Capitalized", "Uppercase", "MixedCase" });

        /// <summary>
        /// Gets the citation categories.
        /// </summary>
        protected abstract HashSet<string> GetCitationCategories();

        /// <summary>
        /// Gets the pattern matcher.
        /// </summary>
        protected abstract PatternMatcherBase GetMatcher();

        protected abstract EGroupName GroupName { get; }

        /// <summary>
        /// Registers the specified results.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="document">The document.</param>
        /// <param name="tokenResults">The token results.</param>
        public abstract void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults);

        /// <summary>
        /// Subclasses that mark docket-number candidates return that category here, and
        /// RemoveDocketNbrCandidateCategory strips it. The default result is the empty string.
        /// </summary>
        protected virtual string GetDocketNumberCandidateCategory()
        {
            return String.Empty;
        }

        /// <summary>
        /// Requests both the text-keyed and the category-keyed seed dictionaries as combined flags.
        /// ProcessResponse needs both and reports an error for a document missing either.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Hook run before matching with both seed dictionaries, so a subclass can add categories
        /// the matcher depends on. It does nothing by default.
        /// </summary>
        protected virtual void CategorizeCitationComponents(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory)
        {
        }

        /// <summary>
        /// Hook run after merging and before number filtering, so that filtering sees whatever
        /// categories an override leaves.
        /// </summary>
        protected virtual void RecategorizeCitationComponents(List<TokenResult> tokenResults)
        {
        }

        /// <summary>
        /// Removes the docket candidate category from every token of every result given.
        /// ProcessResponse passes the document's docket number candidates here, not the citation
        /// results.
        /// </summary>
        protected virtual void RemoveDocketNbrCandidateCategory(List<TokenResult> tokenResults)
        {
            foreach (TokenResult result in tokenResults)
            {
                foreach (ISequentialToken token in result.Tokens)
                {
                    token.RemoveCategories(GetDocketNumberCandidateCategory());
                }
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt does not shift entries not yet visited. A result is dropped
        /// only if all its tokens are ordinal or all are written numbers; a mix of one ordinal and
        /// one written token is kept. A null list is ignored.
        /// </summary>
        protected void FilterOutWrittenOrOrdinalNumbers(List<TokenResult> tokenResults)
        {
            if (tokenResults != null)
            {
                for (int ctr = tokenResults.Count - 1; ctr >= 0; ctr--)
                {
                    TokenResult result = tokenResults[ctr];

                    if ((AllTokensHaveCategory(result, "OrdinalNumber")) || (AllTokensHaveCategory(result, "WrittenNumber")))
                    {
                        tokenResults.RemoveAt(ctr);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null result, a null or empty category, or a null token list, and
        /// treats a null token as lacking the category. An empty token list returns true, so such a
        /// result would be filtered out.
        /// </summary>
        private bool AllTokensHaveCategory(TokenResult result, string category)
        {
            if ((result != null) && (!String.IsNullOrEmpty(category)) && (result.Tokens != null))
            {
                foreach (ISequentialToken token in result.Tokens)
                {
                    if (token == null || !token.HasCategory(category))
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Processes the response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="preferences">The preferences.</param>
        /// <param name="registerResults">if set to <c>true</c> [register results].</param>
        protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Documents with any other Id are skipped entirely.
                if (document.Id == 0)
                {
                    Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                    Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // If either dictionary is missing, an error naming the document is recorded
                    // and processing moves to the next document.
                    if ((seedDataSortByText == null) || (seedDataSortByCategory == null))
                    {
                        response.Messages.Add(
                            new MicroEngineMessage
                            {
                                EngineName = GetMicroEngineType(),
                                Severity = Severity.Error,
                                Message = String.Format(Properties.Resources.DocumentMissingSeedDataMessage, document.Name)
                            });

                        continue;
                    }

                    CategorizeCitationComponents(seedDataSortByText, seedDataSortByCategory);

                    PatternMatcherBase matcher = GetMatcher();

                    // Passed by reference to the matcher; its value afterward is not used here.
                    int ctr = 0;

                    List<TokenResult> tokenResults = matcher.ProcessTokens(seedDataSortByText, seedDataSortByCategory, ref ctr, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                    if (tokenResults != null)
                    {
                        CurrentPreferences = preferences;
 
                        // Peel off any single-token Party Name results whose text
                        // starts with a lowercase letter.
                        for (int ctr2 = tokenResults.Count - 1; ctr2 >= 0; ctr2--)
                        {
                            TokenResult result = tokenResults[ctr2];

                            if (result != null)
                            {
                                // Only one-token results are checked. For example, a lone party
                                // name "smith" loses its citation categories and is removed, while
                                // "Smith" or a multi-token name is kept.
                                if (result.Tokens.Count == 1)
                                {
                                    if (result.Tokens[0].HasCategory("NameOfCaseParty"))
                                    {
                                        ISequentialToken token = result.Tokens[0];

                                        if ((!String.IsNullOrEmpty(token.Text)) && (Char.IsLower(token.Text, 0)))
                                        {
                                            token.RemoveCategories(GetCitationCategories());
                                            tokenResults.RemoveAt(ctr2);
                                        }
                                    }
                                }
                            }
                        }

                        // With registerResults false, matching and the lowercase pruning still run
                        // and may strip categories from tokens, but nothing is merged, filtered or
                        // registered.
                        if (registerResults)
                        {
                            MergeTaCodeResults(tokenResults, EAuthorityType.GenericCaseCitation, document);

                            RecategorizeCitationComponents(tokenResults);

                            RemoveDocketNbrCandidateCategory(document.Matches.DocketNumberCandidates);

                            FilterOutWrittenOrOrdinalNumbers(tokenResults);

                            Register(response, document, tokenResults);
                        }
                    }  
                }
            }
        }
    }
}
