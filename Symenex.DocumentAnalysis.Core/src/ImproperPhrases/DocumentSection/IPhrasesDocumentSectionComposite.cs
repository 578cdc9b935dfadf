/*
 * A phrase instance aggregator that produces improper-phrase tile results from a nested map of
 * phrase group to phrase to instance collection. It can count instances of a phrase, with or
 * without a filter.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    internal interface IPhrasesDocumentSectionComposite : ISubjectInstanceAggregator<IPhrase>
    {
        void GetImproperPhrasesTileResults(ICollection<ITokenResult> results, IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageInstancesMap);

        /// <summary>
        /// The predicate tests ISubject values and defaults to null.
        /// </summary>
        Int32 GetInstanceCount(IPhrase phrase, Predicate<ISubject> meetsCriteriaPredicate = null);

        Int32 GetPhraseInstanceCount(IPhrase phrase);
    }
}
