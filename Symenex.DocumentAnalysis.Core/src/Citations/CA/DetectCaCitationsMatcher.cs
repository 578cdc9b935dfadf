/*
 * Registers Ca legislation acts, court abbreviations and names, reporter abbreviations and names,
 * and regnal years from the shared dictionaries as text triggers, each under its own category set.
 * A reported pattern match is accepted only when an author and title can be found in it. Accepted
 * matches are trimmed at the end, recategorized as "CaCitation" and "Citation", and returned as a
 * success TokenResult. The trigger tree and the sequence matchers are static and shared by every
 * instance, and Lock is handed to the base class as the locking object.
 */
namespace Symenex.DocumentAnalysis.Core.Citations.CA
{
    using System.Collections.Generic;

    using Common;
    using Common.Plus;

    using Helpers;

    using NaturalLanguageProcessor;
    using static NaturalLanguageProcessor.MicroDictionaries;

    internal class DetectCaCitationsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Static so that every instance locks on the same object that guards the shared static
        /// trigger tree.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Added to every token of an accepted match in OnPatternMatch, and exposed through
        /// MatcherCategories.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>
        {
            "CaCitation",
            "Citation"
        };

        /// <summary>
        /// Looked up once, when the type is first initialized, and returned as GroupNameId for
        /// every result this matcher builds.
        /// </summary>
        private static readonly string GrpName =
            MicroEngineGroupNames.GroupsByGroup[EGroupName.CitationReferencesCa].GroupNameId;

        /// <summary>
        /// Static backing field for TextTriggers, so the tree filled by BuildTriggers is shared by
        /// all instances.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Created on the first read of SequenceMatchers and reused by all instances afterwards.
        /// </summary>
        private static DetectCaCitationSequenceMatchers _matchers;

        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get
            {
                return _textTriggers;
            }
            set
            {
                _textTriggers = value;
            }
        }

        /// <summary>
        /// Fills TextTriggers from five dictionary sources. The dictionary-wide merges pass
        /// CacheVersion together with a cache name, and each of them passes either EValueToList.Key
        /// or EValueToList.Value.
        /// </summary>
        protected override void BuildTriggers()
        {
            var legislationTitles = new HashSet<string>
            {
                "CaLegislationNameOfAct"
            };

            MergeTriggers(
                CacheVersion,
                "CaLegislationActs",
                TextTriggers,
                MicroDictionaries.Shared.CaLegislationActs,
                legislationTitles,
                true,
                false,
                true,
                true,
                true,
                false,
                EValueToList.Key);

            var courtAbbreviations = new HashSet<string>
            {
                "CaCourtAbbreviation"
            };

            var courtNames = new HashSet<string>
            {
                "CaCourtName"
            };

            // Each key of CaCourtNames is merged one at a time under the abbreviation category,
            // through the overload without CacheVersion. The call after the loop passes the same
            // dictionary again, with EValueToList.Value, under the court-name category.
            foreach (var courtAbbreviation in MicroDictionaries.Shared.CaCourtNames)
            {
                MergeTriggers(
                    TextTriggers,
                    courtAbbreviation.Key,
                    courtAbbreviations,
                    true,
                    false,
                    true,
                    true,
                    true,
                    false);
            }

            MergeTriggers(
                CacheVersion,
                "CaCourtNames",
                TextTriggers,
                MicroDictionaries.Shared.CaCourtNames,
                courtNames,
                true,
                false,
                true,
                true,
                true,
                false,
                EValueToList.Value);

            var reporterAbbreviations = new HashSet<string>
            {
                "CaReporterAbbreviation"
            };

            var reporterNames = new HashSet<string>
            {
                "CaReporterName"
            };

            // Reporters follow the same split: each CaReporterAbbreviations key is merged here
            // under the abbreviation category, and the same dictionary is passed again below with
            // EValueToList.Value under the reporter-name category.
            foreach (var reporterAbbreviation in MicroDictionaries.Shared.CaReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, reporterAbbreviation.Key, reporterAbbreviations, true, false, true, true, true, false);
            }

            MergeTriggers(
                CacheVersion,
                "CaReporterNames",
                TextTriggers,
                MicroDictionaries.Shared.CaReporterAbbreviations,
                reporterNames,
                true,
                false,
                true,
                true,
                true,
                false,
                EValueToList.Value);

            // Regnal years are merged under "UkRegnalYear" with the same flag values and
            // EValueToList.Key as the legislation acts.
            var years = new HashSet<string>
            {
                "UkRegnalYear"
            };

            MergeTriggers(
                CacheVersion,
                "UkRegnalYears",
                TextTriggers,
                MicroDictionaries.Shared.UkRegnalYears,
                years,
                true,
                false,
                true,
                true,
                true,
                false,
                EValueToList.Key);
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                if (_matchers == null)
                {
                    _matchers = new DetectCaCitationSequenceMatchers();
                }

                return _matchers;
            }
        }

        /// <summary>
        /// A new SearchCriteria is built on every read rather than cached.
        /// </summary>
        protected override SearchCriteria SearchCriteria
        {
            get
            {
                return new SearchCriteria(null, true);
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get
            {
                return MatchCategories;
            }
        }

        protected override string GroupNameId
        {
            get
            {
                return GrpName;
            }
        }

        /// <summary>
        /// Returns null unless TryToFindAuthorAndTitle succeeds for the
        /// "CaAuthorAndLegislationTitle" sequence. On success the result is built from the trimmed,
        /// recategorized copy of the matched tokens.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult result = null;

            var tokenSequenceMatches = searchResults.GetSequenceMatchers();
            // A separate copy, so changes the helpers make to this list leave searchResults.Match
            // itself untouched.
            var tokens = new List<ISequentialToken>(searchResults.Match);

            if (DetectCitationsMatcher.TryToFindAuthorAndTitle(tokenSequenceMatches, tokens, "CaAuthorAndLegislationTitle"))
            {
                DetectCitationsMatcher.RemoveUnnecessaryTokenFromTheEnd(tokens, tokenSequenceMatches);
                
                // Recategorize token sequence
                tokens.AddCategory(MatcherCategories);

                // The tokens are copied once more into a List<IToken>. The third argument is null,
                // and the message comes from the CitationMessage resource.
                result = new TokenResult(new List<IToken>(tokens), GroupNameId, null, Symenex.DocumentAnalysis.Core.Properties.Resources.CitationMessage, TokenResultSeverity.Success);
            }

            return result;
        }

        /// <summary>
        /// After the base selection, adds the legislation-name tokens, which share and advance
        /// categoryId through the ref, and then every token whose text is "(" without a category
        /// filter.
        /// </summary>
        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);

            DetectCitationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);

            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", default(HashSet<string>), tokens);
        }
    }
}
