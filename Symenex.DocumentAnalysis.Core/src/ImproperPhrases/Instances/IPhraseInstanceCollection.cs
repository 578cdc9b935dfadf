using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    /// <summary>
    /// Contract for the instances of one phrase.
    /// </summary>
    internal interface IPhraseInstanceCollection : ISubjectInstanceCollection<IPhrase, IPhraseInstance>
    {
    }
}
