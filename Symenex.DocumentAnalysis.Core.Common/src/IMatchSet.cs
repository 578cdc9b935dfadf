/*
 * Holds analysis findings as settable lists of TokenResult, one list for each kind of finding. The
 * lists fall into recognised entities, defined-term checks, ordering and capitalization checks,
 * section references, numbering inconsistencies and Oxford comma suggestions.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public interface IMatchSet
    {
        /// <summary>
        /// Recognised entity instances: dates, locations, references, person and company names,
        /// currency, numbering and legislation.
        /// </summary>
        List<TokenResult> Dates { get; set; }
        List<TokenResult> Locations { get; set; }
        List<TokenResult> References { get; set; }
        List<TokenResult> PersonNames { get; set; }
        List<TokenResult> CompanyNames { get; set; }
        List<TokenResult> CurrencyInstances { get; set; }
        List<TokenResult> NumberingInstances { get; set; }
        List<TokenResult> Legislations { get; set; }

        /// <summary>
        /// Defined-term findings, from plain uses and definitions through to duplicated, unused and
        /// undefined terms.
        /// </summary>
        List<TokenResult> TermInstances { get; set; }
        List<TokenResult> TermDefinitions { get; set; }
        List<TokenResult> DuplicatedTerms { get; set; }
        List<TokenResult> DefinedNotUsedTerms { get; set; }
        List<TokenResult> UsedBeforeDefinedTerms { get; set; }
        List<TokenResult> UsedButNotDefinedTerms { get; set; }

        List<TokenResult> OutOfAlphabeticalOrderTerms { get; set; }
        List<TokenResult> InconsistentCapitalizedInstances { get; set; }
        List<TokenResult> InconsistentCapitalizedTermDefinitions { get; set; }

        /// <summary>
        /// Section references that were found, plus those not found, out of date or pointing to
        /// external documents.
        /// </summary>
        List<TokenResult> SectionReferences { get; set; }
        List<TokenResult> SectionReferencesNotFound { get; set; }
        List<TokenResult> SectionReferencesOutOfDate { get; set; }
        List<TokenResult> SectionReferencesExternalDocuments { get; set; }

        /// <summary>
        /// Numbering inconsistencies, split into five lists by kind.
        /// </summary>
        List<TokenResult> NumberingInconsistentIncompatibleFormat { get; set; }
        List<TokenResult> NumberingInconsistentNonStartingValue { get; set; }
        List<TokenResult> NumberingInconsistentOutOfOrder { get; set; }
        List<TokenResult> NumberingInconsistentSkippedValue { get; set; }
        List<TokenResult> NumberingInconsistentRepeated { get; set; }

        List<TokenResult> OxfordCommaSuggestions { get; set; }
    }
}
