/*
 * An aggregator of abbreviation-definition instances for one document section. The indexer returns
 * the instance collection for a given abbreviation. AddTable accepts document tables and reports a
 * Boolean. Both tile methods append their results to a collection the caller supplies. The
 * quality-check method needs three maps keyed by abbreviation: abbreviation instances, description
 * instances and definition-usage instances.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection
{
    internal interface IAbbreviationsDocumentSection : ISubjectInstanceAggregator<IAbbreviationDefinition>
    {
        IBaseAbbreviationsInstanceCollection this[IAbbreviation index] { get; }

        Boolean AddTable(IDocumentTable table);

        void GetDocumentAbbreviationsTileResults(ICollection<ITokenResult> results);

        void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results,
                                             IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> abbreviationInstancesMap,
                                             IReadOnlyDictionary<IAbbreviation, IDescriptionInstanceCollection> abbreviationDescriptionInstancesMaps,
                                             IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> abbreviationDefinitionUsageInstancesMaps);
    }
}
