/*
 * Finds duplicated term definitions in the user document that are really mentions of the term, and
 * turns them into term instances. Each text source of a duplicated term is tested from its last
 * token, first against the rest of its table row and then against the tokens that follow it on the
 * same line. When a duplicate has both genuine and false definitions, the false ones are retagged,
 * dropped from the definition results and attached as children of each genuine definition. They
 * are also removed from the duplicate and from the term references. The result lists returned by
 * the response are edited in place rather than copied.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.FalseDefinitionDetection
{
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using System.Collections.Generic;
    using System.Linq;

    internal class MicroEngineFalseDefinitionDetection : AEngine
    {
        /// <summary>
        /// A single-character token in this category, like a single-character term delimiter, is
        /// passed over while scanning forward from a definition on its line.
        /// </summary>
        private static readonly List<string> ReferenceSkeepingCategories = new List<string> { "TermDefinitionDelimiter" };
        /// <summary>
        /// Categories that count a token as part of another definition when the paragraph check
        /// follows an and/or chain.
        /// </summary>
        private static readonly List<string> DefinitionCategories = new List<string> { "TermDefinition", "TermFalseDefinition" };
        /// <summary>
        /// Matched case-insensitively in the table check. A token in another column of the
        /// definition's row that equals one of these words marks the definition false.
        /// </summary>
        private static readonly HashSet<string> ReferenceDocumentsPartKeyWords = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase) { "Preamble", "Recitals", "Recital" };
        /// <summary>
        /// Any of these categories on a token in another column of the definition's table row marks
        /// the definition false.
        /// </summary>
        private static readonly List<string> ReferenceCategories = new List<string> { "ReferenceList", "ReferenceManual", "ReferenceListManual", "ReferenceNotFoundManual", "ReferenceDefinitionPrecedingKeyword" };
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                if (document.Id == 0) //THIS IS THE USER DOC
                {
                    //1. Identify Duplicated Terms
                    var duplicatedTermsResult = response.GetExistingSet(document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionDuplicatedTerms].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionDuplicatedTerms].GroupNameId, EResultGroupingType.Text);
                    // Both early returns end Think for all documents, so a missing
                    // duplicated-terms or definitions set means no changes are made.
                    if (duplicatedTermsResult == null || duplicatedTermsResult.TokenResults == null || duplicatedTermsResult.TokenResults.Count == 0) return;
                    var duplicatedTerms = duplicatedTermsResult.TokenResults;
                    List<TokenResult> duplicatedTermsToRemove = new List<TokenResult>();

                    //2. Identify Term Definitions
                    var definitionsTemp = response.GetExistingSet(document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinition].EngineName, string.Empty, EResultGroupingType.InstanceWithUniqueParentsText);
                    if (definitionsTemp == null || definitionsTemp.TokenResults == null || definitionsTemp.TokenResults.Count == 0) return;
                    var definitions = definitionsTemp.TokenResults;

                    //2.1 Identify Term References
                    var referencesTemp = response.GetExistingSet(document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermReference].EngineName, string.Empty, EResultGroupingType.Text);
                    List<TokenResult> references = null;
                    // References are optional. With no reference set, false definitions are still
                    // reassigned, but no reference entries are removed.
                    if (referencesTemp != null && referencesTemp.TokenResults != null) references = referencesTemp.TokenResults;

                    List<TokenResult> itemsToRemoveFromReferences = new List<TokenResult>();

                    foreach (var duplicate in duplicatedTerms)
                    {
                        var okDefinitions = new List<ITokenResultPhrase>();
                        var falseDefinitions = new List<ITokenResultPhrase>();

                        LocateFalseDefinitions(duplicate, okDefinitions, falseDefinitions);

                        // Only a mix is changed. A duplicate whose sources are all false or all
                        // genuine is left as it is, so at least one genuine definition is always
                        // there to receive the false ones as children.
                        if (falseDefinitions.Count > 0 && okDefinitions.Count > 0)
                        {
                            ReasignFalseDefinitionsAsInstances(definitions, okDefinitions, falseDefinitions);

                            // With a single genuine definition left, the term is no longer
                            // duplicated. For example, three sources with two false leave one, so
                            // the duplicate is dropped; one false of three leaves the duplicate in
                            // place with two sources.
                            if (okDefinitions.Count == 1)
                            {
                                duplicatedTermsToRemove.Add(duplicate);
                            }

                            //Remove from section duplicate and References
                            foreach (var falseDefinition in falseDefinitions)
                            {
                                duplicate.TextSources.Remove(falseDefinition);

                                // Remove from Term References
                                if (references != null)
                                {
                                    foreach (var reference in references)
                                    {
                                        foreach (var textSource in reference.TextSources)
                                        {
                                            // A reference matches the false definition when any of
                                            // its text sources has the same lowest token id. The
                                            // break adds each reference at most once per false
                                            // definition.
                                            if (textSource.GetLowestTokenId() == falseDefinition.GetLowestTokenId())
                                            {
                                                itemsToRemoveFromReferences.Add(reference);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //3. Remove Duplicates with NO valid Entries (False Definitions)
                    foreach (var duplicatedItem in duplicatedTermsToRemove)
                    {
                        // Removal waits until the loop over duplicatedTerms has finished, because
                        // changing a List while enumerating it with foreach throws.
                        duplicatedTerms.Remove(duplicatedItem);
                    }

                    //3'. Remove references that have been reassigned
                    if (references != null)
                    {
                        foreach (var itemToRemoveFromReference in itemsToRemoveFromReferences)
                        {
                            // References are removed after their own scan for the same reason; a
                            // reference collected for several false definitions is removed once
                            // per entry.
                            references.Remove(itemToRemoveFromReference);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each false definition, finds the term-definition result whose first token id equals
        /// the false definition's first token id. False definitions with no such result are left
        /// untouched. Matched results are collected and removed only after all false definitions
        /// are processed.
        /// </summary>
        private void ReasignFalseDefinitionsAsInstances(List<TokenResult> termDefinitions, List<ITokenResultPhrase> okDefinitions, List<ITokenResultPhrase> falseDefinitions)
        {
            List<TokenResult> itensToClear = new List<TokenResult>();
            for (int i = 0; i < falseDefinitions.Count; i++)
            {
                TokenResult tokenResult = null;
                foreach (var termDef in termDefinitions)
                {
                    // Indexing Tokens[0] on a false definition holds, because
                    // DetectIfFalseDefinition returns false for empty phrases, so every false
                    // definition has at least one token.
                    if (termDef.TextSources != null && termDef.TextSources.Count > 0 && termDef.TextSources[0].Tokens != null && termDef.TextSources[0].Tokens.Count > 0 && termDef.TextSources[0].Tokens[0].Id == falseDefinitions[i].Tokens[0].Id)
                    {
                        tokenResult = termDef;
                        break;
                    }
                }

                if (tokenResult != null)
                {
                    itensToClear.Add(tokenResult);

                    // Every token of the false definition loses TermDefinition and gains
                    // TermFalseDefinition and TermInstance, so later category checks such as
                    // DefinitionCategories see the new tags.
                    foreach (var item in falseDefinitions[i].Tokens)
                    {
                        item.RemoveCategories("TermDefinition");
                        item.AddCategories("TermFalseDefinition");
                        item.AddCategories("TermInstance");
                    }

                    for (int j = 0; j < okDefinitions.Count; j++)
                    {
                        TokenResult tokenResult2 = null;
                        foreach (var termDef in termDefinitions)
                        {
                            if (termDef.TextSources != null && termDef.TextSources.Count > 0 && termDef.TextSources[0].Tokens != null && termDef.TextSources[0].Tokens.Count > 0 && termDef.TextSources[0].Tokens[0].Id == okDefinitions[j].Tokens[0].Id)
                            {
                                tokenResult2 = termDef;
                                break;
                            }
                        }

                        if (tokenResult2 != null)
                        {
                            // Children are added only when the false definition lies in document
                            // 0. Each child reuses the false definition's tokens and takes the
                            // genuine definition's group id, and one is added to every genuine
                            // definition that has a matching result.
                            if (((IToken)falseDefinitions[i].Tokens[0]).DocumentId == 0)
                            {
                                TokenResult tokenResultChild = new TokenResult(falseDefinitions[i].Tokens, tokenResult2.GroupNameId, null, null, TokenResultSeverity.Warning);

                                if (tokenResult2.Children == null)
                                {
                                    tokenResult2.Children = new List<ITokenResult>();
                                }
                                tokenResult2.Children.Add(tokenResultChild);
                            }
                        }
                    }
                }
            }

            foreach (var item in itensToClear)
            {
                termDefinitions.Remove(item);
            }
        }

        /// <summary>
        /// Every text source goes to exactly one list. A duplicate with no text sources leaves both
        /// lists empty, so Think makes no change for it.
        /// </summary>
        private void LocateFalseDefinitions(TokenResult duplicate, List<ITokenResultPhrase> okDefinitions, List<ITokenResultPhrase> falseDefinitions)
        {
            if (duplicate.TextSources != null && duplicate.TextSources.Count > 0)
            {
                foreach (var item in duplicate.TextSources)
                {
                    bool detectIfFalseDefinition = DetectIfFalseDefinition(item);

                    if (detectIfFalseDefinition)
                    {
                        falseDefinitions.Add(item);
                    }
                    else
                    {
                        okDefinitions.Add(item);
                    }
                }
            }
        }

        private bool DetectIfFalseDefinition(ITokenResultPhrase resultPhrase)
        {
            // An empty phrase is treated as a genuine definition.
            if (resultPhrase.Tokens == null || resultPhrase.Tokens.Count == 0) return false;

            // Both checks start from the last token so they look at what follows the whole term.
            // The table check runs first, and a true result from it skips the paragraph check.
            var lastDefinitionToken = resultPhrase.Tokens[resultPhrase.Tokens.Count - 1];

            //1. Detect If it is in a Same Row (Table Row)
            if (DetectIfFalseDefinitionInTable(lastDefinitionToken)) return true;

            //2. Detect if in Same Paragraph
            if (DetectIfFalseDefinitionInParagraph(lastDefinitionToken)) return true;

            return false;
        }

        /// <summary>
        /// Only sequential tokens can be walked, so other token types count as genuine. The scan
        /// stays on the definition's line and decides on the first token that is not a
        /// single-character delimiter. A preceding-keyword category makes the definition false, an
        /// and/or may lead to a chained definition, and any other token makes it genuine.
        /// </summary>
        private bool DetectIfFalseDefinitionInParagraph(IToken lastDefinitionToken)
        //lastdefinitionToken is the last Token of the TermDefinition
        {
            //It is based on the conditions that go with the term definition
            if (!(lastDefinitionToken is ISequentialToken)) return false;

            ISequentialToken nextToken = null;
            nextToken = (ISequentialToken)(lastDefinitionToken);

            bool detectIfFalseDefinition = false;
            int lineNumber = lastDefinitionToken.LineNumber;

            while ((nextToken = nextToken.Next) != null)
            {
                //Same Line
                if (nextToken.LineNumber != lineNumber) break;
                // Because && binds before ||, a token is passed over only when it is one character
                // long and is either a delimiter or in a skipped category; every longer token is
                // examined.
                if (!nextToken.HasCategory(ReferenceSkeepingCategories) && !Characters.TermDelimiters.Contains(nextToken.Text) || nextToken.Text.Length > 1)
                {
                    //A. Detect TermFalseDefinition - In Sentence - Is Preceded By Keyword
                    if (nextToken.HasCategory("ReferenceDefinitionPrecedingKeyword"))
                    {
                        detectIfFalseDefinition = true;
                        break;
                    }

                    //B. Detect TermFalseDefinition - In Sentence - And/Or 
                    if (string.Compare(nextToken.Text, "and", System.StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(nextToken.Text, "or", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (nextToken.Next != null && (nextToken.Next.HasCategory(ReferenceSkeepingCategories) || Characters.TermDelimiters.Contains(nextToken.Text)))
                        {
                            // After the conjunction and a one-character token, the walk moves
                            // through any following definition tokens. If a definition was found,
                            // the check recurses from its last token, so in a chain like A and B,
                            // A is false exactly when B is found false by the same test.
                            if (nextToken.Next.Text.Length == 1)
                            {
                                bool hasDefinition = false;

                                nextToken = nextToken.Next;
                                if (nextToken.HasCategory(DefinitionCategories))
                                    hasDefinition = true;

                                while (nextToken.Next != null && nextToken.Next.HasCategory(DefinitionCategories))
                                {
                                    nextToken = nextToken.Next;
                                    if (!hasDefinition)
                                        hasDefinition = true;
                                }

                                return nextToken != null && hasDefinition ? DetectIfFalseDefinitionInParagraph(nextToken) : false;
                            }
                        }
                        return false;
                    }
                    return false;
                }
            }
            // Reaching the end of the line or of the tokens without a deciding token leaves the
            // result false.
            return detectIfFalseDefinition;
        }

        /// <summary>
        /// The first token of the definition's line must lie in a table cell; otherwise the
        /// definition is treated as genuine.
        /// </summary>
        private bool DetectIfFalseDefinitionInTable(IToken lastDefinitionToken)
        {
            ISequentialTokenPlus currentToken = null;
            ISequentialTokenPlus currentTokenCell = lastDefinitionToken as ISequentialTokenPlus;

            if (currentTokenCell == null) return false;

            currentToken = currentTokenCell;

            // Walks back while the previous token is on the same line. If a previous token is not
            // an ISequentialTokenPlus, the cast gives null and the check below returns false.
            while (currentToken != null)
            {
                //Move back to the first token of the line
                if (currentToken.Previous != null && currentToken.Previous.LineNumber == currentToken.LineNumber)
                {
                    currentToken = currentToken.Previous as ISequentialTokenPlus;
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (currentToken == null || currentToken.TableCell == null) return false;

            TableCell currentTokenTableCell = currentToken.TableCell;

            int lineTableCell = currentToken.LineNumber;

            ISequentialTokenPlus nextToken = currentTokenCell.Next as ISequentialTokenPlus;

            bool detectIfFalseDefinition = false;

            // Example: a row whose first cell holds the definition and whose second cell holds
            // Recitals, or a token in ReferenceList, marks the definition false. Tokens in the
            // definition's own column, and tokens on the line that have no cell, never match.
            while (nextToken != null)
            {
                //A. Obtain next Terms in same Table
                //1) Must be next in same table OR the begining of the next line (The next cell)
                if (nextToken.LineNumber == lineTableCell || nextToken.TableCell != null && currentTokenTableCell.Row == nextToken.TableCell.Row)
                {
                    //2) Skeep tokens found in same cell
                    if (nextToken.TableCell != null && nextToken.TableCell.Column != currentTokenTableCell.Column)
                    {
                        //B. Check if we have reference Categries or reference part words 
                        if (nextToken.HasCategory(ReferenceCategories) || ReferenceDocumentsPartKeyWords.Contains(nextToken.Text))
                        {
                            //Not section duplicated
                            detectIfFalseDefinition = true; break;
                        }
                    }
                }
                else
                {
                    break;
                }

                nextToken = nextToken.Next as ISequentialTokenPlus;
            }
            return detectIfFalseDefinition;
        }
    }
}
