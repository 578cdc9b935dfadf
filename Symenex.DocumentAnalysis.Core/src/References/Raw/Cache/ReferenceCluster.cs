/*
 * Groups the tokens of a passage into a linked list of elements, one per distinct reference and
 * one per run of other tokens between references, and answers questions about how each reference
 * sits among its neighbours. Load walks the tokens, creates the elements in text order, and
 * records which references directly abut each other and which follow indicator text.
 * CreateOrUpdateSearchRequests then walks those elements and builds one ReferenceSearchRequest per
 * reference element. It feeds directions from keyword elements, inherited keywords, context paths,
 * sequence flags and range flags into each request. The token constructors call Load before
 * CreateOrUpdateSearchRequests because the requests are built from the elements Load adds. Most
 * query methods find a reference's node through ReferencesToElementMap and inspect its Previous
 * and Next nodes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// The debugger shows Description, which only Load fills; clusters built from a single
    /// Reference show an empty string.
    /// </summary>
    [DebuggerDisplay("{Description}")]
    public class ReferenceCluster : LinkedList<ReferenceClusterElement>
    {
        /// <summary>
        /// StoryLineNumber returns this when Tokens is empty, which is the case for a cluster built
        /// from a single Reference or from null tokens.
        /// </summary>
        public const int InvalidStoryLineNumber = -1;
        public const int InvalidElementIndex = -1;
        /// <summary>
        /// Load checks each non-reference token against these categories; a match sets
        /// ReferenceIndicatorKeywordsFound and marks the next reference element as
        /// PrecededByReferenceIndicatorText.
        /// </summary>
        public static readonly HashSet<string> CategoriesThatIndicateAReference = new HashSet<string> { "ReferenceClusterPrecedingKeyword" };
        private List<ISequentialTokenPlus> _tokens;
        private string _description;
        private List<ISequentialToken> _descriptionTokens;
        private ReferenceSearchRequests _searchRequests;
        /// <summary>
        /// Filled only by Add, and only for elements whose Reference is non-null, so keyword
        /// elements never appear here; the query methods return false or null for a reference that
        /// is not a key.
        /// </summary>
        protected readonly ReferenceToClusterElementMap<ReferenceClusterElement> ReferencesToElementMap = new ReferenceToClusterElementMap<ReferenceClusterElement>();

        /// <summary>
        /// Created empty on first read; the constructors append to it before Load reads it, and
        /// assigning a new list does not rebuild the elements.
        /// </summary>
        public List<ISequentialTokenPlus> Tokens
        {
            get { return _tokens ?? (_tokens = new List<ISequentialTokenPlus>()); }
            set { _tokens = value; }
        }

        public string Description
        {
            // Never returns null: before Load sets it, the getter stores and returns String.Empty.
            get { return _description ?? (_description = String.Empty); }
            protected set { _description = value; }
        }

        /// <summary>
        /// Load replaces this with a token range stretched around the first and last cluster
        /// tokens.
        /// </summary>
        public List<ISequentialToken> DescriptionTokens
        {
            get { return _descriptionTokens ?? (_descriptionTokens = new List<ISequentialToken>()); }
            set { _descriptionTokens = value; }
        }

        /// <summary>
        /// Incremented only in Add, for elements whose Reference is not a TermDefinition, so term
        /// definitions are in the map but not in this count.
        /// </summary>
        public int ReferenceCount { get; private set; }

        /// <summary>
        /// Created on first read with this cluster as its owner; CreateOrUpdateSearchRequests adds
        /// requests in the order of the reference elements, so the request at index i belongs to
        /// the i-th reference element.
        /// </summary>
        public ReferenceSearchRequests SearchRequests
        {
            get { return _searchRequests ?? (_searchRequests = new ReferenceSearchRequests(this)); }
            set { _searchRequests = value; }
        }

        /// <summary>
        /// Taken from the first token, so it reflects where the cluster's text starts.
        /// </summary>
        public int StoryLineNumber
        {
            get
            {
                if (Tokens.Count > 0)
                {
                    return Tokens[0].StoryLineNumber;
                }
                return InvalidStoryLineNumber;
            }
        }

        /// <summary>
        /// Only Load sets this, and only to true; it stays false for clusters built from a single
        /// Reference.
        /// </summary>
        public bool ReferenceIndicatorKeywordsFound { get; protected set; }

        // the number of references in the cluster that carry a keyword
        public int ReferenceKeywordCount { get; protected set; }

        // words in the cluster that are generally considered keywords of any kind
        public int ReferenceClusterKeywordCount { get; protected set; }

        /// <summary>
        /// Leaves the cluster with no tokens, no elements and no search requests; the caller or
        /// subclass must fill them.
        /// </summary>
        protected ReferenceCluster()
        {
        }

        /// <summary>
        /// Adds the tokens that TokenResult.GetMatchingTypes returns for the ISequentialTokenPlus
        /// type, then builds elements and search requests; Load must run first because request
        /// creation walks the elements it adds.
        /// </summary>
        public ReferenceCluster(IList<ISequentialToken> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            Tokens.AddRange(TokenResult.GetMatchingTypes<ISequentialTokenPlus, ISequentialToken>(tokens));
            Load(tokenToReferenceMap);
            CreateOrUpdateSearchRequests(Shared.ReferenceTargetKeywords);
        }

        /// <summary>
        /// A null token list is allowed: Tokens stays empty, so Load adds nothing and no search
        /// requests are made.
        /// </summary>
        public ReferenceCluster(IList<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            if (tokens != null)
            {
                Tokens.AddRange(tokens);
            }
            Load(tokenToReferenceMap);
            CreateOrUpdateSearchRequests(Shared.ReferenceTargetKeywords);
        }

        /// <summary>
        /// Builds a one-element cluster with no tokens, so Description stays empty and
        /// StoryLineNumber is InvalidStoryLineNumber; a null reference gives an empty cluster with
        /// no search requests.
        /// </summary>
        public ReferenceCluster(Reference reference)
        {
            if (reference != null)
            {
                ProcessClusterReference(reference);
                var element = new ReferenceClusterElement(reference);
                Add(element);
                CreateOrUpdateSearchRequests(Shared.ReferenceTargetKeywords);
            }
        }

        /// <summary>
        /// Links the reference back to this cluster so callers can reach it through
        /// reference.Cluster; none of the shown callers use the return value.
        /// </summary>
        protected virtual bool ProcessClusterReference(Reference reference)
        {
            if (reference != null)
            {
                reference.Cluster = this;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends at the end, so elements must be added in text order; a null element adds nothing
        /// and returns null. Elements that carry a Reference are also registered in the map, and
        /// those not of type TermDefinition are counted in ReferenceCount.
        /// </summary>
        public LinkedListNode<ReferenceClusterElement> Add(ReferenceClusterElement clusterElement)
        {
            LinkedListNode<ReferenceClusterElement> node = null;
            if (clusterElement != null)
            {
                node = AddLast(clusterElement);
                if (clusterElement.Reference != null)
                {
                    ReferencesToElementMap.Add(clusterElement.Reference, node);
                    if (clusterElement.Reference.Type != Reference.ReferenceType.TermDefinition)
                    {
                        ReferenceCount++;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Walks backwards from the reference's node and skips keyword elements, so in "1 and 2"
        /// the previous reference of 2 is 1; returns null if the reference is not in the cluster or
        /// nothing before it is a reference.
        /// </summary>
        public Reference GetPreviousReferenceInCluster(Reference reference)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                var previousNode = node?.Previous;
                while (previousNode != null)
                {
                    var element = previousNode.Value;
                    if (element != null && element.Type == ReferenceClusterElement.ElementType.Reference)
                    {
                        return element.Reference;
                    }                    
                    previousNode = previousNode.Previous;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of GetPreviousReferenceInCluster: walks forward and skips keyword elements until
        /// it reaches the first reference element.
        /// </summary>
        public Reference GetNextReferenceInCluster(Reference reference)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                var nextNode = node?.Next;
                while (nextNode != null)
                {
                    var element = nextNode.Value;
                    if (element != null && element.Type == ReferenceClusterElement.ElementType.Reference)
                    {
                        return element.Reference;
                    }
                    nextNode = nextNode.Next;
                }
            }
            return null;
        }

        /// <summary>
        /// Load uses this filter; a token whose mapped reference fails it is treated as plain text
        /// and goes into a keyword element.
        /// </summary>
        protected virtual bool IsValidReference(Reference reference)
        {
            return reference != null;
        }

        /// <summary>
        /// Returns the number of reference elements this call created; several tokens mapped to the
        /// same Reference produce a single element.
        /// </summary>
        public int Load(TokenToReferenceMap tokenToReferenceMap)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function processes the tokens creating non-reference and reference elements for the cluster.
            //              Each non-reference element (e.g. a directional) is attached to a reference (e.g. x).  It also 
            //              populates these elements with sequence information when there is a sequence of references (e.g. 
            //              x and y).

            int referenceCount = 0;
            // With no tokens or no map, nothing is added, Description stays empty and 0 is
            // returned.
            if (Tokens.Count > 0 && tokenToReferenceMap != null)
            {
                // Buffers consecutive non-reference tokens so that a run such as ", and" becomes
                // one keyword element rather than one element per token.
                List<ISequentialTokenPlus> nonReferenceTokens = new List<ISequentialTokenPlus>();
                // Reference of the most recently added reference element; a later token that maps
                // to the same Reference adds no new element.
                Reference lastElementReference = null;
                // True when the reference being added directly abuts the previous reference
                // element with no whitespace or other tokens between them.
                bool precededByReference = false;
                // True only while the last token processed belonged to a reference; any
                // non-reference token clears it, so adjacency is detected only for back-to-back
                // references.
                bool previousElementContainedReference = false;
                // Carries indicator text found in the buffered tokens to the next reference
                // element.
                bool precededByReferenceIndicatorText = false;
                LinkedListNode<ReferenceClusterElement> lastElementNode = null;
                foreach (ISequentialTokenPlus token in Tokens)
                {
                    Reference reference = tokenToReferenceMap.Get(token);
                    if (!IsValidReference(reference))
                    {
                        // The token is kept for the next keyword element and breaks any adjacency
                        // between the surrounding references.
                        nonReferenceTokens.Add(token);
                        previousElementContainedReference = false;
                        // The flag set here persists across further non-reference tokens until a
                        // reference token consumes it.
                        if (token.HasCategory(CategoriesThatIndicateAReference))
                        {
                            ReferenceIndicatorKeywordsFound = true;
                            precededByReferenceIndicatorText = true;
                        }
                    }
                    else
                    {
                        // This runs for every reference token, including repeated tokens of the
                        // same Reference, and sets its Cluster to this cluster each time.
                        ProcessClusterReference(reference);
                        // Only a reference different from the last element's reference starts a
                        // new element; tokens of the same Reference are folded into the element
                        // that already exists.
                        if (!ReferenceEquals(lastElementReference, reference))
                        {
                            // The buffered text is flushed before the reference element so the
                            // list keeps text order: keyword element, then reference element.
                            if (nonReferenceTokens.Count > 0)
                            {
                                // add element for non-references tokens
                                ReferenceClusterElement nonReferenceElement = new ReferenceClusterElement(nonReferenceTokens)
                                {
                                    PrecededByReference = precededByReference,
                                    HasReferenceIndicatorText = precededByReferenceIndicatorText
                                };
                                Add(nonReferenceElement);
                                // Reset so the reference after this keyword element is not flagged
                                // as abutting a reference.
                                precededByReference = false;
                                // Counts the keyword element unless it is a single punctuation
                                // token: a lone "," is not counted, "and" is, and a two-token ",
                                // and" is counted because its length is greater than 1.
                                if (nonReferenceTokens.Count > 1 || !StringHelper.IsPunctuation(nonReferenceTokens[0].Text))
                                {
                                    ReferenceClusterKeywordCount++;
                                }
                                nonReferenceTokens.Clear();
                            }
                            // Reached only when no keyword element lies between this reference and
                            // the previous one; whitespace before the token keeps them apart,
                            // while no whitespace links them as a sequence in both directions.
                            if (previousElementContainedReference && lastElementNode != null)
                            {
                                ReferenceClusterElement previousClusterElement = lastElementNode.Value;
                                if (previousClusterElement == null || token.HasWhiteSpaceBefore)
                                {
                                    precededByReference = false;
                                }
                                else
                                {
                                    previousClusterElement.FollowedByReference = true;
                                    precededByReference = true;
                                }
                            }
                            // Remembered so later tokens of the same Reference are merged into
                            // this element.
                            lastElementReference = reference;
                            // add element for reference tokens
                            var referenceElement = new ReferenceClusterElement(lastElementReference)
                            {
                                PrecededByReference = precededByReference,
                                PrecededByReferenceIndicatorText = precededByReferenceIndicatorText
                            };
                            // Kept so that, if the next reference abuts this one,
                            // FollowedByReference can be set on this element.
                            lastElementNode = Add(referenceElement);
                            // References whose Keyword is the string "None", and term definitions,
                            // are not counted as keyword references.
                            if (lastElementReference.Keyword != "None" && lastElementReference.Type != Reference.ReferenceType.TermDefinition)
                            {
                                ReferenceKeywordCount++;
                            }
                            // increment local count
                            referenceCount++;
                        }
                        // Set after every reference token so that the whitespace check at the next
                        // reference applies to it.
                        previousElementContainedReference = true;
                        // Indicator text applies only to the first reference that follows it.
                        precededByReferenceIndicatorText = false;
                    }
                }
                // Create the Description and DescriptionTokens
                Description = TokenHelper.GetCombinedText(Tokens);
                // Stretches the token range from the first to the last cluster token by 5 on each
                // side.
                DescriptionTokens = RetrievedTokens.GetExtendedRangeTokens(Tokens[0], Tokens[Tokens.Count - 1], 5, false);
                // Add any tokens that were not added due to them not being references
                if (nonReferenceTokens.Count > 0)
                {
                    // add element for non-references tokens
                    var nonReferenceElement = new ReferenceClusterElement(nonReferenceTokens)
                    {
                        PrecededByReference = precededByReference,
                        HasReferenceIndicatorText = precededByReferenceIndicatorText
                    };
                    // Uses the same rule as inside the loop: a lone punctuation token does not
                    // raise ReferenceClusterKeywordCount.
                    Add(nonReferenceElement);
                    if (nonReferenceTokens.Count > 1 || !StringHelper.IsPunctuation(nonReferenceTokens[0].Text))
                    {
                        ReferenceClusterKeywordCount++;
                    }
                }
            }
            // Counts only reference elements created by this call; elements added earlier through
            // Add are not included.
            return referenceCount;
        }

        /// <summary>
        /// Membership depends only on the map, so term definitions added through Add also count as
        /// part of the cluster.
        /// </summary>
        public bool IsPartOfCluster(Reference reference)
        {
            return reference != null && ReferencesToElementMap.ContainsKey(reference);
        }

        /// <summary>
        /// True only when both immediate neighbours are reference elements; in "1, 2, 3" the commas
        /// are keyword elements, so 2 is not between references there.
        /// </summary>
        public bool IsBetweenReferencesInCluster(Reference reference)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    var previousNode = node.Previous;
                    if (previousNode != null && previousNode.Value.Type == ReferenceClusterElement.ElementType.Reference)
                    {
                        var nextNode = node.Next;
                        if (nextNode != null && nextNode.Value.Type == ReferenceClusterElement.ElementType.Reference)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Relies on the adjacency flags set by Load, so references separated by any keyword
        /// element or by whitespace are not in a sequence.
        /// </summary>
        public bool IsReferenceInSequence(Reference reference)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    if (node.Value.PrecededByReference || node.Value.FollowedByReference)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike GetNextReferenceInCluster, this checks only the immediate next element, so "1 and
        /// 2" returns false for 1.
        /// </summary>
        public bool IsReferenceFollowedByReference(Reference reference)
        {
            if (reference != null)
            {
                var nextNode = ReferencesToElementMap.Get(reference)?.Next;
                if (nextNode?.Value?.Type == ReferenceClusterElement.ElementType.Reference)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks forward over keyword elements whose categories are in ReferenceClauseCategories
        /// and succeeds at the first reference element; any other keyword element stops the search,
        /// and null elements are passed over.
        /// </summary>
        public bool IsReferenceFollowedByReferenceOrClause(Reference reference)
        {
            if (reference != null)
            {
                var referenceNode = ReferencesToElementMap.Get(reference);
                if (referenceNode != null)
                {
                    var node = referenceNode.Next;
                    while (node != null)
                    {
                        var element = node.Value;
                        if (element != null)
                        {
                            if (element.Type == ReferenceClusterElement.ElementType.Reference)
                            {
                                return true;
                            }
                            if (!element.HasCategory(Reference.ReferenceClauseCategories))
                            {
                                break;
                            }
                        }
                        node = node.Next;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the pattern conjunction keyword, reference, direction keyword, where both
        /// keywords must be the immediate neighbours; the variable previousElement is reused to
        /// hold the following element.
        /// </summary>
        public bool IsReferencePrecededByConjunctionAndFollowedByDirection(Reference reference)
        {
            if (reference != null)
            {
                var referenceNode = ReferencesToElementMap.Get(reference);
                if (referenceNode != null)
                {
                    var previousNode = referenceNode.Previous;
                    if (previousNode != null)
                    {
                        ReferenceClusterElement previousElement = previousNode.Value;
                        if (previousElement != null && previousElement.Type == ReferenceClusterElement.ElementType.Keyword && 
                            previousElement.HasCategory(Reference.ReferenceConjunctionCategories))
                        {
                            var nextNode = referenceNode.Next;
                            if (nextNode != null)
                            {
                                previousElement = nextNode.Value;
                                if (previousElement != null && previousElement.Type == ReferenceClusterElement.ElementType.Keyword &&
                                    previousElement.HasCategory(Reference.ReferenceDirectionIndependentCategories))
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
        /// Only the immediate next element is checked, and it must be a keyword element with a
        /// direction category.
        /// </summary>
        public bool IsReferenceFollowedByDirection(Reference reference)
        {
            if (reference != null)
            {
                var referenceNode = ReferencesToElementMap.Get(reference);
                if (referenceNode != null)
                {
                    var nextNode = referenceNode.Next;
                    if (nextNode != null)
                    {
                        var element = nextNode.Value;
                        if (element != null && element.Type == ReferenceClusterElement.ElementType.Keyword &&
                            element.HasCategory(Reference.ReferenceDirectionIndependentCategories))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops at the first element that is null or not punctuation and returns that node;
        /// returns null if only punctuation remains up to the end.
        /// </summary>
        protected LinkedListNode<ReferenceClusterElement> SkipWhilePunctuation(LinkedListNode<ReferenceClusterElement> elementNode)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function moves to the next non-punctuation element in the cluster or to the end

            while (elementNode != null)
            {
                if (elementNode.Value == null || !elementNode.Value.IsPunctuation())
                {
                    break;
                }
                elementNode = elementNode.Next;
            }
            return elementNode;
        }

        /// <summary>
        /// Compares the whole element text with the set, so an element whose text is exactly "-" is
        /// skipped when the set contains "-"; a null set returns the node unchanged.
        /// </summary>
        protected LinkedListNode<ReferenceClusterElement> SkipWhilePunctuation(LinkedListNode<ReferenceClusterElement> elementNode, HashSet<string> punctuationToSkip)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function moves to the next non-punctuation element in the cluster or to the end

            if (punctuationToSkip != null)
            {
                while (elementNode != null)
                {
                    if (elementNode.Value == null || !punctuationToSkip.Contains(elementNode.Value.TokensAsText))
                    {
                        break;
                    }
                    elementNode = elementNode.Next;
                }
            }
            return elementNode;
        }

        /// <summary>
        /// Backward counterpart of the set-based SkipWhilePunctuation; returns null if only
        /// matching punctuation lies before the node.
        /// </summary>
        protected LinkedListNode<ReferenceClusterElement> ReverseWhilePunctuation(LinkedListNode<ReferenceClusterElement> elementNode, HashSet<string> punctuationToSkip)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function moves back to the previous non-punctuation element in the cluster or to the start

            if (punctuationToSkip != null)
            {
                while (elementNode != null)
                {
                    if (elementNode.Value == null || !punctuationToSkip.Contains(elementNode.Value.TokensAsText))
                    {
                        break;
                    }
                    elementNode = elementNode.Previous;
                }
            }
            return elementNode;
        }

        /// <summary>
        /// False when the reference is not in the cluster or its node is the last one; the
        /// token-level checks below run only when more elements follow.
        /// </summary>
        private bool ClusterContinues(Reference reference)
        {
            return ReferencesToElementMap.Get(reference)?.Next?.Value != null;
        }

        /// <summary>
        /// Applies the cluster check first, then checks the tokens that follow the reference itself
        /// against the given texts.
        /// </summary>
        public bool IsReferenceFollowedBy(Reference reference, HashSet<string> textToMatch)
        {
            return ClusterContinues(reference) && reference.IsFollowedByTokensWithText(textToMatch, false);
        }

        /// <summary>
        /// Same as the set overload, but matches a single text.
        /// </summary>
        public bool IsReferenceFollowedBy(Reference reference, string textToMatch)
        {
            return ClusterContinues(reference) && reference.IsFollowedByTokensWithText(textToMatch, false);
        }

        /// <summary>
        /// Despite the existing description, the punctuation skip here uses IsPunctuation on each
        /// element and not a caller-supplied set.
        /// </summary>
        public bool IsReferenceFollowedByConjunctionAndReference(Reference reference, bool ignoreIfPrecededByOutlineReference)
        {
            // ::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function determines if the following pattern is matched:
            //      Reference - punctuationToSkip - Conjunction - punctuationToSkip - Reference

            if (reference != null)
            {
                LinkedListNode<ReferenceClusterElement> referenceNode = ReferencesToElementMap.Get(reference);
                if (referenceNode != null)
                {
                    // check for previous reference in the list
                    bool precedingReferenceIsAnOutline = false;
                    // An outline (non-inline) reference directly before this one, and not adjacent
                    // to it, disqualifies the pattern when the flag is set.
                    if (ignoreIfPrecededByOutlineReference)
                    {
                        var previousNode = referenceNode.Previous;
                        if (!referenceNode.Value.PrecededByReference && previousNode != null && previousNode.Value.Type == ReferenceClusterElement.ElementType.Reference &&
                            previousNode.Value.Reference != null && !previousNode.Value.Reference.Inline)
                        {
                            precedingReferenceIsAnOutline = true;
                        }
                    }
                    // With the flag false this always proceeds; with the flag true it proceeds
                    // unless a preceding outline reference was found.
                    if (!ignoreIfPrecededByOutlineReference || !precedingReferenceIsAnOutline)
                    {
                        // check for conjunction in the list
                        LinkedListNode<ReferenceClusterElement> nodeNext = SkipWhilePunctuation(referenceNode.Next);
                        if (nodeNext != null)
                        {
                            ReferenceClusterElement elementNext = nodeNext.Value;
                            if (elementNext != null && elementNext.Type == ReferenceClusterElement.ElementType.Keyword && elementNext.HasCategory(Reference.ReferenceConjunctionCategories))
                            {
                                // advance past the keyword element
                                nodeNext = SkipWhilePunctuation(nodeNext.Next);
                                if (nodeNext != null)
                                {
                                    elementNext = nodeNext.Value;
                                    // The element after the conjunction only needs the
                                    // "ReferenceNumbering" category; its element type is not
                                    // checked.
                                    if (elementNext != null && elementNext.HasCategory("ReferenceNumbering"))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the immediate previous element is checked: it must be a conjunction keyword element
        /// that is not punctuation, and the reference before it is not examined.
        /// </summary>
        public bool IsReferencePrecededByConjunction(Reference reference)
        {
            // ::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function determines if the following pattern is matched:
            //      Reference Conjunction Reference

            if (reference != null)
            {
                LinkedListNode<ReferenceClusterElement> referenceNode = ReferencesToElementMap.Get(reference);
                if (referenceNode != null)
                {
                    var previousNode = referenceNode.Previous;
                    if (previousNode != null)
                    {
                        var element = previousNode.Value;
                        if (element != null && element.Type == ReferenceClusterElement.ElementType.Keyword && !element.IsPunctuation() &&
                            element.HasCategory(Reference.ReferenceConjunctionCategories))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// punctuationToMatch must be non-null, because Contains is called on it; the element text
        /// must match a set entry exactly. For a hyphen set, in "2 - 3" the node of 3 has "-"
        /// before it and reference 2 before that.
        /// </summary>
        public bool IsReferencePrecededByReferenceAndPunctuation(Reference reference, HashSet<string> punctuationToMatch, bool precedingReferenceMustHaveStartingValue)
        {
            // ::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function determines if the following pattern is matched:
            //      Reference punctuation Reference

            // Reference 2 Reference -> none
            // Reference 2 of Reference -> none (function fails)
            // Reference 2 Deposition -> none 
            // Reference 2 (Reference) -> none (function fails)
            // Reference 2 - Reference -> yes

            if (reference != null)
            {
                // Steps back one element to the expected punctuation; null when the reference is
                // missing or is the first element.
                LinkedListNode<ReferenceClusterElement> referenceNode = ReferencesToElementMap.Get(reference)?.Previous;
                // check for punctuation
                if (referenceNode != null && punctuationToMatch.Contains(referenceNode.Value.TokensAsText))
                {
                    // check for preceding reference
                    referenceNode = referenceNode.Previous;
                    var element = referenceNode?.Value;
                    // The earlier reference must be a reference element with the
                    // "ReferenceNumbering" category; a keyword element here fails the pattern.
                    if (element != null && element.Type == ReferenceClusterElement.ElementType.Reference && element.HasCategory("ReferenceNumbering"))
                    {
                        if (!precedingReferenceMustHaveStartingValue)
                        {
                            return true;
                        }
                        // When required, the result depends on whether the preceding reference has
                        // a type with a starting value.
                        return element.Reference.HasTypeWithStartingValue();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsReferencePrecededByReferenceAndPunctuation: the next element must exactly
        /// match punctuationToMatch, which must be non-null, and the one after must be a numbered
        /// reference.
        /// </summary>
        public bool IsReferenceFollowedByPunctuationAndReference(Reference reference, HashSet<string> punctuationToMatch, bool followingReferenceMustHaveStartingValue)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function determines if the following pattern is matched:
            //      Reference punctuation Reference

            // Reference 2 Reference -> none
            // Reference 2 of Reference -> none (function fails)
            // Reference 2 Deposition -> none 
            // Reference 2 (Reference) -> none (function fails)
            // Reference 2 - Reference -> yes

            if (reference != null)
            {
                // Steps forward one element to the expected punctuation; null when the reference
                // is missing or is the last element.
                LinkedListNode<ReferenceClusterElement> referenceNode = ReferencesToElementMap.Get(reference)?.Next;
                // check for punctuation
                if (referenceNode != null && punctuationToMatch.Contains(referenceNode.Value.TokensAsText))
                {
                    // check for following reference
                    referenceNode = referenceNode.Next;
                    var element = referenceNode?.Value;
                    if (element != null && element.Type == ReferenceClusterElement.ElementType.Reference && element.HasCategory("ReferenceNumbering"))
                    {
                        if (!followingReferenceMustHaveStartingValue)
                        {
                            return true;
                        }
                        // When required, the result depends on whether the following reference has
                        // a type with a starting value.
                        return element.Reference.HasTypeWithStartingValue();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the flag that Load set from indicator-category tokens found before this reference.
        /// </summary>
        public bool IsPrecededByReferenceIndicatorText(Reference reference)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    return node.Value.PrecededByReferenceIndicatorText;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false until CreateOrUpdateSearchRequests has given the element a search request.
        /// </summary>
        public bool HasSufficientDirections(Reference reference, bool includeKeyword, bool includeContextPath)
        {
            if (reference != null)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null && node.Value.SearchRequest != null)
                {
                    return node.Value.SearchRequest.HasCompleteInstructionSet(null, includeKeyword, includeContextPath);
                }
            }
            return false;
        }

        /// <summary>
        /// Also true for a cluster with several references when none is counted as carrying a
        /// keyword and every keyword element is a lone punctuation token; clusters built from a
        /// single Reference have both counts at zero.
        /// </summary>
        public bool IsSingleReference()
        {
            if (ReferenceCount == 1 || (ReferenceKeywordCount == 0 && ReferenceClusterKeywordCount == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts only non-TermDefinition references, so a cluster with one reference plus term
        /// definitions still returns true.
        /// </summary>
        public bool HasOnlyOneReference()
        {
            if (ReferenceCount == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs exactly two counted references. When the reference sits in the first node, the
        /// next reference element is tested; otherwise the reference's own element is tested for a
        /// line break before its first token.
        /// </summary>
        public bool IsSoftReturnSeparatedReferencePair(Reference reference)
        {
            if (reference != null && ReferenceCount == 2)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    ReferenceClusterElement otherReferenceElement = node.Value;
                    if (First.Equals(node))
                    {
                        otherReferenceElement = ReferenceClusterElement.GetNextMatchingType(First, ReferenceClusterElement.ElementType.Reference);
                    }
                    if (otherReferenceElement != null && otherReferenceElement.Reference != null && ((IToken)otherReferenceElement.Reference.FirstToken).LineBreakBefore)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the soft-return check, otherReferenceElement stays null unless the reference is
        /// in the first node, so any other position returns false.
        /// </summary>
        public bool IsSecondReferenceIsUndecoratedLetter(Reference reference)
        {
            if (reference != null && ReferenceCount == 2)
            {
                var node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    ReferenceClusterElement otherReferenceElement = null;
                    if (First.Equals(node))
                    {
                        otherReferenceElement = ReferenceClusterElement.GetNextMatchingType(node, ReferenceClusterElement.ElementType.Reference);
                    }
                    if (otherReferenceElement != null && otherReferenceElement.Reference != null)
                    {
                        return otherReferenceElement.Reference.IsSingleLetterUndecorated(true);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the next reference element, skipping keyword elements; when none follows, the
        /// result is false.
        /// </summary>
        public bool IsFollowedBySymbolReference(Reference reference)
        {
            if (reference != null && ReferenceCount > 1)
            {
                LinkedListNode<ReferenceClusterElement> node = ReferencesToElementMap.Get(reference);
                if (node != null)
                {
                    var neighborNode = node.Next;
                    while (neighborNode != null)
                    {
                        if (neighborNode.Value.Type == ReferenceClusterElement.ElementType.Reference)
                        {
                            break;
                        }
                        neighborNode = neighborNode.Next;
                    }
                    if (neighborNode != null && neighborNode.Value.Reference.KeywordIsSymbol)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false until search requests exist, because the keyword is read from the
        /// element's search request.
        /// </summary>
        public bool HasSpecifiedKeyword(Reference reference)
        {
            if (reference != null)
            {
                LinkedListNode<ReferenceClusterElement> node = ReferencesToElementMap.Get(reference);
                if (node != null && node.Value.SearchRequest != null)
                {
                    return node.Value.SearchRequest.HasKeyword();
                }
            }
            return false;
        }

        /// <summary>
        /// Treats the keyword as singular when RemovePluralAndPossessive leaves it unchanged; any
        /// change made by that helper marks it as plural or possessive.
        /// </summary>
        public bool IsSpecifiedKeywordSingular(Reference reference)
        {
            if (reference != null)
            {
                LinkedListNode<ReferenceClusterElement> node = ReferencesToElementMap.Get(reference);
                if (node != null && node.Value.SearchRequest != null && node.Value.SearchRequest.HasKeyword() &&
                    NaturalWordHelper.RemovePluralAndPossessive(node.Value.SearchRequest.Keyword) == node.Value.SearchRequest.Keyword)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes through reference.Cluster, which must be set. A following hyphen plus reference
        /// always disqualifies; a preceding reference plus hyphen disqualifies unless this
        /// reference has a starting-value type and the earlier reference is an outline reference.
        /// </summary>
        private bool IsInvalidInlineHyphenatedReference(Reference reference)
        {
            if (reference.Cluster.IsReferenceFollowedByPunctuationAndReference(reference, StringHelper.HyphenStrings, false))
            {
                return true;
            }
            if (reference.Cluster.IsReferencePrecededByReferenceAndPunctuation(reference, StringHelper.HyphenStrings, false))
            {
                if (!reference.HasTypeWithStartingValue())
                {
                    return true;
                }
                var previousReference = reference.Cluster.GetPreviousReferenceInCluster(reference);
                if (previousReference == null || previousReference.Inline)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The checks run in order, and the first one that matches returns false. A reference that
        /// passes them all qualifies only when it has no specified keyword or its keyword is
        /// singular.
        /// </summary>
        public bool IsInlineReferenceTargetCandidate(Reference reference)
        {
            if (reference != null && reference.Inline)
            {
                if (IsPrecededByReferenceIndicatorText(reference))
                {
                    // e.g. same as referring to other reference
                    return false;
                }
                if (IsReferenceInSequence(reference))
                {
                    return false;
                }
                if (IsBetweenReferencesInCluster(reference))
                {
                    return false;
                }
                if (IsInvalidInlineHyphenatedReference(reference))
                {
                    return false;
                }
                if (!HasSpecifiedKeyword(reference) || IsSpecifiedKeywordSingular(reference))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A single-reference cluster qualifies only with a direction keyword directly after the
        /// reference; a multi-reference cluster qualifies on the first of the listed patterns that
        /// matches.
        /// </summary>
        public bool IsProbablyInlineReferenceSource(Reference reference, bool allowPrecedingConjunctions, HashSet<string> punctuationSeparators)
        {
            if (reference != null && reference.Inline)
            {
                if (reference.Cluster.HasOnlyOneReference())
                {
                    if (IsReferenceFollowedByDirection(reference))
                    {
                        return true;
                    }
                }
                else
                {
                    // A preceding conjunction counts as a source sign only when the caller
                    // disallows preceding conjunctions.
                    if (!allowPrecedingConjunctions && reference.Cluster.IsReferencePrecededByConjunction(reference))
                    {
                        return true;
                    }
                    if (reference.Cluster.IsReferenceFollowedByConjunctionAndReference(reference, true))
                    {
                        return true;
                    }
                    if (reference.Cluster.IsReferenceFollowedByPunctuationAndReference(reference, punctuationSeparators, false))
                    {
                        return true;
                    }
                    if (reference.Cluster.IsReferencePrecededByConjunctionAndFollowedByDirection(reference))
                    {
                        return true;
                    }
                    // This check uses the reference's own tokens and the shared ReferencesManager
                    // punctuation set instead of the cluster elements.
                    if (reference.IsBetweenPunctuation(ReferencesManager.ReferenceBetweenPunctuationIsNotTarget))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Built from the map keys, so the result contains every reference added through Add,
        /// including term definitions.
        /// </summary>
        public List<Reference> GetReferences()
        {
            return ReferencesToElementMap.Keys.ToList();
        }

        /// <summary>
        /// When specifiedKeyword is given, requests without a keyword, or whose reference and
        /// keyword both fail to match it, are skipped. includeKeyword is then set to false for this
        /// and every later format comparison in the loop.
        /// </summary>
        public List<ReferenceSearchRequest> GetSearchRequestsWithReferenceFormat(Reference reference, bool ignoreDecorations, bool includeKeyword, bool includeInheritedKeyword, string specifiedKeyword, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            // NOTE: This uses the searchRequests which determine if a reference has a companion subreference.
            // An example is section 1 and 1a.  section 1 should reference 1a as a child

            List<ReferenceSearchRequest> results = new List<ReferenceSearchRequest>();
            // Iterates the requests created by CreateOrUpdateSearchRequests; before that the
            // collection is empty and the result is an empty list.
            foreach (ReferenceSearchRequest searchRequest in SearchRequests)
            {
                if (searchRequest != null && searchRequest.ReferenceToFind != null)
                {
                    if (!String.IsNullOrEmpty(specifiedKeyword))
                    {
                        if (searchRequest.ReferenceToFind == null || String.IsNullOrEmpty(searchRequest.Keyword) ||
                            (!searchRequest.ReferenceToFind.HasKeyword(specifiedKeyword, includeInheritedKeyword, stringComparisonForKeyword) && String.Compare(searchRequest.Keyword, specifiedKeyword, stringComparisonForKeyword) != 0))
                        {
                            continue;
                        }
                        includeKeyword = false;
                    }
                    // Format matching always ignores case, whatever stringComparisonForKeyword is
                    // set to.
                    if (searchRequest.ReferenceToFind.HasSameFormat(reference, includeKeyword, ignoreDecorations, StringComparison.OrdinalIgnoreCase))
                    {
                        results.Add(searchRequest);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Collects the starting node and the reference elements directly after it, stopping at the
        /// first keyword element; starting on a keyword element gives an empty list.
        /// </summary>
        public References GetContiguousReferences(LinkedListNode<ReferenceClusterElement> clusterElementNode)
        {
            var results = new References();
            var tempNode = clusterElementNode;
            while (tempNode != null)
            {
                if (tempNode.Value.Type != ReferenceClusterElement.ElementType.Reference)
                {
                    break;
                }
                results.Add(tempNode.Value.Reference);
                tempNode = tempNode.Next;
            }
            return results;
        }

        /// <summary>
        /// For three abutting references A B C: A gets IsSequence and IsSequenceStart, B gets
        /// IsSequence, and C gets IsSequence then IsSequenceEnd. The flags come from Load, so Load
        /// must finish before this runs.
        /// </summary>
        protected void SetElementSearchRequestSequence(ReferenceClusterElement element)
        {
            if (element != null && element.Type == ReferenceClusterElement.ElementType.Reference && element.SearchRequest != null)
            {
                if (element.PrecededByReference)
                {
                    element.SearchRequest.IsSequence = true;
                }
                if (element.FollowedByReference)
                {
                    element.SearchRequest.IsSequence = true;
                    if (!element.PrecededByReference)
                    {
                        element.SearchRequest.IsSequenceStart = true;
                    }
                }
                else
                {
                    if (element.SearchRequest.IsSequence)
                    {
                        element.SearchRequest.IsSequenceEnd = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fills a request for a reference without a keyword by one of two routes. It becomes a
        /// child of an abutting previous reference, or it borrows a keyword or context path from
        /// the last reference that had a keyword.
        /// </summary>
        protected void ProcessReferenceWithoutKeyword(LinkedListNode<ReferenceClusterElement> clusterElementNode, Reference lastFullContextReference, LinkedListNode<ReferenceClusterElement> lastFullContextReferenceElementNode, ReferenceNavigation navigationDirections, ReferenceSearchRequest previousSearchRequest)
        {
            if (clusterElementNode == null || clusterElementNode.Value == null || clusterElementNode.Value.Reference == null || clusterElementNode.Value.SearchRequest == null)
            {
                return;
            }
            var element = clusterElementNode.Value;
            // Accumulated directions are applied only when the reference does not abut a previous
            // reference; the abutting case is handled below.
            if (navigationDirections != null && !navigationDirections.HasNoDirections() && !element.PrecededByReference)
            {
                element.SearchRequest.UpdateDirectionsForSearch(navigationDirections, true);
                element.SearchRequest.Type = ReferenceSearchRequest.SearchType.Directions;
            }
            ReferenceClusterElement previousElement = null;
            if (clusterElementNode.Previous != null)
            {
                previousElement = clusterElementNode.Previous.Value;
            }
            // An abutting previous reference makes this one its child; PreviousAsParent replaces
            // any other search type.
            if (previousElement != null && previousElement.Type == ReferenceClusterElement.ElementType.Reference && previousElement.FollowedByReference)
            {
                element.SearchRequest.Type = ReferenceSearchRequest.SearchType.PreviousAsParent;
                if (previousSearchRequest != null)
                {
                    element.SearchRequest.PreviousRequestHasSufficientDirections = previousSearchRequest.HasCompleteInstructionSet(null, true, true);
                    // add parents from prior request into this request so that they will also be part of the request
                    if (previousSearchRequest.SearchRequestSequence.Count > 0) // probably don't need to do this check here
                    {
                        // Copies the parent chain: for abutting requests r1 r2 r3, r2 holds [r1]
                        // and r3 then holds [r1, r2].
                        element.SearchRequest.SearchRequestSequence.AddRange(previousSearchRequest.SearchRequestSequence);
                    }
                    element.SearchRequest.SearchRequestSequence.Add(previousSearchRequest);
                }
            }
            else if (lastFullContextReference != null)
            {
                // When any of the three format comparisons with the last keyword reference
                // succeeds, the reference simply inherits that keyword.
                if (lastFullContextReference.HasSameFormat(element.Reference, false, true) ||
                    lastFullContextReference.HasSameBaseFormat(element.Reference, false, true) ||
                    lastFullContextReference.HasSamePrimitiveFormat(element.Reference, false, true))
                {
                    element.SearchRequest.SetKeywordForSearch(lastFullContextReference.Keyword);
                }
                else
                {
                    // Otherwise the references starting at the last keyword reference become a
                    // context path; it may stay empty.
                    References contextPath = new References();
                    // NOTE: There is no need here to get all contiguous references.  As we will always use the initial one for context paths.
                    if (lastFullContextReferenceElementNode != null)
                    {
                        var contiguousReferences = GetContiguousReferences(lastFullContextReferenceElementNode);
                        if (contiguousReferences != null && contiguousReferences.Count > 0)
                        {
                            foreach (Reference reference in contiguousReferences)
                            {
                                // Stops the path at the first contiguous reference whose CompareTo
                                // result has the Format or Number flag set.
                                if ((reference.CompareTo(element.Reference) & (Reference.ComparisonResult.Format | Reference.ComparisonResult.Number)) != 0)
                                {
                                    break;
                                }
                                // Also stops when this reference's number format is inconclusive
                                // but the path reference's format is conclusive and the two share
                                // a common format.
                                if (element.Reference.Number.FormatInconclusive && !reference.Number.FormatInconclusive && reference.HasCommonFormat(element.Reference))
                                {
                                    break;
                                }
                                contextPath.Add(reference);
                            }
                        }
                    }
                    element.SearchRequest.SetContextPathForSearch(contextPath);
                }
            }
        }

        /// <summary>
        /// navigationDirections is passed by ref, so the merged directions and the reset
        /// relationship carry over to later elements in CreateOrUpdateSearchRequests.
        /// </summary>
        protected void ProcessReferenceWithKeyword(LinkedListNode<ReferenceClusterElement> clusterElementNode, ref ReferenceNavigation navigationDirections, HashSet<string> acceptableTargetKeywords, int numberOfReferencesProcessed)
        {
            if (clusterElementNode == null || clusterElementNode.Value == null || clusterElementNode.Value.Reference == null || clusterElementNode.Value.SearchRequest == null)
            {
                return;
            }
            var element = clusterElementNode.Value;
            // Directions come from the distance implied by the reference's own keyword.
            var referenceNavigation = new ReferenceNavigation(ReferenceCompass.GetDistanceFromKeyword(element.Reference.Keyword, true));
            // A null running value is replaced outright; otherwise the new directions are merged
            // into it.
            if (navigationDirections == null)
            {
                navigationDirections = referenceNavigation;
            }
            else
            {
                navigationDirections.UpdateDirections(referenceNavigation);
            }
            element.SearchRequest.SetKeywordForSearch(element.Reference.Keyword);
            // A Child relationship with a node before this one triggers an update of the earlier
            // requests that belong to the run of references starting here.
            if (clusterElementNode.Previous != null && navigationDirections != null && navigationDirections.ReferenceRelationship == ReferenceNavigation.Relationship.Child)
            {
                // NOTE: clusterElementNode.Previous could be a node with punctuation or a soft break, which then requires to go back more than one element.  So testing that required this change.

                // update directions on previous searchRequests in this cluster (e.g. text pattern, Claims 1 and 2 are for the first and second versions respectively and claims 3 and 4 are for the third and fourth versions respectively where claims 1,2,3, and 4 should be vertical paths)
                var contiguousReferences = GetContiguousReferences(clusterElementNode);
                if (contiguousReferences != null && contiguousReferences.Count > 0)
                {
                    // The caller passes this reference's request index, so subtracting 1 points at
                    // the request of the previous reference.
                    SearchRequests.UpdateSearchRequests(element.Reference, contiguousReferences, acceptableTargetKeywords, numberOfReferencesProcessed - 1);
                    // Resetting the relationship to None stops the same child update from running
                    // again for later references.
                    navigationDirections.ReferenceRelationship = ReferenceNavigation.Relationship.None;
                }
            }
        }

        /// <summary>
        /// The flags are set only when the keyword element lies directly between two reference
        /// elements and its full text is a range keyword. While requests are being created, the
        /// next reference's request does not exist yet, so IsRangeEnd is set again when that
        /// reference is processed.
        /// </summary>
        private void CheckForRangeClusterElement(LinkedListNode<ReferenceClusterElement> referenceClusterNode)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function is called after a non-reference element has been added to a cluster and looks back to see if it is a range keyword.

            if (referenceClusterNode != null && referenceClusterNode.Previous != null && referenceClusterNode.Previous.Value != null &&
                referenceClusterNode.Previous.Value.Type == ReferenceClusterElement.ElementType.Reference && 
                referenceClusterNode.Next != null && referenceClusterNode.Next.Value != null &&
                referenceClusterNode.Next.Value.Type == ReferenceClusterElement.ElementType.Reference)
            {
                if (referenceClusterNode.Value != null && Shared.ReferenceRangeKeywords.Contains(referenceClusterNode.Value.TokensAsText))
                {
                    referenceClusterNode.Value.RangeIndicator = true;
                    referenceClusterNode.Previous.Value.RangeStart = true;
                    if (referenceClusterNode.Previous.Value.SearchRequest != null)
                    {
                        referenceClusterNode.Previous.Value.SearchRequest.IsRangeStart = true;
                    }
                    referenceClusterNode.Next.Value.RangeEnd = true;
                    if (referenceClusterNode.Next.Value.SearchRequest != null)
                    {
                        referenceClusterNode.Next.Value.SearchRequest.IsRangeEnd = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the RangeIndicator flag that CheckForRangeClusterElement put on the previous
        /// keyword element.
        /// </summary>
        private bool IsPrecededByRangeIndicator(LinkedListNode<ReferenceClusterElement> referenceClusterNode)
        {
            if (referenceClusterNode != null && referenceClusterNode.Previous != null && referenceClusterNode.Previous.Value != null &&
                referenceClusterNode.Previous.Value.RangeIndicator)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks every element once. Keyword elements update the running directions and mark
        /// ranges; reference elements get a request, which in update mode is the existing request
        /// at the same position.
        /// </summary>
        protected ReferenceSearchRequests CreateOrUpdateSearchRequests(HashSet<string> acceptableTargetKeywords, bool updateInsteadOfCreate = false)
        {
            // :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
            // DESCRIPTION: This function creates reference search requests from a reference list.
            // NOTE: The search requests are gathered and used for horizontal table look up.

            LinkedListNode<ReferenceClusterElement> lastFullContextReferenceElementNode = null;
            // The last reference that had a keyword, used as context for later references without
            // one.
            Reference lastFullContextReference = null;
            // Counts reference elements only, so it is the position of the next request in
            // SearchRequests.
            int searchRequestIndex = 0;
            // One directions object is shared across the whole walk; keyword elements and keyword
            // references merge their directions into it.
            ReferenceNavigation navigationDirections = new ReferenceNavigation();
            // Counts all elements, keywords included, and is stored as each request's
            // ElementIndex.
            int elementIndex = 0;
            for (var elementNode = First; elementNode != null; elementIndex++, elementNode = elementNode.Next)
            {
                var element = elementNode.Value;
                // For the first reference the index passed is -1.
                var previousSearchRequest = SearchRequests.GetSearchRequestAt(searchRequestIndex - 1);
                switch (element.Type)
                {
                    case ReferenceClusterElement.ElementType.Keyword:
                        // The element's tokens are turned into directions, which are merged into
                        // the running value.
                        ReferenceNavigation tempNavigation = ReferenceCompass.GetDirections(element.Tokens, false);
                        if (navigationDirections == null)
                        {
                            navigationDirections = tempNavigation;
                        }
                        else
                        {
                            navigationDirections.UpdateDirections(tempNavigation);
                        }
                        if (!navigationDirections.HasNoDirections())
                        {
                            // Directions from this keyword are pushed to requests already created,
                            // using the number of requests so far.
                            SearchRequests.UpdateSearchRequests(navigationDirections, elementIndex, acceptableTargetKeywords, searchRequestIndex);
                        }
                        // Marks a range when the keyword element lies between two references.
                        CheckForRangeClusterElement(elementNode);
                        break;
                    case ReferenceClusterElement.ElementType.Reference:
                        // create the search request
                        var baseReference = element.Reference;
                        // In create mode a new request replaces whatever the element held, so
                        // earlier range and sequence flags on it are discarded.
                        if (!updateInsteadOfCreate)
                        {
                            element.SearchRequest = new ReferenceSearchRequest(baseReference);
                        }
                        else
                        {
                            // Update mode pairs requests with reference elements by position, so
                            // the elements must be the same as when the requests were created;
                            // ResetDirections clears old directions before they are recomputed.
                            element.SearchRequest = SearchRequests[searchRequestIndex];
                            element.SearchRequest.ResetDirections();
                        }
                        // Sequence flags come from the adjacency flags set by Load.
                        SetElementSearchRequestSequence(element);
                        element.SearchRequest.ElementIndex = elementIndex;
                        // determine additional search request values
                        if (!baseReference.HasKeyword())
                        {
                            // References without a keyword depend on the context gathered from
                            // earlier elements and on the previous request.
                            ProcessReferenceWithoutKeyword(elementNode, lastFullContextReference, lastFullContextReferenceElementNode, navigationDirections, previousSearchRequest);
                        }
                        else
                        {
                            // This reference becomes the context for any later references that
                            // lack a keyword.
                            lastFullContextReference = element.Reference;
                            lastFullContextReferenceElementNode = elementNode;
                            // The directions may be changed through ref and stay changed for the
                            // rest of the walk.
                            ProcessReferenceWithKeyword(elementNode, ref navigationDirections, acceptableTargetKeywords, searchRequestIndex);
                        }
                        // add the search request
                        if (!updateInsteadOfCreate)
                        {
                            // Requests are added only in create mode; in update mode the same
                            // request objects stay in the collection.
                            SearchRequests.Add(element.SearchRequest);
                        }
                        // check for previous range keyword along with this reference                        
                        if (IsPrecededByRangeIndicator(elementNode))
                        {
                            // Sets the range end here because, during creation, the request for
                            // this reference did not yet exist when its range keyword was
                            // processed.
                            elementNode.Value.RangeEnd = true;
                            if (elementNode.Value.SearchRequest != null)
                            {
                                elementNode.Value.SearchRequest.IsRangeEnd = true;
                            }
                        }
                        // increment because we have created a new search request
                        searchRequestIndex++;
                        // The request index grows only for reference elements, keeping it aligned
                        // with SearchRequests.
                        break;
                    default:
                        break;
                }
            }
            // Directions left over from keyword elements after the last reference are applied once
            // more, passing Int32.MaxValue instead of a request index.
            if (!navigationDirections.HasNoDirections())
            {
                SearchRequests.UpdateSearchRequests(navigationDirections, elementIndex, acceptableTargetKeywords, Int32.MaxValue);
            }
            return SearchRequests;
        }

        /// <summary>
        /// Rebuilds directions on the existing requests in place; the cluster's elements must not
        /// have changed since the requests were created.
        /// </summary>
        public void UpdateSearchRequests(HashSet<string> acceptableTargetKeywords)
        {
            CreateOrUpdateSearchRequests(acceptableTargetKeywords, true);
        }

        /// <summary>
        /// A null or empty comparison text always gives false, even when Description is empty.
        /// </summary>
        public bool ClusterDescriptionIs(string textToCompareTo, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (!String.IsNullOrEmpty(textToCompareTo) && String.Compare(Description, textToCompareTo, stringComparisonForKeyword) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
