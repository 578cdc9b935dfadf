namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    using Common;
    using DataLayer;
    using Instances;
    using NaturalLanguageProcessor;
    using Properties;
    using System.Collections.Generic;

    /// <summary>
    /// A QualityChecker that provides the logic for abbreviations found
    /// in LoA, but not in the Table 1-1.
    /// </summary>
    internal class ShouldBeInTableQC : QualityCheckerBase<IAbbreviation>
    {
        /// <summary>
        /// The result group name.
        /// </summary>
        private static readonly string ResultGroupName = MicroEngineGroupNames.GroupsByGroup[
            EGroupName.AbbreviationSidtableAbbreviationIncompleteLoaQualityCheck]
            .GroupNameId;

        /// <summary>
        /// The result severity.
        /// </summary>
        private static readonly TokenResultSeverity ResultSeverity =
            TokenResultSeverity.Warning;

        /// <summary>
        /// Constructor to use for Microchecks
        /// </summary>
        /// <param name="loaAbbreviations">
        /// The abbreviations defined in the Table of Abbreviations
        /// </param>
        /// <param name="abbreviationInstancesMap">
        /// The dictionary of abbreviations with instances of the
        /// abbreviation
        /// </param>
        /// <param name="abbreviationDescriptionInstancesMap">
        /// The dictionary of abbreviations with instances of the
        /// abbreviation description
        /// </param>
        /// <param name="abbreviationDefinitionUsageInstancesMap">
        /// The dictionary of abbreviation with instances of abbreviation
        /// usage
        /// </param>
        /// <param name="abbreviationDefinitions">
        /// The abbreviations and definition map. This is needed for the
        /// Microchecks since the 'new' LoaAbbreviations don't have definitions.
        /// </param>
        public ShouldBeInTableQC(
            ICollection<IAbbreviation> loaAbbreviations,
            IReadOnlyDictionary<IAbbreviation,IAbbreviationInstanceCollection> abbreviationInstancesMap,
            IReadOnlyDictionary<IAbbreviation,IDescriptionInstanceCollection> abbreviationDescriptionInstancesMap,
            IReadOnlyDictionary<IAbbreviation,IDefinitionUsageInstanceCollection> abbreviationDefinitionUsageInstancesMap,
            IReadOnlyDictionary<IAbbreviation,IAbbreviationDefinition> abbreviationDefinitions)
            : this(
                new[] { loaAbbreviations },
                new[] { abbreviationInstancesMap },
                new[] { abbreviationDescriptionInstancesMap },
                new[] { abbreviationDefinitionUsageInstancesMap },
                abbreviationDefinitions)
        {
            // Only this single-document constructor sets Message, so results from the
            // multi-document constructor carry whatever Message the caller assigns afterwards.
            this.Message = Resources.AbbreviationLoaQCIncludeMissingDefinition;
        }

        /// <summary>
        /// The constructor to use for Microchecks and the Document Chain which
        /// passes in multiple document ACIMs
        /// </summary>
        /// <param name="loaAbbreviations">
        /// The list of Abbreviations of all ACIMs
        /// </param>
        /// <param name="abbreviationInstancesMaps">
        /// The dictionary of abbreviations with instances of the abbreviation.
        /// of all ACIMs
        /// </param>
        /// <param name="abbreviationDescriptionInstancesMaps">
        /// The dictionary of abbreviations with instances of the
        /// abbreviation description of all ACIMs
        /// </param>
        /// <param name="abbreviationDefinitionUsageInstancesMaps">
        /// The dictionary of abbreviations with instances of abbreviation
        /// usage of all ACIMs
        /// </param>
        /// <param name="abbreviationDefinitions">
        /// The abbreviations and definition map. You can combine different
        /// dictionaries including partial abbreviations
        /// </param>
        public ShouldBeInTableQC(
            IEnumerable<ICollection<IAbbreviation>> loaAbbreviations,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> abbreviationInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> abbreviationDescriptionInstancesMaps,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> abbreviationDefinitionUsageInstancesMaps,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
        {
            // The rules run in array order and the first one that fails stops the check, so the
            // LoA membership test comes first and the instance lookups behind it only run for
            // candidates that pass it.
            var qc1 = new IsNotInLoa(loaAbbreviations);
            // All instance maps go to this one rule, so with several documents the instance counts
            // are judged across every document rather than per document.
            var autoQc = new MinimumInstancesExistOrAlwaysInclude(
                abbreviationInstancesMaps,
                abbreviationDescriptionInstancesMaps,
                abbreviationDefinitionUsageInstancesMaps,
                abbreviationDefinitions);
            // Exclusion is judged only from the definitions map, so an abbreviation with no entry
            // there is decided by this rule alone, without reference to any instance map.
            var qc2 = new NotExcludedFromLoa(abbreviationDefinitions);

            // Every rule must return true for a warning to be raised; reordering the array changes
            // which rule's cost is paid first, but not the outcome.
            this.Rules = new IQCRule<IAbbreviation>[] { qc1, autoQc, qc2 };
        }

        /// <summary>
        /// Validates the TokenResult given the abbreviation from the
        /// abbreviation that contains one or more errors.
        /// </summary>
        /// <param name="abbreviation">
        /// The abbreviation to be placed in
        /// the TokenResult object
        /// </param>
        /// <returns>
        /// A TokenResult containing an error.
        /// </returns>
        protected override ITokenResult CreateTokenResult(IAbbreviation abbreviation)
        {
            // The result is built from a delimiterless copy of the tokens rather than the
            // abbreviation itself, and the second argument is passed as null.
            var result = AbbreviationHelpers.CreateTokenResult(
                new Abbreviation.EnumerableDelimiterlessAbbreviation(abbreviation.Tokens),
                null,
                ResultGroupName);

            // Message may be null here if the multi-document constructor was used and no caller
            // set it.
            result.Message = this.Message;
            result.Severity = ResultSeverity;

            return result;
        }
    }
}
