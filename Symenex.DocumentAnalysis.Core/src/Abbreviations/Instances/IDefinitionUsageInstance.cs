using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for places where a definition is used again in the text, such as "Full Name (FN)".
    /// </summary>
    internal interface IDefinitionUsageInstance : ISubjectInstance, IAbbreviationDefinition
    {
    }
}
