/*
 * Builds the lookup indexes that tie tokens, term instances and hierarchy groupings to `Reference`
 * objects, and supplies the predicates that decide how references relate and whether each one is
 * an outline or inline target. `CreateTokenMapping` fills `TokenReferenceMap`, which
 * `MapTermInstancesToDefinitions` and `HasOutlineReferenceTarget` read later. Those lookups only
 * find references whose tokens were mapped first. The `Map*` methods clear and reload indexes from
 * `ReferencesInDocument` or `ReferencesHierarchy`, and some pass one of the static predicates as a
 * filter. Most pairwise checks take the reference already loaded (`referenceToCompareTo`) and a
 * candidate (`referenceToFind`), and return false when either is null or the compared reference
 * sits on a root node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.DataLayer;
using Symenex.NaturalLanguageProcessor;


using Symenex.DocumentAnalysis.Core.References;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public partial class ReferencesManager
    {
        /// <summary>
        /// Registers every token of the reference in `TokenReferenceMap`, so that any token of a
        /// multi-token reference can be looked up later. A null reference adds nothing.
        /// </summary>
        protected void CreateTokenMapping(Reference reference)
        {
            if (reference != null)
            {
                foreach (ISequentialTokenPlus token in reference.Tokens)
                {
                    // Each token maps to this one reference; the map's handling of a token already
                    // present is up to `TokenReferenceMap.Add`.
                    TokenReferenceMap.Add(token, reference);
                }
            }
        }
        /// <summary>
        /// now that we know all the references in the entire document, we can map the term instances to the term definitions
        /// </summary>
        /// <param name="termDefinitionResults"></param>
        /// <returns></returns>
        public int MapTermInstancesToDefinitions(List<TokenResult> termDefinitionResults)
        {
            // Counts every non-null result, whether or not a definition reference was found for it
            // or it had children. Three non-null results of which one has no mapped reference
            // still return 3.
            int count = 0;
            if (termDefinitionResults != null)
            {
                foreach (TokenResult tokenResult in termDefinitionResults)
                {
                    if (tokenResult != null)
                    {
                        // The definition is found through the first token of the result only, so
                        // each result needs at least one token, and that token must already be
                        // registered by `CreateTokenMapping`.
                        Reference referenceTD = TokenReferenceMap.Get(tokenResult.Tokens[0]);
                        // Results with no mapped reference, or with no children, add no instances
                        // but still count below.
                        if (referenceTD != null && tokenResult.Children != null && tokenResult.Children.Count > 0)
                        {
                            foreach (ITokenResult childTokenResult in tokenResult.Children)
                            {
                                // Each child result becomes one term instance built from the
                                // tokens of its first text source, keeping only those that are
                                // `ISequentialTokenPlus`.
                                TermInstance termInstance = new TermInstance(TokenResult.GetMatchingTypes<ISequentialTokenPlus, IToken>(childTokenResult.TextSources[0].Tokens));
                                // The instance is stored both in the story-line collection and in
                                // the instance-to-definition map. Both stores must be kept in step
                                // if this is changed.
                                TermInstancesByStoryLineNumber.Add(termInstance);
                                this.TermInstanceToReferenceMap.Add(termInstance, referenceTD);

                            }
                        }
                        count++;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// does the hierarchy mapping, need to use this because we don't do it on import for the full document anymore for performance reasons
        /// </summary>
        public void MapHierarchyNodes()
        {
            // Delegates to the hierarchy, which attaches references to their nodes. Predicates
            // below that read `reference.Node` depend on this having run.
            this.ReferencesHierarchy.MapReferencesToNodes();
        }
        public void MapDocumentReferences()
        {
            // Clearing first means a repeated call rebuilds the outline index rather than adding
            // to it.
            ReferencesOnOutline.Clear();
            // Only references passing `ReferenceIsOutlineAndTargetCandidate` are loaded, so inline
            // ones, nulls and those with never-reference categories are left out.
            ReferencesOnOutline.Load(ReferencesInDocument.References, ReferenceIsOutlineAndTargetCandidate);
        }
        public void MapDocumentFormats()
        {
            // Rebuilds the by-format index over every document reference, with no filter, unlike
            // the outline index above.
            ReferencesByFormatInDocument.Clear();
            ReferencesByFormatInDocument.Load(ReferencesInDocument.References);
        }
        /// <summary>
        /// Retypes typed hierarchy references in place. Untyped ones and term definitions are never
        /// touched. With `resetType` they fall back to `Numbering`; otherwise they become
        /// `TargetInlineTyped` or `TargetTyped` depending on `Inline`.
        /// </summary>
        protected void UpdateHierarchyReferenceTypes(References referencesInHierarchy, bool resetType)
        {
            if (referencesInHierarchy != null)
            {
                foreach (Reference reference in referencesInHierarchy)
                {
                    if (reference != null && reference.Typed && reference.Type != Reference.ReferenceType.TermDefinition)
                    {
                        if (resetType)
                        {
                            reference.Type = Reference.ReferenceType.Numbering;
                        }
                        else
                        {
                            reference.Type = reference.Inline ? Reference.ReferenceType.TargetInlineTyped : Reference.ReferenceType.TargetTyped;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies each reference's `Level` onto its description tokens. References without
        /// description tokens are skipped.
        /// </summary>
        protected void UpdateHierarchySectionHeadingLevels(References referencesInHierarchy)
        {
            if (referencesInHierarchy != null)
            {
                foreach (Reference reference in referencesInHierarchy)
                {
                    if (reference?.DescriptionTokens != null)
                    {
                        reference.DescriptionTokens.Level = reference.Level;
                    }
                }
            }
        }
        protected void MapHierarchyReferences()
        {
            // Takes the hierarchy's children, passing `Int16.MaxValue` as the argument, as the
            // single set that feeds every index below.
            References referencesInHierarchy = ReferencesHierarchy.GetChildren(Int16.MaxValue);
            // All six indexes are cleared before loading, so each call rebuilds them from the
            // current hierarchy instead of accumulating entries.
            ReferencesByKeyword.Clear();
            ReferencesByFormat.Clear();
            ReferencesByPrimitiveFormat.Clear();
            ReferencesByKeywordThenFormatThenNumber.Clear();
            ReferencesByNumberUndecorated.Clear();
            ReferenceSectionHeadings.Clear();

            // Types and heading levels are updated before any `Load`, so the indexes are built
            // from the updated values. Loading first would index stale types and levels.
            this.UpdateHierarchyReferenceTypes(referencesInHierarchy, false);
            this.UpdateHierarchySectionHeadingLevels(referencesInHierarchy);        /* need to change the level for headings */
            ReferencesByKeyword.Load(referencesInHierarchy);
            ReferencesByFormat.Load(referencesInHierarchy);
            ReferencesByPrimitiveFormat.Load(referencesInHierarchy);
            ReferencesByKeywordThenFormatThenNumber.Load(referencesInHierarchy);
            ReferencesByNumberUndecorated.Load(referencesInHierarchy);
            ReferenceSectionHeadings.Load(referencesInHierarchy);
        }
        
        /// <summary>
        /// True when the reference carries the `DotNumber` category or its number format contains
        /// that text. Null gives false.
        /// </summary>
        public static bool IsDotNumbering(Reference reference)
        {
            if (reference != null)
            {
                if (reference.HasCategory("DotNumber"))
                {
                    return true;
                }
                // Reached only when the category test failed. It reads `Number.Format` without a
                // null check, so a non-null reference needs a number with a format here.
                if(reference.Number.Format.Contains("DotNumber"))
                {
                    return true;
                }

            }
            return false;
        }
        
        /// <summary>
        /// Only inline references qualify. They pass if a sibling shares their format, or if they
        /// are an only child whose type has no starting value.
        /// </summary>
        public static bool IsInlineAndHasSiblingsWithSameFormatOrOnlyChild(Reference reference)
        {
            if (reference != null)
            {
                if (reference.Inline)
                {
                    if(ReferenceNode.HasSiblingsWithSameFormat(reference) || 
                        (ReferenceNode.IsOnlyChild(reference) && !reference.HasTypeWithStartingValue()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// if it is inline, then don't consider it an inline target unless it was set to be treated like one
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static bool IsInlineAndNotTreatedAsOutline(Reference reference)
        {
            if (reference != null)
            {
                if (reference.Inline && !reference.InlineButTreatedAsOutline)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only for inline references that are not an inline leader and whose type has no
        /// starting value.
        /// </summary>
        public static bool IsInlineAndNotLeaderWithStartingValue(Reference reference)
        {
            if (reference != null)
            {
                if (reference.Inline && !reference.InlineLeader && !reference.HasTypeWithStartingValue())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Null counts as not-a-heading false, so this is not the plain negation of `IsHeading`.
        /// </summary>
        public static bool IsNotHeading(Reference reference)
        {
            if (reference != null && !reference.IsHeading())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only applies when the reference being loaded is a heading. With matching keywords, the
        /// answer is whether the loaded reference has same-format siblings. Without them, it is
        /// true when the loaded reference has a node with children and the new heading is not that
        /// node's next child.
        /// </summary>
        public static bool IsHeadingOrHasSiblingsWithSameFormatAndKeyword(Reference referenceLoaded, Reference referenceToLoad)
        {
            if (referenceLoaded != null && referenceToLoad != null)
            {
                if (referenceToLoad.IsHeading())
                {
                    if (referenceLoaded.HasMatchingKeywords(referenceToLoad, false))
                    {
                        return ReferenceNode.HasSiblingsWithSameFormat(referenceLoaded);
                    }
                    else if (referenceLoaded.Node != null &&
                        referenceLoaded.Node.ChildCount > 0 &&
                        !referenceLoaded.Node.IsNextChild(referenceToLoad, true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null or any type other than `TermDefinition` gives false.
        /// </summary>
        public static bool IsReferenceTermDefinition(Reference reference)
        {
            if (reference != null && reference.Type == Reference.ReferenceType.TermDefinition)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as `IsReferenceTermDefinition`, further limited to inline references.
        /// </summary>
        public static bool IsReferenceInlineAndTermDefinition(Reference reference)
        {
            if (reference != null && reference.Inline && reference.Type == Reference.ReferenceType.TermDefinition)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Only outline references with description tokens found by one of the five listed
        /// retrieval methods can pass. Inline references, other methods and missing descriptions
        /// give false.
        /// </summary>
        public static bool IsReferenceWithHeading(Reference reference)
        {
            if (reference != null && reference.DescriptionTokens != null && !reference.Inline)
            {
                if(reference.DescriptionTokens.Method == RetrievedTokens.RetrievalMethod.EndOfParagraph ||
                reference.DescriptionTokens.Method == RetrievedTokens.RetrievalMethod.EnclosingPunctuation ||
                reference.DescriptionTokens.Method == RetrievedTokens.RetrievalMethod.FontStyle ||
                reference.DescriptionTokens.Method == RetrievedTokens.RetrievalMethod.Punctuation ||
                reference.DescriptionTokens.Method == RetrievedTokens.RetrievalMethod.Underlined)
                {
                    // Every description token must pass the lowercase-word helper. The first token
                    // that fails makes the result false, and an empty description set passes.
                    foreach (ISequentialToken token in reference.DescriptionTokens)
                    {
                        // Each token is cast with `as`, so a token that is not
                        // `ISequentialTokenPlus` reaches the helper as null.
                        if (!Shared.AnyNonExcludedSentenceWordIsLowercase(token as ISequentialTokenPlus))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// opposite
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static bool IsReferenceWithoutHeading(Reference reference)
        {
            // Because this negates the method above, null references and inline references count
            // as having no heading.
            return !IsReferenceWithHeading(reference);
        }
        /// <summary>
        /// True if external-reference categories appear on either side of the reference.
        /// `IsReferenceInMiddleOfExternalReference` below needs both sides.
        /// </summary>
        public static bool IsReferencePartOfExternalReference(Reference reference)
        {
            if (reference != null)
            {
                if (reference.IsPrecededBy(ReferenceExternalCategories))
                {
                    return true;
                }
                if(reference.IsFollowedBy(ReferenceExternalCategories))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsReferenceInMiddleOfExternalReference(Reference reference)
        {
            if (reference != null && reference.IsPrecededBy(ReferenceExternalCategories) && reference.IsFollowedBy(ReferenceExternalCategories))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only an untyped `referenceToFind` can match. With `mustBeOutline`, an inline
        /// `referenceToCompareTo` is rejected before any text comparison.
        /// </summary>
        public static bool IsChildUsingAutoReference(Reference referenceToCompareTo, Reference referenceToFind, bool mustBeOutline, bool treatNullAsRoot)
        {
            if(referenceToFind != null && referenceToCompareTo != null && !referenceToFind.Typed)
            {
                if (!mustBeOutline || !referenceToCompareTo.Inline)
                {
                    // The parent number comes from the candidate's own text, not from its node.
                    string parentNumber = referenceToFind.GetParentAsString();
                    // With `treatNullAsRoot`, a candidate with no parent part matches only when
                    // the compared reference is a root reference.
                    if(treatNullAsRoot && parentNumber == null)
                    {
                        return ReferenceNode.IsRootReference(referenceToCompareTo);
                    }
                    else if (!referenceToCompareTo.Typed)
                    {
                        // Otherwise the compared reference must also be untyped and its auto text
                        // must match the parent number. When `treatNullAsRoot` is false, this
                        // comparison can receive a null parent number.
                        return referenceToCompareTo.HasAutoText(parentNumber);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// does the auto text actually match the parent value?
        /// </summary>
        /// <param name="referenceToCompareTo"></param>
        /// <param name="referenceToFind"></param>
        /// <returns></returns>
        public static bool IsOutlineChildUsingAutoReference(Reference referenceToCompareTo, Reference referenceToFind)
        {
            // Fixes `mustBeOutline` true and `treatNullAsRoot` false, so a null parent number is
            // passed straight to the auto-text comparison.
            return IsChildUsingAutoReference(referenceToCompareTo, referenceToFind, true, false);
        }

        public bool IsSiblingCompareKeywords(Reference referenceToCompareTo, Reference referenceToFind)
        {
            // Sibling test with both keyword matching and alignment switched on.
            return Reference.IsSibling(referenceToCompareTo, referenceToFind, true, true);
        }
        /// <summary>
        /// Levels are treated as meaningless when either side is null or a root reference. The
        /// level-based sibling and format checks call this before comparing `Level`.
        /// </summary>
        public bool CanCompareLevels(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo == null || referenceToFind == null)
            {
                return false;
            }

            if (ReferenceNode.IsRootReference(referenceToCompareTo) ||
                ReferenceNode.IsRootReference(referenceToFind))
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// All three conditions must hold. Root references fail here even when they are siblings at
        /// equal levels.
        /// </summary>
        public bool IsSiblingWithCorrectLevel(Reference referenceToCompareTo, Reference referenceToFind, bool includeKeyword)
        {
            return CanCompareLevels(referenceToCompareTo, referenceToFind) &&
                Reference.IsSibling(referenceToCompareTo, referenceToFind, includeKeyword, true) &&
                referenceToFind.Level == referenceToCompareTo.Level;
        }
        /// <summary>
        /// Convenience overload that always includes keywords in the sibling test.
        /// </summary>
        public bool IsSiblingWithCorrectLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            return IsSiblingWithCorrectLevel(referenceToCompareTo, referenceToFind, true);
        }
        /// <summary>
        /// there are occurrences where we have an inline list, generally we can treat whitespace as the same if inline so level does not need to be enforced 
        /// however, I don't think we should ignore the level, but key off of of alignment moving forward. 
        /// This works well when we have inline list candidate for normal text. 
        /// 
        /// this could be very hazardous if used for all inline references, such as doing it to inline with a period when inline has no period
        /// if we use this for lowercase letters we get too much erroneous typing, i think we need to restrict, or at least clearly identify why this is happening.
        /// </summary>
        /// <param name="referenceToCompareTo"></param>
        /// <param name="referenceToFind"></param>
        /// <returns></returns>
        public bool IsSiblingIgnoreLevel(Reference referenceToCompareTo, Reference referenceToFind, bool includeKeyword, bool enforceAlignment = true)
        {
            // Only the compared reference is checked for a root node. The candidate may be root or
            // node-less, and `Level` is never read.
            if(referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (Reference.IsSibling(referenceToCompareTo, referenceToFind, includeKeyword, enforceAlignment))
                {
                    return true;
                }
            }            
            return false;
        }
        public bool IsSiblingIgnoreLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            return IsSiblingIgnoreLevel(referenceToCompareTo, referenceToFind, true, true);
        }
        /// <summary>
        /// Keeps keyword matching but turns alignment enforcement off, so it is looser than the
        /// two-argument `IsSiblingIgnoreLevel` overload.
        /// </summary>
        public bool IsInlineContinuationSiblingIgnoreLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            return IsSiblingIgnoreLevel(referenceToCompareTo, referenceToFind, true, false);
        }
        // has correct level w/ inline check
        public bool HasCorrectLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Inline || referenceToFind.Inline)
                {
                    return true;
                }
                else if (referenceToFind.Level == referenceToCompareTo.Level)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasSameLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToFind.Level == referenceToCompareTo.Level)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when the compared reference sits one level above the candidate. For example, a
        /// typed candidate at level 3 needs the compared reference at level 2.
        /// </summary>
        public bool HasParentLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                int targetLevel = referenceToFind.Level - 1;    /* default is level of find -1 */
                // An untyped compared reference and a typed candidate are expected on the same
                // level. With the same typed candidate at level 3, an untyped compared reference
                // at level 3 passes and one at level 2 fails.
                if (!referenceToCompareTo.Typed && referenceToFind.Typed)
                {
                    targetLevel = referenceToFind.Level;        /* not typed means we are winging it, so we would see it on the same level */
                }
                if (referenceToCompareTo.Level == targetLevel)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Requires indentation on both sides. The parent must start strictly left of the candidate
        /// by first-line-plus-left, and equal values give false.
        /// </summary>
        public bool HasParentIndent(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if(referenceToCompareTo.Indentation != null && referenceToFind.Indentation != null && 
                    referenceToCompareTo.Indentation.FirstLinePlusLeft < referenceToFind.Indentation.FirstLinePlusLeft)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasSiblingLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToFind.Level == referenceToCompareTo.Level)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// the calculated value takes into account first line plus left
        /// this is saying the reference to find is higher and the difference is less than .5 (between 0 and 360)
        /// </summary>
        /// <param name="referenceToCompareTo"></param>
        /// <param name="referenceToFind"></param>
        /// <returns></returns>
        public bool HasSiblingLevelCalculated(Reference referenceToCompareTo, Reference referenceToFind)
        {
            // Only a candidate whose calculated level is strictly greater can pass. For example,
            // compared 2.0 and candidate 2.3 differ by 0.3, which passes only when
            // `SiblingLevelThreshold` exceeds 0.3.
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.LevelCalculated < referenceToFind.LevelCalculated)
                {
                    double difference = (double)(referenceToFind.LevelCalculated - referenceToCompareTo.LevelCalculated);
                    if (difference > 0 && difference < SiblingLevelThreshold)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// uses losely defined Fist Line Plus Left
        /// </summary>
        /// <param name="referenceToCompareTo"></param>
        /// <param name="referenceToFind"></param>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public bool HasLowerOrEqualFirstLinePlusLeft(Reference referenceToCompareTo, Reference referenceToFind, double threshold = SiblingLevelWhitespaceThreshold)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Indentation != null && referenceToFind.Indentation != null)
                {
                    int flpl = referenceToCompareTo.Indentation.FirstLinePlusLeft;
                    // A typed compared reference with a hanging indent is measured from the
                    // hanging position. For example, 1080 with a hanging of 360 becomes 720.
                    if (referenceToCompareTo.Typed && referenceToCompareTo.Indentation.Hanging > 0)
                    {
                        flpl = flpl - referenceToCompareTo.Indentation.Hanging;
                    }
                    else if (!referenceToCompareTo.Typed && referenceToFind.Typed)
                    {
                        // An untyped compared reference paired with a typed candidate is shifted
                        // by 720. A value of 1440 becomes 720, and one of 720 drops to 0, which
                        // fails the positive check below.
                        flpl = flpl - 720;
                    }

                    int flplOtherReference = referenceToFind.Indentation.FirstLinePlusLeft;
                    // Both values must be positive after adjustment. A zero or negative value
                    // always gives false, even when the positions are equal.
                    if (flplOtherReference > 0 && flpl > 0)
                    {
                        if (flplOtherReference == flpl)
                        {
                            return true;
                        }
                        else if (flplOtherReference < flpl)
                        {
                            return true;
                        }
                        else
                        {
                            // Only reached when the candidate is further right. With an adjusted
                            // value of 720 and a candidate at 900, the gap of 180 passes only if
                            // it is below `threshold`.
                            double difference = flplOtherReference - flpl;
                            if (difference > 0 && difference < threshold)
                            {
                                return true;
                            }
                        }
                    }
                    
                }
            }
            return false;
        }
        /// <summary>
        /// Like `HasLowerLevel`, but the compared reference must also be outline. A lower `Level`
        /// number on the compared side means it is higher in the hierarchy.
        /// </summary>
        public bool HasLowerLevelAndIsOutline(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot && !referenceToCompareTo.Inline)
            {
                if (referenceToCompareTo.Level < referenceToFind.Level)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasLowerLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Level < referenceToFind.Level)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The four level checks here compare raw `Level` values only and ignore inline state,
        /// which `HasCorrectLevel` does consider.
        /// </summary>
        public bool HasLowerOrEqualLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Level <= referenceToFind.Level)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasGreaterOrEqualLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Level >= referenceToFind.Level)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasGreaterLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.Level > referenceToFind.Level)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Parameter order is reversed from the neighbouring checks: the candidate comes first.
        /// True only when the candidate lacks a keyword and the other reference has one.
        /// </summary>
        public bool HasNoKeyword(Reference referenceToFind, Reference referenceToCompareTo)
        {
            if (referenceToFind != null && referenceToCompareTo != null)
            {
                if (!referenceToFind.HasKeyword() && referenceToCompareTo.HasKeyword())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Delegates to `Reference.HasSameFormat` with the flags true and false. Node-less or root
        /// compared references give false.
        /// </summary>
        public bool HasSameFormat(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.HasSameFormat(referenceToFind, true, false))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Two routes qualify, a cascading-parent relation or a cascading value. Either one also
        /// needs the compared reference to meet the candidate's keyword requirements.
        /// </summary>
        public bool IsReferenceWithCascadingParentOrValue(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToCompareTo != null && referenceToFind != null)
            {
                if (Reference.IsCascading(referenceToCompareTo, referenceToFind, false, false, true) &&
                    referenceToCompareTo.MeetsKeywordRequirements(referenceToFind, null))
                {
                    // this find includes instances where reference to find is not a sibling to referenceToCompareTo so long as reference to compare to level is 1 greater than to find
                    return true;
                }
                else if (Reference.IsCascadingValue(referenceToCompareTo, referenceToFind) && 
                    referenceToCompareTo.MeetsKeywordRequirements(referenceToFind, null))
                {
                    // this find includes instances where reference to find is not a sibling to referenceToCompareTo so long as reference to compare to is calculated to be at least 1 greater than referenceToFind
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Both references must share a format and sit on the same non-root level.
        /// `IsReferenceWithSameFormatAndDifferentLevel` below is the same check with the level test
        /// reversed.
        /// </summary>
        public bool IsReferenceWithSameFormatAndLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.HasSameFormat(referenceToFind, true, false))
                {
                    if (CanCompareLevels(referenceToCompareTo, referenceToFind))
                    {
                        if (referenceToFind.Level == referenceToCompareTo.Level)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public bool IsReferenceWithSameFormatAndDifferentLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (referenceToCompareTo.HasSameFormat(referenceToFind, true, false))
                {
                    if (CanCompareLevels(referenceToCompareTo, referenceToFind))
                    {
                        if (referenceToFind.Level != referenceToCompareTo.Level)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compared references that are special group values are excluded before the format is
        /// compared.
        /// </summary>
        public bool IsReferenceNonSpecialGroupWithSameFormat(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (!referenceToCompareTo.IsSpecialGroupValue() && referenceToCompareTo.HasSameFormat(referenceToFind, true, false))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsReferenceNonSpecialGroupWithSameFormatAndLevel(Reference referenceToCompareTo, Reference referenceToFind)
        {
            if (referenceToFind != null && referenceToCompareTo != null && referenceToCompareTo.Node != null && !referenceToCompareTo.Node.IsRoot)
            {
                if (!referenceToCompareTo.IsSpecialGroupValue() && referenceToCompareTo.HasSameFormat(referenceToFind, true, false))
                {
                    // The level test applies only when both references are outline. If either is
                    // inline, a shared format is enough.
                    if (referenceToCompareTo.Inline || referenceToFind.Inline || (CanCompareLevels(referenceToCompareTo, referenceToFind) && referenceToFind.Level == referenceToCompareTo.Level))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Inline references always give false. An outline reference is external when it appears in
        /// the external token map or belongs to a definition cluster.
        /// </summary>
        private bool IsExternalOrDefinitionOutlineReference(Reference reference)
        {
            bool isExternal = false;
            if (reference != null)
            {
                if (!reference.Inline)
                {
                    if(ReferenceExternalTokenMap.HasReference(reference) ||
                        ReferenceToDefinitionClusterMap.IsPartOfCluster(reference))
                    {
                        isExternal = true;
                    }
                }
            }
            return isExternal;
        }
        /// <summary>
        /// Callers must pass a non-null reference, which `ReferenceIsOutlineTarget` checks before
        /// calling. A reference with no cluster is always valid.
        /// </summary>
        private bool IsValidOutlineReferenceTargetInCluster(Reference reference)
        {
            if(reference.Cluster == null)
            {
                return true;
            }
            // When the cluster has sufficient directions, and the last token has no tab and at
            // most two whitespace characters after it, the result is false. Only the opposite case
            // goes on to the checks below.
            if (!reference.Cluster.HasSufficientDirections(reference, false, true) || 
                reference.LastToken.HasTabAfter ||
                reference.LastToken.WhiteSpaceAfterCount > 2)
            {
                // A cluster holding one reference is accepted. A reference that is part of a
                // sequence in its cluster is rejected.
                if (reference.Cluster.HasOnlyOneReference())
                {
                    return true;
                }
                else if (!reference.Cluster.IsReferenceInSequence(reference))
                {
                    // For a reference outside a sequence, any one of these following-context
                    // patterns accepts it. The patterns are a following reference or clause, a
                    // soft-return pair, a following symbol reference, an undecorated second
                    // letter, hyphen-and-reference, or a following `[`.
                    if (reference.Cluster.IsReferenceFollowedByReferenceOrClause(reference))
                    {
                        return true;
                    }
                    else if (reference.Cluster.IsSoftReturnSeparatedReferencePair(reference))
                    {
                        return true;
                    }
                    else if (reference.Cluster.IsFollowedBySymbolReference(reference))
                    {
                        return true;
                    }
                    else if (reference.Cluster.IsSecondReferenceIsUndecoratedLetter(reference))
                    {
                        return true;
                    }
                    else if (reference.Cluster.IsReferenceFollowedByPunctuationAndReference(reference, StringHelper.HyphenStrings, true))
                    {
                        return true;
                    }
                    else if (reference.Cluster.IsReferenceFollowedBy(reference, "["))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// `TargetAuto` references are always outline targets. All others must pass the cluster
        /// check and must not be external or definition references before their layout is judged.
        /// </summary>
        public bool ReferenceIsOutlineTarget(Reference reference)
        {
            bool isTarget = false;
            if (reference != null)
            {
                if (reference.Type == Reference.ReferenceType.TargetAuto)
                {
                    isTarget = true;
                }
                else if(IsValidOutlineReferenceTargetInCluster(reference))
                {
                    /* this referernece is not part of an external reference table or other type of defintion table, go on */
                    if (!IsExternalOrDefinitionOutlineReference(reference))
                    {
                        // In a table, a centered reference qualifies only when it has no tokens
                        // before or after it. It must also stay within one column, and then it is
                        // a target only if decorated.
                        if (reference.InTable)
                        {
                            if(reference.Justification != EJustfication.Center || 
                                (!reference.TokensBefore && !reference.TokensAfter))
                            {
                                if (!reference.SpansMultipleColumns)
                                {
                                    isTarget = reference.HasDecorations(false, false);
                                }
                            }
                        }
                        else
                        {
                            // Outside tables, the result depends on justification. Unknown, left
                            // and both need an outline reference; center needs no preceding tokens
                            // plus a keyword or decorations; any other justification leaves the
                            // result false.
                            switch (reference.Justification)
                            {
                                case EJustfication.Unknown:
                                case EJustfication.Left:
                                case EJustfication.Both:
                                    if (!reference.Inline)
                                    {
                                        isTarget = true;
                                    }
                                    break;
                                case EJustfication.Center:
                                    isTarget = (!reference.TokensBefore && (reference.HasKeyword() || reference.HasDecorations(true, false)));
                                    break;
                            }
                        }
                    }
                }
            }
            return isTarget;
        }
        /// <summary>
        /// Only `TargetInlineTyped`, `TargetAuto` and decorated references can pass. An undecorated
        /// reference of any other type gives false.
        /// </summary>
        public bool ReferenceIsInlineTarget(Reference reference, bool allowKeywords = false, bool allowTermDefinitions = false)
        {
            if(reference != null)
            {
                if(reference.Type == Reference.ReferenceType.TargetInlineTyped)
                {
                    return true;
                }
                else if(reference.Type == Reference.ReferenceType.TargetAuto)
                {
                    // A side effect: an automatic target is marked as treated like an outline,
                    // which changes what `IsReferenceInline` and `IsInlineAndNotTreatedAsOutline`
                    // return for it afterwards.
                    reference.InlineButTreatedAsOutline = true;
                    return true;
                }
                else if(reference.HasDecorations(false, false))
                {
                    // From here the exclusions run in order and the first match rejects. Keywords
                    // and term definitions are rejected unless the caller allows them.
                    if (reference.HasKeyword() && !allowKeywords)
                    {
                        // to complex to question the keyword on this guy, let check to see if this is being treated as a target
                        // imagine having 25 Items in reference to description 1 IN a list of decorated items
                        return false;
                    }
                    else if (reference.Type == Reference.ReferenceType.TermDefinition && !allowTermDefinitions)
                    {
                        return false;
                    }
                    else if(reference.IsAtEndOfParagraph(true))
                    {
                        return false;
                    }
                    else if(reference.FollowedByEnclosingPunctuation)
                    {
                        return false;
                    }
                    else if (reference.IsFollowedByEnclosingPunctuation() && !reference.IsEnclosedByPunctuation())
                    {
                        return false;
                    }
                    else if (IsReferenceProbablyATableValue(reference))
                    {
                        return false;
                    }
                    else if (ReferenceIsPartOfRatio(reference))
                    {
                        return false;
                    }
                    else if(ReferenceIsAdjacentToHyphenAndReference(reference))
                    {
                        return false;
                    }
                    else if(reference.IsBetweenPunctuation(ReferenceBetweenPunctuationIsNotTarget) && 
                        reference.Cluster != null && reference.Cluster.IsReferencePrecededByReferenceAndPunctuation(reference, ReferenceBetweenPunctuationIsNotTarget, false))
                    {
                        return false;
                    }
                    else if(reference.PrecedesConjunctionAndReference())
                    {
                        return false;
                    }
                    else if(reference.HasCategory(ReferenceInlineInvalidCategories))
                    {
                        return false;
                    }
                    else if(reference.Cluster == null)
                    {
                        return true;
                    }
                    /* are there any major indicators that would throw this out completely */
                    return reference.Cluster.IsInlineReferenceTargetCandidate(reference);
                }
            }
            return false;
        }
        /// <summary>
        /// Runs the general exclusions first: source types, symbol keywords, never-reference
        /// categories, adjacent plain words or numbers, redundant numbering and address-like text.
        /// The survivors go to the outline or inline test according to `Inline`.
        /// </summary>
        public bool IsReferenceTargetCandidate(Reference reference)
        {
            bool isTarget = false;
            if (reference != null)
            {
                if(reference.Type == Reference.ReferenceType.SourceTyped ||
                    reference.Type == Reference.ReferenceType.SourceAuto)
                {
                    /* this should cover this https://www.law.cornell.edu/rules/frap/28 28(f) and 28(f)(1) and 28(f)(2) */
                    return false;
                }
                else if(reference.KeywordIsSymbol)
                {
                    return false;
                }
                else if(reference.HasCategory(CategoriesThatAreNeverReferences))
                {
                    return false;
                }
                else if(reference.IsAdjacentToNonReferenceWordOrNumber())
                {
                    return false;
                }
                else if(ReferenceIsRedundantNumbering(reference, false))
                {
                    return false;
                }
                else if(ReferenceIsProbablyAnAddress(reference))
                {
                    return false;
                }
                else if(!reference.Inline)
                {
                    isTarget = ReferenceIsOutlineTarget(reference);
                }
                else
                {
                    // Inline candidates are tested without allowing keywords or term definitions,
                    // and the inline test may set `InlineButTreatedAsOutline` on automatic
                    // targets.
                    isTarget = ReferenceIsInlineTarget(reference, false, false);
                }
            }
            return isTarget;
        }
        /// <summary>
        /// the did a major overhaul of how references and targets are calculated, we need to relax the constraints just slightly here because we are trying to see if this reference we are about to QC needs to be rejoined
        /// The only reliable wya I've been able to figure out to be reasonably accurate on whether this is an outline reference is to look at what comes after it.
        /// If nothing notable comes after it, it could probably be an outline reference
        /// If something notable comes after it and has a token before we are either inline, precede an inline reference, or are part of an inline list
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="nodesLoaded"></param>
        /// <returns></returns>
        public bool LooksLikeAnOutlineReferenceTargetButIsnt(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && reference.Type != Reference.ReferenceType.TargetAuto)
            {
                if (reference.Cluster != null && reference.Cluster.IsSingleReference())
                {
                    // Legislation-like references are rejected straight away.
                    if(ReferenceIsProbablyLegislation(reference))
                    {
                        return true;
                    }
                    else if (!reference.TokensAfterIndicateOutline && 
                        !reference.HasTypeWithStartingValue() && 
                        !this.ContainsCascadingParent(nodesLoaded, reference))
                    {
                        /* if it's not cascading then a following lowercase letter indicates that it's probably not the target because a target doesn't have trailing lowercase letters */
                        ISequentialToken nextLetter = ReferenceCommon.SkipWhileCategory(reference.LastToken.Next, Reference.ReferenceClauseCategories);

                        // When nothing follows within the same paragraph, the method returns false
                        // at once and skips the name check below.
                        if (ReferenceCommon.IsNullOrDifferentParagraph(nextLetter, reference.FirstToken))
                        {
                            return false;
                        }
                        else if (reference.HasKeyword() && nextLetter.HasCategory("Lowercase"))
                        {
                            return true;
                        }
                    }
                }
                if(ReferenceIsProbablyAName(reference))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Multiplicative numbers and decimals are rejected unless their type has a starting value.
        /// `TargetAuto` references are never rejected here.
        /// </summary>
        public bool LooksLikeAnInlineReferenceTargetButIsnt(Reference reference, ReferenceNodeStack nodesLoaded)
        {
            if (reference != null && reference.Type != Reference.ReferenceType.TargetAuto)
            {
                if (ReferenceIsProbablyMultiplicativeNumber(reference) && !reference.HasTypeWithStartingValue())
                {
                    return true;
                }
                else if(reference.HasCategory("Decimal") && 
                    !reference.HasTypeWithStartingValue())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// References treated as outline count as not inline. Null also gives false, so
        /// `IsReferenceOutline` returns true for null.
        /// </summary>
        public static bool IsReferenceInline(Reference reference)
        {
            return (reference != null && reference.Inline && !reference.InlineButTreatedAsOutline);
        }
        public static bool IsReferenceOutline(Reference reference)
        {
            return !IsReferenceInline(reference);
        }
        /// <summary>
        /// Used as the load filter for `ReferencesOnOutline`. Unlike `IsReferenceOutline`, it
        /// rejects null and also rejects never-reference categories.
        /// </summary>
        public static bool ReferenceIsOutlineAndTargetCandidate(Reference reference)
        {
            return reference != null && !IsReferenceInline(reference) && !reference.HasCategory(CategoriesThatAreNeverReferences);
        }
        /// <summary>
        /// when removing a reference from the loaded node stack, we don't want to mess with reference types that are set in stone
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public bool IsTermDefinitionOrDescendant(Reference reference)
        {
            // True when the reference's own type or its inherited type is `TermDefinition`, so
            // descendants of a term definition are also caught.
            if(reference != null)
            {
                if(reference.Type == Reference.ReferenceType.TermDefinition || reference.TypeInherited == Reference.ReferenceType.TermDefinition)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only an inline reference at a valid index that is first on its story line is considered.
        /// A reference sharing a story line with the one before it stays false.
        /// </summary>
        protected bool IsInlineTermDefinitionTreatedAsOutline(References references, Reference reference, int index)
        {
            bool treatedAsOutline = false;
            if(references != null && index >= 0 && index < references.Count && reference != null && reference.Inline)
            {
                if(index == 0 || references[index-1].StoryLineNumber != reference.StoryLineNumber)
                {
                    /* we queried the text before the reference for a terms and conditions or definitions */
                    List<ISequentialTokenPlus> previous = RetrievedTokens.GetPrecedingTokensInSameParagraph(reference.FirstTokenNonDelimiter, 20);
                    if(previous != null)
                    {
                        string previousText = TokenHelper.GetCombinedText(previous, " ");
                        if (!string.IsNullOrEmpty(previousText))
                        {
                            /* if it's one of these dictionary entries then it's definitely not inline, otherwise there is a lot of ambiguity */
                            if (MicroDictionaries.Shared.ReferenceDefinitionPrecedingCommonWords.Contains(previousText))
                            {
                                treatedAsOutline = true;
                            }
                        }
                    }
                }
            }
            return treatedAsOutline;
        }
        /// <summary>
        /// dang - I cannot believe we didn't have a search that allowed us to restrict the keyword search to just keywords, 
        /// so for example, let's say we need references, in which we have target keywords that are required, we want to know, is the keyword itself one of the target words?
        /// But, we can't have any expectations on the root level search because the new rule is that targets are the default
        /// </summary>
        /// <param name="referenceToFind"></param>
        /// <param name="searchRequest"></param>
        /// <returns></returns>
        protected bool IsReferenceWithRequiredKeyword(Reference referenceToFind, ReferenceSearchRequest searchRequest)
        {
            // True when the reference itself marks its keyword as required. Otherwise the search
            // request's keyword decides.
            bool isRequired = false;
            if (referenceToFind != null && searchRequest != null)
            {
                isRequired = referenceToFind.KeywordIsRequired;
                /* we get some crazy references like d(2), which is a value but is listed as having a required keyword so it breaks it */
                if(!isRequired && !string.IsNullOrEmpty(searchRequest.Keyword))
                {
                    /* https://law.justia.com/codes/arizona/2017/title-1/chapter-1/section-1-214/ */
                    isRequired = ReferenceCommon.HasSingularOrPluralOrPossessive(MicroDictionaries.Shared.ReferenceTargetKeywords, searchRequest.Keyword);
                }
            }
            return isRequired;
        }
        /// <summary>
        /// note that having a quote after an equals sign in the value is not enough an inline reference comparison if this is from the same config:
        /// if this is part of a references:value then it's an inline reference and we shouldn't say "yes we have something outlineish in here"
        /// </summary>
        /// <param name="tokens"></param>
        /// <returns></returns>
        public bool HasOutlineReferenceTarget(List<ISequentialTokenPlus> tokens)
        {
            // Tokens are scanned in order and the first decisive token ends the scan. Null tokens,
            // and tokens mapped to no reference or to an inline reference, are skipped.
            if (tokens != null)
            {
                foreach (ISequentialTokenPlus token in tokens)
                {
                    if(token != null)
                    {
                        // A `NumberingList` token returns true at once without any reference
                        // lookup.
                        if(token.HasCategory("NumberingList"))
                        {
                            /* there is no reference object that represents a bunch of references in a list, anything with words and or commas so it's a list: https://www.law.cornell.edu/rules/ccp/cc_III */
                            return true;
                        }
                        else
                        {
                            Reference reference = this.TokenReferenceMap.Get(token);
                            if(reference != null && !reference.Inline)
                            {
                                // The first token mapped to an outline reference settles the
                                // result by hierarchy membership. Later tokens are never checked,
                                // even if this returns false.
                                return ReferencesHierarchy.HasReference(reference);
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Nodes without a parent, including roots, give false, so `IsNotYoungestChild` returns
        /// true for them and for null.
        /// </summary>
        public static bool IsYoungestChild(Reference reference)
        {
            if (reference != null && reference.Node != null && reference.Node.Parent != null)
            {
                ReferenceNode child = reference.Node.Parent.GetYoungestChild();
                if (child != null && child.Equals(reference.Node))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsNotYoungestChild(Reference reference)
        {
            return !IsYoungestChild(reference);
        }
        /// <summary>
        /// Being a target means being held in `ReferencesHierarchy`; the reference's type is not
        /// consulted.
        /// </summary>
        public bool IsReferenceTarget(Reference reference)
        {
            return ReferencesHierarchy.HasReference(reference);
        }
        public bool IsNotReferenceTarget(Reference reference)
        {
            return !ReferencesHierarchy.HasReference(reference);
        }
        /// <summary>
        /// some odd numbering with a comma injected: https://law.justia.com/codes/new-mexico/2015/chapter-0/article-8/section-8-19-7/
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static bool ReferenceIsProbablyMultiplicativeNumber(Reference reference)
        {
            long val;
            if (reference != null)
            {
                if(reference.IsPrecededByTokensWithText(MicroDictionaries.Shared.MultiplicativeWords.Keys, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Reads the text of the token directly before the first token. The dictionary
                    // lookup there uses its own key comparison rather than the case-insensitive
                    // check above.
                    if(MicroDictionaries.Shared.MultiplicativeWords.TryGetValue(((IToken)reference.FirstToken.Previous).Text, out val))
                    {
                        if(reference.Number.Value == val)
                        {
                            // the source is preceded by a multiplier but the number in the first billion, one thousand, of reference number eight billion e.g.
                            if(reference.HasEnclosingDecorations())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
