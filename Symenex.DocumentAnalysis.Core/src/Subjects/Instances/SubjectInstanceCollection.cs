using System;
using System.Collections.Generic;
using static Symenex.DocumentAnalysis.Core.Subjects.Comparers;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    /// <summary>
    /// A generic container for <see cref="ISubjectInstance"/>s which are scoped on an  <see cref="ISubject"/>.
    /// </summary>
    /// <typeparam name="TSubject">The Type of an <see cref="ISubject"/> implementing type.</typeparam>
    internal class SubjectInstanceCollection<TSubject> : ISubjectInstanceCollection<TSubject> where TSubject : ISubject
    {
        /// <summary>
        /// Created lazily on first access through InternalInstances.
        /// </summary>
        private IInstanceCollection<ISubjectInstance> _instances;

        /// <summary>
        /// Default sort order used when Sort is called without a comparer.
        /// </summary>
        private IComparer<ISubjectInstance> Comparer { get; } = new SubjectComparer<ISubjectInstance>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SubjectInstanceCollection{TSubject}"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="subject"/> is <c>null</c>.</exception>
        public SubjectInstanceCollection(TSubject subject)
        {
            // Rejects only null; the subject is required because it identifies which subject this
            // collection holds.
            if (subject == null)
            {
                throw new ArgumentNullException(nameof(subject));
            }

            Subject = subject;
        }

        /// <summary>
        /// Gets the subject that this collection scopes found <see cref="ISubjectInstance"/>s upon.
        /// </summary>
        public TSubject Subject { get; }

        /// <summary>
        /// Gets an <see cref="IReadOnlyCollection{T}"/> of <see cref="ISubjectInstance"/>s
        /// </summary>
        public IReadOnlyCollection<ISubjectInstance> Instances
        {
            // Reading the list forces creation of the empty backing collection, so it is never
            // null.
            get { return InternalInstances.AsReadOnly; }
        }

        /// <summary>
        /// Gets the internal instance collection
        /// </summary>
        protected IInstanceCollection<ISubjectInstance> InternalInstances
        {
            // Starts with capacity 0, so subjects with no matches allocate as little as possible.
            get { return _instances ?? (_instances = new BaseInstanceCollection<ISubjectInstance>(0)); }
        }

        /// <summary>
        /// Adds an <see cref="ISubjectInstance"/> to the collection.
        /// </summary>
        /// <param name="instance">The <see cref="ISubjectInstance"/> to add.</param>
        public virtual void AddInstance(ISubjectInstance instance)
        {
            // Null instances are ignored without an error.
            if (instance != null)
            {
                InternalInstances.Add(instance);
            }
        }

        /// <summary>
        /// Sorts the instances in this collection based upon <paramref name="comparer" />.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        public virtual void Sort(IComparer<ISubjectInstance> comparer = null)
        {
            // A null comparer falls back to the SubjectComparer default.
            var compareTo = comparer ?? Comparer;
            InternalInstances.Sort(compareTo);
        }
    }
}
