/*
 * Declares a finder that collects instances of a child subject found within a parent subject and
 * returns a collection bound to the child.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using DocumentSection;

    internal interface IParentChildSubjectInstanceFinder<in TChild, TParent, TInstance, out TSubjectInstanceCollection>
        where TChild : ISubject
        where TParent : ISubject
        where TInstance : ISubjectInstance
        where TSubjectInstanceCollection : ISubjectInstanceCollection<TChild, TInstance>
    {
        /// <summary>
        /// The aggregator is typed on the parent, so its AddInstance takes the parent subject
        /// rather than the child.
        /// </summary>
        TSubjectInstanceCollection FindInstances(TChild child, TParent parent, ISubjectInstanceAggregator<TParent> instanceAggregator);
    }
}
