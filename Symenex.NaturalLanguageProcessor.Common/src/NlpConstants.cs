/*
 * Defines the string labels that the TokenCategory class names, and a severity scale for results
 * that can be serialized. Every TokenCategory member is a compile-time const string, so any code
 * that compares, stores or switches on these labels works with the exact string values, not the
 * member names. Most values equal their member names, but several do not: some are shortened,
 * spelled differently or contain other characters. A C# const is copied into each consuming
 * assembly at build time, so changing a value here only takes effect where the consuming projects
 * are rebuilt. TokenResultSeverity carries data-contract attributes so its members serialize by
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// The class is static and has only const fields, so it holds no runtime state. Each member is
    /// a literal that is legal in switch case labels and attribute arguments. The comment headings
    /// group the labels loosely, and several headings (Currency, Legislation, Definitions, Table of
    /// Authorities) appear more than once, so related labels can sit far apart.
    /// </summary>
    public static class TokenCategory
    {
        // None
        public const string None = "None";

        // Word
        public const string Word = "Word";
        /// <summary>
        /// The case labels are separate strings from the Conditionally variants below them. An
        /// exact equality check for Uppercase does not match ConditionallyUppercase, so code that
        /// needs both must test both. A StartsWith or Contains test on Uppercase would also miss
        /// the conditional forms, because their values begin with "Conditionally".
        /// </summary>
        public const string Uppercase = "Uppercase";
        public const string Lowercase = "Lowercase";
        public const string MixedCase = "MixedCase";
        public const string Capitalized = "Capitalized";
        public const string ConditionallyCapitalized = "ConditionallyCapitalized";
        public const string ConditionallyMixedCase = "ConditionallyMixedCase";
        public const string ConditionallyUppercase= "ConditionallyUppercase";
        /// <summary>
        /// Contraction, Punctuated and Punctuation are three distinct values. Punctuated and
        /// Punctuation share the leading text "Punctuat", so only a whole-string comparison keeps
        /// them apart.
        /// </summary>
        public const string Contraction = "Contraction";
        public const string Punctuated = "Punctuated";
        public const string Punctuation = "Punctuation";
        public const string SingularAndPlural = "SingularAndPlural";
        public const string RomanNumeral = "RomanNumeral";
        public const string Typo = "Typo";
        public const string Inappropriate = "Inappropriate";

        // ZipCode
        public const string ZipCode = "ZipCode";
        /// <summary>
        /// ZipCode is a separate label from the three regional variants. ZipCodeUnitedStates is the
        /// exact leading text of ZipCodeUnitedStatesPlusFour, so a prefix or substring test on the
        /// US value also matches the plus-four value. Only equality separates them.
        /// </summary>
        public const string ZipCodeUnitedStates = "ZipCodeUnitedStates";
        public const string ZipCodeUnitedStatesPlusFour = "ZipCodeUnitedStatesPlusFour";
        public const string ZipCodeCanada = "ZipCodeCanada";

        // SocialSecurity
        public const string FederalEmployerIdentificationNumber = "FederalEmployerIdentificationNumber";
        /// <summary>
        /// These identifier labels all sit under the SocialSecurity heading, including the employer
        /// identification number on the line above. Each value is identical to its member name.
        /// </summary>
        public const string SocialSecurity = "SocialSecurity";
        public const string SocialInsuranceNumber = "SocialInsuranceNumber";
        public const string NationalInsuranceNumber = "NationalInsuranceNumber";

        // PatentNumber
        public const string PatentNumber = "PatentNumber";
        /// <summary>
        /// DesignPatent does not begin with PatentNumber, so a prefix test on PatentNumber will not
        /// cover design patents.
        /// </summary>
        public const string DesignPatent = "DesignPatent";

        // MathNumber, Numbering
        public const string MathNumber = "MathNumber";
        /// <summary>
        /// The value "Numbering" is the leading text of NumberingFake and NumberingWithinSentence
        /// here. It also leads NumberingKeyWord, NumberingTyped, NumberingList and
        /// NumberingListNotFound further down, so a prefix match on Numbering would collect all of
        /// them.
        /// </summary>
        public const string Numbering = "Numbering";
        public const string NumberingFake = "NumberingFake";
        public const string NumberingWithinSentence = "NumberingWithinSentence";
        /// <summary>
        /// Integer, CountingNumber, WholeNumber and Decimal are unrelated strings.
        /// IntegerWithCommas and DecimalWithCommas, under the Words heading, begin with Integer and
        /// Decimal respectively.
        /// </summary>
        public const string Integer = "Integer";
        public const string CountingNumber = "CountingNumber";
        public const string WholeNumber = "WholeNumber";
        public const string Decimal = "Decimal";

        // WhiteSpace
        public const string WhiteSpace = "WhiteSpace";
        public const string NonBreakingSpace = "NonBreakingSpace"; // "non-breaking space"
        /// <summary>
        /// HasNonBreakingSpaceAfter contains NonBreakingSpace as a substring but does not start
        /// with it. TabUnderlineAfter does start with Tab, so the two pairs behave differently
        /// under prefix matching.
        /// </summary>
        public const string HasNonBreakingSpaceAfter = "HasNonBreakingSpaceAfter";
        public const string Tab = "Tab";
        public const string TabUnderlineAfter = "TabUnderlineAfter";

        // InternetProtocolAddress
        public const string InternetProtocolAddress = "IPAddress";
        public const string InternetProtocolAddressV4 = "IPv4";

        // PhoneNumber
        public const string PhoneNumber = "PhoneNumber";
        /// <summary>
        /// Every phone label starts with "PhoneNumber". PhoneNumberUnitedStates is also the exact
        /// leading text of PhoneNumberUnitedStatesNoAreaCode, so only equality separates those two.
        /// </summary>
        public const string PhoneNumberUnitedStates = "PhoneNumberUnitedStates";
        public const string PhoneNumberUnitedStatesNoAreaCode = "PhoneNumberUnitedStatesNoAreaCode";
        public const string PhoneNumberEurope = "PhoneNumberEurope";
        public const string PhoneNumberAustralia = "PhoneNumberAustralia";
        public const string PhoneNumberJapan = "PhoneNumberJapan";
        public const string PhoneNumberInternational = "PhoneNumberInternational";
        public const string PhoneNumberExtension = "PhoneNumberExtension";

        // List Item
        public const string ListItem = "ListItem";
        /// <summary>
        /// DotNumber and DotXNumber differ by one letter. "Dot" is a common prefix of both, but
        /// neither value is a prefix of the other.
        /// </summary>
        public const string DotNumber = "DotNumber";
        public const string DotXNumber = "DotXNumber";

        // Negotiables
        public const string NegotiablesKeyword = "NegotiablesKeyword";
        /// <summary>
        /// Negotiable is a different string from NegotiablesKeyword. NegotiablesKeyword begins with
        /// "Negotiables", with an s, so a prefix test on Negotiable still matches both.
        /// </summary>
        public const string Negotiable = "Negotiable";

        // Currency
        public const string Currency = "Currency";
        /// <summary>
        /// A second Currency heading further down holds CurrencySymbol, CurrencyCode and
        /// CurrencyName. All of them, together with CurrencyUnitedStates, begin with the value of
        /// Currency.
        /// </summary>
        public const string CurrencyUnitedStates = "CurrencyUnitedStates";

        // Letters
        public const string SingleLetter = "SingleLetter";
        /// <summary>
        /// The letter labels are independent values. DoubleLowercaseLetters and
        /// DoubleUppercaseLetters differ only in the case word, so compare whole values rather than
        /// a shared prefix.
        /// </summary>
        public const string DoubleLowercaseLetters = "DoubleLowercaseLetters";
        public const string DoubleUppercaseLetters = "DoubleUppercaseLetters";
        public const string RepeatingLetter = "RepeatingLetter";

        // Words
        public const string BracketNumber = "BracketNumber";
        /// <summary>
        /// Although grouped under the Words heading, this block also holds numeric and web-form
        /// labels such as IntegerWithCommas, Percentage, Uri and Email. Their values equal their
        /// member names.
        /// </summary>
        public const string WordWithPeriods = "WordWithPeriods";
        public const string Acronym = "Acronym";
        public const string AcronymDefinition = "AcronymDefinition";
        public const string EnDash = "EnDash";
        public const string EmDash = "EmDash";
        public const string NonBreakingHyphen = "NonBreakingHyphen";
        /// <summary>
        /// Hyphenated, MixedLettersAndDigitsHyphenated and HyphenatedNumber are separate labels.
        /// "Hyphenated" is the leading text only of HyphenatedNumber, and MixedLettersAndDigits
        /// leads MixedLettersAndDigitsHyphenated.
        /// </summary>
        public const string Hyphenated = "Hyphenated";
        public const string MixedLettersAndDigits = "MixedLettersAndDigits";
        public const string MixedLettersAndDigitsHyphenated = "MixedLettersAndDigitsHyphenated";
        public const string DigitFollowedByLettersAndDigits = "DigitFollowedByLettersAndDigits";
        public const string LetterFollowedByDigitsAndLetters = "LetterFollowedByDigitsAndLetters";
        public const string Uri = "Uri";
        public const string Email = "Email";
        public const string IntegerWithCommas = "IntegerWithCommas";
        public const string DecimalWithCommas = "DecimalWithCommas";
        public const string Initialism = "Initialism";
        public const string Percentage = "Percentage";
        /// <summary>
        /// PatentClass is the leading text of PatentClassUnitedStates and PatentClassCooperative.
        /// It is not the leading text of PatentNumber, which starts with "PatentN".
        /// </summary>
        public const string PatentClassUnitedStates = "PatentClassUnitedStates";
        public const string PatentClassCooperative = "PatentClassCooperative";
        public const string PatentClass = "PatentClass";
        public const string Reinforced = "Reinforced";
        public const string Quoted = "Quoted";

        /// <summary>
        /// The name labels use plain words. GivenOrSurname is a label of its own, not a combination
        /// of GivenName and Surname, so code that accepts either must list all three values it
        /// cares about.
        /// </summary>
        public const string PersonsName = "PersonsName";
        public const string GivenName = "GivenName";
        public const string Surname = "Surname";
        public const string GivenOrSurname = "GivenOrSurname";
        /// <summary>
        /// UppercaseInitials2 and UppercaseInitials3 are distinct strings that differ only in the
        /// final digit.
        /// </summary>
        public const string UppercaseInitials2 = "UppercaseInitials2";
        public const string UppercaseInitials3 = "UppercaseInitials3";
        public const string AndCardinalNumbers = "AndCardinalNumbers";
        /// <summary>
        /// Space is a separate label from WhiteSpace, NonBreakingSpace and the other whitespace
        /// values. Exact comparison on Space does not match those.
        /// </summary>
        public const string Space = "Space";

        public const string HyphenatedNumber = "HyphenatedNumber";
        /// <summary>
        /// MagnitudeModifier and Fraction sit beside HyphenatedNumber with no heading. Their values
        /// equal their names.
        /// </summary>
        public const string MagnitudeModifier = "MagnitudeModifier";
        public const string Fraction = "Fraction";

        public const string Measurement = "Measurement";
        /// <summary>
        /// UnitOfMeasurement and MeasurementUnit are two different strings with similar wording.
        /// Only MeasurementUnit and MeasurementValue begin with the value of Measurement.
        /// </summary>
        public const string UnitOfMeasurement = "UnitOfMeasurement";
        public const string MeasurementUnit = "MeasurementUnit";
        public const string MeasurementValue = "MeasurementValue";

        public const string ElementReference = "ElementReference";

        public const string InTable = "InTable";
        /// <summary>
        /// InTable is the exact leading text of InTableContent, so only equality tells them apart.
        /// </summary>
        public const string InTableContent = "InTableContent";

        public const string Hexadecimal = "Hexadecimal";

        public const string LeadingZero = "LeadingZero";
        /// <summary>
        /// LeadingZero and NumberLeading are unrelated values, even though both contain "Leading".
        /// </summary>
        public const string NumberLeading = "NumberLeading";

        // Definitions
        public const string TermDefinition = "TermDefinition";
        /// <summary>
        /// Every definition label starts with "Term". The two ALike labels spell the value with a
        /// capital L, as shown, and exact comparison is case-sensitive. TermDefinition is the
        /// leading text of most labels in this block, but not of TermFalseDefinition, TermInstance
        /// or TermInstanceALike.
        /// </summary>
        public const string TermFalseDefinition = "TermFalseDefinition";
        public const string TermDefinitionIgnore = "TermDefinitionIgnore";
        public const string TermDefinitionIgnoreTrigger = "TermDefinitionIgnoreTrigger";
        public const string TermDefinitionIgnoreTriggerComma = "TermDefinitionIgnoreTriggerComma";
        public const string TermDefinitionDescription = "TermDefinitionDescription";
        public const string TermDefinitionALike = "TermDefinitionALike";
        public const string TermDefinitionDelimiter = "TermDefinitionDelimiter";
        public const string TermInstance = "TermInstance";
        public const string TermInstanceALike = "TermInstanceALike";

        // Date
        public const string Preposition = "Preposition";
        /// <summary>
        /// Preposition is listed under the Date heading, but its value carries no Date prefix. The
        /// Date, Day, Month, Quarter and DatePeriod values are all separate labels.
        /// </summary>
        public const string Date = "Date";
        public const string DateStart = "DateStart";
        public const string DateEnd = "DateEnd";
        public const string DayOfMonth = "DayOfMonth";
        public const string DayOfWeek = "DayOfWeek";
        public const string Year = "Year";
        public const string Month = "Month";
        public const string MonthWritten = "MonthWritten";
        /// <summary>
        /// QuarterYear is the leading text of QuarterYearWithValue, and Month is the leading text
        /// of MonthWritten. Both pairs need exact equality to be distinguished.
        /// </summary>
        public const string QuarterYear = "QuarterYear";
        public const string QuarterYearWithValue = "QuarterYearWithValue";
        public const string DatePeriodUnit = "DatePeriodUnit";
        public const string DatePeriodModifier = "DatePeriodModifier";
        public const string DatePeriodRelative = "DatePeriodRelative";
        public const string DatePeriodQuantity = "DatePeriodQuantity";
        public const string DateSingleWord = "DateSingleWord";

        // Number
        public const string OrdinalNumber = "OrdinalNumber";
        /// <summary>
        /// OrdinalNumber, CardinalNumber and RedundantNumber all end in "Number" and share no
        /// prefix. AndCardinalNumbers, under the names group, contains CardinalNumber as a
        /// substring.
        /// </summary>
        public const string CardinalNumber = "CardinalNumber";
        public const string RedundantNumber = "RedundantNumber";

        // Person
        public const string NamePrefix = "NamePrefix";
        /// <summary>
        /// The Person heading also covers ContainsNewLineCharacter and ContainsNewPageCharacter.
        /// Those two share the prefix "ContainsNew".
        /// </summary>
        public const string NameSuffix = "NameSuffix";
        public const string NameInitial = "NameInitial";
        public const string ContainsNewLineCharacter = "ContainsNewLineCharacter";
        public const string ContainsNewPageCharacter = "ContainsNewPageCharacter";

        // Company
        public const string CompanyName = "CompanyName";
        /// <summary>
        /// CompanyName is the leading text of CompanyNameExtended and of CompanyNameUser further
        /// down. NameStart and NameEnd are standalone values.
        /// </summary>
        public const string CompanyNameExtended = "CompanyNameExtended";
        public const string NameStart = "NameStart";
        public const string NameEnd = "NameEnd";

        // Currency
        public const string CurrencySymbol = "CurrencySymbol";
        public const string CurrencyCode = "CurrencyCode";
        public const string CurrencyName = "CurrencyName";

        // AU
        public const string AustralianBusinessNumber = "AustralianBusinessNumber";

        // Foreign
        public const string Field = "Field";
        /// <summary>
        /// Field is the leading text of each value in this block and also of FieldCode near the end
        /// of the class. A prefix match on Field therefore reaches beyond this Foreign group.
        /// </summary>
        public const string FieldUnderscore = "FieldUnderscore";
        public const string FieldSpaces = "FieldSpaces";
        public const string FieldX = "FieldX";
        public const string FieldQuestionMark = "FieldQuestionMark";

        // Iuml
        public const string MissingOpening = "MissingOpening";
        /// <summary>
        /// These four labels sit under the Iuml heading and their values equal their names.
        /// </summary>
        public const string MissingClosing = "MissingClosing";
        public const string IncompleteItem = "IncompleteItem";
        public const string IncompleteQuestion = "IncompleteQuestion";

        // Format
        public const string Highlight = "Highlight";
        /// <summary>
        /// Highlight, ColoredText, Strikethrough, Bullet and Bracketed are unrelated strings. Bold,
        /// Italic and Underlined are declared separately further down.
        /// </summary>
        public const string ColoredText = "ColoredText";
        public const string Strikethrough = "Strikethrough";
        public const string Bullet = "Bullet";
        public const string Bracketed = "Bracketed";

        // CreditCard
        public const string CreditCard = "CreditCard";
        /// <summary>
        /// CreditCard is the leading text of every other value in this block, so only exact
        /// comparison separates a generic card from a specific network or from CreditCardExtension.
        /// </summary>
        public const string CreditCardExtension = "CreditCardExtension";
        public const string CreditCardMasterCard = "CreditCardMasterCard";
        public const string CreditCardVisa = "CreditCardVisa";
        public const string CreditCardAmex = "CreditCardAmex";
        public const string CreditCardDinersClub = "CreditCardDinersClub";
        public const string CreditCardDiscover = "CreditCardDiscover";
        public const string CreditCardEnRoute = "CreditCardEnRoute";
        public const string CreditCardJCB = "CreditCardJCB";
        public const string CreditCardMaestro = "CreditCardMaestro";
        public const string CreditCardUATP = "CreditCardUATP";

        // Address
        public const string Address = "Address";
        /// <summary>
        /// Address is a separate value from the country-prefixed address labels below.
        /// AddressPostCode starts with it.
        /// </summary>
        public const string AddressPostCode = "AddressPostCode";

        // USAddress
        public const string UsAddressSecondaryUnit = "UsAddressSecondaryUnit";
        /// <summary>
        /// The US address values all begin with "Us" except SurnamePrefix, which is declared at the
        /// end of this block. UsAddress is the leading text of the UsAddress* labels, and UsZipCode
        /// does not begin with "UsZipStandard".
        /// </summary>
        public const string UsAddressStreetSuffix = "UsAddressStreetSuffix";
        public const string UsAddressStreetPrefix = "UsAddressStreetPrefix";
        public const string UsAddressCountry = "UsAddressCountry";
        public const string UsAddressCounty = "UsAddressCounty";
        public const string UsAddress = "UsAddress";
        public const string UsAddressState = "UsAddressState";
        public const string UsAddressStateCode = "UsAddressStateCode";
        public const string UsAddressCity = "UsAddressCity";
        public const string UsZipCode = "UsZipCode";
        public const string UsZipStandard = "UsZipStandard";
        public const string UsZipMilitary = "UsZipMilitary";
        public const string UsZipPoBox = "UsZipPoBox";
        public const string UsZipUnique = "UsZipUnique";
        public const string UsExpectedAddressee = "UsExpectedAddressee";
        public const string UsPoBox = "UsPoBox";
        public const string SurnamePrefix = "SurnamePrefix";

        // UKAddress
        public const string UkAddress = "UkAddress";
        /// <summary>
        /// The UK values all begin with "UkAddress". The merged post code and the plain post code
        /// are separate strings: UkAddressPostCode does not start UkAddressMergedPostCode.
        /// </summary>
        public const string UkAddressPostTown = "UkAddressPostTown";
        public const string UkAddressPostCode = "UkAddressPostCode";
        public const string UkAddressMergedPostCode = "UkAddressMergedPostCode";
        public const string UkAddressCountry = "UkAddressCountry";
        public const string UkAddressCounty = "UkAddressCounty";
        public const string UkAddressPoBox = "UkAddressPoBox";
        public const string UkAddressUnit = "UkAddressUnit";
        public const string UkAddressStreetType = "UkAddressStreetType";
        public const string UkAddressStreetDirection = "UkAddressStreetDirection";
        public const string UkAddressFloor = "UkAddressFloor";

        // AUAddress
        public const string AusAddress = "AusAddress";
        /// <summary>
        /// The heading says AUAddress, but both the member names and the values use "Aus" as the
        /// prefix. Code matching on these must use "AusAddress".
        /// </summary>
        public const string AusAddressCity = "AusAddressCity";
        public const string AusAddressPostCode = "AusAddressPostCode";
        public const string AusAddressCountry = "AusAddressCountry";
        public const string AusAddressState = "AusAddressState";
        public const string AusAddressPoBox = "AusAddressPoBox";
        public const string AusAddressUnit = "AusAddressUnit";
        public const string AusAddressFloor = "AusAddressFloor";
        public const string AusAddressStreetType = "AusAddressStreetType";
        public const string AusAddressStreetDirection = "AusAddressStreetDirection";

        // CAAddress
        public const string CaAddress = "CaAddress";
        /// <summary>
        /// The Canadian labels follow the same pattern as the UK ones, with a "CaAddress" prefix.
        /// They add station, delivery identifier and state values that other regions do not have.
        /// </summary>
        public const string CaAddressCountry = "CaAddressCountry";
        public const string CaAddressState = "CaAddressState";
        public const string CaAddressCity = "CaAddressCity";
        public const string CaAddressPoBox = "CaAddressPoBox";
        public const string CaAddressUnit = "CaAddressUnit";
        public const string CaAddressPostCode = "CaAddressPostCode";
        public const string CaAddressMergedPostCode = "CaAddressMergedPostCode";
        public const string CaAddressStationId = "CaAddressStationId";
        public const string CaAddressStreetDirection = "CaAddressStreetDirection";
        public const string CaAddressStreetType = "CaAddressStreetType";
        public const string CaAddressDeliveryIdentifier = "CaAddressDeliveryIdentifier";
        public const string CaAddressFloor = "CaAddressFloor";

        // NZAddress
        public const string NzAddress = "NzAddress";
        /// <summary>
        /// New Zealand values use the "NzAddress" prefix. Unlike the UK, this block has no merged
        /// post code label.
        /// </summary>
        public const string NzAddressPostTown = "NzAddressPostTown";
        public const string NzAddressPostCode = "NzAddressPostCode";
        public const string NzAddressCountry = "NzAddressCountry";
        public const string NzAddressPoBox = "NzAddressPoBox";
        public const string NzAddressUnit = "NzAddressUnit";
        public const string NzAddressStreetType = "NzAddressStreetType";
        public const string NzAddressStreetDirection = "NzAddressStreetDirection";
        public const string NzAddressFloor = "NzAddressFloor";

        // INAddress
        public const string InAddress = "InAddress";
        /// <summary>
        /// For this region the values drop the word Address: InAddressPinCode is stored as
        /// "InPinCode" and InAddressCity as "InCity". InAddress itself keeps the full word, so
        /// "InAddress" is not the prefix of the other values.
        /// </summary>
        public const string InAddressPinCode = "InPinCode";
        public const string InAddressPinCode3 = "InPinCode3";
        /// <summary>
        /// InPinCode3, InPinCode32 and InPinCode2 all begin with "InPinCode". "InPinCode3" is also
        /// the leading text of "InPinCode32", so only equality keeps those two apart.
        /// </summary>
        public const string InAddressPinCode32 = "InPinCode32";
        public const string InAddressPinCode2 = "InPinCode2";
        public const string InAddressPostOffice = "InPostOffice";
        public const string InAddressDivision = "InDivision";
        public const string InAddressRegion = "InRegion";
        public const string InAddressCircle = "InCircle";
        public const string InAddressCity = "InCity";
        public const string InAddressDistrict = "InDistrict";
        public const string InAddressState = "InState";
        public const string InAddressMergedPostCode = "InMergedPostCode";
        public const string InAddressCountry = "InCountry";
        public const string InAddressCounty = "InCounty";
        public const string InAddressPoBox = "InPoBox";
        public const string InAddressUnit = "InUnit";
        public const string InAddressStreetType = "InStreetType";
        public const string InAddressStreetDirection = "InStreetDirection";
        public const string InAddressFloor = "InFloor";

        // Mixed / Other (not line specific)
        public const string ALikeAddress = "ALikeAddress";
        /// <summary>
        /// As in the India block, these values drop the word Address: ALikeAddressFloor is stored
        /// as "ALikeFloor". Only ALikeAddress keeps it, so it is not a prefix of the others.
        /// </summary>
        public const string ALikeAddressFloor = "ALikeFloor";
        public const string ALikeAddressUnit = "ALikeUnit";
        public const string ALikeAddressStreetType = "ALikeStreetType";
        public const string ALikeAddressStreetDirection = "ALikeStreetDirection";
        public const string ALikeAddressUnitType = "ALikeUnitType";

        // Reference, Numbering, List
        // Numbering
        public const string NumberingKeyWord = "NumberingKeyWord"; // Numbering
        /// <summary>
        /// The keyword labels are not spelled consistently. NumberingKeyWord and ReferenceKeyWord
        /// use a capital W, while ReferenceNumberingKeyword uses a lowercase w. Case-sensitive
        /// comparisons must use each value exactly.
        /// </summary>
        public const string ReferenceKeyWord = "ReferenceKeyWord"; // Reference
        public const string ReferenceNumberingKeyword = "ReferenceNumberingKeyword"; // XREF
        public const string ReferenceNumbering = "ReferenceNumbering"; // XREF
        /// <summary>
        /// ReferenceNumbering is the leading text of ReferenceNumberingAppended but not of
        /// ReferenceNumberingKeyword's siblings in other groups. Exact equality is the only way to
        /// separate these.
        /// </summary>
        public const string ReferenceNumberingAppended = "ReferenceNumberingAppended";
        public const string NumberingTyped = "NumberingTyped"; // VALID NUMBERING
        public const string NumberingList = "NumberingList"; // LISTNUM
        public const string NumberingListNotFound = "NumberingListNotFound"; // XREF FROM LISTNUM

        // Reference
        public const string ReferenceTyped = "ReferenceTyped"; // VALID TYPED REFERENCE
        public const string ReferenceList = "ReferenceList"; // TOC, TOA
        /// <summary>
        /// ReferenceExternal is the leading text of both ReferenceExternalDocumentsConnector and
        /// ReferenceExternalUser.
        /// </summary>
        public const string ReferenceExternal = "ReferenceExternal";
        public const string ReferenceExternalDocumentsConnector = "ReferenceExternalDocumentsConnector";
        public const string ReferenceExternalUser = "ReferenceExternalUser";

        // ListNum
        public const string ListnumTyped = "ListnumTyped";
        /// <summary>
        /// ListnumTyped and ListnumList spell Listnum with a lowercase n, and ListTyped is a third,
        /// shorter value. A test on "ListTyped" does not match "ListnumTyped".
        /// </summary>
        public const string ListnumList = "ListnumList";
        public const string ListTyped = "ListTyped";

        // Miscellaneous
        public const string ReferenceAmbiguous = "ReferenceAmbiguous";

        // List Issues
        public const string ReferenceSectionKeyword = "ReferenceSectionKeyword";

        /// <summary>
        /// Each Manual label appends "Manual" to a reference form, such as ReferenceSection or
        /// ReferenceListnum. All of them begin with "Reference" but none begins with
        /// ReferenceManual except ReferenceManual itself.
        /// </summary>
        public const string ReferenceManual = "ReferenceManual";
        public const string ReferenceSectionManual = "ReferenceSectionManual";
        public const string ReferenceListManual = "ReferenceListManual";
        public const string ReferenceListnumManual = "ReferenceListnumManual";
        public const string ReferenceNotFoundManual = "ReferenceNotFoundManual";

        /// <summary>
        /// The direction keywords come in Dependent and Independent pairs for Above and for Below.
        /// Within each pair the values differ only in that one word.
        /// </summary>
        public const string ReferenceDirectionDependentAboveKeyword = "ReferenceDirectionDependentAboveKeyword"; // like "above"
        public const string ReferenceDirectionIndependentAboveKeyword = "ReferenceDirectionIndependentAboveKeyword"; // like "preceding"
        public const string ReferenceDirectionDependentBelowKeyword = "ReferenceDirectionDependentBelowKeyword"; // "below", but not "next"
        public const string ReferenceDirectionIndependentBelowKeyword = "ReferenceDirectionIndependentBelowKeyword"; // "following", "next"
        public const string ReferenceClusterConjunctionKeyword = "ReferenceClusterConjunctionKeyword"; // "through"
        public const string ReferenceProximityFarKeyword = "ReferenceProximityFarKeyword"; // "further"
        public const string ReferenceProximityNearKeyword = "ReferenceProximityNearKeyword";
        /// <summary>
        /// The cluster labels share the prefix "ReferenceCluster", and the proximity labels share
        /// "ReferenceProximity". Each value ends in "Keyword" with a lowercase w.
        /// </summary>
        public const string ReferenceClusterSeparatorKeyword = "ReferenceClusterSeparatorKeyword"; // "and", ","
        public const string ReferenceClusterPrecedingKeyword = "ReferenceClusterPrecedingKeyword";
        public const string ReferenceRelativeChildKeyword = "ReferenceRelativeChildKeyword";

        // Grouping
        public const string ReferenceClauseDelimiter = "ReferenceClauseDelimiter";
        /// <summary>
        /// ReferenceClause is the leading text of every other label in this block, and of
        /// ReferenceClauseSequence as well.
        /// </summary>
        public const string ReferenceClauseSequence = "ReferenceClauseSequence";
        public const string ReferenceClause = "ReferenceClause";
        public const string ReferenceClausePrecedingKeyword = "ReferenceClausePrecedingKeyword";
        public const string ReferenceClauseFollowingKeyword = "ReferenceClauseFollowingKeyword";

        public const string ReferenceBroken = "ReferenceBroken";
        /// <summary>
        /// ReferenceBroken is the leading text of ReferenceBrokenManual, and ReferenceDefinition
        /// likewise leads the definition sequence and keyword labels below.
        /// </summary>
        public const string ReferenceBrokenManual = "ReferenceBrokenManual";

        // Definitions
        public const string ReferenceDefinitionSequence = "ReferenceDefinitionSequence";
        public const string ReferenceDefinition = "ReferenceDefinition";
        public const string ReferenceDefinitionPrecedingKeyword = "ReferenceDefinitionPrecedingKeyword";

        // Legal
        public const string Legislation = "Legislation";
        /// <summary>
        /// The Legal values equal their names. NameOfCase is the leading text of NameOfCaseParty
        /// and NameOfCasePartyDelimiter.
        /// </summary>
        public const string Citation = "Citation";
        public const string NameOfCase = "NameOfCase";
        public const string NameOfCaseParty = "NameOfCaseParty";
        public const string NameOfCasePartyDelimiter = "NameOfCasePartyDelimiter";
        public const string JusticeTitle = "JusticeTitle";

        // Unclassified
        public const string LegislationExtendedKeyWord = "LegislationExtendedKeyWord";

        // US
        // Rule
        public const string UsRuleFederal = "UsRuleFederal";
        /// <summary>
        /// The US rule, legislation and citation labels all start with "Us". UsLegislation is the
        /// leading text of the federal, state, title, chapter and act variants.
        /// </summary>
        public const string UsRuleState = "UsRuleState";

        // Legislation
        public const string UsLegislation = "UsLegislation";
        public const string UsLegislationFederal = "UsLegislationFederal";

        public const string UsLegislationState = "UsLegislationState";

        public const string UsLegislationTitle = "UsLegislationTitle";
        public const string UsLegislationTitlePart = "UsLegislationTitlePart";

        public const string UsLegislationCodeChapter = "UsLegislationCodeChapter";
        public const string UsLegislationCodeChapterName = "UsLegislationCodeChapterName";

        public const string UsLegislationNameOfAct = "UsLegislationNameOfAct";
        /// <summary>
        /// The "Il" in these two labels is kept as it stands in the names, and each value repeats
        /// it unchanged.
        /// </summary>
        public const string UsLegislationStateIlNameOfAct = "UsLegislationStateIlNameOfAct";
        public const string UsLegislationStateIlIdOfAct = "UsLegislationStateIlIdOfAct";
        public const string UsLegislationNameOfActReference = "UsLegislationNameOfActReference";
        public const string UsLegislationFullCodeName = "UsLegislationFullCodeName";
        public const string UsLegislationTresRegKeyWord = "UsLegislationTresRegKeyWord";

        // Citation
        public const string UsCourtNameAndDate = "UsCourtNameAndDate";
        /// <summary>
        /// UsCourtNameAndDate and UsCourtDate are separate strings from UsCitationCourt,
        /// UsCitationDate and UsCitationCourtAndDate declared below.
        /// </summary>
        public const string UsCourtDate = "UsCourtDate";

        public const string UsLegislationStateSubject = "UsLegislationStateSubject";
        public const string UsLegislationStateSubjectAbbreviation = "UsLegislationStateSubjectAbbreviation";

        public const string UsCitation = "UsCitation";
        /// <summary>
        /// UsCitation is the leading text of every later UsCitation* value, including the docket,
        /// reporter and district labels.
        /// </summary>
        public const string UsCitationFederal = "UsCitationFederal";
        public const string UsCitationState = "UsCitationState";

        public const string AusCitation = "AusCitation";

        public const string CaCitation = "CaCitation";
        public const string NzCitation = "NzCitation";
        public const string UkCitation = "UkCitation";

        public const string UsCitationDocketNbr = "UsCitationDocketNbr";
        public const string UsCitationDocketNbrCandidate = "UsCitationDocketNbrCandidate";

        /// <summary>
        /// This value contains an ampersand ("UsCitationCourt&amp;Date") instead of the word And
        /// used in the member name. It must be escaped wherever the label is written into XML or a
        /// URL.
        /// </summary>
        public const string UsCitationCourtAndDate = "UsCitationCourt&Date";
        public const string UsCitationCourt = "UsCitationCourt";
        public const string UsCitationDate = "UsCitationDate";

        /// <summary>
        /// The value is shortened to "UsCitationDbIdAndERN" and does not match the member name
        /// letter for letter.
        /// </summary>
        public const string UsCitationDbAndElectronicReportNumber = "UsCitationDbIdAndERN";

        /// <summary>
        /// The value is "UsCitationPinsite", spelled differently from the member name
        /// UsCitationPincite. Stored or compared text uses the value's spelling.
        /// </summary>
        public const string UsCitationPincite = "UsCitationPinsite";
        public const string UsCitationSupra = "UsCitationSupra";

        public const string UsCitationReporter = "UsCitationReporter";
        public const string UsCitationFederalReporter = "UsCitationFederalReporter";
        public const string UsCitationStateReporter = "UsCitationStateReporter";

        /// <summary>
        /// UsCitationReporter, declared just above, is the leading text of all four reporter detail
        /// labels here. It is not the leading text of the federal and state reporter labels, which
        /// insert Federal or State first.
        /// </summary>
        public const string UsCitationReporterName = "UsCitationReporterName";
        public const string UsCitationReporterAbbreviation = "UsCitationReporterAbbreviation";
        public const string UsCitationReporterPage = "UsCitationReporterPage";
        public const string UsCitationReporterEdition = "UsCitationReporterEdition";
        public const string UsCitationFreeText = "UsCitationFreeText";

        // Citation (Intermediate)
        public const string UsCitationDistrictAbbreviation = "UsCitationDistrictAbbreviation";
        /// <summary>
        /// The two district labels are listed under the Intermediate heading and share the prefix
        /// "UsCitationDistrict".
        /// </summary>
        public const string UsCitationDistrictName = "UsCitationDistrictName";

        // Legislation
        public const string UkLegislation = "UkLegislation";
        /// <summary>
        /// The UK legal labels mirror the US ones with the "Uk" prefix. They also include
        /// UkRegnalYear, which has no counterpart in the other regions.
        /// </summary>
        public const string UkLegislationNameOfAct = "UkLegislationNameOfAct";

        public const string UkCourtAbbreviation = "UkCourtAbbreviation";
        public const string UkCourtName = "UkCourtName";

        public const string UkReporterAbbreviation = "UkReporterAbbreviation";
        public const string UkReporterName = "UkReporterName";

        public const string UkRegnalYear = "UkRegnalYear";
        public const string UkAuthorAndLegislationTitle = "UkAuthorAndLegislationTitle";

        // Legislation
        public const string CaLegislation = "CaLegislation";
        /// <summary>
        /// The Canadian legal block repeats the UK layout with the "Ca" prefix. Note that
        /// CaCitation is declared separately, above.
        /// </summary>
        public const string CaLegislationNameOfAct = "CaLegislationNameOfAct";

        public const string CaCourtAbbreviation = "CaCourtAbbreviation";
        public const string CaCourtName = "CaCourtName";

        public const string CaReporterAbbreviation = "CaReporterAbbreviation";
        public const string CaReporterName = "CaReporterName";

        public const string CaAuthorAndLegislationTitle = "CaAuthorAndLegislationTitle";

        // AU
        // Legislation
        public const string AusLegislation = "AusLegislation";
        /// <summary>
        /// The Australian legal labels use "Aus", matching the address block, and add
        /// AusParentheticalClause.
        /// </summary>
        public const string AusLegislationNameOfAct = "AusLegislationNameOfAct";

        public const string AusCourtAbbreviation = "AusCourtAbbreviation";
        public const string AusCourtName = "AusCourtName";

        public const string AusReporterAbbreviation = "AusReporterAbbreviation";
        public const string AusReporterName = "AusReporterName";

        public const string AusAuthorAndLegislationTitle = "AusAuthorAndLegislationTitle";
        public const string AusParentheticalClause = "AusParentheticalClause";

        // NZ
        public const string NzLegislation = "NzLegislation";
        /// <summary>
        /// The New Zealand block adds NzMaoriLandCourtName to the common layout of name of act,
        /// court, reporter and author title.
        /// </summary>
        public const string NzLegislationNameOfAct = "NzLegislationNameOfAct";

        public const string NzCourtAbbreviation = "NzCourtAbbreviation";
        public const string NzCourtName = "NzCourtName";

        public const string NzReporterAbbreviation = "NzReporterAbbreviation";
        public const string NzReporterName = "NzReporterName";

        public const string NzAuthorAndLegislationTitle = "NzAuthorAndLegislationTitle";
        public const string NzMaoriLandCourtName = "NzMaoriLandCourtName";

        // Table of Authorities
        public const string TaCitation = "TaCitation";
        /// <summary>
        /// The Table of Authorities labels use the prefix "Ta". TaCitation, TaLegislation and
        /// TaRule each lead their own state and federal variants.
        /// </summary>
        public const string TaCitationState = "TaCitationState";
        public const string TaCitationFederal = "TaCitationFederal";

        public const string TaLegislation = "TaLegislation";
        public const string TaLegislationFederal = "TaLegislationFederal";
        public const string TaLegislationState = "TaLegislationState";

        public const string TaRule = "TaRule";
        public const string TaRuleFederal = "TaRuleFederal";
        public const string TaRuleState = "TaRuleState";

        public const string TaCustom = "TaCustom";

        /// <summary>
        /// SectionSign and VersusKeyword are declared after TaCustom without a heading of their
        /// own.
        /// </summary>
        public const string SectionSign = "SectionSign";
        public const string VersusKeyword = "VersusKeyword";

        // Misc
        public const string BusinessTitle = "BusinessTitle";
        /// <summary>
        /// BusinessTitle is the leading text of BusinessTitlePart. The same base-plus-Part pattern
        /// repeats for WorldLocation, DepartmentAndAgency, WorldLanguage, Holiday, UsTimeZone,
        /// Miscellaneous, Culture and PolicyStandard below.
        /// </summary>
        public const string BusinessTitlePart = "BusinessTitlePart";

        public const string WorldLocation = "WorldLocation";
        public const string WorldLocationPart = "WorldLocationPart";
        public const string WorldLocationDirection = "WorldLocationDirection";
        public const string WorldLocationKeyword = "WorldLocationKeyword";
        public const string WorldLocationPrefix = "WorldLocationPrefix";

        public const string DepartmentAndAgency = "DepartmentAndAgency";
        public const string DepartmentAndAgencyPart = "DepartmentAndAgencyPart";

        /// <summary>
        /// The regional department labels all start with DepartmentAndAgencyPart. A prefix match on
        /// that value collects every region plus the plain Part label, and DepartmentAndAgency also
        /// leads DepartmentAndAgencyStopWord.
        /// </summary>
        public const string DepartmentAndAgencyPartCa = "DepartmentAndAgencyPartCa";
        public const string DepartmentAndAgencyPartEu = "DepartmentAndAgencyPartEu";
        public const string DepartmentAndAgencyPartUs = "DepartmentAndAgencyPartUs";
        public const string DepartmentAndAgencyPartUn = "DepartmentAndAgencyPartUn";
        public const string DepartmentAndAgencyPartUk = "DepartmentAndAgencyPartUk";
        public const string DepartmentAndAgencyPartAus = "DepartmentAndAgencyPartAus";
        public const string DepartmentAndAgencyPartNon = "DepartmentAndAgencyPartNon";

        public const string DepartmentAndAgencyStopWord = "DepartmentAndAgencyStopWord";

        public const string WorldLanguage = "WorldLanguage";
        public const string WorldLanguagePart = "WorldLanguagePart";

        public const string Holiday = "Holiday";
        public const string HolidayPart = "HolidayPart";

        public const string UsTimeZone = "UsTimeZone";
        public const string UsTimeZonePart = "UsTimeZonePart";

        public const string Toc = "Toc";
        /// <summary>
        /// Toc and Toa are three-letter values that begin other labels: "Toc" leads TocTyped and
        /// "Toa" leads ToaHeader and ToaSectionHeader.
        /// </summary>
        public const string Toa = "Toa";
        public const string TocTyped = "TocTyped";

        /// <summary>
        /// The member is named TechniqueStartsWith, but its value is just "Technique". That value
        /// is the leading text of TechniqueDictionary's value.
        /// </summary>
        public const string TechniqueStartsWith = "Technique";
        public const string TechniqueDictionary = "TechniqueDictionary";
        public const string NeutralCase = "NeutralCase";

        public const string HeaderFooter = "HeaderFooter";

        public const string Miscellaneous = "Miscellaneous";
        public const string MiscellaneousPart = "MiscellaneousPart";

        /// <summary>
        /// Each User label appends "User" to a base category. Their values begin with
        /// WorldLocation, PersonsName, CompanyName or Miscellaneous, so prefix tests on those bases
        /// also match the User forms.
        /// </summary>
        public const string WorldLocationUser = "WorldLocationUser";
        public const string PersonsNameUser = "PersonsNameUser";
        public const string CompanyNameUser = "CompanyNameUser";
        public const string MiscellaneousUser = "MiscellaneousUser";

        public const string Culture = "Culture";
        public const string CulturePart = "CulturePart";

        public const string PolicyStandard = "PolicyStandard";
        public const string PolicyStandardPart = "PolicyStandardPart";

        public const string WrittenNumber = "WrittenNumber";

        /// <summary>
        /// CommonTermUnit is the leading text of CommonTermUnitName.
        /// </summary>
        public const string CommonTermUnit = "CommonTermUnit"; // And unit
        public const string CommonTermUnitName = "CommonTermUnitName";

        public const string TitleAllowedLowercase = "TitleAllowedLowercase";

        // Custom
        //   Definitions
        public const string FootnoteEndnote = "FootnoteEndnote";

        // Abbreviations
        public const string Abbreviation = "Abbreviation";
        /// <summary>
        /// Abbreviation is the leading text of every label in this block. AbbreviationDefinition is
        /// not the leading text of AbbreviationDefinitionUsageInstance's neighbours, only of that
        /// one label.
        /// </summary>
        public const string AbbreviationDescription = "AbbreviationDescription";
        public const string AbbreviationDefinition = "AbbreviationDefinition";
        public const string AbbreviationInstance = "AbbreviationInstance";
        public const string AbbreviationDescriptionInstance = "AbbreviationDescriptionInstance";
        public const string AbbreviationDefinitionUsageInstance = "AbbreviationDefinitionUsageInstance";

        /// <summary>
        /// The inline abbreviation labels all start with "InlineAbbreviation".
        /// InlineAbbreviationComment leads InlineAbbreviationCommentDelimiter, and
        /// InlineAbbreviationD leads four different labels, so exact equality is needed.
        /// </summary>
        public const string InlineAbbreviationComment = "InlineAbbreviationComment";
        public const string InlineAbbreviationCommentDelimiter = "InlineAbbreviationCommentDelimiter";
        public const string UnknownAbbreviation = "UnknownAbbreviation";
        public const string InlineAbbreviationDefinition = "InlineAbbreviationDefinition";
        public const string InlineAbbreviationDelimiter = "InlineAbbreviationDelimiter";
        public const string InlineAbbreviationDescription = "InlineAbbreviationDescription";
        public const string InlineAbbreviationDuplicateDefinition = "InlineAbbreviationDuplicateDefinition";
        public const string InlineAbbreviationInconsistentDefinition = "InlineAbbreviationInconsistentDefinition";
        /// <summary>
        /// The Loa labels share the prefix "LoaAbbreviation" and mirror four of the inline forms.
        /// MasterListCollision is the exact leading text of MasterListCollisionTemp.
        /// </summary>
        public const string LoaAbbreviationDefinition = "LoaAbbreviationDefinition";
        public const string LoaAbbreviationDescription = "LoaAbbreviationDescription";
        public const string LoaAbbreviationDuplicateDefinition = "LoaAbbreviationDuplicateDefinition";
        public const string LoaAbbreviationInconsistentDefinition = "LoaAbbreviationInconsistentDefinition";
        public const string MasterListAbbreviationDefinition = "MasterListAbbreviationDefinition";
        public const string MasterListCollision = "MasterListCollision";
        public const string MasterListCollisionTemp = "MasterListCollisionTemp";

        // Headings
        public const string LikelyHeading = "LikelyHeading";

        /// <summary>
        /// FieldCode begins with the value of Field, so it also falls under any prefix test written
        /// for the Field group above.
        /// </summary>
        public const string FieldCode = "FieldCode";

        public const string Symbol = "Symbol";

        public const string Bold = "Bold";
        public const string Italic = "Italic";
        public const string Underlined = "Underlined";

        /// <summary>
        /// All three values begin with "Term", which is shared with the definition labels above.
        /// The two inconsistent-caps labels differ only in Candidate versus Phrase.
        /// </summary>
        public const string TermUndefinedHasToBe = "TermUndefinedHasToBe";
        public const string TermInconsistentCapsCandidateExclusion = "TermInconsistentCapsCandidateExclusion";
        public const string TermInconsistentCapsPhraseExclusion = "TermInconsistentCapsPhraseExclusion";

        /// <summary>
        /// ImproperPhrase is the leading text of ImproperPhrasePart.
        /// </summary>
        public const string ImproperPhrase = "ImproperPhrase";
        public const string ImproperPhrasePart = "ImproperPhrasePart";

        public const string TableFootnote = "TableFootnote";

        // Court of Appeals StopWord List
        public const string CourtsOfAppeals = "CourtsOfAppeals";
        /// <summary>
        /// CourtsOfAppeals is the leading text of CourtsOfAppealsIdentifier. UsDistrict and
        /// UsTerritory begin with "Us", like the US legal labels.
        /// </summary>
        public const string UsDistrict = "UsDistrict";
        public const string UsTerritory = "UsTerritory";
        public const string CourtsOfAppealsIdentifier = "CourtsOfAppealsIdentifier";

        // Oxford Comma
        public const string OxfordCommaTrigger = "OCT";
        /// <summary>
        /// These values are the initials of the member names: OxfordCommaTrigger gives "OCT",
        /// OxfordCommaSuggestion gives "OCS" and OxfordCommaHit gives "OCH".
        /// </summary>
        public const string OxfordCommaSuggestion = "OCS";
        public const string OxfordCommaHit = "OCH";

        /// <summary>
        /// The exclusion values follow the same initials rule. "OCE" for OxfordCommaExclusion is
        /// the leading text of "OCECT", "OCEWT" and "OCET", so only exact equality separates the
        /// four.
        /// </summary>
        public const string OxfordCommaExclusionCategoryTrigger= "OCECT";
        public const string OxfordCommaExclusionWordTrigger = "OCEWT";
        public const string OxfordCommaExclusionTriggered = "OCET";
        public const string OxfordCommaExclusion = "OCE";

        // Table of Authorities
        public const string ToaHeader = "ToaHeader";           // A table of authorities header
        public const string ToaSectionHeader = "ToaSectionHeader";    // Section headers for the cases, statutes, other, could just be cases
        public const string TypedToaEntry = "TypedToaEntry";        // An rendered entry typed in for the table of authorities
        public const string TypedToaSection = "TypedToaSection";      // An inserted section (SEC or Statutes)
        public const string TypedToa = "TypedToa";            // An inserted TOA
        /// <summary>
        /// InRe is declared after the table-of-authorities labels without a heading of its own. Its
        /// value equals its name.
        /// </summary>
        public const string InRe = "InRe";
    }

    /// <summary>
    /// DataContract with EnumMember on each member makes the data-contract serializer write members
    /// by name. Renaming a member changes the serialized form, while reordering changes only the
    /// numeric values. Serializing a numeric value that matches no member, such as a cast 6, fails
    /// with DataContractSerializer.
    /// </summary>
    [DataContract]
    public enum TokenResultSeverity
    {
        /// <summary>
        /// None is explicitly 0, so default(TokenResultSeverity) and any zero-initialized field
        /// read as None. The following members count up implicitly: Diagnostic is 1, Info 2,
        /// Success 3, Warning 4 and Error 5.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] Diagnostic,
        [EnumMember] Info,
        [EnumMember] Success,
        [EnumMember] Warning,
        /// <summary>
        /// Error has the highest numeric value, 5. A comparison such as severity &gt;= Warning
        /// therefore matches Warning and Error only. Inserting a new member before Error would
        /// shift its number.
        /// </summary>
        [EnumMember] Error,
    }
}
