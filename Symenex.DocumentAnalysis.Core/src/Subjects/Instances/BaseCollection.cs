/*
 * Provides a base collection that keeps its items in a List<T> and forwards each ICollection<T>
 * member to it, so derived collections only add behaviour and reach the items through the
 * protected Collection property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    internal abstract class BaseCollection<T> : ICollection<T>
    {
        protected List<T> Collection { get; }

        internal BaseCollection(int initialCapacity = 0)
        {
            Collection = new List<T>(initialCapacity);
        }

        /// <summary>
        /// The items are copied into a new list, so later changes to the source sequence do not
        /// show here; a null source makes List&lt;T&gt; throw ArgumentNullException.
        /// </summary>
        internal BaseCollection(IEnumerable<T> collection)
        {
            Collection = new List<T>(collection);
        }

        public int Count => Collection.Count;

        /// <summary>
        /// A List&lt;T&gt; seen as ICollection&lt;T&gt; reports false, so Add, Remove and Clear are
        /// always allowed.
        /// </summary>
        public bool IsReadOnly => ((ICollection<T>)Collection).IsReadOnly;

        public void Add(T item)
        {
            Collection.Add(item);
        }

        public void Clear()
        {
            Collection.Clear();
        }

        public bool Contains(T item)
        {
            return Collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Collection.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return Collection.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Collection.GetEnumerator();
        }
    }
}
