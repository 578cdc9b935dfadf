using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for collections of instances of an abbreviation.
    /// </summary>
    internal interface IDescriptionInstanceCollection : ISubjectInstanceCollection<IAbbreviationDescription, IAbbreviationDescriptionInstance>
    {
        /// <summary>
        /// Definition that owns these description instances.
        /// </summary>
        IAbbreviationDefinition Definition { get; }
    }
}
