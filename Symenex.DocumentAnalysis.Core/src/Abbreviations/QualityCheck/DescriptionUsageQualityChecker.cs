/*
 * Decides which usage finding a spelled-out (description) occurrence of an abbreviation gets, from
 * the definition's preferred instance form, the shared QC state and where the text sits, and then
 * records spacing or subscript inconsistencies. Findings pile up in the IUsageQcState passed in,
 * so the order in which occurrences are checked matters. Only the form finding is returned and
 * passed to the markup helper. Inconsistency findings are stored in the state only.
 */
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;


namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal static class DescriptionUsageQualityChecker
    {
        /// <summary>
        /// Shared by every call, so its FoundInZone value reflects only the most recent Validate.
        /// </summary>
        private static InDescriptionAllowedZone InDescriptionAllowedZoneRule { get; } = new InDescriptionAllowedZone();

        internal static ITokenResult Check(IAbbreviationDescriptionInstance instance, IAbbreviationDefinition subjectDefinition, IUsageQcState qcState)
        {
            ITokenResult result = null;

            // AlwaysExpand definitions accept the spelled-out form anywhere, so no form finding is
            // raised for them.
            if (subjectDefinition.InstanceForm != AbbreviationInstanceForm.AlwaysExpand)
            {
                switch (subjectDefinition.InstanceForm)
                {
                    case AbbreviationInstanceForm.AlwaysAbbreviate:
                        result = qcState.AddResult(instance, EGroupName.FirstUsageAbbreviated,
                            Properties.Resources.AbbreviationUsageQCAbbreviateAlways);
                        break;

                    default:
                        // InlineDefinedCandidateFound also turns true once a FirstUsageNotInline
                        // result exists, so only the first non-heading description is flagged
                        // here; later ones fall through to the zone check.
                        if (!qcState.InlineDefinedCandidateFound && !SubjectHelpers.IsLikelyInHeading(instance))
                        {
                            result = qcState.AddResult(instance, EGroupName.FirstUsageNotInline,
                                Properties.Resources.AbbreviationUsageQCDefineInlineFirstUsage);
                        }
                        else
                        {
                            // Outside the allowed zones (sentence start, list start, headings, a
                            // unit after a number), a later spelled-out occurrence gets the
                            // abbreviate-subsequent-uses message.
                            if (!InDescriptionAllowedZoneRule.Validate(instance))
                            {
                                result = qcState.AddResult(instance, EGroupName.FirstUsageAbbreviated,
                                    Properties.Resources.AbbreviationUsageQCAbbreviateSubsequentUses);
                            }
                        }
                        break;
                }
            }

            if (instance.Inconsistencies != InconsistencyKind.None)
            {
                IUsageQualityCheckResult spaceResult = null;
                if (instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSpace))
                    spaceResult = qcState.AddResult(instance, EGroupName.Inconsistency,
                        Properties.Resources.AbbreviationUsageQCMissingSpace);
                if (instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSubscript))
                {
                    // When both flags are set, the subscript message overwrites the message on the
                    // result just returned for the missing space, instead of adding a second
                    // entry.
                    if (spaceResult == null) 
                    qcState.AddResult(instance, EGroupName.Inconsistency,
                        Properties.Resources.AbbreviationUsageQCMissingSubscript);
                    else
                        spaceResult.Message = Properties.Resources.AbbreviationUsageQCMissingSubscript;

                }
            }

            AbbreviationHelpers.ApplyMarkupsForDescriptionInstance(instance, result, subjectDefinition);

            return result;
        }

 
    }
}
