/*
 * Routes each found abbreviation instance to a per-section abbreviation collection, chosen by the
 * document section in which the instance's tokens lie. The base class holds the shared dictionary
 * of sections, and this class fills it lazily: a section object is created only when the first
 * instance for that kind arrives. Appendix instances are counted as Body, and instances from any
 * other section kind are refused.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentSection
{
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;

    internal class DocumentSectionAbbreviationInstanceAggregator
        : DocumentSectionSubjectInstanceAggregator<IAbbreviationDefinition, IAbbreviationsDocumentSection>
    {
        internal DocumentSectionAbbreviationInstanceAggregator(MicroEngineDocument<SequentialTokenPlus> document, System.Collections.Generic.IDictionary<DocumentSectionKind, IAbbreviationsDocumentSection> documentSections)
            : base(document, documentSections)
        { }

        /// <summary>
        /// Returns true only when the instance reached a section collection and that collection
        /// accepted it; null arguments and unsupported section kinds give false.
        /// </summary>
        public override bool AddInstance<TInstance>(IAbbreviationDefinition subjectDefinition, TInstance instance)
        {
            if (subjectDefinition != null && instance != null)
            {
                var sectionKind = BaseDocumentSection<IAbbreviationDefinition>.GetTokenDocumentSectionKind(Document, instance.Tokens);
                switch (sectionKind)
                {
                    case DocumentSectionKind.Body:
                    case DocumentSectionKind.Synopsis:
                    case DocumentSectionKind.ExecutiveSummary:
                    case DocumentSectionKind.Appendix:
                        // Appendix has no collection of its own here, so its instances join
                        // Body's; for example, an abbreviation used in an appendix counts as a
                        // Body usage.
                        if (sectionKind == DocumentSectionKind.Appendix) { sectionKind = DocumentSectionKind.Body; }
                        var documentSection = GetDocumentSection(sectionKind);
                        if (documentSection != null) { return documentSection.AddInstance(subjectDefinition, instance); }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the collection for the kind, or creates it and stores it back into the shared
        /// dictionary, so later calls for the same kind reuse it. A key whose stored value is null
        /// is also replaced.
        /// </summary>
        private IAbbreviationsDocumentSection GetDocumentSection(DocumentSectionKind sectionKind)
        {
            if(SubjectInstanceDestinations != null) { 
            if (!SubjectInstanceDestinations.TryGetValue(sectionKind, out var section) || section == null)
            {
                section = BaseAbbreviationsDocumentSection.CreateDocumentSection(sectionKind);
                SubjectInstanceDestinations[sectionKind] = section;
            }
            return section;
        }
              // With no destination dictionary there is nowhere to put a section, so the caller's
              // AddInstance reports false.
              return null ;
        }
    }
}
