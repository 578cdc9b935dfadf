/*
 * Routes each found phrase instance to the section container for the part of the document its
 * tokens lie in. AddInstance asks the base section helper for the tokens' section kind and accepts
 * only Body, Synopsis, ExecutiveSummary and Appendix. It forwards the instance to the matching
 * container, creating that container on first use.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    internal class DocumentSectionPhrasesInstanceAggregator : DocumentSectionSubjectInstanceAggregator<IPhrase, IPhrasesDocumentSection>
    {
        public DocumentSectionPhrasesInstanceAggregator(MicroEngineDocument<SequentialTokenPlus> document, IDictionary<DocumentSectionKind, IPhrasesDocumentSection> documentSections) : base(document, documentSections) { }

        /// <summary>
        /// Add a phrase instance to the document section specified by the location of the phrase instance text.
        /// </summary>
        /// <returns>True if the add was successful.</returns>
        public override bool AddInstance<TInstance>(IPhrase phrase, TInstance instance)
        {
            if (phrase != null && instance != null)
            {
                var sectionKind = BaseDocumentSection<IPhrase>.GetTokenDocumentSectionKind(Document, instance.Tokens);

                if (sectionKind == DocumentSectionKind.Body || sectionKind == DocumentSectionKind.Synopsis || sectionKind == DocumentSectionKind.ExecutiveSummary || sectionKind == DocumentSectionKind.Appendix)
                {
                    // Appendix instances are stored in the Body container, so counts and results
                    // for Body include them. References and AppendixList instances are rejected,
                    // and the method returns false for them.
                    if (sectionKind == DocumentSectionKind.Appendix)
                    {
                        sectionKind = DocumentSectionKind.Body;
                    }

                    var dds = this.GetDocumentSection(sectionKind);

                    if (dds != null)
                    {
                        return dds.AddInstance(phrase, instance);
                    }
                }
            }

            return false;
        }

        private IPhrasesDocumentSection GetDocumentSection(DocumentSectionKind sectionKind)
        {
            // With no destination dictionary nothing can be stored, and AddInstance returns false.
            if (this.SubjectInstanceDestinations != null)
            {
                var documentSections = this.SubjectInstanceDestinations;

                IPhrasesDocumentSection documentSection = null;

                documentSections.TryGetValue(sectionKind, out documentSection);

                if (documentSection == null)
                {
                    // A missing or null entry is filled with a new section from the factory and
                    // written back, so later calls for the same kind reuse it.
                    documentSection = BasePhrasesDocumentSection.CreateDocumentSection(sectionKind);

                    this.SubjectInstanceDestinations[sectionKind] = documentSection;
                }

                return documentSection;
            }

            return null;
        }

    }
}
