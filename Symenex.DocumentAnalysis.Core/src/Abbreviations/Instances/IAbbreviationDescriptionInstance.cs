using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for instances of an abbreviation description.
    /// </summary>
    internal interface IAbbreviationDescriptionInstance : ISubjectInstance, IAbbreviationDescription, IEquatable<IAbbreviationDescriptionInstance>
    {
        /// <summary>
        /// Form in which this description instance appears in the text.
        /// </summary>
        InstanceFormKind InstanceForm { get; }
    }
}
