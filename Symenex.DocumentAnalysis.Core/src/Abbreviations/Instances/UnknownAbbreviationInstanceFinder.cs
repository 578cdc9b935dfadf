namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Common.Plus;
    using NaturalLanguageProcessor;
    using Subjects;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This finder differs from its base only in category names. It tags matches
    /// "UnknownAbbreviation" and skips tokens already tagged so, which keeps repeated runs from
    /// matching the same tokens again.
    /// </summary>
    internal class UnknownAbbreviationInstanceFinder
        : AbbreviationInstanceFinder
    {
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
                "UnknownAbbreviation",
                "MasterListCollision"
            };

        /// <summary>
        /// Gets the string categories to apply to tokens upon a match.
        /// </summary>
        protected override IEnumerable<string> CategoriesToApplyOnFind { get; } =
            new[] { "UnknownAbbreviation" };

        /// <summary>
        /// Initializes a new instance of the
        /// UnknownAbbreviationInstanceFinder class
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
        public UnknownAbbreviationInstanceFinder(
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null,
            Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {
        }
        
    }
}
