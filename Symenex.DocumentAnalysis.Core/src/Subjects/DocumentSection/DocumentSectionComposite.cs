using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Subjects.DocumentSection
{
    /// <summary>
    /// Holds per-section aggregators keyed by section kind and forwards instances to whichever
    /// aggregator is currently set.
    /// </summary>
    internal abstract class DocumentSectionComposite<TSubject, TDocumentSection>
        where TSubject : ISubject
        where TDocumentSection : ISubjectInstanceAggregator<TSubject>
    {
        /// <summary>
        /// When this is null, AddInstance always returns false, so finders using the composite keep
        /// nothing.
        /// </summary>
        protected ISubjectInstanceAggregator<TSubject> SubjectInstanceAggregator;

        /// <summary>
        /// Maps a section kind to its section aggregator.
        /// </summary>
        protected abstract TDocumentSection GetDocumentSection(DocumentSectionKind sectionKind);
        protected MicroEngineDocument<SequentialTokenPlus> Document { get; }
        protected IEnumerable<TSubject> Subjects { get; }
        /// <summary>
        /// Starts empty and is shared through the property, so entries added to it are seen by all
        /// users of this composite.
        /// </summary>
        protected IDictionary<DocumentSectionKind, TDocumentSection> DocumentSections { get; } = new Dictionary<DocumentSectionKind, TDocumentSection>();

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentSectionComposite{TSubject,TDocumentSection}"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="subjects">The subjects.</param>
        /// <exception cref="ArgumentNullException">
        /// document
        /// or
        /// subjects
        /// </exception>
        protected DocumentSectionComposite(MicroEngineDocument<SequentialTokenPlus> document, IEnumerable<TSubject> subjects)
        {
            // Both arguments are required and throw ArgumentNullException when null.
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Subjects = subjects ?? throw new ArgumentNullException(nameof(subjects));
        }

        #endregion

        #region ISubjectInstanceAggregator<TSubject>

        /// <summary>
        /// Aggregates the <paramref name="instance" /> by an implementing <see cref="ISubject" />.
        /// </summary>
        /// <typeparam name="TInstance">The type of <see cref="ISubjectInstance" /> being added.</typeparam>
        /// <param name="subjectDefinition">The <see cref="TSubject" /> to associate the <paramref name="instance"/> with.</param>
        /// <param name="instance">The <see cref="ISubjectInstance" /> to add.</param>
        /// <returns>
        ///   <c>true</c> if added; otherwise, <c>false</c>.
        /// </returns>
        public bool AddInstance<TInstance>(TSubject subjectDefinition, TInstance instance) where TInstance : ISubjectInstance
        {
            //  If a section instance handler does not exist, yield no instance added...
            return SubjectInstanceAggregator != null && SubjectInstanceAggregator.AddInstance(subjectDefinition, instance);
        }
        #endregion
    }
}
