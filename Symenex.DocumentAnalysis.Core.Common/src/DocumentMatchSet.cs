/*
 * Holds every kind of match found in a document, one public list per category, and lets callers
 * reach any category by its property name as well as directly. A static constructor reflects over
 * the type once and builds a name-to-property map, which the string indexer uses to read the
 * matching property from this instance. Every list starts null because nothing here creates them,
 * so whoever fills a category must assign a list first. Most categories hold TokenResult items,
 * but the definition groups and extended definitions use other element types, and the indexer
 * returns null for those.
 */
using System.Collections.Generic;
using System.Reflection;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DocumentMatchSet : IMatchSet
    {
        /// <summary>
        /// Keyed by exact property name with the default, case-sensitive string comparer; written
        /// only by the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> Properties;

        /// <summary>
        /// Runs once, before the type is first used; GetProperties with no binding flags returns
        /// the public properties, so each list below becomes reachable by its name, e.g. "Dates"
        /// maps to the Dates property.
        /// </summary>
        static DocumentMatchSet()
        {
            Properties = new Dictionary<string, PropertyInfo>();

            var props = typeof(DocumentMatchSet).GetProperties();
            foreach (var prop in props)
            {
                // Assigning through the indexer rather than calling Add means a repeated name
                // overwrites the earlier entry instead of throwing.
                if (prop != null)
                    Properties[prop.Name] = prop;
            }
        }

        /// <summary>
        /// Reads the named property from this instance. An unknown name throws
        /// KeyNotFoundException. A property whose type is not List&lt;TokenResult&gt;, e.g.
        /// "Sections", yields null through the as cast, and a list that was never assigned also
        /// yields null.
        /// </summary>
        public List<TokenResult> this[string setName] => Properties[setName].GetValue(this) as List<TokenResult>;

        #region Definitions

        #region Definitions candidates

        /// <summary>
        /// This list and every other list property starts null, so a caller must assign a list
        /// before adding tokens, and code reading a category must allow for null.
        /// </summary>
        public List<TokenResult> Dates { get; set; }

        public List<TokenResult> References { get; set; }

        public List<TokenResult> ReferenceClauses { get; set; }

        //people
        public List<TokenResult> PersonNames { get; set; }

        public List<TokenResult> PersonSimpleNames { get; set; }

        //company
        public List<TokenResult> CompanyNames { get; set; }

        //currency
        public List<TokenResult> CurrencyInstances { get; set; }

        //numbering
        public List<TokenResult> NumberingInstances { get; set; }

        //legislations
        public List<TokenResult> Legislations { get; set; }

        /// <summary>
        /// Each jurisdiction-suffixed list is a separate property beside the general Legislations
        /// list and is reached by its own name, e.g. this["LegislationsUk"]; nothing here copies
        /// tokens between the general and suffixed lists.
        /// </summary>
        public List<TokenResult> LegislationsUs { get; set; }

        public List<TokenResult> LegislationsUk { get; set; }

        public List<TokenResult> LegislationsCa { get; set; }

        public List<TokenResult> LegislationsAus { get; set; }

        public List<TokenResult> LegislationsNz { get; set; }

        public List<TokenResult> LegislationsUsState { get; set; }

        public List<TokenResult> LegislationsUsFederal { get; set; }

        //rules
        public List<TokenResult> Rules { get; set; }

        /// <summary>
        /// As with legislations, the suffixed rule lists are independent of Rules; filling one does
        /// not fill the others.
        /// </summary>
        public List<TokenResult> RulesUs { get; set; }

        public List<TokenResult> RulesUsState { get; set; }

        public List<TokenResult> RulesUsFederal { get; set; }

        #endregion

        #region Definitions main

        //phrases defined in this document
        public List<TokenResult> TermInstances { get; set; }

        /// <summary>
        /// TermInstances and TermDefinitions are separate lists, so the same phrase can have a
        /// definition token here and many instance tokens there.
        /// </summary>
        public List<TokenResult> TermDefinitions { get; set; }

        #endregion

        #region Definitions conflicts

        /// <summary>
        /// Each conflict category is its own list, and nothing here keeps them disjoint, so one
        /// token may appear in several conflict lists and in TermDefinitions at once.
        /// </summary>
        public List<TokenResult> DuplicatedTerms { get; set; }

        public List<TokenResult> DefinedNotUsedTerms { get; set; }

        public List<TokenResult> UsedBeforeDefinedTerms { get; set; }

        public List<TokenResult> UsedButNotDefinedTerms { get; set; }

        public List<TokenResult> OutOfAlphabeticalOrderTerms { get; set; }

        public List<TokenResult> InconsistentCapitalizedInstances { get; set; }
        public List<TokenResult> InconsistentCapitalizedTermDefinitions { get; set; }

        /// <summary>
        /// Unlike the token lists around them, Sections, Tables and TablesWithNoLabels hold
        /// DefinitionGroup trees and TermDefinitionsExtended holds DefinitionExtended items, so the
        /// string indexer returns null for these four names.
        /// </summary>
        public List<DefinitionGroup> Sections { get; set; }
        public List<DefinitionGroup> Tables { get; set; }
        public List<DefinitionGroup> TablesWithNoLabels { get; set; }
        /// <summary>
        /// Each entry adds a document id and a formatting-only flag to its token, which the plain
        /// TermDefinitions list does not carry.
        /// </summary>
        public List<DefinitionExtended> TermDefinitionsExtended { get; set; }

        #endregion

        #endregion

        #region Context List  

        public List<TokenResult> BusinessTitles { get; set; }

        public List<TokenResult> WorldLocations { get; set; }

        public List<TokenResult> WorldLanguages { get; set; }

        public List<TokenResult> DepartmentsAndAgencies { get; set; }

        public List<TokenResult> Holidays { get; set; }

        #endregion

        #region References

        public List<TokenResult> Miscellaneous { get; set; }

        /// <summary>
        /// The section-reference lists are independent categories; a reference placed in one, e.g.
        /// SectionReferencesNotFound, is not removed from SectionReferences by anything in this
        /// class.
        /// </summary>
        public List<TokenResult> SectionReferences { get; set; }        
        public List<TokenResult> SectionReferencesTyped { get; set; }
        public List<TokenResult> SectionReferencesNotFound { get; set; }
        public List<TokenResult> SectionReferencesOutOfDate { get; set; }
        public List<TokenResult> SectionReferencesExternalDocuments { get; set; }
        public List<TokenResult> SectionReferencesAmbiguous { get; set; }

        public List<TokenResult> SectionReferencesDefinitions { get; set; }
        public List<TokenResult> SectionReferencesDefinitionsTyped { get; set; }

        #endregion References

        #region Markup Errors and PII

        public List<TokenResult> SocialEmailUkHealth { get; set; }

        public List<TokenResult> PhoneNumbers { get; set; }

        public List<TokenResult> CreditCards { get; set; }

        public List<TokenResult> EditingMistakes { get; set; }     

        public List<TokenResult> ToaTyped { get; set; }

        public List<TokenResult> TocTyped { get; set; }

        public List<TokenResult> ListTyped { get; set; }

        #endregion

        public List<TokenResult> Locations { get; set; }
        public List<TokenResult> AddressesUs { get; set; }
        public List<TokenResult> AddressesUk { get; set; }
        public List<TokenResult> AddressesCa { get; set; }
        public List<TokenResult> AddressesNz { get; set; }
        public List<TokenResult> AddressesAu { get; set; }
        public List<TokenResult> AddressesIn { get; set; }
        public List<TokenResult> AddressesALike { get; set; }

        //targeted search
        //ABN numbers
        public List<TokenResult> AustralianBusinessNumbers { get; set; }

        //US Time Zones
        public List<TokenResult> UsTimeZones { get; set; }
        public List<TokenResult> Cultures { get; set; }

        //Policies and Standards
        public List<TokenResult> PoliciesAndStandards { get; set; }

        //Units
        public List<TokenResult> Units { get; set; }

        //WrittenNumbers
        public List<TokenResult> WrittenNumbers { get; set; }

        //Measurements
        public List<TokenResult> Measurements { get; set; }

        //Fractions
        public List<TokenResult> Fractions { get; set; }

        public List<TokenResult> Abbreviations { get; set; }

        public List<TokenResult> IncompletedItems { get; set; }

        public List<TokenResult> InconsistentPhrases { get; set; }

        /// <summary>
        /// Each numbering inconsistency kind has its own list, so one numbered item can be reported
        /// under several kinds.
        /// </summary>
        public List<TokenResult> NumberingInconsistentIncompatibleFormat { get; set; }
        public List<TokenResult> NumberingInconsistentNonStartingValue { get; set; }
        public List<TokenResult> NumberingInconsistentOutOfOrder { get; set; }
        public List<TokenResult> NumberingInconsistentSkippedValue { get; set; }
        public List<TokenResult> NumberingInconsistentRepeated { get; set; }
        public List<TokenResult> ReferencesHierarchy { get; set; }

        public List<TokenResult> ImproperPhrases { get; set; }
        public List<TokenResult> Citations { get; set; }
        public List<TokenResult> CitationsUs { get; set; }

        public List<TokenResult> CitationsReferencesUsFederal { get; set; }
        public List<TokenResult> CitationsReferencesUsState { get; set; }
        public List<TokenResult> CitationsAus { get; set; }
        public List<TokenResult> CitationsCa { get; set; }
        public List<TokenResult> CitationsNz { get; set; }
        public List<TokenResult> CitationsUk { get; set; }
        public List<TokenResult> CitationsUsCourtAndDate { get; set; }
        public List<TokenResult> OxfordCommaSuggestions { get; set; }
        public List<TokenResult> OxfordCommaHits { get; set; }
        public List<TokenResult> TaCodeCitations { get; set; }
        public List<TokenResult> TaCodeLegislation { get; set; }
        public List<TokenResult> TaCodeRules { get; set; }
        public List<TokenResult> TaCodeCustom { get; set; }
        public List<TokenResult> DocketNumberCandidates { get; set; }
        public List<TokenResult> CitationReporters { get; set; }
    }
}
