using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    /// <summary>
    /// Contract for algorithms that find instances of phrases in a document.
    /// </summary>
    internal interface IPhraseInstanceFinder : ISubjectInstanceFinder<IPhrase, IPhraseInstance, IPhraseInstanceCollection>
    {
    }
}
