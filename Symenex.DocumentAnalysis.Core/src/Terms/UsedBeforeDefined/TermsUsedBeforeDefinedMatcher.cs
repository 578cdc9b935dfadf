/*
 * Reports terms that appear earlier in a document than the in-line definition that defines them,
 * when the earlier sentence also has a non-excluded lowercase word. ProcessTokens takes a mixed
 * list of results and builds a lookup of the forms of terms defined in a section. It then walks
 * the TermDefinition items in ascending position order and compares each child occurrence with the
 * definition's first token. Each flagged definition becomes one warning, anchored on the
 * definition text, with one child per early occurrence. The alreadyIncluded set carries word forms
 * between iterations so that later definitions with those forms are skipped.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedBeforeDefined
{
    internal static class TermsUsedBeforeDefinedMatcher
    {
        /// <summary>
        /// Returns an empty list on null input or when no TermDefinition items exist. Otherwise it
        /// returns one result for each definition that has at least one qualifying earlier
        /// occurrence among its children.
        /// </summary>
        internal static List<TokenResult> ProcessTokens(List<TokenResult> listTermsDefinitions)
        {
            var returnList = new List<TokenResult>();

            if (listTermsDefinitions == null)
            {
                return returnList;
            }

            // Nothing to report without candidates among the in-line definitions.
            var listUsedBeforeDefinedTerms = listTermsDefinitions.Where(x => x.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinition]
                .GroupNameId).ToList();
            if (listUsedBeforeDefinedTerms.Count == 0)
            {
                return returnList;
            }

            // A term whose plural, possessive and similar forms land in this set counts as defined
            // in a section, so definitions with that exact Text are never reported.
            var definedInSectionLookupHashset = GenerateDefinedInSectionLookupHashset(
                listTermsDefinitions.Where(x => x.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.PotentialDefinedTermsInSection].GroupNameId).ToList());

            // Ascending position order makes the earliest definition of a term the first one
            // examined, so later definitions with the same Text can be skipped through
            // alreadyIncluded.
            listUsedBeforeDefinedTerms.Sort(Comparisons.GetCompareTokenResultPositionAsc());

            // Holds the word forms of each definition that had at least one child occurrence
            // failing the test below; it is checked against the Text of every later definition.
            var alreadyIncluded = new HashSet<string>();
            foreach (var listItem in listUsedBeforeDefinedTerms)
            {
                if (listItem.Children == null || definedInSectionLookupHashset.Contains(listItem.Text)
                    || alreadyIncluded.Contains(listItem.Text))
                {
                    continue;
                }

                TokenResult parentTokenResult = null;

                // The first token of the definition's first text source is the reference point;
                // its DocumentId, StoryType, Id and LineNumber are compared with every occurrence.
                ITokenResultPhrase listItemTextSource = listItem.TextSources[0];
                if (listItemTextSource == null || listItemTextSource.Tokens == null || listItemTextSource.Tokens.Count == 0)
                {
                    continue;
                }

                var startingToken = listItemTextSource.Tokens[0] as SequentialTokenPlus;
                if (startingToken == null)
                {
                    continue;
                }

                foreach (ITokenResult childToken in listItem.Children)
                {
                    foreach (ITokenResultPhrase tokenResult in childToken.TextSources)
                    {
                        if (tokenResult.Tokens == null || tokenResult.Tokens.Count <= 0)
                        {
                            continue;
                        }

                        var token = tokenResult.Tokens[0] as SequentialTokenPlus;
                        if (token == null)
                        {
                            continue;
                        }

                        if (token.DocumentId == startingToken.DocumentId && token.StoryType == startingToken.StoryType
                            && token.Id < startingToken.Id && token.LineNumber != startingToken.LineNumber
                            && Shared.AnyNonExcludedSentenceWordIsLowercase(token))
                        {
                            // The parent is created lazily from the first qualifying child, so a
                            // definition with no early use produces nothing. Its message fields
                            // come from that child, and its text source, a copy of the definition
                            // phrase, is marked as the anchor.
                            if (parentTokenResult == null)
                            {
                                parentTokenResult = new TokenResult(new List<IToken>(),
                                    MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsUsedBeforeBeingDefinedTermsUsedInSentenceWithLowercase].GroupNameId)
                                {
                                    Message = childToken.Message,
                                    MessageTitle = childToken.MessageTitle,
                                    Text = childToken.Text,
                                    DiagnosticMessage = childToken.DiagnosticMessage,
                                    EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermsUsedBeforeBeingDefinedTermsUsedInSentenceWithLowercase].EngineName,
                                    ExpressionLevel = childToken.ExpressionLevel,
                                    HelpUrl = childToken.HelpUrl,
                                    OnlyShowIfDiagnosticsEnabled = childToken.OnlyShowIfDiagnosticsEnabled,
                                    CustomSortOrder = childToken.CustomSortOrder,
                                    Severity = TokenResultSeverity.Warning,
                                };
                                parentTokenResult.AddToTextSources(ListInstance(listItemTextSource));
                                parentTokenResult.TextSources[0].Anchor = true;
                                parentTokenResult.Children = new List<ITokenResult>();
                            }

                            // Each qualifying occurrence becomes its own child warning, carrying a
                            // copy of that occurrence's phrase tokens.
                            var newTokenResult = new TokenResult(new List<IToken>(), parentTokenResult.GroupNameId)
                            {
                                Message = childToken.Message,
                                MessageTitle = childToken.MessageTitle,
                                Text = childToken.Text,
                                DiagnosticMessage = childToken.DiagnosticMessage,
                                EngineName = parentTokenResult.EngineName,
                                ExpressionLevel = childToken.ExpressionLevel,
                                HelpUrl = childToken.HelpUrl,
                                OnlyShowIfDiagnosticsEnabled = childToken.OnlyShowIfDiagnosticsEnabled,
                                CustomSortOrder = childToken.CustomSortOrder,
                                Severity = TokenResultSeverity.Warning,
                            };
                            newTokenResult.AddToTextSources(ListInstance(tokenResult));
                            parentTokenResult.Children.Add(newTokenResult);
                        }
                        else
                        {
                            // Any non-qualifying occurrence, including later uses, adds the
                            // definition's forms to alreadyIncluded. The loop still continues, and
                            // children already collected for the current definition are kept.
                            GetPluralizedSingularizedEtc(listItem, alreadyIncluded);
                        }
                    }
                }

                if (parentTokenResult != null)
                {
                    // Orders the parent's text sources by descending position before the parent is
                    // returned.
                    parentTokenResult.TextSources.Sort(Comparisons.GetCompareTokenResultPhrasePositionDesc());
                    returnList.Add(parentTokenResult);
                }
            }

            return returnList;

        }

        /// <summary>
        /// Collects the forms of every section-defined term into one set, so ProcessTokens can test
        /// each definition's Text with a single hash lookup.
        /// </summary>
        private static HashSet<string> GenerateDefinedInSectionLookupHashset(List<TokenResult> listTermsDefinedInSection)
        {
            var definedInSectionLookupHashset = new HashSet<string>();

            foreach (var definitionDefinedInSection in listTermsDefinedInSection)
            {
                GetPluralizedSingularizedEtc(definitionDefinedInSection, definedInSectionLookupHashset);
            }

            return definedInSectionLookupHashset;
        }

        /// <summary>
        /// Adds every string that PluralPossesiveHelperLastToken yields for the tokens of the last
        /// text source. A result with no text sources or null tokens adds nothing, and duplicates
        /// collapse in the set.
        /// </summary>
        private static void GetPluralizedSingularizedEtc(TokenResult definitionDefinedInSection, HashSet<string> definedInSectionLookupHashset)
        {
            if (definitionDefinedInSection.TextSources == null || definitionDefinedInSection.TextSources.Count == 0)
            {
                return;
            }

            var definitionSourceTokens = definitionDefinedInSection.TextSources[definitionDefinedInSection.TextSources.Count - 1].Tokens;
            if (definitionSourceTokens == null)
            {
                return;
            }

            foreach (string plural in new PluralPossesiveHelperLastToken(definitionSourceTokens))
            {
                definedInSectionLookupHashset.Add(plural);
            }
        }

        /// <summary>
        /// Copies a phrase's tokens into a new list so each new result owns its token list; both
        /// callers have already checked that Tokens is non-null.
        /// </summary>
        private static List<IToken> ListInstance(ITokenResultPhrase tokenResultPhrase)
        {
            var tokens = new List<IToken>();

            foreach (IToken token in tokenResultPhrase.Tokens)
            {
                tokens.Add(token);
            }

            return tokens;
        }
    }
}
