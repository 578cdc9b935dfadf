/*
 * An instance collection for abbreviation definitions. It exposes the first definition usage, and
 * counts abbreviation, description and inline-defined instances separately.
 */
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for collections of instances of an abbreviation.
    /// </summary>
    internal interface IBaseAbbreviationsInstanceCollection
        : ISubjectInstanceCollection<IAbbreviationDefinition>
    {
        IDefinitionUsageInstance FirstDefinitionUsage { get; }

        Int32 AbbreviationInstanceCount { get; }
        Int32 DescriptionInstanceCount { get; }
        Int32 InlineDefinedInstanceCount { get; }
    }
}
