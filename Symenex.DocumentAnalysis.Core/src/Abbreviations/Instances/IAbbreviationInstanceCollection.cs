using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for collections of instances of an abbreviation.
    /// </summary>
    internal interface IAbbreviationInstanceCollection : ISubjectInstanceCollection<IAbbreviation, IAbbreviationInstance>
    {
        /// <summary>
        /// Definition that owns these abbreviation instances.
        /// </summary>
        IAbbreviationDefinition Definition { get; }
    }
}
