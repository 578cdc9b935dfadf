/*
 * Inverts ExcludedFromLoa: an abbreviation passes unless its definition is AlwaysExclude or a
 * table-footnote definition, so one with no definition passes.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class NotExcludedFromLoa : IQCRule<IAbbreviation>
    {
        internal NotExcludedFromLoa(IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
        {
            // A null map makes ExcludedFromLoa's constructor throw, so this rule cannot be built
            // without definitions.
            ExcludedFromLoa = new ExcludedFromLoa(abbreviationDefinitions);
        }

        private ExcludedFromLoa ExcludedFromLoa { get; }
        public string FailureMessage { get; } = string.Empty;

        public bool Validate(IAbbreviation abbreviation)
        {
            return !ExcludedFromLoa.Validate(abbreviation);
        }
    }
}
