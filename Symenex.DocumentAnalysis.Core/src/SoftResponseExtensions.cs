/*
 * Extension methods on SoftResponse that turn registered lazy population sets of token results
 * into MicroEngineResult entries, then post-process tiles, groups, risk counts and the document
 * token lists. Callers add sets with Register, which can first drop an older matching set through
 * RemoveExistingSet. CreateFinalResultsSet then keeps only the sets whose groups show up on data
 * tiles and sends each one, by its grouping type, to a Populate method that appends to
 * response.Lists. UpdateRiskData runs the tile and group steps in a fixed order, and the Reduce
 * methods shrink token content before serialization. The populate paths change the token results
 * they read: they sort lists in place, overwrite GroupNameId and strip categories from tokens.
 */
using Symenex.XmlParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Holds no state of its own; every method reads or changes the SoftResponse it is given, plus
    /// the static MicroDictionaries and MicroEngineGroupNames tables.
    /// </summary>
    public static class SoftResponseExtensions
    {
        /// <summary>
        /// Walks LazyPopulationSets in order and appends each accepted set's results to Lists. It
        /// does not clear Lists and does not remove the sets, so a second call on the same response
        /// appends the same results again. Sets whose TokenResults are null or empty produce
        /// nothing.
        /// </summary>
        public static void CreateFinalResultsSet(this SoftResponse response)
        {
            // Every populate path calls Lists.Add or AddRange, so Lists must exist before the
            // first set is dispatched.
            response.Lists = response.Lists ?? new List<MicroEngineResult>();
            // Computed once for the whole call, because the tiles do not change while the sets are
            // processed.
            HashSet<string> groupsOfInterest = RequiredGroupsFromTileList(response);
            // Hierarchy sets are only built when a tile with abbreviation "TR" exists. Every
            // other set needs at least one of its group names, from the set or from any nested
            // token result, to appear on a data tile.
            bool hasTableTiles = response.Tiles.Any(t => t.TileAbbreviation.Equals("TR"));
            foreach (var lazyPopulationSet in response.LazyPopulationSets)
            {
                if (lazyPopulationSet.TokenResults != null && lazyPopulationSet.TokenResults.Count != 0)
                {
                    // Example: a set named "A" whose nested child token result carries group "B"
                    // is kept if any data tile lists either "A" or "B".
                    HashSet<string> groups = new HashSet<string>();
                    if (!string.IsNullOrEmpty(lazyPopulationSet.GroupName)) { groups.Add(lazyPopulationSet.GroupName); }
                    GroupsFromTokenResults(lazyPopulationSet.TokenResults, groups);
                    // Hierarchy sets skip the group-name test completely and depend only on a "TR"
                    // tile being present.
                    if (lazyPopulationSet.GroupingType == EResultGroupingType.Hierarchy)
                    {
                        if (!hasTableTiles)
                        {
                            continue;
                        }
                    }
                    else if (!groups.Any(groupName => groupsOfInterest.Contains(groupName)))
                    {
                        continue;
                    }
                    // Each case passes the set's engine type, group id, group name and suppression
                    // categories. Only the two text flags, the children flag and the trimming
                    // delegate differ between cases.
                    switch (lazyPopulationSet.GroupingType)
                    {
                        case EResultGroupingType.Text:
                            // Plain text grouping keeps a trailing dot as part of the title and
                            // uses an identity trim.
                            PopulateResultTextGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, false, (result, text) => text);
                            break;
                        case EResultGroupingType.TextIgnoreFinalDot:
                            // The same text grouping, but a title that ends in a dot may merge
                            // with the same title without the dot.
                            PopulateResultTextGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, true, (result, text) => text);
                            break;
                        case EResultGroupingType.TextInMostPopularForm:
                            PopulateResultTextGroupingByMostPopularForm(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories);
                            break;
                        // enforceChildren is true, so an anchor that gains no child phrase is
                        // dropped at the end.
                        case EResultGroupingType.Instance:
                            PopulateResultInstanceGuiStateGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, true);
                            break;
                        case EResultGroupingType.InstanceWithUniqueParentsText:
                            {
                                // The deduplicated list is written back onto the set, so the set
                                // keeps it after this call and sees it again on any later call.
                                lazyPopulationSet.TokenResults = RemoveDuplicateParentNodes(lazyPopulationSet.TokenResults);
                                PopulateResultInstanceGuiStateGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, true);
                            }
                            break;
                        case EResultGroupingType.InstanceChildrenNotNecessary:
                            // Passes false, so anchors with no child phrase still reach Lists.
                            PopulateResultInstanceGuiStateGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, false);
                            break;
                        case EResultGroupingType.InstanceChildrenNotNecessaryParentGuiState:
                            // Child phrases are added to the parent's own result instead of being
                            // split by their own gui state.
                            PopulateResultInstanceGuiStateGroupingParentGuiState(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, false);
                            break;
                        case EResultGroupingType.EditingMistakes:
                            // Text grouping whose titles pass through GetTrimmedTokenText after
                            // plural and possessive trimming.
                            PopulateResultTextGrouping(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories, false, NaturalLanguageProcessor.EditingMistakes.GetTrimmedTokenText);
                            break;
                        case EResultGroupingType.Hierarchy:
                            PopulateResultHierarchy(response, lazyPopulationSet.TokenResults, lazyPopulationSet.EngineType, lazyPopulationSet.GroupNameId, lazyPopulationSet.GroupName, lazyPopulationSet.TokenCategories);
                            break;
                        // Any grouping type not listed above produces no results.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the set of group names that CreateFinalResultsSet uses as its filter. Only tiles
        /// with IncludesData count, and tiles whose abbreviation is "TAG" or "TRA" are left out.
        /// The group names of every remaining tile are merged into one set through
        /// AddAllNotNullOrEmpty.
        /// </summary>
        private static HashSet<string> RequiredGroupsFromTileList(SoftResponse response)
        {
            IEnumerable<MicroEngineTile> tilesWithData = response.Tiles.Where(t => t.IncludesData && !t.TileAbbreviation.Equals("TAG") && !t.TileAbbreviation.Equals("TRA"));
            HashSet<string> groupsOfInterest = new HashSet<string>();
            foreach (MicroEngineTile tileWithData in tilesWithData)
            {
                groupsOfInterest.AddAllNotNullOrEmpty(tileWithData.Groups.Select(g => g.GroupName));
            }
            return groupsOfInterest;
        }

        /// <summary>
        /// Depth-first walk over the token result tree. It adds each non-empty GroupName to the
        /// shared set passed in, and a null Children list ends that branch.
        /// </summary>
        private static void GroupsFromTokenResults(IEnumerable<ITokenResult> tokenResults, HashSet<string> group)
        {
            if (tokenResults != null)
            {
                foreach (var tokenResult in tokenResults)
                {
                    if (!string.IsNullOrEmpty(tokenResult.GroupName))
                    {
                        group.Add(tokenResult.GroupName);
                    }
                    GroupsFromTokenResults(tokenResult.Children, group);
                }
            }
        }

        /// <summary>
        /// Keeps one token result per distinct Text. The input is first sorted by position, and
        /// GroupBy yields groups in first-appearance order, so the kept result is the earliest one
        /// by position. Example: three "X" results at positions 10, 40 and 70 keep the one at 10.
        /// The input list is reordered in place as a side effect.
        /// </summary>
        private static List<TokenResult> RemoveDuplicateParentNodes(List<TokenResult> tokenResults)
        {
            // A null list passes straight through as null, and the caller stores that null back
            // onto the set.
            if (tokenResults == null) { return null; }
            tokenResults.Sort(Comparisons.GetCompareTokenResultPositionAsc());
            var noDuplicateTokenResults = new List<TokenResult>();

            foreach (var group in tokenResults.GroupBy(t => t.Text))
            {
                TokenResult firstTokenResult = group.FirstOrDefault();
                if (firstTokenResult != null)
                {
                    // With more than one duplicate, the kept result's Children become the
                    // IntersectAll of all non-null child lists, with children compared by
                    // TokenResultFirstTokenEqualityComparer. A lone result keeps its own Children
                    // unchanged.
                    if (group.Count() > 1)
                    {
                        List<ITokenResult> mergedChildren = group.Select(g => g.Children).Where(c => c != null).IntersectAll(new TokenResultFirstTokenEqualityComparer());
                        firstTokenResult.Children = mergedChildren;
                    }
                    noDuplicateTokenResults.Add(firstTokenResult);
                }
            }
            return noDuplicateTokenResults;
        }

        /// <summary>
        /// Scans from the end and removes only the most recent set of that document, engine,
        /// grouping type and group, then stops.
        /// </summary>
        public static bool RemoveExistingSet(this SoftResponse response, int documentId, string microEngineType, string group, EResultGroupingType groupingType = EResultGroupingType.Text)
        {
            for (int i = response.LazyPopulationSets.Count - 1; i >= 0; i--)
            {
                LazyPopulationSet lazyPopulationSet = response.LazyPopulationSets[i];
                // The group id test is a plain string ==, so a null id does not match an empty one
                // here, unlike GetExistingSet.
                if (lazyPopulationSet != null && lazyPopulationSet.GroupingType == groupingType && lazyPopulationSet.EngineType == microEngineType &&
                     lazyPopulationSet.DocumentId == documentId && lazyPopulationSet.GroupNameId == group)
                {
                    response.LazyPopulationSets.RemoveAt(i);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the most recently added set that matches the document, engine type and grouping
        /// type, or null if there is none. Scanning runs from the end, so the latest match wins.
        /// </summary>
        public static LazyPopulationSet GetExistingSet(this SoftResponse response, int documentId, string microEngineType, string groupNameId, EResultGroupingType groupingType = EResultGroupingType.Text)
        {
            for (int i = response.LazyPopulationSets.Count - 1; i >= 0; i--)
            {
                LazyPopulationSet lazyPopulationSet = response.LazyPopulationSets[i];
                if (lazyPopulationSet != null && lazyPopulationSet.GroupingType == groupingType && lazyPopulationSet.EngineType == microEngineType &&
                     lazyPopulationSet.DocumentId == documentId)
                {
                    // Null and empty group ids count as equal here. Example: a set stored with
                    // GroupNameId "" is found by a query with groupNameId null.
                    if (lazyPopulationSet.GroupNameId == groupNameId ||
                        (string.IsNullOrEmpty(lazyPopulationSet.GroupNameId) && string.IsNullOrEmpty(groupNameId))
                        )
                    {
                        return lazyPopulationSet;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds one new set at the end of LazyPopulationSets. The set's TokenCategories come from
        /// the first suppression rule whose Targets equals targets. Those categories are later
        /// stripped from the tokens of results that fall below the expression threshold. GroupName
        /// is not assigned in this initializer, so the tile filter for this set depends on the
        /// group names carried by its token results.
        /// </summary>
        public static void Register(this SoftResponse response, List<TokenResult> matches, int documentId, string microEngineType, string groupNameId, string targets, EResultGroupingType groupingType = EResultGroupingType.Text, bool removeIfAlreadyExists = false)
        {
            var suppressionRule = MicroDictionaries.GovernorRules.SuppressionTokenRules.FirstOrDefault(r => r.Targets == targets);
            if (removeIfAlreadyExists)
            {
                // RemoveExistingSet removes at most the newest matching set, so older duplicates
                // of the same key stay in the list next to the new one.
                RemoveExistingSet(response, documentId, microEngineType, groupNameId, groupingType);
            }
            // Without a matching rule the list is empty, and the category stripping in the
            // populate methods removes nothing.
            var categoriesList = suppressionRule == null ? new List<string>() : suppressionRule.TokenCategories;
            // TokenResults is a new list holding the same items, so later in-place sorts reorder
            // this copy and not the caller's matches list. The items themselves are shared and are
            // still changed by the populate methods.
            response.LazyPopulationSets.Add(new LazyPopulationSet
            {
                TokenCategories = categoriesList,
                GroupingType = groupingType,
                EngineType = microEngineType,
                DocumentId = documentId,
                TokenResults = new List<TokenResult>(matches),
                GroupNameId = groupNameId
            });
        }

        /// <summary>
        /// Merges token results that share a trimmed title and gui state into one
        /// MicroEngineResult, with one Source phrase per text source. Titles are reduced with
        /// RemovePluralAndPossessive and then with trimTokenText. The reference fields follow the
        /// occurrence with the smallest first token id.
        /// </summary>
        private static void PopulateResultTextGrouping(SoftResponse response, List<TokenResult> tokenResults, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories, bool removeFinalDot, Func<ITokenResult, string, string> trimTokenText)
        {
            var guiStatesByTitle = new Dictionary<string, MicroEngineResult>();
            var minTokenIdsByTitle = new Dictionary<string, int>();
            var textTitlesNeedingDotRemoval = new HashSet<string>();
            // Caches each raw text against its plural and possessive trimmed form. The cache also
            // records which dot-stripped forms have already been seen.
            var tokenTitlesTrimmedBySemanticRule = new Dictionary<string, string>(); //title, trimmedTitle
            tokenResults.Sort(Comparisons.GetCompareTokenResultTitleLengthDesc());
            // The descending sort followed by Reverse processes titles from shortest to longest.
            // This lets "Smith" be cached before "Smith." arrives, so the dotted form can fold
            // into it.
            tokenResults.Reverse();

            foreach (var tokenResult in tokenResults)
            {
                if (tokenResult != null && tokenResult.TextSources != null && tokenResult.TextSources.Count != 0)
                {
                    // A result below ThresholdExpressionLevel adds nothing to the output. Its
                    // tokens lose the set's suppression categories, and the loop moves on.
                    if (tokenResult.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        foreach (var textSource in tokenResult.TextSources)
                        {
                            foreach (var token in textSource.Tokens)
                            {
                                token.RemoveCategories(tokenCategories);
                            }
                        }
                        continue;
                    }
                    // Replaces a missing or unregistered GroupNameId with the set's id, but only
                    // when the set has one. Otherwise the token result's id is left as it is.
                    if (string.IsNullOrEmpty(tokenResult.GroupNameId) || !MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(tokenResult.GroupNameId))//in case a rule changes the group name for a token result
                    {
                        if (!string.IsNullOrEmpty(groupNameId))
                        {
                            tokenResult.GroupNameId = groupNameId;
                        }
                    }
                    foreach (var textSource in tokenResult.TextSources)
                    {
                        var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                        microEnginePhrase.Type = tokenResult.Type;
                        if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                        {
                            var sequentialTokenPlus = textSource.Tokens[0] as ISequentialTokenPlus;
                            // The first token of the source decides the gui state. The set's group
                            // name is used before the token result's, and the last argument is
                            // true only when the response holds more than one document.
                            var guiState = MicroEngineResultPlus.GetGuiStateParent(sequentialTokenPlus, string.IsNullOrEmpty(groupName) ? tokenResult.GroupName : groupName, microEngineType, response.GroupsByLocalizedGroupName, (response.Documents.Count > 1));//gets gui state depending on the specific score calculations

                            var text = tokenResult.Text;
                            // Only one trailing dot is removed, e.g. "Inc." becomes "Inc". The
                            // removal happens only in the TextIgnoreFinalDot mode.
                            if (removeFinalDot && text.Length > 0 && text[text.Length - 1] == Characters.Dot)
                            {
                                text = text.Substring(0, text.Length - 1);
                            }
                            string trimmedTitle;
                            // The dot-stripped form is kept only if that exact text was cached
                            // earlier. Example: "Smith." becomes "Smith" when "Smith" was already
                            // processed, but reverts to "Smith." when it was not.
                            if (removeFinalDot && text != tokenResult.Text)
                            {
                                if (!tokenTitlesTrimmedBySemanticRule.TryGetValue(text, out trimmedTitle))
                                {
                                    text = tokenResult.Text;
                                }
                            }
                            // RemovePluralAndPossessive runs once per distinct text, and its
                            // result is cached.
                            if (!tokenTitlesTrimmedBySemanticRule.TryGetValue(text, out trimmedTitle))
                            {
                                trimmedTitle = NaturalWordHelper.RemovePluralAndPossessive(text);
                                tokenTitlesTrimmedBySemanticRule.Add(text, trimmedTitle);
                                // Texts that are already in their base form, compared
                                // case-insensitively, are recorded so a later match can correct an
                                // existing title.
                                if (string.Compare(trimmedTitle, text, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    textTitlesNeedingDotRemoval.Add(trimmedTitle);
                                }
                            }
                            trimmedTitle = trimTokenText(tokenResult, trimmedTitle);
                            // The last argument is 0, where the instance groupings pass the first
                            // token id. As a result, every occurrence with the same title and gui
                            // state lands in one result.
                            var guiStateResultKey = MicroEngineResultPlus.GetMicroEngineResultSorterKey(tokenResult, trimmedTitle, guiState.GuiState, 0);
                            MicroEngineResult microEngineResult;
                            if (!guiStatesByTitle.ContainsKey(guiStateResultKey))
                            {
                                // A new result's title is built from the token result's untrimmed
                                // text through trimTokenText, not from the plural-trimmed key.
                                microEngineResult = MicroEngineResultPlus.GetMicroEngineResult(microEngineType, groupName, tokenResult, guiState.GuiState, trimTokenText(tokenResult, tokenResult.Text));
                                guiStatesByTitle[guiStateResultKey] = microEngineResult;
                            }
                            else
                            {
                                microEngineResult = guiStatesByTitle[guiStateResultKey];
                                // Only texts recorded as already being in base form overwrite the
                                // existing result's title.
                                if (textTitlesNeedingDotRemoval.Contains(tokenResult.Text))//because if a previous token result did not expect the trimming rule but this one did, then title comes out as one without the rule
                                {
                                    microEngineResult.Title = trimmedTitle;
                                }
                            }
                            // Uses the lowest token id of the token result's first text source,
                            // even while a later source is being handled.
                            var minTokenId = tokenResult.TextSources[0].GetLowestTokenId();
                            // On first sight only the id is recorded. Later token results with a
                            // smaller id overwrite the five reference fields. Example: ids 50,
                            // then 12, then 30 leave the fields from the result with id 12.
                            if (!minTokenIdsByTitle.ContainsKey(guiStateResultKey))
                            {
                                minTokenIdsByTitle[guiStateResultKey] = minTokenId;
                            }
                            else if (minTokenIdsByTitle[guiStateResultKey] > minTokenId)
                            {
                                minTokenIdsByTitle[guiStateResultKey] = minTokenId;
                                microEngineResult.ReferenceContainingPath = tokenResult.ReferenceContainingPath;
                                microEngineResult.CitationLookups = tokenResult.CitationLookups;
                                microEngineResult.Replacements = tokenResult.Replacements;
                                microEngineResult.TableOfAuthoritiesCategory = tokenResult.TableOfAuthoritiesCategory;
                                microEngineResult.TaCodeShortForm = tokenResult.TaCodeShortForm;
                            }
                            microEngineResult.Sources.Add(microEnginePhrase);
                        }
                    }
                }
            }
            // Sources were added in title-length order, so each result's Sources are re-sorted by
            // document position before output.
            foreach (var microEngineResult in guiStatesByTitle.Values)
            {
                microEngineResult.Sources.Sort(Comparisons.GetCompareMicroenginePhrasePositionAsc());
            }

            response.Lists.AddRange(guiStatesByTitle.Values);
        }

        /// <summary>
        /// Groups by a standardized text key built per text source, so different surface forms that
        /// share a key merge into one result. One token result's sources can end up in different
        /// results. The title starts as null and is recomputed after each added phrase from the
        /// most common form among the phrases gathered for that key.
        /// </summary>
        private static void PopulateResultTextGroupingByMostPopularForm(SoftResponse response, IEnumerable<ITokenResult> tokenResults, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories) // for the most part copied from PopulateResultTextGrouping, but doesn't overload TokenResult and TokenResultPhrase with extra variables
        {
            var guiStatesByTitle = new Dictionary<string, MicroEngineResult>();
            // Keeps the raw text sources per result key, and MostPopularText chooses the displayed
            // title from them.
            var magnetPhrasesAtResultBin = new Dictionary<string, List<ITokenResultPhrase>>();
            var minTokenIdsByTitle = new Dictionary<string, int>();
            // Unlike text grouping, the token results are not sorted first, so they are processed
            // in the set's order.
            foreach (var tokenResult in tokenResults)
            {
                if (tokenResult != null && tokenResult.TextSources != null && tokenResult.TextSources.Count != 0)
                {
                    if (tokenResult.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        foreach (var textSource in tokenResult.TextSources)
                        {
                            foreach (var token in textSource.Tokens)
                            {
                                token.RemoveCategories(tokenCategories);
                            }
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(tokenResult.GroupNameId) || !MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(tokenResult.GroupNameId))//in case a rule changes the group name for a token result
                    {
                        if (!string.IsNullOrEmpty(groupNameId))
                        {
                            tokenResult.GroupNameId = groupNameId;
                        }
                    }
                    foreach (var textSource in tokenResult.TextSources)
                    {
                        var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                        microEnginePhrase.Type = tokenResult.Type;
                        if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                        {
                            var sequentialTokenPlus = textSource.Tokens[0] as ISequentialTokenPlus;
                            var guiState = MicroEngineResultPlus.GetGuiStateParent(sequentialTokenPlus, string.IsNullOrEmpty(groupName) ? tokenResult.GroupName : groupName, microEngineType, response.GroupsByLocalizedGroupName, (response.Documents.Count > 1));//gets gui state depending on the specific score calculations

                            var standardizedText = NaturalWordHelper.GetStandardizedTextKey(textSource, null);
                            // The key uses 0 in place of a token id, so every occurrence with the
                            // same standardized text and gui state merges.
                            var guiStateResultKey = MicroEngineResultPlus.GetMicroEngineResultSorterKey(tokenResult, standardizedText, guiState.GuiState, 0);
                            MicroEngineResult microEngineResult;
                            if (!guiStatesByTitle.ContainsKey(guiStateResultKey))
                            {
                                microEngineResult = MicroEngineResultPlus.GetMicroEngineResult(microEngineType, groupName, tokenResult, guiState.GuiState, null);
                                guiStatesByTitle[guiStateResultKey] = microEngineResult;
                            }
                            else
                            {
                                microEngineResult = guiStatesByTitle[guiStateResultKey];
                            }
                            if (!magnetPhrasesAtResultBin.ContainsKey(guiStateResultKey))
                            {
                                magnetPhrasesAtResultBin[guiStateResultKey] = new List<ITokenResultPhrase> { textSource };
                            }
                            else
                            {
                                magnetPhrasesAtResultBin[guiStateResultKey].Add(textSource);
                            }
                            var minTokenId = tokenResult.TextSources[0].GetLowestTokenId();
                            if (!minTokenIdsByTitle.ContainsKey(guiStateResultKey))
                            {
                                minTokenIdsByTitle[guiStateResultKey] = minTokenId;
                            }
                            else if (minTokenIdsByTitle[guiStateResultKey] > minTokenId)
                            {
                                minTokenIdsByTitle[guiStateResultKey] = minTokenId;
                                microEngineResult.ReferenceContainingPath = tokenResult.ReferenceContainingPath;
                                microEngineResult.CitationLookups = tokenResult.CitationLookups;
                                microEngineResult.Replacements = tokenResult.Replacements;
                                microEngineResult.TableOfAuthoritiesCategory = tokenResult.TableOfAuthoritiesCategory;
                                microEngineResult.TaCodeShortForm = tokenResult.TaCodeShortForm;
                            }
                            microEngineResult.Sources.Add(microEnginePhrase);
                            // The title is recomputed after every addition, so the final title
                            // reflects all phrases gathered for the key. When MostPopularText
                            // returns null, the previous title stays.
                            ITokenResultPhrase mfPhrase = TokenHelper.MostPopularText(magnetPhrasesAtResultBin[guiStateResultKey]);
                            if (mfPhrase != null) { microEngineResult.Title = TokenHelper.GetCombinedText(mfPhrase.Tokens, " ", null, null, true, true, null, false); }
                        }
                    }
                }
            }
            foreach (var microEngineResult in guiStatesByTitle.Values)
            {
                // Phrases were added in input order, so they are sorted by position before output.
                microEngineResult.Sources.Sort(Comparisons.GetCompareMicroenginePhrasePositionAsc());
            }

            response.Lists.AddRange(guiStatesByTitle.Values);
        }

        /// <summary>
        /// Builds one anchor result per occurrence: the key includes the first token id, so equal
        /// texts at different positions stay apart. Only the token result's first text source
        /// becomes the anchor phrase. Children whose gui state differs from the anchor's come back
        /// as separate results and go into Lists at once. Anchors are added only after the loop.
        /// </summary>
        private static void PopulateResultInstanceGuiStateGrouping(SoftResponse response, IEnumerable<ITokenResult> tokenResults, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories, bool enforceChildren = true)
        {
            var guiStatesByTitle = new Dictionary<string, MicroEngineResultPlus>();
            foreach (var tokenResult in tokenResults)
            {
                if (tokenResult != null && tokenResult.TextSources != null && tokenResult.TextSources.Count != 0)
                {
                    if (tokenResult.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        // Removes each suppression category from the tokens one by one, the same
                        // effect as RemoveCategories in the text paths.
                        foreach (var source in tokenResult.TextSources)
                        {
                            foreach (var token in source.Tokens)
                            {
                                foreach (var cat in tokenCategories)
                                {
                                    if (token.HasCategory(cat))
                                    {
                                        token.Categories.Remove(cat);
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(tokenResult.GroupNameId) || !MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(tokenResult.GroupNameId))//in case a rule changes the group name for a token result
                    {
                        if (!string.IsNullOrEmpty(groupNameId))
                        {
                            tokenResult.GroupNameId = groupNameId;
                        }
                    }
                    // Any text sources after the first are ignored in this grouping.
                    var textSource = tokenResult.TextSources[0];
                    if (textSource.Tokens != null && textSource.Tokens.Count != 0)
                    {
                        var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                        microEnginePhrase.Type = tokenResult.Type;
                        if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                        {
                            var guiState = MicroEngineResultPlus.GetGuiStateParent(textSource.Tokens[0] as ISequentialTokenPlus, string.IsNullOrEmpty(groupName) ? tokenResult.GroupName : groupName, microEngineType, response.GroupsByLocalizedGroupName, (response.Documents.Count > 1));//gets gui state depending on the specific score calculations
                            
                            // Two token results with the same text, first token id and gui state
                            // share one anchor. The second one's phrase is not added, but its
                            // children are still merged into that anchor.
                            string guiStateResultKey = MicroEngineResultPlus.GetMicroEngineResultSorterKey(tokenResult, tokenResult.Text, guiState.GuiState, microEnginePhrase.TokenIds[0].Id);
                            if (!guiStatesByTitle.ContainsKey(guiStateResultKey))
                            {
                                MicroEngineResultPlus microEngineResult = MicroEngineResultPlus.GetMicroEngineResult(microEngineType, groupName, tokenResult, guiState.GuiState, null);
                                microEnginePhrase.Anchor = true;
                                microEngineResult.Sources.Add(microEnginePhrase);
                                guiStatesByTitle[guiStateResultKey] = microEngineResult;
                            }
                            if (tokenResult.Children != null)//populate children
                            {
                                // The lookup goes through the dictionary so that children merge
                                // into whichever result holds this key, whether or not it was
                                // created just above.
                                var children = PopulateInstances(guiStatesByTitle[guiStateResultKey], guiState, tokenResult, tokenResult.Children);
                                if (children != null)
                                {
                                    response.Lists.AddRange(children);
                                }
                            }
                        }
                    }
                }
            }
            
            foreach (var result in guiStatesByTitle.Values)
            {
                // With enforceChildren, an anchor with nothing attached (one source) is dropped.
                // InstanceChildrenNotNecessary passes false, so lone anchors are kept.
                if(!enforceChildren || result.Sources.Count > 1)
                {
                    response.Lists.Add(result);
                }                
            }
        }

        /// <summary>
        /// Adds one result tree to Lists per top-level token result. A top-level result whose first
        /// source has no tokens contributes nothing itself, and its direct children are promoted to
        /// top level instead. Children of that kind of result are handled one level deep only.
        /// </summary>
        private static void PopulateResultHierarchy(SoftResponse response, IEnumerable<ITokenResult> tokenResults, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories)
        {
            foreach (var tokenResult in tokenResults)
            {
                if (tokenResult != null)
                {
                    // Only the first text source is checked here. Later sources are handled by the
                    // overload below.
                    if (tokenResult.TextSources == null || tokenResult.TextSources.Count == 0 || tokenResult.TextSources[0].Tokens == null || tokenResult.TextSources[0].Tokens.Count == 0)
                    {
                        if(tokenResult.Children != null && tokenResult.Children.Count != 0)
                        {
                            foreach (var child in tokenResult.Children)
                            {
                                var microEngineResult = PopulateResultHierarchy(child, microEngineType, groupNameId, groupName, tokenCategories);
                                if (microEngineResult != null)
                                {
                                    response.Lists.Add(microEngineResult);
                                }
                            }
                        }
                        continue;
                    }
                    var microEngineResult2 = PopulateResultHierarchy(tokenResult, microEngineType, groupNameId, groupName, tokenCategories);
                    if (microEngineResult2 != null)
                    {
                        response.Lists.Add(microEngineResult2);
                    }
                }
            }
        }
        /// <summary>
        /// Builds one result, with gui state None, from all sources of a node that yield token ids,
        /// then recurses into its children. A node that yields no phrase returns null and its whole
        /// subtree is dropped. Example: root with a phrase, child without one, grandchild with one
        /// gives a root result with no children. ExpressionLevel and tokenCategories are not
        /// consulted here.
        /// </summary>
        private static MicroEngineResult PopulateResultHierarchy(ITokenResult tokenResult, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories)
        {
            MicroEngineResult microEngineResult = null;
            if (tokenResult != null && tokenResult.TextSources != null && tokenResult.TextSources.Count > 0)
            {
                if (string.IsNullOrEmpty(tokenResult.GroupNameId) || !MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(tokenResult.GroupNameId))//in case a rule changes the group name for a token result
                {
                    if (!string.IsNullOrEmpty(groupNameId))
                    {
                        tokenResult.GroupNameId = groupNameId;
                    }
                }
                foreach (var textSource in tokenResult.TextSources)
                {
                    if (textSource.Tokens != null && textSource.Tokens.Count != 0)
                    {
                        var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                        microEnginePhrase.Type = tokenResult.Type;
                        if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count > 0)
                        {
                            if (microEngineResult == null) 
                            {
                                // Created lazily on the first usable phrase, so a node with no
                                // usable source stays null.
                                microEngineResult = MicroEngineResultPlus.GetMicroEngineResult(microEngineType, groupName, tokenResult, EGuiState.None, null);
                            }
                            microEngineResult.Sources.Add(microEnginePhrase);
                        }
                    }
                }
            }

            if (microEngineResult != null && tokenResult.Children != null)
            {
                foreach (var child in tokenResult.Children)
                {
                    var childMicroEngineResult = PopulateResultHierarchy(child, microEngineType, groupNameId, groupName, tokenCategories);
                    if(childMicroEngineResult != null)
                    {
                        // Children stays null on results whose child nodes all returned null.
                        if(microEngineResult.Children == null)
                        {
                            microEngineResult.Children = new List<MicroEngineResult>();
                        }
                        microEngineResult.Children.Add(childMicroEngineResult);
                    }
                }
                
            }
            return microEngineResult;
        }

        /// <summary>
        /// Works like the instance grouping, with two differences. The gui state is computed with
        /// the token result's text as an extra argument. Every qualifying child phrase is added to
        /// the anchor itself, so no separate per-state results are created.
        /// </summary>
        private static void PopulateResultInstanceGuiStateGroupingParentGuiState(SoftResponse response, IEnumerable<ITokenResult> tokenResults, string microEngineType, string groupNameId, string groupName, List<string> tokenCategories, bool enforceChildren = true)
        {
            var guiStatesByTitle = new Dictionary<string, MicroEngineResultPlus>();
            foreach (var tokenResult in tokenResults)
            {
                if (tokenResult != null && tokenResult.TextSources != null && tokenResult.TextSources.Count != 0)
                {
                    if (tokenResult.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        foreach (var source in tokenResult.TextSources)
                        {
                            foreach (var token in source.Tokens)
                            {
                                foreach (var cat in tokenCategories)
                                {
                                    if (token.HasCategory(cat))
                                    {
                                        token.Categories.Remove(cat);
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(tokenResult.GroupNameId) || !MicroEngineGroupNames.GroupsByGroupNameId.ContainsKey(tokenResult.GroupNameId))//in case a rule changes the group name for a token result
                    {
                        if (!string.IsNullOrEmpty(groupNameId))
                        {
                            tokenResult.GroupNameId = groupNameId;
                        }
                    }
                    var textSource = tokenResult.TextSources[0];
                    if (textSource.Tokens != null && textSource.Tokens.Count != 0)
                    {
                        var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                        microEnginePhrase.Type = tokenResult.Type;
                        if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                        {
                            // This GetGuiStateParent overload also takes tokenResult.Text, which
                            // the other instance path does not pass.
                            var guiState = MicroEngineResultPlus.GetGuiStateParent(textSource.Tokens[0] as ISequentialTokenPlus, string.IsNullOrEmpty(groupName) ? tokenResult.GroupName : groupName, microEngineType, response.GroupsByLocalizedGroupName, tokenResult.Text, (response.Documents.Count > 1));//gets gui state depending on the specific score calculations

                            string guiStateResultKey = MicroEngineResultPlus.GetMicroEngineResultSorterKey(tokenResult, tokenResult.Text, guiState.GuiState, microEnginePhrase.TokenIds[0].Id);
                            if (!guiStatesByTitle.ContainsKey(guiStateResultKey))
                            {
                                MicroEngineResultPlus microEngineResult = MicroEngineResultPlus.GetMicroEngineResult(microEngineType, groupName, tokenResult, guiState.GuiState, null);
                                microEnginePhrase.Anchor = true;
                                microEngineResult.Sources.Add(microEnginePhrase);
                                guiStatesByTitle[guiStateResultKey] = microEngineResult;
                            }
                            if (tokenResult.Children != null)//populate children
                            {
                                // PopulateInstancesGuiFromParent only ever returns an empty list,
                                // so the AddRange below adds nothing in practice.
                                var children = PopulateInstancesGuiFromParent(guiStatesByTitle[guiStateResultKey], guiState, tokenResult, tokenResult.Children);
                                if (children != null)
                                {
                                    response.Lists.AddRange(children);
                                }
                            }
                        }
                    }
                }
            }

            // Same filter as the instance grouping: with enforceChildren false every anchor is
            // kept, otherwise only anchors that gained a phrase.
            foreach (var result in guiStatesByTitle.Values)
            {
                if (!enforceChildren || result.Sources.Count > 1)
                {
                    response.Lists.Add(result);
                }
            }
        }

        /// <summary>
        /// Sorts the children in place by position and skips those below the expression threshold,
        /// without stripping their categories. It records on the anchor the first non-empty
        /// ReferenceContainingPath among the children. Example: anchor in state A and children in
        /// A, B, B give the anchor 2 sources, plus one new B result holding the anchor phrase and
        /// both B phrases.
        /// </summary>
        private static List<MicroEngineResultPlus> PopulateInstances(MicroEngineResultPlus microEngineResult, GuiStateForInstances parentGuiState, ITokenResult tokenResultParent, List<ITokenResult> tokenResultsChildren)
        {
            //uses one microEngineResult from the parent guiState to populate all the instances by token. still has the guiState, but same values change the title and display text to highlight
            var children = new Dictionary<EGuiState, MicroEngineResultPlus> { { parentGuiState.GuiState, microEngineResult } };
            if (tokenResultsChildren != null)
            {
                tokenResultsChildren.Sort(Comparisons.GetCompareITokenResultPositionAsc());
                foreach (var tokenResultchild in tokenResultsChildren)
                {
                    if (tokenResultchild.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(microEngineResult.ReferenceContainingPathFirstChild) && !string.IsNullOrEmpty(tokenResultchild.ReferenceContainingPath))
                    {
                        microEngineResult.ReferenceContainingPathFirstChild = tokenResultchild.ReferenceContainingPath;
                    }
                    foreach (var textSource in tokenResultchild.TextSources)
                    {
                        if (textSource.Tokens != null && textSource.Tokens.Count != 0)
                        {
                            var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                            microEnginePhrase.Type = tokenResultchild.Type;
                            if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                            {
                                // The child's gui state is derived relative to the parent's. A
                                // child in the parent's state adds its phrase straight to the
                                // anchor through the seeded dictionary entry.
                                var guiState = MicroEngineResultPlus.GetGuiStateChild(textSource.Tokens[0] as ISequentialTokenPlus, parentGuiState);//if next line references e.g. firm brief, it will pull up its guiState
                                if (!children.ContainsKey(guiState))
                                {
                                    children[guiState] = MicroEngineResultPlus.GetMicroEngineResult(((MicroEngineResult)microEngineResult).EngineName, ((MicroEngineResult)microEngineResult).GroupName, tokenResultParent, guiState, null);
                                    // The anchor phrase object itself is added as the first
                                    // source, so the anchor result and the per-state result share
                                    // it.
                                    children[guiState].Sources.Add(microEngineResult.Sources[0]);//copy parent instance to child
                                }
                                children[guiState].Sources.Add(microEnginePhrase);
                            }
                        }
                    }
                }
            }
            // Removing the parent entry stops the caller from adding the anchor twice, because it
            // adds anchors separately after its loop.
            children.Remove(parentGuiState.GuiState);//the parent instance is already in the microEngineResult
            return children.Values.ToList();
        }

        /// <summary>
        /// Same child walk as PopulateInstances, but every qualifying phrase goes into the anchor.
        /// The dictionary never holds any key other than the parent's, so the returned list is
        /// always empty.
        /// </summary>
        private static List<MicroEngineResultPlus> PopulateInstancesGuiFromParent(MicroEngineResultPlus microEngineResult, GuiStateForInstances parentGuiState, ITokenResult tokenResultParent, List<ITokenResult> tokenResultsChildren)
        {
            //apply to the same gui the highlights from the children
            var children = new Dictionary<EGuiState, MicroEngineResultPlus> { { parentGuiState.GuiState, microEngineResult } };
            if (tokenResultsChildren != null)
            {
                tokenResultsChildren.Sort(Comparisons.GetCompareITokenResultPositionAsc());
                foreach (var tokenResultchild in tokenResultsChildren)
                {
                    if (tokenResultchild.ExpressionLevel < Symenex.NaturalLanguageProcessor.MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(microEngineResult.ReferenceContainingPathFirstChild) && !string.IsNullOrEmpty(tokenResultchild.ReferenceContainingPath))
                    {
                        microEngineResult.ReferenceContainingPathFirstChild = tokenResultchild.ReferenceContainingPath;
                    }
                    foreach (var textSource in tokenResultchild.TextSources)
                    {
                        if (textSource.Tokens != null && textSource.Tokens.Count != 0)
                        {
                            var microEnginePhrase = MicroEngineResultPlus.GetMicroEnginePhrase(textSource);
                            if (microEnginePhrase.TokenIds != null && microEnginePhrase.TokenIds.Count != 0)
                            {
                                microEnginePhrase.Type = tokenResultchild.Type;
                                ((MicroEngineResult)children[parentGuiState.GuiState]).Sources.Add(microEnginePhrase);
                            }
                        }
                    }
                }
            }
            children.Remove(parentGuiState.GuiState);
            return children.Values.ToList();
        }

        /// <summary>
        /// Passes the same options to each non-null document. Nothing happens when Documents is
        /// null.
        /// </summary>
        public static void ReduceTokenContentForSerialization(this SoftResponse response, bool gentle = false, HashSet<string> nullifyCategoriesUnlessContains = null, bool forWeb = false)
        {
            if (response.Documents == null) { return; }
            foreach (var document in response.Documents)
            {
                if (document != null)
                {
                    document.ReduceTokenContentForSerialization(gentle, nullifyCategoriesUnlessContains, forWeb);
                }
            }
        }

        /// <summary>
        /// Runs InsertGuiTableEmptyCellsTokens on each non-null document, and does nothing when
        /// Documents is null.
        /// </summary>
        public static void AddTableEmptyCellsTokens(this SoftResponse response)
        {
            if (response.Documents == null) { return; }
            foreach (var document in response.Documents)
            {
                if (document != null)
                {
                    document.InsertGuiTableEmptyCellsTokens();
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order. First, document 0 risk counts are summed into the tiles.
        /// Next, document 0 risk results are appended to Lists and Groups is filled if missing.
        /// Then duplicate groups are removed, and finally the client-version rules are applied.
        /// Issues is emptied last. productKey and clientVersion are only used by the version step.
        /// </summary>
        public static void UpdateRiskData(this SoftResponse response, string productKey, string clientVersion )
        {
            UpdateRiskData(response.Tiles, response.ResponseRisk, 0);
            AppendRiskData(response, 0);
            UppdateGroupData(response, response.LocalizedGroupNames);
            RemoveGroupDuplicatesInEachTile(response, response.Tiles);
            ApplyVersionedTileLogic(response, response.Tiles, productKey, clientVersion);
            if (response.Issues != null) { response.Issues.Clear(); }
        }

        /// <summary>
        /// Returns early when tiles is null or the version or product key is empty. All removal and
        /// renaming acts on response.Tiles; the tiles argument is only checked for null.
        /// </summary>
        private static void ApplyVersionedTileLogic(this SoftResponse response, List<MicroEngineTile> tiles, string productKey, string clientVersion)
        {
            if (tiles == null || string.IsNullOrEmpty(clientVersion) || string.IsNullOrEmpty(productKey)) {
                return;
            }
            Version versionObject;
            // An unparsable version skips tile removal, but the title rewrite below still runs
            // with the raw string.
            if (Version.TryParse(clientVersion, out versionObject)) {
                int versionMajor = versionObject.Major;
                // Example: product "CC..." with version "4.2.1" has major 4, so tiles not visible
                // on the dashboard are removed. Version "5.0" keeps them.
                if (productKey.StartsWith("CC") && versionMajor < 5) {
                  for (int i = response.Tiles.Count - 1; i >= 0; i--) {
                    if (!response.Tiles[i].VisibleOnDashboard) {
                      response.Tiles.RemoveAt(i);
                    }
                  }
                }
              }
            // The backward loop removes nothing; each tile is only rewritten in place, so the
            // order does not matter.
            for (int i = response.Tiles.Count - 1; i >= 0; i--)
            {
                MicroEngineTile tile = response.Tiles[i];
                tile.Title = VersionedString(clientVersion, tile.Title, response.TileNameVersions);
                tile.Title2 = VersionedString(clientVersion, tile.Title2, response.TileName2Versions);
                tile.Tooltip = VersionedString(clientVersion, tile.Tooltip, response.TooltipVersions);
                if (tile.Groups != null)
                {
                    foreach (var group in tile.Groups)
                    {
                        // Report group names are rewritten with the same TileNameVersions table as
                        // tile titles.
                        group.ReportGroup = VersionedString(clientVersion, group.ReportGroup, response.TileNameVersions);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the replacement for oldValue from the highest version key that is a string
        /// prefix of clientVersion and has a mapping for that value. Otherwise it returns oldValue
        /// unchanged. Example: keys "3" and "3.1" with client "3.1.4" try "3.1" first and then "3".
        /// Client "3.2" only matches "3". Because this is a plain prefix test, key "3.1" also
        /// matches "3.10". A null oldValue is always returned as null.
        /// </summary>
        private static string VersionedString(string clientVersion, string oldValue, Dictionary<string, Dictionary<string, string>> newValuesByVersionDictionary)
        {
            var newValuesByVersions = newValuesByVersionDictionary.Keys.ToList();
            newValuesByVersions.Sort();
            newValuesByVersions.Reverse();//rule applies from largest to smallest, in case we need to go more derecated than 3.1
            foreach (var versionKey in newValuesByVersions)
            {
                string newValue;
                if (oldValue != null && clientVersion.StartsWith(versionKey) && newValuesByVersionDictionary[versionKey].TryGetValue(oldValue, out newValue))
                {
                    return newValue;
                }
            }
            return oldValue;
        }

        /// <summary>
        /// Removes repeated GroupName and EngineName pairs within each tile, scanning from the end.
        /// The last occurrence survives. Example: [A/e1, B/e1, A/e1] becomes [B/e1, A/e1].
        /// Duplicates across different tiles are left alone.
        /// </summary>
        private static void RemoveGroupDuplicatesInEachTile(this SoftResponse response, List<MicroEngineTile> tiles)
        {
            foreach (var tile in tiles)
            {
                if (tile.Groups == null) continue;
                HashSet<string> composites = new HashSet<string>();
                for (int i = tile.Groups.Count - 1; i >= 0; i--)
                {
                    MicroEngineGroup group = tile.Groups[i];
                    StringBuilder sb = new StringBuilder();
                    sb.Append(group.GroupName);
                    sb.Append('|');
                    sb.Append(group.EngineName);
                    if (composites.Contains(sb.ToString()))
                    {
                        tile.Groups.RemoveAt(i);
                    }
                    else
                    {
                        composites.Add(sb.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Fills Groups only when it is null, so an existing Groups list is never changed. With
        /// localized strings, each entry comes from GetCopy and is renamed when its GroupNameId has
        /// a localized name. Without them, the list holds the GroupsByGroupId values themselves.
        /// </summary>
        private static void UppdateGroupData(SoftResponse softResponse, Dictionary<string, string> localizedGroupNameStrings)
        {
            if (softResponse.Groups == null)
            {
                if (localizedGroupNameStrings != null)
                {
                    softResponse.Groups = new List<MicroEngineGroupName>(MicroEngineGroupNames.GroupsByGroupId.Values.Select(x => x.GetCopy()));
                    for (int i = 0; i < softResponse.Groups.Count; i++)
                    {
                        string localizedName;
                        if (localizedGroupNameStrings.TryGetValue(softResponse.Groups[i].GroupNameId, out localizedName))
                        {
                            softResponse.Groups[i].GroupName = localizedName;
                        }
                    }
                }
                else
                {
                    softResponse.Groups = new List<MicroEngineGroupName>(MicroEngineGroupNames.GroupsByGroupId.Values);
                }
            }
        }

        /// <summary>
        /// Appends the stored risk results of one document to Lists when they exist and Lists is
        /// not null. It needs ResponseRisk to be non-null, which it does not check.
        /// </summary>
        private static void AppendRiskData(SoftResponse softResponse, int documentId)
        {
            if (softResponse.ResponseRisk.RiskDataByDocumentId.ContainsKey(documentId) && softResponse.ResponseRisk.RiskDataByDocumentId[documentId] != null && softResponse.Lists != null)
                softResponse.Lists.AddRange(softResponse.ResponseRisk.RiskDataByDocumentId[documentId]);
        }

        /// <summary>
        /// Adds each matching RiskContainer's counts onto the tile's own Risk counts, looked up by
        /// document id, tile title, engine name and group name. The composite set makes each
        /// combination count once per call. Example: two tiles titled "Risk" that both list group G
        /// of engine e get the counts added only to the first of them.
        /// </summary>
        private static void UpdateRiskData(List<MicroEngineTile> tiles, ResponseRisk responseRisk, int documentId)
        {
            if (tiles == null || responseRisk == null) return;
            HashSet<string> composites = new HashSet<string>();
            foreach (var tile in tiles)
            {
                if (tile.Groups != null)
                {
                    foreach (var group in tile.Groups)
                    {
                        // Groups with a null engine name are skipped before any lookup.
                        if (group.EngineName != null)
                        {
                            string composite = String.Format("{0}|{1}|{2}|{3}", documentId, tile.Title, group.EngineName, group.GroupName);
                            if (!composites.Contains(composite))
                            {
                                composites.Add(composite);
                                // All four dictionary levels are tested in turn, so a missing
                                // level skips the group instead of throwing.
                                if (responseRisk.RiskByDocumentTileMicroEngineAndGroup.ContainsKey(documentId) && responseRisk.RiskByDocumentTileMicroEngineAndGroup[documentId].ContainsKey(tile.Title) && responseRisk.RiskByDocumentTileMicroEngineAndGroup[documentId][tile.Title].ContainsKey(group.EngineName) && responseRisk.RiskByDocumentTileMicroEngineAndGroup[documentId][tile.Title][group.EngineName].ContainsKey(group.GroupName))
                                {

                                    RiskContainer riskContainer = responseRisk.RiskByDocumentTileMicroEngineAndGroup[documentId][tile.Title][group.EngineName][group.GroupName];
                                    foreach (var severityDataPair in riskContainer.RiskTypeCount)
                                    {
                                        tile.Risk.RiskTypeCount[severityDataPair.Key] += severityDataPair.Value;
                                    }
                                    foreach (var guiStateDataPair in riskContainer.GuiStateTypeCount)
                                    {
                                        tile.Risk.GuiStateTypeCount[guiStateDataPair.Key] += guiStateDataPair.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cuts each document's token list down to the tokens that appear in Results, keeping their
        /// original order. Results is rebuilt first when it is null, and nothing changes if it is
        /// still null after that.
        /// </summary>
        public static void ReduceTokenContentToMatchTheResults(this SoftResponse response)
        {
            if (response.Documents == null) { return; }
            if (response.Results == null)
            {
                response.RebuildResults();
            }
            if (response.Results != null)
            {
                foreach (var document in response.Documents)
                {
                    var allTokens = document.Tokens;
                    if (allTokens != null)
                    {
                        // The original count is stored before the list is replaced, so consumers
                        // can still see how many tokens the document had.
                        document.AllTokensCount = allTokens.Count;
                        List<SequentialTokenPlus> newTokenlist = new List<SequentialTokenPlus>(allTokens.Count);
                        foreach (var token in allTokens)
                        {
                            if (response.Results.Contains(token))
                            {
                                newTokenlist.Add(token);
                            }
                        }
                        document.Tokens = newTokenlist;
                    }
                }
            }
        }
    }
}
