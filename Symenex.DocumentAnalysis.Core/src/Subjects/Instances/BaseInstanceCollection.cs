/*
 * Adds a live read-only view and an optional sort to the list-backed collection of subject
 * instances.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    internal class BaseInstanceCollection<TInstance> : BaseCollection<TInstance>, IInstanceCollection<TInstance> where TInstance : ISubjectInstance
    {
        internal BaseInstanceCollection(int initialCapacity = 0) : base(initialCapacity) { }
        internal BaseInstanceCollection(IEnumerable<TInstance> collection) : base(collection) { }

        public IReadOnlyCollection<TInstance> AsReadOnly
        {
            get
            {
                // The wrapper reads the same list, so later Add or Remove calls show through it.
                return Collection.AsReadOnly();
            }
        }

        public void Sort(IComparer<TInstance> comparer = null)
        {
            // Without a comparer, List<T>.Sort falls back to Comparer<T>.Default, which throws
            // when the type has no IComparable<T>; this check makes such calls leave the order
            // unchanged instead.
            if (comparer != null
                || typeof(TInstance) is IComparer<TInstance>
                || typeof(IComparable<TInstance>).IsAssignableFrom(typeof(TInstance)))
            {
                Collection.Sort(comparer);
            }
        }
    }
}
