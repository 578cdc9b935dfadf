/*
 * Finds defined terms in a tokenized document and returns them together with the definition tables
 * and definition sections they belong to. ProcessTokens drives the work: it tags hyphen-joined
 * capitalization and trigger tokens, collects the starting tokens for the matcher tree, and pulls
 * definitions out of qualifying tables. It then runs Process to match paragraph definitions and
 * narrows those matches with the comma, 'this', colon-format and formatting-only filters, before
 * grouping them into sections and splitting off the wrong-capitalization results. Much of the
 * shared state lives on the tokens themselves: categories such as TermDefinition,
 * TermDefinitionALike, TermDefinitionIgnore and TermDefinitionDescription are added and removed as
 * side effects and read back by later steps, so the order of steps in ProcessTokens matters. The
 * Triggers tree is built once per instance under a static lock, and also under a named mutex when
 * one already exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Extensions;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    /// <summary>
    /// The only instance state is the cached Triggers tree and the preposition set; every other
    /// member is static or reads just those two fields.
    /// </summary>
    public class TermsDefinitionsMatcher
    {
        /// <summary>
        /// Bundle returned by ProcessTokens; all of its lists are filled in one object initializer
        /// at the end of that method.
        /// </summary>
        internal class DefinitionMatcherResult
        {
            /// <summary>
            /// Paragraph and table definitions whose group is not the wrong-capitalization group,
            /// after RemoveSimilarDefinitions has pruned near-duplicates within a sentence.
            /// </summary>
            public List<TokenResult> TermDefinitions { get; set; }
            /// <summary>
            /// Paragraph and table definitions in the wrong-capitalization group. They land here
            /// either because their capitalization failed in Process or because
            /// GetDifferentCapitalizations found them in a minority within a table.
            /// </summary>
            public List<TokenResult> TermDefinitionsInconsistentCapitalization { get; set; }
            /// <summary>
            /// Groups from the second MarkDefinitionSections call: runs of at least four paragraph
            /// definitions whose first tokens lie on at least four distinct lines.
            /// </summary>
            public List<DefinitionGroup> Sections { get; set; }
            /// <summary>
            /// One group per table accepted in the labeled pass of SelectDefinitionsTables.
            /// </summary>
            public List<DefinitionGroup> Tables { get; set; }
            /// <summary>
            /// One group per table accepted in the unlabeled, bold-driven pass; tables already
            /// taken by the labeled pass are excluded through the shared table id set.
            /// </summary>
            public List<DefinitionGroup> TablesWithNoLabel { get; set; }
            /// <summary>
            /// One entry per TermDefinitions item that came from Process. Table-derived items have
            /// no Definition object and are absent, so this list can be shorter than
            /// TermDefinitions.
            /// </summary>
            public List<DefinitionExtended> TermDefinitionsExtended { get; set; }
        }

        /// <summary>
        /// Compared ignoring case wherever used, so 'And' and 'OR' also count as links and
        /// separators.
        /// </summary>
        private const string AND = "and";
        private const string OR = "or";

        /// <summary>
        /// A token carrying either category ends a leftward wing scan, so an earlier definition is
        /// not taken into a new wing.
        /// </summary>
        private static readonly List<string> TermCategories = new List<string>(new string[] {"TermDefinition", "TermDefinitionALike" });
        /// <summary>
        /// Texts that may sit between two listed terms. The wing searches look for one of these
        /// just left of a found term before scanning further left.
        /// </summary>
        private static readonly HashSet<string> TermSequenceLink = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            AND, OR, Characters.Coma.ToString()
        };
        /// <summary>
        /// Category set handed to PopulateTokensToProcess for each delimiter text of the matcher
        /// tree.
        /// </summary>
        private static readonly HashSet<string> DelimiterCategories = new HashSet<string>(new[] {"TermDefinitionDelimiter"});
        /// <summary>
        /// When the categories shared across a formatting-only definition's tokens include one of
        /// these, CleanFalsePositivesInTermDefinitionsSolelyBasedOnFormat drops the definition.
        /// </summary>
        private static readonly string[] SpecificCategoriesToCheck = new[]
        {
            "Address", "UsAddress", "CaAddress", "NzAddress", "UkAddress", "AusAddress", "CompanyName", "Date", "PersonsName", "Currency", "Negotiable",
            "Email", "WorldLocation", "BusinessTitle", "WorldLocationPart", "BusinessTitlePart"
        };
        /// <summary>
        /// Null until the first Triggers read; afterwards returned as is.
        /// </summary>
        private TextTreeNode _triggers;
        /// <summary>
        /// Shared localized preposition set. It seeds Triggers and is consulted when trimming
        /// leading words and when testing matches in the 'this' logic.
        /// </summary>
        private readonly HashSet<string> _prepositions = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.Prepositions, null, true);

        /// <summary>
        /// Builds the trigger tree on first access by merging three word lists, each under its own
        /// definition map: prepositions, ignore triggers and comma ignore triggers. The last two
        /// are merged with the extra true flag. The result is cached in _triggers and returned on
        /// every later read.
        /// </summary>
        public TextTreeNode Triggers
        {
            get
            {
                // TryOpenExisting only opens a mutex that already exists. When none does,
                // profileMutex stays null and the null-conditional calls skip both the wait and
                // the release.
                Mutex.TryOpenExisting("CC Integration Test", out var profileMutex);
                try
                {
                    // Waits indefinitely to enter the code block.
                    try { profileMutex?.WaitOne(); } catch (AbandonedMutexException) { }

                    // The lock object is static, so building and reading the cache is serialized
                    // across every instance in the process, even though _triggers itself belongs
                    // to one instance.
                    lock (LockingObject)
                    {
                        // There is a single check under the lock: a second caller waits for the
                        // first build to finish and then returns the same tree.
                        if (_triggers != null)
                            return _triggers;

                        _triggers = new TextTreeNode();
                        var definitionMaps = new HashSet<string> { "Preposition" };
                        foreach (var preposition in _prepositions)
                        {
                            MatcherBase.MergeTriggers(_triggers, preposition, definitionMaps);
                        }

                        definitionMaps = new HashSet<string> { "TermDefinitionIgnoreTrigger" };
                        foreach (var trigger in MicroDictionaries.Shared.TermDefinitionIgnoreTriggers)
                        {
                            MatcherBase.MergeTriggers(_triggers, trigger, definitionMaps, true);
                        }
                    
                        definitionMaps = new HashSet<string> { "TermDefinitionIgnoreTriggerComma" };
                        foreach (var trigger in MicroDictionaries.Shared.TermDefinitionIgnoreTriggersComma)
                        {
                            MatcherBase.MergeTriggers(_triggers, trigger, definitionMaps, true);
                        }

                        return _triggers;
                    }
                }
                finally
                {
                    // Runs even when building the tree throws. An AbandonedMutexException from
                    // WaitOne still gives this thread ownership of the mutex, so releasing here
                    // remains valid after that exception was swallowed.
                    profileMutex?.ReleaseMutex();
                    profileMutex?.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds a fresh TermsDefinitionsSequenceMatchers for the given definition maps on every
        /// call; nothing is cached here.
        /// </summary>
        private static MatcherTreeNode GetRootMatcherTreeNode(HashSet<string> definitionMaps)
        {
            var sequenceMatchersContainer = new TermsDefinitionsSequenceMatchers(definitionMaps);
            return sequenceMatchersContainer.RootMatcherTreeNode;
        }

        /// <summary>
        /// Static, so it guards _triggers of all instances together.
        /// </summary>
        private static readonly object LockingObject = new object();

        /// <summary>
        /// Runs the whole detection in a fixed order. Tables are selected and tagged before Process
        /// runs, so ResetWordsIfAlreadyInDefinition can see their TermDefinition tags during
        /// matching. The first MarkDefinitionSections call precedes the comma, 'this' and colon
        /// filters because it changes the group ids those filters test. categoryId is passed by
        /// reference through to PopulateTokensToProcess.
        /// </summary>
        internal DefinitionMatcherResult ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText,
            Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, HashSet<string> definitionMaps, int docId, ref int categoryId)
        {
            //First mark hyphenated conditional categories
            MarkHyphenatedConditionalCategories(sortedTokensByText);

            //Step 0 - Preselection
            var preselectedTokensToProcess = new List<ISequentialTokenPlus>();
            // The collected tokens go into a list that is never read again, so this call matters
            // only for its effect on the tokens and on categoryId.
            TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, Triggers, new List<ISequentialTokenPlus>(), false, ref categoryId);

            //Step 1 - Selection
            var selectionMatcherTreeNode = GetRootMatcherTreeNode(definitionMaps);

            // Each delimiter text of the tree is run through PopulateTokensToProcess with
            // DelimiterCategories. subResult is thrown away, so only the effect on the tokens is
            // kept.
            foreach (var comparersText in selectionMatcherTreeNode.ComparersTexts.Values)
            {
                if (comparersText.Texts != null)
                {
                    foreach (string selectionDelimiter in comparersText.Texts)
                    {
                        var subResult = new List<ISequentialTokenPlus>();
                        TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, selectionDelimiter, DelimiterCategories, subResult);
                    }
                }
            }

            // Starting comparers supply the candidate start tokens: text comparers by token text,
            // category comparers by existing category. Both feed the same list, which can
            // therefore hold duplicates until the purge below.
            foreach (var selectionMatcherStartingComparers in selectionMatcherTreeNode.MatcherStartingComparers)
            {
                if (selectionMatcherStartingComparers.Texts != null)
                {
                    foreach (string startItem in selectionMatcherStartingComparers.Texts)
                    {
                        TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText, startItem, null, preselectedTokensToProcess);
                    }
                }

                if (selectionMatcherStartingComparers.Categories != null)
                {
                    foreach (string startItem in selectionMatcherStartingComparers.Categories)
                    {
                        TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, startItem, null, null, preselectedTokensToProcess);
                    }
                }
            }

            // Process walks this list in order and skips forward by token id after a match, so the
            // list has to be free of duplicates and sorted by position.
            TokenSequenceMatcherPlus.PurgeDuplicatesSortByPosition(preselectedTokensToProcess, SpecializedTokenCategories.ExcludedFromResults);

            //Step 2-3-4 - Validation-Filtering-PatternMatching
            HashSet<string> tableIdsHashSet = null;
            // Labeled tables come first. The id set starts null, is created by this call and flows
            // on, so a table accepted here is not examined again by the unlabeled pass.
            var definitionsTables = SelectDefinitionsTables(sortedTokensByCategory, true, ref tableIdsHashSet);
            // Tables accepted here join the same set; tables rejected by either pass are never
            // added to it.
            var definitionsNoLabelTables = SelectDefinitionsTables(sortedTokensByCategory, false, ref tableIdsHashSet);
            // Runs with no enforced categories and punctuation skipping on; line changes are
            // enforced through Process's default parameter.
            var termDefinitions = Process(preselectedTokensToProcess, selectionMatcherTreeNode, new Dictionary<string, List<string>>(), true);

            // Orders by the first token's line, then sentence, then word number.
            // MarkDefinitionSections and the 'this' logic both depend on this position order.
            termDefinitions.Sort(GetCompareDefinitionTokenResultPositionAsc());

            // The returned sections are discarded; what matters is that definitions in a
            // qualifying section move from the DelimiterDefinitionThe group to TableDefinitions.
            // The comma and 'this' logic act only on DelimiterDefinitionThe, and the colon logic
            // skips TableDefinitions, so section members are left untouched by those three
            // filters.
            MarkDefinitionSections(termDefinitions);

            //next patch
            ApplyingCommmaLogic(termDefinitions);
            // Adds TermDefinitionDescription to earlier mentions in the sentence that repeat a
            // definition's words; termDefinitions itself is not changed.
            ApplyingThisLogic(termDefinitions);
            // This call and the next remove entries from termDefinitions and take TermDefinition
            // off their tokens.
            ApplyColonWithFormatLogic(termDefinitions);
            CleanFalsePositivesInTermDefinitionsSolelyBasedOnFormat(termDefinitions);
            // Recomputed on the filtered list; these are the sections returned to the caller.
            var termDefinitionSections = MarkDefinitionSections(termDefinitions);

            // Entries whose Tokens list is null or empty are dropped here.
            var paragraphsTermsDefinitions = termDefinitions.Select(x => x.DefinitionTokenResult).Where(x => x.Tokens != null && x.Tokens.Count > 0).ToList();
            var tableDefinitions = new List<TokenResult>();
            // Table definitions are appended after the paragraph ones, so the lists below mix both
            // sources.
            foreach (var definitionsTable in definitionsTables)
                tableDefinitions.AddRange(definitionsTable.TermDefinitions);

            foreach (var table in definitionsNoLabelTables)
                tableDefinitions.AddRange(table.TermDefinitions);

            paragraphsTermsDefinitions.AddRange(tableDefinitions);

            // Marks every text source of every collected result as an anchor.
            foreach (TokenResult tokenResult in paragraphsTermsDefinitions)
            {
                for (int i = 0; i < tokenResult.TextSources.Count; i++)
                {
                    tokenResult.TextSources[i].Anchor = true;
                }
            }

            // Results of this group are the ones tagged TermDefinitionALike, either in Process or
            // by RethinkCapitalization for tables.
            string groupNameInconsistentCapitalization = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionWrongCapitalization].GroupNameId;

            // The two Where calls partition the list by group id, so every result lands in exactly
            // one of the two lists.
            var finalTermDefinitions = paragraphsTermsDefinitions.Where(x => x.GroupNameId != groupNameInconsistentCapitalization).ToList();
            var finalTermDefinitionsInconsistentCapitalization = paragraphsTermsDefinitions.Where(x => x.GroupNameId == groupNameInconsistentCapitalization).ToList();

            Shared.ResetAnchorIfNoInstances(finalTermDefinitionsInconsistentCapitalization);
            // Sorts finalTermDefinitions by position and removes near-duplicates within a
            // sentence; the wrong-capitalization list is not pruned.
            RemoveSimilarDefinitions(finalTermDefinitions);

            // Initializers run in order, so TermDefinitionsExtended is computed from the already
            // pruned finalTermDefinitions.
            return new DefinitionMatcherResult()
            {
                TermDefinitionsExtended = DetermineIfTermDefinitionsSolelyBasedOnFormat(termDefinitions, finalTermDefinitions, docId),
                TermDefinitions = finalTermDefinitions,
                TermDefinitionsInconsistentCapitalization = finalTermDefinitionsInconsistentCapitalization,
                Tables = definitionsTables,
                TablesWithNoLabel = definitionsNoLabelTables,
                Sections = termDefinitionSections
            };
        }

        /// <summary>
        /// Groups results by the story type and sentence number of their tail token, in position
        /// order, and hands each group of two or more to LocateSimilarDefinitions. A result whose
        /// tail token is not an ISequentialTokenPlus is skipped: it joins no group and stays in the
        /// list.
        /// </summary>
        private static void RemoveSimilarDefinitions(List<TokenResult> allDefinitions)
        {
            allDefinitions.Sort(Comparisons.GetCompareITokenResultPositionAsc());
            // Sentinel values so the first qualifying result opens a new group. The flush that
            // happens then sees an empty group and does nothing.
            var storyType = EStoryType.None;
            var sentenceNumber = -1;
            var paragraphDefinition = new List<TokenResult>();
            var similarDefinitions = new List<TokenResult>();

            for (int i = 0; i < allDefinitions.Count; i++)
            {
                var item = allDefinitions[i];
                if (!(item.TailToken is ISequentialTokenPlus sequentialToken))
                    continue;

                // A change of sentence or story closes the current group. Since the list is sorted
                // by position, results of one sentence are adjacent.
                if (sequentialToken.StoryType != storyType || sequentialToken.SentenceNumber != sentenceNumber)
                {
                    storyType = sequentialToken.StoryType;
                    sentenceNumber = sequentialToken.SentenceNumber;
                    if (paragraphDefinition.Count > 1)
                    {
                        similarDefinitions.AddRange(LocateSimilarDefinitions(paragraphDefinition));
                    }
                    paragraphDefinition.Clear();
                }
                paragraphDefinition.Add(item);
            }

            // Flushes the last group, which the loop itself never closes.
            if (paragraphDefinition.Count > 1)
            {
                similarDefinitions.AddRange(LocateSimilarDefinitions(paragraphDefinition));
            }

            //remove all similar definitions found
            foreach (var similarDefinition in similarDefinitions)
            {
                foreach (var tokenPhrase in similarDefinition.TextSources)
                {
                    foreach (var token in tokenPhrase.Tokens)
                    {
                        // TermDefinition is taken off the tokens of every text source, not just
                        // the first, before the result leaves the list.
                        token.RemoveCategories("TermDefinition");
                    }
                }
                allDefinitions.Remove(similarDefinition);
            }
        }

        /// <summary>
        /// Returns the results within one sentence that repeat an earlier kept result. Each result
        /// becomes one list of strings per token through PluralPossessiveHelper. A result is
        /// similar to a kept one when both have the same token count and, at every position, the
        /// two string lists share at least one value. Similar results are returned and not kept;
        /// the rest become references for later ones. Example: for two-token results A then B whose
        /// lists overlap at both positions, B is returned.
        /// </summary>
        private static IEnumerable<TokenResult> LocateSimilarDefinitions(List<TokenResult> paragraphsDefinitions)
        {
            var tokenResults = new List<TokenResult>();
            if (paragraphsDefinitions.Count > 1)
            {
                paragraphsDefinitions.Sort(Comparisons.GetCompareTokenResultTitleLengthDesc());
                // The list is sorted with the title-length comparison and then reversed; this
                // final order decides which of two similar results is seen first and therefore
                // survives.
                paragraphsDefinitions.Reverse();
                var categoriesList = new List<List<List<string>>>();
                for (int i = 0; i < paragraphsDefinitions.Count; i++)
                {
                    var paragraph = paragraphsDefinitions[i];
                    var tokensCategories = new List<List<string>>();
                    foreach (var token in paragraph.Tokens)
                    {
                        tokensCategories.Add(new PluralPossessiveHelper(token, true, false).ToList());
                    }
                    if (categoriesList.Count > 0)
                    {
                        for (int j = 0; j < categoriesList.Count; j++)
                        {
                            if (categoriesList[j].Count == tokensCategories.Count)
                            {
                                bool containsAllSimilarCategories = true;
                                for (int k = 0; k < tokensCategories.Count; k++)
                                {
                                    // One position without a shared string is enough to rule out a
                                    // match with this kept result.
                                    if (tokensCategories[k].Intersect(categoriesList[j][k]).ToList().Count == 0)
                                    {
                                        containsAllSimilarCategories = false;
                                        break;
                                    }
                                }
                                if (containsAllSimilarCategories)
                                {
                                    tokenResults.Add(paragraph);
                                    // Clearing stops this result from being kept as a reference
                                    // for later ones.
                                    tokensCategories.Clear();
                                    break;
                                }
                            }
                        }
                    }
                    if (tokensCategories.Count > 0)
                    {
                        categoriesList.Add(tokensCategories);
                    }
                }
            }

            return tokenResults;
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries still to be visited. Only definitions
        /// found purely by formatting are examined. One is removed when its text starts with an
        /// excluded starting word, or when the categories combined by IntersectAll over its
        /// first-source tokens include one in SpecificCategoriesToCheck.
        /// </summary>
        private static void CleanFalsePositivesInTermDefinitionsSolelyBasedOnFormat(List<Definition> termDefinitions)
        {
            for (int i = termDefinitions.Count - 1; i >= 0; i--)
            {
                var item = termDefinitions[i];
                if (!item.DefinitionFormat.IsSolelyBasedOnFormatting())
                {
                    continue;
                }

                var removeFromTermDefinitions = false;
                foreach (var preselection in MicroDictionaries.Shared.TermsDefinitionWithFormattingOnlyStartingWordsExclusions)
                {
                    // This is a plain prefix test ignoring case, so an exclusion also matches a
                    // longer word that begins with it.
                    if (!item.DefinitionTokenResult.Text.StartsWith(preselection, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    removeFromTermDefinitions = true;
                    break;
                }

                if (!removeFromTermDefinitions)
                {
                    var categories = SemanticAides.IntersectAll(item.DefinitionTokenResult.TextSources[0].Tokens.Select(t => t.Categories));
                    foreach (var category in categories)
                    {
                        if (!SpecificCategoriesToCheck.Contains(category))
                        {
                            continue;
                        }

                        removeFromTermDefinitions = true;
                        break;
                    }
                }

                if (!removeFromTermDefinitions)
                {
                    continue;
                }

                // The tokens lose TermDefinition, so later steps no longer treat them as a
                // definition.
                foreach (var token in item.DefinitionTokenResult.TextSources[0].Tokens)
                {
                    token.RemoveCategories("TermDefinition");
                }

                termDefinitions.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes italic or bold definitions that stand at the start of a line and are followed by
        /// a colon that ends that line, such as a formatted 'Term:' with nothing after it.
        /// Table-group results, including section members relabeled earlier, are left alone, as are
        /// matches made with preceding delimiters. Walks backwards so RemoveAt does not disturb
        /// entries not yet visited.
        /// </summary>
        private static void ApplyColonWithFormatLogic(List<Definition> termDefinitions)
        {
            for (int i = termDefinitions.Count - 1; i >= 0; i--)
            {
                var termDefinition = termDefinitions[i];
                if (termDefinition.DefinitionTokenResult.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TableDefinitions].GroupNameId)
                    continue;

                // Any preceding delimiter means the definition was enclosed, not just formatted,
                // so it is kept.
                if (termDefinition.DefinitionFormat.Delimiters.PrecedingDelimiters != null &&
                    termDefinition.DefinitionFormat.Delimiters.PrecedingDelimiters.Count > 0)
                    continue;

                // When the definition is neither italic nor bold, the formatting-only colon
                // pattern cannot apply.
                if (((termDefinition.DefinitionFormat.FontStyle & EFontStyle.Italic) != EFontStyle.Italic) &&
                    ((termDefinition.DefinitionFormat.FontStyle & EFontStyle.Bold) != EFontStyle.Bold))
                    continue;

                if (termDefinition.DefinitionFormat.Delimiters.FollowingDelimiters == null)
                    continue;

                if (termDefinition.DefinitionFormat.Delimiters.FollowingDelimiters.Count == 0)
                    continue;

                // The matcher must have been able to end on a colon; the following checks confirm
                // a colon really follows the term.
                if (!termDefinition.DefinitionFormat.Delimiters.FollowingDelimiters.Contains(Characters.Colon.ToString())) continue;

                if (!(termDefinition.DefinitionTokenResult.TextSources[0].Tokens[0] is ISequentialTokenPlus firstToken))
                    continue;

                var lastToken = termDefinition.DefinitionTokenResult.TextSources[0].Tokens[termDefinition.DefinitionTokenResult.TextSources[0].Tokens.Count - 1] as ISequentialTokenPlus;
                if (lastToken == null)
                    continue;

                // A token before the term on the same line means the term does not start its line,
                // so it is kept.
                if (firstToken.Previous != null && firstToken.Previous.LineNumber == firstToken.LineNumber)
                    continue;

                if (lastToken.Next == null)
                    continue;

                if (lastToken.Next.Text != Characters.Colon.ToString())
                    continue;

                // More text after the colon on the same line keeps the definition; only a colon
                // that ends the line removes it.
                if (lastToken.Next.Next != null && lastToken.Next.LineNumber == lastToken.Next.Next.LineNumber)
                    continue;

                //if this code is reached then the definition shall not be allowed to go through
                foreach (var token in termDefinition.DefinitionTokenResult.TextSources[0].Tokens)
                {
                    token.RemoveCategories("TermDefinition");
                }

                //Remove it
                termDefinitions.RemoveAt(i);
            }
        }

        /// <summary>
        /// Pairs each final result with the Definition whose DefinitionTokenResult is that same
        /// object, recording whether that Definition rested on formatting alone. Returns an empty
        /// list when there are no paragraph definitions, even if table results exist; table results
        /// never find a partner anyway. The lookup is a linear search per result.
        /// </summary>
        private static List<DefinitionExtended> DetermineIfTermDefinitionsSolelyBasedOnFormat(List<Definition> termDefinitions,
                List<TokenResult> termDefinitionsNotInconsistentCapitalization, int docId)
        {
            var result = new List<DefinitionExtended>();
            if (termDefinitions == null || termDefinitions.Count == 0)
            {
                return result;
            }

            foreach (var termDefinition in termDefinitionsNotInconsistentCapitalization)
            {
                var definition = termDefinitions.FirstOrDefault(d => d.DefinitionTokenResult == termDefinition);
                if (definition != null)
                {
                    var isSolelyBasedOnFormatting = definition.DefinitionFormat.IsSolelyBasedOnFormatting();
                    result.Add(new DefinitionExtended(termDefinition, isSolelyBasedOnFormatting, docId));
                }
            }
            return result;
        }

        /// <summary>
        /// Considers only DelimiterDefinitionThe results that have tokens, in position order. The
        /// line of the first such definition is captured once and passed to every later call, so
        /// the word-set comparison applies only to definitions starting on that same line.
        /// </summary>
        private void ApplyingThisLogic(List<Definition> termDefinitionsInLine)
        {
            // The list holds the same TokenResult objects as termDefinitionsInLine; only the list
            // itself is new.
            var termDefinitionsCopy = termDefinitionsInLine.Select(x => x.DefinitionTokenResult).Where(x => x.Tokens != null && x.Tokens.Count > 0).ToList();
            termDefinitionsCopy.Sort(Comparisons.GetCompareTokenResultPositionAsc());

            var first = true;
            var firstDefinitionLineNumber = 0;
            var firstDefinitionSentenceNumber = 0;

            foreach (var td in termDefinitionsCopy)
            {
                if (td.GroupNameId != MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionDelimiterDefinitionThe].GroupNameId) continue;
                if (td.TextSources == null || td.TextSources.Count <= 0) continue;

                var termDefinitionTokens = td.TextSources[0].Tokens;
                if (termDefinitionTokens == null || termDefinitionTokens.Count == 0) continue;

                if (first)
                {
                    firstDefinitionLineNumber = termDefinitionTokens[0].LineNumber;
                    firstDefinitionSentenceNumber = termDefinitionTokens[0].SentenceNumber;
                    first = false;
                }

                HandlingThisFollowedByCaptalizedTokens(termDefinitionTokens, firstDefinitionLineNumber, firstDefinitionSentenceNumber);
            }
        }

        /// <summary>
        /// Scans the sentence containing the definition, from its first token up to the
        /// definition's first token, collecting runs of tokens in UbndCategories. Each run that
        /// another token ends is compared with the definition. Runs that match are tagged
        /// TermDefinitionDescription once the scan is over.
        /// </summary>
        private void HandlingThisFollowedByCaptalizedTokens(List<IToken> termDefinitionTokens, int firstDefinitionLineNumber, int firstDefinitionSentenceNumber)
        {
            if (termDefinitionTokens == null || termDefinitionTokens.Count == 0) return;
            // Only an ISequentialTokenPlus can be walked through Next, so any other token type
            // ends the method.
            if (!(termDefinitionTokens[0] is ISequentialTokenPlus tokenToProcess))
                return;

            //selects the strings of the candidate on the first line of the paragraph
            var termDefinitionTokenStrings = termDefinitionTokens[0].LineNumber == firstDefinitionLineNumber
                ? termDefinitionTokens.Select(x => x.Text).ToList()
                : null;

            // Holds copies of the matched runs; the run buffer is cleared after each test, which
            // is why copies are stored.
            List<List<ISequentialTokenPlus>> listTermDescriptionCandidateTokens = new List<List<ISequentialTokenPlus>>();

            //Backwards selection of logic that applies the logic to the previous elements
            var tokenCurrent = Shared.FindFirstTokenInSentence(tokenToProcess, Shared.NumberingCategories);
            //retrieves all tokens currently selected as UBND
            var termDescriptionCandidateTokens = new List<ISequentialTokenPlus>();
            // Stops at the definition's own first token, matched by Id, so the definition is never
            // compared with itself.
            while (tokenCurrent != null)
            {
                if (tokenCurrent.Id == tokenToProcess.Id)
                    break;

                // Clearing both lists discards matches already found as well as the open run, so a
                // mention before an earlier definition token is not tagged.
                if (tokenCurrent.HasCategory(Shared.DefinitionCategories))
                {
                    listTermDescriptionCandidateTokens.Clear();
                    termDescriptionCandidateTokens.Clear();
                }
                else if (tokenCurrent.HasCategory(Shared.UbndCategories))
                {
                    // Extends the open run. A preposition may not open a run but may sit inside
                    // one.
                    AddTokenToTheTermDescriptionCandidate(termDescriptionCandidateTokens, tokenCurrent);
                }
                else if (termDefinitionTokenStrings != null)
                {
                    // Any other token closes the open run and tests it: by unordered word set when
                    // the definition lies on the first definition's line, otherwise by exact token
                    // order.
                    ProcessTermDescriptionCandidate(listTermDescriptionCandidateTokens, termDescriptionCandidateTokens, termDefinitionTokenStrings);
                }
                else
                {
                    ProcessTermDescriptionCandidate(listTermDescriptionCandidateTokens, termDescriptionCandidateTokens, termDefinitionTokens);
                }

                // A Next that is not an ISequentialTokenPlus ends the scan as if the text ran out.
                tokenCurrent = tokenCurrent.Next as ISequentialTokenPlus;
            }

            //Finalize the logic making sure to verify the last UBND selected
            //before exiting the program
            if (termDefinitionTokenStrings != null)
            {
                // The run still open when the definition token is reached has not been tested yet,
                // so it is tested here by the same rule as inside the loop.
                ProcessTermDescriptionCandidate(listTermDescriptionCandidateTokens, termDescriptionCandidateTokens, termDefinitionTokenStrings);
            }
            else
            {
                ProcessTermDescriptionCandidate(listTermDescriptionCandidateTokens, termDescriptionCandidateTokens, termDefinitionTokens);
            }

            //Once this is done we need to assign the found pat
            if (listTermDescriptionCandidateTokens.Count > 0)
                AssignTermDefinitionDescriptionCategoryToTheResults(listTermDescriptionCandidateTokens);
        }

        /// <summary>
        /// Tags every token of every matched run with TermDefinitionDescription.
        /// </summary>
        private static void AssignTermDefinitionDescriptionCategoryToTheResults(List<List<ISequentialTokenPlus>> listTermDescriptionCandidateTokens)
        {
            foreach (var termDescriptionCandidateTokens in listTermDescriptionCandidateTokens)
            {
                foreach (var token in termDescriptionCandidateTokens)
                {
                    token.AddCategories("TermDefinitionDescription");
                }
            }
        }

        /// <summary>
        /// The condition reduces to: add the token when the run is already open or the token is not
        /// a preposition.
        /// </summary>
        private static void AddTokenToTheTermDescriptionCandidate(List<ISequentialTokenPlus> termDescriptionCandidateTokens, ISequentialTokenPlus tokenToProcess)
        {
            if (termDescriptionCandidateTokens.Count > 0 || (termDescriptionCandidateTokens.Count == 0 && !tokenToProcess.HasCategory("Preposition")))
            {
                termDescriptionCandidateTokens.Add(tokenToProcess);
            }
        }

        /// <summary>
        /// Set-based test. A trailing preposition is dropped from a run of two or more tokens. The
        /// distinct run texts are then intersected with the definition texts, ignoring case. The
        /// run matches when the intersection is as large as the definition list and holds at least
        /// one non-preposition. Word order is ignored: for the definition 'Purchase Price', both
        /// 'purchase price' and 'Price Purchase' share two strings and match.
        /// </summary>
        private void ProcessTermDescriptionCandidate(List<List<ISequentialTokenPlus>> listTermDescriptionCandidateTokens,
            List<ISequentialTokenPlus> termDescriptionCandidateTokens, List<string> termDefinitionTokenStrings)
        {
            if (termDescriptionCandidateTokens.Count > 1 &&
                termDescriptionCandidateTokens[termDescriptionCandidateTokens.Count - 1].HasCategory("Preposition"))
            {
                termDescriptionCandidateTokens.RemoveAt(termDescriptionCandidateTokens.Count - 1);
            }

            var intersectStrings = termDescriptionCandidateTokens
                .Select(x => x.Text).ToList()
                .Intersect(termDefinitionTokenStrings, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The count equality is what requires the run to contain every definition word; extra
            // words in the run do not prevent a match.
            if (intersectStrings.Count() == termDefinitionTokenStrings.Count)
            {
                foreach (var item in intersectStrings)
                {
                    // At least one shared word must be outside the preposition set. The loop adds
                    // the copy once and then stops.
                    if (_prepositions.Contains(item)) continue;

                    listTermDescriptionCandidateTokens.Add(new List<ISequentialTokenPlus>(termDescriptionCandidateTokens));
                    break;
                }
            }
            // The run buffer is emptied whether or not it matched, so the caller can start a new
            // run.
            termDescriptionCandidateTokens.Clear();
        }

        /// <summary>
        /// Order-sensitive test. A run exactly one token longer than the definition gets a second
        /// chance when its first token is 'the' or begins a new sentence: that token is dropped and
        /// the run is compared again. Example: the run 'The Agreement' against the definition
        /// 'Agreement' has 2 versus 1 tokens and starts with 'the', so it is retried as 'Agreement'
        /// and matches.
        /// </summary>
        private static void ProcessTermDescriptionCandidate(List<List<ISequentialTokenPlus>> listTermDescriptionCandidateTokens, List<ISequentialTokenPlus> termDescriptionCandidateTokens, List<IToken> termDefinitionTokens)
        {
            if (termDescriptionCandidateTokens != null && termDefinitionTokens != null)
            {
                var isCandidateFound = MatchCandidate(termDescriptionCandidateTokens, termDefinitionTokens);

                if (!isCandidateFound)
                {
                    // Count above 1 together with a difference of exactly one means at most a
                    // single leading token is ever dropped.
                    if (termDescriptionCandidateTokens.Count > 1 && termDescriptionCandidateTokens.Count - termDefinitionTokens.Count == 1)
                    {
                        //we need to remove the first token and retest
                        if (string.Compare(termDescriptionCandidateTokens[0].Text, "the", StringComparison.OrdinalIgnoreCase) == 0 || (termDescriptionCandidateTokens[0].Previous != null && termDescriptionCandidateTokens[0].Previous.SentenceNumber != termDescriptionCandidateTokens[0].SentenceNumber))
                        {
                            termDescriptionCandidateTokens.RemoveAt(0);
                            isCandidateFound = MatchCandidate(termDescriptionCandidateTokens, termDefinitionTokens);
                        }
                    }
                }

                if (isCandidateFound)
                {
                    listTermDescriptionCandidateTokens.Add(new List<ISequentialTokenPlus>(termDescriptionCandidateTokens));
                }
            }

            // Null-conditional because this overload accepts a null run; in every other case the
            // buffer is cleared.
            termDescriptionCandidateTokens?.Clear();
        }

        /// <summary>
        /// True only for equal counts and equal texts at every position, compared ordinally
        /// ignoring case.
        /// </summary>
        private static bool MatchCandidate(List<ISequentialTokenPlus> termDescriptionCandidateTokens, List<IToken> termDefinitionTokens)
        {
            //check if candidate matches the specified term
            var isCandidateFound = true;
            if (termDescriptionCandidateTokens.Count == termDefinitionTokens.Count)
            {
                for (int j = 0; j < termDescriptionCandidateTokens.Count; j++)
                {
                    if (string.Compare(termDescriptionCandidateTokens[j].Text, termDefinitionTokens[j].Text, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        isCandidateFound = false;
                        break;
                    }
                }
            }
            else
            {
                isCandidateFound = false;
            }

            return isCandidateFound;
        }

        /// <summary>
        /// Acts only on definitions flagged by GetFinalTermSelection, which flags matches made
        /// without preceding delimiters, and only on the DelimiterDefinitionThe group.
        /// HandlingCommaSeparatedDefinitionTokens may shorten the first text source in place.
        /// </summary>
        private static void ApplyingCommmaLogic(IEnumerable<Definition> termDefinitions)
        {
            foreach (var termDefinition in termDefinitions)
            {
                if (!termDefinition.RunCommaLogicForDefinitionsInLine) continue;
                var definitionTokenResult = termDefinition.DefinitionTokenResult;
                if (definitionTokenResult.GroupNameId != MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionDelimiterDefinitionThe].GroupNameId) continue;
                if (definitionTokenResult.TextSources == null || definitionTokenResult.TextSources.Count <= 0) continue;

                var termDefinitionTokens = definitionTokenResult.TextSources[0].Tokens;
                var itemCount = termDefinitionTokens.Count;
                HandlingCommaSeparatedDefinitionTokens(termDefinitionTokens);
                if (termDefinitionTokens.Count != itemCount)
                {
                    // The old text no longer describes the shortened tokens; it is set to empty
                    // and is not regenerated here.
                    termDefinition.DefinitionTokenResult.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Keeps only the part of a term after its last comma. Scanning from the end, an 'and' or
        /// 'or' met before any comma ends the method with the list untouched. Once a comma is met,
        /// it and every token before it lose TermDefinition, and leading Lowercase tokens of the
        /// kept part are stripped as well. Example: 'Seller , the Buyer' keeps 'the Buyer', then
        /// 'Buyer' if 'the' carries Lowercase; 'Seller , Buyer and Agent' is left unchanged.
        /// </summary>
        private static void HandlingCommaSeparatedDefinitionTokens(List<IToken> finalTermSelection)
        {
            // Terms of two tokens or fewer are never split.
            if (finalTermSelection.Count <= 2)
                return;

            //we need to remove all tokens that are not capitalized.
            //Except those that have 'or' or 'and' on them
            var currentIndex = finalTermSelection.Count - 1;
            // Collects, in original order, the tokens that come after the last comma.
            var finalTermSelectionNewCollection = new List<IToken>(finalTermSelection.Count);
            var found = false;
            for (; currentIndex >= 0; currentIndex--)
            {
                if (!found)
                {
                    if (string.Compare(finalTermSelection[currentIndex].Text, Characters.Coma.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                    }
                }
                // Only checked while no comma has been seen, so links before the last comma do not
                // stop the scan.
                if (!found && (string.Compare(finalTermSelection[currentIndex].Text, OR, StringComparison.OrdinalIgnoreCase) == 0 ||
                               string.Compare(finalTermSelection[currentIndex].Text, AND, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    break;
                }

                // The comma itself loses the category too, because found is set in the same
                // iteration.
                if (found)
                    finalTermSelection[currentIndex].RemoveCategories("TermDefinition");
                else
                    finalTermSelectionNewCollection.Insert(0, finalTermSelection[currentIndex]);
            }

            //however if comma logic was found
            //we need to removed all lower cased definitions that we just added
            if (!found)
                return;

            // Stops at the first token without Lowercase, so lowercase words further inside the
            // kept part stay.
            if (finalTermSelectionNewCollection.Count > 0)
            {
                while (finalTermSelectionNewCollection.Count > 0)
                {
                    if (!finalTermSelectionNewCollection[0].HasCategory("Lowercase"))
                        break;
                    finalTermSelectionNewCollection[0].RemoveCategories("TermDefinition");
                    finalTermSelectionNewCollection.RemoveAt(0);
                }
            }

            // Replaces the contents in place, so the first text source of the caller's TokenResult
            // is shortened directly.
            finalTermSelection.Clear();
            finalTermSelection.AddRange(finalTermSelectionNewCollection);
        }

        private static Comparison<Definition> GetCompareDefinitionTokenResultPositionAsc()
        {
            return CompareTokenResultPositionAsc;
        }

        /// <summary>
        /// Orders by the first token of the first text source: line, then sentence, then word
        /// number. Null definitions sort after non-null ones. Each non-null definition is expected
        /// to have at least one text source with a token.
        /// </summary>
        private static int CompareTokenResultPositionAsc(Definition a, Definition b)
        {
            if (a != null && b != null)
            {
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].LineNumber < b.DefinitionTokenResult.TextSources[0].Tokens[0].LineNumber)
                    return -1;
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].LineNumber > b.DefinitionTokenResult.TextSources[0].Tokens[0].LineNumber)
                    return 1;
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].SentenceNumber < b.DefinitionTokenResult.TextSources[0].Tokens[0].SentenceNumber)
                    return -1;
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].SentenceNumber > b.DefinitionTokenResult.TextSources[0].Tokens[0].SentenceNumber)
                    return 1;
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].WordNumber < b.DefinitionTokenResult.TextSources[0].Tokens[0].WordNumber)
                    return -1;
                if (a.DefinitionTokenResult.TextSources[0].Tokens[0].WordNumber > b.DefinitionTokenResult.TextSources[0].Tokens[0].WordNumber)
                    return 1;
                return 0;
            }

            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }

        private static List<DefinitionGroup> MarkDefinitionSections(List<Definition> termDefinitions)
        {
            var definitionGroups = GetDefinitionSectionCandidates(termDefinitions);
            var definitionSections = new List<DefinitionGroup>();

            foreach (var definitionGroup in definitionGroups)
            {
                if (definitionGroup.Count < 4)
                {
                    continue;
                }

                var lineNumbers = new HashSet<int>();

                foreach (var definition in definitionGroup)
                {
                    if (definition.TextSources == null || definition.TextSources.Count == 0)
                    {
                        continue;
                    }

                    var textSource = definition.TextSources[0];
                    if (textSource.Tokens == null || textSource.Tokens.Count == 0)
                    {
                        continue;
                    }

                    // Tokens of another concrete type do not count toward the distinct lines.
                    if (!(textSource.Tokens[0] is SequentialTokenPlus token))
                    {
                        continue;
                    }

                    lineNumbers.Add(token.LineNumber);
                    // Counting stops once four lines are seen, since more are not needed.
                    if (4 <= lineNumbers.Count)
                    {
                        break;
                    }
                }

                if (4 > lineNumbers.Count)
                {
                    continue;
                }

                var termDefinitionsInDefinitionGroup = new List<TokenResult>();
                // The group is registered before it is filled; its list is shared by reference and
                // filled in the loop below.
                definitionSections.Add(new DefinitionGroup { TermDefinitions = termDefinitionsInDefinitionGroup });
                
                foreach (var definition in definitionGroup)
                {
                    termDefinitionsInDefinitionGroup.Add(definition);
                    
                    if (definition.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionDelimiterDefinitionThe].GroupNameId)
                    {
                        definition.GroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.TableDefinitions].GroupNameId;
                    }
                }
            }

            return definitionSections;
        }

        /// <summary>
        /// Buckets definitions by the line of their first token, keeps the lines whose definitions
        /// start them, and cuts the sorted lines into groups.
        /// </summary>
        private static List<List<TokenResult>> GetDefinitionSectionCandidates(List<Definition> termDefinitions)
        {
            return GetDefinitionsGroups(GetDefinitionsStartingParagraphByParagraph(termDefinitions));
        }

        /*
         * The following code groups the term definitions into groups of definitions according to their paragraph numbering.
         * The paragraph numbering and their previous paragraph number must be within a pre-defined number of paragraphs apart.
         * A new group is created when two consecutive indexes apart from each other by more than the acceptable jump.
         * This code is utilized for selecting which term definitions fulfill the qualities of being a term definition section.
         */
        private static List<List<TokenResult>> GetDefinitionsGroups(Dictionary<int, List<Definition>> definitionsByParagraph)
        {
            // Walks the line keys in ascending order. A jump of two or fewer always stays in the
            // current group. A larger jump starts a new group when the first definitions of both
            // lines differ in format, when the jump exceeds 20, or when it exceeds 10 and
            // IsValidLapse rejects the gap. Example: keys 5, 7, 12 and 40 with matching formats
            // keep 5, 7 and 12 together, while 40, a jump of 28, opens a new group.
            var definitionGroups = new List<List<TokenResult>>();
            var previousParagraphIndex = -1;
            var termDefinitionResultsInGroup = new List<TokenResult>();
            // The first group is added before any key is seen, so the result always holds at least
            // one, possibly empty, group.
            definitionGroups.Add(termDefinitionResultsInGroup);
            var indexes = definitionsByParagraph.Keys.ToList();
            indexes.Sort();
            for (int j = 0; j < indexes.Count; j++)
            {
                var paragraphId = indexes[j];
                var jumpInParagraphIndex = 0;
                // The first key has no predecessor, so its jump stays 0.
                if (previousParagraphIndex >= 0)
                {
                    jumpInParagraphIndex = paragraphId - previousParagraphIndex;
                }
                if (jumpInParagraphIndex > 2)
                {
                    var sharedCriteriaExists = DefinitionsHaveMatchingFormat(paragraphId, previousParagraphIndex, definitionsByParagraph);
                    // For a jump from 11 to 20 the lapse check decides; above 20 a new group
                    // starts regardless.
                    if (!sharedCriteriaExists || (jumpInParagraphIndex > 10 && !IsValidLapse(definitionsByParagraph, previousParagraphIndex, paragraphId, 10)) || jumpInParagraphIndex > 20)
                    {
                        termDefinitionResultsInGroup = new List<TokenResult>();
                        definitionGroups.Add(termDefinitionResultsInGroup);
                    }
                }

                termDefinitionResultsInGroup.AddRange(definitionsByParagraph[paragraphId].Select(x => x.DefinitionTokenResult));
                previousParagraphIndex = paragraphId;
            }

            return definitionGroups;
        }

        /// <summary>
        /// Compares only the first definition on each line, by the ordinal text of
        /// DefinitionFormat.ToString; a null entry on either side counts as no match.
        /// </summary>
        private static bool DefinitionsHaveMatchingFormat(int paragraphId, int previousParagraphId, Dictionary<int, List<Definition>> definitionsByParagraph)
        {
            var currentItem = definitionsByParagraph[paragraphId][0];
            var previousItem = definitionsByParagraph[previousParagraphId][0];
            if (currentItem != null && previousItem != null)
            {
                var currentItemFormat = currentItem.DefinitionFormat.ToString();
                var previousItemFormat = previousItem.DefinitionFormat.ToString();
                return string.CompareOrdinal(currentItemFormat, previousItemFormat) == 0;
            }

            return false;
        }

        /// <summary>
        /// Decides whether a gap of more than ten lines can still join two definition lines. The
        /// first tokens of both lines must have FirstLinePlusLeft values within 104 of each other,
        /// with missing indents counting as zero. The lines in between are then walked backwards
        /// from the current line, counting distance. The gap is rejected as soon as the distance
        /// exceeds the limit or a line is shallower than the current line by more than 104.
        /// </summary>
        private static bool IsValidLapse(Dictionary<int, List<Definition>> definitionsByParagraph, int previousParagraphId, int paragraphId, int maxParagraphDistnceBetweenDefinitionsInAGroup)
        {
            var validLapse = true;
            var firstTokenInPreviousParagraph = FindFirstTokenInParagraph(definitionsByParagraph, previousParagraphId);
            var firstTokenInParagraph = FindFirstTokenInParagraph(definitionsByParagraph, paragraphId);
            var firstTokenInPreviousParagraphIndent = firstTokenInPreviousParagraph.Indent ?? new Indent(0, 0, 0, 0);
            var firstTokenInParagraphIndent = firstTokenInParagraph.Indent ?? new Indent(0, 0, 0, 0);
            if (Math.Abs(firstTokenInParagraphIndent.FirstLinePlusLeft - firstTokenInPreviousParagraphIndent.FirstLinePlusLeft) <= 104)
            {
                var acumulativeDistanceToPreviousFound = 0;
                // Starts from the line just before the current one; FindFirstTokenInParagraph
                // moves to that line's first token.
                var paragraphIdToCheck = FindFirstTokenInParagraph(firstTokenInParagraph.Previous);
                // Lines are compared by line number, so the walk ends when it reaches the previous
                // definition's line.
                while (paragraphIdToCheck.LineNumber != firstTokenInPreviousParagraph.LineNumber)
                {
                    var itemToCheckIndent = paragraphIdToCheck.Indent ?? new Indent(0, 0, 0, 0);
                    // A line counts when its indent is within 104 of the current line's; the
                    // second test also admits any line indented further than the current one,
                    // however far.
                    if (Math.Abs(firstTokenInParagraphIndent.FirstLinePlusLeft - itemToCheckIndent.FirstLinePlusLeft) <= 104 ||
                        firstTokenInParagraphIndent.FirstLinePlusLeft - itemToCheckIndent.FirstLinePlusLeft < 0)
                    {
                        // Lines inside table cells are passed over without adding to the distance.
                        if (paragraphIdToCheck.TableCell == null)
                            acumulativeDistanceToPreviousFound++;

                        // A numbered line resets the distance, so numbered lines between
                        // definitions do not count against the limit.
                        if (paragraphIdToCheck.HasCategory(new List<string>(){"NumberingList", "NumberingTyped"}))
                            acumulativeDistanceToPreviousFound = 0;

                        paragraphIdToCheck = FindFirstTokenInParagraph(paragraphIdToCheck.Previous);

                        // Example with the limit of 10 passed by GetDefinitionsGroups: eleven
                        // plain lines in a row push the count to 11 and reject the gap, while a
                        // numbered line among them starts the count again from zero.
                        if (acumulativeDistanceToPreviousFound <= maxParagraphDistnceBetweenDefinitionsInAGroup)
                            continue;
                    }

                    validLapse = false;
                    break;
                }
            }
            else
            {
                validLapse = false;
            }

            return validLapse;
        }

        /// <summary>
        /// The first token of the first definition's first text source stands for the whole line.
        /// </summary>
        private static ISequentialTokenPlus FindFirstTokenInParagraph(Dictionary<int, List<Definition>> definitionsByParagraph, int paragraphId)
        {
            return FindFirstTokenInParagraph(definitionsByParagraph[paragraphId][0].DefinitionTokenResult.TextSources[0].Tokens[0] as ISequentialToken);
        }

        /// <summary>
        /// Walks back through Previous while the line number stays the same and returns that line's
        /// first token. It returns null when the input is null or that token is not an
        /// ISequentialTokenPlus.
        /// </summary>
        private static ISequentialTokenPlus FindFirstTokenInParagraph(ISequentialToken tokenCurrent)
        {
            while (tokenCurrent?.Previous != null)
            {
                if (tokenCurrent.LineNumber != tokenCurrent.Previous.LineNumber)
                    break;
                tokenCurrent = tokenCurrent.Previous;
            }

            return tokenCurrent as ISequentialTokenPlus;
        }

        /// <summary>
        /// Keys are the line numbers of each definition's first token; definitions without sources
        /// or tokens are left out. Lines whose definitions do not start the line are then removed.
        /// </summary>
        private static Dictionary<int, List<Definition>> GetDefinitionsStartingParagraphByParagraph(List<Definition> termDefinitions)
        {
            var definitionsByParagraph = new Dictionary<int, List<Definition>>();
            foreach (var termDefinition in termDefinitions)
            {
                var textSources = termDefinition.DefinitionTokenResult.TextSources;
                if (textSources.Count <= 0)
                    continue;

                var textSource = textSources[0];
                if (textSource.Tokens.Count <= 0)
                    continue;

                var paragraphId = textSource.Tokens[0].LineNumber;
                if (!definitionsByParagraph.ContainsKey(paragraphId))
                {
                    definitionsByParagraph.Add(paragraphId, new List<Definition>());
                }

                definitionsByParagraph[paragraphId].Add(termDefinition);
            }

            //We now need to verify that the term definitions are starting the paragraph
            var indexes = definitionsByParagraph.Keys.ToList();
            // The keys are copied to a list first, so removing entries does not disturb the
            // iteration.
            for (int i = indexes.Count - 1; i >= 0; i--)
            {
                if (!DefinitionStartsParagraph(definitionsByParagraph[indexes[i]]))
                {
                    definitionsByParagraph.Remove(indexes[i]);
                }
            }

            return definitionsByParagraph;
        }

        /// <summary>
        /// The first definition with tokens is counted only when nothing meaningful precedes it on
        /// its line. The result turns true as soon as one definition is counted, so that first
        /// definition decides the outcome. Later definitions are counted only while each directly
        /// follows the previous one, with nothing meaningful in between.
        /// </summary>
        private static bool DefinitionStartsParagraph(List<Definition> listDefinitions)
        {
            var startsParagraph = 0;
            IToken lastTokenPrevious = null;
            foreach (Definition t in listDefinitions)
            {
                if (t.DefinitionTokenResult.TextSources == null || t.DefinitionTokenResult.TextSources.Count <= 0)
                    continue;

                var textSource = t.DefinitionTokenResult.TextSources[0];
                if (textSource.Tokens == null || textSource.Tokens.Count == 0)
                    continue;

                // The cast expects the first token to be an ISequentialToken.
                var tokenCurrent = SlideToThePrecedingTokenInParagraph((ISequentialToken)textSource.Tokens[0]);
                if (tokenCurrent != null)
                {
                    if (lastTokenPrevious == null)
                    {
                        break;
                    }

                    if (tokenCurrent.Id != lastTokenPrevious.Id)
                    {
                        break;
                    }
                }

                lastTokenPrevious = textSource.Tokens[textSource.Tokens.Count - 1];
                startsParagraph++;
            }

            return startsParagraph > 0;
        }

        /// <summary>
        /// Returns the nearest earlier token on the same line that is not numbering, not a
        /// preposition, and not a single punctuation or separator character. Returns null when the
        /// walk reaches the start of the line or of the text. Example: in a line that holds a
        /// NumberingList token followed by the definition, the numbering is skipped and the result
        /// is null.
        /// </summary>
        private static IToken SlideToThePrecedingTokenInParagraph(ISequentialToken firstToken)
        {
            var lineNumber = firstToken.LineNumber;
            for (var tokenCurrent = firstToken.Previous; tokenCurrent != null; tokenCurrent = tokenCurrent.Previous)
            {
                if (tokenCurrent.LineNumber != lineNumber)
                    return null;
                //Only a word and not numbering should be taken into consideration
                if (!tokenCurrent.HasCategory("NumberingList") &&
                    !tokenCurrent.HasCategory("NumberingTyped") &&
                    !tokenCurrent.HasCategory("Preposition"))
                {
                    if (tokenCurrent.Text.Length > 1)
                    {
                        return tokenCurrent;
                    }

                    if (tokenCurrent.Text.Length == 1 && !char.IsPunctuation(tokenCurrent.Text[0]) && !char.IsSeparator(tokenCurrent.Text[0]))
                    {
                        return tokenCurrent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Selects tables whose layout makes them definition tables. All InTable tokens, extended
        /// to the rest of their lines, build DocumentTables. A table is accepted when it is not yet
        /// in tableIdsHashSet, has at least two rows, passes TableFulfillsDefinitionsCriterias and
        /// has both meaningful columns. Each body row yields terms from the first column through
        /// GetTableRowTerms. Results in a minority capitalization then move to the
        /// wrong-capitalization group.
        /// </summary>
        private static List<DefinitionGroup> SelectDefinitionsTables(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
            bool labeledTables, ref HashSet<string> tableIdsHashSet)
        {
            var tableDefinitionGroups = new List<DefinitionGroup>();
            var tokensToProcess = new List<ISequentialTokenPlus>();

            // Lets the first caller pass null; the created set flows back through ref to the
            // second call.
            if (tableIdsHashSet == null)
            {
                tableIdsHashSet = new HashSet<string>();
            }
            
            TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, "InTable", null, null, tokensToProcess);
            //Step -1: Retrieve all the tokens from the table in order to avoid snapping
            RetrieveAllTokensFromTableCells(tokensToProcess);
            var docTables = new DocumentTables(tokensToProcess);
            foreach (var table in docTables.Tables.Values)
            {
                if (tableIdsHashSet.Contains(table.Id))
                {
                    continue;
                }

                // A single-row table is not treated as a definition table.
                if (table.Rows.Count < 2)
                {
                    continue;
                }

                if (!TableFulfillsDefinitionsCriterias(table, labeledTables))
                {
                    continue;
                }

                var firstIndex = table.GetFirstMeaningfulColumnIndex();
                var secondIndex = table.GetSecondMeaningfulColumnIndex();
                if (firstIndex < 0 || secondIndex < 0)
                {
                    continue;
                }

                var termDefinitionsInGroup = new List<TokenResult>();
                tableDefinitionGroups.Add(new DefinitionGroup { TermDefinitions = termDefinitionsInGroup });

                foreach (var foundRow in table.Rows.Values)
                {
                    if (foundRow.HeaderRow)
                    {
                        continue;
                    }

                    if (!foundRow.Cells.ContainsKey(firstIndex))
                        continue;

                    // Row 0 is also skipped when the table judges its first row to be a header,
                    // even without the HeaderRow flag.
                    if (foundRow.RowId == 0 && table.IsFirstRowLikelyHeaderRow())
                        continue;

                    var termDefinitionsInRow = GetTableRowTerms(foundRow, firstIndex, secondIndex, labeledTables);
                    if (termDefinitionsInRow == null || termDefinitionsInRow.Count == 0)
                    {
                        continue;
                    }

                    // If we are here, it's a match!
                    termDefinitionsInGroup.AddRange(termDefinitionsInRow);

                    //let's add the categories so we can verify the definitions are not being used as a reference
                    foreach (var token in foundRow.Cells[firstIndex].Tokens)
                    {
                        // Every token of the first cell is tagged, including leading prepositions
                        // and footnote references that GetTableRowTerms left out.
                        // ResetWordsIfAlreadyInDefinition reads these tags later, when Process
                        // runs.
                        token.AddCategories("TermDefinition");
                    }
                }

                //now, we can verify th different capitalizations    
                var wrongCapitalization = GetDifferentCapitalizations(termDefinitionsInGroup);
                // Changes group and categories in place, so these results end up in
                // TermDefinitionsInconsistentCapitalization.
                RethinkCapitalization(wrongCapitalization);
                // Only accepted tables reach this line, so a table rejected in one pass is
                // evaluated again by the other.
                tableIdsHashSet.Add(table.Id);
            }

            return tableDefinitionGroups;
        }

        /// <summary>
        /// Moves each result to the wrong-capitalization group and swaps TermDefinition for
        /// TermDefinitionALike on its tokens.
        /// </summary>
        private static void RethinkCapitalization(List<TokenResult> wrongCapitalization)
        {
            foreach (var tokenResult in wrongCapitalization)
            {
                tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionWrongCapitalization].EngineName;
                tokenResult.GroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsDefinitionWrongCapitalization].GroupNameId;
                foreach (var token in tokenResult.Tokens)
                {
                    token.RemoveCategories("TermDefinition");
                    token.AddCategories("TermDefinitionALike");
                }
            }
        }

        /// <summary>
        /// Sorts a table's terms into Capitalized (TokenResultHelper.IsCapitalized), Uppercase
        /// (Shared.IsUppercase) or Lowercase buckets and finds the largest bucket. Ties go to the
        /// bucket enumerated first, since only a strictly larger count replaces the choice. The
        /// largest bucket and Uppercase are kept and the other buckets returned. Example: 5
        /// capitalized, 1 uppercase and 2 lowercase terms return the 2 lowercase ones. Uppercase
        /// terms are never returned, and an empty input gives an empty list.
        /// </summary>
        private static List<TokenResult> GetDifferentCapitalizations(List<TokenResult> tableTermDefinitions)
        {
            //first, we need to have the individual groups
            var categories = new Dictionary<string, List<TokenResult>>()
            {
                {"Capitalized", new List<TokenResult>()},
                {"Uppercase", new List<TokenResult>()},
                {"Lowercase", new List<TokenResult>()}
            };
            foreach (var term in tableTermDefinitions)
            {
                if (TokenResultHelper.IsCapitalized(term))
                {
                    categories["Capitalized"].Add(term);
                    continue;
                }

                if (Shared.IsUppercase(term))
                {
                    categories["Uppercase"].Add(term);
                    continue;
                }

                categories["Lowercase"].Add(term);
            }

            int count = 0;
            var inconsistentCapitalization = "";
            foreach (var cat in categories)
            {
                if (count < cat.Value.Count)
                {
                    count = cat.Value.Count;
                    inconsistentCapitalization = cat.Key;
                }
            }

            var retList = new List<TokenResult>();
            if (count == 0)
                return retList;

            var anchorToProcess = new HashSet<string>()
            {
                inconsistentCapitalization,
                "Uppercase"
            };

            if (inconsistentCapitalization == "Capitalized" || inconsistentCapitalization == "MixedCase")
            {
                anchorToProcess.Add("Capitalized");
                anchorToProcess.Add("MixedCase");
            }

            //at this point we know the inconsistent capitalization:
            foreach (var cat in categories)
            {
                if (!anchorToProcess.Contains(cat.Key))
                {
                    retList.AddRange(categories[cat.Key]);
                }
            }

            return retList;
        }

        /// <summary>
        /// Iterates only over the original entries, from the end, so tokens appended by AddRange
        /// are not expanded again. The same token can be added more than once; the final sort
        /// restores position order.
        /// </summary>
        private static void RetrieveAllTokensFromTableCells(List<ISequentialTokenPlus> tokens)
        {
            for (int i = tokens.Count - 1; i >= 0; i--)
            {
                tokens.AddRange(GetRestOfParagraphTokens(tokens[i]));
            }

            tokens.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());
        }

        /// <summary>
        /// Collects the tokens after the given one on the same line, stopping early at a Next that
        /// is not a SequentialTokenPlus.
        /// </summary>
        private static IEnumerable<ISequentialTokenPlus> GetRestOfParagraphTokens(ISequentialTokenPlus sequentialToken)
        {
            var items = new List<ISequentialTokenPlus>();
            var lineNumber = sequentialToken.LineNumber;
            for (sequentialToken = sequentialToken.Next as SequentialTokenPlus; sequentialToken != null && sequentialToken.LineNumber == lineNumber; sequentialToken = sequentialToken.Next as SequentialTokenPlus)
            {
                items.Add(sequentialToken);
            }

            return items;
        }

        /// <summary>
        /// Labeled tables pass the first stage when the lowercased heading contains a title text
        /// from the dictionary. Unlabeled tables pass it when more than half of RowCount has an
        /// all-bold first-column cell. Both must then pass IsFirstMeaningfulColumnOneSentence and
        /// either the one-line or the close-token-count check, with the second meaningful column
        /// among the last two. Example: with 3 columns a second index of 1 passes (3 - 2 &lt;= 1);
        /// with 4 columns it fails.
        /// </summary>
        static bool TableFulfillsDefinitionsCriterias(Table table, bool labeldTables)
        {
            var verifyBoldNotHeading = false;
            //First check for the criteria for labeled or unlabled
            if (labeldTables)
            {
                var headingText = table.Heading.ToLower();
                //it has to be a few examples
                //easier if it is a labelled table
                foreach (var tableLabel in MicroDictionaries.Shared.TermsDefintionTableTitleText)
                {
                    if (!headingText.Contains(tableLabel.ToLower()))
                        continue;

                    verifyBoldNotHeading = true;
                    break;
                }
            }
            else
            {
                var firstIndex = table.GetFirstMeaningfulColumnIndex();
                var secondIndex = table.GetSecondMeaningfulColumnIndex();
                if (firstIndex < 0 || secondIndex < 0)
                    return false;

                //more than 50%
                var countSymbol = 0;

                // Header rows are skipped in the count but still included in RowCount below.
                foreach (var foundRow in table.Rows.Values)
                {
                    if (foundRow.HeaderRow)
                        continue;

                    if (!foundRow.Cells.ContainsKey(firstIndex))
                        continue;

                    if (foundRow.RowId == 0 && table.IsFirstRowLikelyHeaderRow())
                        continue;

                    //we now need to verify that it mostly has bold font
                    var isAllBold = foundRow.Cells[firstIndex].Tokens.All(t => t.HasCategory("Bold"));

                    // All returns true for a cell with no tokens, so an empty cell counts as bold.
                    if (isAllBold)
                        countSymbol++;
                }

                // The share must be strictly more than half: 3 bold rows out of a RowCount of 5
                // give 0.6 and pass, while 2 out of 4 give 0.5 and fail.
                if (((float)countSymbol / table.RowCount) > .5)
                    verifyBoldNotHeading = true;
            }

            if (verifyBoldNotHeading && table.IsFirstMeaningfulColumnOneSentence)
            {
                if ((table.IsFirstMeaningfulColumnOneLine || table.AreFirstMeaningfulColumnParagraphsWithCloseQtyOfTokens) &&
                    table.ColumnCount - 2 <= table.GetSecondMeaningfulColumnIndex())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds hyphens written without spaces between two categorized tokens on the same line,
        /// where the left token is not Lowercase and the right one is. The hyphen and the right
        /// token get a Conditionally category mirroring the left token's capitalization, tried as
        /// Capitalized, then MixedCase, then Uppercase. Example: in 'Co-owner', with 'Co'
        /// Capitalized and 'owner' Lowercase, the hyphen and 'owner' receive
        /// ConditionallyCapitalized.
        /// </summary>
        private static void MarkHyphenatedConditionalCategories(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> sortedTokensByText)
        {
            foreach (var hyphen in Characters.Hyphens)
            {
                if (!sortedTokensByText.TryGetValue(hyphen, out var tokens))
                    continue;

                foreach (var hyphenToken in tokens)
                {
                    if (hyphenToken.HasWhiteSpaceBefore || hyphenToken.HasWhiteSpaceAfter)
                        continue;

                    var hyphenTokenPrevious = hyphenToken.Previous;
                    var hyphenTokenNext = hyphenToken.Next;
                    if (hyphenTokenPrevious == null || hyphenTokenNext == null)
                        continue;

                    if (hyphenTokenPrevious.CategoriesCount == 0 || hyphenTokenNext.CategoriesCount == 0)
                        continue;

                    if (hyphenTokenNext.LineNumber != hyphenToken.LineNumber
                        || hyphenTokenPrevious.LineNumber != hyphenToken.LineNumber)
                        continue;

                    if (hyphenTokenPrevious.HasCategory("Lowercase")
                        || !hyphenTokenNext.HasCategory("Lowercase"))
                        continue;

                    if (AddCategory(hyphenTokenPrevious, hyphenToken, hyphenTokenNext, "Capitalized", "ConditionallyCapitalized"))
                        continue;

                    if (AddCategory(hyphenTokenPrevious, hyphenToken, hyphenTokenNext, "MixedCase", "ConditionallyMixedCase"))
                        continue;

                    AddCategory(hyphenTokenPrevious, hyphenToken, hyphenTokenNext, "Uppercase", "ConditionallyUppercase");
                }
            }
        }

        /// <summary>
        /// Returns false without changes when the left token lacks categoryToCheck, letting the
        /// caller try the next capitalization.
        /// </summary>
        private static bool AddCategory(ISequentialToken hyphenTokenPrevious, ISequentialToken hyphenToken,
            ISequentialToken hyphenTokenNext, string categoryToCheck, string categoryToAdd)
        {
            if (!hyphenTokenPrevious.HasCategory(categoryToCheck))
                return false;

            hyphenToken.AddCategories(categoryToAdd);
            hyphenTokenNext.AddCategories(categoryToAdd);
            return true;
        }

        #region Matcher Functions

        /// <summary>
        /// Matches the matcher tree from each preselected token and turns the matches into
        /// Definition objects. For each sequence matcher it caches a MatcherDelimiters built from
        /// the leading and trailing text comparers, the requested capitalization and the font
        /// styles. For a match, matchers are tried in the order returned, and the first one that
        /// yields at least one definition wins. Every accepted term tags its tokens TermDefinition
        /// or, when capitalization fails, TermDefinitionALike.
        /// </summary>
        private List<Definition> Process(List<ISequentialTokenPlus> tokens, MatcherTreeNode rootMatcherTreeNode, Dictionary<string, List<string>> enforcedCategories, 
            bool skeepPunctuation, bool enforceLineChange = true)
        {
            //Step 3
            var termDefinitions = new List<Definition>();
            // Without tokens or a tree with children there is nothing to match, so the result is
            // empty.
            if (tokens == null || rootMatcherTreeNode == null || rootMatcherTreeNode.Children.Count == 0)
            {
                return termDefinitions;
            }

            // Single non-alphanumeric characters other than the comma become punctuation marks for
            // the search. Quotes among them also drive the skip-ahead after a match that produced
            // nothing.
            var punctuationMarks = new HashSet<string>();
            var quotationMarks = new HashSet<string>();
            foreach (var comparersText in rootMatcherTreeNode.ComparersTexts.Values)
            {
                foreach (var s in comparersText.Texts)
                {
                    if (s.Length == 1 && !char.IsLetterOrDigit(s[0]) && s[0] != Characters.Coma)
                    {
                        punctuationMarks.Add(s);
                        if (StringHelper.IsQuote(s))
                        {
                            quotationMarks.Add(s);
                        }
                    }
                }
            }

            var visitedSequenceMatchers = new Dictionary<TokenSequenceMatcherPlus, MatcherDelimiters>();
            var startingEnclosingPunctuationMarks = new Dictionary<string, Dictionary<string, HashSet<string>>>();
            // Each distinct matcher gets its delimiters once; visitedSequenceMatchers later also
            // serves as the set of known matchers.
            foreach (var longestSequenceMatcher in rootMatcherTreeNode.GetTokenSequenceMatcherPluses())
            {
                if (longestSequenceMatcher == null || visitedSequenceMatchers.TryGetValue(longestSequenceMatcher, out _))
                    continue;

                var delimiters = new MatcherDelimiters
                {
                    PrecedingDelimiters = GetPrecedingDelimiters(longestSequenceMatcher),
                    FollowingDelimiters = GetFollowingDelimiters(longestSequenceMatcher),
                    RequestedCapitalization = GetRequestedCapitalization(longestSequenceMatcher, ValidRequestCategories),
                    FontStyle = longestSequenceMatcher.FontStyle,
                    FontUnderlineStyle = longestSequenceMatcher.FontUnderlineStyle
                };
                visitedSequenceMatchers[longestSequenceMatcher] = delimiters;

                // Matchers that differ only in requested capitalization share one entry here,
                // keyed by ToStringNoCapitalization; the inner dictionary keeps one capitalization
                // set per full ToString. A term is later accepted if it satisfies any of these
                // sets, not only its own matcher's.
                if (!startingEnclosingPunctuationMarks.TryGetValue(delimiters.ToStringNoCapitalization(), out var d))
                {
                    d = new Dictionary<string, HashSet<string>>();
                    startingEnclosingPunctuationMarks[delimiters.ToStringNoCapitalization()] = d;
                }

                if (!d.TryGetValue(delimiters.ToString(), out _))
                {
                    d[delimiters.ToString()] = delimiters.RequestedCapitalization;
                }
            }

            // One criteria object serves every start token, and parentSearchContext is likewise
            // reused across the loop.
            var searchCriteria = new SearchCriteria(enforcedCategories, enforceLineChange, null, skeepPunctuation, punctuationMarks);

            var parentSearchContext = new SearchContext();
            var docId = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                var processing = tokens[i];
                docId = processing.DocumentId;
                // A non-null result with MatchFound means the tree matched starting at this token.
                var searchResults = MatcherTreeNode.FindMatch(rootMatcherTreeNode, processing, searchCriteria, parentSearchContext, false);
                if (searchResults != null && searchResults.MatchFound)
                {
                    List<TokenSequenceMatcherPlus> sequenceMatchers = searchResults.GetSequenceMatchers();
                    MatcherDelimiters bestDelimitersForSequenceMatchers = null;
                    bool abortSequenceMatcherSelectionLogic = false;

                    foreach (var sequenceMatcher in sequenceMatchers)
                    {
                        if (sequenceMatcher == null) continue;
                        // A matcher absent from the cache ends the loop for this match, so
                        // matchers after it are not tried.
                        if (!visitedSequenceMatchers.TryGetValue(sequenceMatcher, out _))
                        {
                            break;
                        }

                        // The first known matcher's delimiters are kept for the quote skip below,
                        // whichever matcher produces results.
                        if (bestDelimitersForSequenceMatchers == null)
                        {
                            bestDelimitersForSequenceMatchers = visitedSequenceMatchers[sequenceMatcher];
                        }

                        // The same runCommaLogicForDefinitionsInLine value goes to every
                        // definition this matcher produces.
                        var finalTermSelection = GetFinalTermSelection(searchResults.Match, visitedSequenceMatchers[sequenceMatcher], out var runCommaLogicForDefinitionsInLine);

                        var finalTermSelectionWithWinger = FindFinalTermSelectionsWithWingers(searchResults.Match, finalTermSelection, visitedSequenceMatchers[sequenceMatcher]);

                        //split logic for terms found by one side delimiters logic
                        finalTermSelectionWithWinger = SplitLogicForTermsFoundByOneSideDelimitersLogic(finalTermSelectionWithWinger, visitedSequenceMatchers[sequenceMatcher]);

                        //Remove Surrounding Enclosing Characters
                        finalTermSelectionWithWinger = TrimSurroundingEnclosingChars(finalTermSelectionWithWinger);

                        var totalCountAllWingdersBefore = termDefinitions.Count;
                        foreach (var winger in finalTermSelectionWithWinger)
                        {
                            // This can empty the winger; CheckPlusCriteria then rejects it.
                            RemoveLeadingPrepositions(winger);

                            // Step #1 Plus criteria - check if term matched fulfills all criteria
                            if (!CheckPlusCriteria(visitedSequenceMatchers[sequenceMatcher], winger)) continue;

                            //check for correct capitalization
                            var groupName = EGroupName.TermsDefinitionDelimiterDefinitionThe;

                            var capitalizationOk = false;
                            // The key is always present, because the delimiters of every cached
                            // matcher were added to this dictionary.
                            var requestedCapitalizations = startingEnclosingPunctuationMarks[visitedSequenceMatchers[sequenceMatcher].ToStringNoCapitalization()];

                            // CheckIfIsCorrectlyCapitalized accepts an empty set, so if any
                            // matcher in the group requests no capitalization, every term passes
                            // here.
                            foreach (var requestedCapitalization in requestedCapitalizations.Values)
                            {
                                if (!CheckIfIsCorrectlyCapitalized(winger, requestedCapitalization)) continue;
                                capitalizationOk = true;
                                break;
                            }

                            string termDefintionCategory;
                            if (capitalizationOk)
                            {
                                termDefintionCategory = "TermDefinition";
                            }
                            else
                            {
                                groupName = EGroupName.TermsDefinitionWrongCapitalization;
                                termDefintionCategory = "TermDefinitionALike";
                            }

                            var groupNameId = MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId;
                            var engineName = MicroEngineGroupNames.GroupsByGroup[groupName].EngineName;
                            
                            // The Info severity passed to the constructor is overwritten, making
                            // TermDefinitionALike results warnings.
                            var tokenResult = new TokenResult(new List<IToken>(), groupNameId, null, null, TokenResultSeverity.Info)
                                {
                                    Text = Shared.GenerateText(winger),
                                    EngineName = engineName,
                                    Severity = termDefintionCategory == "TermDefinitionALike" ? TokenResultSeverity.Warning : TokenResultSeverity.Info
                                };

                            // Guarantees a first text source to which the winger's tokens can be
                            // appended.
                            if (tokenResult.TextSources.Count == 0)
                                tokenResult.TextSources.Add(new TokenResultPhrase());

                            tokenResult.TextSources[0].Tokens.AddRange(winger);
                            tokenResult.TextSources[0].Anchor = true;

                            if (tokenResult.TextSources[0].Tokens == null || tokenResult.TextSources[0].Tokens.Count == 0)
                                continue;

                            // DefinitionFormat records the delimiters and font styles behind the
                            // match. Later steps compare formats through its ToString and ask it
                            // whether the match rested on formatting alone.
                            termDefinitions.Add(new Definition(tokenResult, runCommaLogicForDefinitionsInLine, new DefinitionFormat(visitedSequenceMatchers[sequenceMatcher],
                                sequenceMatcher.FontStyle, sequenceMatcher.FontUnderlineStyle)));
                            foreach (var winToken in winger)
                            {
                                winToken.AddCategories(termDefintionCategory);
                            }
                        }

                        // next patch, removing this to give priority to the largest one
                        if (totalCountAllWingdersBefore < termDefinitions.Count)
                        {
                            // Stops trying further matchers for this start token and triggers the
                            // skip past the whole match.
                            abortSequenceMatcherSelectionLogic = true;
                            break;
                        }
                    }

                    // A value of -1 means no skip, so the next start token is processed normally.
                    var lastTokenId = -1;
                    if (abortSequenceMatcherSelectionLogic)
                    {
                        lastTokenId = searchResults.Match[searchResults.Match.Count - 1].Id;
                    }
                    else if (quotationMarks.Contains(processing.Text))
                    {
                        // No definition came out, but the match began at a quote. The scan skips
                        // to the end of the match, or to the last quote in it that the first
                        // matcher accepts as a following delimiter.
                        lastTokenId = searchResults.Match[searchResults.Match.Count - 1].Id;
                        if (bestDelimitersForSequenceMatchers != null)
                        {
                            var listTokens = searchResults.Match;
                            for (var j = listTokens.Count - 1; j >= 0; j--)
                            {
                                var curentToken = listTokens[j];
                                if (curentToken == null) continue;
                                if (!quotationMarks.Contains(curentToken.Text)) continue;
                                if (!bestDelimitersForSequenceMatchers.FollowingDelimiters.Contains(curentToken.Text)) continue;
                                lastTokenId = curentToken.Id;
                                break;
                            }
                        }
                    }

                    if (lastTokenId < 0) continue;

                    var lastMatchedToken = lastTokenId;
                    // Moves i to the last start token whose Id is at most the last matched Id, and
                    // the loop's i++ continues after it. Example: start ids 10, 12, 15 and 20 with
                    // a match ending at id 15 leave i on 15, so scanning resumes at 20. This
                    // relies on the start tokens being in position order with increasing ids.
                    for (var j = i; j < tokens.Count; j++)
                    {
                        if (tokens[j].Id > lastMatchedToken)
                            break;

                        i = j;

                        // The skip does not continue past the point where the document id changes.
                        if (tokens[j].DocumentId != docId)
                            break;
                    }
                }
            }

            return termDefinitions;
        }

        /// <summary>
        /// Strips leading tokens that pass HasCategories for Preposition and Lowercase, but keeps
        /// one followed by a hyphen, so 'in-house' stays whole.
        /// </summary>
        private static void RemoveLeadingPrepositions(IList<ISequentialToken> candidate)
        {
            if (candidate == null)
                return;
            while (candidate.Count > 0 && candidate[0].HasCategories(new[] { "Preposition", "Lowercase" }))
            {
                if (candidate[0].Next != null && Characters.Hyphens.Contains(candidate[0].Next.Text))
                    break;
                candidate.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns the main term first, followed by further terms listed before it. When the
        /// longest match has tokens before the term, those tokens minus text and number tokens are
        /// taken as opening delimiters; the tokens after it are treated the same way as closing
        /// delimiters. Wings are searched only when opening delimiters remain, the tail held a text
        /// or number token and the head held none. Otherwise a hyphen or colon right after the term
        /// enables a format-based search.
        /// </summary>
        private static List<List<ISequentialToken>> FindFinalTermSelectionsWithWingers(List<ISequentialToken> longestMatch,
            List<ISequentialToken> finalTermSelection, MatcherDelimiters matcherDelimiters)
        {
            var finalTermSelectionsWithLeftWinger = new List<List<ISequentialToken>> { finalTermSelection };

            // An empty selection gets no wings; it stays in the list and CheckPlusCriteria rejects
            // it later.
            if (finalTermSelection == null || finalTermSelection.Count == 0)
                return finalTermSelectionsWithLeftWinger;

            // at this point we have the longest match
            // let's see if they also fulfill the capitalisation requirements
            // but first lets locate the items in the longest match collection that are before and after the finalTermSelection
            var preceedingDelimiters = new List<ISequentialToken>();
            var followingDelimiters = new List<ISequentialToken>();
            var preceedingFound = false;
            var followigFound = false;
            int j = 0;
            // Everything in the longest match before the term's first token, compared by
            // reference.
            for (; j < longestMatch.Count && longestMatch[j] != finalTermSelection[0]; j++)
            {
                preceedingDelimiters.Add(longestMatch[j]);
            }

            // Text and number tokens are removed from the candidates; any such removal means the
            // head held words, which blocks the delimiter-based wing search.
            for (j = preceedingDelimiters.Count - 1; j >= 0; j--)
            {
                if (!preceedingDelimiters[j].HasCategory(TextAndNumberCategories)) continue;
                preceedingDelimiters.RemoveAt(j);
                preceedingFound = true;
            }
            if (preceedingDelimiters.Count != 0)
            {
                for (j = longestMatch.Count - 1; j >= 0 && longestMatch[j] != finalTermSelection[finalTermSelection.Count - 1]; j--)
                {
                    followingDelimiters.Insert(0, longestMatch[j]);
                }

                if (followingDelimiters.Count == 0)
                    return finalTermSelectionsWithLeftWinger;

                for (j = followingDelimiters.Count - 1; j >= 0; j--)
                {
                    if (!followingDelimiters[j].HasCategory(TextAndNumberCategories)) continue;
                    followingDelimiters.RemoveAt(j);
                    followigFound = true;
                }

                if (followingDelimiters.Count == 0 || preceedingDelimiters.Count == 0)
                    return finalTermSelectionsWithLeftWinger;

                // Wings need word tokens after the closing delimiters (followigFound) and none
                // before the opening ones.
                if (!followigFound || preceedingFound)
                    return finalTermSelectionsWithLeftWinger;

                // Example: in “Buyer” or “Seller” means, if the match ends at 'means', the term is
                // Seller, the opening delimiter “ and the closing ”. The token left of the opening
                // quote is 'or', so the scan finds “Buyer” and appends Buyer after the main term.
                FindWingDefinitions(finalTermSelectionsWithLeftWinger, preceedingDelimiters, followingDelimiters);
            }
            else if (matcherDelimiters.FollowingDelimiters != null && matcherDelimiters.FollowingDelimiters.Count > 0 &&
                    finalTermSelection[finalTermSelection.Count - 1].Next != null &&
                    !string.IsNullOrEmpty(finalTermSelection[finalTermSelection.Count - 1].Next.Text) &&
                    finalTermSelection[finalTermSelection.Count - 1].Next.Text.Length == 1 &&
                    (Characters.Hyphens.Contains(finalTermSelection[finalTermSelection.Count - 1].Next.Text) ||
                    finalTermSelection[finalTermSelection.Count - 1].Next.Text == Characters.Colon.ToString()))
            {
                // Everything up to and including the last comma is cut from the term itself, which
                // is also the first entry of the returned list. So 'Seller , Buyer' followed by a
                // colon keeps Buyer as the main term, and Seller can come back as a wing when its
                // formatting matches.
                var index = -1;
                var comma = Characters.Coma.ToString();
                for (int i = 0; i < finalTermSelection.Count; i++)
                {
                    if (finalTermSelection[i].Text == comma)
                    {
                        index = i;
                    }
                }
                if (index >= 0)
                {
                    for (j = finalTermSelection.Count - 1; j >= 0; j--)
                    {
                        if (j > index) continue;
                        finalTermSelection.RemoveAt(j);
                    }
                }

                FindWingDefinitions(finalTermSelectionsWithLeftWinger, finalTermSelection, matcherDelimiters);
            }

            return finalTermSelectionsWithLeftWinger;
        }

        /// <summary>
        /// Looks at the token just left of the term's first token; only a link there starts a
        /// format-based scan, and the wings it finds are inserted before the main term.
        /// </summary>
        private static void FindWingDefinitions(List<List<ISequentialToken>> finalTermSelectionsWithLeftWinger,
            List<ISequentialToken> finalTermSelection, MatcherDelimiters matcherDelimiters)
        {
            var potentialFurtheLeft = finalTermSelection[0].Previous;
            if (potentialFurtheLeft != null)
            {
                if (TermSequenceLink.Contains(potentialFurtheLeft.Text))
                {
                    finalTermSelectionsWithLeftWinger.InsertRange(0, FindWingDefinitions(potentialFurtheLeft, matcherDelimiters));
                }
            }
        }

        /// <summary>
        /// Scans left from a link token within its line and sentence, stopping at a token already
        /// in TermCategories or when ProcessPreceedingCandidate says to stop.
        /// </summary>
        private static IEnumerable<List<ISequentialToken>> FindWingDefinitions(ISequentialToken sequentialToken, MatcherDelimiters matcherDelimiters)
        {
            var lineNumber = sequentialToken.LineNumber;
            var sentenceNumber = sequentialToken.SentenceNumber;
            var previousTokenCurrent = sequentialToken.Previous;
            var returnValue = new List<List<ISequentialToken>>();
            var definitionCandidate = new List<ISequentialToken>();
            while (previousTokenCurrent != null && previousTokenCurrent.LineNumber == lineNumber && previousTokenCurrent.SentenceNumber == sentenceNumber)
            {
                if (previousTokenCurrent.HasCategory(TermCategories) || ProcessPreceedingCandidate(previousTokenCurrent, definitionCandidate, returnValue, matcherDelimiters))
                    break;
                previousTokenCurrent = previousTokenCurrent.Previous;
            }

            return returnValue;
        }

        /// <summary>
        /// Adds the token to the current candidate when it has every font style bit of the matcher
        /// and, if capitalization was requested, one of those categories. The candidate list joins
        /// the results when its first token arrives and then grows by insertion at the front. Any
        /// other token ends this scan; if that token is itself a link, a fresh scan from it
        /// collects the next term further left.
        /// </summary>
        private static bool ProcessPreceedingCandidate(ISequentialToken sequentialTokenToProcess, List<ISequentialToken> definitionCandidate, List<List<ISequentialToken>> returnValue,
            MatcherDelimiters matcherDelimiters)
        {
            //only token plus entities are considered for this logic
            if (!(sequentialTokenToProcess is ISequentialTokenPlus tokenPlus))
                return true;

            // With FontStyle None the bit test is always true, so capitalization alone decides.
            if ((tokenPlus.FontStyle & matcherDelimiters.FontStyle) == matcherDelimiters.FontStyle && //this checks the same types of font styles that are in place for the main matcher
                    (matcherDelimiters.RequestedCapitalization == null || matcherDelimiters.RequestedCapitalization.Count == 0 || tokenPlus.HasCategory(matcherDelimiters.RequestedCapitalization)))
            {
                //if some categories found eventually we need to push to the result
                if (definitionCandidate.Count == 0)
                {
                    returnValue.Add(definitionCandidate);
                }
                definitionCandidate.Insert(0, sequentialTokenToProcess);
            }
            else
            {
                if (sequentialTokenToProcess != null && TermSequenceLink.Contains(sequentialTokenToProcess.Text))
                {
                    returnValue.AddRange(FindWingDefinitions(sequentialTokenToProcess, matcherDelimiters));
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks at the token just left of the first opening delimiter; only a link there starts
        /// the scan for earlier enclosed terms, whose results are appended after the main term.
        /// </summary>
        private static void FindWingDefinitions(List<List<ISequentialToken>> finalTermSelectionsWithLeftWinger,
            List<ISequentialToken> preceedingDelimiters, List<ISequentialToken> followingDelimiters)
        {
            var potentialFurtheLeft = preceedingDelimiters[0].Previous;
            if (potentialFurtheLeft != null)
            {
                if (TermSequenceLink.Contains(potentialFurtheLeft.Text))
                {
                    finalTermSelectionsWithLeftWinger.AddRange(FindWingDefinitions(potentialFurtheLeft, preceedingDelimiters, followingDelimiters));
                }
            }
        }

        /// <summary>
        /// Scans left within the link's line and sentence. The index and flag pairs persist across
        /// calls, so delimiters are matched one by one from right to left.
        /// </summary>
        private static IEnumerable<List<ISequentialToken>> FindWingDefinitions(ISequentialToken sequentialToken, List<ISequentialToken> preceedingDelimiters,
            List<ISequentialToken> followingDelimiters)
        {
            var followingOk = false;
            var preceedingOk = false;
            var lineNumber = sequentialToken.LineNumber;
            var sentenceNumber = sequentialToken.SentenceNumber;
            var potentialToken = sequentialToken.Previous;
            var followingIndex = 0;
            var preceedingIndex = 0;
            var returnValue = new List<List<ISequentialToken>>();
            var definitionCandidate = new List<ISequentialToken>();
            while (potentialToken != null && potentialToken.LineNumber == lineNumber && potentialToken.SentenceNumber == sentenceNumber)
            {
                if (potentialToken.HasCategory(TermCategories) || ProcessPreceedingCandidate(preceedingDelimiters, followingDelimiters, potentialToken,
                    definitionCandidate, returnValue, ref followingIndex, ref preceedingIndex, ref preceedingOk, ref followingOk))
                    break;
                potentialToken = potentialToken.Previous;
            }

            return returnValue;
        }

        /// <summary>
        /// Consumes closing delimiters from the end of followingDelimiters first, then opening ones
        /// from the end of preceedingDelimiters, collecting the tokens in between as the candidate.
        /// The scan stops at once if the first token seen is not a closing delimiter, or if the
        /// opening delimiters are reached with nothing collected. When both lists are used up with
        /// tokens collected, the candidate is a wing, and a link before it starts another scan
        /// further left.
        /// </summary>
        private static bool ProcessPreceedingCandidate(List<ISequentialToken> preceedingDelimiters, List<ISequentialToken> followingDelimiters,
            ISequentialToken sequentialTokenToProcess, List<ISequentialToken> definitionCandidate, List<List<ISequentialToken>> returnValue,
            ref int followingIndex, ref int preceedingIndex, ref bool followingOk, ref bool preceedingOk)
        {
            //this logic works from right to left, we do not need to filter if we are already exiting the bucle
            //first check folling delimiters
            var indexRight = followingDelimiters.Count - 1 - followingIndex;
            var indexLeft = preceedingDelimiters.Count - 1 - preceedingIndex;

            // Texts are compared exactly, so a different quote character does not count as the
            // same delimiter.
            if (indexRight >= 0 && followingDelimiters[indexRight].Text == sequentialTokenToProcess.Text)
            {
                followingOk = true;
                followingIndex++;
            }
            else if (followingOk && indexLeft >= 0 && preceedingDelimiters[indexLeft].Text == sequentialTokenToProcess.Text)
            {
                preceedingOk = true;
                preceedingIndex++;
            }
            else
            {
                definitionCandidate.Insert(0, sequentialTokenToProcess);
            }

            // already surronded
            if (!followingOk) return true;
            if (preceedingOk && definitionCandidate.Count == 0) return true;

            indexRight = followingDelimiters.Count - 1 - followingIndex;
            indexLeft = preceedingDelimiters.Count - 1 - preceedingIndex;

            if (preceedingOk && indexLeft < 0 && indexRight < 0 && definitionCandidate.Count > 0)
            {
                returnValue.Add(definitionCandidate);
                if (sequentialTokenToProcess.Previous != null)
                {
                    if (TermSequenceLink.Contains(sequentialTokenToProcess.Previous.Text))
                    {
                        returnValue.AddRange(FindWingDefinitions(sequentialTokenToProcess.Previous, preceedingDelimiters, followingDelimiters));
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts the term when every token either has one of the requested categories or is
        /// filler: a token with no categories, a single non-alphanumeric character, a preposition,
        /// or a token glued to a category-less previous token. A term made only of filler is
        /// rejected. A null or empty request accepts anything. Example: with Capitalized requested,
        /// 'Bill of Sale' passes with 'of' as filler, while 'of' alone is all filler and fails.
        /// </summary>
        private static bool CheckIfIsCorrectlyCapitalized(IList<ISequentialToken> finalTermSelection, HashSet<string> optionSet)
        {
            if (optionSet == null || optionSet.Count == 0)
                return true;

            var qtyExpectedToBeFound = 0;
            for (int i = 0; i < finalTermSelection.Count; i++)
            {
                var item = finalTermSelection[i];
                if (item.CategoriesCount == 0 || (item.Text.Length == 1 && !char.IsLetterOrDigit(item.Text[0])))
                {
                    qtyExpectedToBeFound++;                    
                    continue;
                }
                if (item.HasCategory(optionSet))
                    continue;

                if (item.HasCategory("Preposition"))
                {
                    qtyExpectedToBeFound++;
                    continue;
                }

                // The glued-token case needs at least two tokens before this one in the term and
                // no whitespace before either this token or its previous one.
                if (!item.HasWhiteSpaceBefore && i - 2 >= 0 &&
                    item.Previous.CategoriesCount == 0 && !item.Previous.HasWhiteSpaceBefore)
                {
                    qtyExpectedToBeFound++;
                    continue;
                }
                return false;
            }

            // Reached only when no token failed; this rejects terms made purely of filler.
            if (qtyExpectedToBeFound == finalTermSelection.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Chooses the formatting test by the matcher's delimiters. With none on either side,
        /// formatting alone defined the term, so every token must match and the neighbours must
        /// look different. With only following delimiters, every token must match. Any preceding
        /// delimiters relax this to at least half the tokens.
        /// </summary>
        static bool CheckPlusCriteria(MatcherDelimiters matcherCriterias, List<ISequentialToken> finalTermSelection)
        {
            if (finalTermSelection == null || finalTermSelection.Count == 0)
                return false;

            if (matcherCriterias.PrecedingDelimiters == null || matcherCriterias.PrecedingDelimiters.Count == 0)
            {
                if (matcherCriterias.FollowingDelimiters == null || matcherCriterias.FollowingDelimiters.Count == 0)
                {
                    return CheckPlusCriteriaStyleUnderlineAndHeading(matcherCriterias, finalTermSelection);
                }
            }

            if (matcherCriterias.PrecedingDelimiters == null || matcherCriterias.PrecedingDelimiters.Count == 0)
            {
                return CheckPlusCriteriaNotWeighted(matcherCriterias, finalTermSelection);
            }

            return CheckPlusCriteriaWeighted(matcherCriterias, finalTermSelection);
        }

        /// <summary>
        /// Formatting-only terms must pass the all-tokens style test and also stand out from their
        /// neighbouring words.
        /// </summary>
        static bool CheckPlusCriteriaStyleUnderlineAndHeading(MatcherDelimiters matcherCriterias, List<ISequentialToken> finalTermSelection)
        {
            var fulfillsCriteria = CheckPlusCriteriaNotWeighted(matcherCriterias, finalTermSelection);
            if (finalTermSelection == null || finalTermSelection.Count == 0)
                fulfillsCriteria = false;

            if (fulfillsCriteria)
            {
                fulfillsCriteria = IsSurroundedByDifferentFormatting(matcherCriterias, finalTermSelection);
            }

            return fulfillsCriteria;
        }

        /// <summary>
        /// Finds the nearest Word token before the term on its line, ignoring numbering; this
        /// search is skipped when the term starts after a line break. It also finds the nearest
        /// Word token after the term on the same line. Each neighbour found must differ in
        /// formatting from the matcher, and at least one must be found, because the flag starts
        /// false and only a differing neighbour sets it.
        /// </summary>
        private static bool IsSurroundedByDifferentFormatting(MatcherDelimiters matcherCriterias, IList<ISequentialToken> finalTermSelection)
        {
            if (finalTermSelection == null || finalTermSelection.Count == 0)
                return false;

            ISequentialToken whiteSpaceBeforeCandidate = null;
            var firstItemSelected = finalTermSelection[0];
            var lineNumberFirstItemSelected = firstItemSelected.LineNumber;
            if (!(firstItemSelected is ISequentialTokenPlus firstItemSelectedPlus))
                return false;

            ISequentialToken previousItem = null;
            if (!firstItemSelectedPlus.LineBreakBefore)
            {
                previousItem = firstItemSelected.Previous;
                while (previousItem != null && previousItem.LineNumber == lineNumberFirstItemSelected)
                {
                    if (!previousItem.HasCategory("Word") || previousItem.HasCategory("NumberingTyped", "NumberingList"))
                    {
                        previousItem = previousItem.Previous;
                        continue;
                    }

                    whiteSpaceBeforeCandidate = previousItem;
                    break;
                }
            }

            var isProperlyFormatted = false;
            if (!VerifyCandidateOnFormatting(matcherCriterias, whiteSpaceBeforeCandidate, ref isProperlyFormatted))
                return false;

            whiteSpaceBeforeCandidate = null;
            var lastItemSelected = finalTermSelection[finalTermSelection.Count - 1];
            var nextItem = lastItemSelected.Next;
            while (nextItem != null && nextItem.LineNumber == lineNumberFirstItemSelected && !nextItem.LineBreakBefore)
            {
                if (!nextItem.HasCategory("Word"))
                {
                    nextItem = nextItem.Next;
                    continue;
                }

                whiteSpaceBeforeCandidate = nextItem;
                break;
            }

            if (!VerifyCandidateOnFormatting(matcherCriterias, whiteSpaceBeforeCandidate, ref isProperlyFormatted))
                return false;

            //so in theory it is surrounded by proper format
            //we need to finalize verification by making sure the text is separated from the lines above and bellow
            var previousTokenToFirst = firstItemSelectedPlus.Previous;
            // Last rejection: the term is outside a table, comes right after a numbering token,
            // has no word before it on its line, lies within one sentence, and is followed by a
            // token of a later sentence.
            if (firstItemSelectedPlus.TableCell == null && previousTokenToFirst != null && previousTokenToFirst.HasCategory("NumberingList", "NumberingTyped") &&
                (previousItem == null || previousItem.LineNumber != lineNumberFirstItemSelected) &&
                lastItemSelected.SentenceNumber == firstItemSelected.SentenceNumber && nextItem != null && lastItemSelected.SentenceNumber < nextItem.SentenceNumber)
            {
                return false;
            }

            return isProperlyFormatted;
        }

        /// <summary>
        /// A missing neighbour passes without setting retValue; a neighbour with the same
        /// formatting fails the whole check.
        /// </summary>
        private static bool VerifyCandidateOnFormatting(MatcherDelimiters matcherCriterias, ISequentialToken candidateToCheck,
            ref bool retValue)
        {
            if (candidateToCheck != null)
            {
                if (IsDifferentFormatting(matcherCriterias, candidateToCheck))
                {
                    retValue = true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A neighbour differs when it lacks a font style bit the matcher requires or, when an
        /// underline is required, has a different underline. If the matcher sets neither style,
        /// every found neighbour counts as the same and rejects the term. Tokens that are not
        /// ISequentialTokenPlus also count as the same.
        /// </summary>
        private static bool IsDifferentFormatting(MatcherDelimiters matcherCriterias, ISequentialToken candidateToCheck)
        {
            //only token plus entities are considered for this logic
            if (!(candidateToCheck is ISequentialTokenPlus candidateToCheckPlus))
                return false;

            if (matcherCriterias.FontStyle != EFontStyle.None && (candidateToCheckPlus.FontStyle & matcherCriterias.FontStyle) != matcherCriterias.FontStyle)
                return true;

            if (matcherCriterias.FontUnderlineStyle != EFontUnderlineStyle.None && candidateToCheckPlus.FontUnderlineStyle != matcherCriterias.FontUnderlineStyle)
                return true;

            return false;
        }

        /// <summary>
        /// Requires at least half of the tokens to carry the matcher's font style bits, then at
        /// least half to carry its exact underline style; each test is skipped when the matcher
        /// sets no such style. Tokens that are not ISequentialTokenPlus count as non-matching.
        /// </summary>
        static bool CheckPlusCriteriaWeighted(MatcherDelimiters matcherCriterias, List<ISequentialToken> finalTermSelection)
        {
            var fulfillsCriteria = true;
            var acumulativeMatch = 0;

            if (finalTermSelection == null || finalTermSelection.Count == 0)
            {
                return false;
            }

            // Half the count, rounded down. Counting stops once the total goes past it, because
            // the outcome can no longer change.
            var maxAcumulate = (int)(finalTermSelection.Count * 0.5);

            if (matcherCriterias.FontStyle != EFontStyle.None)
            {
                foreach (var finalTerm in finalTermSelection)
                {
                    if (finalTerm is ISequentialTokenPlus finalTerPlus && (finalTerPlus.FontStyle & matcherCriterias.FontStyle) == matcherCriterias.FontStyle)
                        acumulativeMatch++;

                    if (acumulativeMatch > maxAcumulate)
                        break;
                }

                // Example: 5 tokens with 3 bold give 0.6 and pass; 4 tokens with 2 bold give
                // exactly 0.5 and also pass.
                if ((float)acumulativeMatch / finalTermSelection.Count < 0.5)
                    fulfillsCriteria = false;
            }

            if (fulfillsCriteria && matcherCriterias.FontUnderlineStyle != EFontUnderlineStyle.None)
            {
                acumulativeMatch = 0;
                foreach (var finalTerm in finalTermSelection)
                {
                    if (finalTerm is ISequentialTokenPlus finalTerPlus && finalTerPlus.FontUnderlineStyle == matcherCriterias.FontUnderlineStyle)
                        acumulativeMatch++;

                    if (acumulativeMatch > maxAcumulate)
                        break;
                }

                //if there is not acumulate or it is not the properly font underline style then no
                if (acumulativeMatch == 0 || (acumulativeMatch != 0 && (float)acumulativeMatch / finalTermSelection.Count < 0.5))
                    fulfillsCriteria = false;
            }

            return fulfillsCriteria;
        }

        /// <summary>
        /// Requires every token to match the font style bits, and then the exact underline style,
        /// whenever the matcher sets them; tokens with no categories count as matching. Tokens that
        /// are not ISequentialTokenPlus fail both tests.
        /// </summary>
        static bool CheckPlusCriteriaNotWeighted(MatcherDelimiters matcherCriterias, List<ISequentialToken> finalTermSelection)
        {
            var fulfillsCriteria = true;
            var totalCount = 0;

            if (finalTermSelection == null || finalTermSelection.Count == 0)
            {
                return false;
            }

            if (matcherCriterias.FontStyle != EFontStyle.None)
            {
                foreach (var t in finalTermSelection)
                {
                    if (t is ISequentialTokenPlus tokenPlus &&
                        ((tokenPlus.FontStyle & matcherCriterias.FontStyle) == matcherCriterias.FontStyle || tokenPlus.CategoriesCount == 0))
                        totalCount++;
                }

                if (totalCount != finalTermSelection.Count)
                    fulfillsCriteria = false;
            }

            // Returns early when the style test failed or no underline is required.
            if (!fulfillsCriteria || matcherCriterias.FontUnderlineStyle == EFontUnderlineStyle.None) return fulfillsCriteria;

            totalCount = 0;
            foreach (var t in finalTermSelection)
            {
                if (t is ISequentialTokenPlus tokenPlus && (tokenPlus.FontUnderlineStyle == matcherCriterias.FontUnderlineStyle || tokenPlus.CategoriesCount == 0))
                    totalCount++;
            }

            //if there is not acumulate or it is not the properly font underline style then no
            if (totalCount == 0 || (totalCount != 0 && totalCount != finalTermSelection.Count))
            {
                fulfillsCriteria = false;
            }

            return fulfillsCriteria;
        }

        /// <summary>
        /// Turns the longest match into a term by trimming it step by step, and may return an empty
        /// list to reject the match. Delimiters are stripped before punctuation. The two resulting
        /// flags record whether non-word delimiters actually enclosed the term, and they decide how
        /// lowercase leading and trailing words are treated afterwards.
        /// </summary>
        private List<ISequentialToken> GetFinalTermSelection(List<ISequentialToken> longestMatch, MatcherDelimiters matcherDelimiters, out bool runCommaLogicForDefinitionsInLine)
        {
            var finalTermSelection = new List<ISequentialToken>();
            // Footnote and endnote reference tokens never become part of a term.
            foreach (var item in longestMatch)
            {
                if (item is ISequentialTokenPlus sequentialTokenPlusItem && SemanticAides.IsFootnoteOrEndnoteReference(sequentialTokenPlusItem))
                    continue;

                finalTermSelection.Add(item);
            }

            var removingPrecedingDelimiters = false;

            Tuple<bool, bool> removedPrecedingDelimitersValues = null;
            if (matcherDelimiters.PrecedingDelimiters != null && matcherDelimiters.PrecedingDelimiters.Count > 0)
            {
                // Item1 is set when a stripped leading delimiter was not a Word token; Item2 is
                // set when anything was stripped at all.
                removedPrecedingDelimitersValues = RemovePrecedingDelimiters(matcherDelimiters.PrecedingDelimiters, finalTermSelection);
                removingPrecedingDelimiters = removedPrecedingDelimitersValues.Item1;
            }

            var removingFollowingDelimiters = false;
            if (matcherDelimiters.FollowingDelimiters != null && matcherDelimiters.FollowingDelimiters.Count > 0)
            {
                // True only when a stripped trailing delimiter was not a Word token.
                removingFollowingDelimiters = RemoveFollowingDelimiters(matcherDelimiters.FollowingDelimiters, finalTermSelection);
            }

            // Without preceding delimiters, a term that follows an ignore trigger, or that follows
            // a comma trigger while ending in a comma, is tagged TermDefinitionIgnore and dropped.
            if (matcherDelimiters.PrecedingDelimiters == null || matcherDelimiters.PrecedingDelimiters.Count == 0)
            {
                if (finalTermSelection.Count > 0 && finalTermSelection[0].Previous != null)
                {
                    if (finalTermSelection[0].Previous.HasCategory("TermDefinitionIgnoreTrigger", "TermDefinitionIgnore") ||
                       (finalTermSelection[0].Previous.HasCategory("TermDefinitionIgnoreTriggerComma") 
                        && finalTermSelection[finalTermSelection.Count - 1].Text == ","))
                    {
                        foreach (var item in finalTermSelection)
                        {
                            item.AddCategories("TermDefinitionIgnore");
                        }
                        finalTermSelection.Clear();
                    }
                }
            }

            // Single-character punctuation is peeled from both ends once the delimiters are gone.
            RemoveFollowingPunctuation(finalTermSelection);
            RemovePrecedingPunctuation(finalTermSelection);

            //remove single punctuation char
            if (!removingPrecedingDelimiters && finalTermSelection.Count > 0 && finalTermSelection[finalTermSelection.Count - 1].Text.Length == 1 &&
                char.IsPunctuation(finalTermSelection[finalTermSelection.Count - 1].Text[0]))
                finalTermSelection.RemoveAt(finalTermSelection.Count - 1);

            // Clears the term when it repeats a table definition already tagged by
            // SelectDefinitionsTables.
            ResetWordsIfAlreadyInDefinition(finalTermSelection);

            // A lone lowercase preposition or a lone one-character token cannot be a term.
            if (finalTermSelection.Count == 1)
            {
                var tkn = finalTermSelection[0];
                if (tkn.HasCategory("Preposition") && tkn.HasCategory("Lowercase"))
                    finalTermSelection.Clear();
                else if (tkn.Text.Length == 1)
                    finalTermSelection.Clear();
            }

            //if there are only preposition lower case, we need to remove the walker one
            while (removingPrecedingDelimiters && removingFollowingDelimiters && finalTermSelection.Count > 0 && finalTermSelection[0].HasCategory("Lowercase"))
            {
                // Runs only when both sides were enclosed by non-word delimiters. A leading phrase
                // found in AntecedentBasisIndefiniteSubstitutesPlus is cut through the index
                // FindTokensInDictionary returns. Otherwise a leading preposition, article or
                // demonstrative is dropped unless a hyphen follows it. The loop ends at the first
                // token without Lowercase or when nothing more can be cut. Example: a quoted 'the
                // Company' loses 'the' if it carries Lowercase and is in the definite-article
                // list.
                var indexOfAntecedentBasisFirstReferenceExclusion = FindTokensInDictionary(MicroDictionaries.Shared.AntecedentBasisIndefiniteSubstitutesPlus, 
                    finalTermSelection);

                if (0 <= indexOfAntecedentBasisFirstReferenceExclusion && indexOfAntecedentBasisFirstReferenceExclusion < finalTermSelection.Count)
                {
                    finalTermSelection.RemoveRange(0, indexOfAntecedentBasisFirstReferenceExclusion + 1);
                }
                else
                {
                    var value0 = finalTermSelection[0].Text;
                    if ((_prepositions.Contains(value0)
                        || MicroDictionaries.Shared.AntecedentBasisDefiniteArticles.Contains(value0)
                        || MicroDictionaries.Shared.AntecedentBasisIndefiniteArticles.Contains(value0)
                        || MicroDictionaries.Shared.AntecedentBasisDemonstratives.Contains(value0)) && (finalTermSelection.Count == 1 || !StringHelper.HyphenStrings.Contains(finalTermSelection[1].Text)))
                        finalTermSelection.RemoveAt(0);
                    else
                        break;
                }
            }

            // Here leading delimiters were stripped, but none was a non-word token, and no
            // non-word trailing delimiter was stripped. In that case a trailing lowercase
            // preposition is dropped unless a hyphen precedes it.
            if (finalTermSelection.Count > 1 && removedPrecedingDelimitersValues != null && removedPrecedingDelimitersValues.Item2
                    && !removingPrecedingDelimiters && !removingFollowingDelimiters
                    && finalTermSelection[finalTermSelection.Count - 1].HasCategories(new[] { "Preposition", "Lowercase" })
                    && !StringHelper.HyphenStrings.Contains(finalTermSelection[finalTermSelection.Count - 2].Text))
            {
                finalTermSelection.RemoveAt(finalTermSelection.Count - 1);
            }

            // Without non-word delimiters on either side, the term is judged more strictly.
            if (finalTermSelection.Count > 0 && !removingPrecedingDelimiters && !removingFollowingDelimiters)
            {
                // Delimiters exist but enclosed nothing non-word, so a trailing lowercase
                // preposition rejects the whole term instead of just being trimmed.
                if ((matcherDelimiters.PrecedingDelimiters != null && matcherDelimiters.PrecedingDelimiters.Count > 0) ||
                    (matcherDelimiters.FollowingDelimiters != null && matcherDelimiters.FollowingDelimiters.Count > 0))
                {
                    if (finalTermSelection[finalTermSelection.Count - 1].HasCategories(new[] { "Preposition", "Lowercase" }) && (finalTermSelection.Count <= 1 || !StringHelper.HyphenStrings.Contains(finalTermSelection[finalTermSelection.Count - 2].Text)))
                        finalTermSelection.Clear();
                }
                else
                {
                    if (finalTermSelection[finalTermSelection.Count - 1].HasCategories(new[] { "Preposition", "Lowercase" }) &&
                        (finalTermSelection.Count <= 1 || !StringHelper.HyphenStrings.Contains(finalTermSelection[finalTermSelection.Count - 2].Text)))
                    {
                        // Formatting-only match: if the trailing preposition shares a font style
                        // bit and the underline style with the matcher, the formatting runs past
                        // the term and the term is rejected; otherwise only the preposition is
                        // dropped.
                        if ((finalTermSelection[finalTermSelection.Count - 1] is ISequentialTokenPlus lastFinalTermPlus) &&
                            ((matcherDelimiters.FontStyle & lastFinalTermPlus.FontStyle) > 0) &&
                            matcherDelimiters.FontUnderlineStyle == lastFinalTermPlus.FontUnderlineStyle)
                        {
                            finalTermSelection.Clear();
                        }
                        else
                        {
                            finalTermSelection.RemoveAt(finalTermSelection.Count - 1);
                        }
                    }

                    if (finalTermSelection.Count > 0)
                    {
                        // Operator precedence groups this as (a style is set and it is not exactly
                        // Italic) or an underline is set. In that case a term made only of
                        // potential references is rejected.
                        if (matcherDelimiters.FontStyle != EFontStyle.None && matcherDelimiters.FontStyle != EFontStyle.Italic ||
                            matcherDelimiters.FontUnderlineStyle != EFontUnderlineStyle.None)
                        {
                            var allReferences = true;
                            foreach (var finalTerm in finalTermSelection)
                            {
                                if (finalTerm.HasCategory(Shared.PotentialReferenceCategories)) continue;
                                allReferences = false;
                                break;
                            }
                            if (allReferences)
                                finalTermSelection.Clear();
                        }
                    }
                }
            }

            // A term needs at least one Word or MixedLettersAndDigits token.
            if (finalTermSelection.Count > 0)
            {
                var hasWordOrMath = false;
                foreach (var finalTerm in finalTermSelection)
                {
                    if (!finalTerm.HasCategory("Word", "MixedLettersAndDigits")) continue;
                    hasWordOrMath = true;
                    break;
                }
                if (!hasWordOrMath)
                    finalTermSelection.Clear();
            }

            if (finalTermSelection.Count > 1)
            {
                // make sure all words are within the same sentence
                var selectedSentence = -1;
                // Only following delimiters: the term is rejected when the token after it belongs
                // to another sentence, and otherwise narrowed to its last token's sentence.
                if ((matcherDelimiters.FollowingDelimiters != null) && (matcherDelimiters.PrecedingDelimiters != null)
                        && (matcherDelimiters.PrecedingDelimiters.Count == 0) && (matcherDelimiters.FollowingDelimiters.Count > 0))
                {
                    var proxyFirstLastOrFirst = finalTermSelection.Last();
                    if (proxyFirstLastOrFirst.Next != null && proxyFirstLastOrFirst.Next.SentenceNumber != proxyFirstLastOrFirst.SentenceNumber)
                    {
                        finalTermSelection.Clear();
                    }
                    selectedSentence = proxyFirstLastOrFirst.SentenceNumber;
                }
                else if ((matcherDelimiters.FollowingDelimiters != null) && (matcherDelimiters.PrecedingDelimiters != null) &&
                         (matcherDelimiters.PrecedingDelimiters.Count > 0) && (matcherDelimiters.FollowingDelimiters.Count == 0))
                {
                    // Only preceding delimiters: the term is rejected when the token before it
                    // belongs to another sentence, and otherwise narrowed to its first token's
                    // sentence.
                    var proxyFirstLastOrFirst = finalTermSelection.First();
                    if (proxyFirstLastOrFirst.Previous != null && proxyFirstLastOrFirst.Previous.SentenceNumber != proxyFirstLastOrFirst.SentenceNumber)
                    {
                        finalTermSelection.Clear();
                    }
                    selectedSentence = proxyFirstLastOrFirst.SentenceNumber;
                }
                else
                {
                    // Both sides or neither side delimited: every token must share the last
                    // token's sentence, or the term is rejected.
                    var theLastSentenceNumber = finalTermSelection.Last().SentenceNumber;
                    for (int i = 0; i < finalTermSelection.Count; i++)
                    {
                        if (finalTermSelection[i].SentenceNumber == theLastSentenceNumber) continue;
                        finalTermSelection.Clear();
                        break;
                    }
                }

                // Narrowing replaces the list only when some tokens lie in another sentence.
                if (selectedSentence >= 0 && finalTermSelection.Count > 0)
                {
                    var retList = new List<ISequentialToken>();
                    for (int j = 0; j < finalTermSelection.Count; j++)
                    {
                        if (finalTermSelection[j].SentenceNumber != selectedSentence) continue;
                        retList.Add(finalTermSelection[j]);
                    }
                    if (finalTermSelection.Count != retList.Count)
                    {
                        finalTermSelection.Clear();
                        finalTermSelection = retList;
                    }
                }
            }

            // RealTokenCount sorts the list and counts the tokens from the first to the last along
            // Next. A mismatch means the term skips tokens of the text, so the span is rebuilt
            // from first to last.
            if (finalTermSelection.Count > 1 && RealTokenCount(finalTermSelection) != finalTermSelection.Count)
            {
                PopulateMissingTokens(finalTermSelection);
            }

            // A one-token term listed among the single-word exclusions is dropped last.
            RemoveSingleWordTermExclusions(finalTermSelection);

            // The comma logic later runs only for terms matched without preceding delimiters.
            runCommaLogicForDefinitionsInLine = matcherDelimiters.PrecedingDelimiters == null || matcherDelimiters.PrecedingDelimiters.Count == 0;
            return finalTermSelection;
        }

        /// <summary>
        /// Splits a single term found with delimiters on at most one side; fully enclosed terms and
        /// lists that already hold wings are returned unchanged.
        /// </summary>
        private List<List<ISequentialToken>> SplitLogicForTermsFoundByOneSideDelimitersLogic(List<List<ISequentialToken>> finalTermSelectionWithWinger,
            MatcherDelimiters matcherDelimiters)
        {
            if (finalTermSelectionWithWinger == null)
                return new List<List<ISequentialToken>>();

            if ((matcherDelimiters.FollowingDelimiters != null) && (matcherDelimiters.PrecedingDelimiters != null) &&
                    (matcherDelimiters.FollowingDelimiters.Count > 0) && (matcherDelimiters.PrecedingDelimiters.Count > 0))
            {
                return finalTermSelectionWithWinger;
            }

            if (finalTermSelectionWithWinger.Count != 1)
            {
                return finalTermSelectionWithWinger;
            }

            var term = finalTermSelectionWithWinger[0];
            return SplitANORLogic(finalTermSelectionWithWinger, matcherDelimiters, term);
        }

        /// <summary>
        /// Splits the term at separators and keeps the pieces when their last words are
        /// plural-related. Otherwise it splits only at an 'and' or 'or' whose formatting differs
        /// from the neighbouring word. That check reads from the right when following delimiters
        /// exist or there is no delimiters object, and from the left when only preceding ones
        /// exist. With neither, the input is returned unchanged.
        /// </summary>
        private List<List<ISequentialToken>> SplitANORLogic(List<List<ISequentialToken>> finalTermSelectionWithWinger, MatcherDelimiters matcherDelimiters, List<ISequentialToken> term)
        {
            var ret = new List<List<ISequentialToken>>();
            var terms = SplitByOrAnd(term);

            if (CheckIfCandidatesArePluralRelated(terms))
            {
                ret.AddRange(terms);
            }
            else if (matcherDelimiters == null || matcherDelimiters.FollowingDelimiters != null && matcherDelimiters.FollowingDelimiters.Count > 0)
            {
                ret.AddRange(SplitByFormatForFollowing(finalTermSelectionWithWinger));
            }
            else if (matcherDelimiters.PrecedingDelimiters != null && matcherDelimiters.PrecedingDelimiters.Count > 0)
            {
                ret.AddRange(SplitByFormatForPreceeding(finalTermSelectionWithWinger));
            }
            else if (finalTermSelectionWithWinger != null)
            {
                ret.AddRange(finalTermSelectionWithWinger);
            }

            return ret;
        }

        /// <summary>
        /// Returns a new outer list, but the inner lists are the caller's and are trimmed in place:
        /// one bracket is removed from the start and one from the end, where present.
        /// </summary>
        private static List<List<ISequentialToken>> TrimSurroundingEnclosingChars(List<List<ISequentialToken>> terms)
        {
            var ret = new List<List<ISequentialToken>>(terms);
            foreach (var termC in ret)
            {
                if (termC.Count <= 0) continue;
                var theFirst = termC[0];
                if (Characters.TermDelimitersBrackets.Contains(theFirst.Text))
                {
                    termC.RemoveAt(0);
                }
                if (termC.Count <= 0) continue;
                var theLast = termC.Last();
                if (Characters.TermDelimitersBrackets.Contains(theLast.Text))
                {
                    termC.RemoveAt(termC.Count - 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Splits at every separator text, dropping the separators and any empty pieces. Example:
        /// 'Seller and Buyer , Agent' gives Seller, Buyer and Agent.
        /// </summary>
        private static List<List<ISequentialToken>> SplitByOrAnd(List<ISequentialToken> termSelection)
        {
            var ret = new List<List<ISequentialToken>>();
            var current = new List<ISequentialToken>();

            foreach (var item in termSelection)
            {
                if (Separators.Contains(item.Text))
                {
                    if (current.Count > 0)
                    {
                        ret.Add(current);
                        current = new List<ISequentialToken>();
                    }
                    continue;
                }

                current.Add(item);
            }

            if (current.Count > 0)
                ret.Add(current);
            return ret;
        }

        /// <summary>
        /// Works like SplitByOrAnd, except that '/', '&amp;', 'and' and 'or' between two Word
        /// tokens stay inside the term unless the word on one side appears in the
        /// PluralPossessiveHelper list of the other. Commas always split. Example: 'Terms and
        /// Conditions' stays whole unless one word appears in the other's list.
        /// </summary>
        private static List<List<ISequentialToken>> TableSplitByOrAnd(List<ISequentialToken> termSelection)
        {
            var ret = new List<List<ISequentialToken>>();
            var current = new List<ISequentialToken>();

            foreach (var item in termSelection)
            {
                if (Separators.Contains(item.Text))
                {
                    if (item.Text == "/" || item.Text == "&" || string.Compare(item.Text, AND, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item.Text, OR, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Previous and Next are neighbours in the text, which can differ from the
                        // neighbours in this list once footnote references have been left out.
                        if (item.Next != null && item.Next.HasCategory("Word") && item.Previous != null && item.Previous.HasCategory("Word"))
                        {
                            var helper = new PluralPossessiveHelper(item.Previous.Text, true, true, true, false);
                            var positiveAll = helper.ToList();
                            var helper1 = new PluralPossessiveHelper(item.Next.Text, true, true, true, false);
                            var positiveAll1 = helper1.ToList();

                            if (!positiveAll.Contains(item.Next.Text) && !positiveAll1.Contains(item.Previous.Text))
                            {
                                current.Add(item);
                                continue;
                            }
                        }
                    }
                    if (current.Count > 0)
                    {
                        ret.Add(current);
                        current = new List<ISequentialToken>();
                    }
                    continue;
                }

                current.Add(item);
            }

            if (current.Count > 0)
                ret.Add(current);
            return ret;
        }

        /// <summary>
        /// True when at least one later piece ends with a word from the PluralPossessiveHelper list
        /// of the first piece's last word, and no piece fails after one has matched. Pieces that
        /// fail before the first match are tolerated: for pieces A, B and C where only C matches,
        /// the result is true. Pieces from SplitByOrAnd are never empty, so the last-token access
        /// holds.
        /// </summary>
        static bool CheckIfCandidatesArePluralRelated(List<List<ISequentialToken>> terms)
        {
            if (terms == null || terms.Count < 2)
                return false;

            var foundRelationship = false;

            var firstTerm = terms[0];
            var plusses = new PluralPossessiveHelper(firstTerm[firstTerm.Count - 1].Text, true, true, true, false);
            var potentialPluralPossessiveStrings = plusses.ToList();
            for (int i = 1; i < terms.Count; i++)
            {
                var currentTerm = terms[i];
                var currentWord = currentTerm[currentTerm.Count - 1].Text;
                if (potentialPluralPossessiveStrings.Contains(currentWord))
                {
                    foundRelationship = true;
                }
                else
                {
                    if (foundRelationship)
                        return false; // it walked the list and found plurals, but this one is not one
                }
            }

            return foundRelationship;
        }

        /// <summary>
        /// Reads each term left to right. An 'and' or 'or' with the same FormatIdentifier as the
        /// word before it stays inside the piece; any other one splits. Commas are not split here.
        /// Example: an all-bold 'Sales and Marketing' stays whole, while bold 'Seller', plain 'and'
        /// and bold 'Buyer' give two pieces.
        /// </summary>
        private static List<List<ISequentialToken>> SplitByFormatForPreceeding(List<List<ISequentialToken>> termSelection)
        {
            var items = new List<List<ISequentialToken>>();
            foreach (var termSelectionItem in termSelection)
            {
                var current = new List<ISequentialToken>();
                // Empty at the start, so a leading 'and' or 'or' is compared against no format.
                var formatId = string.Empty;

                for (int i = 0; i < termSelectionItem.Count; i++)
                {
                    var item = termSelectionItem[i];
                    if (string.Compare(item.Text, AND, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(item.Text, OR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (item.FormatIdentifier().Equals(formatId))
                        {
                            current.Add(item);
                            continue;
                        }

                        if (current.Count > 0)
                        {
                            items.Add(current);
                            current = new List<ISequentialToken>();
                        }
                        continue;
                    }

                    current.Add(item);
                    formatId = item.FormatIdentifier();
                }

                if (current.Count > 0)
                    items.Add(current);
            }

            return items;
        }

        /// <summary>
        /// Mirror of SplitByFormatForPreceeding that reads from the right, so each link is compared
        /// with the format of the word after it.
        /// </summary>
        private List<List<ISequentialToken>> SplitByFormatForFollowing(List<List<ISequentialToken>> termSelection)
        {
            var items = new List<List<ISequentialToken>>();
            foreach (var termSelectionItem in termSelection)
            {
                var current = new List<ISequentialToken>();
                var formatId = string.Empty;

                for (var i = termSelectionItem.Count - 1; i >= 0; i--)
                {
                    var item = termSelectionItem[i];
                    if (string.Compare(item.Text, AND, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(item.Text, OR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (item.FormatIdentifier().Equals(formatId))
                        {
                            current.Insert(0, item);
                            continue;
                        }

                        if (current.Count > 0)
                        {
                            items.Add(current);
                            current = new List<ISequentialToken>();
                        }
                        continue;
                    }

                    current.Insert(0, item);
                    formatId = item.FormatIdentifier();
                }

                if (current.Count > 0)
                    items.Add(current);
            }

            return items;
        }

        /// <summary>
        /// Sorts the list in place by position and counts the tokens from the first to the last
        /// along Next; the count equals Count only when the list is an unbroken run.
        /// </summary>
        static int RealTokenCount(List<ISequentialToken> listTokens)
        {
            if (listTokens.Count <= 1)
                return listTokens.Count;

            listTokens.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());
            var start = listTokens[0];
            var end = listTokens[listTokens.Count - 1];

            var realCount = 1;
            while (start != null && start != end)
            {
                realCount++;
                start = start.Next;
            }

            return realCount;
        }
        
        /// <summary>
        /// Refills the list with the unbroken run from the first token to the last, leaving out
        /// footnote and endnote references in between; the last token is always added.
        /// </summary>
        static void PopulateMissingTokens(List<ISequentialToken> finalTermSelection)
        {
            if (finalTermSelection.Count <= 1)
                return;

            finalTermSelection.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());

            var start = finalTermSelection[0];
            var end = finalTermSelection[finalTermSelection.Count - 1];
            finalTermSelection.Clear();
            while (start != null && start != end)
            {
                if (!SemanticAides.IsFootnoteOrEndnoteReference(start as ISequentialTokenPlus))
                {
                    finalTermSelection.Add(start);
                }
                start = start.Next;
            }
            finalTermSelection.Add(start);
        }

        /// <summary>
        /// Strips trailing tokens whose text is a following delimiter and reports whether any
        /// stripped token was not a Word. Example: with following delimiters {”}, the match
        /// “Seller” loses its closing quote and the method returns true.
        /// </summary>
        private static bool RemoveFollowingDelimiters(HashSet<string> followingDelimiters, List<ISequentialToken> finalTermSelection)
        {
            var matchAllFollowingDelimiters = false;

            if (followingDelimiters.Count > 0)
            {
                for (int i = finalTermSelection.Count - 1; i >= 0; i--)
                {
                    var token = finalTermSelection[i];
                    if (!followingDelimiters.Contains(token.Text))
                    {
                        break;
                    }
                    finalTermSelection.RemoveAt(i);
                    if (!token.HasCategory("Word"))
                    {
                        matchAllFollowingDelimiters = true;
                    }
                }
            }

            return matchAllFollowingDelimiters;
        }

        /// <summary>
        /// char.IsPunctuation covers quotes, brackets, dashes and similar marks, but not symbols
        /// such as '$'.
        /// </summary>
        static void RemoveFollowingPunctuation(List<ISequentialToken> finalTermSelection)
        {
            while (finalTermSelection.Count > 0 && finalTermSelection[finalTermSelection.Count - 1].Text.Length == 1 && char.IsPunctuation(finalTermSelection[finalTermSelection.Count - 1].Text[0]))
                finalTermSelection.RemoveAt(finalTermSelection.Count - 1);
        }

        static void RemovePrecedingPunctuation(List<ISequentialToken> finalTermSelection)
        {
            while (finalTermSelection.Count > 0 && finalTermSelection[0].Text.Length == 1 && char.IsPunctuation(finalTermSelection[0].Text[0]))
                finalTermSelection.RemoveAt(0);
        }

        /// <summary>
        /// Strips leading tokens whose text is a preceding delimiter. itemCount bounds the loop
        /// because the list shrinks while it runs.
        /// </summary>
        private static Tuple<bool, bool> RemovePrecedingDelimiters(HashSet<string> precedingDelimiters, List<ISequentialToken> finalTermSelection)
        {
            var matchAllPreceedingDelimiters = false;
            var removedPreceedingDelimiters = false;
            if (precedingDelimiters.Count > 0)
            {
                var itemCount = finalTermSelection.Count;
                for (var i = 0; i < itemCount; i++)
                {
                    var token = finalTermSelection[0];
                    if (!precedingDelimiters.Contains(token.Text))
                    {
                        break;
                    }

                    finalTermSelection.RemoveAt(0);
                    removedPreceedingDelimiters = true;
                    if (!token.HasCategory("Word"))
                    {
                        matchAllPreceedingDelimiters = true;
                    }
                }
            }

            return new Tuple<bool, bool>(matchAllPreceedingDelimiters, removedPreceedingDelimiters);
        }

        static void RemoveSingleWordTermExclusions(IList<ISequentialToken> finalTermSelection)
        {
            if (finalTermSelection == null) return;
            if (finalTermSelection.Count == 1 && MicroDictionaries.Shared.TermDefinitionSingleWordTermExclusionsText.Contains(finalTermSelection[0].Text))
                finalTermSelection.Remove(finalTermSelection[0]);
        }

        /// <summary>
        /// If the first non-numbering token of the term's line is in a table and the term's first
        /// token already carries TermDefinition or TermDefinitionALike, the term is cleared. Only a
        /// first token that is a SequentialTokenPlus is checked.
        /// </summary>
        private static void ResetWordsIfAlreadyInDefinition(List<ISequentialToken> finalTermSelection)
        {
            if (finalTermSelection == null) return;
            if (finalTermSelection.Count > 0)
            {
                if (!(finalTermSelection[0] is SequentialTokenPlus first)) return;
                var last = Shared.FindFirstNonNumberingTokenInLine(first);
                if (last != null && last.HasCategory("InTable") && finalTermSelection[0].HasCategory("TermDefinition", "TermDefinitionALike"))
                    finalTermSelection.Clear();
            }
        }

        /// <summary>
        /// Walks the tokens in the given range through the dictionary tree and returns the index of
        /// the last token whose node is a valid leaf, or -1 if there is none. A token with no
        /// matching child leaves the current node unchanged, and the walk moves on to the next
        /// token. A start outside the list, or an end that is inverted or out of range, also gives
        /// -1; an end of -1 means the last token.
        /// </summary>
        private static int FindTokensInDictionary(DictionaryStringTreeNode root, IList<ISequentialToken> tokenList, int startListIndex = 0,
            int endListIndex = -1)
        {
            var tmpDictNode = root;
            var ret = -1;

            if (tokenList == null || startListIndex < 0 || tokenList.Count <= startListIndex)
            {
                return -1;
            }

            if (endListIndex == -1)
            {
                endListIndex = tokenList.Count - 1;
            }
            else if (endListIndex < startListIndex || tokenList.Count <= endListIndex)
            {
                return -1;
            }

            int i;
            for (i = startListIndex; i <= endListIndex; i++)
            {
                if (tmpDictNode == null)
                {
                    break;
                }

                if (tmpDictNode.TryGetChild(tokenList[i].Text, out var tmpChildItem))
                {
                    if (tmpChildItem != null)
                    {
                        if (tmpChildItem.IsValidAsLeaf)
                        {
                            ret = i;
                        }
                        tmpDictNode = tmpChildItem;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Collects the texts of comparers from the end of the matcher backwards, up to the first
        /// comparer without texts. Example: comparers opening-quote text, a category comparer and
        /// closing-quote text give {closing quote} here and {opening quote} in
        /// GetPrecedingDelimiters; if every comparer has texts, both sets hold all of them.
        /// </summary>
        static HashSet<string> GetFollowingDelimiters(TokenSequenceMatcherPlus matcher)
        {
            var followingDelimiters = new HashSet<string>();
            for (var j = matcher.Comparers.Count - 1; j >= 0; j--)
            {
                if (matcher.Comparers[j].Texts == null)
                    break;

                foreach (var text in matcher.Comparers[j].Texts)
                {
                    followingDelimiters.Add(text);
                }
            }
            return followingDelimiters;
        }

        /// <summary>
        /// Mirror of GetFollowingDelimiters, collecting from the front.
        /// </summary>
        static HashSet<string> GetPrecedingDelimiters(TokenSequenceMatcherPlus matcher)
        {
            var precedingDelimiters = new HashSet<string>();
            for (var j = 0; j < matcher.Comparers.Count; j++)
            {
                if (matcher.Comparers[j].Texts == null)
                    break;

                foreach (var text in matcher.Comparers[j].Texts)
                {
                    precedingDelimiters.Add(text);
                }
            }
            return precedingDelimiters;
        }

        /// <summary>
        /// Union of the suggested categories of the matcher's ITokenComparerPlus comparers, limited
        /// to validTokenCategories.
        /// </summary>
        static HashSet<string> GetRequestedCapitalization(TokenSequenceMatcherPlus longestSequenceMatcher, HashSet<string> validTokenCategories)
        {
            var returnValue = new HashSet<string>();
            foreach (var comparer in longestSequenceMatcher.Comparers)
            {
                if (!(comparer is ITokenComparerPlus tokenComparer))
                    continue;

                foreach (var validTokenCategory in validTokenCategories)
                {
                    if (tokenComparer.SuggestedCategories != null && tokenComparer.SuggestedCategories.Contains(validTokenCategory))
                    {
                        returnValue.Add(validTokenCategory);
                    }
                }
            }

            return returnValue;
        }
        #endregion 

        #region Capitalization Validation

        /// <summary>
        /// Categories that mark a token as text or a number, rather than a delimiter, in the wing
        /// search.
        /// </summary>
        private static readonly HashSet<string> TextAndNumberCategories = new HashSet<string>(new[] {
            "Integer",
            "DotNumber",
            "Capitalized",
            "MixedCase",
            "Uppercase",
            "Lowercase"
        });

        /// <summary>
        /// Only these suggested categories count as capitalization requests, including the
        /// Conditionally ones set by MarkHyphenatedConditionalCategories.
        /// </summary>
        private static readonly HashSet<string> ValidRequestCategories = new HashSet<string>(new[] {
            "Lowercase",
            "Uppercase",
            "MixedCase",
            "Capitalized",
            "Integer",
            "IntegerWithCommas",
            "MixedLettersAndDigits",
            "SingleLetter",
            "ConditionallyMixedCase",
            "ConditionallyCapitalized",
            "ConditionallyUppercase"
        });

        /// <summary>
        /// Split points for SplitByOrAnd and TableSplitByOrAnd, matched ignoring case.
        /// </summary>
        private static readonly HashSet<string> Separators = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            AND, OR, Characters.Coma.ToString(), "/", "&"
        };

        /// <summary>
        /// Builds one TableDefinitions result per term in each line of the first meaningful column;
        /// both meaningful cells must exist in the row. In each line, leading lowercase
        /// prepositions and footnote references are left out, and the rest is split with
        /// TableSplitByOrAnd. Each piece is trimmed to a span that starts at its first word-like
        /// token. It then loses a trailing colon and, in unlabeled tables, a lone preposition.
        /// </summary>
        private static List<TokenResult> GetTableRowTerms(Row row, int firstMeaningfulColumn, int secondMeaningfulColumn, bool labeledTable)
        {
            var ret = new List<TokenResult>();
            if (row == null || !row.Cells.ContainsKey(firstMeaningfulColumn) || !row.Cells.ContainsKey(secondMeaningfulColumn))
                return ret;

            foreach (var articleWithTitleAndDefinitionRowParagraph in row.Cells[firstMeaningfulColumn].Lines)
            {
                var noneReferenceTokens = new List<ISequentialTokenPlus>();
                var foundReference = false;
                foreach (var token in articleWithTitleAndDefinitionRowParagraph.Value)
                {
                    // Only the leading run of prepositions is skipped; prepositions later in the
                    // line are kept.
                    if (!foundReference)
                    {
                        if (token.HasCategories(new[] { "Preposition", "Lowercase" }))
                            continue;
                        foundReference = true;
                    }
                    if (SemanticAides.IsFootnoteOrEndnoteReference(token))
                        continue;
                    noneReferenceTokens.Add(token);
                }

                //Assignment of the list of tokens that are not footnote references
                List<ISequentialToken> selectedDef = noneReferenceTokens.ToList<ISequentialToken>();

                //The List of term definitions is populated by separating character fields as or or 'and' castings
                var selectedTerms = TableSplitByOrAnd(selectedDef);

                foreach (var term in selectedTerms)
                {
                    if (term.Count <= 0)
                        continue;                    

                    var termTokens = new List<IToken>();
                    var actualTokenResult = new TokenResult(termTokens, MicroEngineGroupNames.GroupsByGroup[EGroupName.TableDefinitions].GroupNameId,
                        null, null, TokenResultSeverity.Info);

                    // Index of the first Word, MathNumber or MixedLettersAndDigits token, or 0
                    // when there is none.
                    int indexFrom = 0;
                    for (var i = 0; i < term.Count; i++)
                    {
                        if (!term[i].HasCategory("Word", "MathNumber", "MixedLettersAndDigits"))
                            continue;

                        indexFrom = i;
                        break;
                    }

                    //calculates the max actual token for a tuple
                    int maxIndexTo = term.Count - 1;
                    // Scanning back from the end, a word-like token ends the span there. A
                    // non-word token instead ends the span at itself when an earlier token in the
                    // span opens a pair it closes. Example: 'Term ( TD )' keeps the closing
                    // bracket, while 'Term :' ends at 'Term'.
                    for (var j = term.Count - 1; j >= indexFrom; j--)
                    {
                        if (term[j].HasCategory("Word", "MathNumber", "MixedLettersAndDigits"))
                        {
                            maxIndexTo = j;
                            break;
                        }

                        int indexTo = -1;
                        for (int i = j - 1; i >= indexFrom; i--)
                        {
                            if (term[i] != null && term[i].Text.Length == 1
                                            && StringHelper.EnclosingPunctuationPairCharacters.ContainsKey(term[i].Text[0]))
                            {
                                if (term[j].Text[0] == StringHelper.EnclosingPunctuationPairCharacters[term[i].Text[0]])
                                {
                                    indexTo = j;
                                    break;
                                }
                            }
                        }
                        if (indexTo > -1)
                        {
                            maxIndexTo = indexTo;
                            break;
                        }
                    }


                    for (int i = 0; i < term.Count; i++)
                    {
                        if (term[i] == null)
                            continue;

                        if (i < indexFrom || i > maxIndexTo)
                            continue;

                        termTokens.Add(term[i]);
                    }
                    // A colon left at the end of the span is removed.
                    if (termTokens[termTokens.Count - 1].Text == Characters.Colon.ToString())
                    {
                        termTokens.RemoveAt(termTokens.Count - 1);
                    }

                    if (termTokens.Count > 2 && termTokens[0].Text.Length == 1 
                            && termTokens[termTokens.Count - 1].Text.Length == 1
                            && StringHelper.EnclosingPunctuationPairCharacters.ContainsKey(termTokens[0].Text[0]))
                    {
                        termTokens.RemoveAt(termTokens.Count - 1);
                        termTokens.RemoveAt(0);                        
                    }

                    // A single token that is not word-like is not a term.
                    if (termTokens.Count == 1 && !termTokens[0].HasCategory("Word", "MathNumber", "MixedLettersAndDigits"))
                    {
                        termTokens.RemoveAt(0);
                    }

                    //in case this is a table we need to verify that there are not preposition starting the term
                    if (!labeledTable && termTokens.Count == 1 && termTokens[0].HasCategory("Preposition"))
                        termTokens.RemoveAt(0);

                    // Only pieces left with tokens become results; the result object was created
                    // with termTokens before that list was filled.
                    if (termTokens.Count > 0)
                        ret.Add(actualTokenResult);
                }
            }
            return ret;
        }
        #endregion
    }
}
