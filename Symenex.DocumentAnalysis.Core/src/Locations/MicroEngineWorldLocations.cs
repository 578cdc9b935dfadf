/*
 * Finds world locations in document 0 with a DetectWorldLocationsMatcher and keeps only the
 * outermost, distinct matches. The matcher comes from a static store keyed by analysis language.
 * Its Tokens and DocumentMatch are set for the current document before ProcessTokens runs, because
 * its pattern handling reads Tokens to walk forward from a location prefix and DocumentMatch when
 * electing terms. The raw results then pass through MergeResults, which drops any match lying
 * inside a longer one and any repeat with the same head and tail tokens. The survivors replace
 * WorldLocations and are registered under the WorldLocation group.
 */
namespace Symenex.DocumentAnalysis.Core.Locations
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Properties;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    /// The micro engine world locations.
    /// </summary>
    public class MicroEngineWorldLocations : AEngine
    {
        /// <summary>
        /// The matcher store.
        /// </summary>
        private static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();

        /// <summary>
        /// The get seed type.
        /// </summary>
        /// <returns>
        /// The <see cref="EMicroEngineSeedType"/>.
        /// </returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// The think.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <param name="preferences">
        /// The preferences.
        /// </param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    var setOfTokens = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var setOfTokensSeed = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                    // If either seed dictionary is missing, a warning naming the document is added
                    // and the document is skipped.
                    if (setOfTokens == null || setOfTokensSeed == null)
                    {
                        response.Messages.Add(
                            new MicroEngineMessage
                                {
                                    EngineName = this.GetMicroEngineType(),
                                    Severity = Severity.Warning,
                                    Message = $"Document: {document.Name} - missing seed data"
                                });
                        continue;
                    }

                    var index = 0;
                    DetectWorldLocationsMatcher matcher = MatcherStore.GetMatcher<DetectWorldLocationsMatcher>(preferences.AnalysisLanguage);
                    matcher.Tokens = document.TokenLinkedList;
                    matcher.DocumentMatch = document.Matches;
                    var mergedResults = matcher.ProcessTokens(setOfTokens, setOfTokensSeed, ref index, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    mergedResults = this.MergeResults(mergedResults);
                    // WorldLocations is replaced outright, whereas the address engines append to
                    // Locations.
                    document.Matches.WorldLocations = mergedResults;
                    // The last argument names the WorldLocations property through Member.GetName
                    // rather than a string literal.
                    response.Register(
                        mergedResults,
                        document.Id,
                        this.GetMicroEngineType(),
                        MicroEngineGroupNames.GroupsByGroup[EGroupName.WorldLocation].GroupNameId,
                        Member.GetName(() => document.Matches.WorldLocations));
                }
            }
        }

        /// <summary>
        /// The merge results.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        /// <returns>
        /// The <see cref="List{TokenResult}"/>.
        /// </returns>
        private List<TokenResult> MergeResults(List<TokenResult> list)
        {
            var results = new List<TokenResult>();

            // A result is kept only if no other result strictly contains it and no kept result has
            // the same head and tail; the first of any repeats wins, and an empty input gives an
            // empty list. Each result is checked against the whole input, so the work grows with
            // the square of the count.
            foreach (TokenResult result in list)
            {
                if (!this.IsPartOfOtherResult(list, result) && !this.ContainsSimilar(results, result))
                {
                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// The is part of other result.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool IsPartOfOtherResult(List<TokenResult> list, TokenResult result)
        {
            foreach (TokenResult tokenResult in list)
            {
                // Containment is by TextIndex with at least one strict end: against [3,7], a
                // result spanning [3,5] or [4,7] is contained, but [3,7] itself is not, so a
                // result is never rejected for matching itself.
                if (((tokenResult.HeadToken.TextIndex <= result.HeadToken.TextIndex && tokenResult.TailToken.TextIndex > result.TailToken.TextIndex) 
                          || (tokenResult.HeadToken.TextIndex < result.HeadToken.TextIndex && tokenResult.TailToken.TextIndex >= result.TailToken.TextIndex)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The has similar.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ContainsSimilar(List<TokenResult> list, TokenResult result)
        {
            foreach (TokenResult tokenResult in list)
            {
                // Sameness here is by reference to the head and tail token objects, not by
                // TextIndex as in IsPartOfOtherResult.
                if (ReferenceEquals(tokenResult.HeadToken, result.HeadToken) && ReferenceEquals(tokenResult.TailToken, result.TailToken))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
