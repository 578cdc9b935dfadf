/*
 * Detects UK citations with the same trigger-and-pattern flow as the other citation matchers and
 * defines the parts it needs. DetectUkCitationsMatcher builds a static trigger tree from acts,
 * court names, reporter names and regnal years, and keeps a match only when an author-and-title
 * part is found. DetectUkCitationSequenceMatchers reads the UK pattern list and maps each named
 * pattern step to a comparer, including two group comparers for statutory number shapes.
 * MicroEngineDetectUkCitations is the engine entry: Think hands over to the base ProcessResponse,
 * GetMatcher supplies a new matcher, and Register stores the results on the document and with the
 * response.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Legislations;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.UK
{
    internal class DetectUkCitationsMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Static, so all instances lock on one object, in line with the static trigger tree and
        /// matcher set they share.
        /// </summary>
        private static readonly object Lock = new object();

        #region MicroEngineId-Specific

        /// <summary>
        /// Added to every token of an accepted match, so it carries both a UK-specific and a
        /// generic citation label.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "UkCitation", "Citation" };
        private static readonly string GrpName =
            MicroEngineGroupNames.GroupsByGroup[EGroupName.microengine_citationuk].GroupNameId;

        /// <summary>
        /// One trigger tree and one matcher set for the whole class, shared by every instance.
        /// </summary>
        private static TextTreeNode _textTriggers;
        private static DetectUkCitationSequenceMatchers _matchers;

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

        /// <summary>
        /// Fills the trigger tree, tagging each dictionary term with a UK category that GetComparer
        /// later matches by name.
        /// </summary>
        protected override void BuildTriggers()
        {
            string dict = CacheVersion;
            // legislation dictionary
            string key1 = "UkLegislationActs";
            var categories1 = new HashSet<string> { "UkLegislationNameOfAct" };
            MergeTriggers(dict, key1, TextTriggers, MicroDictionaries.Shared.UkLegislationActs, categories1, true, false, true, true, true,
                          false);

            // court abbr
            var categories2a = new HashSet<string> { "UkCourtAbbreviation" };
            var categories2b = new HashSet<string> { "UkCourtName" };
            // UkCourtNames maps each key to a single string, so each pair adds both entries
            // directly: for a pair ("A", "B"), "A" is added as UkCourtAbbreviation and "B" as
            // UkCourtName.
            foreach (KeyValuePair<string, string> courtWordOrAbbr in MicroDictionaries.Shared.UkCourtNames)
            {
                MergeTriggers(TextTriggers, courtWordOrAbbr.Key, categories2a, true, false, true, true, true, false);
                MergeTriggers(TextTriggers, courtWordOrAbbr.Value, categories2b, true, false, true, true, true, false);
            }

            string key3 = "UkReporterNames";
            var categories3a = new HashSet<string> { "UkReporterAbbreviation" };
            var categories3b = new HashSet<string> { "UkReporterName" };
            // Reporter keys are added one at a time as abbreviations; the dictionary overload
            // after the loop adds the same dictionary as reporter names with EValueToList.Second.
            foreach (KeyValuePair<string, HashSet<string>> reporterAbbrOrName in MicroDictionaries.Shared.UkReporterAbbreviations)
            {
                MergeTriggers(TextTriggers, reporterAbbrOrName.Key, categories3a, true, false, true, true, true, false);  
            }
            MergeTriggers(dict, key3, TextTriggers, MicroDictionaries.Shared.UkReporterAbbreviations, categories3b, true, false, true, true, true,
                          false, EValueToList.Second); 
            
            // regnalYears
            string key4 = "UkRegnalYears";
            HashSet<string> categories4 = new HashSet<string> { "UkRegnalYear" };
            MergeTriggers(dict, key4, TextTriggers, MicroDictionaries.Shared.UkRegnalYears, categories4, true, false, true, true, true, false);
        }
        #endregion

        #region overridden methods

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on the first read and reused afterwards, because the field is static.
                if (_matchers == null)
                {
                    _matchers = new DetectUkCitationSequenceMatchers();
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
            // A copy, so removing tokens from its end leaves searchResults.Match unchanged.
            var matched = new List<ISequentialToken>(searchResults.Match);
            // Returns null, so no result, unless an author-and-title part is found; only then is
            // the match trimmed, labelled and wrapped.
            if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(sequenceMatchers, matched, "UkAuthorAndLegislationTitle"))
            {
                DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(matched, sequenceMatchers);
                Token.AddCategory(matched, MatcherCategories);
                result = new TokenResult(new List<IToken>(matched), GroupNameId, null, Resources.CitationMessage);
            }
            return result;
        }

        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
                                                        Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
                                                        List<ISequentialTokenPlus> tokens, ref Int32 categoryId)
        {
            // The base list is filled first, then names of cases and "(" tokens are appended;
            // categoryId goes by ref, so a value changed by the base call carries into the
            // extension call.
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
            DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, "(", null, tokens);
        }
        #endregion
    }

    internal class DetectUkCitationSequenceMatchers : CitationSequenceMatcherBase
    {
        /// <summary>
        /// ReplaceQuotes runs on the shared UK pattern list each time the property is read.
        /// </summary>
        protected override IEnumerable<string> Patterns
        {
            get { return ReplaceQuotes(MicroDictionaries.Shared.UkCitationPatterns); }
        }
        
        /// <summary>
        /// Maps a pattern step, by its text and ignoring case, to a comparer: a step "courtname"
        /// gets a comparer for the UkCourtName category that uses the current Optional flag.
        /// NameOfAct is always required, since it passes false in place of Optional. Any text not
        /// listed falls through to the base class.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, Int32 comparerCount)
        {
            ITokenComparerPlus comparer;
            if (String.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkLegislationNameOfAct", false, true, false);
            else if (String.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkCourtAbbreviation", Optional, true, false);
            else if (String.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkCourtName", Optional, true, false);
            else if (String.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkReporterAbbreviation", Optional, true, false);
            else if (String.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkReporterName", Optional, true, false);
            else if (String.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
            else if (String.Compare(tokenCondition.Text, "StatutoryNumber", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new StatutoryNumberComparer(Optional);
            else if (String.Compare(tokenCondition.Text, "StatutoryNumberAdditional", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new StatutoryNumberAdditionalComparer(Optional);
            else if (String.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus(false, "UkAuthorAndLegislationTitle", Optional, false, false);
            else
                comparer = base.GetComparer(tokenCondition, comparerCount);
            // Never null when a listed name matched; otherwise it is whatever the base class
            // returns.
            return comparer;
        }
    }

    /// <summary>
    /// Matches three tokens in order: an Integer-category token, a "/" token, and another Integer
    /// token, as in the sequence 2010, /, 42. The same NumberComparer instance fills both number
    /// slots.
    /// </summary>
    class StatutoryNumberComparer : GroupComparer
    {
        static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        static readonly TokenComparerPlus SlashTextComparer =
            new TokenComparerPlus("/", StringComparison.OrdinalIgnoreCase, false, false);
        /// <summary>
        /// Static and shared by every StatutoryNumberComparer; each instance differs only in its
        /// optional flag.
        /// </summary>
        static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
		{
            NumberComparer, 
            SlashTextComparer, 
            NumberComparer,
		};

        public StatutoryNumberComparer(Boolean optional)
            : base(Comparers, optional)
        { }
    }

    /// <summary>
    /// Matches four tokens in order: "(", an Uppercase-category token, an Integer token and ")", as
    /// in the sequence (, C, 5, ).
    /// </summary>
    class StatutoryNumberAdditionalComparer : GroupComparer
    {
        static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false, false);
        static readonly TokenComparerPlus OpenParenthesisTextComparer =
            new TokenComparerPlus("(", StringComparison.OrdinalIgnoreCase, false, false);
        static readonly TokenComparerPlus CloseParenthesisTextComparer =
            new TokenComparerPlus(")", StringComparison.OrdinalIgnoreCase, false, false);
        static readonly TokenComparerPlus TextComparer = new TokenComparerPlus(false, "Uppercase", false, false, false);
        static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
		{
            OpenParenthesisTextComparer, 
            TextComparer, 
            NumberComparer, 
            CloseParenthesisTextComparer,
		};

        public StatutoryNumberAdditionalComparer(Boolean optional)
            : base(Comparers, optional)
        { }
    }

    internal class MicroEngineDetectUkCitations : MicroEngineDetectCitationsBase
    {
        /// <summary>
        /// The categories reported as citations by this engine: UK citation matches and case-party
        /// names.
        /// </summary>
        private static readonly HashSet<string> CitationCategories = new HashSet<string>(new[] { "UkCitation", "NameOfCaseParty" });

        protected override HashSet<string> GetCitationCategories()
        {
            return CitationCategories;
        }

        protected override PatternMatcherBase GetMatcher()
        {
            // Builds a new matcher on each call; shared trigger and matcher state still lives in
            // that class's static fields.
            return new DetectUkCitationsMatcher();
        }

        protected override EGroupName GroupName
        {
            get { return EGroupName.microengine_citationuk; }
        }

        public override void Register(SoftResponse response, MicroEngineDocument<Common.Plus.SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            // Results are first stored on the document's matches, then registered with the
            // response under the UK citation group name id.
            document.Matches.CitationsUk = tokenResults;
            // The registration name is taken from the CitationsUk property expression, not from a
            // literal string, so it stays in line with the property.
            response.Register(tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[GroupName].GroupNameId, Member.GetName(() => document.Matches.CitationsUk));
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // All work goes through the base ProcessResponse, which receives the response, the
            // preferences and a true flag.
            ProcessResponse(response, preferences, true);
        }
    }
}
