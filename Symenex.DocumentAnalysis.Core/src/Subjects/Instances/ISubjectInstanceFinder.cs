/*
 * Declares a finder that locates instances of one subject and returns them in a collection bound
 * to that subject.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    using DocumentSection;

    internal interface ISubjectInstanceFinder<TSubject, TInstance, out TSubjectInstanceCollection>
        where TSubject : ISubject
        where TInstance : ISubjectInstance
        where TSubjectInstanceCollection : ISubjectInstanceCollection<TSubject, TInstance>
    {
        /// <summary>
        /// The aggregator is typed on the same subject type as the search.
        /// </summary>
        TSubjectInstanceCollection FindInstances(TSubject subject, ISubjectInstanceAggregator<TSubject> instanceAggregator);
    }
}
