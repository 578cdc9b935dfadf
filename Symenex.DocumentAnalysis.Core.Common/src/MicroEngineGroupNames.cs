/*
 * Builds one process-wide catalogue of result categories and exposes it through several static
 * dictionaries. The static constructor first fills the enum-keyed table, one MicroEngineGroupName
 * record per entry. Each record gets two leading strings, an EGroupName, a fourth string, an
 * integer, a colour string and an EGroup section. Only after every entry is in place does a single
 * loop derive the string-keyed indexes from that table. Two of those indexes can also rebuild
 * themselves lazily when set to null. Everything is static and the dictionaries are mutable, so
 * every caller shares and can alter the same state.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// Static catalogue of every result category. Each category is built once, in the static
    /// constructor, and is then reachable through several dictionaries keyed by different fields of
    /// the same record.
    /// </summary>
    public static class MicroEngineGroupNames
    {
        /// <summary>
        /// A field initializer sets this, and the language runs it before the static constructor
        /// body, so "000" is already in place while the tables below are being filled. The field is
        /// neither const nor readonly. One assignment anywhere replaces the value for every caller
        /// in the process, and any comparison against it sees whatever was stored last.
        /// </summary>
        public static string DefaultGrooupId = "000";
        /// <summary>
        /// The static constructor runs before any member of this class is first used. By the time
        /// any caller reads a lookup, every dictionary has already been filled.
        /// </summary>
        static MicroEngineGroupNames()
        {
            // The primary table has to exist before any entry is written, because every indexer
            // assignment below reads this property. Only the property's setter is private, so
            // callers can still add, replace or remove entries through the returned dictionary.
            // Such changes reach GroupsByGroupNameId and GroupsByEngineName only after those are
            // set to null and rebuilt. GroupsByGroupId and GroupsByAbrName have no rebuild path
            // and keep what the closing loop put in them. If two enum members shared an underlying
            // value, they would land in one slot here, and the later assignment would win.
            GroupsByGroup = new Dictionary<EGroupName, MicroEngineGroupName>();
            // This map is created empty here and is filled only by the closing loop. Like the
            // other string-keyed maps, it uses the default string comparer, which is ordinal and
            // case-sensitive. A lookup must therefore match letter case exactly, and a lower-case
            // form of an existing key finds nothing.
            GroupsByGroupId = new Dictionary<string, MicroEngineGroupName>();
            // Only three dictionaries are constructed directly. The name-keyed and engine-keyed
            // indexes have no explicit creation here. Their backing fields start out null, so
            // their getters build them on first read, and that first read happens during the
            // closing loop.
            GroupsByAbrName = new Dictionary<string, MicroEngineGroupName>();
            // This set is filled independently of the table below. None of the engine names
            // registered in this class appear in it.
            UnchangeableMicroEngineNames = new HashSet<string>() { "MicroEngineRisk"};
            // organize based on level and append to end. Don't change existing numbers
            GroupsByGroup[EGroupName.CompanyName] = new MicroEngineGroupName("GRCN", "MicroEngineCompanyName", EGroupName.CompanyName, "CompanyName", 0, "wdColorSkyBlue", EGroup.Specifics);
            // Entries use the indexer rather than Add, so registering the same EGroupName twice
            // silently replaces the earlier record instead of throwing.
            GroupsByGroup[EGroupName.Currency] = new MicroEngineGroupName("GRC", "MicroEngineCurrency", EGroupName.Currency, "Currency", 1, "wdColorSkyBlue", EGroup.Specifics);
            // The SafetySummaryCalculations entry near the end passes the same second and fourth
            // strings as this one, "MicroEngineDates" and "Dates". Any index keyed by one of those
            // strings has a single slot for both records, and the survivor is whichever the
            // closing loop reaches later. The enum-keyed table still holds both, so look them up
            // by EGroupName when the exact record matters.
            GroupsByGroup[EGroupName.Dates] = new MicroEngineGroupName("GRD", "MicroEngineDates", EGroupName.Dates, "Dates", 2, "wdColorSkyBlue", EGroup.Specifics);
            // The Addresses entry added much later repeats this entry's second and fourth strings.
            // Their first strings differ ("GRUSA" against "GRUSAS"), so an index keyed by the
            // first string keeps both. Under the shared strings only one of the two can be found.
            GroupsByGroup[EGroupName.UsAddresses] = new MicroEngineGroupName("GRUSA", "MicroEngineUsAddresses", EGroupName.UsAddresses, "UsAddresses", 3, "wdColorSkyBlue", EGroup.Specifics);
            // PersonsNameUser, added among the later groups, repeats this entry's second and
            // fourth strings with its own first string "GRPNU". The same split applies: the two
            // records stay distinct under the first string but share one slot under the others.
            GroupsByGroup[EGroupName.PersonsName] = new MicroEngineGroupName("GRPN", "MicroEnginePersonsName", EGroupName.PersonsName, "PersonsName", 4, "wdColorSkyBlue", EGroup.Specifics);

            // Terms and Definitions group [550-799]
            GroupsByGroup[EGroupName.TermDefinitionInLine] = new MicroEngineGroupName("GRTDIL", "MicroEngineTermsDefinitions", EGroupName.TermDefinitionInLine, "TermDefinitionInLine", 5, "wdColorSkyBlue", EGroup.Definitions);
            // Eight entries pass "MicroEngineTermsDefinitions" as the second string, and
            // TableDefinitions also repeats this entry's fourth string. Editing either string on
            // this line alone moves this record to a different key in any index built from that
            // field. The other records sharing the string stay under the old key.
            GroupsByGroup[EGroupName.TermDefinitionSectionTable] = new MicroEngineGroupName("GRTDST", "MicroEngineTermsDefinitions", EGroupName.TermDefinitionSectionTable, "TermDefinitionSectionTable", 6, "wdColorSkyBlue", EGroup.Definitions);
            // From here the colour argument switches to "wdColorRed" for the problem-type entries.
            // Colours are plain strings, so the compiler checks neither spelling nor case. This
            // class does nothing to validate them, and a mistyped colour builds and runs.
            GroupsByGroup[EGroupName.TermDefinitionDuplicatedTerms] = new MicroEngineGroupName("GRDT", "MicroEngineDuplicatedTerms", EGroupName.TermDefinitionDuplicatedTerms, "TermDefinitionDuplicatedTerms", 7, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionDefinedNotUsed] = new MicroEngineGroupName("GRTDNU", "MicroEngineTermsDefinedNotUsed", EGroupName.TermDefinitionDefinedNotUsed, "TermDefinitionDefinedNotUsed", 8, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionUsedBeforeDefined] = new MicroEngineGroupName("GRTUBD", "MicroEngineTermsUsedBeforeDefined", EGroupName.TermDefinitionUsedBeforeDefined, "TermDefinitionUsedBeforeDefined", 9, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionInconsistentCapitalization] = new MicroEngineGroupName("GRDIC", "MicroEngineInconsistentCapitalization", EGroupName.TermDefinitionInconsistentCapitalization, "TermDefinitionInconsistentCapitalization", 10, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionInstanceInconsistentCapitalization] = new MicroEngineGroupName("GRIIC", "MicroEngineInstanceInconsistentCapitalization", EGroupName.TermDefinitionInstanceInconsistentCapitalization, "TermDefinitionInstanceInconsistentCapitalization", 11, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionOutOfAlphabeticalOrder] = new MicroEngineGroupName("GRSOOAO", "MicroEngineOutOfAlphabeticalOrder", EGroupName.TermDefinitionOutOfAlphabeticalOrder, "TermDefinitionOutOfAlphabeticalOrder", 12, "wdColorRed", EGroup.Definitions);
            // Its neighbours use EGroup.Definitions, but this entry is placed in EGroup.Ubnd. The
            // UndefinedUsage entry near the end repeats its second and fourth strings and the same
            // EGroup.Ubnd section. Both records therefore point at one section, and the
            // shared-string indexes keep only one of them.
            GroupsByGroup[EGroupName.TermDefinitionUsedNotDefined] = new MicroEngineGroupName("GRTUBND", "MicroEngineTermsUsedButNotDefined", EGroupName.TermDefinitionUsedNotDefined, "TermDefinitionUsedNotDefined", 13, "wdColorRed", EGroup.Ubnd);
            
            // Legislation and References group [800-1199]
            GroupsByGroup[EGroupName.LegislationReferencesUs] = new MicroEngineGroupName("GRLRUS", "MicroEngineDetectUsExtendedLegislations", EGroupName.LegislationReferencesUs, "LegislationReferencesUs", 14, "wdColorSkyBlue", EGroup.Legislation);
            // The bracketed range in the heading above does not describe the integers in this
            // block, which run from 14 to 27. The same holds for the other bracketed headings in
            // this constructor. Rely on the integer passed on each line as the value actually
            // stored, not on the ranges named in the headings.
            GroupsByGroup[EGroupName.DefinitionReferences] = new MicroEngineGroupName("GRDR", "MicroEngineDefinitionReferences", EGroupName.DefinitionReferences, "DefinitionReferences", 15, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferences] = new MicroEngineGroupName("GRSR", "MicroEngineSectionReferences", EGroupName.SectionReferences, "SectionReferences", 16, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ExternalDocumentReferences] = new MicroEngineGroupName("GREDR", "MicroEngineExternalDocumentReferences", EGroupName.ExternalDocumentReferences, "ExternalDocumentReferences", 17, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.AmbiguousSectionReferences] = new MicroEngineGroupName("GRASR", "MicroEngineAmbiguousSectionReferences", EGroupName.AmbiguousSectionReferences, "AmbiguousSectionReferences", 18, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferencesNotFound] = new MicroEngineGroupName("GRSRNF", "MicroEngineSectionReferencesNotFound", EGroupName.SectionReferencesNotFound, "SectionReferencesNotFound", 19, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferencesOutOfDate] = new MicroEngineGroupName("GRSROOD", "MicroEngineSectionReferencesOutOfDate", EGroupName.SectionReferencesOutOfDate, "SectionReferencesOutOfDate", 20, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.ClauseReferences] = new MicroEngineGroupName("GRCR", "MicroEngineClauseReferences", EGroupName.ClauseReferences, "ClauseReferences", 21, "wdColorRed", EGroup.References);
            // Six consecutive entries starting here, plus NUMBERING_REFERENCE_LIST_TYPED later on,
            // pass "MicroEngineDetectRawNumbering" as the second string. That makes seven records
            // for one slot in any index keyed by that field. This first one goes to EGroup.Skeep,
            // the same section as IgnoreResult and Ignore. NumberingTyped, ListnumList and
            // ListnumTyped go to Numbering, and the two reference entries go to References.
            GroupsByGroup[EGroupName.NumberingList] = new MicroEngineGroupName("X_NL", "MicroEngineDetectRawNumbering", EGroupName.NumberingList, "NumberingList", 22, "wdColorSkyBlue", EGroup.Skeep);
            GroupsByGroup[EGroupName.NumberingTyped] = new MicroEngineGroupName("X_NT", "MicroEngineDetectRawNumbering", EGroupName.NumberingTyped, "NumberingTyped", 23, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.ListnumList] = new MicroEngineGroupName("X_LL", "MicroEngineDetectRawNumbering", EGroupName.ListnumList, "ListnumList", 24, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.ListnumTyped] = new MicroEngineGroupName("X_LT", "MicroEngineDetectRawNumbering", EGroupName.ListnumTyped, "ListnumTyped", 25, "wdColorSkyBlue", EGroup.Numbering);
            // NUMBERING_REFERENCE_LIST_TYPED near the end passes the same fourth string,
            // "ReferenceList", and the same References section, with its own first string "X_RLT".
            // Under the fourth string the two compete for one slot.
            GroupsByGroup[EGroupName.ReferenceList] = new MicroEngineGroupName("X_RL", "MicroEngineDetectRawNumbering", EGroupName.ReferenceList, "ReferenceList", 26, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceTyped] = new MicroEngineGroupName("X_RT", "MicroEngineDetectRawNumbering", EGroupName.ReferenceTyped, "ReferenceTyped", 27, "wdColorSkyBlue", EGroup.References);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.WorldLocation] = new MicroEngineGroupName("GRWL", "MicroEngineWorldLocations", EGroupName.WorldLocation, "WorldLocation", 28, "wdColorSkyBlue", EGroup.Specifics);
            // GrpDetectBusinessTitles repeats this entry's second and fourth strings and section,
            // with the first string "GRBTS". A record reached through either shared string may be
            // that later entry rather than this one.
            GroupsByGroup[EGroupName.BusinessTitle] = new MicroEngineGroupName("GRBT", "MicroEngineDetectBusinessTitle", EGroupName.BusinessTitle, "BusinessTitle", 29, "wdColorSkyBlue", EGroup.Specifics);
            
            // Common Terms [2000-1999]
            GroupsByGroup[EGroupName.WorldLanguage] = new MicroEngineGroupName("CTGRL", "MicroEngineDetectWorldLanguages", EGroupName.WorldLanguage, "WorldLanguage", 30, "wdColorSkyBlue", EGroup.CommonTerms);
            // The heading's bracket runs from 2000 down to 1999, while the integers here are 30 to
            // 32. The same heading recurs several times below. Common-term entries are scattered
            // through the constructor, so grouping by EGroup.CommonTerms gathers them from many
            // places rather than from one block.
            GroupsByGroup[EGroupName.DepartmentAndAgency] = new MicroEngineGroupName("CTGRDA", "MicroEngineDetectAgencies", EGroupName.DepartmentAndAgency, "DepartmentAndAgency", 31, "wdColorSkyBlue", EGroup.CommonTerms);
            GroupsByGroup[EGroupName.Holiday] = new MicroEngineGroupName("CTGRH", "MicroEngineDetectHolidays", EGroupName.Holiday, "Holiday", 32, "wdColorSkyBlue", EGroup.CommonTerms);
            
            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.UkAddress] = new MicroEngineGroupName("GRUKA", "MicroEngineUkAddress", EGroupName.UkAddress, "UkAddress", 33, "wdColorSkyBlue", EGroup.Specifics);
            // The four national address entries each get their own first, second and fourth
            // strings, so none of them collides with another. By contrast, the US address entry
            // earlier shares two strings with Addresses.
            GroupsByGroup[EGroupName.AusAddress] = new MicroEngineGroupName("GRAUA", "MicroEngineAusAddress", EGroupName.AusAddress, "AusAddress", 34, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.CaAddress] = new MicroEngineGroupName("GRCAA", "MicroEngineCaAddress", EGroupName.CaAddress, "CaAddress", 35, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.NzAddress] = new MicroEngineGroupName("GRNZA", "MicroEngineNzAddress", EGroupName.NzAddress, "NzAddress", 36, "wdColorSkyBlue", EGroup.Specifics);
            
            //another Common Terms [2000-1999]
            GroupsByGroup[EGroupName.Miscellaneous] = new MicroEngineGroupName("CTGRM", "MicroEngineMiscellaneous", EGroupName.Miscellaneous, "Miscellaneous", 37, "wdColorSkyBlue", EGroup.CommonTerms);
            
            //another Specifics [1800-1999]
            GroupsByGroup[EGroupName.SocialEmailUkHealth] = new MicroEngineGroupName("X_SEUKH", "MicroEngineSocialEmailUkHealth", EGroupName.SocialEmailUkHealth, "SocialEmailUkHealth", 38, "wdColorSkyBlue", EGroup.Specifics);
            // PhoneNumber and CreditCard each carry a second string of their own. The
            // identity-number entries that follow do not: they reuse the string of the
            // SocialEmailUkHealth entry above.
            GroupsByGroup[EGroupName.PhoneNumber] = new MicroEngineGroupName("GRPHN", "MicroEnginePhoneNumber", EGroupName.PhoneNumber, "PhoneNumber", 39, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.CreditCard] = new MicroEngineGroupName("GRCCN", "MicroEngineCreditCardNumber", EGroupName.CreditCard, "CreditCard", 40, "wdColorSkyBlue", EGroup.Specifics);
            // Six entries pass "MicroEngineSocialEmailUkHealth": SocialEmailUkHealth, NINO,
            // SocialSecurity, Email, FederalEmployerIdentificationNumber and
            // SocialInsuranceNumber. Their first and fourth strings all differ, so they stay apart
            // under those fields. Under the second string they collapse to one record. A caller
            // resolving that string gets one of the six and cannot choose which.
            GroupsByGroup[EGroupName.NINO] = new MicroEngineGroupName("GRNINO", "MicroEngineSocialEmailUkHealth", EGroupName.NINO, "NINO", 41, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.SocialSecurity] = new MicroEngineGroupName("GRSS", "MicroEngineSocialEmailUkHealth", EGroupName.SocialSecurity, "SocialSecurity", 42, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.Email] = new MicroEngineGroupName("GREMAIL", "MicroEngineSocialEmailUkHealth", EGroupName.Email, "Email", 43, "wdColorSkyBlue", EGroup.Specifics);
            
            //another Editing Mistakes [1540-1550]
            GroupsByGroup[EGroupName.EditingMistakesDuplicate] = new MicroEngineGroupName("GREMDUP", "MicroEngineEditingMistakes", EGroupName.EditingMistakesDuplicate, "EditingMistakesDuplicate", 44, "wdColorRed", EGroup.EditingMistakes);
            // The editing-mistake entries share "MicroEngineEditingMistakes", but each has its own
            // fourth string. Near the end, Spacing and ConsistentPunctuation reuse that second
            // string and repeat the fourth strings "EditingMistakesSpacing" and
            // "EditingMistakesInconsistent". Each of those two names therefore reaches only one of
            // two records.
            GroupsByGroup[EGroupName.EditingMistakesMissing] = new MicroEngineGroupName("GREMMIS", "MicroEngineEditingMistakes", EGroupName.EditingMistakesMissing, "EditingMistakesMissing", 45, "wdColorRed", EGroup.EditingMistakes);
            GroupsByGroup[EGroupName.EditingMistakesWrittenNumber] = new MicroEngineGroupName("GREMWNUM", "MicroEngineEditingMistakes", EGroupName.EditingMistakesWrittenNumber, "EditingMistakesWrittenNumber", 46, "wdColorRed", EGroup.EditingMistakes);
            GroupsByGroup[EGroupName.EditingMistakesSpacing] = new MicroEngineGroupName("GREMSPAC", "MicroEngineEditingMistakes", EGroupName.EditingMistakesSpacing, "EditingMistakesSpacing", 47, "wdColorRed", EGroup.EditingMistakes);
            // The Inappropriate entry further down reuses the first string "GREMTO", along with
            // the same second string and section. Only one of the two can be found through the
            // index keyed by the first string. The other stays reachable by its EGroupName, and,
            // because its fourth string differs, through the index built from that field.
            GroupsByGroup[EGroupName.EditingMistakesTypo] = new MicroEngineGroupName("GREMTO", "MicroEngineEditingMistakes", EGroupName.EditingMistakesTypo, "EditingMistakesTypo", 48, "wdColorRed", EGroup.EditingMistakes);
            // Hyphenation through HeadingCase take orders 300-304 rather than continuing the run
            // at 49. Anything that sorts by order places them after most other categories.
            GroupsByGroup[EGroupName.EditingMistakesHyphenation] = new MicroEngineGroupName("GREMHY", "MicroEngineEditingMistakes", EGroupName.EditingMistakesHyphenation, "EditingMistakesHyphenation", 300, "wdColorRed", EGroup.EditingMistakes);
            // Accents, Numerals and Contractions continue the run begun at 300 as 301 to 303. All
            // three are red, sit in EditingMistakes and share the editing-mistake second string.
            GroupsByGroup[EGroupName.EditingMistakesAccents] = new MicroEngineGroupName("GREMACC", "MicroEngineEditingMistakes", EGroupName.EditingMistakesAccents, "EditingMistakesAccents", 301, "wdColorRed", EGroup.EditingMistakes);
            GroupsByGroup[EGroupName.EditingMistakesNumerals] = new MicroEngineGroupName("GREMNUM", "MicroEngineEditingMistakes", EGroupName.EditingMistakesNumerals, "EditingMistakesNumerals", 302, "wdColorRed", EGroup.EditingMistakes);
            GroupsByGroup[EGroupName.EditingMistakesContractions] = new MicroEngineGroupName("GREMCON", "MicroEngineEditingMistakes", EGroupName.EditingMistakesContractions, "EditingMistakesContractions", 303, "wdColorRed", EGroup.EditingMistakes);
            // This record passes the same string twice where its neighbours pass a
            // "MicroEngine..." engine name. Lookups by engine name find it under that shared
            // string.
            GroupsByGroup[EGroupName.EditingMistakesHeadingCase] = new MicroEngineGroupName("GREMHC", "EditingMistakesHeadingCase", EGroupName.EditingMistakesHeadingCase, "EditingMistakesHeadingCase", 304, "wdColorRed", EGroup.EditingMistakes);

            // Common Terms [2000-1999]
            GroupsByGroup[EGroupName.UsTimeZone] = new MicroEngineGroupName("GRUTZ", "MicroEngineTimeZones", EGroupName.UsTimeZone, "UsTimeZone", 49, "wdColorSkyBlue", EGroup.CommonTerms);

            // Editing Mistakes [1540-1550]
            GroupsByGroup[EGroupName.EditingMistakesInconsistent] = new MicroEngineGroupName("GREMINC", "MicroEngineEditingMistakes", EGroupName.EditingMistakesInconsistent, "EditingMistakesInconsistent", 50, "wdColorRed", EGroup.EditingMistakes);

            // Special
            GroupsByGroup[EGroupName.IgnoreResult] = new MicroEngineGroupName("X_NONE", "None", EGroupName.IgnoreResult, "IgnoreResult", 51, "wdColorWhite", EGroup.Skeep);

            // Common Terms [2000-1999]
            GroupsByGroup[EGroupName.Culture] = new MicroEngineGroupName("CTGRC", "MicroEngineDetectCultures", EGroupName.Culture, "Culture", 52, "wdColorSkyBlue", EGroup.CommonTerms);
            // PolicyStandard, WrittenNumber and Unit, like Culture just above, are common-term
            // entries with distinct first, second and fourth strings. None of them shares a slot.
            // WrittenNumber is a separate category from EditingMistakesWrittenNumber, which has a
            // different key, first string and section.
            GroupsByGroup[EGroupName.PolicyStandard] = new MicroEngineGroupName("CTGRPS", "MicroEngineDetectPoliciesAndStandards", EGroupName.PolicyStandard, "PolicyStandard", 53, "wdColorSkyBlue", EGroup.CommonTerms);
            GroupsByGroup[EGroupName.WrittenNumber] = new MicroEngineGroupName("CTGRWN", "MicroEngineDetectWrittenNumbers", EGroupName.WrittenNumber, "WrittenNumber", 54, "wdColorSkyBlue", EGroup.CommonTerms);
            GroupsByGroup[EGroupName.Unit] = new MicroEngineGroupName("CTGRU", "MicroEngineDetectUnits", EGroupName.Unit, "Unit", 55, "wdColorSkyBlue", EGroup.CommonTerms);

            // Legislation and References group [800-1199]
            GroupsByGroup[EGroupName.LegislationReferencesUk] = new MicroEngineGroupName("GRLRUK", "MicroEngineDetectUkExtendedLegislations", EGroupName.LegislationReferencesUk, "LegislationReferencesUk", 56, "wdColorSkyBlue", EGroup.Legislation);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.FederalEmployerIdentificationNumber] = new MicroEngineGroupName("GFEIN", "MicroEngineSocialEmailUkHealth", EGroupName.FederalEmployerIdentificationNumber, "FederalEmployerIdentificationNumber", 57, "wdColorSkyBlue", EGroup.Specifics);
            
            // Editing Mistakes [1540-1550]
            GroupsByGroup[EGroupName.Inappropriate] = new MicroEngineGroupName("GREMTO", "MicroEngineEditingMistakes", EGroupName.Inappropriate, "Inappropriate", 58, "wdColorRed", EGroup.EditingMistakes);
            // Like the other incomplete-item entries, this passes the plain sky-blue colour, not
            // red, even though it belongs to a problem section.
            GroupsByGroup[EGroupName.IncompleteItemBracketed] = new MicroEngineGroupName("GRIIBR", "MicroEngineIncompleteItems", EGroupName.IncompleteItemBracketed, "IncompleteItemBracketed", 59, "wdColorSkyBlue", EGroup.IncompleteItems);
            // The incomplete-item entries share "MicroEngineIncompleteItems" as their second
            // string. IncompleteMultipleGroup and IncompleteQuestionGroup join them later, giving
            // eleven records under that one value, all in EGroup.IncompleteItems with the sky-blue
            // colour.
            GroupsByGroup[EGroupName.IncompleteItemBullet] = new MicroEngineGroupName("GRIIBL", "MicroEngineIncompleteItems", EGroupName.IncompleteItemBullet, "IncompleteItemBullet", 60, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteItemColoredText] = new MicroEngineGroupName("GRIICT", "MicroEngineIncompleteItems", EGroupName.IncompleteItemColoredText, "IncompleteItemColoredText", 61, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteItemStrikethrough] = new MicroEngineGroupName("GRIIS", "MicroEngineIncompleteItems", EGroupName.IncompleteItemStrikethrough, "IncompleteItemStrikethrough", 62, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteItemFieldQuestionMark] = new MicroEngineGroupName("GRIIQM", "MicroEngineIncompleteItems", EGroupName.IncompleteItemFieldQuestionMark, "IncompleteItemFieldQuestionMark", 63, "wdColorSkyBlue", EGroup.IncompleteItems);
            // The first code string here repeats the one used for IncompleteItemStrikethrough.
            // Whichever secondary dictionary is keyed by that field keeps only one of the two.
            GroupsByGroup[EGroupName.IncompleteItemFieldSpaces] = new MicroEngineGroupName("GRIIS", "MicroEngineIncompleteItems", EGroupName.IncompleteItemFieldSpaces, "IncompleteItemFieldSpaces", 64, "wdColorSkyBlue", EGroup.IncompleteItems);
            // FieldSpaces took the first string "GRIIS" just above. As a result, the eleven
            // incomplete-item records have only ten distinct first strings, and the index keyed by
            // that field holds ten of them. FieldUnderscore, FieldX and Highlight each keep a
            // first string of their own.
            GroupsByGroup[EGroupName.IncompleteItemFieldUnderscore] = new MicroEngineGroupName("GRIIU", "MicroEngineIncompleteItems", EGroupName.IncompleteItemFieldUnderscore, "IncompleteItemFieldUnderscore", 65, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteItemFieldX] = new MicroEngineGroupName("GRIIX", "MicroEngineIncompleteItems", EGroupName.IncompleteItemFieldX, "IncompleteItemFieldX", 66, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteItemHighlight] = new MicroEngineGroupName("GRIIH", "MicroEngineIncompleteItems", EGroupName.IncompleteItemHighlight, "IncompleteItemHighlight", 67, "wdColorSkyBlue", EGroup.IncompleteItems);
            // InconsistentPhrase and InconsistentCase share a second string but differ in their
            // first and fourth strings. Their section, EGroup.InconsistentPhrases, is also given
            // to the three improper-phrase entries further on. That section therefore holds
            // records with two different second strings.
            GroupsByGroup[EGroupName.InconsistentPhrase] = new MicroEngineGroupName("GRIP", "MicroEngineInconsistentPhrases", EGroupName.InconsistentPhrase, "InconsistentPhrase", 68, "wdColorSkyBlue", EGroup.InconsistentPhrases);
            GroupsByGroup[EGroupName.InconsistentCase] = new MicroEngineGroupName("GRIC", "MicroEngineInconsistentPhrases", EGroupName.InconsistentCase, "InconsistentCase", 69, "wdColorSkyBlue", EGroup.InconsistentPhrases);
            GroupsByGroup[EGroupName.IncompleteMultipleGroup] = new MicroEngineGroupName("GRIMG", "MicroEngineIncompleteItems", EGroupName.IncompleteMultipleGroup, "IncompleteMultipleGroup", 70, "wdColorSkyBlue", EGroup.IncompleteItems);
            GroupsByGroup[EGroupName.IncompleteQuestionGroup] = new MicroEngineGroupName("GRIQG", "MicroEngineIncompleteItems", EGroupName.IncompleteQuestionGroup, "IncompleteQuestionGroup", 71, "wdColorSkyBlue", EGroup.IncompleteItems);

            // Special
            GroupsByGroup[EGroupName.Abbreviation] = new MicroEngineGroupName("X_ABBR", "MicroEngineAbbreviations", EGroupName.Abbreviation, "Abbreviation", 72, "wdColorSkyBlue", EGroup.None);
            // "X_ABBRD" first appears here, and sixteen more abbreviation entries pass it,
            // seventeen records in all, so the index keyed by the first string keeps just one. The
            // computed_value entry near the end repeats this entry's fourth string,
            // "AbbreviationDefinitionLoa". Every abbreviation entry is placed in EGroup.None, so
            // grouping by section does not separate them from other None entries such as the raw
            // typed lists.
            GroupsByGroup[EGroupName.AbbreviationDefinitionLoa] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDefinitionLoa, "AbbreviationDefinitionLoa", 73, "wdColorSkyBlue", EGroup.None);
            // The abbreviation QC entries reuse one code and one engine name. The EGroupName key
            // and the per-entry name string are what tell them apart.
            GroupsByGroup[EGroupName.AbbreviationQCShouldBeInLoaTable] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCShouldBeInLoaTable, "AbbreviationQCShouldBeInLoaTable", 83, "wdColorSkyBlue", EGroup.None);
            // The QC entries from here through the section-body entry take the integers 84 to 91
            // in sequence. The run then continues at 200 for Unknown, InconsistentDefinition and
            // DuplicateDefinition. MasterList takes 93, and the instance and table entries take
            // 97, 98 and 100, each placed elsewhere in the source, so source position and integer
            // order do not match.
            GroupsByGroup[EGroupName.AbbreviationQCShouldNotBeInLoaTable] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCShouldNotBeInLoaTable, "AbbreviationQCShouldNotBeInLoaTable", 84, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQCShouldBeAbbreviated] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCShouldBeAbbreviated, "AbbreviationQCShouldBeAbbreviated", 85, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQCShouldBeExpanded] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCShouldBeExpanded, "AbbreviationQCShouldBeExpanded", 86, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQCShouldBeInlineDefined] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCShouldBeInlineDefined, "AbbreviationQCShouldBeInlineDefined", 87, "wdColorSkyBlue", EGroup.None);
            // The four abbreviation section entries (Synopsis, ExecutiveSummary, Body and
            // References) take 88 to 91. Synopsis, ExecutiveSummary and Body each gain a later
            // counterpart under an Abbreviations_ key that repeats their fourth string with its
            // own first string. References gets no such counterpart.
            GroupsByGroup[EGroupName.AbbreviationDocumentSectionSynopsis] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDocumentSectionSynopsis, "AbbreviationDocumentSectionSynopsis", 88, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationDocumentSectionExecutiveSummary] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDocumentSectionExecutiveSummary, "AbbreviationDocumentSectionExecutiveSummary", 89, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationDocumentSectionBody] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDocumentSectionBody, "AbbreviationDocumentSectionBody", 90, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationDocumentSectionReferences] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDocumentSectionReferences, "AbbreviationDocumentSectionReferences", 91, "wdColorSkyBlue", EGroup.None);
            // Orders jump from 91 to 200 and from 98 to 100. Order values are not contiguous, so
            // code must not treat them as array indices.
            GroupsByGroup[EGroupName.AbbreviationQCUnknown] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCUnknown, "AbbreviationQCUnknown", 200, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQCInconsistentDefinition] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCInconsistentDefinition, "AbbreviationQCInconsistentDefinition", 201, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQCDuplicateDefinition] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQCDuplicateDefinition, "AbbreviationQCDuplicateDefinition", 202, "wdColorSkyBlue", EGroup.None);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.NumberingInconsistentNonStartingValue] = new MicroEngineGroupName("GRNINSV", "MicroEngineNumberingInconsistentNonStartingValue", EGroupName.NumberingInconsistentNonStartingValue, "NumberingInconsistentNonStartingValue", 74, "wdColorSkyBlue", EGroup.Numbering);
            // The heading above says Specifics, but these five entries pass EGroup.Numbering, and
            // each has a second string of its own. Later,
            // NumberingInconsistentFormatDoesNotStartWithOne reuses the non-starting-value
            // strings, and NumberingInconsistentValueIsSkipped reuses the skipped-value ones. Each
            // of those later entries has a first string of its own.
            GroupsByGroup[EGroupName.NumberingInconsistentOutOfOrder] = new MicroEngineGroupName("GRNIOOO", "MicroEngineNumberingInconsistentOutOfOrder", EGroupName.NumberingInconsistentOutOfOrder, "NumberingInconsistentOutOfOrder", 75, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.NumberingInconsistentRepeated] = new MicroEngineGroupName("GRNIR", "MicroEngineNumberingInconsistentRepeated", EGroupName.NumberingInconsistentRepeated, "NumberingInconsistentRepeated", 76, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.NumberingInconsistentSkippedValue] = new MicroEngineGroupName("GRNISV", "MicroEngineNumberingInconsistentSkippedValue", EGroupName.NumberingInconsistentSkippedValue, "NumberingInconsistentSkippedValue", 77, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.NumberingInconsistentIncompatibleFormat] = new MicroEngineGroupName("GRNIIF", "MicroEngineNumberingInconsistentIncompatibleFormat", EGroupName.NumberingInconsistentIncompatibleFormat, "NumberingInconsistentIncompatibleFormat", 78, "wdColorSkyBlue", EGroup.Numbering);

            // Legislation and References group [800-1199]
            GroupsByGroup[EGroupName.LegislationReferencesCa] = new MicroEngineGroupName("GRLRCA", "MicroEngineDetectCaExtendedLegislations", EGroupName.LegislationReferencesCa, "LegislationReferencesCa", 79, "wdColorSkyBlue", EGroup.Legislation);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.SocialInsuranceNumber] = new MicroEngineGroupName("GRSIN", "MicroEngineSocialEmailUkHealth", EGroupName.SocialInsuranceNumber, "SocialInsuranceNumber", 80, "wdColorSkyBlue", EGroup.Specifics);

            // Legislation and References group [800-1199]
            GroupsByGroup[EGroupName.LegislationReferencesAus] = new MicroEngineGroupName("GRLRAUS", "MicroEngineDetectAusExtendedLegislations", EGroupName.LegislationReferencesAus, "LegislationReferencesAus", 81, "wdColorSkyBlue", EGroup.Legislation);
            
            // QC Exclusive
            GroupsByGroup[EGroupName.LegislationReferencesNz] = new MicroEngineGroupName("GRLRNZ", "MicroEngineDetectNzExtendedLegislations", EGroupName.LegislationReferencesNz, "LegislationReferencesNz", 82, "wdColorSkyBlue", EGroup.Legislation);

            // Legislation and References group [800-1199]
            GroupsByGroup[EGroupName.ReferencesHierarchy] = new MicroEngineGroupName("GRRH", "MicroEngineReferencesHierarchy", EGroupName.ReferencesHierarchy, "ReferencesHierarchy", 92, "wdColorSkyBlue", EGroup.References);
            
            // Special
            GroupsByGroup[EGroupName.AbbreviationDefinitionMasterList] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationDefinitionMasterList, "AbbreviationDefinitionMasterList", 93, "wdColorSkyBlue", EGroup.None);

            // Phrases
            GroupsByGroup[EGroupName.ImproperPhrase] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "ImproperPhrases", 94, "wdColorSkyBlue", EGroup.InconsistentPhrases);
            // This entry is stored under its own enum key, but the record itself carries
            // EGroupName.ImproperPhrase and order 94, the same as the entry above. A record read
            // from the GroupsByGroup value therefore reports ImproperPhrase, not
            // ImproperPhraseQCReview.
            GroupsByGroup[EGroupName.ImproperPhraseQCReview] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "ImproperPhraseQCReview", 94, "wdColorSkyBlue", EGroup.InconsistentPhrases);
            // This entry also shares ImproperPhrase and order 94 inside the record. Only the
            // dictionary key and the name string differ from the two entries above.
            GroupsByGroup[EGroupName.ImproperPhraseQCReplace] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "ImproperPhraseQCReplace", 94, "wdColorSkyBlue", EGroup.InconsistentPhrases);

            // Phrases diplicates for sections
            GroupsByGroup[EGroupName.PhrasesDocumentSectionSynopsis] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "PhrasesDocumentSectionSynopsis", 288, "wdColorSkyBlue", EGroup.None);
            // The four section entries all pass "IPIP", the same second string and
            // EGroupName.ImproperPhrase inside the record. They go to EGroup.None with integers
            // 288 to 291, whereas the three entries above use InconsistentPhrases and 94.
            // Together, seven records carry "IPIP" and the embedded ImproperPhrase value, and only
            // their dictionary keys and fourth strings tell them apart. Code that reads the
            // EGroupName back from a record cannot tell which of the seven it holds.
            GroupsByGroup[EGroupName.PhrasesDocumentSectionExecutiveSummary] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "PhrasesDocumentSectionExecutiveSummary", 289, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.PhrasesDocumentSectionBody] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "PhrasesDocumentSectionBody", 290, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.PhrasesDocumentSectionReferences] = new MicroEngineGroupName("IPIP", "MicroEngineImproperPhrases", EGroupName.ImproperPhrase, "PhrasesDocumentSectionReferences", 291, "wdColorSkyBlue", EGroup.None);

            // Special
            GroupsByGroup[EGroupName.SectionReferencesTyped] = new MicroEngineGroupName("GRSRT", "MicroEngineSectionReferencesTyped", EGroupName.SectionReferencesTyped, "SectionReferencesTyped", 95, "wdColorSkyBlue", EGroup.References);
            // The typed section-reference and definition-reference entries have second strings of
            // their own and sit in References. The three abbreviation entries after them continue
            // the integers at 97 and 98 and then jump to 100, leaving 99 unused.
            GroupsByGroup[EGroupName.DefinitionReferencesTyped] = new MicroEngineGroupName("GRDRT", "MicroEngineDefinitionReferencesTyped", EGroupName.DefinitionReferencesTyped, "DefinitionReferencesTyped", 96, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.AbbreviationQcInconsistentAbbreviationInstance] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQcInconsistentAbbreviationInstance, "AbbreviationQcInconsistentAbbreviationInstance", 97, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQcInconsistentDescriptionInstance] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQcInconsistentDescriptionInstance, "AbbreviationQcInconsistentDescriptionInstance", 98, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQcDocumentTableDefinitionIssue] = new MicroEngineGroupName("X_ABBRD", "MicroEngineAbbreviations", EGroupName.AbbreviationQcDocumentTableDefinitionIssue, "AbbreviationQcDocumentTableDefinitionIssue", 100, "wdColorSkyBlue", EGroup.None);

            // References
            GroupsByGroup[EGroupName.CitationReferencesUs] = new MicroEngineGroupName("GRCRUS", "MicroEngineDetectUsCitations", EGroupName.CitationReferencesUs, "CitationReferencesUs", 101, "wdColorSkyBlue", EGroup.References);
            // The five country citation entries here each pair a country-specific first string
            // with a country-specific second string. Later groups such as CasesAustralia and
            // GrpDetectAusCitations reuse those second and fourth strings. The shared-string
            // indexes therefore resolve each country to one of several records.
            GroupsByGroup[EGroupName.CitationReferencesAus] = new MicroEngineGroupName("GRCRAUS", "MicroEngineDetectAusCitations", EGroupName.CitationReferencesAus, "CitationReferencesAus", 102, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CitationReferencesCa] = new MicroEngineGroupName("GRCRCA", "MicroEngineDetectCaCitations", EGroupName.CitationReferencesCa, "CitationReferencesCa", 103, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CitationReferencesNz] = new MicroEngineGroupName("GRCRNZ", "MicroEngineDetectNzCitations", EGroupName.CitationReferencesNz, "CitationReferencesNz", 104, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CitationReferencesUk] = new MicroEngineGroupName("GRCRUK", "MicroEngineDetectUkCitations", EGroupName.CitationReferencesUk, "CitationReferencesUk", 105, "wdColorSkyBlue", EGroup.References);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.Measurements] = new MicroEngineGroupName("GRM", "MicroEngineDetectMeasurements", EGroupName.Measurements, "Measurements", 106, "wdColorSkyBlue", EGroup.Specifics);
            
            // Editing Mistakes [1540-1550]
            GroupsByGroup[EGroupName.OxfordCommaSuggestion] = new MicroEngineGroupName("GROCS", "MicroEngineOxfordComma", EGroupName.OxfordCommaSuggestion, "OxfordCommaSuggestion", 107, "wdColorSkyBlue", EGroup.EditingMistakes);
            // OxfordCommaSuggestion and OxfordCommaHit share a second string. OxfordComma near the
            // end adds a third record under it, with its own first and fourth strings and the same
            // EditingMistakes section.
            GroupsByGroup[EGroupName.OxfordCommaHit] = new MicroEngineGroupName("GROCH", "MicroEngineOxfordComma", EGroupName.OxfordCommaHit, "OxfordCommaHit", 108, "wdColorSkyBlue", EGroup.EditingMistakes);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.Fractions] = new MicroEngineGroupName("GRF", "MicroEngineFractions", EGroupName.Fractions, "Fractions", 109, "wdColorSkyBlue", EGroup.None);

            // Cross and inner references (for us)
            GroupsByGroup[EGroupName.CitationReferencesUsFederal] = new MicroEngineGroupName("GCUSF", "MicroEngineDetectUsCitationsFederal", EGroupName.CitationReferencesUsFederal, "CitationReferencesUsFederal", 110, "wdColorSkyBlue", EGroup.None);
            // The federal and state citation entries go to EGroup.None, not to References like the
            // country citations above. Their fourth strings, "CitationReferencesUsFederal" and
            // "CitationReferencesUsState", are repeated later by CasesInternationalUsFederal and
            // CasesInternationalUsState, which do sit in References. A record found through either
            // string may therefore report either section.
            GroupsByGroup[EGroupName.CitationReferencesUsState] = new MicroEngineGroupName("GCUSS", "MicroEngineDetectUsCitationsState", EGroupName.CitationReferencesUsState, "CitationReferencesUsState", 111, "wdColorSkyBlue", EGroup.None);

            // Specifics [1800-1999]
            GroupsByGroup[EGroupName.InAddress] = new MicroEngineGroupName("GRINA", "MicroEngineInAddress", EGroupName.InAddress, "InAddress", 112, "wdColorSkyBlue", EGroup.Specifics);
            // InAddress, ALikeAddress and BusinessNumbersAus continue the Specifics entries at 112
            // to 114. Each has strings of its own, so none shares a slot with another record.
            GroupsByGroup[EGroupName.ALikeAddress] = new MicroEngineGroupName("GRALA", "MicroEngineALikeAddress", EGroupName.ALikeAddress, "ALikeAddress", 113, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.BusinessNumbersAus] = new MicroEngineGroupName("GRBNAUS", "MicroEngineDetectAusBusinessNumbers", EGroupName.BusinessNumbersAus, "BusinessNumbersAus", 114, "wdColorSkyBlue", EGroup.Specifics);
            
            // Category abbreviations
            GroupsByGroup[EGroupName.TaCodeReferences] = new MicroEngineGroupName("GRTACR", "MicroEngineTaCodeReferences", EGroupName.TaCodeReferences, "TaCodeReferences", 115, "wdColorSkyBlue", EGroup.None);
            // This entry shares its code and engine with TaCodeReferences but sits under a
            // different parent section, Legislation instead of None.
            GroupsByGroup[EGroupName.TaCodeLegislation] = new MicroEngineGroupName("GRTACR", "MicroEngineTaCodeReferences", EGroupName.TaCodeLegislation, "TaCodeLegislation", 116, "wdColorSkyBlue", EGroup.Legislation);

            // Raw
            GroupsByGroup[EGroupName.TocTyped] = new MicroEngineGroupName("X_TOCT", "MicroEngineTocTyped", EGroupName.TocTyped, "TocTyped", 700, "wdColorSkyBlue", EGroup.None);
            // The three raw typed entries start a new integer run at 700. From here to the end of
            // the constructor, the integers rise by exactly one per entry and reach 848 on the
            // Ignore entry. A new category appended at the end would follow with 849.
            GroupsByGroup[EGroupName.ListTyped] = new MicroEngineGroupName("X_LISTT", "MicroEngineListTyped", EGroupName.ListTyped, "ListTyped", 701, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.ToaTyped] = new MicroEngineGroupName("X_TOAT", "MicroEngineToaTyped", EGroupName.ToaTyped, "ToaTyped", 702, "wdColorSkyBlue", EGroup.None);

            // Legislation and References group [800-1199]
            
            GroupsByGroup[EGroupName.LegislationReferencesUsFederal] = new MicroEngineGroupName("GRLRUSF", "MicroEngineDetectUsExtendedLegislations", EGroupName.LegislationReferencesUsFederal, "LegislationReferencesUsFederal", 703, "wdColorSkyBlue", EGroup.Legislation);
            // "MicroEngineDetectUsLegislationsState" is passed here and again by
            // LegislationsInternationalUsState and LegislationUsStatesFound, three records for one
            // second string. All three are in Legislation, and the later two carry the fourth
            // string "LegislationReferencesUsState".
            GroupsByGroup[EGroupName.LegislationReferencesUsState] = new MicroEngineGroupName("GRLRUSS", "MicroEngineDetectUsLegislationsState", EGroupName.LegislationReferencesUsState, "LegislationReferencesUsState", 704, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.RuleReferencesUs] = new MicroEngineGroupName("GRRRUS", "MicroEngineDetectUsRulesFederal", EGroupName.RuleReferencesUs, "RuleReferencesUs", 705, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.RuleReferencesUsFederal] = new MicroEngineGroupName("GRRRUSF", "MicroEngineDetectUsRulesFederal", EGroupName.RuleReferencesUsFederal, "RuleReferencesUsFederal", 706, "wdColorSkyBlue", EGroup.Legislation);
            // This state rule entry passes "MicroEngineDetectUsRulesState", while
            // RulesInternationalUsState and RulesUsStatesFound later pass
            // "MicroEngineDetectUsRuleState", one letter shorter. The dictionaries compare strings
            // exactly, so these are separate keys, and a lookup with one spelling does not find
            // records stored under the other. RuleReferencesUs and RuleReferencesUsFederal just
            // above share "MicroEngineDetectUsRulesFederal" between them.
            GroupsByGroup[EGroupName.RuleReferencesUsState] = new MicroEngineGroupName("GRRRUSS", "MicroEngineDetectUsRulesState", EGroupName.RuleReferencesUsState, "RuleReferencesUsState", 707, "wdColorSkyBlue", EGroup.Legislation);

            // This entry shares its engine with the other TaCode entries but has its own code, so
            // the code-keyed lookup keeps it separate.
            GroupsByGroup[EGroupName.TaCodeRules] = new MicroEngineGroupName("GRTACRU", "MicroEngineTaCodeReferences", EGroupName.TaCodeRules, "TaCodeRules", 708, "wdColorSkyBlue", EGroup.None);

            // Groups the engines register under: where a tile of the store shows the same results, the name id is that group's.
            GroupsByGroup[EGroupName.SafetySummaryCalculations] = new MicroEngineGroupName("GRDSS", "MicroEngineDates", EGroupName.SafetySummaryCalculations, "Dates", 709, "wdColorSkyBlue", EGroup.Specifics);
            // Many entries in this block reuse the second and fourth strings of an earlier
            // category and differ mainly by first string and integer. The closing loop therefore
            // adds each under its own first string but folds it into an existing slot under the
            // shared strings.
            GroupsByGroup[EGroupName.Addresses] = new MicroEngineGroupName("GRUSAS", "MicroEngineUsAddresses", EGroupName.Addresses, "UsAddresses", 710, "wdColorSkyBlue", EGroup.Specifics);
            // Four records carry the fourth string "SectionReferences": SectionReferences,
            // AutoSectionReferences, SectionReferencesList and SectionReferenceTypedResult. All
            // four are in References. This one and SectionReferencesList also repeat the
            // original's second string, whereas SectionReferenceTypedResult passes
            // "MicroEngineReferences".
            GroupsByGroup[EGroupName.AutoSectionReferences] = new MicroEngineGroupName("GRASR1", "MicroEngineSectionReferences", EGroupName.AutoSectionReferences, "SectionReferences", 711, "wdColorSkyBlue", EGroup.References);
            // The fourth string "SectionReferencesNotFound" is shared by five red records in
            // References: SectionReferencesNotFound, this entry, SectionReferenceListNotFound,
            // ReferenceCommon and ReferenceNotFound. An index keyed by that field holds one of the
            // five.
            GroupsByGroup[EGroupName.AutoSectionReferencesNotFound] = new MicroEngineGroupName("GRASRNF", "MicroEngineSectionReferencesNotFound", EGroupName.AutoSectionReferencesNotFound, "SectionReferencesNotFound", 712, "wdColorRed", EGroup.References);
            // "SectionReferencesOutOfDate" is carried by three red records: the original entry,
            // this automatic one and SectionReferencesListOutOfDate. Each has its own first
            // string.
            GroupsByGroup[EGroupName.AutoSectionReferencesOutOfDate] = new MicroEngineGroupName("GRASROOD", "MicroEngineSectionReferencesOutOfDate", EGroupName.AutoSectionReferencesOutOfDate, "SectionReferencesOutOfDate", 713, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferencesList] = new MicroEngineGroupName("GRSRL", "MicroEngineSectionReferences", EGroupName.SectionReferencesList, "SectionReferences", 714, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferenceListNotFound] = new MicroEngineGroupName("GRSRLNF", "MicroEngineSectionReferencesNotFound", EGroupName.SectionReferenceListNotFound, "SectionReferencesNotFound", 715, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferencesListOutOfDate] = new MicroEngineGroupName("GRSRLOOD", "MicroEngineSectionReferencesOutOfDate", EGroupName.SectionReferencesListOutOfDate, "SectionReferencesOutOfDate", 716, "wdColorRed", EGroup.References);
            // From here on, the reference entries pass "MicroEngineReferences", which no earlier
            // entry uses, and seventeen records end up with it. Each has a distinct first string
            // beginning "X_", so they stay apart under that field while collapsing to one slot
            // under the second string.
            GroupsByGroup[EGroupName.ReferenceAuto] = new MicroEngineGroupName("X_RA", "MicroEngineReferences", EGroupName.ReferenceAuto, "ReferenceAuto", 717, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceCommon] = new MicroEngineGroupName("X_RC", "MicroEngineReferences", EGroupName.ReferenceCommon, "SectionReferencesNotFound", 718, "wdColorRed", EGroup.References);
            // ReferenceAmbiguous repeats the fourth string "AmbiguousSectionReferences" of the
            // earlier ambiguous-reference entry. It is also red and in References, but it passes a
            // different second string.
            GroupsByGroup[EGroupName.ReferenceAmbiguous] = new MicroEngineGroupName("X_RAM", "MicroEngineReferences", EGroupName.ReferenceAmbiguous, "AmbiguousSectionReferences", 719, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceAutoDefinition] = new MicroEngineGroupName("X_RAD", "MicroEngineReferences", EGroupName.ReferenceAutoDefinition, "ReferenceAutoDefinition", 720, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceTypedDefinition] = new MicroEngineGroupName("X_RTD", "MicroEngineReferences", EGroupName.ReferenceTypedDefinition, "ReferenceTypedDefinition", 721, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceClause] = new MicroEngineGroupName("X_RCL", "MicroEngineReferences", EGroupName.ReferenceClause, "ReferenceClause", 722, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceExternalDocument] = new MicroEngineGroupName("X_RED", "MicroEngineReferences", EGroupName.ReferenceExternalDocument, "ReferenceExternalDocument", 723, "wdColorSkyBlue", EGroup.References);
            // TableDefinitions and TermDefinition reuse the fourth strings of
            // TermDefinitionSectionTable and TermDefinitionInLine.
            // TermsDefinitionDelimiterDefinitionThe later adds a third record under
            // "TermDefinitionInLine".
            GroupsByGroup[EGroupName.TableDefinitions] = new MicroEngineGroupName("GRTDT", "MicroEngineTermsDefinitions", EGroupName.TableDefinitions, "TermDefinitionSectionTable", 724, "wdColorSkyBlue", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinition] = new MicroEngineGroupName("GRTD", "MicroEngineTermsDefinitions", EGroupName.TermDefinition, "TermDefinitionInLine", 725, "wdColorSkyBlue", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermDefinitionManual] = new MicroEngineGroupName("GRTDM", "MicroEngineTermsDefinitions", EGroupName.TermDefinitionManual, "TermDefinitionManual", 726, "wdColorSkyBlue", EGroup.Definitions);
            // TermNameInconsistentCapitalization is red, while TermNameFormat and
            // TermNamePossessive, which share its second string, are sky blue. Colour is set per
            // entry, not per second string.
            GroupsByGroup[EGroupName.TermNameInconsistentCapitalization] = new MicroEngineGroupName("GRTNIC", "MicroEngineTermsInstances", EGroupName.TermNameInconsistentCapitalization, "TermNameInconsistentCapitalization", 727, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermNameFormat] = new MicroEngineGroupName("GRTNF", "MicroEngineTermsInstances", EGroupName.TermNameFormat, "TermNameFormat", 728, "wdColorSkyBlue", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermNamePossessive] = new MicroEngineGroupName("GRTNP", "MicroEngineTermsInstances", EGroupName.TermNamePossessive, "TermNamePossessive", 729, "wdColorSkyBlue", EGroup.Definitions);
            // DefinedTermsGroup repeats the second and fourth strings of
            // TermDefinitionDuplicatedTerms, and AmbiguousDefinition later does the same. That
            // gives three red Definitions records under those shared strings.
            GroupsByGroup[EGroupName.DefinedTermsGroup] = new MicroEngineGroupName("GRDTG", "MicroEngineDuplicatedTerms", EGroupName.DefinedTermsGroup, "TermDefinitionDuplicatedTerms", 730, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.Spacing] = new MicroEngineGroupName("GREMSP", "MicroEngineEditingMistakes", EGroupName.Spacing, "EditingMistakesSpacing", 731, "wdColorRed", EGroup.EditingMistakes);
            GroupsByGroup[EGroupName.ConsistentPunctuation] = new MicroEngineGroupName("GREMCP", "MicroEngineEditingMistakes", EGroupName.ConsistentPunctuation, "EditingMistakesInconsistent", 732, "wdColorRed", EGroup.EditingMistakes);
            // The enum key Unknown is bound to an abbreviation record. Its fourth string,
            // "AbbreviationQCUnknown", is also used by AbbreviationQCUnknown and
            // Abbreviations_UnknownAbbreviationInstance. A caller asking for EGroupName.Unknown
            // gets this abbreviation category.
            GroupsByGroup[EGroupName.Unknown] = new MicroEngineGroupName("X_ABBRU", "MicroEngineAbbreviations", EGroupName.Unknown, "AbbreviationQCUnknown", 733, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.NUMBERING_REFERENCE_LIST_TYPED] = new MicroEngineGroupName("X_RLT", "MicroEngineDetectRawNumbering", EGroupName.NUMBERING_REFERENCE_LIST_TYPED, "ReferenceList", 734, "wdColorSkyBlue", EGroup.References);
            // Numbering and OtherData share "MicroEngineTypedToc", and GroupToa, GroupToc and
            // SectionAssociation share "MicroEngineTypedList". These differ from the
            // "MicroEngineTocTyped" and "MicroEngineListTyped" strings passed by the raw typed
            // entries, so they are distinct keys.
            GroupsByGroup[EGroupName.Numbering] = new MicroEngineGroupName("X_TOCN", "MicroEngineTypedToc", EGroupName.Numbering, "Numbering", 735, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.OtherData] = new MicroEngineGroupName("X_TOCO", "MicroEngineTypedToc", EGroupName.OtherData, "OtherData", 736, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.GroupToa] = new MicroEngineGroupName("X_LTOA", "MicroEngineTypedList", EGroupName.GroupToa, "GroupToa", 737, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.GroupToc] = new MicroEngineGroupName("X_LTOC", "MicroEngineTypedList", EGroupName.GroupToc, "GroupToc", 738, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.SectionAssociation] = new MicroEngineGroupName("X_LSA", "MicroEngineTypedList", EGroupName.SectionAssociation, "SectionAssociation", 739, "wdColorSkyBlue", EGroup.None);
            // PotentialDefinedTermsInSection and the lowercase-usage entry after it reuse the
            // second string of TermDefinitionUsedBeforeDefined. The first is sky blue with a new
            // fourth string. The second is red and shares that entry's fourth string.
            GroupsByGroup[EGroupName.PotentialDefinedTermsInSection] = new MicroEngineGroupName("GRPDTS", "MicroEngineTermsUsedBeforeDefined", EGroupName.PotentialDefinedTermsInSection, "PotentialDefinedTermsInSection", 740, "wdColorSkyBlue", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermsUsedBeforeBeingDefinedTermsUsedInSentenceWithLowercase] = new MicroEngineGroupName("GRTUBDL", "MicroEngineTermsUsedBeforeDefined", EGroupName.TermsUsedBeforeBeingDefinedTermsUsedInSentenceWithLowercase, "TermDefinitionUsedBeforeDefined", 741, "wdColorRed", EGroup.Definitions);
            // TermReference introduces the second string "MicroEngineFalseDefinitionDetection",
            // which no other entry passes, so it has a slot of its own under every field.
            GroupsByGroup[EGroupName.TermReference] = new MicroEngineGroupName("GRTR", "MicroEngineFalseDefinitionDetection", EGroupName.TermReference, "TermReference", 742, "wdColorSkyBlue", EGroup.Definitions);
            // TermsDefinitionWrongCapitalization, and later InconsistentCapitalization, carry the
            // fourth string "TermDefinitionInconsistentCapitalization". They pass
            // "MicroEngineTermsDefinitions" as the second string, whereas the original entry
            // passes "MicroEngineInconsistentCapitalization". Under the two fields they therefore
            // join different groups of records.
            GroupsByGroup[EGroupName.TermsDefinitionWrongCapitalization] = new MicroEngineGroupName("GRTDWC", "MicroEngineTermsDefinitions", EGroupName.TermsDefinitionWrongCapitalization, "TermDefinitionInconsistentCapitalization", 743, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.TermsDefinitionDelimiterDefinitionThe] = new MicroEngineGroupName("GRTDDT", "MicroEngineTermsDefinitions", EGroupName.TermsDefinitionDelimiterDefinitionThe, "TermDefinitionInLine", 744, "wdColorSkyBlue", EGroup.Definitions);
            // LegislationUs and Legislations reuse the US and UK legislation second and fourth
            // strings. Despite the key name Legislations, this record passes only the UK strings.
            GroupsByGroup[EGroupName.LegislationUs] = new MicroEngineGroupName("GRLUS", "MicroEngineDetectUsExtendedLegislations", EGroupName.LegislationUs, "LegislationReferencesUs", 745, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.Legislations] = new MicroEngineGroupName("GRLUK", "MicroEngineDetectUkExtendedLegislations", EGroupName.Legislations, "LegislationReferencesUk", 746, "wdColorSkyBlue", EGroup.Legislation);
            // DetectUSCitations and microengine_citationuk keep their enum spellings as keys. The
            // records they map to reuse the US and UK citation second and fourth strings.
            GroupsByGroup[EGroupName.DetectUSCitations] = new MicroEngineGroupName("GRCUS", "MicroEngineDetectUsCitations", EGroupName.DetectUSCitations, "CitationReferencesUs", 747, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.microengine_citationuk] = new MicroEngineGroupName("GRCUK", "MicroEngineDetectUkCitations", EGroupName.microengine_citationuk, "CitationReferencesUk", 748, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceMetadataHierarchy] = new MicroEngineGroupName("X_RMH", "MicroEngineReferences", EGroupName.ReferenceMetadataHierarchy, "ReferenceMetadataHierarchy", 749, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.ReferenceNotFound] = new MicroEngineGroupName("X_RNF", "MicroEngineReferences", EGroupName.ReferenceNotFound, "SectionReferencesNotFound", 750, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.XrefDefinition] = new MicroEngineGroupName("X_XD", "MicroEngineReferences", EGroupName.XrefDefinition, "XrefDefinition", 751, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferenceTypedResult] = new MicroEngineGroupName("X_SRT", "MicroEngineReferences", EGroupName.SectionReferenceTypedResult, "SectionReferences", 752, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.SectionReferenceDefinitionTypedResult] = new MicroEngineGroupName("X_SRDT", "MicroEngineReferences", EGroupName.SectionReferenceDefinitionTypedResult, "SectionReferenceDefinitionTypedResult", 753, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.AlternativeXrefTextTypedResult] = new MicroEngineGroupName("X_AXT", "MicroEngineReferences", EGroupName.AlternativeXrefTextTypedResult, "AlternativeXrefTextTypedResult", 754, "wdColorSkyBlue", EGroup.References);
            // BrokenCrossReferenceTypedResult is the only red entry among the typed-result
            // reference entries in this run. It passes a fourth string of its own.
            GroupsByGroup[EGroupName.BrokenCrossReferenceTypedResult] = new MicroEngineGroupName("X_BCR", "MicroEngineReferences", EGroupName.BrokenCrossReferenceTypedResult, "BrokenCrossReferenceTypedResult", 755, "wdColorRed", EGroup.References);
            GroupsByGroup[EGroupName.ExternalCrossReferenceTR] = new MicroEngineGroupName("X_ECR", "MicroEngineReferences", EGroupName.ExternalCrossReferenceTR, "ExternalDocumentReferences", 756, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.SourceLine] = new MicroEngineGroupName("X_SL", "MicroEngineReferences", EGroupName.SourceLine, "SourceLine", 757, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.NumberingInconsistentFormatDoesNotStartWithOne] = new MicroEngineGroupName("GRNIFS", "MicroEngineNumberingInconsistentNonStartingValue", EGroupName.NumberingInconsistentFormatDoesNotStartWithOne, "NumberingInconsistentNonStartingValue", 758, "wdColorSkyBlue", EGroup.Numbering);
            GroupsByGroup[EGroupName.NumberingInconsistentValueIsSkipped] = new MicroEngineGroupName("GRNIVS", "MicroEngineNumberingInconsistentSkippedValue", EGroupName.NumberingInconsistentValueIsSkipped, "NumberingInconsistentSkippedValue", 759, "wdColorSkyBlue", EGroup.Numbering);
            // REFERENCE_DEFINITION also uses its enum spelling as the fourth string, so a lookup
            // by that string needs the upper-case, underscored form.
            GroupsByGroup[EGroupName.REFERENCE_DEFINITION] = new MicroEngineGroupName("X_REFD", "MicroEngineReferences", EGroupName.REFERENCE_DEFINITION, "REFERENCE_DEFINITION", 760, "wdColorSkyBlue", EGroup.References);
            // The usage and first-usage abbreviation entries each get their own first string
            // beginning "X_A" but repeat an earlier QC entry's fourth string. For example,
            // "AbbreviationQCShouldBeExpanded" is carried by four records:
            // AbbreviationQCShouldBeExpanded, AbbreviationUsageShouldExpand, FirstUsageAbbreviated
            // and Abbreviations_Expand. The index keyed by the fourth string keeps one of those
            // four, while the index keyed by the first string keeps all four apart.
            GroupsByGroup[EGroupName.AbbreviationUsageShouldExpand] = new MicroEngineGroupName("X_AUSE", "MicroEngineAbbreviations", EGroupName.AbbreviationUsageShouldExpand, "AbbreviationQCShouldBeExpanded", 761, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationUsageShouldBeAbbreviated] = new MicroEngineGroupName("X_AUSA", "MicroEngineAbbreviations", EGroupName.AbbreviationUsageShouldBeAbbreviated, "AbbreviationQCShouldBeAbbreviated", 762, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationUsageShouldHaveInlineDefinition] = new MicroEngineGroupName("X_AUSI", "MicroEngineAbbreviations", EGroupName.AbbreviationUsageShouldHaveInlineDefinition, "AbbreviationQCShouldBeInlineDefined", 763, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationUsageInconsistent] = new MicroEngineGroupName("X_AUI", "MicroEngineAbbreviations", EGroupName.AbbreviationUsageInconsistent, "AbbreviationQcInconsistentAbbreviationInstance", 764, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationSidtableAbbreviationExcessLoaQualityCheck] = new MicroEngineGroupName("X_AELQ", "MicroEngineAbbreviations", EGroupName.AbbreviationSidtableAbbreviationExcessLoaQualityCheck, "AbbreviationQCShouldNotBeInLoaTable", 765, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationSidtableAbbreviationIncompleteLoaQualityCheck] = new MicroEngineGroupName("X_AILQ", "MicroEngineAbbreviations", EGroupName.AbbreviationSidtableAbbreviationIncompleteLoaQualityCheck, "AbbreviationQCShouldBeInLoaTable", 766, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.MultipleDefinition] = new MicroEngineGroupName("X_AMD", "MicroEngineAbbreviations", EGroupName.MultipleDefinition, "AbbreviationQCDuplicateDefinition", 767, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Inconsistency] = new MicroEngineGroupName("X_AINC", "MicroEngineAbbreviations", EGroupName.Inconsistency, "AbbreviationQCInconsistentDefinition", 768, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.FirstUsageNotInline] = new MicroEngineGroupName("X_AFNI", "MicroEngineAbbreviations", EGroupName.FirstUsageNotInline, "AbbreviationQCShouldBeInlineDefined", 769, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.FirstUsageAbbreviated] = new MicroEngineGroupName("X_AFA", "MicroEngineAbbreviations", EGroupName.FirstUsageAbbreviated, "AbbreviationQCShouldBeExpanded", 770, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_UnknownAbbreviationInstance] = new MicroEngineGroupName("X_AUAI", "MicroEngineAbbreviations", EGroupName.Abbreviations_UnknownAbbreviationInstance, "AbbreviationQCUnknown", 771, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_Expand] = new MicroEngineGroupName("X_AEX", "MicroEngineAbbreviations", EGroupName.Abbreviations_Expand, "AbbreviationQCShouldBeExpanded", 772, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_DefineInline] = new MicroEngineGroupName("X_ADI", "MicroEngineAbbreviations", EGroupName.Abbreviations_DefineInline, "AbbreviationQCShouldBeInlineDefined", 773, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_Abbreviate] = new MicroEngineGroupName("X_AAB", "MicroEngineAbbreviations", EGroupName.Abbreviations_Abbreviate, "AbbreviationQCShouldBeAbbreviated", 774, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_InconsistentDescriptionInstance] = new MicroEngineGroupName("X_AIDI", "MicroEngineAbbreviations", EGroupName.Abbreviations_InconsistentDescriptionInstance, "AbbreviationQcInconsistentDescriptionInstance", 775, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_InconsistentAbbreviationInstance] = new MicroEngineGroupName("X_AIAI", "MicroEngineAbbreviations", EGroupName.Abbreviations_InconsistentAbbreviationInstance, "AbbreviationQcInconsistentAbbreviationInstance", 776, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_SynopsisDocumentSectionAbbreviation] = new MicroEngineGroupName("X_ASDS", "MicroEngineAbbreviations", EGroupName.Abbreviations_SynopsisDocumentSectionAbbreviation, "AbbreviationDocumentSectionSynopsis", 777, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_ExecutiveSummaryDocumentSectionAbbreviation] = new MicroEngineGroupName("X_AESS", "MicroEngineAbbreviations", EGroupName.Abbreviations_ExecutiveSummaryDocumentSectionAbbreviation, "AbbreviationDocumentSectionExecutiveSummary", 778, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.Abbreviations_BodyDocumentSectionAbbreviation] = new MicroEngineGroupName("X_ABDS", "MicroEngineAbbreviations", EGroupName.Abbreviations_BodyDocumentSectionAbbreviation, "AbbreviationDocumentSectionBody", 779, "wdColorSkyBlue", EGroup.None);
            // Abbreviations_DocumentDefinitionsTable, and AbbreviationQC later, both use the
            // fourth string "AbbreviationQcDocumentTableDefinitionIssue". They join the original
            // QC entry of that name, giving three records.
            GroupsByGroup[EGroupName.Abbreviations_DocumentDefinitionsTable] = new MicroEngineGroupName("X_ADDT", "MicroEngineAbbreviations", EGroupName.Abbreviations_DocumentDefinitionsTable, "AbbreviationQcDocumentTableDefinitionIssue", 780, "wdColorSkyBlue", EGroup.None);
            // GrpDetectAusCitations, CcoreNZ and microengine_citationnz reuse country citation
            // strings. The two New Zealand keys share both second and fourth strings and differ
            // only by first string ("GRCNZ" against "GRCNZM") and integer.
            GroupsByGroup[EGroupName.GrpDetectAusCitations] = new MicroEngineGroupName("GRCAUS", "MicroEngineDetectAusCitations", EGroupName.GrpDetectAusCitations, "CitationReferencesAus", 781, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CcoreNZ] = new MicroEngineGroupName("GRCNZ", "MicroEngineDetectNzCitations", EGroupName.CcoreNZ, "CitationReferencesNz", 782, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.microengine_citationnz] = new MicroEngineGroupName("GRCNZM", "MicroEngineDetectNzCitations", EGroupName.microengine_citationnz, "CitationReferencesNz", 783, "wdColorSkyBlue", EGroup.References);
            // AusLegislationTreeTriggers and DetectCaLegislations repeat the Australian and
            // Canadian legislation second and fourth strings, both in the Legislation section.
            GroupsByGroup[EGroupName.AusLegislationTreeTriggers] = new MicroEngineGroupName("GRLAUS", "MicroEngineDetectAusExtendedLegislations", EGroupName.AusLegislationTreeTriggers, "LegislationReferencesAus", 784, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.DetectCaLegislations] = new MicroEngineGroupName("GRLCA", "MicroEngineDetectCaExtendedLegislations", EGroupName.DetectCaLegislations, "LegislationReferencesCa", 785, "wdColorSkyBlue", EGroup.Legislation);

            // Groups the table of authorities engine (MicroEngineTypedToa) files the authorities under: each is the group of the engine that found them.
            GroupsByGroup[EGroupName.CasesInternationalUs] = new MicroEngineGroupName("GRTCUS", "MicroEngineDetectUsCitations", EGroupName.CasesInternationalUs, "CitationReferencesUs", 786, "wdColorSkyBlue", EGroup.References);
            // Most entries in this block reuse an earlier country entry's second and fourth
            // strings, paired with a first string beginning "GRT" and a new integer. Under the
            // shared strings they compete with the country entries for the same slots. The US
            // federal and state citation cases pass the plain US citation second string rather
            // than the federal or state one.
            GroupsByGroup[EGroupName.CasesInternationalUsFederal] = new MicroEngineGroupName("GRTCUSF", "MicroEngineDetectUsCitations", EGroupName.CasesInternationalUsFederal, "CitationReferencesUsFederal", 787, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CasesInternationalUsState] = new MicroEngineGroupName("GRTCUSS", "MicroEngineDetectUsCitations", EGroupName.CasesInternationalUsState, "CitationReferencesUsState", 788, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CasesAustralia] = new MicroEngineGroupName("GRTCAUS", "MicroEngineDetectAusCitations", EGroupName.CasesAustralia, "CitationReferencesAus", 789, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CasesCanada] = new MicroEngineGroupName("GRTCCA", "MicroEngineDetectCaCitations", EGroupName.CasesCanada, "CitationReferencesCa", 790, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CasesNewZealand] = new MicroEngineGroupName("GRTCNZ", "MicroEngineDetectNzCitations", EGroupName.CasesNewZealand, "CitationReferencesNz", 791, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.CasesUnitedKingdom] = new MicroEngineGroupName("GRTCUK", "MicroEngineDetectUkCitations", EGroupName.CasesUnitedKingdom, "CitationReferencesUk", 792, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.LegislationsInternationalUs] = new MicroEngineGroupName("GRTLUS", "MicroEngineDetectUsExtendedLegislations", EGroupName.LegislationsInternationalUs, "LegislationReferencesUs", 793, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalUsFederal] = new MicroEngineGroupName("GRTLUSF", "MicroEngineDetectUsExtendedLegislations", EGroupName.LegislationsInternationalUsFederal, "LegislationReferencesUsFederal", 794, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalUsState] = new MicroEngineGroupName("GRTLUSS", "MicroEngineDetectUsLegislationsState", EGroupName.LegislationsInternationalUsState, "LegislationReferencesUsState", 795, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalAus] = new MicroEngineGroupName("GRTLAUS", "MicroEngineDetectAusExtendedLegislations", EGroupName.LegislationsInternationalAus, "LegislationReferencesAus", 796, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalCa] = new MicroEngineGroupName("GRTLCA", "MicroEngineDetectCaExtendedLegislations", EGroupName.LegislationsInternationalCa, "LegislationReferencesCa", 797, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalNz] = new MicroEngineGroupName("GRTLNZ", "MicroEngineDetectNzExtendedLegislations", EGroupName.LegislationsInternationalNz, "LegislationReferencesNz", 798, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.LegislationsInternationalUk] = new MicroEngineGroupName("GRTLUK", "MicroEngineDetectUkExtendedLegislations", EGroupName.LegislationsInternationalUk, "LegislationReferencesUk", 799, "wdColorSkyBlue", EGroup.Legislation);
            // The US and US federal rule entries here pass "MicroEngineTaCodeReferences", not the
            // "MicroEngineDetectUsRulesFederal" string of RuleReferencesUs and
            // RuleReferencesUsFederal. Their fourth strings still match those earlier rule
            // entries. The two fields therefore place these records among different neighbours.
            GroupsByGroup[EGroupName.RulesInternationalUs] = new MicroEngineGroupName("GRTRUS", "MicroEngineTaCodeReferences", EGroupName.RulesInternationalUs, "RuleReferencesUs", 800, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.RulesInternationalUsFederal] = new MicroEngineGroupName("GRTRUSF", "MicroEngineTaCodeReferences", EGroupName.RulesInternationalUsFederal, "RuleReferencesUsFederal", 801, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.RulesInternationalUsState] = new MicroEngineGroupName("GRTRUSS", "MicroEngineDetectUsRuleState", EGroupName.RulesInternationalUsState, "RuleReferencesUsState", 802, "wdColorSkyBlue", EGroup.Legislation);
            // TaCode and CustomInternational carry the fourth string "TaCodeReferences", as do
            // TaCodeReferences itself and AUTH00000015, all in EGroup.None. TaCodeLegislation
            // shares the first string of TaCodeReferences but has a different fourth string and
            // section.
            GroupsByGroup[EGroupName.TaCode] = new MicroEngineGroupName("GRTAC", "MicroEngineTaCodeReferences", EGroupName.TaCode, "TaCodeReferences", 803, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.CustomInternational] = new MicroEngineGroupName("GRTCI", "MicroEngineTaCodeReferences", EGroupName.CustomInternational, "TaCodeReferences", 804, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.LegislationUsStatesFound] = new MicroEngineGroupName("GRLUSSF", "MicroEngineDetectUsLegislationsState", EGroupName.LegislationUsStatesFound, "LegislationReferencesUsState", 805, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.RulesUsStatesFound] = new MicroEngineGroupName("GRRUSSF", "MicroEngineDetectUsRuleState", EGroupName.RulesUsStatesFound, "RuleReferencesUsState", 806, "wdColorSkyBlue", EGroup.Legislation);
            // An authority's group by its table of authorities category (MicroEngineDetectAuthoritiesBase); categories no tile shows keep their own.
            GroupsByGroup[EGroupName.AUTH00000108] = new MicroEngineGroupName("GRA108", "MicroEngineDetectUsCitations", EGroupName.AUTH00000108, "CitationReferencesUs", 807, "wdColorSkyBlue", EGroup.References);
            // The AUTH keys keep their own enum spelling. The first four reuse the fourth strings
            // of existing US citation, legislation, rule and TaCode entries. AUTH00000114 through
            // AUTH00000138 use their enum name as the fourth string, so each of those six has a
            // slot of its own in the index built from that field.
            GroupsByGroup[EGroupName.AUTH00000120] = new MicroEngineGroupName("GRA120", "MicroEngineDetectUsExtendedLegislations", EGroupName.AUTH00000120, "LegislationReferencesUs", 808, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.AUTH00000139] = new MicroEngineGroupName("GRA139", "MicroEngineTaCodeReferences", EGroupName.AUTH00000139, "RuleReferencesUs", 809, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.AUTH00000015] = new MicroEngineGroupName("GRA015", "MicroEngineTaCodeReferences", EGroupName.AUTH00000015, "TaCodeReferences", 810, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000114] = new MicroEngineGroupName("GRA114", "MicroEngineTaCodeReferences", EGroupName.AUTH00000114, "AUTH00000114", 811, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000119] = new MicroEngineGroupName("GRA119", "MicroEngineTaCodeReferences", EGroupName.AUTH00000119, "AUTH00000119", 812, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000135] = new MicroEngineGroupName("GRA135", "MicroEngineTaCodeReferences", EGroupName.AUTH00000135, "AUTH00000135", 813, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000136] = new MicroEngineGroupName("GRA136", "MicroEngineTaCodeReferences", EGroupName.AUTH00000136, "AUTH00000136", 814, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000137] = new MicroEngineGroupName("GRA137", "MicroEngineTaCodeReferences", EGroupName.AUTH00000137, "AUTH00000137", 815, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AUTH00000138] = new MicroEngineGroupName("GRA138", "MicroEngineTaCodeReferences", EGroupName.AUTH00000138, "AUTH00000138", 816, "wdColorSkyBlue", EGroup.None);
            // Grammar groups of US references (CaseCitation)
            GroupsByGroup[EGroupName.UsRefCaseFull] = new MicroEngineGroupName("GRURCF", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseFull, "UsRefCaseFull", 817, "wdColorSkyBlue", EGroup.References);
            // The US reference grammar entries each take their enum name as the fourth string and
            // a first string beginning "GRUR", so they are distinct under both fields. Under the
            // second string, the case entries fold into the US citation slot, the rule entries
            // into the TaCode slot and the statute entries into the US legislation slot.
            GroupsByGroup[EGroupName.UsRefCaseTreatmentFull] = new MicroEngineGroupName("GRURCTF", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseTreatmentFull, "UsRefCaseTreatmentFull", 818, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefCaseTreatmentCandidate] = new MicroEngineGroupName("GRURCTC", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseTreatmentCandidate, "UsRefCaseTreatmentCandidate", 819, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefCaseCandidate] = new MicroEngineGroupName("GRURCC", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseCandidate, "UsRefCaseCandidate", 820, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefCaseSectionFull] = new MicroEngineGroupName("GRURCSF", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseSectionFull, "UsRefCaseSectionFull", 821, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefCaseSectionCandidate] = new MicroEngineGroupName("GRURCSC", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseSectionCandidate, "UsRefCaseSectionCandidate", 822, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefCaseSectionTreatmentCandidate] = new MicroEngineGroupName("GRURCSTC", "MicroEngineDetectUsCitations", EGroupName.UsRefCaseSectionTreatmentCandidate, "UsRefCaseSectionTreatmentCandidate", 823, "wdColorSkyBlue", EGroup.References);
            GroupsByGroup[EGroupName.UsRefRuleRegulationFull] = new MicroEngineGroupName("GRURRF", "MicroEngineTaCodeReferences", EGroupName.UsRefRuleRegulationFull, "UsRefRuleRegulationFull", 824, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefRuleRegulationCandidate] = new MicroEngineGroupName("GRURRC", "MicroEngineTaCodeReferences", EGroupName.UsRefRuleRegulationCandidate, "UsRefRuleRegulationCandidate", 825, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefRuleRegulationSectionFull] = new MicroEngineGroupName("GRURRSF", "MicroEngineTaCodeReferences", EGroupName.UsRefRuleRegulationSectionFull, "UsRefRuleRegulationSectionFull", 826, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefRuleRegulationSectionCandidate] = new MicroEngineGroupName("GRURRSC", "MicroEngineTaCodeReferences", EGroupName.UsRefRuleRegulationSectionCandidate, "UsRefRuleRegulationSectionCandidate", 827, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteFull] = new MicroEngineGroupName("GRURSF", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteFull, "UsRefStatuteFull", 828, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteCandidate] = new MicroEngineGroupName("GRURSC", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteCandidate, "UsRefStatuteCandidate", 829, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteSectionFull] = new MicroEngineGroupName("GRURSSF", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteSectionFull, "UsRefStatuteSectionFull", 830, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteSectionCandidate] = new MicroEngineGroupName("GRURSSC", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteSectionCandidate, "UsRefStatuteSectionCandidate", 831, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteSectionTreatmentFull] = new MicroEngineGroupName("GRURSSTF", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteSectionTreatmentFull, "UsRefStatuteSectionTreatmentFull", 832, "wdColorSkyBlue", EGroup.Legislation);
            GroupsByGroup[EGroupName.UsRefStatuteSectionTreatmentCandidate] = new MicroEngineGroupName("GRURSSTC", "MicroEngineDetectUsExtendedLegislations", EGroupName.UsRefStatuteSectionTreatmentCandidate, "UsRefStatuteSectionTreatmentCandidate", 833, "wdColorSkyBlue", EGroup.Legislation);
            // UsRefPromptedSearchTextCandidate is the one grammar entry placed in EGroup.None
            // rather than References or Legislation.
            GroupsByGroup[EGroupName.UsRefPromptedSearchTextCandidate] = new MicroEngineGroupName("GRURPST", "MicroEngineTaCodeReferences", EGroupName.UsRefPromptedSearchTextCandidate, "UsRefPromptedSearchTextCandidate", 834, "wdColorSkyBlue", EGroup.None);

            // Other groups the engines register under
            GroupsByGroup[EGroupName.OxfordComma] = new MicroEngineGroupName("GROC", "MicroEngineOxfordComma", EGroupName.OxfordComma, "OxfordComma", 835, "wdColorSkyBlue", EGroup.EditingMistakes);
            // DESIGNATION_TZ_US duplicates UsTimeZone's second and fourth strings with the first
            // string "CTGRTZ". Td34Agencies does the same for DepartmentAndAgency. Both are in
            // CommonTerms.
            GroupsByGroup[EGroupName.DESIGNATION_TZ_US] = new MicroEngineGroupName("CTGRTZ", "MicroEngineTimeZones", EGroupName.DESIGNATION_TZ_US, "UsTimeZone", 836, "wdColorSkyBlue", EGroup.CommonTerms);
            GroupsByGroup[EGroupName.GrpDetectBusinessTitles] = new MicroEngineGroupName("GRBTS", "MicroEngineDetectBusinessTitle", EGroupName.GrpDetectBusinessTitles, "BusinessTitle", 837, "wdColorSkyBlue", EGroup.Specifics);
            GroupsByGroup[EGroupName.Td34Agencies] = new MicroEngineGroupName("CTGRDAS", "MicroEngineDetectAgencies", EGroupName.Td34Agencies, "DepartmentAndAgency", 838, "wdColorSkyBlue", EGroup.CommonTerms);
            GroupsByGroup[EGroupName.computed_value] = new MicroEngineGroupName("X_ACV", "MicroEngineAbbreviations", EGroupName.computed_value, "AbbreviationDefinitionLoa", 839, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.AbbreviationQC] = new MicroEngineGroupName("X_AQC", "MicroEngineAbbreviations", EGroupName.AbbreviationQC, "AbbreviationQcDocumentTableDefinitionIssue", 840, "wdColorSkyBlue", EGroup.None);
            GroupsByGroup[EGroupName.PersonsNameUser] = new MicroEngineGroupName("GRPNU", "MicroEnginePersonsName", EGroupName.PersonsNameUser, "PersonsName", 841, "wdColorSkyBlue", EGroup.Specifics);
            // ReferenceExternalUser reuses the external-document strings, and
            // ExternalCrossReferenceTR earlier also carries "ExternalDocumentReferences". That
            // gives three records under that fourth string, each with its own first string.
            GroupsByGroup[EGroupName.ReferenceExternalUser] = new MicroEngineGroupName("GREDRU", "MicroEngineExternalDocumentReferences", EGroupName.ReferenceExternalUser, "ExternalDocumentReferences", 842, "wdColorSkyBlue", EGroup.References);

            // Groups the add-in UI looks up: each carries the name id of the engine results it stands for.
            GroupsByGroup[EGroupName.UndefinedUsage] = new MicroEngineGroupName("X_UIUU", "MicroEngineTermsUsedButNotDefined", EGroupName.UndefinedUsage, "TermDefinitionUsedNotDefined", 843, "wdColorRed", EGroup.Ubnd);
            // The UI-facing entries each take a distinct first string beginning "X_UI" and repeat
            // an existing category's second and fourth strings and section.
            // MultiplyDefinedAbbreviation is the only sky-blue one among them, matching the
            // abbreviation entries it mirrors.
            GroupsByGroup[EGroupName.UnusedDefinition] = new MicroEngineGroupName("X_UIUD", "MicroEngineTermsDefinedNotUsed", EGroupName.UnusedDefinition, "TermDefinitionDefinedNotUsed", 844, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.InconsistentCapitalization] = new MicroEngineGroupName("X_UIIC", "MicroEngineTermsDefinitions", EGroupName.InconsistentCapitalization, "TermDefinitionInconsistentCapitalization", 845, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.AmbiguousDefinition] = new MicroEngineGroupName("X_UIAD", "MicroEngineDuplicatedTerms", EGroupName.AmbiguousDefinition, "TermDefinitionDuplicatedTerms", 846, "wdColorRed", EGroup.Definitions);
            GroupsByGroup[EGroupName.MultiplyDefinedAbbreviation] = new MicroEngineGroupName("X_UIMDA", "MicroEngineAbbreviations", EGroupName.MultiplyDefinedAbbreviation, "AbbreviationQCDuplicateDefinition", 847, "wdColorSkyBlue", EGroup.None);
            // Ignore mirrors IgnoreResult: both pass "wdColorWhite" and EGroup.Skeep, and they are
            // the only two entries with that colour. Their first, second and fourth strings all
            // differ, so each stays separately reachable.
            GroupsByGroup[EGroupName.Ignore] = new MicroEngineGroupName("X_IGN", "MicroEngineEnforceIgnore", EGroupName.Ignore, "Ignore", 848, "wdColorWhite", EGroup.Skeep);

            // The secondary indexes are derived only after every entry above has been added. Any
            // category added after this loop, outside the constructor, would be missing from them.
            // Many records repeat a code, an engine name or a name string. Where two records
            // produce the same key, the one enumerated later overwrites the earlier, so each
            // secondary dictionary can hold fewer entries than GroupsByGroup. For example, dozens
            // of abbreviation entries collapse to one engine-name entry.
            foreach (var groupGrouping in GroupsByGroup)
            {
                // The derived maps are filled with the indexer, so a repeated key overwrites
                // instead of throwing. Dictionary enumeration order is not a documented guarantee,
                // so which record wins a shared key should not be relied on. If GroupId holds a
                // repeated string such as "IPIP", which seven records share, this map ends with
                // one entry for it. A null key from any record would make the indexer throw, and
                // the static constructor would then fail with TypeInitializationException on every
                // later use.
                GroupsByGroupId[groupGrouping.Value.GroupId] = groupGrouping.Value;
                // Reading this property inside the constructor triggers its lazy build from the
                // already complete GroupsByGroup. This assignment then rewrites the same keys with
                // the same values.
                GroupsByGroupNameId[groupGrouping.Value.GroupNameId] = groupGrouping.Value;
                // As with the line above, the getter's lazy fill runs first, and the loop then
                // reassigns identical pairs.
                GroupsByEngineName[groupGrouping.Value.EngineName] = groupGrouping.Value;
                // The loop only reads GroupsByGroup and writes to the other maps. Adding an entry
                // to GroupsByGroup from inside it would invalidate the enumerator and throw
                // InvalidOperationException on the next step. GroupsByAbrName has no lazy rebuild,
                // so a category added to GroupsByGroup after the constructor finishes appears here
                // only if a caller writes it in directly.
                GroupsByAbrName[groupGrouping.Value.AbrGroupName] = groupGrouping.Value;
            }
        }


        /// <summary>
        /// This is the primary table and the only one holding every category. The enum key is
        /// unique, while the fields used by the other dictionaries are not.
        /// </summary>
        public static Dictionary<EGroupName, MicroEngineGroupName> GroupsByGroup { get; private set; }

        /// <summary>
        /// Code-keyed index. When several categories share a code, it returns only one of them.
        /// </summary>
        public static Dictionary<string, MicroEngineGroupName> GroupsByGroupId { get; private set; }

        /// <summary>
        /// Name-keyed index that rebuilds itself from GroupsByGroup whenever it is null. Setting it
        /// to null therefore forces a fresh rebuild on the next read, while setting any other
        /// dictionary replaces the index wholesale with no check against GroupsByGroup.
        /// </summary>
        public static Dictionary<string, MicroEngineGroupName> GroupsByGroupNameId
        {
            // Every read passes through this getter. After the first build, the cost is a single
            // null test. The map returned is the field's live instance, not a copy, so anything a
            // caller adds to it is seen by every later reader until the property is reassigned.
            get
            {
                // The null check makes a rebuild happen at most once after each reset to null. It
                // is not guarded by a lock, so two threads reading right after a reset may each
                // build their own copy, and the last one to be stored wins.
                if (_groupsByGroupName == null)
                {
                    // The new map is stored in the field before it is filled. If some record
                    // produced a null GroupNameId, the indexer would throw partway through and the
                    // field would keep the partly filled map. Because the field is then no longer
                    // null, later reads would return that partial map rather than retrying.
                    _groupsByGroupName = new Dictionary<string, MicroEngineGroupName>();
                    // The rebuild uses the same overwrite rule as the constructor loop: the later
                    // record wins when a name repeats.
                    foreach (var groupGrouping in GroupsByGroup)
                    {
                        // Records sharing a GroupNameId overwrite one another here. The finished
                        // map holds one entry per distinct GroupNameId value, not one per category
                        // in GroupsByGroup.
                        _groupsByGroupName[groupGrouping.Value.GroupNameId] = groupGrouping.Value;
                    }
                }

                // After the first read inside the constructor this field is non-null. Ordinary
                // reads therefore never enumerate GroupsByGroup again unless null has been
                // assigned in the meantime.
                return _groupsByGroupName;
            }

            // The setter is public, so any caller can swap in a different map. Readers holding the
            // old reference keep seeing the old contents.
            set
            {
                // Assigning null makes the next read rebuild from the current contents of
                // GroupsByGroup, so entries added or removed there since the last build are picked
                // up at that point.
                _groupsByGroupName = value;
            }
        }

        /// <summary>
        /// Engine-keyed index with the same lazy rebuild-on-null behaviour as GroupsByGroupNameId.
        /// Because many categories share one engine, each engine name maps to a single record,
        /// namely the last one enumerated for it.
        /// </summary>
        public static Dictionary<string, MicroEngineGroupName> GroupsByEngineName
        {
            // This getter has the same shape as the name-keyed one, but it is keyed by EngineName.
            // The two backing fields are independent, so resetting one leaves the other's contents
            // as they were.
            get
            {
                // The rebuild runs only when the backing field is null, for example after a caller
                // assigns null through the setter.
                if (_groupsByEngineName == null)
                {
                    // If EngineName holds the second constructor string, this map folds heavily.
                    // For example, "MicroEngineReferences" is passed by seventeen records and ends
                    // up as a single key.
                    _groupsByEngineName = new Dictionary<string, MicroEngineGroupName>();
                    foreach (var groupGrouping in GroupsByGroup)
                    {
                        // A repeated engine name overwrites without error, so this line does not
                        // throw on duplicates. Only a null EngineName would make the indexer
                        // throw.
                        _groupsByEngineName[groupGrouping.Value.EngineName] = groupGrouping.Value;
                    }
                }

                // Returns the live shared map. A caller that adds to it changes what every later
                // reader of this property gets.
                return _groupsByEngineName;
            }

            // Replacing this map bypasses GroupsByGroup entirely. Later reads return whatever the
            // caller stored until it is set back to null.
            set
            {
                // Nothing compares a stored map with GroupsByGroupNameId or GroupsByGroup. The
                // engine-keyed and name-keyed indexes can therefore be replaced independently and
                // end up describing different sets of records.
                _groupsByEngineName = value;
            }
        }

        /// <summary>
        /// Keyed by each record's name string. For the improper-phrase entry this string is
        /// "ImproperPhrases", which does not match its enum name, so lookups by the enum's text
        /// would miss it.
        /// </summary>
        public static Dictionary<string, MicroEngineGroupName> GroupsByAbrName { get; private set; }

        /// <summary>
        /// Backing field for GroupsByGroupNameId. Static reference fields start as null, so the
        /// property's first read, which happens inside the constructor loop, builds it. Storing
        /// null later again means rebuild on the next read.
        /// </summary>
        private static Dictionary<string, MicroEngineGroupName> _groupsByGroupName;

        /// <summary>
        /// Backing field for GroupsByEngineName, with the same rule that null means rebuild on the
        /// next read. Only that property's getter and setter change it.
        /// </summary>
        private static Dictionary<string, MicroEngineGroupName> _groupsByEngineName;

        /// <summary>
        /// This is a public mutable field, so its contents can be changed by any caller after the
        /// static constructor has run.
        /// </summary>
        public static HashSet<string> UnchangeableMicroEngineNames;

        /// <summary>
        /// A public static flag that starts as false, since nothing in the static constructor sets
        /// it. Any caller can change it, and the change applies to the whole process.
        /// </summary>
        public static bool UpdatedNames { get; set; }
    }
}
