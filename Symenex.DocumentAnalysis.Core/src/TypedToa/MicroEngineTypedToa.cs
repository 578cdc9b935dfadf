/*
 * Post-processes the authority matches that earlier engines stored on a document, then marks the
 * typed table-of-authorities section. For document 0 only, Think refreshes the category map and
 * group ids from the preferences, runs FinalizeAuthorityDetection, then finds the typed TOA header
 * and entries and registers one section result. Finalization drops superseded TA code results and
 * attaches unmatched TA code results to neighbouring results on the same line. It then folds the
 * TA code lists into the US lists, moves results by TA category, groups citations, splits US
 * cases, legislation and rules into federal and state lists, builds combined lists and registers
 * them on the response. The category map and group ids are instance fields that Think writes and
 * the helpers read, so Think must run before the helpers that use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Extensions;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
    using NaturalLanguageProcessor;

    using Citations;
    using Helpers;

    /// <summary>
    /// Engine whose Think pass finalizes authority results and builds the typed TOA section result.
    /// Its fields are overwritten on every Think call, so concurrent calls on one instance share
    /// them.
    /// </summary>
    public class MicroEngineTypedToa : AEngine
    {
        #region constructor

        #endregion

        #region Private variables

        /// <summary>
        /// Maps a TA category number to an authority type and is taken from the preferences on each
        /// Think call. The lookups below treat a category missing from it as Custom.
        /// </summary>
        Dictionary<int, EAuthorityType> _wordCategoryToAuthorityType;

        /// <summary>
        /// Group ids of the US state case, legislation and rule groups, cached by Think from
        /// MicroEngineGroupNames. IsStateAuthority compares against these three.
        /// </summary>
        string _caseStateGroupNameId;
        string _legislationStateGroupNameId;
        string _ruleStateGroupNameId;

        /// <summary>
        /// Group ids of the US federal case, legislation and rule groups, read by
        /// IsUsFederalAuthority. They stay null until Think has run, and until then that check is
        /// false for any non-null group id.
        /// </summary>
        string _caseFederalGroupNameId;
        string _legislationFederalGroupNameId;
        string _ruleFederalGroupNameId;

        #endregion

        #region private properties

        /// <summary>
        /// True when any category in the preferences maps to GenericRule. It gates registration of
        /// the rule lists and, through the property below, the federal/state split of legislation.
        /// </summary>
        bool ClientSupportsRules
        {
            get
            {
                return _wordCategoryToAuthorityType.ContainsValue(EAuthorityType.GenericRule);
            }
        }

        /// <summary>
        /// Has no condition of its own and returns ClientSupportsRules, so enabling rules also
        /// enables the federal/state legislation split in ReclassifyFederalState.
        /// </summary>
        bool ClientSupportsFederalStateLegislation
        {
            get
            {
                return ClientSupportsRules;
            }
        }

        #endregion

        #region AEngine interface mathods

        /// <summary>
        /// Refreshes the category map and the cached group ids, then, for document 0, finalizes the
        /// authority results and builds the typed TOA section. Authority finalization runs before
        /// the seed check. When seed data is missing, authority results are still registered and
        /// only the TOA section step is skipped, with a critical message.
        /// </summary>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // update local members
            _wordCategoryToAuthorityType = preferences.WordCategoryToAuthorityType;

            // convenient local parameters
            _caseStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsState].GroupNameId;
            _legislationStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsState].GroupNameId;
            _ruleStateGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsState].GroupNameId;
            _caseFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsFederal].GroupNameId;
            _legislationFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsFederal].GroupNameId;
            _ruleFederalGroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsFederal].GroupNameId;

            // we only handled zero document in this release (11/26/12)
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Only the document with Id 0 is processed; every other document in the response
                // passes through untouched.
                if (document.Id == 0)
                {
                    // Runs first so the authority lists are final and registered whatever the TOA
                    // section search below finds.
                    this.FinalizeAuthorityDetection(document, response);

                    // new work
                    List<TokenResult> typedToaSectionHeaders = new List<TokenResult>();
                    // get the headers.
                    Dictionary<string, List<ISequentialTokenPlus>> headerRowsTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    // Requested with the same document id and seed type as the header dictionary;
                    // the two are passed to both matchers as separate arguments.
                    Dictionary<string, List<ISequentialTokenPlus>> noHardReturnRowsTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    // On a null header dictionary, a critical message naming the document is added
                    // and the loop moves on without touching ToaTyped for it.
                    if (headerRowsTokensByCategory == null)
                    {
                        response.Messages.Add
                            (
                                new MicroEngineMessage()
                                {
                                    EngineName = GetMicroEngineType(),
                                    Severity = Severity.Critical,
                                    Message = string.Format("Document: {0} - missing seed data", document.Name)
                                }
                            );
                        continue;
                    }

                    // The header matcher's results supply the first header candidate;
                    // tokenCountTyped is passed by ref and written by the matcher.
                    TypedToaHeaderMatcher tyh = new TypedToaHeaderMatcher();
                    int tokenCountTyped = 0;
                    List<TokenResult> resultsTyped = tyh.ProcessTokens(headerRowsTokensByCategory, noHardReturnRowsTokensByCategory,
                        ref tokenCountTyped, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    // The entry matcher runs on the same seeds with its counter reset to zero. Its
                    // returned list is discarded, and the section walk below checks tokens for the
                    // TypedToaEntry category instead.
                    TypedToaEntryMatcher tye = new TypedToaEntryMatcher();
                    tokenCountTyped = 0;
                    tye.ProcessTokens(headerRowsTokensByCategory, noHardReturnRowsTokensByCategory, ref tokenCountTyped,
                        SpecializedTokenCategories.ExcludedFromResultsEmpty);

                    // add typed toa section header
                    List<ISequentialToken> typedToaSectionTokens = new List<ISequentialToken>();
                    // The first header result anchors the section. When there is none, the first
                    // document token carrying a TOA field code is used instead, so a document with
                    // neither yields no section tokens.
                    TokenResult firstTypedToa = resultsTyped.FirstOrDefault();
                    ISequentialToken firstTypedEntryToken = null;
                    // on first pass prefer header
                    if (firstTypedToa != null)
                    {
                        // The walk below starts after the header's tail token, and every header
                        // token joins the section.
                        firstTypedEntryToken = firstTypedToa.TailToken;
                        typedToaSectionTokens.AddRange(firstTypedToa.Tokens);
                    }
                    else
                    {
                        // fall back to table of authorities field
                        foreach (SequentialTokenPlus token in document.Tokens)
                        {
                            if (token.FieldCodes != null && token.FieldCodes.Contains(EFieldCode.TOA))
                            {
                                firstTypedEntryToken = token;
                                typedToaSectionTokens.Add(token);
                                break;
                            }
                        }
                    }
                    if (firstTypedEntryToken != null)
                    {
                        // Walks forward from the anchor. An entry token or a TOA field token
                        // commits the buffered tokens and itself and restores the budget of three
                        // lines. An allowed non-entry token is buffered and uses one line of
                        // budget when it starts a new line. A disallowed token ends the walk.
                        // Example: after an entry come tokens on three new lines with no entry;
                        // the budget goes 3, 2, 1, 0, the loop stops and the buffered tokens never
                        // join the section.
                        SequentialTokenPlus candidateToken = firstTypedEntryToken.Next as SequentialTokenPlus;
                        List<ISequentialToken> candidateHeaderTokens = new List<ISequentialToken>();
                        int linesToAccept = 3; // lines allowed after first typed TOA entry to be in Header
                        while (candidateToken != null && linesToAccept > 0)
                        {
                            if (candidateToken.HasCategory("TypedToaEntry") || (candidateToken.FieldCodes != null && candidateToken.FieldCodes.Contains(EFieldCode.TOA)))
                            {
                                linesToAccept = 3; // reset to gather more lines
                                typedToaSectionTokens.AddRange(candidateHeaderTokens);
                                candidateHeaderTokens.Clear();
                                typedToaSectionTokens.Add(candidateToken);
                            }
                            else if (!IsAllowableToaSectionHeaderToken(candidateToken))
                            {
                                break;
                            }
                            else
                            {
                                // next line
                                if (candidateToken.LineNumber != candidateToken.Previous.LineNumber)
                                {
                                    linesToAccept--;
                                }
                                candidateHeaderTokens.Add(candidateToken);
                            }
                            candidateToken = candidateToken.Next as SequentialTokenPlus;
                        }
                    }
                    // Every section token gets the TypedToa category, and all of them form one
                    // TokenResult under the ToaTyped group, so each processed document adds at
                    // most one section result per call.
                    if (typedToaSectionTokens.Count > 0)
                    {
                        foreach (ISequentialToken typedToaToken in typedToaSectionTokens)
                        {
                            typedToaToken.AddCategories("TypedToa");
                        }
                        typedToaSectionHeaders.Add(new TokenResult(new List<IToken>(typedToaSectionTokens), MicroEngineGroupNames.GroupsByGroup[EGroupName.ToaTyped].GroupNameId));
                    }

                    // Appends to an existing ToaTyped list rather than replacing it, so results
                    // already stored there are kept.
                    if (document.Matches.ToaTyped != null)
                    {
                        document.Matches.ToaTyped.AddRange(typedToaSectionHeaders);
                    }
                    else
                    {
                        document.Matches.ToaTyped = typedToaSectionHeaders;
                    }

                    // register the result
                    response.Register(document.Matches.ToaTyped, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.ToaTyped].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.ToaTyped].GroupNameId, Member.GetName(() => document.Matches.ToaTyped), EResultGroupingType.Text);
                }
            }
        }

        #endregion

        #region authority detection

        /// <summary>
        /// -- Removing superceded results
        /// -- Matching TA Code results to full citations
        ///   -- Sometimes the only link between a citation and the category issuess is the TA Code
        ///   -- The order of results (depending on the engine) might not always have the full citation first ...
        /// -- Reclassify all authority lists by CSS category
        /// -- Register results
        /// </summary>
        /// <param name="document"></param>
        private void FinalizeAuthorityDetection(MicroEngineDocument<SequentialTokenPlus> document, SoftResponse response)
        {
            // remove superceded results
            RemoveSupercededResults(document.Matches.TaCodeCitations);
            // Each TA code list is filtered on its own; RemoveSupercededResults skips a null list.
            RemoveSupercededResults(document.Matches.TaCodeLegislation);
            RemoveSupercededResults(document.Matches.TaCodeRules);
            RemoveSupercededResults(document.Matches.TaCodeCustom);

            // attempt to match unmatched TA Codes
            MatchUnmatchedTaCodes(document);

            // merge TA Codes into their respective collection
            if (document.Matches.TaCodeLegislation != null && document.Matches.TaCodeLegislation.Count > 0)
            {
                // Unmatched TA codes are matched while the TA code lists are still separate. From
                // here, TA code legislation, citations and rules are also added to the US lists,
                // so the same result objects sit in both the TA code list and the US list.
                if (document.Matches.LegislationsUs != null)
                {
                    document.Matches.LegislationsUs.AddRange(document.Matches.TaCodeLegislation);
                }
                else
                {
                    document.Matches.LegislationsUs = new List<TokenResult>(document.Matches.TaCodeLegislation);
                }
            }

            if (document.Matches.TaCodeCitations != null && document.Matches.TaCodeCitations.Count > 0)
            {
                // Creates CitationsUs when missing so the TA code citations have a list to join.
                if (document.Matches.CitationsUs == null)
                {
                    document.Matches.CitationsUs = new List<TokenResult>();
                }
                document.Matches.CitationsUs.AddRange(document.Matches.TaCodeCitations);
            }

            // Rules are handled the same way as citations: RulesUs is created when needed and the
            // TA code rules are appended.
            if (document.Matches.TaCodeRules != null && document.Matches.TaCodeRules.Count > 0)
            {
                if (document.Matches.RulesUs == null)
                {
                    document.Matches.RulesUs = new List<TokenResult>();
                }
                document.Matches.RulesUs.AddRange(document.Matches.TaCodeRules);
            }

            // These twelve lists are reassigned by category and then grouped. The list holds the
            // references present at this point, so a collection that ReassignMatchesByTaCode
            // creates for a null slot is stored on the document but does not appear here.
            List<List<TokenResult>> allMatchLists = new List<List<TokenResult>>()
            {
                document.Matches.RulesUs,
                document.Matches.CitationsUs,
                document.Matches.TaCodeCustom,
                document.Matches.CitationsUk,
                document.Matches.CitationsCa,
                document.Matches.CitationsNz,
                document.Matches.CitationsAus,
                document.Matches.LegislationsUs,
                document.Matches.LegislationsUk,
                document.Matches.LegislationsCa,
                document.Matches.LegislationsNz,
                document.Matches.LegislationsAus
            };

            // Each list is walked once. A result moved into a list that is walked later is met
            // again there; because its category sends it to that same list, it is only moved to
            // that list's end.
            foreach (List<TokenResult> matchList in allMatchLists)
            {
                ReassignMatchesByTaCode(matchList, document, _wordCategoryToAuthorityType);
            }

            // Order matters. Grouping works on the reassigned lists, the federal/state split reads
            // the grouped CitationsUs, LegislationsUs and RulesUs, and the combined lists and
            // registration read the split results.
            GroupCitations(document, allMatchLists);
            ReclassifyFederalState(document);
            PopulateCombinedMatchLists(document);

            RegisterAllAuthorityResults(document, response);
        }

        #region citations
        /// <summary>
        /// Builds one deduplicated list from all the given lists, lets CitationGrouper group it
        /// with the document's short-to-long TA code map, and puts the grouped results back into
        /// their lists by engine name. The engine map is built before deduplication, while each
        /// list still holds its own results.
        /// </summary>
        private void GroupCitations(MicroEngineDocument<SequentialTokenPlus> document, List<List<TokenResult>> matchListsToRegister)
        {
            Dictionary<string, List<TokenResult>> engineToMatchList = EngineAssignments(matchListsToRegister);

            List<TokenResult> allAuthorityResults = new List<TokenResult>();
            foreach (List<TokenResult> matchList in matchListsToRegister)
            {
                AddUniqueResults(allAuthorityResults, matchList);
            }

            // With no results at all, the grouper is skipped along with
            // CorrectCollectionAssignments, so the lists keep their contents instead of being
            // cleared.
            if (allAuthorityResults.Count > 0)
            {
                Dictionary<string, string> shortToLongDictionary = PopulateShortToLongDictionary(document);
                CitationGrouper grouper = new CitationGrouper(allAuthorityResults, shortToLongDictionary);
                grouper.GroupCitations();
                grouper.SetCitationLookups();
                // The grouper's output replaces the deduplicated list.
                // CorrectCollectionAssignments then clears every input list and redistributes
                // these results, with CitationsUs as the fallback list.
                allAuthorityResults = grouper.TokenResults;
                CorrectCollectionAssignments(matchListsToRegister, allAuthorityResults, engineToMatchList, document.Matches.CitationsUs);
            }
        }
        #endregion

        #region TA Code

        /// <summary>
        /// Buckets the results of all fifteen authority lists by the line of their head token, so
        /// MatchUnmatchedTaCodes can handle one line at a time.
        /// </summary>
        private static Dictionary<int, List<TokenResult>> LineNumberToAuthorityResults(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Dictionary<int, List<TokenResult>> retVal = new Dictionary<int, List<TokenResult>>();

            // The TA code lists come first, then the case, legislation and rule lists;
            // SeparateResultsByLineNumber skips null lists.
            SeparateResultsByLineNumber(document.Matches.TaCodeCitations, retVal);
            SeparateResultsByLineNumber(document.Matches.TaCodeLegislation, retVal);
            SeparateResultsByLineNumber(document.Matches.TaCodeRules, retVal);
            SeparateResultsByLineNumber(document.Matches.TaCodeCustom, retVal);

            SeparateResultsByLineNumber(document.Matches.CitationsAus, retVal);
            SeparateResultsByLineNumber(document.Matches.CitationsCa, retVal);
            SeparateResultsByLineNumber(document.Matches.CitationsNz, retVal);
            SeparateResultsByLineNumber(document.Matches.CitationsUk, retVal);
            SeparateResultsByLineNumber(document.Matches.CitationsUs, retVal);

            SeparateResultsByLineNumber(document.Matches.LegislationsAus, retVal);
            SeparateResultsByLineNumber(document.Matches.LegislationsCa, retVal);
            SeparateResultsByLineNumber(document.Matches.LegislationsNz, retVal);
            SeparateResultsByLineNumber(document.Matches.LegislationsUk, retVal);
            SeparateResultsByLineNumber(document.Matches.LegislationsUs, retVal);

            SeparateResultsByLineNumber(document.Matches.RulesUs, retVal);

            return retVal;
        }

        #endregion

        /// <summary>
        /// Splits US case citations, legislation and rules into federal and state lists and stores
        /// them on the document. Results with no federal or state signal stay in the original list.
        /// Court/date issues are applied right after the case split so they reach the all, federal
        /// and state case lists. Legislation is split only when
        /// ClientSupportsFederalStateLegislation is true; otherwise LegislationsUsFederal and
        /// LegislationsUsState keep what they held.
        /// </summary>
        private void ReclassifyFederalState(MicroEngineDocument<SequentialTokenPlus> document)
        {
            List<TokenResult> federalResults = new List<TokenResult>();
            List<TokenResult> stateResults = new List<TokenResult>();

            // US case categorization
            ReclassifyUsAuthorityByTokenCategory(
                        document.Matches.CitationsUs,
                        EAuthorityType.UsFederalCaseCitation,
                        new string[] { "TaCitationFederal", "UsCitationFederalReporter" },
                        EGroupName.CasesInternationalUsFederal,
                        EAuthorityType.UsStateCaseCitation,
                        new string[] { "TaCitationState", "UsCitationStateReporter" },
                        EGroupName.CasesInternationalUsState,
                        EAuthorityType.GenericCaseCitation,
                        federalResults,
                        stateResults);
            // CitationGrouper's state/federal pass receives the remaining CitationsUs and both
            // split lists, together with the two group names, before the split lists are stored on
            // the document.
            CitationGrouper.FixStateFederalGroupings(document.Matches.CitationsUs, federalResults, stateResults, EGroupName.CasesInternationalUsFederal, EGroupName.CasesInternationalUsState);

            document.Matches.CitationsReferencesUsFederal = federalResults;
            document.Matches.CitationsReferencesUsState = stateResults;

            // Runs after the case lists are stored so the federal and state lists it reads are the
            // new ones.
            NegotiateIssuesCourtAndOrDate(document);

            if (ClientSupportsFederalStateLegislation)
            {
                // Fresh lists are needed because the case lists created above are now held by the
                // document.
                federalResults = new List<TokenResult>();
                stateResults = new List<TokenResult>();
                // US legislation categorization
                ReclassifyUsAuthorityByTokenCategory(
                            document.Matches.LegislationsUs,
                            EAuthorityType.UsFederalLegislation,
                            new string[] { "TaLegislationFederal", "UsLegislationFederal" },
                            EGroupName.LegislationsInternationalUsFederal,
                            EAuthorityType.UsStateLegislation,
                            new string[] { "TaLegislationState", "UsLegislationState" },
                            EGroupName.LegislationsInternationalUsState,
                            EAuthorityType.GenericLegislation,
                            federalResults,
                            stateResults);
                CitationGrouper.FixStateFederalGroupings(document.Matches.LegislationsUs, federalResults, stateResults, EGroupName.LegislationsInternationalUsFederal, EGroupName.LegislationsInternationalUsState);
                document.Matches.LegislationsUsFederal = federalResults;
                document.Matches.LegislationsUsState = stateResults;
            }

            // Rules are always split, even when rules are not supported; ClientSupportsRules only
            // decides whether they are registered.
            federalResults = new List<TokenResult>();
            stateResults = new List<TokenResult>();
            // US rule categorization
            ReclassifyUsAuthorityByTokenCategory(
                        document.Matches.RulesUs,
                        EAuthorityType.UsFederalRule,
                        new string[] { "TaRuleFederal", "UsRuleFederal" },
                        EGroupName.RulesInternationalUsFederal,
                        EAuthorityType.UsStateRule,
                        new string[] { "TaRuleState", "UsRuleState" },
                        EGroupName.RulesInternationalUsState,
                        EAuthorityType.GenericRule,
                        federalResults,
                        stateResults);
            CitationGrouper.FixStateFederalGroupings(document.Matches.RulesUs, federalResults, stateResults, EGroupName.RulesInternationalUsFederal, EGroupName.RulesInternationalUsState);
            document.Matches.RulesUsFederal = federalResults;
            document.Matches.RulesUsState = stateResults;
        }

        /// <summary>
        /// Rewrites the group id, group name and engine name from the group table, so registration
        /// and EngineNameForResult treat the result as part of the new group.
        /// </summary>
        private static void ReclassifyTokenResult(TokenResult tokenResult, EGroupName newGroupName)
        {
            tokenResult.GroupNameId = MicroEngineGroupNames.GroupsByGroup[newGroupName].GroupNameId;
            tokenResult.GroupName = MicroEngineGroupNames.GroupsByGroup[newGroupName].GroupName;
            tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[newGroupName].EngineName;
        }

        /// <summary>
        /// Moves every result with a nonzero TA category out of the given list into the list for
        /// its authority type. Cases go to CitationsUs, legislation to LegislationsUs, rules to
        /// RulesUs and unmapped categories to TaCodeCustom, and a missing target is created on the
        /// document. Example: a result in CitationsUs whose category maps to UsStateRule ends up at
        /// the end of RulesUs.
        /// </summary>
        private static void ReassignMatchesByTaCode(List<TokenResult> tokenResultsMatchCollection, MicroEngineDocument<SequentialTokenPlus> document, Dictionary<int, EAuthorityType> categoryLookup)
        {
            // iterate tokenResultsMatchCollection and fix matches with TA code issues_Category values.
            // unexpected issues_Category values always go to case, citations.
            List<TokenResult> citationsMatchCollection = document.Matches.CitationsUs;
            List<TokenResult> legislationMatchCollection = document.Matches.LegislationsUs;
            // rules should be reclassified before citations as tokenResultsMatchCollection may be a collection of citations and/or legistlation and/or rules
            List<TokenResult> rulesMatchCollection = document.Matches.RulesUs;
            List<TokenResult> customMatchCollection = document.Matches.TaCodeCustom;

            // Iterates over a snapshot because the loop removes items from the collection it
            // walks; a list no engine filled (null) has nothing to move.
            foreach (TokenResult tokenResult in tokenResultsMatchCollection?.ToList() ?? new List<TokenResult>())
            {
                if (tokenResult.TableOfAuthoritiesCategory != 0)  // 0 -> DocumentMatchCollectionInformation().DefaultIssuesTableOfAuthoritiesCategory
                {
                    EAuthorityType authorityTypeToMatch;
                    // A category missing from the preference map is treated as Custom, so the
                    // result lands in TaCodeCustom.
                    if (!categoryLookup.TryGetValue(tokenResult.TableOfAuthoritiesCategory, out authorityTypeToMatch))
                    {
                        authorityTypeToMatch = EAuthorityType.Custom;
                    }

                    // The result is removed before the switch, so a result whose target is this
                    // same list is re-added at its end.
                    tokenResultsMatchCollection.Remove(tokenResult);

                    switch (authorityTypeToMatch)
                    {
                        case EAuthorityType.GenericLegislation:
                        case EAuthorityType.UsFederalLegislation:
                        case EAuthorityType.UsStateLegislation:
                            // Creating the list also stores it on the document, so later steps and
                            // registration find it.
                            if (legislationMatchCollection == null)
                            {
                                legislationMatchCollection = document.Matches.LegislationsUs = new List<TokenResult>();
                            }
                            legislationMatchCollection.Add(tokenResult);
                            break;

                        case EAuthorityType.UsStateCaseCitation:
                        case EAuthorityType.UsFederalCaseCitation:
                        case EAuthorityType.GenericCaseCitation:
                            if (citationsMatchCollection == null)
                            {
                                citationsMatchCollection = document.Matches.CitationsUs = new List<TokenResult>();
                            }
                            citationsMatchCollection.Add(tokenResult);
                            break;

                        case EAuthorityType.GenericRule:
                        case EAuthorityType.UsFederalRule:
                        case EAuthorityType.UsStateRule:
                            if (rulesMatchCollection == null)
                            {
                                rulesMatchCollection = document.Matches.RulesUs = new List<TokenResult>();
                            }
                            rulesMatchCollection.Add(tokenResult);
                            break;
                        case EAuthorityType.Custom:
                            if (customMatchCollection == null)
                            {
                                customMatchCollection = document.Matches.TaCodeCustom = new List<TokenResult>();
                            }
                            customMatchCollection.Add(tokenResult);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the non-empty case, legislation and rule lists to the combined Citations,
        /// Legislations and Rules lists, creating each combined list when null. Existing contents
        /// are kept, and a result held by two source lists is appended once for each list.
        /// </summary>
        private static void PopulateCombinedMatchLists(MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Case Citations
            List<List<TokenResult>> allCitations = new List<List<TokenResult>>();
            // Both the unsplit CitationsUs and the federal and state split lists are included,
            // along with the foreign and TA code citation lists.
            allCitations.Add(document.Matches.CitationsUs);
            allCitations.Add(document.Matches.CitationsReferencesUsFederal);
            allCitations.Add(document.Matches.CitationsReferencesUsState);
            allCitations.Add(document.Matches.CitationsUk);
            allCitations.Add(document.Matches.CitationsCa);
            allCitations.Add(document.Matches.CitationsNz);
            allCitations.Add(document.Matches.CitationsAus);
            allCitations.Add(document.Matches.TaCodeCitations);
            if (document.Matches.Citations == null)
            {
                document.Matches.Citations = new List<TokenResult>();
            }
            foreach (List<TokenResult> collection in allCitations)
            {
                if (collection != null && collection.Count > 0)
                {
                    document.Matches.Citations.AddRange(collection);
                }
            }

            // Legislation
            List<List<TokenResult>> allLegislation = new List<List<TokenResult>>();
            allLegislation.Add(document.Matches.LegislationsUs);
            allLegislation.Add(document.Matches.LegislationsUk);
            allLegislation.Add(document.Matches.LegislationsCa);
            allLegislation.Add(document.Matches.LegislationsNz);
            allLegislation.Add(document.Matches.LegislationsAus);
            allLegislation.Add(document.Matches.LegislationsUsFederal);
            allLegislation.Add(document.Matches.LegislationsUsState);
            allLegislation.Add(document.Matches.TaCodeLegislation);
            if (document.Matches.Legislations == null)
            {
                document.Matches.Legislations = new List<TokenResult>();
            }
            foreach (List<TokenResult> collection in allLegislation)
            {
                if (collection != null && collection.Count > 0)
                {
                    document.Matches.Legislations.AddRange(collection);
                }
            }

            // Rules
            List<List<TokenResult>> allRules = new List<List<TokenResult>>();
            allRules.Add(document.Matches.RulesUs);
            allRules.Add(document.Matches.RulesUsState);
            allRules.Add(document.Matches.RulesUsFederal);
            allRules.Add(document.Matches.TaCodeRules);
            if (document.Matches.Rules == null)
            {
                document.Matches.Rules = new List<TokenResult>();
            }
            foreach (List<TokenResult> collection in allRules)
            {
                if (collection != null && collection.Count > 0)
                {
                    document.Matches.Rules.AddRange(collection);
                }
            }
        }

        /// <summary>
        /// Maps each engine name found in the lists to the list that holds that engine's results.
        /// When one engine's results sit in several lists, the list met last in matchLists wins, so
        /// the order of allMatchLists decides. Results whose engine name resolves to empty are
        /// ignored.
        /// </summary>
        private Dictionary<string, List<TokenResult>> EngineAssignments(List<List<TokenResult>> matchLists)
        {
            Dictionary<string, List<TokenResult>> retVal = new Dictionary<string, List<TokenResult>>();
            foreach (List<TokenResult> matchList in matchLists)
            {
                if (matchList != null && matchList.Count > 0)
                {
                    foreach (TokenResult result in matchList)
                    {
                        string engineName = EngineNameForResult(result);
                        if (!string.IsNullOrEmpty(engineName))
                        {
                            retVal[engineName] = matchList;
                        }
                    }
                }
            }

            return retVal;
        }


        /// <summary>
        /// Uses the result's own engine name. An unnamed result in the grouper's error group counts
        /// as the US case engine, and any other unnamed result takes the engine of its group from
        /// GroupsByGroupNameId.
        /// </summary>
        private static string EngineNameForResult(TokenResult tokenResult)
        {
            string retVal = tokenResult.EngineName;
            if (string.IsNullOrEmpty(retVal) && string.Equals(tokenResult.GroupNameId, CitationGrouper.ErrorGroupNameId))
            {
                retVal = MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUs].EngineName;
            }
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = MicroEngineGroupNames.GroupsByGroupNameId[tokenResult.GroupNameId].EngineName;
            }
            return retVal;
        }

        /// <summary>
        /// Empties every non-null list, then sends each grouped result to the list mapped to its
        /// engine, or to defaultCollection when none is mapped. The lists are cleared in place, so
        /// the document's collections change with them.
        /// </summary>
        private static void CorrectCollectionAssignments(List<List<TokenResult>> collections, List<TokenResult> allAuthorityResults, Dictionary<string, List<TokenResult>> engineToMatchList,
            List<TokenResult> defaultCollection)
        {
            foreach (List<TokenResult> matchList in collections)
            {
                if (matchList != null)
                {
                    matchList.Clear();
                }
            }

            foreach (TokenResult tokenResult in allAuthorityResults)
            {
                string engineName = EngineNameForResult(tokenResult);
                List<TokenResult> destination;
                if (!string.IsNullOrEmpty(engineName) && engineToMatchList.TryGetValue(engineName, out destination))
                {
                    destination.Add(tokenResult);
                }
                else
                {
                    defaultCollection.Add(tokenResult);
                }
            }
        }

        /// <summary>
        /// Merges one engine's results into the running list and settles overlaps with the first
        /// existing result that overlaps. A longer new result replaces it. At equal length, a new
        /// federal result replaces it, and a new state result replaces it unless the existing
        /// result is federal. In every other overlap the new result is dropped. Example: the
        /// existing 3-token state result overlaps a new 3-token federal result, so the state result
        /// is removed and the federal one is added.
        /// </summary>
        private void AddUniqueResults(List<TokenResult> allCitationResults, List<TokenResult> engineResults)
        {
            if (engineResults == null)
            {
                return;
            }

            foreach (TokenResult engineResult in engineResults)
            {
                // Set when the new result is to be dropped; if it stays false, the new result is
                // appended after the scan.
                bool uniqueResult = false;
                // Scans a copy so the removal below can change the list. Only the first
                // overlapping result is compared, so other existing results that also overlap
                // stay.
                foreach (TokenResult filteredResult in allCitationResults.ToList())
                {
                    if (TokenResultHelper.TokensOverlap(filteredResult, engineResult))
                    {
                        if (engineResult.Tokens.Count > filteredResult.Tokens.Count)
                        {
                            // Remove filtered result
                            allCitationResults.Remove(filteredResult);
                            break;
                        }
                        else if (engineResult.Tokens.Count == filteredResult.Tokens.Count)
                        {
                            // The federal test comes first, so at equal length a federal newcomer
                            // wins even over an existing federal result.
                            if (IsUsFederalAuthority(engineResult))
                            {
                                // Remove filtered result
                                allCitationResults.Remove(filteredResult);
                                break;
                            }
                            else if (IsStateAuthority(engineResult) && !IsUsFederalAuthority(filteredResult))
                            {
                                // Remove filtered result
                                allCitationResults.Remove(filteredResult);
                                break;
                            }

                            uniqueResult = true;
                            break;
                        }
                        else
                        {
                            uniqueResult = true;
                            break;
                        }
                    }
                }

                // Reached both when nothing overlapped and when an overlapping result was just
                // removed.
                if (!uniqueResult)
                {
                    allCitationResults.Add(engineResult);
                }
            }
        }

        /// <summary>
        /// True when the group id equals one of the three cached state ids; a null group id is
        /// never state.
        /// </summary>
        private bool IsStateAuthority(TokenResult tokenResult)
        {
            bool stateResult = false;
            string group = tokenResult.GroupNameId;
            if (group != null)
            {
                if (string.Equals(group, _caseStateGroupNameId) || string.Equals(group, _legislationStateGroupNameId) || string.Equals(group, _ruleStateGroupNameId))
                {
                    stateResult = true;
                }
            }
            return stateResult;
        }

        /// <summary>
        /// True when the group id equals one of the three cached federal ids; a null group id is
        /// never federal.
        /// </summary>
        private bool IsUsFederalAuthority(TokenResult tokenResult)
        {
            bool usFederalResult = false;
            string group = tokenResult.GroupNameId;
            if (group != null)
            {
                if (string.Equals(group, _caseFederalGroupNameId) || string.Equals(group, _legislationFederalGroupNameId) || string.Equals(group, _ruleFederalGroupNameId))
                {
                    usFederalResult = true;
                }
            }
            return usFederalResult;
        }

        /// <summary>
        /// -- Register each result by authority type, in place of the set the finding engine registered under the same group
        /// </summary>
        /// <param name="document"></param>
        /// <param name="response"></param>
        private void RegisterAllAuthorityResults(MicroEngineDocument<SequentialTokenPlus> document, SoftResponse response)
        {
            // case references
            if (document.Matches.CitationsReferencesUsFederal != null && document.Matches.CitationsReferencesUsFederal.Count > 0)
            {
                // Only non-empty lists are registered. The US case lists, the federal and state
                // lists and all legislation lists pass the trailing true flag.
                response.Register(document.Matches.CitationsReferencesUsFederal, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsFederal].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsFederal].GroupNameId, Member.GetName(() => document.Matches.CitationsReferencesUsFederal), EResultGroupingType.Text, true);
            }
            if (document.Matches.CitationsReferencesUsState != null && document.Matches.CitationsReferencesUsState.Count > 0)
            {
                response.Register(document.Matches.CitationsReferencesUsState, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsState].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUsState].GroupNameId, Member.GetName(() => document.Matches.CitationsReferencesUsState), EResultGroupingType.Text, true);
            }

            if (document.Matches.CitationsUs != null && document.Matches.CitationsUs.Count > 0)
            {
                response.Register(document.Matches.CitationsUs, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUs].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUs].GroupNameId, Member.GetName(() => document.Matches.CitationsUs), EResultGroupingType.Text, true);
            }
            // Foreign case lists register under their engine with an empty group id and without
            // the trailing flag.
            if (document.Matches.CitationsAus != null && document.Matches.CitationsAus.Count > 0)
            {
                response.Register(document.Matches.CitationsAus, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesAustralia].EngineName, "", Member.GetName(() => document.Matches.CitationsAus), EResultGroupingType.Text);
            }
            if (document.Matches.CitationsCa != null && document.Matches.CitationsCa.Count > 0)
            {
                response.Register(document.Matches.CitationsCa, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesCanada].EngineName, "", Member.GetName(() => document.Matches.CitationsCa), EResultGroupingType.Text);
            }
            if (document.Matches.CitationsNz != null && document.Matches.CitationsNz.Count > 0)
            {
                response.Register(document.Matches.CitationsNz, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesNewZealand].EngineName, "", Member.GetName(() => document.Matches.CitationsNz), EResultGroupingType.Text);
            }
            if (document.Matches.CitationsUk != null && document.Matches.CitationsUk.Count > 0)
            {
                response.Register(document.Matches.CitationsUk, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesUnitedKingdom].EngineName, "", Member.GetName(() => document.Matches.CitationsUk), EResultGroupingType.Text);
            }

            // legislation
            if (document.Matches.LegislationsAus != null && document.Matches.LegislationsAus.Count > 0)
            {
                response.Register(document.Matches.LegislationsAus, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalAus].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalAus].GroupNameId, Member.GetName(() => document.Matches.LegislationsAus), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsCa != null && document.Matches.LegislationsCa.Count > 0)
            {
                response.Register(document.Matches.LegislationsCa, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalCa].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalCa].GroupNameId, Member.GetName(() => document.Matches.LegislationsCa), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsNz != null && document.Matches.LegislationsNz.Count > 0)
            {
                response.Register(document.Matches.LegislationsNz, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalNz].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalNz].GroupNameId, Member.GetName(() => document.Matches.LegislationsNz), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsUk != null && document.Matches.LegislationsUk.Count > 0)
            {
                response.Register(document.Matches.LegislationsUk, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUk].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUk].GroupNameId, Member.GetName(() => document.Matches.LegislationsUk), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsUs != null && document.Matches.LegislationsUs.Count > 0)
            {
                response.Register(document.Matches.LegislationsUs, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUs].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUs].GroupNameId, Member.GetName(() => document.Matches.LegislationsUs), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsUsFederal != null && document.Matches.LegislationsUsFederal.Count > 0)
            {
                response.Register(document.Matches.LegislationsUsFederal, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsFederal].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsFederal].GroupNameId, Member.GetName(() => document.Matches.LegislationsUsFederal), EResultGroupingType.Text, true);
            }
            if (document.Matches.LegislationsUsState != null && document.Matches.LegislationsUsState.Count > 0)
            {
                response.Register(document.Matches.LegislationsUsState, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsState].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsState].GroupNameId, Member.GetName(() => document.Matches.LegislationsUsState), EResultGroupingType.Text, true);
            }

            // rules
            if (ClientSupportsRules)
            {
                // Rule lists are registered only when the client supports rules, although they are
                // split and combined either way.
                if (document.Matches.RulesUs != null && document.Matches.RulesUs.Count > 0)
                {
                    response.Register(document.Matches.RulesUs, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUs].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUs].GroupNameId, Member.GetName(() => document.Matches.RulesUs), EResultGroupingType.Text, true);
                }
                if (document.Matches.RulesUsFederal != null && document.Matches.RulesUsFederal.Count > 0)
                {
                    response.Register(document.Matches.RulesUsFederal, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsFederal].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsFederal].GroupNameId, Member.GetName(() => document.Matches.RulesUsFederal), EResultGroupingType.Text, true);
                }
                if (document.Matches.RulesUsState != null && document.Matches.RulesUsState.Count > 0)
                {
                    response.Register(document.Matches.RulesUsState, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsState].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsState].GroupNameId, Member.GetName(() => document.Matches.RulesUsState), EResultGroupingType.Text, true);
                }
            }

            // Custom TA code results are registered whatever the rule setting is.
            if (document.Matches.TaCodeCustom != null && document.Matches.TaCodeCustom.Count > 0)
            {
                response.Register(document.Matches.TaCodeCustom, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.CustomInternational].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.CustomInternational].GroupNameId, Member.GetName(() => document.Matches.TaCodeCustom), EResultGroupingType.Text, true);
            }
        }

        /// <summary>
        /// Handles each line on its own. The results on a line are sorted by the text index of
        /// their head token, giving left-to-right order, and then walked to pair TA code results
        /// with their neighbours. Sorting changes the bucket lists, not the document collections.
        /// </summary>
        private void MatchUnmatchedTaCodes(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Dictionary<int, List<TokenResult>> lineResults = LineNumberToAuthorityResults(document);
            foreach (int line in lineResults.Keys)
            {
                List<TokenResult> resultList = lineResults[line];
                resultList.Sort((TokenResult r1, TokenResult r2) => { return r1.HeadToken.TextIndex.CompareTo((r2.HeadToken as SequentialTokenPlus).TextIndex); });
                MatchUnmatchedTaCodesInParagraph(resultList, document);
            }
        }

        /// <summary>
        /// Walks the sorted results of one line, keeping a pending unmatched TA code result, the
        /// candidates before it (left), the candidates after it (right) and the last border.
        /// Unmatched TA code results become pending, and non-adjacent results become candidates. An
        /// already matched TA-adjacent result acts as a border that settles the pending code and
        /// resets both candidate lists. A code still pending at the end is matched with no right
        /// border.
        /// </summary>
        private void MatchUnmatchedTaCodesInParagraph(List<TokenResult> resultList, MicroEngineDocument<SequentialTokenPlus> document)
        {
            TokenResult taCodeResult = null;
            TokenResult outermostBorderResult = null;
            List<TokenResult> leftCandidateList = new List<TokenResult>();
            List<TokenResult> rightCandidateList = new List<TokenResult>();
            foreach (TokenResult result in resultList)
            {
                if (result.TaCodeAdjacent && result.IsTaCodeResultUnmatched)
                {
                    if (taCodeResult != null)
                    {
                        // A second unmatched TA code settles the pending one, with the newcomer as
                        // its right border. On failure the pending code becomes the left border,
                        // and any right candidates become the left candidates.
                        outermostBorderResult = MatchTaCode(taCodeResult, leftCandidateList, rightCandidateList, outermostBorderResult, result, document);
                        if (outermostBorderResult == null)
                        {
                            if (rightCandidateList.Count > 0)
                            {
                                leftCandidateList.Clear();
                                leftCandidateList.AddRange(rightCandidateList);
                                rightCandidateList.Clear();
                            }
                            outermostBorderResult = taCodeResult;
                        }
                    }
                    taCodeResult = result;
                }
                else if (!result.TaCodeAdjacent)
                {
                    if (taCodeResult == null)
                    {
                        if (leftCandidateList.Count > 0)
                        {
                            // Before any pending code, the left list holds only a run of
                            // overlapping results; a candidate that overlaps none of them clears
                            // the list and starts a new run.
                            if (!leftCandidateList.Any(r => TokenResultHelper.TokensOverlap(r, result)))
                            {
                                leftCandidateList.Clear();
                            }
                        }
                        leftCandidateList.Add(result);
                    }
                    else
                    {
                        if (rightCandidateList.Count > 0)
                        {
                            if (!rightCandidateList.Any(r => TokenResultHelper.TokensOverlap(r, result)))
                            {
                                // After a pending code, a candidate that overlaps none of the
                                // right list closes that side. The code is matched with the
                                // candidates gathered so far, and the pending slot is emptied.
                                outermostBorderResult = MatchTaCode(taCodeResult, leftCandidateList, rightCandidateList, outermostBorderResult, result, document);
                                if (outermostBorderResult == null)
                                {
                                    outermostBorderResult = taCodeResult;
                                }
                                taCodeResult = null;
                            }
                        }
                        rightCandidateList.Add(result);
                    }
                }
                else
                {
                    if (taCodeResult != null)
                    {
                        // A matched TA-adjacent result is a hard border. It settles any pending
                        // code, and both candidate lists are then cleared, so no candidate is
                        // carried across it.
                        outermostBorderResult = MatchTaCode(taCodeResult, leftCandidateList, rightCandidateList, outermostBorderResult, result, document);
                        if (outermostBorderResult == null)
                        {
                            outermostBorderResult = taCodeResult;
                        }
                    }
                    leftCandidateList.Clear();
                    rightCandidateList.Clear();
                    taCodeResult = null;
                }
            }

            // cover tail match
            if (taCodeResult != null)
            {
                // The returned result is not needed because nothing follows on this line.
                MatchTaCode(taCodeResult, leftCandidateList, rightCandidateList, outermostBorderResult, null, document);
            }
        }

        /// <summary>
        /// Tries to attach a TA code result to text on one side and returns the merged result, or
        /// null. Stop tokens taken from the candidates or borders limit the string searches.
        /// TaCodeOnLeft decides which side is tried first, and on each side an exact string search
        /// comes before the looser candidate check. On success the candidate lists are rearranged
        /// in place for the caller.
        /// </summary>
        private TokenResult MatchTaCode(TokenResult taCodeResult, List<TokenResult> leftCandidateList, List<TokenResult> rightCandidateList, TokenResult leftBorderResult, TokenResult rightBorderResult, MicroEngineDocument<SequentialTokenPlus> document)
        {
            TokenResult mergedResult = null;
            IToken leftStopToken = DetermineStopToken(leftCandidateList, leftBorderResult, false);
            IToken rightStopToken = DetermineStopToken(rightCandidateList, rightBorderResult, true);

            if (taCodeResult.TaCodeOnLeft)
            {
                // 1. Consider exact string match of shifted TA Code On Right
                List<IToken> grownResult = MatchTaCodeByStringSearch(taCodeResult, true, rightStopToken);
                // A grown run is merged at its tail without a shift, matching the unshifted right
                // search above. The right candidates then become the left list for the next code.
                if (grownResult != null)
                {
                    mergedResult = MergeTaCodeToResults(taCodeResult, grownResult, document, false, false);
                    leftCandidateList.Clear();
                    leftCandidateList.AddRange(rightCandidateList);
                    rightCandidateList.Clear();
                }

                // 2. Consider potential matches of shifted TA Code On Right
                if (mergedResult == null && rightCandidateList.Count > 0 && DoesTaCodeMatchCandidates(taCodeResult, rightCandidateList, true))
                {
                    // Matching right candidates are merged as a whole, and both candidate lists
                    // are consumed.
                    mergedResult = MergeTaCodeToResults(taCodeResult, rightCandidateList, document, false, false);
                    leftCandidateList.Clear();
                    rightCandidateList.Clear();
                }

                // 3. Consider matches on TA Code On Left
                if (mergedResult == null && (leftBorderResult == null || !leftBorderResult.TaCodeAdjacent || leftBorderResult.TaCodeOnLeft))
                {
                    // 3a. Consider exact string match of TA Code
                    grownResult = MatchTaCodeByStringSearch(taCodeResult, false, leftStopToken);
                    // The left side is tried only when the left border is absent, not TA-adjacent,
                    // or itself has TaCodeOnLeft set. These merges go to the head and shift the
                    // code, matching the shifted left search.
                    if (grownResult != null)
                    {
                        mergedResult = MergeTaCodeToResults(taCodeResult, grownResult, document, true, true);
                        leftCandidateList.Clear();
                        leftCandidateList.AddRange(rightCandidateList);
                        rightCandidateList.Clear();
                    }

                    // 3b. Consider potential matches of TA Code
                    if (mergedResult == null && leftCandidateList.Count > 0 && DoesTaCodeMatchCandidates(taCodeResult, leftCandidateList, false))
                    {
                        mergedResult = MergeTaCodeToResults(taCodeResult, leftCandidateList, document, true, true);
                        leftCandidateList.Clear();
                        leftCandidateList.AddRange(rightCandidateList);
                        rightCandidateList.Clear();
                    }
                }
            }
            else
            {
                // 1. Consider exact string match of TA Code
                List<IToken> grownResult = MatchTaCodeByStringSearch(taCodeResult, false, leftStopToken);
                // With the code not on the left, the left side is tried first; the search was
                // unshifted, so the merge is at the head with no shift.
                if (grownResult != null)
                {
                    mergedResult = MergeTaCodeToResults(taCodeResult, grownResult, document, true, false);
                    leftCandidateList.Clear();
                    leftCandidateList.AddRange(rightCandidateList);
                    rightCandidateList.Clear();
                }

                // 2. Consider potential matches of TA Code
                if (mergedResult == null && leftCandidateList.Count > 0 && DoesTaCodeMatchCandidates(taCodeResult, leftCandidateList, false))
                {
                    mergedResult = MergeTaCodeToResults(taCodeResult, leftCandidateList, document, true, false);
                    leftCandidateList.Clear();
                    leftCandidateList.AddRange(rightCandidateList);
                    rightCandidateList.Clear();
                }

                // 3. TA Code On Right - consider string match
                if (mergedResult == null)
                {
                    // The right side is tried only when the right border is absent, not
                    // TA-adjacent, or lacks TaCodeOnLeft. Merges here go to the tail and shift the
                    // code to its other side.
                    if (rightBorderResult == null || !rightBorderResult.TaCodeAdjacent || !rightBorderResult.TaCodeOnLeft)
                    {
                        grownResult = MatchTaCodeByStringSearch(taCodeResult, true, rightStopToken);
                        if (grownResult != null)
                        {
                            mergedResult = MergeTaCodeToResults(taCodeResult, grownResult, document, false, true);
                            leftCandidateList.Clear();
                            leftCandidateList.AddRange(rightCandidateList);
                            rightCandidateList.Clear();
                        }

                        // Candidates to the right are the last resort; when they match, both
                        // candidate lists are consumed.
                        if (mergedResult == null && rightCandidateList.Count > 0 && DoesTaCodeMatchCandidates(taCodeResult, rightCandidateList, true))
                        {
                            mergedResult = MergeTaCodeToResults(taCodeResult, rightCandidateList, document, false, true);
                            leftCandidateList.Clear();
                            rightCandidateList.Clear();
                        }
                    }
                }
            }

            return mergedResult;
        }

        /// <summary>
        /// With candidates, returns the nearest edge among them: for a right search the head token
        /// with the smallest text index, for a left search the tail token with the largest. Without
        /// candidates it uses the border's head or tail. With neither it returns null, leaving only
        /// the end of the line to stop the search. Example: right candidates with heads at indexes
        /// 40 and 35 give the token at 35.
        /// </summary>
        private static IToken DetermineStopToken(List<TokenResult> candidateList, TokenResult borderResult, bool searchingRight)
        {
            IToken stopToken = null;
            if (candidateList != null && candidateList.Count > 0)
            {
                foreach (TokenResult result in candidateList)
                {
                    ISequentialToken resultToken = searchingRight ? result.HeadToken : result.TailToken;
                    if (stopToken == null || searchingRight && resultToken.TextIndex < stopToken.TextIndex || !searchingRight && resultToken.TextIndex > stopToken.TextIndex)
                    {
                        stopToken = resultToken;
                    }
                }
            }
            else if (borderResult != null)
            {
                stopToken = searchingRight ? borderResult.HeadToken : borderResult.TailToken;
            }
            return stopToken;
        }

        // Search on token (String match, not token match)
        private List<IToken> MatchTaCodeByStringSearch(TokenResult taCodeResult, bool searchRight, IToken stopToken)
        {
            // Grows a token run from the TA code's edge until the run ends with the token that
            // ends the TA text, and returns it in document order, or null. The code is first
            // shifted when it sits on the side opposite the search, and a shift that would leave
            // the line gives null.
            List<IToken> result = null;

            // We search left, but taCode is on right or we search right but taCode is on left
            if ((!taCodeResult.TaCodeOnLeft && searchRight) || (taCodeResult.TaCodeOnLeft && !searchRight))
            {
                taCodeResult = ShiftTaCode(taCodeResult);
                if (taCodeResult == null)
                {
                    return null;
                }
            }

            // Iterate over tokens on right looking for match
            TokenLinkedList taListPrimary = Tokenizer.StandardBaseline((taCodeResult.CitationForm == CitationForm.ShortForm ? taCodeResult.TaCodeLongForm : taCodeResult.TaCodeShortForm).Replace('\u000B', Characters.Space));
            // The run may not leave the line of the code's head token.
            int line = taCodeResult.HeadToken.LineNumber;
            ISequentialToken attemptToken = searchRight ? taCodeResult.TailToken : taCodeResult.HeadToken;
            // The anchor token must equal the first token of the TA text when searching right, or
            // the last when searching left; otherwise no run is built.
            if (string.Equals(attemptToken.Text, searchRight ? taListPrimary.First.Text : taListPrimary.Last.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                result = new List<IToken> { attemptToken };
                int taIterations = 2;
                // With taIterations at 2, integer division gives 2 / 50 = 0, so maxMisses is 1 and
                // each pass compares one token.
                int maxMisses = (taIterations / 50) + 1;
                bool exactMatch = false;
                // Each pass checks whether the current token equals the far end of the TA text; if
                // not, the run steps one token further and tries again. It stops on a match, a
                // null neighbour, the stop token or a line change, and only a match keeps the run.
                // Tokens between the ends are not compared. Example: TA tokens A to Z and text A B
                // Z; A and B fail, Z matches, and the run is A B Z.
                while (!exactMatch && attemptToken != null && attemptToken != stopToken && attemptToken.LineNumber == line)
                {
                    exactMatch = true;
                    ISequentialToken taSearchToken = searchRight ? taListPrimary.Last : taListPrimary.First;
                    ISequentialToken currentToken = attemptToken;
                    for (int i = 0; i < maxMisses; i++)
                    {
                        if (!string.Equals(currentToken.Text, taSearchToken.Text, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            exactMatch = false;
                            break;
                        }
                        taSearchToken = searchRight ? taSearchToken.Previous : taSearchToken.Next;
                        currentToken = searchRight ? attemptToken.Next : attemptToken.Previous;
                    }
                    if (!exactMatch)
                    {
                        attemptToken = searchRight ? attemptToken.Next : attemptToken.Previous;
                        result.Add(attemptToken);
                        taIterations++;
                    }
                }

                if (exactMatch)
                {
                    // A left search collects tokens right to left, so the run is reversed into
                    // document order.
                    if (!searchRight)
                    {
                        result.Reverse();
                    }
                }
                else
                {
                    // Any stop other than a match discards the partial run.
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps a grown token run in a TokenResult with an empty group, so it can pass through the
        /// list-based merge below as the single candidate.
        /// </summary>
        private TokenResult MergeTaCodeToResults(TokenResult taCodeResult, List<IToken> resultToMerge, MicroEngineDocument<SequentialTokenPlus> document, bool mergeToHead, bool shiftTaCode)
        {
            TokenResult tokenResult = new TokenResult(resultToMerge, "", null);
            List<TokenResult> resultList = new List<TokenResult>() { tokenResult };
            return MergeTaCodeToResults(taCodeResult, resultList, document, mergeToHead, shiftTaCode);
        }

        /// <summary>
        /// Attaches the TA code, shifted first when asked, to the first candidate at that
        /// candidate's head or tail. It then swaps the merged result in for the original TA code
        /// result in its TA code list and removes every candidate from the list that holds it. When
        /// the shift would leave the line, it returns null and changes nothing.
        /// </summary>
        private TokenResult MergeTaCodeToResults(TokenResult currentTaCodeResult, List<TokenResult> candidateList, MicroEngineDocument<SequentialTokenPlus> document, bool mergeToHead, bool shiftTaCode)
        {
            TokenResult taCodeResult;
            if (shiftTaCode)
            {
                taCodeResult = ShiftTaCode(currentTaCodeResult);
            }
            else
            {
                taCodeResult = currentTaCodeResult;
            }

            if (taCodeResult == null)
            {
                return null;
            }

            // Merge TA Code results to grown result 
            TokenResult newTaCodeResult = MicroEngineDetectAuthoritiesBase.AppendToTaCodeTokenResult(taCodeResult, candidateList.First(), mergeToHead);

            // Swap results in collections
            List<TokenResult> currentCollection = MatchCollectionForTaCodeResult(currentTaCodeResult, document);
            // The unshifted original is removed, and the merged result is appended at the end of
            // the same TA code list.
            if (currentCollection != null)
            {
                currentCollection.Remove(currentTaCodeResult);
                currentCollection.Add(newTaCodeResult);
            }

            foreach (TokenResult engineResult in candidateList)
            {
                // Candidates are looked up by group id first; a group id not handled by
                // MatchCollectionForEngineResult falls back to the TA code list for the
                // candidate's category.
                currentCollection = MatchCollectionForEngineResult(engineResult, document);
                if (currentCollection == null)
                {
                    currentCollection = MatchCollectionForTaCodeResult(engineResult, document);
                }
                if (currentCollection != null)
                {
                    currentCollection.Remove(engineResult);
                }
            }

            return newTaCodeResult;
        }

        /// <summary>
        /// Builds a one-token copy of the TA code result on a neighbouring token: the token before
        /// the tail when TaCodeOnLeft is set, the token after it otherwise. The copy has
        /// TaCodeOnLeft flipped and is marked as matched. It returns null when that neighbour is
        /// missing or on another line.
        /// </summary>
        private static TokenResult ShiftTaCode(TokenResult currentTaCodeResult)
        {
            TokenResult shiftedTaCodeResult = null;

            // Adjacency result is just a single non-word token, so we can go with that in that case
            ISequentialToken shiftTaToken = currentTaCodeResult.TaCodeOnLeft ? currentTaCodeResult.TailToken.Previous : currentTaCodeResult.TailToken.Next;
            if (shiftTaToken != null && shiftTaToken.LineNumber == currentTaCodeResult.TailToken.LineNumber)
            {
                List<IToken> newTaCodeList = new List<IToken>();
                newTaCodeList.Add(shiftTaToken);
                shiftedTaCodeResult = new TokenResult(newTaCodeList, currentTaCodeResult.GroupNameId, currentTaCodeResult.MessageTitle, currentTaCodeResult.Message, currentTaCodeResult.Severity)
                {
                    TableOfAuthoritiesCategory = currentTaCodeResult.TableOfAuthoritiesCategory,
                    TaCodeLongForm = currentTaCodeResult.TaCodeLongForm,
                    TaCodeShortForm = currentTaCodeResult.TaCodeShortForm,
                    CitationForm = currentTaCodeResult.CitationForm,
                    Text = currentTaCodeResult.Text,
                    TaCodeAdjacent = currentTaCodeResult.TaCodeAdjacent,
                    TaCodeOnLeft = !currentTaCodeResult.TaCodeOnLeft,
                    EngineName = currentTaCodeResult.EngineName,
                    IsTaCodeResultUnmatched = false
                };
            }
            return shiftedTaCodeResult;
        }

        private List<TokenResult> MatchCollectionForTaCodeResult(TokenResult taCodeResult, MicroEngineDocument<SequentialTokenPlus> document)
        {
            EAuthorityType authType;
            // Chooses the TA code list through the preference map and treats an unmapped category
            // as Custom. The result can be null when that list was never created.
            if (!_wordCategoryToAuthorityType.TryGetValue(taCodeResult.TableOfAuthoritiesCategory, out authType))
            {
                authType = EAuthorityType.Custom;
            }

            List<TokenResult> collection = null;
            switch (authType)
            {
                case EAuthorityType.GenericCaseCitation:
                case EAuthorityType.UsFederalCaseCitation:
                case EAuthorityType.UsStateCaseCitation:
                    collection = document.Matches.TaCodeCitations;
                    break;

                case EAuthorityType.GenericLegislation:
                case EAuthorityType.UsFederalLegislation:
                case EAuthorityType.UsStateLegislation:
                    collection = document.Matches.TaCodeLegislation;
                    break;

                case EAuthorityType.GenericRule:
                case EAuthorityType.UsFederalRule:
                case EAuthorityType.UsStateRule:
                    collection = document.Matches.TaCodeRules;
                    break;

                case EAuthorityType.Custom:
                    collection = document.Matches.TaCodeCustom;
                    break;
            }
            return collection;
        }

        /// <summary>
        /// Finds the list for a result by comparing its group id with each listed group in turn; a
        /// group id not listed here returns null.
        /// </summary>
        private List<TokenResult> MatchCollectionForEngineResult(TokenResult engineResult, MicroEngineDocument<SequentialTokenPlus> document)
        {
            List<TokenResult> collection = null;
            if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesNewZealand].GroupNameId)
            {
                collection = document.Matches.CitationsNz;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesUnitedKingdom].GroupNameId)
            {
                collection = document.Matches.CitationsUk;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesCanada].GroupNameId)
            {
                collection = document.Matches.CitationsCa;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesAustralia].GroupNameId)
            {
                collection = document.Matches.CitationsAus;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.CasesInternationalUs].GroupNameId)
            {
                collection = document.Matches.CitationsUs;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalNz].GroupNameId)
            {
                collection = document.Matches.LegislationsNz;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUk].GroupNameId)
            {
                collection = document.Matches.LegislationsUk;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalCa].GroupNameId)
            {
                collection = document.Matches.LegislationsCa;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalAus].GroupNameId)
            {
                collection = document.Matches.LegislationsAus;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUs].GroupNameId)
            {
                collection = document.Matches.LegislationsUs;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsFederal].GroupNameId)
            {
                collection = document.Matches.LegislationsUsFederal;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationsInternationalUsState].GroupNameId)
            {
                collection = document.Matches.LegislationsUsState;
            }
            else if (engineResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.RulesInternationalUsState].GroupNameId)
            {
                collection = document.Matches.RulesUsState;
            }

            return collection;
        }

        /// <summary>
        /// Accepts only when every candidate agrees with the TA code text at its near edge, and a
        /// candidate farther from the code must agree on more tokens. The long form is used when
        /// present, else the short form. With neither form it returns false, and with an empty
        /// candidate list it returns true.
        /// </summary>
        private static bool DoesTaCodeMatchCandidates(TokenResult taResult, List<TokenResult> candidateList, bool taCodeOnLeft)
        {
            bool check = false;
            string taCode = taResult.TaCodeLongForm ?? taResult.TaCodeShortForm;
            if (taCode != null)
            {
                TokenLinkedList taTokenResult = Tokenizer.StandardBaseline(taCode);
                // optimistically set check to true ... any false check below will fail the matching of this TA Code
                check = true;
                foreach (TokenResult candidate in candidateList)
                {
                    // determine distance
                    int tokenDistance;
                    // Distance is measured in text-index units between the facing edges: candidate
                    // head minus code tail when candidates are to the right, code head minus
                    // candidate tail when they are to the left.
                    if (taCodeOnLeft)
                    {
                        tokenDistance = candidate.HeadToken.TextIndex - taResult.TailToken.TextIndex;
                    }
                    else
                    {
                        tokenDistance = taResult.HeadToken.TextIndex - candidate.TailToken.TextIndex;
                    }

                    // max distance values based on research. we can evaluate (need 1-4 exact matches in ta code)
                    int requiredMatches; // 0-99 = 1, 100-199 = 2, 200-299 = 3, 300+ = 4
                    // Example: a distance of 150 falls in the second band, so the first two
                    // compared tokens must agree.
                    if (tokenDistance < 100)
                    {
                        requiredMatches = 1;
                    }
                    else if (tokenDistance < 200)
                    {
                        requiredMatches = 2;
                    }
                    else if (tokenDistance < 300)
                    {
                        requiredMatches = 3;
                    }
                    else // over 300 -- more shouldn't match
                    {
                        // static allow: if we want to change allowable distance, find this number
                        requiredMatches = 4;
                    }

                    // Candidates to the right are compared from their last tokens backwards
                    // against the end of the TA text; candidates to the left are compared from
                    // their first tokens forwards against its start.
                    if (!DoesTaCodeMatchCandidate(taTokenResult, candidate, requiredMatches, !taCodeOnLeft))
                    {
                        check = false;
                        break;
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// Compares requiredMatches tokens pairwise and case-insensitively, walking inward from one
        /// side of both the TA text and the candidate. Running out of tokens on either side fails
        /// the check, so a one-token candidate can never meet two required matches.
        /// </summary>
        private static bool DoesTaCodeMatchCandidate(TokenLinkedList taTokenResult, TokenResult candidate, int requiredMatches, bool compareLeftSide)
        {
            bool equalityCheck = true;
            ISequentialToken compareTaCodeToken = compareLeftSide ? taTokenResult.First : taTokenResult.Last;
            int candidateCount = candidate.Tokens.Count;
            for (int iMatch = 0; iMatch < requiredMatches; iMatch++)
            {
                if (iMatch < taTokenResult.Count && iMatch < candidateCount)
                {
                    string taText = compareTaCodeToken.Text;
                    string candidateText = (compareLeftSide ? candidate.Tokens[iMatch] : candidate.Tokens[candidateCount - iMatch - 1]).Text;
                    if (!string.Equals(taText, candidateText, StringComparison.CurrentCultureIgnoreCase))
                    {
                        equalityCheck = false;
                        break;
                    }
                    compareTaCodeToken = compareLeftSide ? compareTaCodeToken.Next : compareTaCodeToken.Previous;
                }
                else
                {
                    equalityCheck = false;
                    break;
                }
            }
            return equalityCheck;
        }

        /// <summary>
        /// Adds each result to the bucket for its head token's line, creating buckets as needed.
        /// The dictionary is shared across calls, so one line collects results from every list.
        /// </summary>
        private static void SeparateResultsByLineNumber(List<TokenResult> theResults, Dictionary<int, List<TokenResult>> separatedDictionary)
        {
            if (theResults != null)
            {
                foreach (TokenResult tokenResult in theResults)
                {
                    int lineNumber = tokenResult.HeadToken.LineNumber;
                    List<TokenResult> lineResults;
                    if (!separatedDictionary.TryGetValue(tokenResult.HeadToken.LineNumber, out lineResults))
                    {
                        lineResults = new List<TokenResult>();
                        separatedDictionary[lineNumber] = lineResults;
                    }
                    lineResults.Add(tokenResult);
                }
            }
        }

        /// <summary>
        /// Maps each short-form TA code, lowercased, to its long form. Short forms with no long
        /// form are left out, and of two keys that differ only in case, the later one's long form
        /// is kept.
        /// </summary>
        private Dictionary<string, string> PopulateShortToLongDictionary(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            foreach (string shortForm in document.ShortFormTaCodes.Keys)
            {
                string longForm = document.AssociatedLongFormFieldCode(shortForm)?.LongForm;
                if (longForm != null)
                {
                    retVal[shortForm.ToLower()] = longForm;
                }
            }
            return retVal;
        }

        #endregion

        #region issue category

        /// <summary>
        /// Applies court-and-date issues to the US case lists and does nothing when there are none.
        /// The court/date list is sorted by position once because the merge below walks it in
        /// order.
        /// </summary>
        private static void NegotiateIssuesCourtAndOrDate(MicroEngineDocument<SequentialTokenPlus> document)
        {
            if (document.Matches.CitationsUsCourtAndDate != null && document.Matches.CitationsUsCourtAndDate.Count > 0)
            {
                document.Matches.CitationsUsCourtAndDate.Sort(Comparisons.GetCompareITokenResultPositionAsc());
                List<TokenResult> courtAndDate = document.Matches.CitationsUsCourtAndDate;
                // all citations
                NegotiateIssuesCourtAndOrDateWithCitationList(document.Matches.CitationsUs, courtAndDate);
                // federal
                NegotiateIssuesCourtAndOrDateWithCitationList(document.Matches.CitationsReferencesUsFederal, courtAndDate);
                // state
                NegotiateIssuesCourtAndOrDateWithCitationList(document.Matches.CitationsReferencesUsState, courtAndDate);
            }
        }

        /// <summary>
        /// Walks the citations and the court/date results in position order with two cursors. A
        /// court/date result that lies wholly inside a citation copies a warning or error onto it.
        /// When a citation starts after the current court/date result ends, the cursor moves on and
        /// the same citation is checked again. The caller guarantees a non-empty court/date list,
        /// since index 0 is read before any check.
        /// </summary>
        private static void NegotiateIssuesCourtAndOrDateWithCitationList(List<TokenResult> listCitations, List<TokenResult> listCitationsUsCourtAndDate)
        {
            // do comparisons
            if (listCitations != null)
            {
                // Sorting the citations in place is what lets one forward pass pair them with the
                // sorted court/date list.
                listCitations.Sort(Comparisons.GetCompareITokenResultPositionAsc());
                int cdIdx = 0;
                for (int i = 0; i < listCitations.Count; i++)
                {
                    TokenResult citationItem = listCitations[i];

                    int listCitationsFirstToken = citationItem.FirstTokenId();
                    int listCitationsLastToken = citationItem.LastTokenId();

                    int courtAndDateFirstToken = listCitationsUsCourtAndDate[cdIdx].FirstTokenId();
                    int courtAndDateLastToken = listCitationsUsCourtAndDate[cdIdx].LastTokenId();

                    // Example: citation tokens 10 to 20 and court/date 12 to 15 are contained, so
                    // the issue is copied; the cursor stays, so another containing citation can
                    // take the same issue. A citation ending before the court/date result starts
                    // matches neither branch and is passed over.
                    if (listCitationsFirstToken <= courtAndDateFirstToken && listCitationsLastToken >= courtAndDateLastToken)
                    {
                        TokenResult courtAndDateItem = listCitationsUsCourtAndDate[cdIdx];
                        // Only warnings and errors are copied; other severities leave the citation
                        // unchanged.
                        if (courtAndDateItem.Severity == TokenResultSeverity.Warning || courtAndDateItem.Severity == TokenResultSeverity.Error)
                        {
                            citationItem.Severity = courtAndDateItem.Severity;
                            // The court/date message is appended to the citation's own message,
                            // with a null court/date message treated as empty.
                            citationItem.Message = citationItem.Message + (courtAndDateItem.Message ?? string.Empty);
                        }
                    }
                    else if (listCitationsLastToken >= courtAndDateFirstToken && listCitationsFirstToken > courtAndDateLastToken)
                    {
                        cdIdx++;
                        // Once the court/date results run out, the remaining citations are left as
                        // they are.
                        if (cdIdx >= listCitationsUsCourtAndDate.Count)
                            break;
                        i--; /* same citation - next court and date */
                    }
                }
            }
        }

        /// <summary>
        /// Moves results whose category maps to the federal or state type into the given federal or
        /// state list and regroups them. Results mapped to Custom or to the generic type are
        /// decided by their tokens: the first token with a federal or state category settles it,
        /// and federal is checked first on each token. Results of any other type, or with no such
        /// token, stay in the list.
        /// </summary>
        private void ReclassifyUsAuthorityByTokenCategory(List<TokenResult> tokenResults, EAuthorityType federalAuthorityType, string[] federalTokenCategories, EGroupName federalGroupName, EAuthorityType stateAuthorityType, string[] stateTokenCategories, EGroupName stateGroupName, EAuthorityType genericAuthorityType, List<TokenResult> tokenResultsFederal, List<TokenResult> tokenResultsState)
        {
            // Walking backwards lets RemoveAt leave unvisited indexes intact, and Insert(0)
            // restores the original order. Example: if A, B and C are all federal, C, then B, then
            // A are inserted at the front, giving A, B, C.
            for (int iResult = (tokenResults?.Count ?? 0) - 1; iResult >= 0; iResult--)
            {
                TokenResult tokenResult = tokenResults[iResult];
                EAuthorityType checkAuthorityType;
                // A null map counts every result as Custom, so only the token categories decide.
                if (_wordCategoryToAuthorityType == null || !_wordCategoryToAuthorityType.TryGetValue(tokenResult.TableOfAuthoritiesCategory, out checkAuthorityType))
                {
                    checkAuthorityType = EAuthorityType.Custom;
                }

                if (checkAuthorityType == EAuthorityType.Custom || checkAuthorityType == genericAuthorityType)
                {
                    foreach (ISequentialToken token in tokenResult.Tokens)
                    {
                        if (token.HasCategory(federalTokenCategories))
                        {
                            checkAuthorityType = federalAuthorityType;
                            break;
                        }
                        if (token.HasCategory(stateTokenCategories))
                        {
                            checkAuthorityType = stateAuthorityType;
                            break;
                        }
                    }
                }

                // ReclassifyTokenResult updates the group and engine before the move, so the split
                // lists carry the federal or state group names.
                if (checkAuthorityType == federalAuthorityType)
                {
                    ReclassifyTokenResult(tokenResult, federalGroupName);
                    tokenResults.RemoveAt(iResult);
                    tokenResultsFederal.Insert(0, tokenResult);
                }
                else if (checkAuthorityType == stateAuthorityType)
                {
                    ReclassifyTokenResult(tokenResult, stateGroupName);
                    tokenResults.RemoveAt(iResult);
                    tokenResultsState.Insert(0, tokenResult);
                }
            }
        }
        #endregion

        #region protected methods

        /// <summary>
        /// -- Removes results from a collection that are superceded.
        /// </summary>
        /// <param name="results"></param>
        public void RemoveSupercededResults(List<TokenResult> results)
        {
            // Iterates over a copy so that removal is allowed; a list no engine filled (null) has
            // nothing to remove.
            foreach (TokenResult result in results?.ToList() ?? new List<TokenResult>())
            {
                // Only results flagged as superseded are dropped; the rest keep their order.
                if (result.IsTaCodeResultSuperceded)
                {
                    results.Remove(result);
                }
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Tells the section walk in Think whether a non-entry token may sit inside the TOA
        /// section; a false result ends the walk at that token.
        /// </summary>
        static private bool IsAllowableToaSectionHeaderToken(SequentialTokenPlus currentToken)
        {
            // numbers, other ta code text, "Table" words are ignored if not categorized
            bool allowableResult = !currentToken.HasCategory("Numbering")
                                   && (currentToken.FieldCodes == null || !currentToken.FieldCodes.Contains(EFieldCode.NumberingText));
            // The word Table is matched case-insensitively, so any casing disallows the token
            // unless it has the ToaHeader category.
            if (string.Compare(currentToken.Text, "Table", StringComparison.CurrentCultureIgnoreCase) == 0 && !currentToken.HasCategory("ToaHeader"))
            {
                allowableResult = false;
            }
            return allowableResult;
        }
        #endregion
    }
}
