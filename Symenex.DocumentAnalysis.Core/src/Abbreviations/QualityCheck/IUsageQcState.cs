/*
 * Working state for an abbreviation usage check. It holds results keyed by EGroupName, a settable
 * proper inline-defined usage, and whether an inline-defined candidate was found. AddResult files
 * an instance with a message under a category.
 */
using Microsoft.Win32;
using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal interface IUsageQcState
    {
        /// <summary>
        /// Dictionary keys are unique, so each EGroupName maps to at most one result.
        /// </summary>
        Dictionary<EGroupName, IUsageQualityCheckResult> AllResults { get; }

        IDefinitionUsageInstance ProperInlineDefinedUsage { get; set; }

        Boolean InlineDefinedCandidateFound { get; }

        IUsageQualityCheckResult AddResult(ISubjectInstance instance, EGroupName categoryGroupName, String message);
    }
}
