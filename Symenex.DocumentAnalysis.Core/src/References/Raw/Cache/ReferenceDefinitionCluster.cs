using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using ReferenceCategories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    ///   This cluster is for documents that are explicitly defined. An explicitly defined document is where 
    ///   the court, parties, or the Contract calls the document by a definition. For example:
    ///   
    ///   "The Agreement", which we then be considered;
    ///   "Agreement and Service Document", which we then be considered.
    ///   
    ///   Sample sentences might be like the following;
    /// 
    ///   1) Each party understands and acknowledges that this document, the Agreement and Acknowledgement, or any of its
    ///   reference documents have not had any undue influence on any other party, and that every party has had an
    ///   opportunity to understand the Agreement and Acknowledgment.
    ///   
    ///   2) Each party acknowledges that the Agreement and Acknowledgment, or any reference documents were not 
    ///   made under undue influence. The Amendment makes no statement either tacit or implied in relation to the 
    ///    negotiations involved in this Agreement and Acknowledgment, or documents reference therein are enforceable
    ///    under common law.
    /// </summary>
    /// <remarks>
    ///   Part of definition for these types is clear and explicit since it is defined in the documents. So little 
    ///   territory has to be covered to obtain this match. Although the first sentence is fairly cleat, the second 
    ///   sentence is not clear. Sometimes these clusters may have accompanying references... i.e. cluster #8:
    ///   'to the extent explicitly provided in documents'. That would be a secondary reference and would need to be dealt
    ///   with.
    /// </remarks>
    [System.Diagnostics.DebuggerDisplay("{Description}")]
    public class ReferenceDefinitionCluster : ReferenceCluster
    {
        #region Constants

        /// <summary>
        /// Reference categories that should be included in a reference clause.
        /// </summary>
        public static readonly HashSet<string> ReferenceClauseCategories = new HashSet<string>{
            ReferenceCategories.ReferenceDefinition, 
            ReferenceCategories.ReferenceClauseDelimiter, 
            ReferenceCategories.ReferenceClause};

        #endregion // Constants

        #region Constructor

        #region Constructor(List<ISequentialToken> tokens, TokenToReferenceMap tokenToReferenceMap)

        /// <summary>
        /// Constructor for processing list of ISequentialTokens tokens.
        /// </summary>
        public ReferenceDefinitionCluster(IList<ISequentialToken> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            Tokens.AddRange(TokenResult.GetMatchingTypes<ISequentialTokenPlus, ISequentialToken>(tokens));
            Load(tokenToReferenceMap);
        }

        #endregion // Constructor(List<ISequentialToken> tokens, TokenToReferenceMap tokenToReferenceMap)

        #region Constructor(List<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)

        /// <summary>
        /// Constructor for processing list of IsequentialTokenPlus tokens.
        /// </summary>
        public ReferenceDefinitionCluster(IList<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            if (tokens != null)
            {
                Tokens.AddRange(tokens);
            }

            Load(tokenToReferenceMap);
        }

        #endregion // Constructor(List<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)

        #region Constructor(Reference reference)

        /// <summary>
        /// Constructor for a cluster holding a single reference.
        /// </summary>
        public ReferenceDefinitionCluster(Reference reference)
        {
            if (reference != null)
            {
                ReferenceClusterElement element = new ReferenceClusterElement(reference);
                this.Add(element);
            }
        }

        #endregion // Constructor(Reference reference)

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Method used to test if the reference object should be
        /// added to the list.
        /// </summary>
        /// <param name="reference"></param>
        /// <returns>True if the reference object is not null and is not a reference clause.</returns>
        protected override bool IsValidReference(Reference reference)
        {
            // The null-conditional makes a null reference compare as null, not false, so null
            // references are rejected along with reference clauses.
            if (reference?.HasCategory(ReferenceCategories.ReferenceClause) == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Give a chance for each derived cluster to process the reference object in "cluster" specific manner.
        /// </summary>
        /// <param name="reference">Reference object to be processed.</param>
        /// <returns>True if done processing reference object in "cluster" specific manner.</returns>
        protected override bool ProcessClusterReference(Reference reference)
        {
            if (reference != null)
            {
                if (reference.Cluster == null)
                {
                    // An existing cluster assignment is never overwritten; the first cluster to
                    // process a reference keeps it, yet this still reports the reference as
                    // handled.
                    reference.Cluster = this;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first reference in the cluster being a non-sequenced reference. Basically, the 
        /// first reference in the cluster that has not linked another reference. A sequenced reference
        /// is one that can been identified a group of references has been found. This is sequence<br/>
        /// "The document is the Agreement and Acknowledgement, hereafter called the Agreement.." In this
        /// case the first reference found, "The Agreement and Acknowledgement", is the first nonsequence 
        /// reference because the term "hereafter called the Agreement" is considered a reference and is 
        /// part of the sequence of reference"If the Agreement is not properly executed." The example sentence
        /// has 2 non-sequence reference; "The Agreement and Acknowledgement" and "the Agreement is not properly
        /// executed".
        /// </summary>
        /// <returns>The first reference in the cluster being a non-sequenced reference.</returns>
        public Reference GetFirstNonSequencedReference()
        {
            // The element walk is gated on Tokens, so a cluster built from a single Reference with
            // no tokens returns null here even when it holds elements.
            if (Tokens != null && Tokens.Count > 0)
            {
                foreach (ReferenceClusterElement element in this)
                {
                    if (element != null)
                    {
                        ReferenceClusterElement.ElementType type = element.Type;
                        if (type == ReferenceClusterElement.ElementType.Reference)
                        {
                            // Term definitions and references followed by a sequenced reference
                            // are skipped; with "the Agreement and Acknowledgement, hereafter
                            // called the Agreement", the first qualifying element is returned.
                            if (element.Reference.Type != Reference.ReferenceType.TermDefinition
                                && element.FollowedByReference == false)
                            {
                                return element.Reference;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a list of ISequentialTokenPlus tokens that result in the cluster being described as
        /// some reference.
        /// </summary>
        /// <param name="includeClause">True to include the reference clause in the list of tokens.</param>
        /// <returns>A list of ISequentialTokenPlus tokens that result in the cluster being described as
        /// some reference.</returns>
        public List<ISequentialTokenPlus> GetReferenceTokens(bool includeClause)
        {
            // Returns null, not an empty list, when the cluster has no tokens, so callers must
            // tell "no tokens" apart from "no matching tokens".
            List<ISequentialTokenPlus> tokens = null;
            if (Tokens != null && Tokens.Count > 0)
            {
                tokens = new List<ISequentialTokenPlus>();

                foreach (ReferenceClusterElement element in this)
                {
                    if (element != null)
                    {
                        ReferenceClusterElement.ElementType type = element.Type;
                        // Keyword elements add only tokens in the definition, delimiter or clause
                        // categories, and only when includeClause is true; in either case they
                        // never fall through to the reference branch.
                        if (type == ReferenceClusterElement.ElementType.Keyword)
                        {
                            if (includeClause == true)
                            {
                                foreach (ISequentialTokenPlus token in element.Tokens)
                                {
                                    if (token != null && token.HasCategory(ReferenceClauseCategories))
                                    {
                                        tokens.Add(token);
                                    }
                                }
                            }

                            continue;
                        }

                        if (type == ReferenceClusterElement.ElementType.Reference)
                        {
                            if (element.Reference.Type != Reference.ReferenceType.TermDefinition)
                            {
                                // Check to see if the reference is sequenced with a reference. If it is sequence we want to include the
                                // tokens of the entire element. For example, "the agreement, hereafter known as the agreement.". In the example the
                                // reference would be "the agreement" with the tokens "the agreement" and the sequenced reference would be "hereafter known 
                                // as the agreement" with the tokens "hereafter known as the agreement".  The reference "the agreement" should be excluded 
                                // because it is the term definition and the term "hereafter known as the agreement" should also be exclude 
                                // because it is a sequenced late definition which explains that the "agreement" refers back to the earlier reference.
                                // If it is not sequenced then use only the reference tokens that have been cleaned of stylized tokens. Meaning the tokens
                                // most important to the reference definition.
                                if (element.FollowedByReference == true)
                                {
                                    // Sequenced references contribute all their tokens, while
                                    // standalone references contribute only the refined tokens
                                    // with stylized ones removed.
                                    tokens.AddRange(element.Reference.Tokens);
                                }
                                else
                                {
                                    tokens.AddRange(element.Reference.TokensRefined);
                                }
                            }
                        }
                    }
                }
            }

            return tokens;
        }

        /// <summary>
        /// Method used to determine if the cluster will return true for HasReference and pass some other
        /// criteria. The criteria must be written as a delegate method following the RequirementsMet
        /// method sigature. Once the criteria is passed a reference is found for the query.
        /// </summary>
        /// <param name="requirementsMet">Criteria for determining if reference can be used.</param>
        /// <returns>True if the reference meets the criteria.</returns>
        public bool HasReferenceWithCriteria(Reference.RequirementsMet requirementsMet)
        {
            // A null criteria delegate or an empty token list gives false without looking at any
            // element.
            if (requirementsMet != null && 
                Tokens != null && 
                Tokens.Count > 0)
            {
                foreach (ReferenceClusterElement element in this)
                {
                    if (element != null)
                    {
                        ReferenceClusterElement.ElementType type = element.Type;
                        if (type == ReferenceClusterElement.ElementType.Reference)
                        {
                            if (requirementsMet(element.Reference) == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }


        #endregion // Methods
    }
}
