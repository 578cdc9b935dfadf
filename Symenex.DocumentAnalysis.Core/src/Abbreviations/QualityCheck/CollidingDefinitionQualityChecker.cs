/*
 * Records an abbreviation occurrence that collides with another definition. It adds the occurrence
 * to the shared usage QC state under the MultipleDefinition group and returns that group's result.
 */
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal static class CollidingDefinitionQualityChecker
    {
        internal static ITokenResult Check(ISubjectInstance instance, IAbbreviationDefinition subjectDefinition, IUsageQcState qcState)
        {
            return qcState.AddResult(instance, EGroupName.MultipleDefinition, Properties.Resources.AbbreviationMasterListQCMultipleDefinitions);
        }
    }
}
