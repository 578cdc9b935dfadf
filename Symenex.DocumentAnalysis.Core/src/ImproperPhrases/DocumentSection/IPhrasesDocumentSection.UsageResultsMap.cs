/*
 * A phrase instance aggregator for one document section. Its quality-check method appends results
 * to a given collection, using a nested map from each phrase group to its phrases and their
 * instance collections.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    internal interface IPhrasesDocumentSection : ISubjectInstanceAggregator<IPhrase>
    {
        void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results, IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageInstancesMap);
    }
}
