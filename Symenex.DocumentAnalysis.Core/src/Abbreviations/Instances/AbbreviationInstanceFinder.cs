namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Common;
    using Common.Plus;
    using DataLayer;
    using Helpers;
    using Symenex.Common;
    using NaturalLanguageProcessor;
    using Subjects;
    using Subjects.DocumentSection;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A class for finding abbreviations.
    /// </summary>
    internal class AbbreviationInstanceFinder
        : BaseAbbreviationsInstanceFinder
            <IAbbreviation, IAbbreviationInstance, IAbbreviationInstanceCollection>,
            IAbbreviationInstanceFinder
    {
        /// <summary>
        /// Initializes a new instance of the
        /// AbbreviationInstanceFinder class
        /// given a dictionary of all tokens keyed
        /// to unique document token text.
        /// </summary>
        /// <param name="documentTokensByText">
        /// A dictionary keyed to the unique text of document tokens.
        /// </param>
        /// <param name="comparer">
        /// The token equality comparer
        /// </param>
        /// <param name="skipTokenTextForNormalization">
        /// Identifies tokens whose text should not be changed during
        /// normalization.
        /// </param>
        public AbbreviationInstanceFinder(
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null,
            Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {
            // If no comparer is supplied, matching is case-insensitive without character
            // normalization, and OnStartMatch can switch it to ordinal per match.
            if (comparer == null)
            {
                this.EqualityComparer =
                    new SequentialTokenPlusEqualityComparer(
                        normalizedTextComparison: false);
            }

            // This captures the comparison mode in effect before any match, so OnEndMatch has a
            // baseline even if OnStartMatch never toggles it.
            this.RestoreStringComparison = this.EqualityComparer.StringComparison;
        }

        /// <summary>
        /// Gets or sets the string comparison to restore to after it has
        /// been temporarily toggled to ordinal (case-sensitive) comparison.
        /// </summary>
        private StringComparison RestoreStringComparison { get; set; }

        /// <summary>
        /// Gets the IEnumerable of strings that are considered token
        /// categories to ignore for the purpose of this instance finder.
        /// </summary>
        protected override IEnumerable<string> IgnoredTokenCategories { get; } =
            new[]
            {
                "AbbreviationDefinition",
                "AbbreviationInstance",
                "AbbreviationDescriptionInstance",
                "AbbreviationDefinitionUsageInstance",
                "TableFootnote",
                "MasterListCollision"
            };

        /// <summary>
        /// Gets the string categories to apply to tokens upon a match.
        /// </summary>
        protected override IEnumerable<string> CategoriesToApplyOnFind { get; } =
            new[] { "AbbreviationInstance" };

        /// <summary>
        /// Determines whether we have a match on an abbreviation
        /// </summary>
        /// <param name="matchTokens">The abbreviation tokens</param>
        /// <param name="startingDocumentToken">
        /// The starting trigger sequential token plus. This is also an abbreviation
        /// </param>
        /// <param name="endingDocumentToken">
        /// The last document token of the found match.
        /// </param>
        /// <param name="inconsistency">
        /// The inconsistency flags of for this match result
        /// </param>
        /// <returns>
        /// true if the tokens match and the abbreviation is not preceded
        /// by a hyphen; false otherwise.
        /// </returns>
        protected override bool IsMatch(
            List<IToken> matchTokens,
            ISequentialToken startingDocumentToken,
            out ISequentialToken endingDocumentToken,
            out InconsistencyKind inconsistency)
        {
            // A token-level match is rejected when the start is glued to a preceding hyphen. For
            // example, "HCU" inside "HP-HCU" does not count as a separate instance.
            return base.IsMatch(
                    matchTokens,
                    startingDocumentToken,
                    out endingDocumentToken,
                    out inconsistency)
                   && !IsPrecededByHyphenAndCharacter(startingDocumentToken);
        }
        
        /// <summary>
        /// Override to allow emulation of the behavior in the legacy library
        /// in which each case-sensitive known abbreviation had its instances
        /// located one-by-one using case-sensitive comparisons of the given
        /// text to the document, rather than looking the token value up in
        /// a dictionary of all matches and-or their counts keyed to the
        /// all-lowercase version of the abbreviation.
        /// </summary>
        /// <param name="tokens">
        /// The abbreviation instance candidates
        /// </param>
        /// <param name="tokenIndex">
        /// The index of the current token
        /// </param>
        protected override void OnStartMatch(List<IToken> tokens, int tokenIndex)
        {
            // Out-of-range or null input leaves the comparer's mode unchanged.
            if (tokens != null
                && tokenIndex >= 0
                && tokens.Count > tokenIndex
                && tokens[tokenIndex] != null)
            {
                var firstToken = tokens[tokenIndex];

                // A single-character token only switches to case-sensitive matching when it is the
                // whole abbreviation. This keeps a one-letter lead token of a longer abbreviation
                // case-insensitive.
                if (firstToken.Text.Length > 1
                    || (firstToken.Text.Length == 1 && tokens.Count == 1))
                {
                    // Only abbreviations in the case-sensitive list trigger the switch, and only
                    // when the comparer is currently case-insensitive. An already case-sensitive
                    // comparer is left alone.
                    if (NaturalLanguageProcessor.MicroDictionaries.Shared.AbbreviationsCaseSensitive.Contains(
                            firstToken.Text)
                        && this.EqualityComparer != null
                        && !this.EqualityComparer.IsCaseSensitive)
                    {
                        // The current mode is saved before the change, so OnEndMatch restores
                        // exactly what was in effect.
                        this.RestoreStringComparison =
                            this.EqualityComparer.StringComparison;

                        // Ordinal comparison makes this match case-sensitive. It stays on until
                        // OnEndMatch runs, so every start must be paired with an end.
                        this.EqualityComparer.StringComparison =
                            StringComparison.Ordinal;
                    }
                }
            }
        }
        
        /// <summary>
        /// Override to turn ignore case back on for
        /// case-insensitive string comparisons.
        /// </summary>
        protected override void OnEndMatch()
        {
            // Restoring only when the mode differs makes this a no-op for matches that never
            // toggled it.
            if (this.EqualityComparer.StringComparison !=
                this.RestoreStringComparison)
            {
                this.EqualityComparer.StringComparison =
                    this.RestoreStringComparison;
            }
        }

        /// <summary>
        /// Creates an instance with the given abbreviation tokens.
        /// </summary>
        /// <param name="instanceTokens">
        /// The tokens comprising the instance.
        /// </param>
        /// <param name="definition">
        /// The definition of the instance.
        /// </param>
        /// <returns>
        /// An instance of AbbreviationInstance given a definition
        /// and documentTokens.
        /// </returns>
        protected override IAbbreviationInstance CreateInstance(IEnumerable<IToken> instanceTokens, IAbbreviationDefinition definition)
        {
            // The tokens are copied once, so each filter below and the instance share the same
            // list instead of re-enumerating the input.
            var tokens = instanceTokens?.ToList();

            // Each filter returns null to reject the candidate outright. The order matters only
            // for cost, since any single filter rejects.
            if (IsLikelyTableFooterAbbreviation(tokens))
            {
                return null;
            }

            if (SubjectHelpers.IsLikelyAlphaNumberingScheme(tokens))
            {
                return null;
            }

            if (SubjectHelpers.IsRomanNumeralPrecededByNumberingKeyword(tokens))
            {
                return null;
            }

            if (SubjectHelpers.SpansMultipleTableCells(tokens))
            {
                return null;
            }

            // The instance type follows the definition type, so unknown definitions always yield
            // UnknownAbbreviationInstance.
            IAbbreviationInstance instance;

            if (definition is UnknownAbbreviationDefinition)
            {
                instance = new UnknownAbbreviationInstance(tokens);
            }
            else
            {
                instance = new AbbreviationInstance(tokens);
            }
            
            // Single-token instances get no group ids. Only multi-token instances need them to tie
            // their tokens together.
            if (tokens?.Count > 1)
            {
                // All instances share group id 0 for these categories, so the id marks membership
                // rather than identifying a particular instance.
                const int meaninglessGroupId = 0;
                
                // Group ids are set on the tokens before the sequence groups are added, and both
                // use the same categories and id.
                SetCategoryGroupIds(
                    tokens, 
                    new HashSet<string>(this.CategoriesToApplyOnFind),
                    meaninglessGroupId);

                TextTreeNode.AddSequenceGroups(
                    tokens,
                    meaninglessGroupId,
                    new HashSet<string>(this.CategoriesToApplyOnFind),
                    null);
            }

            return instance;
        }
        
        /// <summary>
        /// Gets the type of collection to create when a new collection
        /// must be created for storing occurrences of the given abbreviation
        /// and definition.
        /// </summary>
        /// <param name="subject">
        /// The abbreviation.
        /// </param>
        /// <param name="subjectDefinition">
        /// The definition
        /// </param>
        /// <returns>
        /// A collection suitable for storing instances of the given
        /// abbreviation and definition.
        /// </returns>
        protected override IAbbreviationInstanceCollection CreateInstanceCollection(
            IAbbreviation subject,
            IAbbreviationDefinition subjectDefinition)
        {
            // Collections are always created with the given definition, which may be an unknown
            // definition.
            return new AbbreviationInstanceCollection(subject, subjectDefinition);
        }

        /// <summary>
        /// Determines whether the given tokens are likely an abbreviation
        /// in a table footer.
        /// </summary>
        /// <param name="abbreviationTokens">
        /// The tokens found for the abbreviation.
        /// </param>
        /// <returns>
        /// true if the given abbreviation appears to
        /// be followed by a description delimiter; false
        /// otherwise.
        /// </returns>
        private static bool IsLikelyTableFooterAbbreviation(
            IEnumerable<IToken> abbreviationTokens)
        {
            // A trailing description separator suggests a footer entry such as "ABC: description"
            // rather than a use in running text.
            return TokensFollowedBy(
                abbreviationTokens,
                TableFooterAbbreviationDescriptionSeparators);
        }

        /// <summary>
        /// Gets the pluralization and possession forms for the abbreviation.
        /// </summary>
        /// <param name="definition">
        /// The definition of the abbreviation. If the definition is non-null
        /// and there is a description then the description is checked
        /// for plural tokens so that the forms can be generated accordingly.
        /// </param>
        /// <param name="token">
        /// The first token of the abbreviation. 
        /// </param>
        /// <returns>
        /// The plural and possessive forms of the abbreviation.
        /// </returns>
        protected override IEnumerable<string> GetPluralPossessiveForms(
            IAbbreviationDefinition definition,
            IToken token)
        {
            // The helper is created from the first token and this flag. With no definition or
            // description the flag stays true.
            var isSingular = true;
            if (definition?.Description != null)
            {
                isSingular = 
                    definition.Description.Tokens.Any(x => 
                        x.Text.IsPlural());
            }
            
            // The returned helper is itself the enumerable of forms.
            return new PluralPossessiveHelper(token, isSingular);
        }
        
        /// <summary>
        /// Sets the GroupIds of the given tokens to the given groupId.
        /// </summary>
        /// <param name="tokens">
        /// The tokens to update.
        /// </param>
        /// <param name="categories">
        /// The categories to which to assign the given groupId.
        /// </param>
        /// <param name="groupId">
        /// The groupId to assign.
        /// </param>
        private static void SetCategoryGroupIds(
            IEnumerable<IToken> tokens,
            ICollection<string> categories,
            int groupId)
        {
            // Tokens that are not ISequentialTokenPlus are skipped without error.
            foreach (var token in tokens)
            {
                var tokenPlus = token as ISequentialTokenPlus;
            
                if (tokenPlus != null)
                {
                    // A token's GroupIds dictionary is created on first use, so tokens that never
                    // matched keep null.
                    if (tokenPlus.GroupIds == null)
                    {
                        tokenPlus.GroupIds = new Dictionary<string, HashSet<int>>();
                    }

                    var tokenGroupIds = tokenPlus.GroupIds;

                    foreach (var category in categories)
                    {
                        HashSet<int> tokenCategoryGroupIds;

                        // Each category's set is created lazily. Because sets are used, adding the
                        // same id twice has no effect.
                        if (!tokenGroupIds.TryGetValue(
                                category,
                                out tokenCategoryGroupIds))
                        {
                            tokenCategoryGroupIds = new HashSet<int>();
                            tokenGroupIds[category] = tokenCategoryGroupIds;
                        }

                        tokenCategoryGroupIds.Add(groupId);
                    }
                }
            }
        }
        
        /// <summary>
        /// Determines whether leadingAbbreviation is directly preceded by
        /// a hyphen, e.g.,
        /// The abbreviation "HCU" is directly preceded by a hyphen in
        /// "HP-HCU".
        /// If the hyphen is at the start of a line, tokens on the previous
        /// line are not considered.
        /// </summary>
        /// <param name="leadingAbbreviation">
        /// The leading abbreviation
        /// </param>
        /// <param name="allowWhitespaceAroundHyphen">
        /// Determines whether we allow whitespace before or after hyphen. False
        /// by default.
        /// </param>
        /// <returns>true if the abbreviation is preceded by a hyphen and 
        /// whitespace not surrounding the hyphen, e.g,  "H-HCU".</returns>
        private static bool IsPrecededByHyphenAndCharacter(
            ISequentialToken leadingAbbreviation,
            bool allowWhitespaceAroundHyphen = false)
        {
            // The null-conditional chain means a token at the very start, or a blank previous
            // token, is never treated as hyphen-preceded.
            if (!string.IsNullOrWhiteSpace(leadingAbbreviation?.Previous?.Text)
                && leadingAbbreviation.Previous.Text.IsHyphen())
            {
                var hyphen = leadingAbbreviation.Previous;

                // Because && binds tighter than ||, the condition reads as no whitespace on either
                // side of the hyphen, or allowWhitespaceAroundHyphen. With the flag set, spacing
                // is ignored entirely.
                if (!hyphen.HasWhiteSpaceBefore
                    && !hyphen.HasWhiteSpaceAfter
                    || allowWhitespaceAroundHyphen)
                {
                    if (hyphen.Previous?.LineNumber != hyphen.LineNumber)
                    {
                        // false if the previous character is on a
                        // different line than this token,
                        // i.e., it is at the start of a line.
                        return false;
                    }

                    // This is true only when the hyphen has a previous token on the same line. A
                    // hyphen that opens the document yields false.
                    return hyphen.Previous?.LineNumber != null;
                }
            }

            return false;
        }
    }
}
