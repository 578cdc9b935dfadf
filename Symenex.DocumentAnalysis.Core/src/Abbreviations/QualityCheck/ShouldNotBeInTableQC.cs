namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    using Common;
    using DataLayer;
    using Instances;
    using NaturalLanguageProcessor;
    using Properties;
    using System.Collections.Generic;

    /// <summary>
    /// A QualityChecker that provides the logic for abbreviations not found
    /// in document but in LoA.
    /// </summary>
    internal class ShouldNotBeInTableQC : QualityCheckerBase<IAbbreviation>
    {
        /// <summary>
        /// The result group name.
        /// </summary>
        private static readonly string ResultGroupName = MicroEngineGroupNames.GroupsByGroup[
            EGroupName.AbbreviationSidtableAbbreviationExcessLoaQualityCheck]
            .GroupNameId;

        /// <summary>
        /// The result severity.
        /// </summary>
        private static readonly TokenResultSeverity ResultSeverity =
            TokenResultSeverity.Warning;
        
        /// <summary>
        /// Constructor for initialization with a single document.
        /// </summary>
        /// <param name="loaDefinitions">
        /// The definitions found in the Table of Abbreviations
        /// </param>
        /// <param name="instances">
        /// The instances of AbbreviationInstances for each abbreviation
        /// </param>
        /// <param name="descriptionInstances">
        /// The instances of DescriptionInstances for each abbreviation
        /// </param>
        /// <param name="definitionUsageInstances">
        /// The instances of DefinitionUsageInstance for each abbreviation
        /// </param>
        /// <param name="abbreviationDefinitions">
        /// The abbreviations and definition map. This is needed for the
        /// Microchecks since the 'new' LoaAbbreviations don't have definitions.
        /// </param>
        public ShouldNotBeInTableQC(
            ICollection<IAbbreviation> loaDefinitions,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> instances,
            IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection> descriptionInstances,
            IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> definitionUsageInstances,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
            : this(
                new[] { loaDefinitions },
                new[] { instances },
                new[] { descriptionInstances },
                new[] { definitionUsageInstances },
                abbreviationDefinitions)
        {
        }

        /// <summary>
        /// Constructor for initialization with multiple documents.
        /// </summary>
        /// <param name="loaDefinitions">
        /// List of Definitions from the Table of abbreviations
        /// </param>
        /// <param name="instances">
        /// List of Instances found for each. For Microchecks there will be a
        /// single entry for each.
        /// </param>
        /// <param name="descriptionInstances">
        /// List of description instances found
        /// </param>
        /// <param name="definitionUsageInstances">
        /// List of definition usages found. For Microchecks there
        /// will be a single entry for each.
        /// </param>
        /// <param name="abbreviationDefinitions">
        /// List of all abbreviations and definitions.
        /// </param>
        public ShouldNotBeInTableQC(
            IEnumerable<ICollection<IAbbreviation>> loaDefinitions,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection>> instances,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection>> descriptionInstances,
            IEnumerable<IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection>> definitionUsageInstances,
            IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
        {
            // A single rule decides the outcome. It receives this checker, so it can reach the
            // checker's members such as Message while validating.
            this.Rules = new IQCRule<IAbbreviation>[]
            {
                new ShouldNotBeInTable(
                    loaDefinitions,
                    instances,
                    descriptionInstances,
                    definitionUsageInstances,
                    abbreviationDefinitions,
                    this),
            };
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
        /// A TokenResult containing an error
        /// </returns>
        protected override ITokenResult CreateTokenResult(IAbbreviation abbreviation)
        {
            // This builds the same result shape as ShouldBeInTableQC and differs only in its group
            // name, so consumers tell the two warnings apart by group.
            var result = AbbreviationHelpers.CreateTokenResult(
                new Abbreviation.EnumerableDelimiterlessAbbreviation(abbreviation.Tokens),
                null,
                ResultGroupName);

            result.Message = this.Message;
            result.Severity = ResultSeverity;

            return result;
        }
    }
}
