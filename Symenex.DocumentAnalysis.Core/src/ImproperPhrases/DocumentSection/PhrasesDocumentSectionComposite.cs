/*
 * Holds one phrase section per document section kind and answers questions across all of them. The
 * constructor hands a DocumentSectionPhrasesInstanceAggregator the composite's own
 * DocumentSections dictionary, through which found instances are filed.
 * GetImproperPhrasesTileResults asks selected sections for quality check results. The two count
 * methods add up a phrase's instances over all sections.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    internal class PhrasesDocumentSectionComposite : DocumentSectionComposite<IPhrase, IPhrasesDocumentSection>, IPhrasesDocumentSectionComposite
    {
        public PhrasesDocumentSectionComposite(MicroEngineDocument<SequentialTokenPlus> document, IEnumerable<IPhrase> subjects) : base(document, subjects)
        {
            this.SubjectInstanceAggregator = new DocumentSectionPhrasesInstanceAggregator(document, this.DocumentSections);
        }

        protected override IPhrasesDocumentSection GetDocumentSection(DocumentSectionKind sectionKind)
        {
            return BasePhrasesDocumentSection.CreateDocumentSection(sectionKind);
        }

        public void GetImproperPhrasesTileResults(ICollection<ITokenResult> results, IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageInstancesMap)
        {
            foreach (var kvpSection in this.DocumentSections)
            {
                var sectionKind = kvpSection.Key;
                var section = kvpSection.Value;

                if (section != null)
                {
                    // References and AppendixList sections are skipped. Each included section
                    // receives the same usage map, so with two qualifying sections the checker
                    // runs over that map twice.
                    if (sectionKind == DocumentSectionKind.Body || sectionKind == DocumentSectionKind.ExecutiveSummary || sectionKind == DocumentSectionKind.Synopsis || sectionKind == DocumentSectionKind.Appendix)
                    {
                        section.GetQualityCheckTileUsageResults(results, phraseGroupUsageInstancesMap);
                    }
                }
            }
        }

        /// <summary>
        /// Sums matching instances across all sections. Sections that have no collection for the
        /// phrase add zero.
        /// </summary>
        public int GetInstanceCount(IPhrase phrase, Predicate<ISubject> meetsCriteria = null)
        {
            int instanceCount = 0;
            foreach (IPhrasesDocumentSection documentSection in DocumentSections.Values)
            {
                // A null section entry and a section without the phrase both add nothing.
                var instanceCollection = documentSection?[phrase];
                if (instanceCollection != null && instanceCollection.Instances != null)
                {
                    // With a predicate, only matching instances count: Body holding 3 instances
                    // and Synopsis holding 2, with one match in each, gives 2; without a predicate
                    // the same sections give 5.
                    instanceCount += meetsCriteria != null ? instanceCollection.Instances.Count(instance => meetsCriteria(instance)) : instanceCollection.Instances.Count;
                }
            }
            return instanceCount;
        }

        /// <summary>
        /// Returns -1 when no section holds the phrase, which is different from a real count of zero.
        /// </summary>
        public int GetPhraseInstanceCount(IPhrase phrase)
        {
            // A phrase whose collection exists but is empty, or has null Instances, yields 0
            // rather than -1.
            return DocumentSections.Values.Any(documentSection => documentSection?[phrase] != null) ? GetInstanceCount(phrase) : -1;
        }
    }
}
