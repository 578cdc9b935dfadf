/*
 * A token result for an abbreviation usage check. It can carry a message, and subject instances
 * can be added to it. Every add method returns an IUsageQualityCheckResult, so calls can be
 * chained. The message is optional on each add.
 */
using Microsoft.Win32;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults
{
    internal interface IUsageQualityCheckResult : ITokenResult
    {
        [DataMember(EmitDefaultValue = false)]
        String Message { get; set; }

        ITokenResultPhrase LastTokenResultPhrase { get; }

        IUsageQualityCheckResult AddAbbreviateInstance(ISubjectInstance instance, String message = null);

        IUsageQualityCheckResult AddDefineInlineInstance(ISubjectInstance instance, String message = null);

        IUsageQualityCheckResult AddExpandInstance(ISubjectInstance instance, String message = null);

        IUsageQualityCheckResult AddUnknownInstance(ISubjectInstance instance, String message = null);

        /// <summary>
        /// Unlike the four subject-instance adders, this one takes raw tokens and names the
        /// EGroupName category explicitly.
        /// </summary>
        IUsageQualityCheckResult AddInstance(IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, String message = null);

        void SetDisplayText(IEnumerable<IToken> displayText);
    }
}
