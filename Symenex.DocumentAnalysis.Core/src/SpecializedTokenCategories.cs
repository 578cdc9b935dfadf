/*
 * Holds the category-name sets and constants that other code uses to decide which tokens to
 * exclude or treat specially. Every set is a public static readonly HashSet, so the field cannot
 * be reassigned but its contents can still be changed by any caller. The sets are built when the
 * class is first used, in the order they are declared. One set, IncludeInOxfordCommaWord, is built
 * by copying another, so that field order matters.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    public static class SpecializedTokenCategories
    {
        /// <summary>
        /// Categories whose tokens are left out of results. These include table-of-contents,
        /// table-of-authorities, header/footer and typed-list content.
        /// </summary>
        public static readonly HashSet<string> ExcludedFromResults = new HashSet<string>() {"Toc", "Toa", "TocTyped", "HeaderFooter", "ListTyped"};

        /// <summary>
        /// This is narrower than ExcludedFromResults: it holds only the two table-of-contents
        /// categories. Table-of-authorities, header/footer and typed-list tokens still count for
        /// case-name results.
        /// </summary>
        public static readonly HashSet<string> ExcludedFromCaseNameResults = new HashSet<string>() {"Toc", "TocTyped"};
        
        /// <summary>
        /// An empty set for callers that need to exclude nothing. It must stay empty because it is
        /// shared and mutable.
        /// </summary>
        public static readonly HashSet<string> ExcludedFromResultsEmpty = new HashSet<string>();

        /// <summary>
        /// These sets use the default string comparer, which is case-sensitive. A category must
        /// match exactly, so "conditionallyuppercase" would not be found.
        /// </summary>
        public static readonly HashSet<string> ConditionalCategories = new HashSet<string>() { "ConditionallyCapitalized", "ConditionallyMixedCase", "ConditionallyUppercase" };

        /// <summary>
        /// Holds a single entry, "Date", so a lookup here is the same as comparing with that one
        /// string.
        /// </summary>
        public static readonly HashSet<string> CurrencyNotCategories = new HashSet<string>() {"Date"};

        /// <summary>
        /// This field must stay declared above IncludeInOxfordCommaWord. Static fields start in
        /// textual order, so moving it below would pass null to that copy and the class would fail
        /// to start.
        /// </summary>
        public static readonly HashSet<string> ExcludedFromOxfordCommaTriggers = new HashSet<string>() { "PersonsName", "Date", "CompanyName", "Address", "Negotiable", "Currency", "Legislation" };

        /// <summary>
        /// This is a copy of the Oxford-comma exclusions with "Word" added. Later changes to the
        /// source set are not reflected here.
        /// </summary>
        public static readonly HashSet<string> IncludeInOxfordCommaWord = new HashSet<string>(ExcludedFromOxfordCommaTriggers) { "Word" };

        /// <summary>
        /// These are literal strings, so they agree with the Capitalized and Uppercase constants
        /// below only while TokenCategory keeps the same spellings.
        /// </summary>
        public static readonly HashSet<string> CapitalizedUppercase = new HashSet<string> {"Capitalized", "Uppercase"};

        /// <summary>
        /// Single category names, the same strings as <see cref="TokenCategory"/> gives them.
        /// </summary>
        public const string Capitalized = TokenCategory.Capitalized;
        /// <summary>
        /// Because these are const, each assembly that uses them copies the value when it is built.
        /// A change in TokenCategory reaches that code only after it is rebuilt.
        /// </summary>
        public const string Lowercase = TokenCategory.Lowercase;
        public const string MixedCase = TokenCategory.MixedCase;
        public const string Uppercase = TokenCategory.Uppercase;
        public const string Word = TokenCategory.Word;
        public const string Preposition = TokenCategory.Preposition;
        public const string NumberingTyped = TokenCategory.NumberingTyped;
        public const string TermDefinition = TokenCategory.TermDefinition;
        public const string TermDefinitionALike = TokenCategory.TermDefinitionALike;
        public const string TermDefinitionDescription = TokenCategory.TermDefinitionDescription;
        public const string TermInstance = TokenCategory.TermInstance;
        public const string TermInstanceALike = TokenCategory.TermInstanceALike;
        public const string TermInconsistentCapsCandidateExclusion = TokenCategory.TermInconsistentCapsCandidateExclusion;
        public const string TermInconsistentCapsPhraseExclusion = TokenCategory.TermInconsistentCapsPhraseExclusion;
        public const string UsAddressState = TokenCategory.UsAddressState;
        public const string UsAddressStateCode = TokenCategory.UsAddressStateCode;
        /// <summary>
        /// The DepartmentAndAgency names are one stop-word category plus seven part categories with
        /// different suffixes, each taken straight from TokenCategory.
        /// </summary>
        public const string DepartmentAndAgencyStopWord = TokenCategory.DepartmentAndAgencyStopWord;
        public const string DepartmentAndAgencyPartAus = TokenCategory.DepartmentAndAgencyPartAus;
        public const string DepartmentAndAgencyPartCa = TokenCategory.DepartmentAndAgencyPartCa;
        public const string DepartmentAndAgencyPartEu = TokenCategory.DepartmentAndAgencyPartEu;
        public const string DepartmentAndAgencyPartNon = TokenCategory.DepartmentAndAgencyPartNon;
        public const string DepartmentAndAgencyPartUk = TokenCategory.DepartmentAndAgencyPartUk;
        public const string DepartmentAndAgencyPartUn = TokenCategory.DepartmentAndAgencyPartUn;
        public const string DepartmentAndAgencyPartUs = TokenCategory.DepartmentAndAgencyPartUs;
    }
}
