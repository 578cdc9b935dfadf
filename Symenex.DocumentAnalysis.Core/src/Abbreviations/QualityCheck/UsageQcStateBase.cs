/*
 * Base for the per-definition usage QC state: it keeps one result per EGroupName and lets
 * subclasses decide how the first result in a group is built. Checkers call AddResult for each
 * occurrence. The first call for a group goes to OnFirstInstanceAdded, and later calls append to
 * the stored result. It also tracks whether a proper inline definition or a first-usage-not-inline
 * finding has been seen, which DescriptionUsageQualityChecker reads.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal abstract class UsageQcStateBase : IUsageQcState
    {
        public Dictionary<EGroupName, IUsageQualityCheckResult> AllResults { get; } = new Dictionary<EGroupName, IUsageQualityCheckResult>();

        protected UsageQcStateBase(IAbbreviationDefinition definition)
        {
            if (definition == null) throw new NullReferenceException(nameof(definition));
            AbbreviationDefinition = definition;
        }

        private IDefinitionUsageInstance _properInlineDefinedUsage;

        public IDefinitionUsageInstance ProperInlineDefinedUsage
        {
            get { return _properInlineDefinedUsage; }
            set
            {
                // The hook runs before the field changes, so an override that reads the property
                // still sees the old value.
                OnProperInlineDefinedUsageSet(value);
                _properInlineDefinedUsage = value;
            }
        }

        public bool InlineDefinedCandidateFound
        {
            get
            {
                // Also true once a FirstUsageNotInline finding exists, so the description checker
                // raises that finding only for the first qualifying occurrence.
                if (ProperInlineDefinedUsage != null) return true;
                IUsageQualityCheckResult result;
                AllResults.TryGetValue(EGroupName.FirstUsageNotInline, out result);
                return result != null;
            }
        }

        protected IAbbreviationDefinition AbbreviationDefinition { get; }
        protected IEnumerable<IToken> ResultAnchor { get; set; }

        public virtual IUsageQualityCheckResult AddResult(ISubjectInstance instance, EGroupName categoryGroupName, string message)
        {
            IUsageQualityCheckResult result;
            if (AllResults.TryGetValue(categoryGroupName, out result) && result != null)
            {
                // The value returned by AddInstance goes back to the caller, while the dictionary
                // keeps the result created for the group's first instance.
                result = result.AddInstance(instance.Tokens, categoryGroupName, message);
            }
            else
            {
                result = this.OnFirstInstanceAdded(instance.Tokens, categoryGroupName, message);
                // A null result from the subclass is not stored, so the next call for that group
                // tries OnFirstInstanceAdded again.
                if (result != null) AllResults.Add(categoryGroupName, result);
            }

            return result;
        }

        protected abstract IUsageQualityCheckResult OnFirstInstanceAdded(
            IEnumerable<IToken> instanceTokens, EGroupName categoryGroupName, string message);

        protected virtual void OnProperInlineDefinedUsageSet(IDefinitionUsageInstance inlineDefinedUsage)
        {
        }
    }

}
