using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for collections of instances of an abbreviation.
    /// </summary>
    internal interface IDefinitionUsageInstanceCollection
        : ISubjectInstanceCollection<IAbbreviationDefinition, IDefinitionUsageInstance>
    {
        /// <summary>
        /// Definition whose usages are collected here.
        /// </summary>
        IAbbreviationDefinition Definition { get; }
    }
}
