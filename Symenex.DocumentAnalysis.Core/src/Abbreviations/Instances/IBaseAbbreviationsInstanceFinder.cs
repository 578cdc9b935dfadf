using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for finders of a definition's parts (abbreviation, description or the whole
    /// definition); found instances are aggregated by their definition.
    /// </summary>
    internal interface IBaseAbbreviationsInstanceFinder<TSubject, TInstance, TInstanceCollection>
        : IParentChildSubjectInstanceFinder<TSubject, IAbbreviationDefinition, TInstance, TInstanceCollection>
        where TSubject : ISubject
        where TInstance : ISubjectInstance
        where TInstanceCollection : ISubjectInstanceCollection<TSubject, TInstance>
    {
    }
}
