/*
 * Offers the same two tile-result methods as the single-section interface, plus document tables
 * keyed by string id. It also gives per-abbreviation instance counts, optionally filtered by a
 * predicate, and a lookup of the first usage instance for an abbreviation.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection
{
    internal interface IAbbreviationsDocumentSectionComposite : ISubjectInstanceAggregator<IAbbreviationDefinition>
    {
        /// <summary>
        /// Settable, so the table map can be assigned or replaced after the object is built.
        /// </summary>
        IReadOnlyDictionary<String, IDocumentTable> DocumentTablesByTableId { get; set; }

        void GetDocumentAbbreviationsTileResults(ICollection<ITokenResult> results);

        /// <summary>
        /// All three maps default to null, so a caller may omit any of them. The single-section
        /// version requires every map.
        /// </summary>
        void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results,
                                             IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> abbreviationInstancesMap = null,
                                             IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection> abbreviationDescriptionInstancesMap = null,
                                             IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> abbreviationDefinitionUsageInstancesMap = null);

        /// <summary>
        /// The predicate is applied to ISubject values and defaults to null.
        /// </summary>
        Int32 GetInstanceCount(IAbbreviation abbreviation, Predicate<ISubject> meetsCriteriaPredicate = null);

        Int32 GetAbbreviationInstanceCount(IAbbreviation abbreviation);

        /// <summary>
        /// With no second argument, definitionUsageInstance is true.
        /// </summary>
        ISubjectInstance GetFirstUsageInstance(IAbbreviation abbreviation, Boolean definitionUsageInstance = true);
    }
}
