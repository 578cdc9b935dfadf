/*
 * Runs abbreviation analysis over a response's documents and registers what it finds. Only the
 * document with Id 0 is processed. It needs both a text-keyed and a category-keyed seed
 * dictionary, and if either is missing an error message is added to the response. With both
 * present, definitions are found first. All instances are then collected from the text seeds and
 * passed to the quality check. The TokenResult instances are stored on the document and registered
 * in two groups: results with children, sorted by position, are registered as instances, and
 * childless results are registered as text.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    internal class MicroEngineAbbreviations : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both seed types are requested as combined flags, so Think can read a text seed
            // dictionary and a category seed dictionary for the document.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// For each document to process
        /// - FindDefinitions
        ///   - some seedByText that was previously determined (GetAbbreviationTokens)
        ///   - optional seedByCategory in some cases
        /// - FindAllInstances
        ///   - some seedByText that was previously determined
        ///   - results of FindDefinitions
        ///   - tokens sorted by some seedByCategories, some optional
        /// </summary>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in ((MicroEngineResponse<SequentialTokenPlus>)response).Documents)
            {
                // Documents with any other Id are skipped without a message.
                if (document.Id == 0)
                {
                    var seedQuick = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var seedSuper = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // The text seed is checked first, so when both seeds are missing only the text
                    // error is reported.
                    if (seedQuick == null)
                    {
                        ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MicroEngineMessage()
                        {
                            EngineName = this.GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = string.Format("Document: {0} - missing seed data By Text", document.Name)
                        });
                    }
                    else if (seedSuper == null)
                    {
                        ((MicroEngineResponse<SequentialTokenPlus>)response).Messages.Add(new MicroEngineMessage()
                        {
                            EngineName = this.GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = string.Format("Document: {0} - missing seed data By Category", document.Name)
                        });
                    }
                    else
                    {
                        var documentAbbreviations = new DocumentAbbreviations(
                            document,
                            seedQuick,
                            seedSuper);

                        documentAbbreviations.FindDefinitions(preferences);

                        List<TokenResult> results = new List<TokenResult>();

                        // The steps run in this order: definitions are found, then instances are
                        // collected, then the definitions' quality is checked against those
                        // instances.
                        List<ITokenResult> allInstances = documentAbbreviations.FindAllInstances(seedQuick);
                        documentAbbreviations.CheckDefinitionsQuality(allInstances);

                        if (allInstances != null)
                        {
                            // Only TokenResult entries are kept. A null instance list leaves
                            // results empty, and an empty list is still stored on the document and
                            // registered.
                            List<TokenResult> trimmedAllInstances = allInstances.OfType<TokenResult>().ToList();

                            results.AddRange(trimmedAllInstances);
                        }

                        document.Matches.Abbreviations = results;
                        RegisterResults(results, document, response);
                    }
                }
            }
        }

        private void RegisterResults(ICollection<TokenResult> results, MicroEngineDocument<SequentialTokenPlus> document,
            SoftResponse response)
        {
            // Results are split by whether they have any children. A null Children collection
            // counts as having none.
            var resultsWithoutChildren =
                results.Where(result => result.Children == null || !(result.Children.Any())).ToList();

            var resultsWithChildren =
                results.Where(result => result.Children != null && (result.Children.Any())).ToList();
            // Sorting is skipped for zero or one result, since the order cannot change.
            if (resultsWithChildren.Count > 1)
            {
                resultsWithChildren.Sort(Comparisons.GetCompareITokenResultAndChildrenPositionAsc());
            }

            // Both groups are registered under the member name of document.Matches.Abbreviations
            // and differ only in grouping type.
            response.Register(resultsWithChildren, document.Id, GetMicroEngineType(), string.Empty,
                Member.GetName(() => document.Matches.Abbreviations), EResultGroupingType.Instance);

            // Remove attribute 'Anchor' for single text sources in all matches.
            foreach (var result in resultsWithoutChildren)
            {
                // The flag is cleared only for childless results with exactly one text source. A
                // null TextSources fails the check through the null-conditional and is left alone.
                if (result.TextSources?.Count == 1 && result.TextSources[0].Anchor)
                {
                    result.TextSources[0].Anchor = false;
                }
            }

            response.Register(resultsWithoutChildren, document.Id, GetMicroEngineType(), string.Empty,
                Member.GetName(() => document.Matches.Abbreviations), EResultGroupingType.Text);
        }
    }
}
