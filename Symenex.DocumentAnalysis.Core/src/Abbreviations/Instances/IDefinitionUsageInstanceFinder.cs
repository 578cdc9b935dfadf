/*
 * A finder for definition-usage instances that combines the base abbreviations finder contract
 * with the parent-child finder contract.
 */
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for algorithms that find instances of abbreviation definitions in a document.
    /// </summary>
    internal interface IDefinitionUsageInstanceFinder :
        IBaseAbbreviationsInstanceFinder<IAbbreviationDefinition, IDefinitionUsageInstance, IDefinitionUsageInstanceCollection>,
        IParentChildSubjectInstanceFinder<IAbbreviationDefinition, IAbbreviationDefinition, IDefinitionUsageInstance, IDefinitionUsageInstanceCollection>
    {
        /// <summary>
        /// The new modifier hides any inherited FindInstances with this signature, so a call
        /// through this interface binds here and returns IDefinitionUsageInstanceCollection.
        /// </summary>
        new IDefinitionUsageInstanceCollection FindInstances(IAbbreviationDefinition subject, ISubjectInstanceAggregator<IAbbreviationDefinition> documentSection);
    }
}
