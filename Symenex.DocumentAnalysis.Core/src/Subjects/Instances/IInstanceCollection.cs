/*
 * Extends an ordinary mutable collection of subject instances with a read-only view and in-place
 * sorting.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using System.Collections.Generic;

    internal interface IInstanceCollection<TInstance> : ICollection<TInstance> where TInstance : ISubjectInstance
    {
        IReadOnlyCollection<TInstance> AsReadOnly { get; }

        /// <summary>
        /// The comparer defaults to null, so callers may sort without supplying one.
        /// </summary>
        void Sort(IComparer<TInstance> comparer = null);
    }
}
