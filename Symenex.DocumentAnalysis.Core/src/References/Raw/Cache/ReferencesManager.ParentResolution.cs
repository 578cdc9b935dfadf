/*
 * Arranges a document's references into a parent/child hierarchy under ReferencesHierarchy, and
 * filters candidate references before that. LoadReferenceTargets walks the references in document
 * order and keeps a ReferenceNodeStack whose top is the current candidate parent. Term definitions
 * go through SetParentForTermDefinition. Other target candidates first get an inconclusive number
 * format settled by ResolveReferenceFormat, then SetParentBasedOnFormat sends them down the inline
 * or the outline path. Both paths try sibling tests against the stack top, may pop the stack, and
 * end by choosing sibling or child. Each placed reference is added to its parent, gets its level
 * corrected, and is pushed so later references can attach to it.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    using DataLayer;
    using Common;
    using Common.Plus;
    using NaturalLanguageProcessor;
    using static NaturalLanguageProcessor.MicroDictionaries;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class ReferencesManager
    {
        #region Set Methods
        /// <summary>
        /// Applies an ordered cascade of rules to decide whether the reference sits beside the
        /// candidate or beneath it. The first rule that matches places the reference and returns,
        /// so earlier rules take precedence over later ones. Only when no rule matches does the
        /// reference become a child of the candidate.
        /// </summary>
        private void SetAsReferenceOutlineParentOrSibling(Reference reference,
                                                          Reference potentialParentReference,
                                                          TextComparison.ComparisonResult comparisonResult)
        {
            // With no usable candidate, or when the candidate is the root, the reference hangs
            // directly under the hierarchy root.
            if (potentialParentReference?.Node == null || potentialParentReference.Node.IsRoot)
            {
                reference.Node.SetAsParent(ReferencesHierarchy);
                return;
            }
            // A true result ends the method without any further placement here.
            if (PotentialParentResolvedUsingLevel(reference, potentialParentReference))
            {
                return;
            }
            if (IsSiblingBasedOnParent(potentialParentReference, reference))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // A keyworded candidate whose keyword matches the reference's keyword is treated as
            // the same series, so the reference becomes its sibling.
            if (potentialParentReference.HasKeyword() &&
                potentialParentReference.HasMatchingKeywords(reference, false))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // Cached because several of the branches below consult it.
            bool referenceHasTypeWithStartingValue = reference.HasTypeWithStartingValue();
            // A heading is kept beside the candidate unless its number type has a starting value.
            if (reference.IsHeading() && !referenceHasTypeWithStartingValue)
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // An outline reference that follows an inline candidate gets several chances here to
            // become that candidate's sibling rather than its child.
            if (potentialParentReference.Inline && !reference.Inline)
            {
                var isSpecialGroupValue = reference.IsSpecialGroupValue();
                // Text that fits the candidate's sequence makes a sibling, unless the reference is
                // a special group value.
                if (TextComparison.IsCompatible(comparisonResult) && !isSpecialGroupValue)
                {
                    reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                    return;
                }
                // These level checks run only when the inline candidate is not itself a child of
                // an inline reference.
                if (!ReferenceNode.IsChildOfInlineReference(potentialParentReference))
                {
                    // With no starting-value type, a parent level is assumed. Otherwise it is
                    // computed against the candidate's own parent, and stays false when that
                    // parent is null.
                    var hasParentLevel = !referenceHasTypeWithStartingValue;
                    if(!hasParentLevel)
                    {
                        var parentReference = ReferenceNode.GetParentReference(potentialParentReference);
                        if(parentReference != null)
                        {
                            hasParentLevel = HasParentLevel(parentReference, reference);
                        }
                    }
                    if (hasParentLevel)
                    {
                        // When the levels are equal, for example both 2, the reference is a
                        // sibling unless it is a special group value.
                        if (potentialParentReference.Level == reference.Level && !isSpecialGroupValue)
                        {
                            reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                            return;
                        }
                        // A candidate that does not lead an inline group cannot own this outline
                        // reference as a child, so the reference goes beside it.
                        if (!potentialParentReference.InlineLeader)
                        {
                            reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                            return;
                        }
                    }
                }
            }
            // Sibling when the text sequence fits and the computed levels of the two references
            // agree.
            if (TextComparison.IsCompatible(comparisonResult) && HasSiblingLevelCalculated(potentialParentReference, reference))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // When the reference is not indented further than the candidate in the layout and it
            // has no nested keyword, it is placed beside the candidate. This holds unless the
            // indent comparison is to be ignored for this pair.
            if (reference.KeywordType != Reference.KeywordCategory.Nested
                && Reference.HasGreaterOrEqualGuiIndent(potentialParentReference, reference)
                && !Reference.IgnoreGuiIndent(potentialParentReference, reference))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // A candidate whose hierarchy level is unreliable yields a sibling only when all five
            // conditions hold. These are: equal-or-greater indent, no cascading, compatible
            // keywords, and the candidate not having a lower-or-equal level than the reference.
            if (potentialParentReference.Node.HasInconsistentHierarchyLevel() &&
                Reference.HasGreaterOrEqualGuiIndent(potentialParentReference, reference) &&
                !Reference.IsCascading(potentialParentReference, reference, true, false) &&
                ReferenceHasEqualOrHigherLevelKeywordRequirements(potentialParentReference, reference) &&
                !HasLowerOrEqualLevel(potentialParentReference, reference))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // For a first-level reference, a sibling is chosen when indents cannot be compared, or
            // when the reference is not indented further than the candidate.
            if (IsFirstLevelReference(potentialParentReference, reference))
            {
                if (!Reference.MeetsGuiIndentComparisonPrerequisites(potentialParentReference, reference) ||
                    Reference.HasGreaterOrEqualGuiIndent(potentialParentReference, reference))
                {
                    reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                    return;
                }
            }
            // Typed references whose decorations differ from the candidate's in a way still read
            // as siblings go beside it.
            if (reference.Typed && Reference.IsSiblingWithInconsistentDecorations(potentialParentReference, reference))
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // Repeats the inline-candidate/outline-reference test without its extra conditions. As
            // a result, this method never makes an outline reference a child of an inline
            // candidate.
            if (potentialParentReference.Inline && !reference.Inline)
            {
                reference.Node.SetAsSibling(potentialParentReference.Node, ReferencesHierarchy);
                return;
            }
            // No rule matched, so the candidate becomes the parent.
            reference.Node.SetAsParent(potentialParentReference.Node, ReferencesHierarchy);
        }

        #endregion Set Methods

        #region isCompatible and correct Methods
        /// <summary>
        /// Decides whether the reference continues the candidate's sequence exactly. Despite its
        /// name, the flag becomes true when both are inline, or when both are outline with equal
        /// Level. For example, two outline references at level 2 set it, levels 2 and 3 clear it,
        /// and inline against outline never sets it. The text comparison must then also be
        /// compatible and following.
        /// </summary>
        private bool IsPerfectMatchForSibling(Reference potentialParent, Reference reference, TextComparison.ComparisonResult comparisonResult)
        {
            bool parentAndReferenceBothInline = false;
            if (potentialParent.Inline == reference.Inline)
            {
                parentAndReferenceBothInline = true;
                if (!potentialParent.Inline && potentialParent.Level != reference.Level)
                {
                    parentAndReferenceBothInline = false;
                }
            }
            if (TextComparison.IsCompatible(comparisonResult)
                &&
                parentAndReferenceBothInline
                &&
                TextComparison.IsFollowing(comparisonResult, true)
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used as the stack predicate in FindParentBasedOnLevel. It is true only when levels can
        /// be compared and the reference has the smaller level number (for example 1 against a
        /// candidate at 3). In addition, either the reference alone has a keyword, or the keywords
        /// match.
        /// </summary>
        private bool ReferenceHasLevelOrKeywordRequirements(Reference potentialParentReference, Reference reference)
        {
            if (potentialParentReference != null && reference != null && CanCompareLevels(potentialParentReference, reference) && reference.Level < potentialParentReference.Level)
            {
                if (!potentialParentReference.HasKeyword() && reference.HasKeyword())
                {
                    return true;
                }
                if (potentialParentReference.HasMatchingKeywords(reference, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the method above, it applies no level test. It is true when only the candidate
        /// has a keyword, or when the keywords match, and false when either argument is null.
        /// </summary>
        private bool ReferenceHasEqualOrHigherLevelKeywordRequirements(Reference potentialParentReference, Reference reference)
        {
            if (potentialParentReference != null && reference != null)
            {
                if (potentialParentReference.HasKeyword() && !reference.HasKeyword())
                {
                    return true;
                }
                if (potentialParentReference.HasMatchingKeywords(reference, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the candidate's node unless the candidate is at neither a parent level nor a
        /// parent indent for the reference and a keyword or term-definition condition holds. In
        /// that case it searches the stack and may pop it. The node it returns is whatever ends up
        /// on top, so callers see both a result and a mutated stack.
        /// </summary>
        private ReferenceNode FindParentBasedOnLevel(Reference potentialParentReference, Reference reference, ReferenceNodeStack nodesLoaded)
        {
            ReferenceNode resultNode = null;
            if (potentialParentReference != null && reference != null && nodesLoaded != null)
            {
                resultNode = potentialParentReference.Node;
                ReferenceNode parentNode = potentialParentReference.Node;
                if (!HasParentLevel(potentialParentReference, reference) && !HasParentIndent(potentialParentReference, reference))
                {
                    // The stack search is triggered by matching keywords, by the reference alone
                    // having a keyword, or by the candidate being a term definition.
                    bool findNode = potentialParentReference.HasMatchingKeywords(reference, false);
                    if (!findNode)
                    {
                        findNode = !potentialParentReference.HasKeyword() && reference.HasKeyword();
                    }
                    if (!findNode)
                    {
                        findNode = potentialParentReference.Type == Reference.ReferenceType.TermDefinition;
                    }
                    if (findNode)
                    {
                        // An inline leader keeps parentNode as the candidate itself, which makes
                        // the test below fail and leaves the stack untouched.
                        if (!potentialParentReference.InlineLeader)
                        {
                            // Search order matters: a node at a parent level is preferred, then a
                            // lower-level outline node, then a node at sibling level.
                            parentNode = nodesLoaded.FindNode(reference, HasParentLevel);
                            if (parentNode == null)
                            {
                                parentNode = nodesLoaded.FindNode(reference, HasLowerLevelAndIsOutline);

                                if (parentNode == null)
                                {
                                    parentNode = nodesLoaded.FindNode(reference, HasSiblingLevel);
                                }
                            }
                        }
                        // Unwinding happens only when the search found a node other than the
                        // candidate.
                        if (parentNode != null && !parentNode.Reference.Equals(potentialParentReference))
                        {
                            // Nodes deeper than the reference are popped first.
                            nodesLoaded.PopWhile(reference, HasGreaterLevel);
                            // Everything above the found node is popped only when every node up to
                            // it satisfies the level-or-keyword predicate. Otherwise the stack
                            // stays as left by the previous pop.
                            if (nodesLoaded.MeetsCriteriaUpToNode(parentNode, reference, ReferenceHasLevelOrKeywordRequirements))
                            {
                                nodesLoaded.PopAllAbove(parentNode);
                            }
                            // The result is the new stack top, which may differ from parentNode
                            // when the full pop was refused.
                            resultNode = nodesLoaded.Peek(ReferencesHierarchy);
                        }
                    }
                }
            }
            return resultNode;
        }

        /// <summary>
        /// True for any non-term-definition, and for a term definition that already has children.
        /// </summary>
        private bool ShouldFindParentBasedOnLevel(Reference potentialParentReference)
        {
            bool shouldFindParentBasedOnLevel = potentialParentReference.Type != Reference.ReferenceType.TermDefinition || potentialParentReference.Node.ChildCount > 0;
            if (!shouldFindParentBasedOnLevel)
            {
                // A childless term definition still qualifies when its paragraph ends in a token
                // outside ReferencePrecedingPunctuationIndicatingChildText, because such text is
                // not taken to introduce child items. A null last token leaves the result false.
                var lastToken = RetrievedTokens.GetLastTokenInSameParagraph(potentialParentReference.LastToken);
                if (lastToken != null && !ReferencePrecedingPunctuationIndicatingChildText.Contains(lastToken.Text))
                {
                    shouldFindParentBasedOnLevel = true;
                }
            }
            return shouldFindParentBasedOnLevel;
        }

        /// <summary>
        /// Tries a fixed sequence of sibling and parent placements against the stack top and stops
        /// at the first that succeeds. potentialParentNode is passed by reference, so a helper that
        /// changes it hands the new node to the helpers after it.
        /// </summary>
        private bool FindParentUsingFormatAndLevel(Reference reference, ReferenceNodeStack nodesLoaded, TextComparison.ComparisonResult comparisonResult)
        {
            if (reference != null && nodesLoaded != null)
            {
                ReferenceNode potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
                if (potentialParentNode != null)
                {
                    Reference potentialParentReference = potentialParentNode.Reference;
                    if (IsPerfectMatchForSibling(potentialParentReference, reference, comparisonResult))
                    {
                        reference.Node.SetAsSibling(potentialParentReference.Node);
                        return true;
                    }
                    if (SetReferenceOutlineParentIfSiblingWithCorrectLevel(reference, nodesLoaded, ref potentialParentNode))
                    {
                        return true;
                    }
                    if (SetReferenceOutlineParentIfSameFormatAndLevel(reference, nodesLoaded,
                                                                                         comparisonResult))
                    {
                        return true;
                    }
                    if (SetReferenceOutlineParentIfSiblingIgnoreLevel(reference, nodesLoaded, ref potentialParentNode))
                    {
                        return true;
                    }
                    if (SetReferenceOutlineParentIfCascading(reference, nodesLoaded, ref potentialParentNode))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only keyworded references can unwind here. A first-level keyword always pops back to the
        /// root, so such a reference starts a new top-level branch.
        /// </summary>
        private ReferenceNode UnwindIfNonMatchingKeyword(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)
        {
            ReferenceNode resultNode = potentialParentNode;
            if (reference != null && potentialParentNode != null && nodesLoaded != null && reference.HasKeyword())
            {
                if (reference.KeywordIsFirstLevel)
                {
                    // Pops every node above the root, so the Peek below yields the root node.
                    nodesLoaded.PopAllAbove(ReferencesHierarchy);
                    resultNode = nodesLoaded.Peek(ReferencesHierarchy);
                }
                else if (reference.KeywordType != Reference.KeywordCategory.Nested)
                {
                    Reference potentialParentReference = potentialParentNode.Reference;
                    // A non-nested keyworded reference also returns to the root when the candidate
                    // has no keyword, the reference is outside a table, and its type has a
                    // starting value (a reference restarting a keyword series).
                    if (potentialParentReference != null && !potentialParentReference.HasKeyword() &&
                        !reference.InTable && reference.HasTypeWithStartingValue())
                    {
                        nodesLoaded.PopAllAbove(ReferencesHierarchy);
                        resultNode = nodesLoaded.Peek(ReferencesHierarchy);
                    }
                }
            }
            return resultNode;
        }

        /// <summary>
        /// Unwinds in a fixed order: term definitions first, then a differing numbering id, then
        /// the keyword rule. Each step receives the node left by the previous one.
        /// </summary>
        private ReferenceNode UnwindNodesLoaded(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded, References referencesInDocument, int startingIndex)
        {
            potentialParentNode = UnwindTermDefinitions(reference, potentialParentNode, nodesLoaded);
            potentialParentNode = UnwindDifferentNumberingId(reference, potentialParentNode, nodesLoaded);
            // If a later reference (from startingIndex on) would continue the candidate's series,
            // the candidate must stay on the stack, so keyword unwinding is skipped.
            if (!DoesReferenceHaveUnloadedSibling(potentialParentNode.Reference, referencesInDocument, startingIndex))
            {
                potentialParentNode = UnwindIfNonMatchingKeyword(reference, potentialParentNode, nodesLoaded);
            }
            return potentialParentNode;
        }

        /// <summary>
        /// Runs the level search only when the candidate does not cascade into the reference.
        /// </summary>
        private ReferenceNode FindParentUsingLevel(Reference reference, ReferenceNode potentialParentNode, ReferenceNodeStack nodesLoaded)
        {
            if (!Reference.IsCascading(potentialParentNode.Reference, reference, true, false))
            {
                // A right-justified heading keeps the current candidate, while any other reference
                // proceeds.
                if ((!reference.IsHeading()) || reference.Justification != EJustfication.Right)
                {
                    // When the candidate's level or hierarchy level is inconsistent, the candidate
                    // node is returned unchanged.
                    if (potentialParentNode.Reference.HasInconsistentLevel() ||
                        potentialParentNode.HasInconsistentHierarchyLevel())
                    {
                        if (ReferenceNode.HasSiblingsWithSameFormat(potentialParentNode.Reference))
                        {
                        }
                    }
                    else
                    {
                        // Levels are trusted only if the reference's own level is reliable and the
                        // candidate qualifies for level-based searching.
                        if (!reference.HasUnreliableLevel() &&
                            ShouldFindParentBasedOnLevel(potentialParentNode.Reference))
                        {
                            potentialParentNode = FindParentBasedOnLevel(potentialParentNode.Reference, reference, nodesLoaded);
                        }
                    }
                }
            }
            return potentialParentNode;
        }

        /// <summary>
        /// Places an outline reference, or returns false when it is judged not to be a target.
        /// LoadReferenceTargets then attaches it through the table fallback without pushing it.
        /// </summary>
        private bool SetReferenceOutlineParent(Reference reference, ReferenceNodeStack nodesLoaded, References referencesInDocument, int startingIndex)
        {
            bool referenceParentWasSet = false;
            if (reference != null && nodesLoaded != null)
            {
                ReferenceNode potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
                if (potentialParentNode != null)
                {
                    Reference potentialParentReference = potentialParentNode.Reference;
                    // The comparison is made once against the original stack top and reused at the
                    // end, even if unwinding has since changed the candidate.
                    TextComparison.ComparisonResult comparisonResult = Reference.GetPlacement(
                        potentialParentReference, reference, true, false, false, StringComparison.OrdinalIgnoreCase);
                    if (FindParentUsingFormatAndLevel(reference, nodesLoaded, comparisonResult))
                    {
                        return true;
                    }
                    // Both rejection tests run only after the format and level placements have
                    // failed, so a reference that fits its sequence is never rejected here.
                    if (LooksLikeAnOutlineReferenceTargetButIsnt(reference, nodesLoaded))
                    {
                        return false;
                    }
                    if (IsNotOutlineReferenceTarget(reference, nodesLoaded))
                    {
                        return false;
                    }
                    // A reference whose text continues the top's sequence and whose type has no
                    // starting value is placed beside it without any unwinding.
                    if (TextComparison.IsCompatible(comparisonResult) && !reference.HasTypeWithStartingValue())
                    {
                        reference.Node.SetAsSibling(potentialParentReference.Node);
                        return true;
                    }
                    // Unwinding pops the shared stack, and the candidate is refreshed from
                    // whatever node comes back.
                    potentialParentNode = UnwindNodesLoaded(reference, potentialParentNode, nodesLoaded, referencesInDocument, startingIndex);
                    if (potentialParentNode != null)
                    {
                        potentialParentReference = potentialParentNode.Reference;
                    }
                    // The level search is skipped when unwinding reached the root or the
                    // reference's own level is inconsistent.
                    if (potentialParentNode != null && !ReferenceNode.IsRootReference(potentialParentReference) && !reference.HasInconsistentLevel())
                    {
                        potentialParentNode = FindParentUsingLevel(reference, potentialParentNode, nodesLoaded);
                        if (potentialParentNode != null)
                        {
                            potentialParentReference = potentialParentNode.Reference;
                        }
                    }
                    // Every reference that gets this far is placed, so the method reports success
                    // whenever the stack had a top.
                    SetAsReferenceOutlineParentOrSibling(reference, potentialParentReference,
                                                                        comparisonResult);
                    referenceParentWasSet = true;
                }
            }
            return referenceParentWasSet;
        }

        /// <summary>
        /// Places an inline reference through a chain of attempts. Each attempt runs only if none
        /// before it succeeded, and two ref flags record whether a helper placed the reference as
        /// an inline or continuation sibling.
        /// </summary>
        private bool SetReferenceInlineParent(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            bool referenceParentWasSet = false;
            if (reference != null && nodesLoaded != null)
            {
                ReferenceNode potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
                if (potentialParentNode != null)
                {
                    Reference potentialParentReference = potentialParentNode.Reference;
                    TextComparison.ComparisonResult comparisonResult = Reference.GetPlacement(potentialParentReference, reference, true, false, false, StringComparison.OrdinalIgnoreCase);
                    bool referenceWasSetAsSiblingInlineReference = false;
                    bool referenceWasSetAsSiblingContinuation = false;

                    // An exact sequence match settles placement at once and bypasses the cluster
                    // check at the end.
                    if (IsPerfectMatchForSibling(potentialParentReference, reference, comparisonResult))
                    {
                        reference.Node.SetAsSibling(potentialParentReference.Node);
                        return true;
                    }
                    referenceParentWasSet = SetReferenceInlineParentIfSiblingWithCorrectLevel(reference, nodesLoaded, ref potentialParentNode);
                    if (!referenceParentWasSet)
                    {
                        referenceParentWasSet =
                            SetReferenceInlineParentIfSameFormatAndLevel(reference, nodesLoaded,
                                comparisonResult, ref referenceWasSetAsSiblingContinuation,
                                ref referenceWasSetAsSiblingInlineReference);
                    }
                    // The continuation attempt runs only when no earlier attempt placed the
                    // reference or flagged it.
                    if (!referenceWasSetAsSiblingContinuation && !referenceWasSetAsSiblingInlineReference && !referenceParentWasSet)
                    {
                        referenceParentWasSet = SetReferenceInlineParentIfContinuation(reference, nodesLoaded);
                    }
                    if (!referenceWasSetAsSiblingContinuation && !referenceWasSetAsSiblingInlineReference && !referenceParentWasSet)
                    {
                        // The fallback placement is skipped when the reference only looks like an
                        // inline target.
                        if (!LooksLikeAnInlineReferenceTargetButIsnt(reference, nodesLoaded))
                        {
                            potentialParentNode = UnwindTermDefinitions(reference, potentialParentNode, nodesLoaded);
                            if (potentialParentNode != null)
                            {
                                potentialParentReference = potentialParentNode.Reference;
                            }
                            // Setting this flag routes the fallback placement through the cluster
                            // check below.
                            referenceWasSetAsSiblingInlineReference = true;
                            SetAsReferenceInlineParentOrSibling(reference, potentialParentReference, comparisonResult);
                            referenceParentWasSet = true;
                        }
                    }
                    // After an inline-sibling placement (but not a continuation), a cluster that
                    // reads the reference as a source rather than a target turns the result back
                    // to false. The caller then reattaches the reference through the table
                    // fallback and does not push it.
                    if (referenceWasSetAsSiblingInlineReference || referenceWasSetAsSiblingContinuation)
                    {
                        if (!referenceWasSetAsSiblingContinuation)
                        {
                            var cluster = reference.Cluster;
                            var disqualifyReference = reference.HasTypeWithStartingValue();
                            if (cluster != null && cluster.IsProbablyInlineReferenceSource(reference, disqualifyReference, ReferenceBetweenPunctuationIsNotTarget))
                            {
                                referenceParentWasSet = false;
                            }
                        }
                    }
                }
            }
            return referenceParentWasSet;
        }


        /// <summary>
        /// Dispatches on the Inline flag. Only the outline path uses the document list and starting
        /// index.
        /// </summary>
        private bool SetParentBasedOnFormat(Reference reference, ReferenceNodeStack nodesLoaded, References referencesInDocument, int startingIndex)
        {
            bool parentWasSet = false;
            if (reference != null && nodesLoaded != null)
            {
                if (reference.Inline)
                {
                    parentWasSet = SetReferenceInlineParent(reference, nodesLoaded);
                }
                else
                {
                    parentWasSet = SetReferenceOutlineParent(reference, nodesLoaded, referencesInDocument,
                                                                            startingIndex);
                }
            }
            return parentWasSet;
        }

        /// <summary>
        /// Pops inline term definitions off the stack top first, so a term definition never becomes
        /// a child of one. The reference is then attached under the new top.
        /// </summary>
        private bool SetParentForTermDefinition(Reference reference, ReferenceNodeStack nodesLoaded, bool includeKeywordInComparison, bool termDefinitionIsFirstReferenceInParagraph)
        {
            bool termDefinitionHasParent = false;
            nodesLoaded.PopWhile(IsReferenceInlineAndTermDefinition);
            ReferenceNode peekNode = nodesLoaded.Peek(ReferencesHierarchy);
            if (peekNode != null)
            {
                reference.Node.SetAsParent(peekNode);
                // A term definition that is outline, or is first in its paragraph, and whose level
                // does not exceed the top's level looks for a same-format term definition sibling.
                // For example, top at level 2 and reference at level 2 searches, while reference
                // at level 3 stays a child.
                if ((!reference.Inline || termDefinitionIsFirstReferenceInParagraph) && reference.Level <= peekNode.Level)
                {
                    ReferenceNode newPotentialParent = reference.Node.FindTermDefinitionSiblingByFormat(peekNode,
                                                                                                        includeKeywordInComparison);
                    if (newPotentialParent != null)
                    {
                        // The stack is cut back to the found sibling's parent so later references
                        // see the same hierarchy position.
                        nodesLoaded.PopAllAbove(newPotentialParent.Parent);
                        reference.Node.SetAsSibling(newPotentialParent);
                    }
                }
                // Reports success whenever a top existed, whether or not a sibling was found.
                termDefinitionHasParent = true;
            }
            return termDefinitionHasParent;
        }

        /// <summary>
        /// Attaches an inline reference at the same depth as the most recently loaded term
        /// definition. It finds that node in the stack, pops everything above its parent, and uses
        /// that parent. It returns false when no term definition is loaded or the pop yields no
        /// node.
        /// </summary>
        public bool SetInlineTermDefinitionParent(ReferenceNode inlineReferenceNode, ReferenceNodeStack nodesLoaded)
        {
            bool termDefinitionHasParent = false;
            if (inlineReferenceNode != null && nodesLoaded != null)
            {
                ReferenceNode lastLoadedTermDefinitionNode = nodesLoaded.FindNode(Reference.ReferenceType.TermDefinition);
                if (lastLoadedTermDefinitionNode != null)
                {
                    ReferenceNode parentNode = nodesLoaded.PopAllAbove(lastLoadedTermDefinitionNode.Parent);
                    if (parentNode != null)
                    {
                        inlineReferenceNode.SetAsParent(parentNode);
                        termDefinitionHasParent = true;
                    }
                }
            }
            return termDefinitionHasParent;
        }

        #endregion

        /// <summary>
        /// Resolves an inconclusive number format from following list items, scanning forward from
        /// listStartingIndex. On success it selects the format on the reference itself as well as
        /// returning it, and it returns null when nothing qualifies.
        /// </summary>
        private string GetCompatibleFormat(Reference reference, List<Reference> surroundingListItems, int listStartingIndex, bool stopSearchOnMatchingPosition, params decimal[] differencesAllowed)
        {
            if (reference != null && reference.Number.FormatInconclusive && surroundingListItems != null &&
                listStartingIndex >= 0 && listStartingIndex < surroundingListItems.Count && differencesAllowed != null &&
                differencesAllowed.Length > 0)
            {
                // Search different values for the same format in sibling list items.
                for (int i = listStartingIndex; i < surroundingListItems.Count; i++)
                {
                    Reference siblingToCheck = surroundingListItems[i];
                    if (siblingToCheck.Type != Reference.ReferenceType.TermDefinition)
                    {
                        // An outline reference is compared only with outline items, while an
                        // inline reference is compared with both inline and outline items.
                        if (reference.Inline == siblingToCheck.Inline || !siblingToCheck.Inline)
                        {
                            decimal difference;
                            string format = reference.Number.GetFormatWithLeastValueDifference(siblingToCheck.Number, out difference);
                            // "Inconclusive" is the sentinel for no single format. The search then
                            // retries, allowing the listed value differences.
                            if (format == "Inconclusive")
                            {
                                format = reference.Number.GetFormatWithSpecifiedValueDifference(siblingToCheck.Number, out difference, differencesAllowed);
                            }
                            if (format != "Inconclusive")
                            {
                                // The format is accepted only if the value gap is allowed and the
                                // sibling itself could be a target.
                                if (Reference.IsDifferenceAcceptable(difference, differencesAllowed) &&
                                    IsReferenceTargetCandidate(siblingToCheck))
                                {
                                    reference.Number.SelectAsFormat(format);
                                    return format;
                                }
                                // With stopSearchOnMatchingPosition, the first item at the same
                                // position (difference 0) that was not accepted ends the scan, so
                                // items beyond it are never consulted.
                                if (stopSearchOnMatchingPosition && difference == 0m)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a format from the candidate parent without changing the reference. It requires
        /// the same alignment, and also the same level unless the reference is inline.
        /// </summary>
        private string GetCompatibleFormat(Reference potentialParentReference, Reference reference, int acceptableDifference)
        {
            if (reference != null && potentialParentReference != null && Reference.HasSameAlignment(potentialParentReference, reference))
            {
                if (reference.Inline || Reference.HasSameLevel(potentialParentReference, reference))
                {
                    decimal difference;
                    string format = reference.Number.GetFormatWithLeastValueDifference(potentialParentReference.Number, out difference);
                    if (format == "Inconclusive")
                    {
                        // The int tolerance is passed where the list overload takes decimal
                        // differences, and the same "Inconclusive" sentinel marks failure.
                        format = reference.Number.GetFormatWithSpecifiedValueDifference(potentialParentReference.Number, out difference, acceptableDifference);
                    }

                    if (format != "Inconclusive" && Reference.IsDifferenceAcceptable(difference, acceptableDifference))
                    {
                        return format;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves an inconclusive number format of a reference using its lineage and the surrounding list items.
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="potentialParentNode"></param>
        /// <param name="inlineReferences"></param>
        /// <param name="startingIndex"></param>
        private void ResolveReferenceFormat(Reference reference, ReferenceNode potentialParentNode, References inlineReferences = null, int startingIndex = 0)
        {
            // Formats are only chosen for references still inconclusive. The list search looks
            // only at items after the reference, because the caller passes i + 1.
            if(reference != null && reference.Number.FormatInconclusive)
            {
                string possibleValueBasedOnLineage = null;
                if(potentialParentNode != null)
                {
                    possibleValueBasedOnLineage = GetCompatibleFormat(potentialParentNode.Reference, reference, 1);
                }

                // The list search allows a difference of -1 and stops at the first same-position
                // item.
                string possibleValueBasedOnNearestListItem = GetCompatibleFormat(reference, inlineReferences, startingIndex, true, -1);

                if (string.IsNullOrEmpty(possibleValueBasedOnLineage))
                {
                    if (!string.IsNullOrEmpty(possibleValueBasedOnNearestListItem))
                    {
                        reference.Number.SelectAsFormat(possibleValueBasedOnNearestListItem);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(possibleValueBasedOnNearestListItem))
                    {
                        if (!string.IsNullOrEmpty(possibleValueBasedOnLineage))
                        {
                            reference.Number.SelectAsFormat(possibleValueBasedOnLineage);
                        }
                    }
                    else
                    {
                        // When both sources answer, the list wins only if its format is a
                        // starting-value type for this reference, and lineage wins otherwise. The
                        // list search has already selected its own format at this point, so
                        // choosing lineage replaces that selection.
                        if (reference.IsTypeWithStartingValue(possibleValueBasedOnNearestListItem))
                        {
                            reference.Number.SelectAsFormat(possibleValueBasedOnNearestListItem);
                        }
                        else
                        {
                            reference.Number.SelectAsFormat(possibleValueBasedOnLineage);
                        }
                    }
                }
                // Fallbacks run in order while the format stays inconclusive: lineage with
                // tolerance 1, then the starting-value type, then lineage with a wide tolerance of
                // 100.
                if (reference.Number.FormatInconclusive)
                {
                    ResolveReferenceTypeByLineage(reference, potentialParentNode, 1);
                }
                if (reference.Number.FormatInconclusive && reference.HasTypeWithStartingValue())
                {
                    reference.SetTypeToStartingValue();
                }
                if(reference.Number.FormatInconclusive)
                {
                    ResolveReferenceTypeByLineage(reference, potentialParentNode, 100);
                }
            }
        }
        /// <summary>
        /// Keeps levels consistent with a non-root parent after placement. An inline or
        /// term-definition child is corrected toward parent Level + 1, for example parent level 2
        /// gives 3. When the parent is untyped, a second correction uses LevelForHierarchy + 1.
        /// </summary>
        protected void ApplyLevelCorrectionIfNeeded(ReferenceNode parentNode, Reference reference)
        {
            if (parentNode != null && parentNode.Reference != null && !parentNode.IsRoot && reference != null)
            {
                if (reference.Inline || reference.Type == Reference.ReferenceType.TermDefinition)
                {
                    reference.ApplyLevelCorrection(parentNode.Reference.Level + 1);
                    if (!parentNode.Reference.Typed)
                    {
                        reference.ApplyLevelCorrection(parentNode.LevelForHierarchy + 1);
                    }
                }
                // An inline leader treated as outline is itself pulled up one level when that
                // stays at or below its own parent's level number and above zero. For example, 3
                // with a parent at 2 becomes 2, while 3 with a parent at 3 is left unchanged.
                if (parentNode.Reference.InlineLeader && parentNode.Reference.InlineButTreatedAsOutline && parentNode.Parent != null && parentNode.Parent.Reference != null)
                {
                    int level = parentNode.Reference.Level - 1;
                    if (level >= parentNode.Parent.Reference.Level && level > 0)
                    {
                        parentNode.Reference.ApplyLevelCorrection(level);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the remaining references from startingIndex and returns true at the first one
        /// whose text fits the reference's sequence with sibling alignment. Out-of-range indexes
        /// give false.
        /// </summary>
        private bool DoesReferenceHaveUnloadedSibling(Reference reference, References referencesInDocument, int startingIndex)
        {
            if (reference != null && referencesInDocument != null && referencesInDocument.Count > 0 && startingIndex >= 0 && startingIndex < referencesInDocument.Count)
            {
                for (int i = startingIndex; i < referencesInDocument.Count; i++)
                {
                    Reference iteratorReference = referencesInDocument[i];
                    if (iteratorReference != null &&
                        TextComparison.IsCompatible(Reference.GetPlacement(reference, iteratorReference,
                            true, false, false,
                            StringComparison.OrdinalIgnoreCase)) && Reference.HasSiblingAlignment(reference, iteratorReference))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entry point of hierarchy building, taking references in document order. The root is
        /// pushed first so the stack has a bottom node to peek. It returns true once any reference
        /// has been placed through the format or term-definition logic.
        /// </summary>
        public bool LoadReferenceTargets(References references)
        {
            bool referencesAreLoaded = false;
            if (references != null && references.Count > 0)
            {
                //and finally let's plot the references in an hierarchy ( or parent chain ) 
                ReferenceNodeStack nodesLoaded = new ReferenceNodeStack();
                nodesLoaded.Push(ReferencesHierarchy);
                for (int i = 0; i < references.Count; i++)
                {
                    if (references[i] != null)
                    {
                        Reference reference = references[i];
                        bool referenceParentWasSet = false;
                        switch (reference.Type)
                        {
                            case Reference.ReferenceType.TermDefinition:
                                // An inline term definition is placed like an outline one only
                                // when flagged as treated as outline. Otherwise it falls to the
                                // table fallback below.
                                if(reference.Inline)
                                {
                                    reference.InlineButTreatedAsOutline = IsInlineTermDefinitionTreatedAsOutline(references, reference, i);
                                }
                                if (!reference.Inline || reference.InlineButTreatedAsOutline)
                                {
                                    referenceParentWasSet = SetParentForTermDefinition(reference, nodesLoaded, false, reference.InlineButTreatedAsOutline);
                                }
                                break;
                            default:
                                // References that are not target candidates skip placement and
                                // reach the fallback.
                                if (IsReferenceTargetCandidate(reference))
                                {
                                    if (reference.Number.FormatInconclusive)
                                    {
                                        ReferenceNode potentialParentNode = nodesLoaded.Peek(ReferencesHierarchy);
                                        // i + 1 lets the format search compare only with
                                        // references that follow this one.
                                        ResolveReferenceFormat(reference, potentialParentNode, references, i + 1);
                                    }
                                    referenceParentWasSet = SetParentBasedOnFormat(reference, nodesLoaded, references, i + 1);
                                }
                                break;
                        }
                        // Fallback placement is never pushed onto the stack, so such a reference
                        // cannot become a parent of later references.
                        if (!referenceParentWasSet)
                        {
                            reference.Node.SetAsParent(GetParentCheckingTableLogic(reference, nodesLoaded, ReferencesHierarchy));
                        }
                        else
                        {
                            reference.StageProcessed = ProcessingStage.Indented.ToString();
                            // A reference left without a parent is added under the root.
                            ReferenceNode parentNode = reference.Node.Parent ?? ReferencesHierarchy;
                            parentNode.AddChild(reference.Node);
                            ApplyLevelCorrectionIfNeeded(parentNode, reference);

                            // Trim list to collapse term definitions into the same hierarchical position in the list.
                            if (nodesLoaded.Count > 0)
                            {
                                ReferenceNode lastLoadedSibling = nodesLoaded.Peek();
                                if(lastLoadedSibling.Parent == reference.Node.Parent)
                                {
                                    if(lastLoadedSibling.Reference.HasSameFormat(reference, true))
                                    {
                                        nodesLoaded.Pop();
                                    }
                                    else if(reference.Typed && Reference.IsSiblingWithInconsistentDecorations(lastLoadedSibling.Reference, reference))
                                    {
                                        nodesLoaded.Pop();
                                    }
                                }
                            }
                            nodesLoaded.Push(reference.Node);
                            referencesAreLoaded = true;
                        }
                    }
                }
            }
            return referencesAreLoaded;
        }

        /// <summary>
        /// Chooses the fallback parent, starting from the stack top or the root. Table cells change
        /// the choice only when both references lie in cells and those cells differ.
        /// </summary>
        private ReferenceNode GetParentCheckingTableLogic(Reference reference, ReferenceNodeStack nodesLoaded, ReferenceNode referencesHierarchy)
        {
            ReferenceNode result = nodesLoaded.Peek(referencesHierarchy) ?? referencesHierarchy;
            
            if(result?.Reference?.FirstToken == null || reference == null)
            {
                return result;
            }
            var refToken = reference.FirstToken;
            var resultToken = result.Reference.FirstToken;
            var refCell = refToken.TableCell;
            var resultCell = resultToken.TableCell;

            // Either reference outside a table, or both in the very same cell, keeps the stack
            // top.
            if (refCell == null || resultCell == null || (refCell.TableId == resultCell.TableId &&
                (refCell.Equals(resultCell))))
            {
                return result;
            }

            // For a reference in a top-level cell, the stack is popped while the current result
            // lies in a table cell, so the result ends up outside any table.
            if (refCell.ParentCell == null)
            {
                while (result?.Reference.FirstToken?.TableCell != null)
                {
                    result = nodesLoaded.Pop(referencesHierarchy);
                }
                return result;
            }
            // A reference in a nested cell that differs from the top's cell pops the stack once.
            return nodesLoaded.Pop(referencesHierarchy);
        }

        /// <summary>
        /// Returns a copy of all references, trimmed for Above or Below to the part before, or
        /// from, the reference's position. Other directions keep every reference.
        /// </summary>
        public References FilterReferenceTargets(ReferencesById referencesById, Reference referenceToFind, ReferenceNavigation.Direction direction, int maximumNumberToGet = Int16.MaxValue)
        {
            References result = null;
            if (referencesById != null && referenceToFind != null)
            {
                result = new References(referencesById.Values);
                if (direction == ReferenceNavigation.Direction.Above || direction == ReferenceNavigation.Direction.Below)
                {
                    int index = referencesById.GetReferenceIndex(referenceToFind);
                    if (index < 0)
                    {
                        // A negative index is complemented, for example -4 becomes 3, giving a
                        // position within the list.
                        index = ~index;
                    }
                    if(direction == ReferenceNavigation.Direction.Above)
                    {
                        // Above removes from the index to the end. With Count 10 and index 3,
                        // RemoveRange(3, 7) keeps items 0 to 2.
                        if(index >= 0 && index < referencesById.Count)
                            result.RemoveRange(index, referencesById.Count - (index));
                    }
                    else
                    {
                        // Below removes the first index items. With index 3, items 3 to 9 remain.
                        if(index <= referencesById.Count)
                            result.RemoveRange(0, index);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sorts each non-null reference into ReferencesInDocumentRejected or
        /// ReferencesInDocumentFiltered. Only a reference marked handled is kept out of the
        /// filtered list.
        /// </summary>
        public void FilterReferencesInDocument(List<Reference> references)
        {
            if (references != null && references.Count > 0)
            {
                for (int i = 0; i < references.Count; i++)
                {
                    bool referenceHandled = false;
                    if (references[i] != null)
                    {
                        Reference reference = references[i];
                        if (reference.HasCategory("Legislation"))
                        {
                            // A legislation reference is marked handled in this first group only
                            // when its cluster holds a single reference.
                            ReferencesInDocumentRejected.Add(reference);
                            if (reference.Cluster != null && reference.Cluster.IsSingleReference())
                            {
                                referenceHandled = true;
                            }
                        }
                        else if (reference.HasCategory(CategoriesThatAreNeverReferences))
                        {
                            ReferencesInDocumentRejected.Add(reference);
                        }
                        else if (reference.KeywordIsSymbol)
                        {
                            ReferencesInDocumentRejected.Add(reference);
                        }
                        else if (reference.IsFollowedByTokensWithText(MicroDictionaries.Shared.ReferenceIgnoredTextFollowing, true, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ReferencesInDocumentRejected.Add(reference);
                        }
                        else if (reference.HasFontEffect(FontEffectsThatAreNeverReferences))
                        {
                            ReferencesInDocumentRejected.Add(reference);
                        }
                        if (!referenceHandled)
                        {
                            // The second group runs for any unhandled reference. Table values are
                            // rejected first, and the remaining tests apply only once the number
                            // format is conclusive.
                            if (IsReferenceProbablyATableValue(reference))
                            {
                                ReferencesInDocumentRejected.Add(reference);
                                referenceHandled = true;
                            }
                            else if (!reference.Number.FormatInconclusive)
                            {
                                if (reference.HasCategory("Currency"))
                                {
                                    ReferencesInDocumentRejected.Add(reference);
                                    referenceHandled = true;
                                }
                                else if (reference.HasCategory("Date") && reference.Type != Reference.ReferenceType.TermDefinition)
                                {
                                    ReferencesInDocumentRejected.Add(reference);
                                    referenceHandled = true;
                                }
                                else if (ReferenceIsProbablyRatio(reference))
                                {
                                    ReferencesInDocumentRejected.Add(reference);
                                    referenceHandled = true;
                                }
                                else if (!ReferenceMeetsMixedNumberAndTextConstraints(reference))
                                {
                                    ReferencesInDocumentRejected.Add(reference);
                                    referenceHandled = true;
                                }
                                else if (reference.HasCategory(TokenNumber.NumberCategories))
                                {
                                    // The maximum-value test applies only to numbers that are
                                    // neither hyphenated nor roman numerals.
                                    if (!reference.Number.Hyphenated)
                                    {
                                        if (!reference.HasCategory("RomanNumeral"))
                                        {
                                            if (NumberValueExceedsMaximum(reference))
                                            {
                                                ReferencesInDocumentRejected.Add(reference);
                                                referenceHandled = true;
                                            }
                                        }
                                    }
                                    // Roman numerals are rejected when their undecorated text is
                                    // in the invalid list.
                                    if (reference.HasCategory("RomanNumeral"))
                                    {
                                        if (ReferenceInvalidRomanNumeralText.Contains(reference.Number.NumberUndecorated))
                                        {
                                            ReferencesInDocumentRejected.Add(reference);
                                            referenceHandled = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!referenceHandled)
                        {
                            ReferencesInDocumentFiltered.Add(reference);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every reference for which the delegate returns true and returns how many were
        /// removed. Iterating backwards keeps the unvisited indexes valid while items are removed,
        /// and null entries are left in place.
        /// </summary>
        public int FilterReferences(References references, Reference.RequirementsMet requirementsMet)
        {
            int numberOfReferencesRemoved = 0;
            if (references != null && requirementsMet != null)
            {
                for (int i = references.Count - 1; i >= 0; i--)
                {
                    Reference reference = references[i];
                    if (reference != null)
                    {
                        if (requirementsMet(reference))
                        {
                            references.RemoveAt(i);
                            numberOfReferencesRemoved++;
                        }
                    }
                }
            }
            return numberOfReferencesRemoved;
        }

        /// <summary>
        /// True when any loaded node satisfies the cascading-parent-or-value predicate for this
        /// reference.
        /// </summary>
        private bool ContainsCascadingParent(ReferenceNodeStack nodesLoaded, Reference reference)
        {
            if (nodesLoaded != null && nodesLoaded.FindNode(reference, IsReferenceWithCascadingParentOrValue) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detects a keyworded outline reference, not auto-targeted, that is really a source
        /// pointing elsewhere. Following outline text, a starting-value type, or a cascading parent
        /// on the stack rule this out.
        /// </summary>
        private bool IsOutlineReferenceSourceThatLooksLikeTarget(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && reference.Type != Reference.ReferenceType.TargetAuto && reference.HasKeyword())
            {
                if (reference.TokensAfterIndicateOutline || reference.HasTypeWithStartingValue() || ContainsCascadingParent(nodesLoaded, reference))
                {
                    return false;
                }
                // Outline references are looked up by keyword and format. If none share them, the
                // reference is taken as a source, while a null cache gives false.
                ReferencesByNumberUndecoratedCache referencesOnOutlineWithSameKeyword = ReferencesOnOutline.Get(reference.Keyword, reference.Number.Format);
                if (referencesOnOutlineWithSameKeyword != null)
                {
                    if (referencesOnOutlineWithSameKeyword.Count == 0)
                    {
                        return true;
                    }
                    ReferencesById matches = referencesOnOutlineWithSameKeyword.GetMatchingUndecoratedNumbers(reference);
                    if (matches != null && matches.Count > 0)
                    {
                        // A single outline match that is another reference means this one points
                        // to it, so it is not read as a source here.
                        if (matches.Count == 1 && !matches.Values[0].Equals(reference))
                        {
                            return false;
                        }
                        // A non-heading reference followed by text, whose keyword is optional, is
                        // a source when an outline reference with the same number and no keyword
                        // exists.
                        if (!reference.IsHeading() && reference.TokensAfter && !reference.KeywordIsRequired)
                        {
                            ReferencesByNumberUndecoratedCache referencesOnOutlineWithDifferentKeyword = ReferencesOnOutline.Get("None", reference.Number.Format);
                            if (referencesOnOutlineWithDifferentKeyword != null)
                            {
                                ReferencesById matchesWithDifferentKeyword = referencesOnOutlineWithDifferentKeyword.GetMatchingUndecoratedNumbers(reference);
                                if (matchesWithDifferentKeyword != null && matchesWithDifferentKeyword.Count >= 1)
                                {
                                    return true;
                                }
                            }
                        }

                        // If a sibling with the same format and keyword exists in the stack of loaded parents, and this reference is not a sibling of that node, this reference is not a target.
                        if (nodesLoaded != null)
                        {
                            // A loaded node with the same format at a different level that has
                            // siblings also marks the reference as a source.
                            ReferenceNode matchingSibling = nodesLoaded.FindNode(reference, IsReferenceWithSameFormatAndDifferentLevel);
                            if (matchingSibling != null)
                            {
                                if (matchingSibling.HasOlderSibling(true) || matchingSibling.HasYoungerSibling(true))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True for a reference, other than one auto-targeted, that is a source resembling a target
        /// or that precedes a conjunction followed by another reference.
        /// </summary>
        public bool IsNotOutlineReferenceTarget(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && reference.Type != Reference.ReferenceType.TargetAuto)
            {
                if (IsOutlineReferenceSourceThatLooksLikeTarget(reference, nodesLoaded)) // "... of 3 units)."
                {
                    return true;
                }
                if (reference.PrecedesConjunctionAndReference())
                {
                    return true;
                }
            }
            return false;
        }

    }
}
