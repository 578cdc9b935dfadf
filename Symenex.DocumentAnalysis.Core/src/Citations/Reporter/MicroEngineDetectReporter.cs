/*
 * Tags and records US reporter citations for the document whose Id is 0. DetectReporterMatcher
 * runs over the seed dictionaries first; the seeds are then rebuilt from the document's tokens.
 * Tokens carrying "UsCitationReporter" are collected and split into runs of adjacent tokens. A run
 * preceded on the same line by an Integer token takes that token in as its edition, and then a
 * page-like token that follows on the same line; runs of three or more are stored in
 * CitationReporters. Runs without an edition lose the "UsCitationReporter" category.
 */
namespace Symenex.DocumentAnalysis.Core.Citations.Reporter
{
    using System.Collections.Generic;
    using System.Linq;

    using Common;
    using Common.Plus;

    using NaturalLanguageProcessor;

    using TokenSequenceMatcherPlus = Common.Plus.TokenSequenceMatcherPlus;

    public class MicroEngineDetectReporter : AEngine
    {
        /// <summary>
        /// Minimum run length, edition and page included, for a stored result. An edition, a
        /// one-token reporter and a page make 3 and are stored; an edition and a one-token reporter
        /// without a page make 2 and are only tagged.
        /// </summary>
        private const int TriggerForReporterBasedGovernorAction = 3;

        private static readonly List<string> ListCategoriesPage = new List<string> { "Integer", "DigitFollowedByLettersAndDigits" };

        /// <summary>
        /// Added to the edition and page tokens. Both sets include "UsCitationReporter", so those
        /// tokens share the reporter's category.
        /// </summary>
        private static readonly HashSet<string>  ReporterEdition = new HashSet<string> { "UsCitationReporterEdition", "UsCitationReporter" };
        private static readonly HashSet<string>  ReportePage = new HashSet<string> { "UsCitationReporterPage", "UsCitationReporter" };

        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Documents with any other Id are passed over.
                if (document.Id == 0)
                {
                    var sortedTokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // If either seed dictionary is missing, the document gets an error message and
                    // is skipped, and no categories are changed.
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
                    var matcher = new DetectReporterMatcher();
                    var lastId = 0;
                    // lastId starts at 0, and its updated value is not used afterwards.
                    matcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref lastId, new HashSet<string>());

                    // Now do the processing
                    document.Seeds = new MicroEngineSeeds<ISequentialTokenPlus>(document.Tokens, GetSeedType());

                    // Must be read again from the rebuilt seeds, because the dictionary fetched
                    // earlier came from the seeds that existed before the matcher ran.
                    sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    var selectedTokens = new List<ISequentialTokenPlus>();

                    TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, "UsCitationReporter", default(HashSet<string>), default(HashSet<string>), selectedTokens);

                    foreach (var reporter in GroupingReporters(selectedTokens))
                    {
                        // Created only once a run exists, so a document with no reporter tokens
                        // leaves CitationReporters as it was.
                        if (document.Matches.CitationReporters == null)
                        {
                            document.Matches.CitationReporters = new List<TokenResult>();
                        }

                        if (reporter != null && reporter.Count != 0)
                        {
                            var firstToken = reporter[0];
                            var lastToken = reporter[reporter.Count - 1];

                            // The edition check needs a previous token on the same line that has
                            // the "Integer" category. The page check below is made only when this
                            // check passes.
                            if (firstToken.Previous != null && firstToken.LineNumber == firstToken.Previous.LineNumber && firstToken.Previous.HasCategory("Integer"))
                            {
                                firstToken.Previous.AddCategories(ReporterEdition);
                                // Inserting at the front keeps the run in text order and counts
                                // the edition toward the threshold.
                                reporter.Insert(0, firstToken.Previous as ISequentialTokenPlus);

                                if (lastToken.Next != null && lastToken.LineNumber == lastToken.Next.LineNumber && lastToken.Next.HasCategory(ListCategoriesPage))
                                {
                                    lastToken.Next.AddCategories(ReportePage);
                                    reporter.Add(lastToken.Next as ISequentialTokenPlus);
                                }

                                if (reporter.Count >= TriggerForReporterBasedGovernorAction)
                                {
                                    var reporterTokens = reporter.ConvertAll(x => (IToken)x).ToList();
                                    document.Matches.CitationReporters.Add(new TokenResult(reporterTokens, EGroupName.CitationReporter.ToString(), default(string), default(string), TokenResultSeverity.Success));
                                }
                            }
                            else
                            {
                                // A run without an edition is dropped by removing
                                // "UsCitationReporter" from each of its tokens.
                                foreach (var reporterToken in reporter)
                                {
                                    reporterToken.RemoveCategories("UsCitationReporter");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the caller's list in place by position, then starts a new run whenever a token is
        /// not the Next of the current run's last token. For tokens A, A.Next and C, the result is
        /// [A, A.Next] and [C]. Null or empty input gives an empty list.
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
