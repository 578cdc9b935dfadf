/*
 * Collects defined-term matches for every document in a response and stores the combined results
 * on the document whose Id is 0. Think first turns the engine's preferences into a set of pattern
 * strings, or keeps the shared default set. It then feeds each document's text seeds, category
 * seeds and those patterns to a TermsDefinitionsMatcher, which is cached per analysis language. A
 * single lastMatchedWord counter is passed by reference through every matcher call, so it carries
 * over from one document to the next in the order of response.Documents. Term definitions are
 * gathered from all documents, while the extended, capitalization, section and table results come
 * only from document 0.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

    /// <summary>
    /// MicroEngineTermsDefinitions
    /// </summary>
    public class MicroEngineTermsDefinitions : AEngine
    {
        /// <summary>
        /// GetSeedType
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both flags are set because Think reads two seed dictionaries per document: the token
            // text and the token category types passed on as table heading tokens.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// Think
        /// </summary>
        /// <param name="response">response</param>
        /// <param name="preferences">preferences</param>
        public override void Think(
            SoftResponse response,
            PreferencesPlus preferences)
        {
            // A null or empty list ends the call before any preference parsing, leaving every
            // document's Matches untouched.
            if (response.Documents == null || response.Documents.Count == 0)
            {
                return;
            }

            // Built once per call and shared by all documents; without engine preferences this is
            // the shared default pattern set itself.
            var definitionsPatterns = GetDefinitionsPatterns(MicroDictionaries.Shared.TermsDefintionPatterns, preferences, GetMicroEngineType());


            MicroEngineDocument<SequentialTokenPlus> document0 = null;
            // Only the first document with Id 0 is taken and all results are written to it; when
            // no such document exists, nothing is stored or registered.
            foreach (var document in response.Documents)
            {
                if (document.Id == 0)
                {
                    document0 = document;
                    break;
                }
            }

            if (document0 == null) return;

            // Passed by ref to every ProcessTokens call in document order, so whatever the matcher
            // leaves in it for one document is the starting value for the next; it is not reset
            // between documents.
            var lastMatchedWord = 0;

            var summaryTermsDefinitions = new List<TokenResult>();
            var summaryTermsDefinitionsExtended = new List<DefinitionExtended>();
            var summaryTermsDefinitionsInconsistentCapitalization = new List<TokenResult>();
            var summarySections = new List<DefinitionGroup>();
            var summaryTables = new List<DefinitionGroup>();
            var summaryTablesNoLabel = new List<DefinitionGroup>();
            foreach (var document in response.Documents)
            {
                var tokens = document.Seeds
                    .GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var tableHeadingTokens = document.Seeds
                    .GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                // GetMatcher may return a matcher already used by earlier calls in the same
                // language, since matchers live in a static cache.
                var termsDefintionsResults = GetMatcher(preferences.AnalysisLanguage)
                    .ProcessTokens(tokens, tableHeadingTokens, definitionsPatterns, document.Id, ref lastMatchedWord);

                // Term definitions are the only result accumulated across all documents.
                summaryTermsDefinitions.AddRange(termsDefintionsResults.TermDefinitions);

                // Extended definitions, capitalization inconsistencies, sections and tables are
                // taken from document 0 alone, even though the matcher runs on every document.
                if (document.Id == 0)
                {
                    summaryTermsDefinitionsExtended.AddRange(termsDefintionsResults.TermDefinitionsExtended);
                    summaryTermsDefinitionsInconsistentCapitalization.AddRange(termsDefintionsResults.TermDefinitionsInconsistentCapitalization);
                    // Sections receives the sections, the labelled tables and the unlabelled
                    // tables together, so an unlabelled table appears both here and in
                    // summaryTablesNoLabel.
                    summarySections.AddRange(termsDefintionsResults.Sections);
                    summarySections.AddRange(termsDefintionsResults.Tables);
                    summarySections.AddRange(termsDefintionsResults.TablesWithNoLabel);
                    summaryTablesNoLabel.AddRange(termsDefintionsResults.TablesWithNoLabel);
                }
            }

            // These assignments replace the lists document 0 held before rather than appending to
            // them.
            document0.Matches.TermDefinitionsExtended = summaryTermsDefinitionsExtended;
            document0.Matches.TermDefinitions = summaryTermsDefinitions;
            document0.Matches.Sections = summarySections;
            document0.Matches.Tables = summaryTables;
            document0.Matches.TablesWithNoLabels = summaryTablesNoLabel;
            document0.Matches.InconsistentCapitalizedTermDefinitions = summaryTermsDefinitionsInconsistentCapitalization;
            // Capitalization inconsistencies are registered under the engine name of the
            // TermDefinitionInconsistentCapitalization group instead of this engine's own type,
            // with plain text grouping.
            response
                .Register(
                    summaryTermsDefinitionsInconsistentCapitalization,
                    document0.Id,
                    MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionInconsistentCapitalization].EngineName,
                    string.Empty,
                    Member.GetName(() => document0.Matches.InconsistentCapitalizedTermDefinitions), EResultGroupingType.Text, false);

            // Definitions from all documents are registered against document 0 under this engine's
            // type, grouped by instance with unique parents and text.
            response
                .Register(
                    summaryTermsDefinitions,
                    document0.Id,
                    GetMicroEngineType(),
                    string.Empty,
                    Member.GetName(() => document0.Matches.TermDefinitions), EResultGroupingType.InstanceWithUniqueParentsText, false);
        }

        /// <param name="analysisLanguage">analysisLanguage</param>
        protected TermsDefinitionsMatcher GetMatcher(string analysisLanguage)
        {
            // Returns one matcher per analysis language from the static cache and creates it on
            // first use. A null language is filed under "EN", but it always builds a fresh matcher
            // and overwrites the cached "EN" entry. Null-language calls therefore never reuse a
            // matcher, while later "EN" calls reuse whichever one was stored last.
            TermsDefinitionsMatcher result;
            if (analysisLanguage == null)
            {
                result = new TermsDefinitionsMatcher();
                MatchersByAnalysisLanguage["EN"] = result;
            }
            else if (!MatchersByAnalysisLanguage.TryGetValue(analysisLanguage, out result))
            {
                result = new TermsDefinitionsMatcher();
                MatchersByAnalysisLanguage[analysisLanguage] = result;
            }

            return result;
        }

        /// <param name="defaultDefinitionsPatterns">defaultDefinitionsPatterns</param>
        /// <param name="preferences">preferences</param>
        /// <param name="engineType">engineType</param>
        private static HashSet<string> GetDefinitionsPatterns(HashSet<string> defaultDefinitionsPatterns,
            PreferencesPlus preferences, string engineType)
        {
            // When no preferences exist for this engine type, the defaults are returned unchanged.
            // Otherwise a new set is built from the Pattern preferences alone, and the defaults
            // are not included.
            var preferenceList = preferences.GetMicroEnginePreferences(engineType);

            if (preferenceList == null)
            {
                return defaultDefinitionsPatterns;
            }

            var termDefinitionPatterns = new HashSet<string>();

            foreach (var preference in preferenceList)
            {
                if (preference.EngineDataType != EPreferenceDataType.Pattern)
                    continue;

                // These hold the values read from one preference's elements: b, i and u come from
                // the bold, italic and underline elements, and before and term hold the preceding
                // and following text.
                var b = false;
                var i = false;
                var u = false;
                string before = string.Empty, term = string.Empty;
                var upper = false;
                var lower = false;

                var sb = new StringBuilder();

                foreach (var kvp in preference.PreferenceDataElementsByElementType)
                {
                    switch (kvp.Key)
                    {
                        case EPreferenceElementType.DefinitionBold:
                            {
                                b = true;
                                break;
                            }
                        case EPreferenceElementType.DefinitionItalic:
                            {
                                i = true;
                                break;
                            }
                        case EPreferenceElementType.DefinitionUnderline:
                            {
                                u = true;
                                break;
                            }
                        case EPreferenceElementType.DefinitionPrecedingText:
                            {
                                before = kvp.Value;
                                break;
                            }
                        case EPreferenceElementType.DefinitionFollowingText:
                            {
                                term = kvp.Value;
                                break;
                            }
                        case EPreferenceElementType.DefinitionUppercase:
                            {
                                upper = true;
                                break;
                            }
                        case EPreferenceElementType.DefinitionLowercase:
                            {
                                lower = true;
                                break;
                            }
                    }
                }

                // Builds the style prefix from the chosen flags in the fixed order B, I, U,
                // separated by spaces; for example, bold plus underline gives "B U". The prefix
                // stays empty when no style flag is set.
                if (b || i || u)
                {
                    if (b)
                    {
                        sb.Append("B");
                    }

                    if (i)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(Characters.Space);
                        }

                        sb.Append("I");
                    }

                    if (u)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(Characters.Space);
                        }

                        sb.Append("U");
                    }
                }

                // Each entry of the shared delimiter list carries a one-letter kind as its first
                // character, and the surrounding texts decide which kind is used. Both texts take
                // "B" entries, only preceding text takes "P", and only following text or neither
                // takes "F". The letter is then dropped and the rest is upper- or lower-cased,
                // with upper winning if both flags are set.
                foreach (var s in MicroDictionaries.Shared.TermDefinitionInsideDelimiterText)
                {
                    var responseDefiTerm = new StringBuilder();

                    if (!string.IsNullOrEmpty(before) && !string.IsNullOrEmpty(term))
                    {
                        if (!s.StartsWith("B"))
                            continue;

                        // Example: preceding "the", following "means", the upper flag and an entry
                        // "Bxy" produce "the XY means".
                        responseDefiTerm.Append(before);
                        responseDefiTerm.Append(Characters.Space);
                        responseDefiTerm.Append(upper
                                        ? s.Substring(1).ToUpper()
                                        : lower
                                            ? s.Substring(1).ToLower()
                                            : s.Substring(1));
                        responseDefiTerm.Append(Characters.Space);
                        responseDefiTerm.Append(term);
                    }
                    else if (string.IsNullOrEmpty(before) && string.IsNullOrEmpty(term))
                    {
                        if (!s.StartsWith("F"))
                            continue;

                        responseDefiTerm.Append(upper
                                                    ? s.Substring(1).ToUpper()
                                                    : lower
                                                        ? s.Substring(1).ToLower()
                                                        : s.Substring(1));
                    }
                    else if (!string.IsNullOrEmpty(before))
                    {
                        if (!s.StartsWith("P"))
                            continue;

                        responseDefiTerm.Append(before);
                        responseDefiTerm.Append(Characters.Space);
                        responseDefiTerm.Append(upper
                                        ? s.Substring(1).ToUpper()
                                        : lower
                                            ? s.Substring(1).ToLower()
                                            : s.Substring(1));
                    }
                    else if (!string.IsNullOrEmpty(term))
                    {
                        if (!s.StartsWith("F"))
                            continue;

                        responseDefiTerm.Append(upper
                                                    ? s.Substring(1).ToUpper()
                                                    : lower
                                                        ? s.Substring(1).ToLower()
                                                        : s.Substring(1));

                        responseDefiTerm.Append(Characters.Space);
                        responseDefiTerm.Append(term);
                    }

                    // When neither text is given, an entry whose remainder is empty adds nothing.
                    // With a style prefix the pattern is wrapped as ^{...^}, for example "^{B
                    // I^}the XY means".
                    if (responseDefiTerm.Length > 0)
                    {
                        if (sb.Length > 0)
                        {
                            responseDefiTerm.Insert(0, "^{" + sb + "^}");
                        }

                        // Subtract only removes a pattern produced by an earlier preference in
                        // this loop, so preference order matters. A later addition restores the
                        // pattern, and defaults cannot be subtracted because they are not in this
                        // set.
                        if (preference.Subtract)
                        {
                            termDefinitionPatterns.Remove(responseDefiTerm.ToString());
                        }
                        else
                        {
                            termDefinitionPatterns.Add(responseDefiTerm.ToString());
                        }
                    }
                }
            }

            return termDefinitionPatterns;
        }

        /// <summary>
        /// MatchersByAnalysisLanguage
        /// </summary>
        protected static readonly Dictionary<string, TermsDefinitionsMatcher> MatchersByAnalysisLanguage = new Dictionary<string, TermsDefinitionsMatcher>();
    }
}
