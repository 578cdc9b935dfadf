namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Common.Plus;
    using NaturalLanguageProcessor;
    using Subjects;
    using Subjects.DocumentSection;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A class for finding abbreviations that match a master list. On a
    /// match the tokens are marked as a master list collision.
    /// </summary>
    internal class MasterListCollidingAbbreviationInstanceFinder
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
                "MasterListCollisionTemp"
            };

        /// <summary>
        /// Gets the string categories to apply to tokens upon a match.
        /// </summary>
        protected override IEnumerable<string> CategoriesToApplyOnFind { get; } =
            new[] { "MasterListCollision", "MasterListCollisionTemp" };

        /// <summary>
        /// Initializes a new instance of the
        /// MasterListCollidingAbbreviationInstanceFinder class
        /// given a dictionary of all tokens keyed
        /// to unique document token text.
        /// </summary>
        /// <param name="documentTokensByText">
        /// A dictionary keyed to the unique text of document tokens.
        /// </param>
        /// <param name="comparer">
        /// The equality comparer to use to detect matches.
        /// </param>
        /// <param name="skipTokenTextForNormalization">
        /// Identifies tokens whose text should not be changed
        /// during normalization.
        /// </param>
        public MasterListCollidingAbbreviationInstanceFinder(
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null,
            Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {

        }

        /// <summary>
        /// Finds all instances of the abbreviation.
        /// </summary>
        /// <param name="subject">
        /// The abbreviation.
        /// </param>
        /// <param name="subjectDefinition">
        /// The subject definition.
        /// </param>
        /// <param name="foundInstanceAggregator">
        /// The found instance aggregator.
        /// </param>
        /// <returns>
        /// The IAbbreviationInstanceCollection of the given abbreviation.
        /// </returns>
        public override IAbbreviationInstanceCollection FindInstances(
            IAbbreviation subject,
            IAbbreviationDefinition subjectDefinition,
            ISubjectInstanceAggregator<IAbbreviationDefinition> foundInstanceAggregator)
        {
            // During the search, found tokens carry the temporary category and are ignored as
            // candidates, so the same tokens are not matched twice within this run.
            var collectionOfInstances = base.FindInstances(
                subject,
                subjectDefinition,
                foundInstanceAggregator);

            // Once the search finishes, the temporary tag is removed. Only the lasting
            // "MasterListCollision" category stays, and later runs of this finder can then match
            // those tokens again.
            foreach (var instance in collectionOfInstances)
            {
                foreach (var token in instance.Tokens)
                {
                    token.RemoveCategories("MasterListCollisionTemp");
                }
            }

            // The same collection is returned after its tokens have been changed in place.
            return collectionOfInstances;
        }
    }
}
