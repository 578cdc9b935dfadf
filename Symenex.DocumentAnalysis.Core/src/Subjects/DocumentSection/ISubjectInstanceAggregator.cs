/*
 * Declares a contract for adding a subject instance under a subject; it is contravariant in the
 * subject type.
 */
namespace Symenex.DocumentAnalysis.Core.Subjects.DocumentSection
{
    using Subjects.Instances;

    internal interface ISubjectInstanceAggregator<in TSubject> where TSubject : ISubject
    {
        bool AddInstance<TInstance>(TSubject subject, TInstance instance) where TInstance : ISubjectInstance;
    }
}
