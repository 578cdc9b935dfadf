using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    /// <summary>
    /// Contract for matched occurrences of a phrase in the document.
    /// </summary>
    internal interface IPhraseInstance : ISubjectInstance, IPhrase
    {
    }
}
