using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Subjects.DocumentSection
{
    /// <summary>
    /// Base class for subject instance aggregation based upon a document section.
    /// </summary>
    internal abstract class DocumentSectionSubjectInstanceAggregator<TSubject, TDocumentSection> : ISubjectInstanceAggregator<TSubject>
        where TSubject : ISubject
        where TDocumentSection : ISubjectInstanceAggregator<TSubject>
    {
        /// <summary>
        /// Placeholder to aggregate <see cref="ISubjectInstance"/>s.
        /// </summary>
        /// <typeparam name="TInstance">The type of <see cref="ISubjectInstance"/> being added.</typeparam>
        /// <param name="subject">The <see cref="ISubject" /> to associate the instance with.</param>
        /// <param name="instance">The <see cref="ISubjectInstance" /> to associate with instance.</param>
        /// <returns></returns>
        public abstract bool AddInstance<TInstance>(TSubject subject, TInstance instance) where TInstance : ISubjectInstance;

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentSectionSubjectInstanceAggregator{TSubject, TDocumentSection}"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentSections">The <see cref="TDocumentSection"/>s.</param>
        /// <exception cref="ArgumentNullException">
        /// document
        /// or
        /// documentSections
        /// </exception>
        protected DocumentSectionSubjectInstanceAggregator(MicroEngineDocument<SequentialTokenPlus> document,
            IDictionary<DocumentSectionKind, TDocumentSection> documentSections)
        {
            // Both arguments are required; the dictionary is kept as given, not copied, so later
            // changes to it are visible here.
            Document = document ?? throw new ArgumentNullException(nameof(document));
            SubjectInstanceDestinations = documentSections ?? throw new ArgumentNullException(nameof(documentSections));
        }
        #endregion

        /// <summary>
        /// The document section kinds are resolved against this document.
        /// </summary>
        protected MicroEngineDocument<SequentialTokenPlus> Document { get; }
        /// <summary>
        /// Has a setter, so derived classes can replace the destination map after construction.
        /// </summary>
        protected IDictionary<DocumentSectionKind, TDocumentSection> SubjectInstanceDestinations { get; set; }
    }
}
