/*
 * Tells whether an abbreviation must be kept out of the list of abbreviations, by looking it up in
 * the definitions dictionary given at construction.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    class ExcludedFromLoa : IQCRule<IAbbreviation>
    {
        public string FailureMessage { get; } = string.Empty;

        internal ExcludedFromLoa(IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> abbreviationDefinitions)
        {
            // A null dictionary is rejected here, so Validate always has a map to search.
            if (abbreviationDefinitions == null) throw new ArgumentNullException();
            AbbreviationQcProperties = abbreviationDefinitions;
        }

        private IReadOnlyDictionary<IAbbreviation, IAbbreviationDefinition> AbbreviationQcProperties { get; }

        public bool Validate(IAbbreviation abbreviation)
        {
            IAbbreviationDefinition definition = null;
            AbbreviationQcProperties?.TryGetValue(abbreviation, out definition);

            // Reads as (definition found and AlwaysExclude) or table-footnote definition; an
            // abbreviation with no definition yields false, because the is test fails on null.
            return definition != null && definition.LoaInclusion == AbbreviationLoaInclusion.AlwaysExclude ||
                   definition is TableFootnoteAbbreviationDefinition;
        }
    }
}
