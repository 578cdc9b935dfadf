/*
 * Detects New Zealand citations by filling a trigger tree with dictionary terms and passing
 * matched token runs through the pattern machinery of PatternMatcherBase. BuildTriggers loads
 * legislation acts, court names, reporter names, regnal years, Maori Land Court names and city
 * names into the triggers, each under its own category. PopulateTokensToProcess picks the tokens
 * to search, and the sequence matchers test them against citation patterns. OnPatternMatch turns a
 * match into a TokenResult only when an author-and-title part is found in it. The trigger tree,
 * the matcher set and the lock are static fields, so every instance of this class shares them.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.NZ
{
    /// <summary>
    /// With no access modifier this class is internal to its assembly.
    /// </summary>
    class DetectNzCitationsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Static, so every instance locks on the same object, in line with the static trigger tree
        /// and matcher set that all instances share.
        /// </summary>
        private static readonly object Lock = new object();
        

        #region MicroEngineId-Specific

        /// <summary>
        /// Added to every token of an accepted match in OnPatternMatch, so one match is labelled
        /// both as an NZ citation and as a generic citation.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "NzCitation", "Citation" };
        private static readonly string GrpName =
            MicroEngineGroupNames.GroupsByGroup[EGroupName.microengine_citationnz].GroupNameId;

        /// <summary>
        /// Holds one trigger tree for the whole class; the base class reads and replaces it through
        /// the TextTriggers property.
        /// </summary>
        private static TextTreeNode _textTriggers;
        private static DetectNzCitationSequenceMatchers _matchers;
        #endregion

        #region Properties
        protected override Object LockingObject
        {
            get { return Lock; }
            
        }

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            // CacheVersion is passed as the first argument of each dictionary-based MergeTriggers
            // call below.
            string dict = CacheVersion;
            // legislation dictionary
            string key1 = "NzLegislationActs";
            var categories1 = new HashSet<string> { "NzLegislationNameOfAct" };
            MergeTriggers(dict, key1, TextTriggers, MicroDictionaries.Shared.NzLegislationActs, categories1, true, false, true, true, true,
                          false);

            // court abbr
            string key2 = "NzCourtNames";
            var categories2a = new HashSet<string> { "NzCourtAbbreviation" };
            var categories2b = new HashSet<string> { "NzCourtName" };
            // Each key of NzCourtNames is added on its own under the abbreviation category; the
            // dictionary overload after the loop then adds the same dictionary under the
            // court-name category with EValueToList.Second.
            foreach (KeyValuePair<string, HashSet<string>> courtWordOrAbbr in MicroDictionaries.Shared.NzCourtNames)
            {
                MergeTriggers(TextTriggers, courtWordOrAbbr.Key, categories2a, true, false, true, true, true, false);  
            }
            MergeTriggers(dict, key2, TextTriggers, MicroDictionaries.Shared.NzCourtNames, categories2b, true, false, true, true, true,
                          false, EValueToList.Second);

            // reporter
            string key3 = "NzReporterNames";
            var categories3a = new HashSet<string> { "NzReporterAbbreviation" };
            var categories3b = new HashSet<string> { "NzReporterName" };
            // Same two-step scheme as court names: keys one by one as abbreviations, then the
            // whole dictionary as reporter names through the EValueToList.Second overload.
            foreach (KeyValuePair<string, HashSet<string>> reporterAbbrOrName in MicroDictionaries.Shared.NzReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, reporterAbbrOrName.Key, categories3a, true, false, true, true, true, false);  
            }
            MergeTriggers(dict, key3, TextTriggers, MicroDictionaries.Shared.NzReporterAbbreviations, categories3b, true, false, true, true, true,
                          false, EValueToList.Second);      

            // regnalYears
            string key4 = "UkRegnalYears";
            // NZ detection reuses the UK regnal-year dictionary and the UkRegnalYear category.
            HashSet<string> categories4 = new HashSet<string> { "UkRegnalYear" };
            MergeTriggers(dict, key4, TextTriggers, MicroDictionaries.Shared.UkRegnalYears, categories4, true, false, true, true, true, false);

            // maori land court names
            string key5 = "NzMaoriLandCourtNames";
            HashSet<string> categories5 = new HashSet<string> { "NzMaoriLandCourtName" };
            MergeTriggers(dict, key5, TextTriggers, MicroDictionaries.Shared.NzMaoriLandCourtNames, categories5, true, false, true, true, true, false);

            // NZ Cities
            string key6 = "NzAddressCities";
            HashSet<string> categories6 = new HashSet<string> {"NzAddressPostTown"};
            MergeTriggers(dict, key6, Triggers, MicroDictionaries.Shared.NzAddressCities, categories6, true, false, true, true, true, false);
        }
        #endregion

        #region overridden methods

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on the first read and then reused by every instance, because the field
                // is static.
                if (_matchers == null)
                {
                    _matchers = new DetectNzCitationSequenceMatchers();
                }
                return _matchers;
            }
        }

        protected override SearchCriteria SearchCriteria
        {
            // A new SearchCriteria object is built on every read.
            get { return new SearchCriteria(null, true, null, false, null); }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override string GroupNameId
        {
            get { return GrpName; }
        }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            TokenResult result = null;
            var sequenceMatchers = searchResults.GetSequenceMatchers();
            // Works on a copy, so trimming tokens from its end leaves searchResults.Match
            // unchanged.
            var matched = new List<ISequentialToken>(searchResults.Match);
            // When no author and title is found the method returns null and builds no result.
            if (DetectCitationsMatcher.TryToFindAuthorAndTitle(sequenceMatchers, matched, "NzAuthorAndLegislationTitle"))
            {
                DetectCitationsMatcher.RemoveUnnecessaryTokenFromTheEnd(matched, sequenceMatchers);
                Token.AddCategory(matched, MatcherCategories);
                result = new TokenResult(new List<IToken>(matched), GroupNameId, null, Resources.CitationMessage);
            }
            return result;
        }

        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
                                                        Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
                                                        List<ISequentialTokenPlus> tokens, ref Int32 categoryId)
        {
            // The base list is filled first, then names of cases and "(" tokens are appended to
            // the same list; categoryId is passed by ref, so a value changed by the base call
            // carries into the extension call.
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
            DetectCitationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }
        #endregion
    }
}
