/*
 * Shared base for the per-section phrase containers. It adds a null-tolerant lookup of a phrase's
 * instances and a factory that picks the concrete section class for a section kind. Subclasses
 * differ only in the result group name they report. GetQualityCheckTileUsageResults passes each
 * group of a caller-supplied usage map to a new PhraseGroupUsageQualityChecker, which appends its
 * findings to the results.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.QualityCheck;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    internal abstract class BasePhrasesDocumentSection : BaseDocumentSection<IPhrase>, IPhrasesDocumentSection
    {
        /// <summary>
        /// Returns null when no instance of the phrase was added to this section.
        /// </summary>
        public ISubjectInstanceCollection<IPhrase> this[IPhrase index] { get { ISubjectInstanceCollection<IPhrase> results = null; if (SubjectInstancesMap != null && index != null) SubjectInstancesMap.TryGetValue(index, out results); return results; } }

        /// <summary>
        /// Kinds without their own class, and any value outside the listed cases, get a Body
        /// section.
        /// </summary>
        internal static IPhrasesDocumentSection CreateDocumentSection(DocumentSectionKind sectionKind)
        {
            switch (sectionKind)
            {
                case DocumentSectionKind.Body:
                    return new PhrasesDocumentSectionBody();
                case DocumentSectionKind.ExecutiveSummary:
                    return new PhrasesDocumentSectionExecutiveSummary();
                case DocumentSectionKind.Synopsis:
                    return new PhrasesDocumentSectionSynopsis();
                case DocumentSectionKind.References:
                    return new PhrasesDocumentSectionReferences();
                case DocumentSectionKind.Appendix:
                    return new PhrasesDocumentSectionAppendix();
                case DocumentSectionKind.AppendixList:
                    return new PhrasesDocumentSectionAppendixList();
                default:
                    return new PhrasesDocumentSectionBody();
            }
        }

        public void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results, IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageInstancesMap)
        {
            // This section's own instance map only gates the work. Nothing runs when it or the
            // results collection is null, and the checker is given the passed map, not this
            // section's instances.
            if ((results != null) && (SubjectInstancesMap != null))
            {
                IPhraseGroupUsageQualityChecker qualityChecker = new PhraseGroupUsageQualityChecker();

                // Each phrase group in the map is validated once per call, together with the
                // instance collections of all its phrases.
                foreach (var kvpPhraseGroupInstance in phraseGroupUsageInstancesMap)
                {
                    var phraseGroup = kvpPhraseGroupInstance.Key;
                    var phraseInstances = kvpPhraseGroupInstance.Value;

                    qualityChecker.Validate(phraseGroup, phraseInstances, results);
                }
            }
        }
    }
}
