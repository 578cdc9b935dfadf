/*
 * Collects abbreviations and abbreviation definitions found in a document into collections
 * supplied by the caller, and reports each addition as a TokenResult. AbbreviationAggregator keeps
 * a plain set of abbreviations. AbbreviationDefinitionAggregator keeps two maps, one from
 * abbreviation to definition and one from description to definition, and its subclasses choose
 * which definition type is created and which categories tag the tokens. A second sighting of an
 * abbreviation is reported rather than stored, and it is marked as a duplicate or as inconsistent
 * depending on a case-insensitive comparison of the description text. The master list variant
 * settles conflicts instead: it replaces plural-equivalent inline definitions, or it files
 * colliding definitions under variant abbreviations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
        // Aggregates abbreviations
    abstract internal class AbbreviationAggregator : IAbbreviationAggregator
    {
        /// <summary>
        /// A null destination falls back to a private HashSet, so abbreviations added then can only
        /// be queried through this instance; passing a shared collection lets callers read them
        /// directly.
        /// </summary>
        internal AbbreviationAggregator(
            ICollection<IAbbreviation> destinationAbbreviations)
        {
            Abbreviations = destinationAbbreviations ?? 
                new HashSet<IAbbreviation>();
        }

        protected ICollection<IAbbreviation> Abbreviations
        {
            get;
        }

        virtual protected IEnumerable<string>
            AbbreviationFoundAppliedCategory
        { get; } = new string[] { "Abbreviation" };

        /// <summary>
        /// Builds a plain Abbreviation carrying the given category; subclasses can override this to
        /// produce another abbreviation type.
        /// </summary>
        virtual protected IAbbreviation CreateAbbreviation(
            IEnumerable<IToken> abbreviationTokens, 
            string categoryToApply = "Abbreviation")
        {
            return
                new Abbreviation(
                   abbreviationTokens,
                   categoryToApply);
        }

        /// <summary>
        /// The abbreviation is built before the token check, so the out value is set even when the
        /// method returns null for null or empty tokens. For a non-empty token list the result
        /// echoes those tokens with Info severity; the message is empty on first addition and reads
        /// "Previously found." when Contains already matches, in which case the collection is left
        /// unchanged.
        /// </summary>
        public virtual ITokenResult TryAddAbbreviation(
            IEnumerable<IToken> abbreviationTokens,
            out IAbbreviation abbreviation)
        {
            abbreviation =
                CreateAbbreviation(
                    abbreviationTokens,
                    "Abbreviation");

            if (abbreviationTokens != null &&
                abbreviationTokens.Count() > 0  &&
                Abbreviations != null)
            {
                string matchType = String.Empty;
                var resultTokens =
                    new List<IToken>(abbreviationTokens);
                string message = String.Empty;
                TokenResultSeverity severity =
                    TokenResultSeverity.Info;

                if (Abbreviations.Contains(
                        abbreviation))
                {
                    message = "Previously found.";
                }
                else
                {
                    Abbreviations.Add(abbreviation);
                }

                return
                    new TokenResult(
                        resultTokens,
                        matchType,
                        null,
                        message,
                        severity);
            }

            return null;
        }

        /// <summary>
        /// Returns false for a null argument instead of passing it to Contains.
        /// </summary>
        public bool AbbreviationExists(
            IAbbreviation abbreviation)
        {
            return
                ((abbreviation != null) &&
                Abbreviations.Contains(abbreviation));
        }
    }

    /// <summary>
    /// Same storage behaviour as its base, kept over its own collection of unknown abbreviations;
    /// it declares UnknownAbbreviation as its found-category value.
    /// </summary>
    internal class UnknownAbbreviationAggregator
        : AbbreviationAggregator
    {
        override protected IEnumerable<string>
            AbbreviationFoundAppliedCategory
        { get; } = new string[] { "UnknownAbbreviation" };

        internal UnknownAbbreviationAggregator(
            ICollection<IAbbreviation> unknownAbbreviations)
            : base(unknownAbbreviations)
        {
        }
    }

    // Aggregator that is specialized with one or more 
    // kinds of abbreviation definition.
    // Memory efficiency is achieved in a method that
    // does not put all definitions in memory.
    abstract internal 
        class AbbreviationDefinitionAggregator
            : IAbbreviationDefinitionAggregator
    {
        /// <summary>
        /// Null maps are replaced with fresh dictionaries. When several aggregators are built over
        /// the same two dictionaries, each sees the definitions the others added, which is how a
        /// lookup here can return a definition of another aggregator's type.
        /// </summary>
        internal AbbreviationDefinitionAggregator(
            IDictionary<IAbbreviation, IAbbreviationDefinition>
                destinationAbbreviationDefinitionMap,
            IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
                destinationDescriptionDefinitionMap)
        {
            AbbreviationDefinitionMap =
                destinationAbbreviationDefinitionMap ??
                    new Dictionary<IAbbreviation, IAbbreviationDefinition>();
            DescriptionDefinitionMap =
               destinationDescriptionDefinitionMap ??
                    new Dictionary<IAbbreviationDescription, IAbbreviationDefinition>();
        }

        protected IDictionary<IAbbreviation, IAbbreviationDefinition>
            AbbreviationDefinitionMap
        {
            get;
        }

        protected IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
            DescriptionDefinitionMap
        {
            get;
        }

        /// <summary>
        /// Categories written onto a new definition's tokens when an abbreviation is first defined;
        /// each subclass supplies its own list.
        /// </summary>
        abstract protected IEnumerable<string>
            DefinitionFoundAppliedCategory
        { get; }

            /// <summary>
            /// Categories added to the reported tokens when a repeat definition has the same
            /// description text as the stored one.
            /// </summary>
            virtual protected IEnumerable<string>
                DuplicateDefinitionAppliedCategory
            { get; } = new List<string>
            {
                "AbbreviationDefinition"
            };

            /// <summary>
            /// Categories added to the reported tokens when a repeat definition's description text
            /// differs from the stored one, or the stored one has no description; the master list
            /// subclass replaces this list.
            /// </summary>
            virtual protected IEnumerable<string>
                InconsistentDefinitionAppliedCategory
            { get; } = new List<string>
            {
                "AbbreviationDefinition"
            };

        /// <summary>
        /// Factory hook that fixes the concrete definition type each subclass stores.
        /// </summary>
        abstract protected IAbbreviationDefinition CreateAbbreviationDefinition(
            IAbbreviation abbreviation,
            IAbbreviationDescription description);

        virtual protected IAbbreviation CreateAbbreviation(
            IEnumerable<IToken> abbreviationTokens,
            string categoryToApply = "Abbreviation")
        {
            return
                new Abbreviation(
                   abbreviationTokens,
                   categoryToApply);
        }

        /// <summary>
        /// Descriptions default to the InlineAbbreviationDescription category; callers pass null
        /// when the description is built only for comparison.
        /// </summary>
        virtual protected IAbbreviationDescription CreateAbbreviationDescription(
            IEnumerable<IToken> descriptionTokens,
            string categoryToApply = "InlineAbbreviationDescription")
        {
            return
                new AbbreviationDescription(
                   descriptionTokens,
                   categoryToApply);
        }

        /// <summary>
        /// Returns null, with a null definition, when the abbreviation tokens are null or empty.
        /// Otherwise the first definition of an abbreviation is created, tagged and stored, and
        /// later calls return the stored definition unchanged while the result flags the repeat as
        /// a Warning. Example: if the two descriptions render through ToString as "Work Plan" and
        /// then "work plan", the second call reports "Previously defined."; with "Work Schedule" as
        /// the second, it reports the inconsistent message.
        /// </summary>
        public virtual ITokenResult TryAddAbbreviationDefinition(
            IReadOnlyCollection<IToken> abbreviationTokens,
            IReadOnlyCollection<IToken> descriptionTokens,
            out IAbbreviationDefinition definition)
        {
            if (abbreviationTokens != null &&
                abbreviationTokens.Count > 0 &&
                AbbreviationDefinitionMap != null)
            {
                IAbbreviation abbreviation = CreateAbbreviation(
                    abbreviationTokens,
                    "Abbreviation");

                IAbbreviationDefinition foundDefinition;

                // Only an abbreviation missing from the map gets a new definition; an existing
                // entry is never overwritten by this method.
                if (!AbbreviationDefinitionMap.TryGetValue(
                        abbreviation,
                        out foundDefinition))
                {
                    IAbbreviationDescription description =
                            CreateAbbreviationDescription(
                                descriptionTokens,
                                "InlineAbbreviationDescription");

                    definition =
                        CreateAbbreviationDefinition(
                            abbreviation,
                            description);

                    // Categories go onto the tokens exposed by the new definition, not onto the
                    // result tokens, so they mark the first occurrence.
                    foreach (string category in
                        DefinitionFoundAppliedCategory)
                    {
                        Token.AddCategory(
                            definition.Tokens,
                            category);
                    }

                    AbbreviationDefinitionMap[
                        abbreviation] =
                        definition;

                    // A description with no tokens is not indexed, so an abbreviation defined
                    // without description text can only be reached through the abbreviation map.
                    if (description.Tokens.GetEnumerator().MoveNext())
                    {
                        DescriptionDefinitionMap[
                            description] =
                            definition;
                    }
                }
                else
                {
                    definition = foundDefinition;
                }

                // A null definition, as when the factory or the stored map entry yields null,
                // skips to the null return.
                if (definition != null)
                {
                    string matchType = String.Empty;
                    var resultTokens =
                        new List<IToken>(
                            abbreviationTokens);
                    string message = String.Empty;
                    TokenResultSeverity severity =
                        TokenResultSeverity.Info;

                    // The result covers the abbreviation tokens followed by any description
                    // tokens.
                    if (descriptionTokens != null)
                    {
                        resultTokens.AddRange(descriptionTokens);
                    }

                    if (foundDefinition != null)
                    {
                        // This description object serves only the text comparison below and is
                        // never stored, which is why null is passed as its category.
                        IAbbreviationDescription description =
                            CreateAbbreviationDescription(
                                descriptionTokens,
                                null);

                        IEnumerable<string> categoriesToApply;

                        if (foundDefinition.Description != null &&
                            String.Equals(
                                description.ToString(),
                                foundDefinition.Description.ToString(),
                                StringComparison.OrdinalIgnoreCase))
                        {
                            message = "Previously defined.";
                            categoriesToApply =
                                DuplicateDefinitionAppliedCategory;
                        }
                        else
                        {
                            message = "Previously defined and inconsistent compared to the first definition.";
                            categoriesToApply =
                                InconsistentDefinitionAppliedCategory;
                        }

                        // Repeat categories are applied to the tokens of this occurrence, while
                        // the stored definition keeps the categories from its first occurrence.
                        foreach (string category in
                            categoriesToApply)
                        {
                            Token.AddCategory(
                                resultTokens,
                                category);
                        }

                        // Any repeat, consistent or not, is reported as a Warning; a first
                        // definition stays at Info.
                        severity =
                            TokenResultSeverity.Warning;
                    }

                    return
                        new TokenResult(
                            resultTokens,
                            matchType,
                            null,
                            message,
                            severity);
                }
            }

            // Reached for null or empty abbreviation tokens, a null map, or a null definition.
            definition = null;
            return null;
        }

        /// <summary>
        /// A null abbreviation reports false without querying the map.
        /// </summary>
        public bool AbbreviationDefinitionExists(
            IAbbreviation abbreviation)
        {
            return
                abbreviation != null &&
                AbbreviationDefinitionMap.ContainsKey(
                    abbreviation);
        }
    }

    /// <summary>
    /// Stores LoaAbbreviationDefinition objects and tags their tokens with both the general and the
    /// Loa-specific definition categories.
    /// </summary>
    internal class LoaAbbreviationDefinitionAggregator        
        : AbbreviationDefinitionAggregator
    {
        internal LoaAbbreviationDefinitionAggregator(
            IDictionary<IAbbreviation, IAbbreviationDefinition>
                destinationAbbreviationDefinitionMap,
            IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
                destinationDescriptionDefinitionMap)
                : base(destinationAbbreviationDefinitionMap,
                    destinationDescriptionDefinitionMap)
        {
        }

        override protected IEnumerable<string>
            DefinitionFoundAppliedCategory
        { get; } = new List<string>
           {
               "AbbreviationDefinition",
               "LoaAbbreviationDefinition"
           };

        override protected IAbbreviationDefinition CreateAbbreviationDefinition(
            IAbbreviation abbreviation,
            IAbbreviationDescription description)
        {
            return
                new LoaAbbreviationDefinition(
                    abbreviation,
                    description);
        }
    }

    /// <summary>
    /// Stores InlineAbbreviationDefinition objects and tags their tokens with both the general and
    /// the inline-specific definition categories.
    /// </summary>
    internal class InlineAbbreviationDefinitionAggregator
        : AbbreviationDefinitionAggregator
    {
        internal InlineAbbreviationDefinitionAggregator(
            IDictionary<IAbbreviation, IAbbreviationDefinition>
                destinationAbbreviationDefinitionMap,
            IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
                destinationDescriptionDefinitionMap)
                : base(destinationAbbreviationDefinitionMap,
                    destinationDescriptionDefinitionMap)
        {
        }

        override protected IEnumerable<string>
            DefinitionFoundAppliedCategory
        { get; } = new List<string>
           {
               "AbbreviationDefinition",
               "InlineAbbreviationDefinition"
           };

        override protected IAbbreviationDefinition CreateAbbreviationDefinition(
            IAbbreviation abbreviation,
            IAbbreviationDescription description)
        {
            return
                new InlineAbbreviationDefinition(
                    abbreviation,
                    description);
        }
    }

    /// <summary>
    /// Unlike the base, a repeat that disagrees with the stored definition is also stored, under a
    /// variant abbreviation, and a plural-equivalent inline definition is replaced by the master
    /// list one.
    /// </summary>
    internal class MasterListAbbreviationDefinitionAggregator
        : AbbreviationDefinitionAggregator
    {
        /// <summary>
        /// Abbreviations first defined through this aggregator; an entry is added only when the
        /// abbreviation was absent from the shared map.
        /// </summary>
        protected ICollection<IAbbreviation> LoadedAbbreviations;
        /// <summary>
        /// One factory per aggregator, shared by every call, supplies the variant abbreviations
        /// under which colliding definitions are filed.
        /// </summary>
        protected VariantAbbreviationFactory _factory;

        internal MasterListAbbreviationDefinitionAggregator(
            IDictionary<IAbbreviation, IAbbreviationDefinition>
                destinationAbbreviationDefinitionMap,
            IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
                destinationDescriptionDefinitionMap)
                : base(destinationAbbreviationDefinitionMap,
                    destinationDescriptionDefinitionMap)
        {
            LoadedAbbreviations = new HashSet<IAbbreviation>();
            _factory = new VariantAbbreviationFactory();
        }

        override protected IEnumerable<string>
            DefinitionFoundAppliedCategory
        { get; } = new List<string>
           {
               "AbbreviationDefinition",
               "MasterListAbbreviationDefinition"
           };

        /// <summary>
        /// New master list definitions get Variable instance form and InstanceCountDependent Loa
        /// inclusion; the collision branch copies the stored definition's values instead for the
        /// older entry.
        /// </summary>
        override protected IAbbreviationDefinition CreateAbbreviationDefinition(
            IAbbreviation abbreviation,
            IAbbreviationDescription description)
        {
            return
                new MasterListAbbreviationDefinition(
                    abbreviation,
                    description,
                    Abbreviations.QualityCheck.AbbreviationInstanceForm.Variable,
                    Abbreviations.QualityCheck.AbbreviationLoaInclusion.InstanceCountDependent);
        }

        /// <summary>
        /// Replaces the inconsistent-definition categories with MasterListCollision alone.
        /// </summary>
        override protected IEnumerable<string>
            InconsistentDefinitionAppliedCategory
        { get; } = new List<string>
           {
               "MasterListCollision"
           };

        /// <summary>
        /// Unlike the base, a new definition is built on every call, even for a repeat, because the
        /// plural and collision branches may store it. Returns null with a null definition for null
        /// or empty tokens; otherwise the out value is the stored definition for an exact repeat
        /// and the new or wrapped definition in every other case.
        /// </summary>
        public override ITokenResult TryAddAbbreviationDefinition(
            IReadOnlyCollection<IToken> abbreviationTokens,
            IReadOnlyCollection<IToken> descriptionTokens,
            out IAbbreviationDefinition definition)
        {
            if (abbreviationTokens != null &&
                abbreviationTokens.Count > 0 &&
                AbbreviationDefinitionMap != null)
            {
                string matchType = String.Empty;
                var resultTokens =
                    new List<IToken>(
                        abbreviationTokens);
                string message = String.Empty;
                TokenResultSeverity severity =
                    TokenResultSeverity.Info;

                IAbbreviation abbreviation = CreateAbbreviation(
                    abbreviationTokens,
                    "Abbreviation");

                IAbbreviationDescription description =
                    CreateAbbreviationDescription(
                        descriptionTokens,
                        "InlineAbbreviationDescription");

                definition =
                    CreateAbbreviationDefinition(
                        abbreviation,
                        description);

                IAbbreviationDefinition foundDefinition;

                // When the abbreviation is absent, the new definition is stored and indexed as in
                // the base, and foundDefinition stays null, so the repeat handling below is
                // skipped.
                if (!AbbreviationDefinitionMap.TryGetValue(
                        abbreviation,
                        out foundDefinition))
                {
                    foreach (string category in
                        DefinitionFoundAppliedCategory)
                    {
                        Token.AddCategory(
                            definition.Tokens,
                            category);
                    }

                    AbbreviationDefinitionMap[
                        abbreviation] =
                        definition;

                    LoadedAbbreviations.Add(abbreviation);

                    if (description.Tokens.GetEnumerator().MoveNext())
                    {
                        DescriptionDefinitionMap[
                            description] =
                            definition;
                    }
                }

                if (descriptionTokens != null)
                {
                    resultTokens.AddRange(descriptionTokens);
                }

                // A repeat has three outcomes: same description text, a plural-equivalent inline
                // definition, or a collision.
                if (foundDefinition != null)
                {
                    IEnumerable<string> categoriesToApply =
                            new List<string>();

                    if (foundDefinition.Description != null &&
                        String.Equals(
                            description.ToString(),
                            foundDefinition.Description.ToString(),
                            StringComparison.OrdinalIgnoreCase))
                    {
                        message = "Previously defined.";
                        categoriesToApply =
                            DuplicateDefinitionAppliedCategory;
                        // An exact repeat hands back the stored definition and leaves both maps
                        // unchanged.
                        definition = foundDefinition;
                    }
                    else if (
                        foundDefinition is InlineAbbreviationDefinition &&
                        IsPluralDefinition(definition, foundDefinition))
                    {
                        // Example: a stored inline definition "(SOP)" for "Standard Operating
                        // Procedure" and a master list entry "SOPs" for "Standard Operating
                        // Procedures" pass IsPluralDefinition when Singularize reduces each token
                        // pair to the same text, and the master list definition then takes the
                        // inline one's place.
                        message = "Previously defined.";
                        categoriesToApply =
                            DuplicateDefinitionAppliedCategory;

                        // The old keys are removed first so that the former description does not
                        // stay mapped to the replaced inline definition.
                        AbbreviationDefinitionMap.Remove(foundDefinition.Abbreviation);
                        DescriptionDefinitionMap.Remove(foundDefinition.Description);
                        AbbreviationDefinitionMap[abbreviation] = definition;
                        DescriptionDefinitionMap[description] = definition;
                        
                    }
                    else
                    {
                        // Collision case: the description text differs and no plural match
                        // applies. The original abbreviation key keeps the stored definition
                        // unless that definition also came from the master list.
                        message = "Previously defined and inconsistent compared to the first definition.";
                        categoriesToApply =
                            InconsistentDefinitionAppliedCategory;

                        // Add this problematic definition under a variant of the abbreviation and associated description.
                        IAbbreviation variantAbbreviation = _factory.GetNextAbbreviationVariant(abbreviation);
                        // Built through this class's factory, so the variant entry starts with
                        // master list defaults before it is wrapped.
                        var variantDefinition = CreateAbbreviationDefinition(variantAbbreviation, description);
                        definition = new CollidingAbbreviationDefinition(variantDefinition);
                        AbbreviationDefinitionMap[variantAbbreviation] = definition;
                        // The new description now resolves to the colliding wrapper rather than to
                        // any earlier definition.
                        DescriptionDefinitionMap[description] = definition;

                        // Verify existing definition was MasterList sourced.
                        // If so, create a similar collision definition under a variant abbreviation so existing,
                        // previously loaded definition is resolvable..
                        if (foundDefinition is MasterListAbbreviationDefinition)
                        {
                            IAbbreviation variantAbbreviation2 = _factory.GetNextAbbreviationVariant(abbreviation);

                            // Because Masterlist could contain multiple possible abbreviations over lap, they need to keep their
                            // instance form and LOA inclusion settings.  These will be manipulated in the MasterList Quality Check.
                            var variantDefinition2 = new CollidingAbbreviationDefinition(
                                CreateAbbreviationDefinition(variantAbbreviation2, foundDefinition.Description))
                            {
                                LoaInclusion = foundDefinition.LoaInclusion,
                                InstanceForm = foundDefinition.InstanceForm
                            };

                            // After this removal neither master list meaning sits under the plain
                            // abbreviation; each one is reachable only through its variant key and
                            // its description.
                            AbbreviationDefinitionMap.Remove(abbreviation);
                            AbbreviationDefinitionMap[variantAbbreviation2] = variantDefinition2;
                            DescriptionDefinitionMap[foundDefinition.Description] = variantDefinition2;
                        }
                    }

                    // Categories go onto the result tokens of this occurrence only; in the
                    // collision branch that is MasterListCollision.
                    foreach (string category in
                        categoriesToApply)
                    {
                        Token.AddCategory(
                            resultTokens,
                            category);
                    }
                }

                // Severity keeps its initial Info value in this override, and the message is empty
                // for a first definition.
                return
                    new TokenResult(
                        resultTokens,
                        matchType,
                        null,
                        message,
                        severity);
            }

            definition = null;
            return null;
        }

        /// <summary>
        /// Handles the singular/plural detection between abbreviation and
        /// description
        /// </summary>
        /// <param name="def1">one abbreviation definition</param>
        /// <param name="def2">the second abbreviation definition</param>
        /// <returns>True if the tokens in description are the same in
        /// singular or plural forms, and the tokens in the abbreviations
        /// are also the same.</returns>
        private bool IsPluralDefinition(IAbbreviationDefinition def1, IAbbreviationDefinition def2)
        {
            // A missing abbreviation or description on either side means no match.
            if (def1?.Abbreviation == null || def1?.Description == null ||
                def2?.Abbreviation == null || def2?.Description == null)
            {
                return false;
            }

            // make sure each found token has the same text.
            var def1DescriptionTokens = def1.Description.Tokens.ToList();
            var def2DescriptionTokens = def2.Description.Tokens.ToList();

            // The descriptions must have the same token count; tokens are then compared pairwise
            // after Singularize, ignoring case.
            if (def1DescriptionTokens.Count != def2DescriptionTokens.Count)
            {
                return false;
            }

            for (var index0 = 0; index0 < def1.Description.Tokens.Count(); index0++)
            {
                var def1Token = def1DescriptionTokens[index0];
                var def2Token = def2DescriptionTokens[index0];
                // Example: "Procedure" against "Procedures" passes when Singularize maps both to
                // "Procedure", while "Plan" against "Policy" fails at once.
                if (!String.Equals(StringPluralization.Singularize(def1Token.Text),
                    StringPluralization.Singularize(def2Token.Text), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            // now check abbreviations
            var def1AbbrevTokens = StripParenTokens(def1.Abbreviation.Tokens).ToList();
            // Parentheses are stripped first, so an inline abbreviation written as "(SOP)"
            // compares against a bare "SOPs" as one token each.
            var def2AbbrevTokens = StripParenTokens(def2.Abbreviation.Tokens).ToList();

            if (def1AbbrevTokens.Count != def2AbbrevTokens.Count)
            {
                return false;
            }

            for (var index1 = 0; index1 < def1AbbrevTokens.Count; index1++)
            {
                var def1Token = def1AbbrevTokens[index1];
                var def2Token = def2AbbrevTokens[index1];
                if (!String.Equals(StringPluralization.Singularize(def1Token.Text),
                    StringPluralization.Singularize(def2Token.Text), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            // Reached only when every description token and every abbreviation token matched in
            // order.
            return true;
        }

        /// <summary>
        /// Helper method for IsPluralDefinition: remove the opening and
        /// trailing parentheses, if any; make sure there are at least
        /// two tokens in the list before doing any processing.  When
        /// there is only one token, it is not parenthesis.
        /// </summary>
        /// <param name="tokens">List of all tokens for an abbreviation.</param>
        /// <returns>List of tokens with leading and trailing parentheses
        /// removed as appropriate.</returns>
        private IEnumerable<IToken> StripParenTokens(IEnumerable<IToken> tokens)
        {
            // A list shorter than two tokens is returned as given.
            if (tokens != null && tokens.Count() < 2)
            {
                return tokens;
            }

            var tokenList = tokens.ToList();

            // Only a matched pair is stripped: "(", "SOP", ")" becomes "SOP", while "(", "SOP" is
            // left unchanged.
            if (tokenList.First().Text == "(" && tokenList.Last().Text == ")")
            {
                tokenList.Remove(tokenList.First());
                tokenList.Remove(tokenList.Last());
            }

            // The input sequence is not modified; for two or more tokens a separate list is
            // returned.
            return tokenList;
        }
    }


    /// <summary>
    /// Stores TableFootnoteAbbreviationDefinition objects; first definitions are tagged only with
    /// the general AbbreviationDefinition category.
    /// </summary>
    internal class TableAbbreviationDefinitionAggregator
        : AbbreviationDefinitionAggregator
        {
            public TableAbbreviationDefinitionAggregator(
                IDictionary<IAbbreviation, IAbbreviationDefinition>
                    destinationAbbreviationDefinitionMap,
                IDictionary<IAbbreviationDescription, IAbbreviationDefinition>
                    destinationDescriptionDefinitionMap)
                : base(destinationAbbreviationDefinitionMap,
                    destinationDescriptionDefinitionMap)
            {
            }

            override protected IEnumerable<string>
                DefinitionFoundAppliedCategory
            {
                get;
            } = new List<string>
            {
                "AbbreviationDefinition"
            };

            override protected IAbbreviationDefinition CreateAbbreviationDefinition(
                IAbbreviation abbreviation,
                IAbbreviationDescription description)
            {
                return
                    new TableFootnoteAbbreviationDefinition(
                        abbreviation,
                        description);
            }

        }
    }
