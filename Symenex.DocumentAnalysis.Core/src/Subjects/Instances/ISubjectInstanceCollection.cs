/*
 * Declares two collection shapes bound to one subject. The first exposes untyped instances
 * read-only and has its own add and sort methods. The second builds on the typed instance
 * collection.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using System.Collections.Generic;

    internal interface ISubjectInstanceCollection<out TSubject> where TSubject : ISubject
    {
        TSubject Subject { get; }

        IReadOnlyCollection<ISubjectInstance> Instances { get; }

        void AddInstance(ISubjectInstance instance);

        void Sort(IComparer<ISubjectInstance> comparer = null);
    }

    /// <summary>
    /// Unlike the first form, this one is itself a mutable collection of typed instances.
    /// </summary>
    internal interface ISubjectInstanceCollection<out TSubject, TInstance> : IInstanceCollection<TInstance>
        where TSubject : ISubject
        where TInstance : ISubjectInstance
    {
        TSubject Subject { get; }
    }
}
