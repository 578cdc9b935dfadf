/*
 * Keeps a per-document cache of numbered references, loads references into it, and answers which
 * reference holds a given token. The loaders build Reference objects from token runs and pass them
 * through AddToIndexing, which fills the document index, the story-line index and the
 * token-to-reference map. Other loaders fill the cluster, clause, broken and external maps, or
 * build the tree under ReferencesHierarchy from a parsed token result. GetReferenceContaining
 * checks the paragraph's own targets, then table rows, then indentation against the lineage of
 * earlier references. The placement helpers share a ReferenceNodeStack of loaded nodes: each one
 * finds a node, pops everything above it, and attaches the reference as that node's sibling or
 * child.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    // a cache that is comprised of references certain for the current document
    public partial class ReferencesManager
    {
        /// <summary>
        /// Splits one paragraph into runs of adjacent term tokens. Walking stops at the end of the
        /// token chain or at the first token whose StoryLineNumber differs from the start token's.
        /// Consecutive tokens for which HasCategory("TermInstance", "TermDefinitionDelimiter") is
        /// true form one group, and any other token closes the open group. Example: A(term) B(term)
        /// x C(term) gives [A,B] and [C]. Returns null for a null start token, and an empty list
        /// when no token qualifies.
        /// </summary>
        public List<TokenGroup<ISequentialTokenPlus>> GetTermInstancesInParagraph(ISequentialTokenPlus firstTokenParagraph)
        {
            // Stays null unless a start token is given, so callers can tell "no paragraph" apart
            // from "no terms".
            List<TokenGroup<ISequentialTokenPlus>> results = null;
            if (firstTokenParagraph != null)
            {
                results = new List<TokenGroup<ISequentialTokenPlus>>();
                List<ISequentialTokenPlus> currentTerm = new List<ISequentialTokenPlus>();

                // following is done to reduce implementation of checks for tokens that cross paragraph boundaries
                for (ISequentialTokenPlus tokenPlus = firstTokenParagraph; tokenPlus != null && tokenPlus.StoryLineNumber == firstTokenParagraph.StoryLineNumber; tokenPlus = tokenPlus.Next as ISequentialTokenPlus)
                {
                    if (tokenPlus.HasCategory("TermInstance", "TermDefinitionDelimiter"))
                    {
                        currentTerm.Add(tokenPlus);
                    }
                    else
                    {
                        // this is likely a multi-term definition, but there shouldn't be other term instances in between a multi-term
                        if (currentTerm.Count > 0)
                        {
                            results.Add(new TokenGroup<ISequentialTokenPlus>(currentTerm));
                            // A fresh list is started so that later tokens are not added to the
                            // list just handed to the finished group.
                            currentTerm = new List<ISequentialTokenPlus>();
                        }
                        continue;
                    }
                } // end for (token = firstTokenParagraph;
                // A run that reaches the end of the paragraph is never closed inside the loop, so
                // it is flushed here.
                if (currentTerm.Count > 0)
                {
                    results.Add(new TokenGroup<ISequentialTokenPlus>(currentTerm));
                }
            }
            return results;
        } // end public List<TokenGroup<ISequentialTokenPlus>> GetTermInstancesInParagraph(ISequentialTokenPlus firstTokenParagraph)

        /// <summary>
        /// Scans the list from its last entry to its first and returns the first non-null reference
        /// whose adjusted id is below the token's adjusted id. Example: adjusted ids 10, 20, 30 and
        /// a token at 25 skip 30 and return 20. Returns null when either argument is null or no
        /// entry is below the token.
        /// </summary>
        public Reference GetReferencePreceding(References references, ISequentialTokenPlus tokenPlus)
        {
            Reference result = null;
            if (references != null && tokenPlus != null)
            {
                for (int index = references.Count - 1; index >= 0; index--)
                {
                    Reference reference = references[index];
                    if (reference != null && ReferenceCommon.GetAdjustedId(reference.Id) < ReferenceCommon.GetAdjustedId(tokenPlus.Id))
                    {
                        result = reference;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a token's leading space into a level through Reference.CalculateLevel with a step
        /// of 720. Paragraph indent, when present, wins over counted tabs and spaces. Otherwise
        /// each tab counts 720 and each whitespace character counts 52. Example: 2 tabs and 3
        /// spaces give 1440 + 156 = 1596, which is passed in. A token with no indent, tabs or
        /// spaces yields 0 without calling CalculateLevel. The token must not be null.
        /// </summary>
        public int GetLevelEquivalent(ISequentialTokenPlus tokenPlus)
        {
            if (tokenPlus.Indent != null)
            {
                return (int)Reference.CalculateLevel(tokenPlus.Indent.FirstLinePlusLeft, 720);
            }
            int tabConverted = tokenPlus.TabBeforeCount * 720;
            int whiteSpaceConverted = tokenPlus.WhiteSpaceBeforeCount * 52;
            int total = tabConverted + whiteSpaceConverted;
            if (total > 0)
            {
                return (int)Reference.CalculateLevel(total, 720);
            }
            return 0;
        } // end public int GetLevelEquivalent(ISequentialTokenPlus tokenPlus)

        /// <summary>
        /// Fallback lookup for a token whose own paragraph has no reference targets. The parent is
        /// guessed from the nearest earlier paragraph that has targets and from how far the token's
        /// paragraph is indented.
        /// </summary>
        private Reference GetReferenceContainingUsingIndentation(ISequentialTokenPlus tokenPlus)
        {
            Reference result = null;
            if (tokenPlus != null)
            {
                // this could be too greedy as previous paragraph might not contain the actual reference containing the paragraph of concern, but no adverse effects have been reported
                int paragraphNumber = tokenPlus.StoryLineNumber - 1;
                References referencesInPrecedingParagraph = null;
                while (paragraphNumber >= 0 && (referencesInPrecedingParagraph == null || referencesInPrecedingParagraph.Count == 0))
                {
                    referencesInPrecedingParagraph = GetReferenceTargetsInParagraph(paragraphNumber, tokenPlus.StoryType);
                    paragraphNumber--;
                }
                // in desperation, try footnotes
                if (referencesInPrecedingParagraph == null || (referencesInPrecedingParagraph.Count == 0 && tokenPlus.StoryType != DocumentAnalysis.Core.Common.EStoryType.None))
                {
                    Reference reference = ReferencesHierarchy.GetReferencePrecedingTokenId(tokenPlus.Id);
                    if (reference != null)
                    {
                        referencesInPrecedingParagraph = GetReferenceTargetsInParagraph(reference.StoryLineNumber, Common.EStoryType.Footnote);
                    }
                }
                // if found targets in previous paragraph, get the one with the right pedigree
                if (referencesInPrecedingParagraph != null && referencesInPrecedingParagraph.Count > 0)
                {
                    // Only the first target of the found paragraph is used as the starting point.
                    result = referencesInPrecedingParagraph[0];
                    // this loop is done to normalize parent retrieval for inline levels which already has special processing to determine parentage
                    while (result != null && result.Inline)
                    {
                        result = ReferenceNode.GetParentReference(result);
                    }

                    if (result != null)
                    {
                        ISequentialTokenPlus firstToken = RetrievedTokens.GetFirstTokenInSameParagraph(tokenPlus);
                        if (firstToken != null)
                        {
                            // Inside a table, a paragraph in any column other than 0 is measured
                            // from the first token of its row. This lets a row's later cells take
                            // the indentation of its first cell.
                            if (firstToken.TableCell != null && firstToken.TableCell.Column != 0)
                            {
                                ISequentialTokenPlus firstTokenInRow = RetrievedTokens.GetFirstTokenInSameRow(firstToken);
                                if (firstTokenInRow != null && firstTokenInRow.Equals(firstToken) == false)
                                {
                                    firstToken = firstTokenInRow;
                                }
                            }
                            int levelAdjusted = GetLevelEquivalent(firstToken);
                            // Walked from its last entry toward its first. The first non-inline
                            // node whose level fits at or below the token's level becomes the
                            // container.
                            ReferenceNodes currentParentLineageHighestToLowest = result.Node.GetLineage(true, true, ReferencesHierarchy);
                            if (currentParentLineageHighestToLowest != null)
                            {
                                for (int index = currentParentLineageHighestToLowest.Count - 1; index >= 0; index--)
                                {
                                    ReferenceNode currentReference = currentParentLineageHighestToLowest[index];
                                    if (currentReference != null && currentReference.Reference.Inline == false)
                                    {
                                        // A node with explicit indentation is judged only by its
                                        // Level: if that Level is above the token's level the node
                                        // is skipped, and LevelFromWhitespace is not consulted.
                                        // Example: token level 1 and nodes with levels 3, 2, 1
                                        // from the end give the level-1 node.
                                        if (currentReference.Reference.Indentation != null)
                                        {
                                            if (currentReference.Level > levelAdjusted)
                                            {
                                                continue;
                                            }
                                            result = currentReference.Reference;
                                            break;
                                        }
                                        // Without explicit indentation, the whitespace-derived
                                        // level is compared instead, using the same "not deeper
                                        // than the token" rule.
                                        if (currentReference.Reference.LevelFromWhitespace <= levelAdjusted)
                                        {
                                            result = currentReference.Reference;
                                            break;
                                        }
                                    }
                                } // end for (int index = currentParentLineageHighestToLowest.Count - 1; index >= 0; index--)
                                // desperation actions - no where to put it, just place it at the end of result lineage
                                if (result == null || ReferenceNode.IsRootReference(result))
                                {
                                    if (currentParentLineageHighestToLowest.Count > 0)
                                    {
                                        result = currentParentLineageHighestToLowest[currentParentLineageHighestToLowest.Count - 1].Reference;
                                    }
                                }
                            } // end if (currentParentLineageHighestToLowest != null)
                        } // end if (firstToken != null)
                    } // end if (result != null)
                } // end if (referencesInPrecedingParagraph != null && referencesInPrecedingParagraph.Count > 0)
            } // end if (tokenPlus != null)
            return result;
        } // end private Reference GetReferenceContainingUsingIndentation(ISequentialTokenPlus tokenPlus)

        /// <summary>
        /// Finds the reference whose scope holds the token. It tries, in order: targets in the
        /// token's paragraph, the paragraph's first target, the first cell of the same table row,
        /// and indentation. A root result is then swapped for the reference the token itself maps
        /// to, when there is one. Returns null for a null token.
        /// </summary>
        public Reference GetReferenceContaining(ISequentialTokenPlus tokenPlus, Reference.RequirementsMet requirementsMet = null)
        {
            Reference result = null;
            if (tokenPlus != null)
            {
                // get the first reference with a definition(target) in the current paragraph (target tokens can span a larger scope than the reference they reside in)
                References referencesBySortingOrder = GetReferenceTargetsInParagraph(tokenPlus, ReferenceNavigation.Direction.Above, Int16.MaxValue);
                if (referencesBySortingOrder != null && referencesBySortingOrder.Count > 0)
                {
                    // With targets present, the container is the last one whose adjusted id is
                    // below the token's. The token position thus picks among several references in
                    // one paragraph.
                    result = GetReferencePreceding(referencesBySortingOrder, tokenPlus);
                }
                else
                {
                    Reference firstReference = GetFirstReferenceTargetInParagraph(tokenPlus);
                    if (firstReference != null)
                    {
                        // avoid including reference in itself when using number inside the reference (e.g., 1.25 being used for hyperlink inside reference 1.25(a))
                        Reference namedReference = TokenReferenceMap.Get(tokenPlus);
                        // When the first target differs from the token's own reference, result
                        // stays null here and the indentation fallback below decides.
                        if (namedReference != null && namedReference.Equals(firstReference))
                        {
                            result = ReferenceNode.GetParentReference(firstReference);
                        }
                    }
                    else
                    {
                        // No target in the paragraph itself, so the paragraph is measured by the
                        // first cell of its table row, through that cell's last token.
                        ISequentialTokenPlus token = RetrievedTokens.GetLastTokenOfFirstCellInSameRow(tokenPlus);
                        firstReference = GetFirstReferenceTargetInParagraph(token);
                        if (firstReference != null)
                        {
                            result = firstReference;
                        }
                    }
                    if (result == null)
                    {
                        result = GetReferenceContainingUsingIndentation(tokenPlus);
                    }
                }
                // The root is too broad to be useful, so a direct token mapping, when present,
                // takes its place.
                if (result != null && ReferenceNode.IsRootReference(result))
                {
                    Reference rangedReference = TokenReferenceMap.Get(tokenPlus);
                    if (rangedReference != null)
                    {
                        result = rangedReference;
                    }
                }
            }
            return result;
        } //end public Reference GetReferenceContaining(ISequentialTokenPlus tokenPlus, Reference.RequirementsMet requirementsMet = null)

        /// <summary>
        /// Returns the reference that the token itself is mapped to, but only when that reference
        /// reports an outline target type. Otherwise, and for a null token, it returns null.
        /// </summary>
        public Reference GetOutlineReferenceContainingToken(ISequentialTokenPlus tokenPlus)
        {
            // we use the first token because only the first token of an adjacent cluster is reported for only the reference that contained the cluster by the client
            // also, this avoids finding a reference for a term instance cluster when term clusters immediately proceed, but are not within references
            if (tokenPlus != null)
            {
                Reference reference = TokenReferenceMap.Get(tokenPlus);
                if (reference != null && reference.HasTargetOutlineType())
                {
                    return reference;
                }
            }
            return null;
        }

        public Reference GetOldestChild(Reference reference)
        {
            if (reference != null)
            {
                // The oldest child is read from the node of the reference argument.
                ReferenceNode childNode = reference.Node != null ? reference.Node.GetOldestChild() : null;
                if (childNode != null)
                {
                    return childNode.Reference;
                }
            }
            return null;
        }

        /// <summary>
        /// Delegates to the node-position cache; nothing is computed here.
        /// </summary>
        public ReferenceNodePlus GetReferenceNodePosition(ISequentialTokenPlus tokenPlus)
        {
            return ReferenceNodePlusCache.GetReferenceNodePlus(tokenPlus);
        }

        /// <summary>
        /// Registers one reference in the document index (passing true), the story-line index and
        /// the token mapping, in that order. Returns false only for a null reference. Adding the
        /// same reference twice goes to the indexes again, as far as this method is concerned.
        /// </summary>
        public bool AddToIndexing(Reference reference)
        {
            bool result = false;
            if (reference != null)
            {
                ReferencesInDocument.Add(reference, true);
                ReferencesByStoryLineNumber.Add(reference);
                CreateTokenMapping(reference);
                result = true;
            }
            return result;
        } // end public bool AddToIndexing(Reference reference)

        private void SetReferenceInlineAttributes(Reference reference, ref int previousStoryLineNumber, ref bool checkForFirstInlineReference)
        {
            if (reference != null)
            {
                if (reference.StoryLineNumber != previousStoryLineNumber)
                {
                    previousStoryLineNumber = reference.StoryLineNumber;
                    checkForFirstInlineReference = true;
                }
                if (checkForFirstInlineReference && reference.Inline)
                {
                    reference.InlineLeader = true;
                    checkForFirstInlineReference = false;
                }
            }
        } // end private void SetReferenceInlineAttributes(Reference reference, ref int previousStoryLineNumber, ref bool checkForFirstInlineReference)
        /// <summary>
        /// Builds one Reference per numbering run, passing the trailing-punctuation setting. Null
        /// runs and references that report IsEmpty are skipped. The rest are indexed and given
        /// inline-leader flags in list order. Returns how many references were added.
        /// </summary>
        public int LoadReferencesFromDocument(List<List<ISequentialTokenPlus>> numberingInstances)
        {
            int referenceCount = 0;
            if (numberingInstances != null)
            {
                // Starts at -1 so that the first reference, on any line other than -1, is treated
                // as starting a new story line.
                int previousStoryLineNumber = -1;
                bool checkForFirstInlineReference = false;
                for (int index = 0; index < numberingInstances.Count; index++)
                {
                    List<ISequentialTokenPlus> numbering = numberingInstances[index];
                    if (numbering != null)
                    {
                        Reference reference = new Reference(numbering, ReferenceTrailingPunctuationIgnored);
                        if (reference.IsEmpty() == false)
                        {
                            AddToIndexing(reference);
                            SetReferenceInlineAttributes(reference, ref previousStoryLineNumber, ref checkForFirstInlineReference);
                            referenceCount++;
                        }
                    }
                }
            } // end if (numberingInstances != null)
            return referenceCount;
        } // end public int LoadReferencesFromDocument(List<List<ISequentialTokenPlus>> numberingInstances)

        // allows user defined clusters to be dynamically added instead of creating document copy filters or modifying original
        protected Reference AddAppendedNumberingToCache(List<ISequentialTokenPlus> addedReferenceNumbering, References referencesAdded)
        {
            Reference addedReference = null;
            if (addedReferenceNumbering != null && addedReferenceNumbering.Count > 0)
            {
                addedReference = new Reference(addedReferenceNumbering, ReferenceTrailingPunctuationIgnored);
                AddToIndexing(addedReference);
                addedReferenceNumbering.Clear();
                if (referencesAdded != null)
                {
                    referencesAdded.Add(addedReference);
                }
            }
            return addedReference;

        } // end protected Reference AddAppendedNumberingToCache(List<ISequentialTokenPlus> addedReferenceNumbering, References referencesAdded)

        // allows user defined clusters to be dynamically added instead of creating document copy filters or modifying original
        protected References LoadAppendedReferences(List<List<ISequentialTokenPlus>> clusters)
        {
            References referencesAdded = null;
            if (clusters != null && clusters.Count > 0)
            {
                List<ISequentialTokenPlus> addedReferenceNumbering = new List<ISequentialTokenPlus>();
                foreach (List<ISequentialTokenPlus> cluster in clusters)
                {
                    if (cluster != null)
                    {
                        foreach (ISequentialTokenPlus tokenPlus in cluster)
                        {
                            if (tokenPlus != null)
                            {
                                // only include terms that have not already been used to define another reference AND match the certain categories
                                if (TokenReferenceMap.Get(tokenPlus) == null && tokenPlus.HasCategory(CategoriesThatCanBeReferenceClusterAdded))
                                {
                                    addedReferenceNumbering.Add(tokenPlus);
                                }
                                else
                                {
                                    // A token that fails either test ends the current run, so
                                    // tokens on both sides of it are never joined into one
                                    // reference.
                                    AddAppendedNumberingToCache(addedReferenceNumbering, referencesAdded);
                                }
                            }
                        }
                        // A run that lasts to the end of the cluster is flushed here, so runs
                        // never carry over from one cluster to the next.
                        if (addedReferenceNumbering.Count > 0)
                        {
                            AddAppendedNumberingToCache(addedReferenceNumbering, referencesAdded);
                        }
                    }
                }
            } // end if (clusters != null && clusters.Count > 0)
            return referencesAdded;
        } // end protected References LoadAppendedReferences(List<List<ISequentialTokenPlus>> clusters)

        protected void BuildReferenceIndexes()
        {
            ReferencesInDocument.BuildIndexes();
        } // end protected void BuildReferenceIndexes()

        /// <summary>
        /// Loads the clusters into the cluster map, using the token map to link them to references.
        /// Returns the number of values the map holds after loading, not the number passed in.
        /// </summary>
        public int LoadReferenceClusters(List<List<ISequentialTokenPlus>> clusters)
        {
            ReferenceToClusterMap.Load(clusters, TokenReferenceMap);
            return ReferenceToClusterMap.Values.Count;
        } // end public int LoadReferenceClusters(List<List<ISequentialTokenPlus>> clusters)

        public int LoadReferenceDefinitionClusters(List<List<ISequentialTokenPlus>> clusters)
        {
            // Unlike the other loaders, the raw clusters are also appended to
            // ReferenceDefinitions. The returned count is what the definition map holds
            // afterwards.
            ReferenceToDefinitionClusterMap.Load(clusters, TokenReferenceMap);
            ReferenceDefinitions.AddRange(clusters);
            return ReferenceToDefinitionClusterMap.Values.Count;
        } // end public int LoadReferenceDefinitionClusters(List<List<ISequentialTokenPlus>> clusters)

        public int LoadReferenceClauses(List<List<ISequentialTokenPlus>> referenceClauses)
        {
            ReferenceClauseMap.Load(referenceClauses);
            return ReferenceClauseMap.Values.Count;
        } // end public int LoadReferenceClauses(List<List<ISequentialTokenPlus>> referenceClauses)

        public int LoadReferenceBroken(List<List<ISequentialTokenPlus>> brokenReferences)
        {
            ReferenceBrokenMap.Load(brokenReferences);
            return ReferenceBrokenMap.Values.Count;
        } // end public int LoadReferenceBroken(List<List<ISequentialTokenPlus>> brokenReferences)

        public int LoadReferenceExternal(List<List<ISequentialTokenPlus>> references)
        {
            ReferenceExternalTokenMap.Load(references);
            return ReferenceExternalTokenMap.Values.Count;
        } // end public int LoadReferenceExternal(List<List<ISequentialTokenPlus>> references)

        /// <summary>
        /// Recursive, depth-first copy of a token-result tree into reference nodes. Each non-null
        /// child becomes a Reference built from the tokens of its first text source, with no
        /// trailing-punctuation set. It is attached under parentNode before its own children are
        /// loaded beneath it. Recursion depth equals the depth of the result tree.
        /// </summary>
        protected void LoadChildReferencesFromTokenResult(ITokenResult tokenResult, ReferenceNode parentNode)
        {
            if (tokenResult != null && tokenResult.Children != null && parentNode != null)
            {
                foreach (ITokenResult tokenResultChild in tokenResult.Children)
                {
                    if (tokenResultChild != null)
                    {
                        Reference reference = new Reference(TokenGroup<ISequentialTokenPlus>.GetConverted<IToken, ISequentialTokenPlus>(tokenResultChild.TextSources[0].Tokens), (HashSet<char>)null);
                        parentNode.AddChild(reference.Node);
                        LoadChildReferencesFromTokenResult(tokenResultChild, reference.Node);
                    }
                }
            }
        }

        public void LoadReferencesFromTokenResult(Symenex.NaturalLanguageProcessor.TokenResult tokenResult)
        {
            // Acts only on a result whose text is "Root" and whose group name is the SourceLine
            // group id; any other input is ignored. The tree is built under ReferencesHierarchy
            // first, and only then are the hierarchy node and reference maps built from it.
            if (tokenResult != null && tokenResult.Text == "Root" && tokenResult.GroupName == Common.MicroEngineGroupNames.GroupsByGroup[Common.EGroupName.SourceLine].GroupNameId)
            {
                LoadChildReferencesFromTokenResult(tokenResult, ReferencesHierarchy);
                MapHierarchyNodes();
                MapHierarchyReferences();
            }
        } // end public void LoadReferencesFromTokenResult(TokenResult tokenResult)

        /// <summary>
        /// Decides whether two references may sit side by side. With different alignment, only an
        /// outline (non-inline) younger reference may follow an older one that is an inline leader
        /// or is inline but treated as outline. With the same alignment, an outline older reference
        /// needs the same level, and an inline older one needs the same story line. Null arguments
        /// give false.
        /// </summary>
        public static bool CanBeSiblings(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null)
            {
                if (Reference.HasSameAlignment(olderReference, youngerReference) == false)
                {
                    if (youngerReference.Inline == false && (olderReference.InlineLeader == true || olderReference.InlineButTreatedAsOutline == true))
                    {
                        return true;
                    }
                }
                else
                {
                    if (olderReference.Inline == false)
                    {
                        return Reference.HasSameLevel(olderReference, youngerReference);
                    }
                    if (olderReference.StoryLineNumber == youngerReference.StoryLineNumber)
                    {
                        return true;
                    }
                }
            }
            return false;
        } // end public static bool CanBeSiblings(Reference olderReference, Reference youngerReference)

        /// <summary>
        /// Tries to settle which numbering format the reference uses by comparing it with the last
        /// child of each format under each ancestor, from parentReferenceNode up to the root.
        /// Children filed under "Inconclusive" are ignored. A match needs CanBeSiblings, a value
        /// difference within the threshold, and the sibling already using the format that gives the
        /// least difference. The result is whatever the latest SelectAsFormat returned, so a later
        /// match can overwrite an earlier one.
        /// </summary>
        public bool ResolveReferenceTypeByLineage(Reference reference, ReferenceNode parentReferenceNode, decimal differenceThreshold = 1)
        {
            bool resolved = false;

            if (reference != null)
            {
                for (; parentReferenceNode != null; parentReferenceNode = parentReferenceNode.Parent)
                {
                    IEnumerable<KeyValuePair<string, SortedList<int, ReferenceNode>>> childrenByFormat = parentReferenceNode.ChildrenByFormat;
                    {
                        foreach (KeyValuePair<string, SortedList<int, ReferenceNode>> childrenByType in childrenByFormat)
                        {
                            if (childrenByType.Key == "Inconclusive")
                            {
                                continue;
                            }
                            SortedList<int, ReferenceNode> childThisWithSameType = childrenByType.Value;
                            if (childThisWithSameType != null && childThisWithSameType.Count > 0)
                            {
                                // The SortedList orders by key, so the entry at Count - 1 is the
                                // child with the highest key in this format.
                                ReferenceNode referenceNodeSibling = childThisWithSameType.Values[childThisWithSameType.Count - 1];
                                if (CanBeSiblings(referenceNodeSibling.Reference, reference))
                                {
                                    decimal difference;
                                    string formatWithLeastValueDifference = reference.Number.GetFormatWithLeastValueDifference(referenceNodeSibling.Reference.Number, out difference);
                                    decimal differenceAbsolute = Math.Abs(difference);
                                    if (differenceAbsolute <= differenceThreshold && referenceNodeSibling.Reference.Number.Format == formatWithLeastValueDifference)
                                    {
                                        resolved = reference.Number.SelectAsFormat(formatWithLeastValueDifference);
                                        // A gap of exactly 1 stops checking further formats of
                                        // this ancestor only; the climb to higher ancestors
                                        // continues. Example: with the default threshold 1, a
                                        // difference of -1 gives absolute 1, which passes and
                                        // stops; a difference of 0 also passes but does not stop.
                                        if (differenceAbsolute == 1)
                                        {
                                            break; // can only resolve when last child is followed by this reference
                                        }
                                    }
                                }
                            }
                        } // end foreach (KeyValuePair<string, SortedList<int, ReferenceNode>> childrenByType in childrenByFormat)
                    }
                } // end for (; parentReferenceNode != null; parentReferenceNode = parentReferenceNode.Parent)
            } // end if (reference != null)
            return resolved;

        } // end public bool ResolveReferenceTypeByLineage(Reference reference, ReferenceNode parentReferenceNode, decimal differenceThreshold = 1)

        /// <summary>
        /// An outline reference does not nest under a term definition when it has a keyword or when
        /// that definition already has children. In that case every term-definition node on top of
        /// the stack is popped, and the new top, looked up with the hierarchy passed, becomes the
        /// candidate parent. Otherwise the candidate is returned unchanged.
        /// </summary>
        private ReferenceNode UnwindTermDefinitions(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && potentialParentNode != null && nodesLoaded != null && (potentialParentNode.Reference.Type == Reference.ReferenceType.TermDefinition && reference.Inline == false))
            {
                if (reference.HasKeyword() || (potentialParentNode.ChildCount > 0))
                {
                    nodesLoaded.PopWhile(IsReferenceTermDefinition);
                    potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
                }
            }
            return potentialParentNode;
        } // end private ReferenceNode UnwindTermDefinitions(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)

        /// <summary>
        /// Predicate for popping the stack. It is true only when the GUI indents can be compared,
        /// the older node has children or a non-zero hierarchy level, and the older reference is
        /// indented more than the younger. A childless node at level 0 is therefore never popped by
        /// it.
        /// </summary>
        private static bool HasGreaterGuiIndentWithChildrenOrNotRootLevel(Reference olderReference, Reference youngerReference)
        {
            if (Reference.CanCompareGuiIndent(olderReference, youngerReference))
            {
                if (olderReference.Node.ChildCount > 0 || olderReference.Node.LevelForHierarchy > 0)
                {
                    return Reference.HasGreaterGuiIndent(olderReference, youngerReference);
                }
            }
            return false;
        } // end private static bool HasGreaterGuiIndentWithChildrenOrNotRootLevel(Reference olderReference, Reference youngerReference)

        /// <summary>
        /// For outline references, pops nodes that are indented more than the reference, then peeks
        /// the new top as the candidate parent. Inline references and null arguments keep the
        /// candidate unchanged.
        /// </summary>
        private ReferenceNode UnwindDifferentNumberingId(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && potentialParentNode != null && nodesLoaded != null && reference.Inline == false)
            {
                nodesLoaded.PopWhile(reference, HasGreaterGuiIndentWithChildrenOrNotRootLevel);
                potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
            }
            return potentialParentNode;
        } // end private ReferenceNode UnwindDifferentNumberingId(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)

        /// <summary>
        /// Only inline leaders are considered. The token just before the reference's first token is
        /// checked for being absent or on another line. Reaching the last allowed index also sets
        /// checkDistance, so with the distance 1 used here the check passes on the first pass. A
        /// distance of 0 runs no pass and finds no sibling.
        /// </summary>
        private ReferenceNode GetSiblingForInlineContinuation(Reference reference, ReferenceNodeStack nodesLoaded, int maximumDistanceFromStartOfParagraph)
        {
            ReferenceNode sibling = null;
            if (reference != null && reference.Inline == true && reference.InlineLeader == true)
            {
                bool checkDistance = false;
                for (int index = 0; index < maximumDistanceFromStartOfParagraph; index++)
                {
                    ISequentialTokenPlus tokenPlus = reference.FirstToken.Previous as ISequentialTokenPlus;
                    if (tokenPlus == null || tokenPlus.LineNumber != reference.FirstToken.LineNumber || index == (maximumDistanceFromStartOfParagraph - 1))
                    {
                        checkDistance = true;
                        break;
                    }
                }
                if (checkDistance == true)
                {
                    sibling = nodesLoaded.FindNode(reference, IsInlineContinuationSiblingIgnoreLevel);
                }
            }
            return sibling;

        }

        private bool SetReferenceInlineParentIfSiblingWithCorrectLevel(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)
        {
            bool parentAssigned = false;
            // The sibling must also pass HasSameStoryLineNumberAndAlignment, so only nodes on the
            // same story line with the same alignment count. potentialParentNode receives the
            // value PopAllAbove returns even when it is null, and no parent is assigned then.
            ReferenceNode sibling = nodesLoaded.FindNode(reference, IsSiblingIgnoreLevel, Reference.HasSameStoryLineNumberAndAlignment);
            if (sibling != null)
            {
                potentialParentNode = nodesLoaded.PopAllAbove(sibling);
                if (potentialParentNode != null)
                {
                    reference.Node.SetAsSibling(potentialParentNode);
                    parentAssigned = true;
                }
            }
            return parentAssigned;
        }

        // this doesn't find a sibling if it is found lower in the hierarchy or is not specially resolved - a sibling above is loaded as an outlineParent for the time being
        private bool SetReferenceInlineParentIfSameFormatAndLevel(Reference reference, ReferenceNodeStack nodesLoaded, TextComparison.ComparisonResult comparisonResult, ref bool invalidReference, ref bool possibleInvalidReference)
        {
            bool parentAssigned = false;
            ReferenceNode sibling = nodesLoaded.FindNode(reference, HasSameFormat, Reference.HasSameStoryLineNumberAndAlignment);
            if (sibling != null)
            {
                bool siblingIsSpecial = sibling.Reference.IsSpecialGroupValue();
                if (siblingIsSpecial && comparisonResult == TextComparison.ComparisonResult.Preceding)
                {
                    ReferenceNode secondChoiceSibling = nodesLoaded.FindNode(reference, IsReferenceNonSpecialGroupWithSameFormat, Reference.HasSameStoryLineNumberAndAlignment);
                    // A reference whose type has a starting value is never attached by this second
                    // choice or by the fallback below.
                    if (secondChoiceSibling != null && reference.HasTypeWithStartingValue() == false)
                    {
                        nodesLoaded.PopAllAbove(secondChoiceSibling);
                        reference.Node.SetAsSibling(secondChoiceSibling);
                        parentAssigned = true;
                    }
                }
                // if not resolved yet, and if the sibling is not special and neither is the reference
                if (parentAssigned == false && ((siblingIsSpecial == false && reference.HasTypeWithStartingValue() == false && reference.IsSpecialGroupValue() == false)))
                {
                    // these adjacent paragraphs are only identical because there is at least one identical reference within them and it causes an infinite loop, flipping back and forth
                    if (reference.Cluster.IsProbablyInlineReferenceSource(reference, false, ReferenceBetweenPunctuationIsNotTarget))
                    {
                        invalidReference = true;
                    }
                    else
                    {
                        // Here the found node itself becomes the sibling, rather than the node
                        // that PopAllAbove returns as in the sibling-with-level helpers.
                        nodesLoaded.PopAllAbove(sibling);
                        reference.Node.SetAsSibling(sibling);
                        parentAssigned = true;
                        possibleInvalidReference = true;
                    }
                }
            } // end if (sibling != null)
            return parentAssigned;
        } // end private bool SetReferenceInlineParentIfSameFormatAndLevel

        private bool SetReferenceInlineParentIfContinuation(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            bool parentAssigned = false;
            // A distance of 1 limits the search to inline leaders as set up by
            // GetSiblingForInlineContinuation.
            ReferenceNode sibling = GetSiblingForInlineContinuation(reference, nodesLoaded, 1);
            if (sibling != null)
            {
                nodesLoaded.PopAllAbove(sibling);
                reference.Node.SetAsSibling(sibling);
                parentAssigned = true;
            }
            return parentAssigned;
        }
        /// <summary>
        /// Finds a node that qualifies as a sibling at the right level. It pops everything above
        /// it, then makes the reference a sibling of the node that PopAllAbove returns. That node
        /// is also handed back through potentialParentNode, even when it is null.
        /// </summary>
        private bool SetReferenceOutlineParentIfSiblingWithCorrectLevel(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)
        {
            ReferenceNode sibling = nodesLoaded.FindNode(reference, IsSiblingWithCorrectLevel);
            bool parentAssigned = false;
            if (sibling != null)
            {
                potentialParentNode = nodesLoaded.PopAllAbove(sibling);
                if (potentialParentNode != null)
                {
                    reference.Node.SetAsSibling(potentialParentNode);
                    parentAssigned = true;
                }
            }
            return parentAssigned;
        }

        // this will generally find an extant reference with "Inconclusive" type that might have been classified by scanning other references in the stack after being found (guesstimated via references[type].Count == 1)
        private bool SetReferenceOutlineParentIfSameFormatAndLevel(Reference reference, ReferenceNodeStack nodesLoaded, TextComparison.ComparisonResult comparisonResult)
        {
            bool parentAssigned = false;
            // The first choice must also pass HasGreaterOrEqualLevelAndNotSequential; the second
            // choice below only needs HasGreaterOrEqualLevel.
            ReferenceNode sibling = nodesLoaded.FindNode(reference, IsReferenceWithSameFormatAndLevel, Reference.HasGreaterOrEqualLevelAndNotSequential);
            if (sibling != null)
            {
                if (sibling.Reference.IsSpecialGroupValue() && comparisonResult == TextComparison.ComparisonResult.Preceding)
                {
                    ReferenceNode secondChoiceSibling = nodesLoaded.FindNode(reference, IsReferenceNonSpecialGroupWithSameFormat, Reference.HasGreaterOrEqualLevel);
                    if (secondChoiceSibling != null && reference.HasTypeWithStartingValue() == false)
                    {
                        nodesLoaded.PopAllAbove(secondChoiceSibling);
                        reference.Node.SetAsSibling(secondChoiceSibling);
                        parentAssigned = true;
                    }                }
                // A reference whose type has a starting value is never attached here, even when a
                // same-format node exists.
                if (parentAssigned == false && reference.HasTypeWithStartingValue() == false)
                {
                    nodesLoaded.PopAllAbove(sibling);
                    reference.Node.SetAsSibling(sibling);
                    parentAssigned = true;
                }
            }
            return parentAssigned;

        }

        private bool SetReferenceOutlineParentIfSiblingIgnoreLevel(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)
        {
            bool parentAssigned = false;
            ReferenceNode sibling = nodesLoaded.FindNode(reference, IsSiblingIgnoreLevel);
            if (sibling != null)
            {
                // if the reference stored at the sibling node started in a different paragraph, transition it to a non-inline for now so it doesn't change order
                if (sibling.Reference.ParagraphStart != reference.ParagraphStart)
                {
                    sibling.Reference.InlineButTreatedAsOutline = reference.ParagraphStart;
                }
                potentialParentNode = nodesLoaded.PopAllAbove(sibling);
                if (potentialParentNode != null)
                {
                    reference.Node.SetAsSibling(potentialParentNode);
                    parentAssigned = true;
                }
            }
            return parentAssigned;

        } // end private bool SetReferenceOutlineParentIfSiblingIgnoreLevel(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)

        /// <summary>
        /// A node found through the cascading test becomes the parent, not a sibling. The node that
        /// PopAllAbove returns is passed out through potentialParentNode and receives the reference
        /// as a child.
        /// </summary>
        private bool SetReferenceOutlineParentIfCascading(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)
        {
            bool parentAssigned = false;
            ReferenceNode referenceNode = nodesLoaded.FindNode(reference, IsReferenceWithCascadingParentOrValue);
            if (referenceNode != null)
            {
                if (referenceNode.Reference.ParagraphStart != reference.ParagraphStart)
                {
                    referenceNode.Reference.InlineButTreatedAsOutline = reference.ParagraphStart;
                }

                potentialParentNode = nodesLoaded.PopAllAbove(referenceNode);
                if (potentialParentNode != null)
                {
                    reference.Node.SetAsParent(potentialParentNode);
                    parentAssigned = true;
                }
            }
            return parentAssigned;
        } // end private bool SetReferenceOutlineParentIfCascading(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)

        /// <summary>
        /// Same pattern as the cascading case, but the node is found with the auto-reference child
        /// test and no paragraph-start flag is changed.
        /// </summary>
        private bool SetReferenceOutlineParentUsingAutoReference(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)
        {
            bool parentAssigned = false;
            ReferenceNode referenceNodeMatchingOutline = nodesLoaded.FindNode(reference, IsOutlineChildUsingAutoReference);
            if (referenceNodeMatchingOutline != null)
            {
                potentialParentNode = nodesLoaded.PopAllAbove(referenceNodeMatchingOutline);
                if (potentialParentNode != null)
                {
                    reference.Node.SetAsParent(potentialParentNode);
                    parentAssigned = true;
                }
            }
            return parentAssigned;
        } // end private bool SetReferenceOutlineParentUsingAutoReference(Reference reference, ReferenceNodeStack nodesLoaded, ref ReferenceNode potentialParentNode)

        private bool IsReferenceChildOfRoot(Reference reference)
        {
            return (reference != null && reference.Node != null && reference.Node.IsChildOfRoot() == true);
        }
        /// <summary>
        /// Decides whether the reference should be a first-level reference beside the candidate.
        /// The candidate must have an adjacent same-format sibling and no keyword. A level-0
        /// reference passes at once when the candidate is the root, or is a root child with a
        /// non-zero level. Otherwise the candidate must be a root child at level 0, and the two
        /// must: both lack first-level keywords, agree on having a keyword, not cascade, and the
        /// reference number must not be lowercase. Example: reference level 1 fails at the level
        /// check. Both arguments need non-null values with nodes.
        /// </summary>
        private bool IsFirstLevelReference(Reference potentialParentReference, Reference reference)
        {
            if (potentialParentReference.Node.HasAdjacentSiblingWithSameFormat(false) == false)
            {
                return false;
            }
            if (potentialParentReference.HasKeyword() == true)
            {
                return false;
            }
            bool isChildOfRoot = IsReferenceChildOfRoot(potentialParentReference);
            if (reference.Level == 0)
            {
                if (potentialParentReference.Node.IsRoot || (isChildOfRoot == true && potentialParentReference.Level != 0))
                {
                    return true;
                }
            }
            if ((isChildOfRoot == false && potentialParentReference.Level != 0) || reference.Level != 0)
            {
                return false;
            }
            if (isChildOfRoot == false && potentialParentReference.Level != reference.Level)
            {
                return false;
            }
            if (IsReferenceChildOfRoot(potentialParentReference) == false)
            {
                return false;
            }
            if (potentialParentReference.KeywordIsFirstLevel == true || reference.KeywordIsFirstLevel == true)
            {
                return false;
            }
            if (potentialParentReference.HasKeyword() != reference.HasKeyword())
            {
                return false;
            }
            if (Reference.IsCascading(potentialParentReference, reference, true, false, true) == true)
            {
                return false;
            }
            if (reference.Number.HasCategory("Lowercase"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the auto-reference test says the reference is a child of the candidate, it is
        /// attached under the candidate's node within the hierarchy. It returns whether that
        /// happened.
        /// </summary>
        private bool PotentialParentResolvedUsingAutoReference(Reference reference, Reference potentialParentReference)
        {
            if (IsChildUsingAutoReference(potentialParentReference, reference, true, false))
            {
                reference.Node.SetAsParent(potentialParentReference.Node, ReferencesHierarchy);
                return true;
            }
            return false;
        }
        private bool PotentialParentResolvedUsingLevel(Reference reference, Reference potentialParentReference)
        {
            // Applies only when neither reference is typed, neither has explicit indentation, and
            // both levels are non-zero. A level at or above the candidate's, numerically equal or
            // lower, makes a sibling; a deeper level makes a child. Example: reference 2 under
            // candidate 1 becomes a child, while reference 1 beside candidate 2 becomes a sibling.
            if (reference.Typed == false && potentialParentReference.Typed == false && reference.Indentation == null && potentialParentReference.Indentation == null && reference.Level != 0 && potentialParentReference.Level != 0)
            {
                if (reference.Level <= potentialParentReference.Level)
                {
                    reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                }
                else
                {
                    reference.Node.SetAsParent(potentialParentReference.Node, ReferencesHierarchy);
                }
                return true;
            }
            return false;
        }

        private bool IsSiblingBasedOnParent(Reference potentialParentReference, Reference reference)
        {
            // a sibling is resolved by whether or not this reference's own parent is titled same - $l in actconfig
            Reference potentialGrandParentReference = ReferenceNode.GetParentReference(potentialParentReference);
            // True only when both the grandparent (the candidate's parent) and the reference are
            // untyped, and the text of the reference's numbering element parent equals the
            // grandparent's Description. Any null along the way gives false.
            if (potentialGrandParentReference != null && potentialGrandParentReference.Typed == false && reference.Typed == false && reference.NumberingElement != null && reference.NumberingElement.Parent != null && reference.NumberingElement.Parent.Text == potentialGrandParentReference.Description)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks how to attach an inline reference to the candidate, checking in this order. A
        /// case-insensitive ordinal keyword match makes a sibling. Otherwise, a typed reference
        /// whose decorations the candidate can match inconsistently also makes a sibling. Anything
        /// else is attached as the candidate's child.
        /// </summary>
        private void SetAsReferenceInlineParentOrSibling(Reference reference, Reference potentialParentReference, TextComparison.ComparisonResult comparisonResult)
        {
            // if key word in both references matches, treat as sibling regardless of typed decorations (e.g. Art [IV]); match is based on keyword only not format EXCLUDING THE NUMBER EQUIVALENCE
            if (potentialParentReference.HasKeyword() && potentialParentReference.HasMatchingKeywords(reference, false, StringComparison.OrdinalIgnoreCase))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
            }
            // decorated matching avoids incorrectly having to match all system matching (decorated might match entire system, but not visa versa, i.e., ignore key word match as top priority)
            else if (reference.Typed && Reference.IsSiblingWithInconsistentDecorations(potentialParentReference, reference, true))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
            }
            else
            {
                // the following works great for case of legacy where reference has been set as parent to root
                reference.Node.SetAsParent(potentialParentReference.Node, ReferencesHierarchy);
            }
        }
    } // end public partial class ReferencesManager
} // end namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
