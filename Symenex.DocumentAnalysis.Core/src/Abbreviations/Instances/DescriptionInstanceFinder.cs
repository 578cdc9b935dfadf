/*
 * Finds bare occurrences of an abbreviation's description text, such as "Application Programming
 * Interface" without its abbreviation. Matching and categorising come from the base finder.
 * IsMatch also records whether the matched text ends in a plural word. That flag is read by
 * CreateInstance for the same candidate and cleared in OnEndMatch, so the calls must come in that
 * order. Matches preceded by a table-footer separator are rejected.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Symenex.NaturalLanguageProcessor;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
    using Symenex.DocumentAnalysis.Core.Subjects.Instances;
    using Symenex.DocumentAnalysis.Core.Common.Plus;

    internal class DescriptionInstanceFinder : BaseAbbreviationsInstanceFinder<IAbbreviationDescription, IAbbreviationDescriptionInstance, IDescriptionInstanceCollection>, IDescriptionInstanceFinder
    {
        #region IAbbreviationDescriptionInstanceFinder members

        /// <summary>
        /// Per-match state, shared by IsMatch and CreateInstance: it is set by the latest
        /// successful match and reset in OnEndMatch.
        /// </summary>
        bool _isPluralInstance = false;
        protected override System.Collections.Generic.IEnumerable<string> CategoriesToApplyOnFind { get; } = new[] { "AbbreviationDescriptionInstance" };

        /// <summary>
        /// Tokens already claimed as definitions, usages, duplicates, inconsistencies, table
        /// footnotes or master-list collisions are not tried as description starts.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> IgnoredTokenCategories { get; } = new[]
        {
            "AbbreviationDescriptionInstance",
            "AbbreviationDefinitionUsageInstance",
            "Abbreviation",
            "InlineAbbreviationDefinition", "LoaAbbreviationDefinition",
            "InlineAbbreviationDuplicateDefinition", "LoaAbbreviationDuplicateDefinition",
            "InlineAbbreviationInconsistentDefinition", "LoaAbbreviationInconsistentDefinition",
            "TableFootnote",
            "MasterListCollision",
        };
        #endregion
        public DescriptionInstanceFinder(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, System.Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization) { }

        protected override bool IsMatch(System.Collections.Generic.List<IToken> matchTokens, ISequentialToken startingDocumentToken, out ISequentialToken endingDocumentToken, out InconsistencyKind inconsistency)
        {
            var result = base.IsMatch(matchTokens, startingDocumentToken, out endingDocumentToken, out inconsistency);
            if (result && endingDocumentToken != null)
            {
                // Only the last matched token decides the form; for example, "Application
                // Programming Interfaces" is counted as plural.
                _isPluralInstance = Symenex.NaturalLanguageProcessor.StringPluralization.IsPlural(endingDocumentToken.Text);
            }
            return result;
        }

        /// <summary>
        /// Returns null when TokensPrecededBy reports the tokens as preceded by "=" or ":",
        /// treating the match as a table-footer entry like "API = Application Programming
        /// Interface". Otherwise the form comes from the flag set by the preceding IsMatch.
        /// </summary>
        protected override IAbbreviationDescriptionInstance CreateInstance(System.Collections.Generic.IEnumerable<IToken> instanceTokens, IAbbreviationDefinition definition) =>
            IsLikelyTableFooterDescription(instanceTokens)
            ? null
            : new AbbreviationDescriptionInstance(instanceTokens, _isPluralInstance ? InstanceFormKind.Plural : InstanceFormKind.Singular, "AbbreviationDescriptionInstance");

        protected override void OnEndMatch()
        {
            base.OnEndMatch();
            _isPluralInstance = false;
        }
        protected override IDescriptionInstanceCollection CreateInstanceCollection(IAbbreviationDescription subject, IAbbreviationDefinition subjectDefinition) =>
            new DescriptionInstanceCollection(subject, subjectDefinition, 0);

        static bool IsLikelyTableFooterDescription(System.Collections.Generic.IEnumerable<IToken> descriptionTokens) =>
            BaseSubjectInstanceFinderCommon<IAbbreviationDefinition, IAbbreviationDescriptionInstance>.TokensPrecededBy(descriptionTokens, TableFooterAbbreviationDescriptionSeparators);
    }
}
