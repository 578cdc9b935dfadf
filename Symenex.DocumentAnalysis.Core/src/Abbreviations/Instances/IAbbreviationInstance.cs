using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for occurrences of an abbreviation in the document.
    /// </summary>
    internal interface IAbbreviationInstance : ISubjectInstance, IAbbreviation
    {
    }
}
