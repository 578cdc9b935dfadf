using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Symenex.Licensing
{
    public enum SymenexProduct
    {
        None,
        All,
        PatentCompanion,
        ThreeBClean,
        DocXtools,
        DocXtoolsCompanion,
        ContractCompanion,
        ContractCompanionSimple,
        LitigationCompanion,
        [System.ComponentModel.Description("XXXXX Use WritingCompanion instead XXXXX was not removed for backward compatibility reason")]
        AbbrCompanion,
        WritingCompanion,

        // names used by the add-ins and the analysis service; no key abbreviation maps to them
        NotSet,
        DocumentAnalysis,
        DocumentAnalysisForLifeSciences,
        BryceDocumentAnalysisForLifeSciencesComparison,
        Contracts,
        ContractsSimple,
        Litigation,
        Abbreviations,
        Abbreviations_Client,
        Abbreviations_Server,
        Abbreviations_Endpoint,
        LifeSciences,
        DocXtoolsLifeSciences,
        WorkingCopy,
        Melsatix,
        Metadata,
        ContractComp,
        LitigationComp,
        WritingComp,
        WritingCoach,
        ReviewCompanion,
        ReviewWord,
        Quickstyles,
        Product_Forms,
        IAIExecutor,
        AnalysisWord,
        AnalysisWordValidatorCompatible,
        AppRiskWord,
        AppRiskWord2015,
        AppRiskWord365,
        AppRiskWordPro,
        Trial,
        iForensics,
        CC,
        DXCC,
        DXLC,
        DXTLS
    }

    public enum SymenexProductKeyError
    {
        None,
        
        // this is the starting point for things to be considered a warning.
        // don't end a key check method if the error is a warning, because you might be ignoring a fatal error later
        LicenseExpiringWarning,
        LicensePastExpirationWarning,
        PleaseContactSupportWarning,
        OtherWarning,
        WarningsBelowThisValue, // this should always be last of the "warnings"
        
        ProductMismatch,
        
        InvalidProduct,
        MissingCustomerId,
        InvalidCustomerIdCharacter,
        InvalidCustomerId,

        GeneralOptionsTooShort,
        InvalidCheckOnlineCharacter,
        InvalidTelemetryCharacter,
        KeyNotFoundOnServer,

        TrialKeyNotAllowed,
        InvalidTrialMonthCharacter,
        InvalidTrialMonth,
        OutsideTrialPeriod,
        LicenseExpired,

        MissingSpecificOptions,
        InvalidSpecificOptionsCharacter,
        InvalidSpecificOption,

        CustomerSupportAndChecksumTooShort,
        InvalidCustomerSupportCharacter,
        InvalidCustomerSupport,
        BadChecksum,

        InstallOnly,

        UnableToRecreate,
        PleaseContactSupport,
        Other,

        NoError = None
    }

    /// <summary>
    /// Telemetry Options are None and Required.
    /// On older versions, Telemetry Options were None, UsageOnly, and UsageAndException.
    /// On those older versions, UsageOnly and UsageAndException are both changed to Required.
    /// On new versions, three options are defined if we need more granularity in the future.
    /// However, for now, Usage and Exception Errors are bundled together in the same category.
    /// </summary>
    public enum Telemetry
    {
        Allowed,
        NotAllowed,
        Required
    }

    public class SymenexProductKey
    {
        // constructor
        public SymenexProductKey()
        {
            Clear();
        }

        //constructor
        public SymenexProductKey(string key)
        {
            PopulateFieldsFromString(key);
        }

        //constructor
        public SymenexProductKey(SymenexProduct product, char customerSupport, string customerId,
            string specificOptions = SpecificOptionsDefault, bool checkOnline = true, char telemetry = TelemetryAllowed, int trialMonth = TrialMonthNone,
            bool isInstallOnly = false)
        {
            Clear();
            Product = product;
            CustomerId = customerId ?? string.Empty;
            IsInstallOnly = isInstallOnly;
            CheckOnline = checkOnline;
            TelemetryValue = telemetry;
            TrialMonth = trialMonth;
            SpecificOptions = specificOptions ?? string.Empty;
            CustomerSupport = customerSupport;
        }

        public void Clear()
        {
            Product = SymenexProduct.None;
            CustomerId = string.Empty;
            IsInstallOnly = false;
            CheckOnline = true;
            TelemetryValue = TelemetryAllowed;
            TrialMonth = TrialMonthNone;
            SpecificOptions = SpecificOptionsDefault;
            CustomerSupport = CustomerSupportDefault;
        }

        // get the abbreviation for a product
        public static string GetAbbreviation(SymenexProduct product)
        {
            return ProductAbbreviations.GetAbbreviation(product);
        }

        // given an abbreviation, get the matching product
        public static SymenexProduct GetProductFromAbbreviation(string abbreviation)
        {
            return ProductAbbreviations.GetProductFromAbbreviation(abbreviation);
        }

        // does 'key', from a license key, equal 'myProduct'
        public static bool IsMatch(SymenexProduct key, SymenexProduct myProduct)
        {
            return ProductAbbreviations.IsMatch(key, myProduct);
        }

        // trim safe
        private static string TrimSafe(string key)
        {
            if (key == null) return string.Empty;
            return key.Trim();
        }

        // is a valid character?
        public static bool IsValidCharacter(char character)
        {
            // digits 0-9
            if (character >= '0' && character <= '9') return true;

            // uppercase alphabetic A-Z
            if (character >= 'A' && character <= 'Z') return true;

            // lowercase alphabetic a-z
            if (character >= 'a' && character <= 'z') return true;

            return false;
        }

        // is a valid string?
        // all the characters have to be valid
        // if the string is null or empty, it's not valid
        // right now lowercase characters are valid but that might change
        //
        public static bool IsValidString(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            foreach (char character in value)
            {
                if (IsValidCharacter(character) == false) return false;
            }
            return true;
        }

        // calculate the checksum
        // Fletcher 16 Checksum
        public static int CalculateChecksum(string value)
        {
            int sum1 = 0;
            int sum2 = 0;
            foreach (char ascii in value)
            {
                sum1 = (sum1 + ascii) % 255;
                sum2 = (sum1 + sum2) % 255;
            }

            int returnValue = ((sum2 << 8) | sum1);
            return returnValue;
        }
        
        //.. clean the checksum, replacing bad character substitutions
        private static string CleanHex(string value, char defaultValueForBadCharacters = '0')
        {
            string cleaned = string.Empty;
            if (string.IsNullOrEmpty(value) == false)
            {
                foreach (char ch in value)
                {
                    cleaned += CleanHex(ch, defaultValueForBadCharacters);
                }
            }
            return cleaned;
        }

        // clean a single character
        public static char CleanHex(char character, char defaultValueForBadCharacters = '0')
        {
            character = char.ToUpperInvariant(character);
            switch (character)
            {
                case 'O':
                    return '0';
                case 'I':
                    return '1';
                case 'Z':
                    return '2';
                case 'G':
                    return '6';
            }

            if (character >= ('0') && character <= ('9')) return character;

            if (character >= ('A') && character <= ('F')) return character;

            // if all else failed, replace it with a sane value
            return defaultValueForBadCharacters;
        }

        // from Nibble
        public static int FromNibble(char value, int defaultValueForBadCharacters = 0)
        {
            if (value >= '0' && value <= '9')
                return value - '0';

            if (value >= 'A' && value <= 'F')
                return value - 'A' + 0xa;

            if (value >= 'a' && value <= 'f')
                return value - 'a' + 0xa;

            return defaultValueForBadCharacters;
        }

        // to Nibble
        public static string ToHexNibble(int value)
        {
            if (value < 0) value *= -1;

            value &= 0x0f;
            char nibbleToChar;
            if (value <= 0x9)
                nibbleToChar = (char) ('0' + value);
            else
                nibbleToChar = (char) ('A' + (value - 0xa));

            return nibbleToChar.ToString();
        }

        // to Hex Byte
        private static string ToHexByte(int value)
        {
            if (value < 0) value *= -1;
            value &= 0xff;
            string returnValue = ToHexNibble(value/16);
            returnValue += ToHexNibble(value);

            return returnValue;
        }

        // to Hex Word
        public static string ToHexWord(int value)
        {
            if (value < 0) value *= -1;
            value &= 0xffff;
            string returnValue = ToHexByte(value/256);
            returnValue += ToHexByte(value);
            return returnValue;
        }

        // split the key into sections
        private static List<string> SplitIntoSections(string key)
        {
            key = TrimSafe(key);
            string[] tempArray = key.Split('-');

            List<string> returnValue = new List<string>();

            foreach (MicroProductKeySection keySection in Enum.GetValues(typeof(MicroProductKeySection)))
            {
                if (keySection == MicroProductKeySection.None) continue;
                int position = (int) keySection - 1;
                string value = string.Empty;
                if (tempArray.Length > position) value = tempArray[position] ?? string.Empty;
                returnValue.Add(value);
            }

            return returnValue;
        }

        // get a section, by index value
        // parameters: list of sections and section
        // the first section is index 0 and has enum value 1
        private static string GetSection(List<string> sections, MicroProductKeySection section)
        {
            if (sections == null) return string.Empty;
            if (section == MicroProductKeySection.None) return string.Empty;
            int position = (int) section - 1;
            if (position < 0 || position >= sections.Count) return string.Empty;

            return sections[position] ?? string.Empty;
        }

        // fill in the fields from the sections of a key
        private SymenexProductKeyError PopulateFieldsFromString(string key)
        {
            List<string> sections = SplitIntoSections(key);
            string productSection = GetSection(sections, MicroProductKeySection.Product);
            Product = ProductAbbreviations.GetProductFromAbbreviation(productSection);
            string customerIdSection = GetSection(sections, MicroProductKeySection.CustomerId);
            CustomerId = RestoreAbbreviatedCustomerId(customerIdSection);
            string generalOptions = GetSection(sections, MicroProductKeySection.GeneralOptions);
            SpecificOptions = GetSection(sections, MicroProductKeySection.SpecificOptions);
            if (generalOptions.Length < 3) return SymenexProductKeyError.GeneralOptionsTooShort;

            IsInstallOnly = false;
            CheckOnline = true;

            // first general option: online check or install only
            switch (generalOptions[0])
            {
                case CheckOnlineNotAllowed:
                    CheckOnline = false;
                    break;
                case InstallOnlyDoNotRun:
                    IsInstallOnly = true;
                    break;
                case CheckOnlineAllowed:
                    CheckOnline = true;
                    break;
                default:
                    return SymenexProductKeyError.InvalidCheckOnlineCharacter;
            }

            // second general option: telemetry
            switch (generalOptions[1])
            {
                case TelemetryNotAllowed:
                    TelemetryValue = TelemetryNotAllowed;
                    break;
                case TelemetryRequired:
                    TelemetryValue = TelemetryRequired;
                    break;
                case TelemetryAllowed:
                    TelemetryValue = TelemetryAllowed;
                    break;
                default:
                    return SymenexProductKeyError.InvalidTelemetryCharacter;
            }

            // third general option: trial month
            TrialMonth = FromNibble(CleanHex(generalOptions[2], 'X'), -1);
            if (TrialMonth < 0)
                return SymenexProductKeyError.InvalidTrialMonthCharacter;

            string supportAndChecksum = GetSection(sections, MicroProductKeySection.CustomerSupportAndChecksum);
            if (supportAndChecksum.Length < 5) return SymenexProductKeyError.CustomerSupportAndChecksumTooShort;

            CustomerSupport = supportAndChecksum[0];
            string checksum = supportAndChecksum.Substring(1, 4);
            checksum = CleanHex(checksum, '0');
            string expectedChecksum = ToHexWord(CalculateChecksum(productSection + "-" + customerIdSection + "-" + generalOptions + "-X-"));
            if (!checksum.Equals(expectedChecksum)) return SymenexProductKeyError.BadChecksum;

            return SymenexProductKeyError.None;
        }

        // is your key properly formed, or are there glitches in it
        public async Task<SymenexProductKeyError> CheckValidityAsync(string key, SymenexProduct myProduct,
                int trialLengthInMonths = TrialLengthInMonthsDefault)
        {
            Clear();
            SymenexProductKeyError returnValue = PopulateFieldsFromString(key);
            if (returnValue == SymenexProductKeyError.None)
            {
                returnValue = CheckValidityOfFields();
                if (returnValue == SymenexProductKeyError.None)
                {
                    if (IsMatch(Product, myProduct) == false)
                    {
                        returnValue = SymenexProductKeyError.ProductMismatch;
                    }
                    else if (CheckOnline)
                    {
                        returnValue = await CheckLicenseServerAsync(key, myProduct);
                    }
                    else
                    {
                        // okay, we're local only. 
                        // if this is a trial license, let's check the expiration date
                        if (TrialMonth != TrialMonthNone)
                        {
                            // if the default value of the trial month has not been overridden,
                            // then return failure.  This allows us to mark supposedly installed and
                            // trial only products, as not being available.
                            // reason: sideline is marked as not available for sale,
                            // so nobody can install it or retrieve the trial, unless we override
                            // this value
                            if (trialLengthInMonths < 1)
                            {
                                returnValue = SymenexProductKeyError.TrialKeyNotAllowed;
                            }
                            else
                            {
                                // trial is still active.  
                                if (IsInTrialPeriod(TrialMonth, trialLengthInMonths, DateTime.Now.Month) == false)
                                {
                                    returnValue = SymenexProductKeyError.OutsideTrialPeriod;
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }
        
        // same method, but synchronous
        public SymenexProductKeyError CheckValidity(string key, SymenexProduct myProduct, int trialLengthInMonths = TrialLengthInMonthsDefault)
        {
            return CheckValidityAsync(key, myProduct, trialLengthInMonths).Result;
        }

        // check the validity of fields
        public SymenexProductKeyError CheckValidityOfFields()
        {
            SymenexProductKeyError returnValue = SymenexProductKeyError.None;
            if (Product == SymenexProduct.None)
            {
                returnValue = SymenexProductKeyError.InvalidProduct;
            }
            else
            {
                if (string.IsNullOrEmpty(CustomerId))
                {
                    returnValue = SymenexProductKeyError.MissingCustomerId;
                }
                else if (IsValidString(CustomerId) == false)
                {
                    returnValue = SymenexProductKeyError.InvalidCustomerIdCharacter;
                }

                if (returnValue == SymenexProductKeyError.None)
                {
                    if (TrialMonth < 0 || TrialMonth > 12)
                    {
                        returnValue = SymenexProductKeyError.InvalidTrialMonth;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(SpecificOptions))
                        {
                            returnValue = SymenexProductKeyError.MissingSpecificOptions;
                        }
                        else if (IsValidString(SpecificOptions) == false)
                        {
                            returnValue = SymenexProductKeyError.InvalidSpecificOptionsCharacter;
                        }

                        if (returnValue == SymenexProductKeyError.None)
                        {
                            if (! IsValidCharacter(CustomerSupport))
                            {
                                returnValue = SymenexProductKeyError.InvalidCustomerSupportCharacter;
                            }
                        }
                        
                    }
                }

            }
            return returnValue;
        }

        // is this key valid?
        public static bool IsValidKey(string key, SymenexProduct myProduct)
        {
            return IsThisOnlyAWarning(IsValidKeyReturnError(key, myProduct));
        }

        private static string RestoreAbbreviatedCustomerId(string value)
        {
            string returnValue = value ?? string.Empty;

            // a seven-character id starting with three digits is expanded to the full form
            if (returnValue.Length == 7)
            {
                if (
                    char.IsDigit(returnValue[0]) &&
                    char.IsDigit(returnValue[1]) &&
                    char.IsDigit(returnValue[2])
                    )
                {
                    returnValue =
                        "001" +
                        returnValue[0] +
                        "00000" +
                        returnValue.Substring(1, 6);
                }
            }

            return returnValue;
        }
        
        // partial virtual states that will be overridden in OnlineSymenexProductKey
        protected virtual Task<SymenexProductKeyError> CheckLicenseServerAsync(string key, SymenexProduct myProduct)
        {
            return Task.FromResult(SymenexProductKeyError.None);
        }

        // more reliable key validation
        public static SymenexProductKeyError IsValidKeyReturnError(string key, SymenexProduct myProduct)
        {
            SymenexProductKey productKey = new SymenexProductKey();
            SymenexProductKeyError returnValue = productKey.CheckValidity(key, myProduct);

            // no optimization available here because some errors are string but we still need to stop processing

            if (returnValue != SymenexProductKeyError.None && IsThisOnlyAWarning(returnValue) == false)
                return returnValue;

            if (productKey.IsInstallOnly)
                returnValue = SymenexProductKeyError.InstallOnly;

            return returnValue;
        }


        // is this key valid for install?  also returns the key's specific options
        public static bool IsValidKeyForInstall(string key, SymenexProduct myProduct, out string specificOptions)
        {
            SymenexProductKey productKey = new SymenexProductKey();
            SymenexProductKeyError errorHolder = productKey.CheckValidity(key, myProduct);
            specificOptions = productKey.SpecificOptions ?? string.Empty;
            return IsThisOnlyAWarning(errorHolder);
        }

        // is this error a warning?
        public static bool IsThisOnlyAWarning(SymenexProductKeyError error)
        {
            return (((int)error) < (int)SymenexProductKeyError.WarningsBelowThisValue);
        }

        // new 1/3/2019
        // check to see if the days allowed the trial period are a match
        private static bool IsInTrialPeriod(int startMonth, int durationInMonths, int currentMonth)
        {
            if (startMonth <= 0 || durationInMonths <= 0 || currentMonth <= 0) return false;
            if (durationInMonths >= 12) return true;
            if (startMonth == currentMonth) return true;

            int endMonth = (startMonth + durationInMonths -1) % 12;
            if (endMonth == 0) endMonth = 12;

            bool returnValue;
            if (startMonth <= endMonth)
            {
       
                // startMonth = 8 (Aug), endMonth = 10 (Oct)
                if (currentMonth >= startMonth && currentMonth <= endMonth) returnValue = true;
                else returnValue = false;
            }
            else if (currentMonth > endMonth && currentMonth < startMonth)
            {
                // startMonth = 10 (Oct), endMonth = 2 (Feb)
                returnValue = false;
            }
            else
            {
                returnValue = true;
            }
            
            return returnValue;
        }


        // compare two microsysems product key objects.  Good for validation checks between when a key is generated and when it's used
        public bool Equals(SymenexProductKey symenexProductKey, bool checkCustomerSupportFieldAsWell = false)
        {
            if (symenexProductKey == null) return false;
            if (Product != symenexProductKey.Product) return false;
            if (CustomerId != symenexProductKey.CustomerId) return false;
            if (CheckOnline != symenexProductKey.CheckOnline) return false;
            if (IsInstallOnly != symenexProductKey.IsInstallOnly) return false;
            if (TelemetryValue != symenexProductKey.TelemetryValue) return false;
            if (TrialMonth != symenexProductKey.TrialMonth) return false;
            if (SpecificOptions != symenexProductKey.SpecificOptions) return false;
            if (checkCustomerSupportFieldAsWell)
            {
                if (CustomerSupport != symenexProductKey.CustomerSupport) return false;
            }
            return true;
        }

        // are telemetry allowed?
        public bool Telemetry
        {
            get { return (TelemetryValue == TelemetryAllowed || TelemetryValue == TelemetryRequired); }
        }

        public SymenexProduct Product;
        public bool CheckOnline;
        public const char CheckOnlineAllowed = 'S';
        public const char CheckOnlineNotAllowed = 'D';
        public bool IsInstallOnly;
        public const char InstallOnlyDoNotRun = 'P';
        public char TelemetryValue;
        public const char TelemetryAllowed = 'T';
        public const char TelemetryNotAllowed = 'N';
        public const char TelemetryRequired = 'I';
        public int TrialMonth;
        public const int TrialMonthNone = 0;
        public string CustomerId;
        public string SpecificOptions;
        public const string SpecificOptionsDefault = "X";
        public char CustomerSupport;
        public const char CustomerSupportDefault = 'Q';

        public const int AbbreviationLength = 2;
        public const string AbbreviationNone = "NA";
        public const string AbbreviationAll = "AL";
        public const string AbbreviationPatentCompanion = "PA";
        public const string AbbreviationThreeBClean = "3B";
        public const string AbbreviationDocXtools = "DX";
        public const string AbbreviationDocXtoolsCompanion = "DC";
        public const string AbbreviationContractCompanion = "CC";
        [Obsolete("Use AbbreviationWritingCompanion instead")]
        public const string AbbreviationAbbrCompanion = "AC";
        public const string AbbreviationWritingCompanion = "WC";
        public const string AbbreviationContractCompanionSimple = "CS";
        public const char SectionSeparator = '-';

        private const int TrialLengthInMonthsDefault = 3;

        private enum MicroProductKeySection
        {
            None,
            Product,
            CustomerId,
            GeneralOptions,
            SpecificOptions,
            CustomerSupportAndChecksum
        }
    }
}
