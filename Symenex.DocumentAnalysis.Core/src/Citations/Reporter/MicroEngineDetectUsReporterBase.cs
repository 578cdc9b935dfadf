/*
 * Runs the same reporter flow as MicroEngineDetectReporter, but subclasses supply the matcher and
 * the categories. For the document whose Id is 0, it runs the subclass's matcher, rebuilds the
 * seeds, collects the tokens with the subclass's reporter category and splits them into runs of
 * adjacent tokens. An Integer token before a run on the same line gets the edition categories, and
 * a page-like token after it on the same line gets the page categories. Neither token joins the
 * run, and no TokenResult is stored. Runs without an edition lose the reporter category.
 */
namespace Symenex.DocumentAnalysis.Core.Citations.Reporter
{
    using System;
    using System.Collections.Generic;

    using Common;
    using Common.Plus;

    using NaturalLanguageProcessor;

    using TokenSequenceMatcherPlus = Common.Plus.TokenSequenceMatcherPlus;

    public abstract class MicroEngineDetectUsReporterBase : AEngine
    {
        /// <summary>
        /// The categories a token after a reporter run is tested for before it receives the page
        /// categories.
        /// </summary>
        private static readonly List<string> ListCategoriesPage = new List<string> { "Integer", "DigitFollowedByLettersAndDigits" };

        /// <summary>
        /// Called once per processed document, in Think, to run the initial trigger matching.
        /// </summary>
        protected abstract MatcherBase GetMatcher();

        /// <summary>
        /// Added to the Integer token just before a run.
        /// </summary>
        protected abstract HashSet<string> GetReporterEditionCategories();

        /// <summary>
        /// Added to the page-like token just after a run, and only when the edition was found.
        /// </summary>
        protected abstract HashSet<string> GetReporterPageCategories();

        /// <summary>
        /// Used both to select the run tokens and to strip the category from runs without an
        /// edition.
        /// </summary>
        protected abstract string GetReporterCategory();

        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    var sortedTokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // If either seed dictionary is missing, the document is reported as an error
                    // and skipped.
                    if (sortedTokensByText == null || sortedTokensByCategory == null)
                    {
                        // ERROR
                        response.Messages.Add(
                            new MicroEngineMessage
                            {
                                EngineName = GetMicroEngineType(),
                                Severity = Severity.Error,
                                Message = string.Format("Document: {0} - missing seed data", document.Name)
                            });

                        continue;
                    }

                    // First do the basic matching
                    var matcher = GetMatcher();
                    var lastId = 0;
                    matcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref lastId, new HashSet<string>());

                    // Now do the processing
                    document.Seeds = new MicroEngineSeeds<ISequentialTokenPlus>(document.Tokens, GetSeedType());

                    // Re-read from the seeds just rebuilt from document.Tokens, because the
                    // earlier dictionary came from the previous seeds.
                    sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    var selectedTokens = new List<ISequentialTokenPlus>();

                    TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, GetReporterCategory(), default(HashSet<string>), default(HashSet<string>), selectedTokens);

                    foreach (var reporter in GroupingReporters(selectedTokens))
                    {
                        if (reporter != null && reporter.Count != 0)
                        {
                            var firstToken = reporter[0];
                            var lastToken = reporter[reporter.Count - 1];

                            // The edition test needs a previous token on the same line that
                            // carries "Integer". The page test runs only inside this branch.
                            if (firstToken.Previous != null && firstToken.LineNumber == firstToken.Previous.LineNumber && firstToken.Previous.HasCategory("Integer"))
                            {
                                firstToken.Previous.AddCategories(GetReporterEditionCategories());

                                if (lastToken.Next != null && lastToken.LineNumber == lastToken.Next.LineNumber && lastToken.Next.HasCategory(ListCategoriesPage))
                                {
                                    lastToken.Next.AddCategories(GetReporterPageCategories());
                                }
                            }
                            else
                            {
                                // A run without an edition is dropped by removing the subclass's
                                // reporter category from each of its tokens.
                                foreach (var reporterToken in reporter)
                                {
                                    reporterToken.RemoveCategories(GetReporterCategory());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the caller's list in place by position and starts a new run whenever a token is
        /// not the Next of the current run's last token. Null or empty input gives an empty list.
        /// </summary>
        private static List<List<ISequentialTokenPlus>> GroupingReporters(List<ISequentialTokenPlus> tokens)
        {
            var reporters = new List<List<ISequentialTokenPlus>>();

            if (tokens != null && tokens.Count > 0)
            {
                reporters.Add(new List<ISequentialTokenPlus>());

                tokens.Sort(Comparisons.GetCompareITokenPosition());

                foreach (var token in tokens)
                {
                    if (reporters[reporters.Count - 1].Count > 0)
                    {
                        var reporter = reporters[reporters.Count - 1];
                        if (reporter[reporter.Count - 1].Next == token)
                        {
                            reporter.Add(token);
                        }
                        else
                        {
                            reporters.Add(new List<ISequentialTokenPlus> { token });
                        }
                    }
                    else
                    {
                        reporters[reporters.Count - 1].Add(token);
                    }
                }
            }

            return reporters;
        }
    }
}
