/*
 * Reuses the description matching, plural detection and table-footer rejection of
 * DescriptionInstanceFinder, and changes only token categories. Matches are tagged
 * MasterListCollision instead of AbbreviationDescriptionInstance. Tokens already tagged as
 * definitions, abbreviation instances, description instances, usages or table footnotes are not
 * tried as starts.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Symenex.NaturalLanguageProcessor;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Common.Plus;

    internal class MasterListCollidingDescriptionInstanceFinder : DescriptionInstanceFinder
    {
        protected override System.Collections.Generic.IEnumerable<string> CategoriesToApplyOnFind { get; } = new[]
        {
            "MasterListCollision",
        };
        /// <summary>
        /// MasterListCollision is absent from this list, unlike the base list, so tokens this
        /// finder has already tagged can still start a match.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> IgnoredTokenCategories { get; } = new[]
        {
            "AbbreviationDefinition",
            "AbbreviationInstance",
            "AbbreviationDescriptionInstance",
            "AbbreviationDefinitionUsageInstance",
            "TableFootnote",
        };

        public MasterListCollidingDescriptionInstanceFinder(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, System.Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization) { }
    }
}
