namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation.US
{
    #region using directives
    using System;
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common.Comparers;
    using Symenex.DocumentAnalysis.Core.Locations.US;
    using Symenex.Common;
    using Symenex.NaturalLanguageProcessor;
    using Symenex.NaturalLanguageProcessor.Locations;
    using Symenex.NaturalLanguageProcessor.Locations.US;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    #endregion using directives

    /// <summary>
    /// US Address.
    /// </summary>
    public class UsAddress : Address
    {
        #region member variables

        /// <summary>
        /// Address relevant categories.
        /// </summary>
        private HashSet<string> _addressRelevantCategories = null;

        /// <summary>
        /// Valid items validation results.
        /// </summary>
        private SortedList<string, List<AddressValidationResult>> _validItems;

        /// <summary>
        /// ZIP code standard token count (1).  ZIP code can also be (5) + hyphen + (4) (3 tokens).
        /// </summary>
        private const int ZipCodeStandardTokenLength = 1;
        /// <summary>
        /// Token count of a hyphenated ZIP code, the five digits, the hyphen and the four digits,
        /// as in "12345", "-", "6789".
        /// </summary>
        private const int ZipCodeExtendedTokenLength = 3;

        /// <summary>
        /// ZIP code standard length (5).  ZIP code can also be (5) + hyphen + (4).
        /// </summary>
        public const int ZipCodeStandardLength = 5;
        /// <summary>
        /// Character length of a hyphenated ZIP code: 5 digits, 1 hyphen and 4 digits give 10, as
        /// in "12345-6789".
        /// </summary>
        public const int ZipCodeExtendedLength = 10;

        /// <summary>
        /// ZIP code index
        /// </summary>
        public const int ZipCodeIndex = 0;

        /// <summary>
        /// ZIP code hyphen index
        /// </summary>
        public const int ZipCodeHyphenIndex = 1;

        /// <summary>
        /// ZIP code extension index
        /// </summary>
        private const int ZipCodeExtensionIndex = 2;

        /// <summary>
        /// ZIP code extension length
        /// </summary>
        private const int ZipCodeExtensionLength = 4;
        #endregion member variables

        #region protected variables
        #endregion protected variables

        #region protected properties

        /// <summary>
        /// Address relevant categories (not all categories processed are relevant in the address block).
        /// New York - City, State, Zip.  ZIP code is optional.
        /// </summary>
        protected override HashSet<string> AddressRelevantCategories
        {
            get
            {
                // Built once on first read and reused afterwards. It lists the same four
                // categories as AddressCategories, so a change to one set must be made to the
                // other as well.
                return this._addressRelevantCategories ?? (this._addressRelevantCategories = new HashSet<string>()
                    {
                        "UsPoBox",
                        "UsAddressCity",
                        "UsAddressState",
                        "UsZipCode"
                    });
            }
        }

        protected static HashSet<string> AddressCategories
        {
            get
            {
                // The set is static and shared by every UsAddress. It is filled without a lock, so
                // two threads that read it first at the same moment may each build a set.
                if (_addressCategories == null)
                {
                    _addressCategories = new HashSet<string>();
                    _addressCategories.Add("UsPoBox");
                    _addressCategories.Add("UsAddressCity");
                    _addressCategories.Add("UsAddressState");
                    _addressCategories.Add("UsZipCode");
                }

                return _addressCategories;
            }
        }

        #endregion protected properties

        #region public properties
        /// <summary>
        /// Every category that marks a token as already being a US ZIP code. Both IsUsPostalCode
        /// and MayBeZipCode accept a token carrying any of them without checking its length.
        /// </summary>
        public static readonly HashSet<string> UsAddressPostCodeCategories = new HashSet<string>()
        {
            "UsZipCode",
            "UsZipMilitary",
            "UsZipPoBox",
            "UsZipStandard",
            "UsZipUnique"
        };

        public static readonly HashSet<string> UsAddressPunctuationFollowingAllowed =
            new HashSet<string>() { "." };

        /// <summary>
        /// Hyphens are allowed as well as the period, so that a hyphenated ZIP code and its
        /// neighbours can stay in one address group.
        /// </summary>
        public static readonly HashSet<string> UsAddressPunctuationAllowed =
            new HashSet<string>(StringHelper.HyphenStrings) { "." };
        private static HashSet<string> _addressCategories;

        /// <summary>
        /// Validation collected by AddressValidation.
        /// </summary>
        public override SortedList<string, List<AddressValidationResult>> ValidResults
        {
            get
            {
                // Created on first read with an empty list for each of the standard ZIP code, the
                // state and the city, so callers can add results under these keys without checking
                // for them first.
                if (this._validItems == null)
                {
                    this._validItems = new SortedList<string, List<AddressValidationResult>>()
                    {
                        { "UsZipStandard", new List<AddressValidationResult>() },
                        { "UsAddressState", new List<AddressValidationResult>() },
                        { "UsAddressCity", new List<AddressValidationResult>() }
                    };
                }

                return this._validItems;
            }
        }

        #endregion public properties

        #region constructors

        /// <summary>
        /// US Address.
        /// </summary>
        /// <param name="comparers">List of comparers.</param>
        /// <param name="allowedPunctuation">Punctuation hash set.</param>
        public UsAddress(
            List<ITokenComparerPlus> comparers,
            HashSet<string> allowedPunctuation = null) :
            base(comparers, UsAddress.AddressCategories, allowedPunctuation)
        {
        }

        /// <summary>
        /// US Address.
        /// </summary>
        /// <param name="itemCategoryIndexes">Item category indexes.</param>
        /// <param name="allowedPunctuation">Punctuation hash set.</param>
        public UsAddress(
            ItemIndexes<ITokenComparerPlus> itemCategoryIndexes,
            HashSet<string> allowedPunctuation = null) :
            base(itemCategoryIndexes, allowedPunctuation)
        {
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Determine if UsZipCode item is valid (just (5) or hyphenated (5-4)).
        /// </summary>
        /// <param name="token">UsZipCode item token</param>
        /// <returns>true if valid.</returns>
        public static bool IsUsPostalCode(ISequentialToken token)
        {
            bool valid = false;

            if (token != null)
            {
                // A token that already carries a ZIP code category is accepted as it is. Only
                // plain numbers are checked by their shape below.
                valid = token.HasCategory(UsAddress.UsAddressPostCodeCategories);
                if (!valid &&
                    token.HasCategory(
                        "Integer",
                        "HyphenatedNumber"))
                {
                    // Only the length is tested here, so any five-character Integer token passes,
                    // for example "02134".
                    if (token.Text.Length == UsAddress.ZipCodeStandardLength)
                    {
                        valid = true;
                    }
                    else if (token.Text.Length == UsAddress.ZipCodeExtendedLength &&
                        token.HasCategory("HyphenatedNumber") &&
                        token.Text.IndexOf(Symenex.DocumentAnalysis.Core.Common.Characters.Hyphen) ==
                            UsAddress.ZipCodeStandardLength)
                    {
                        valid = true;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Determine possibly valid US ZIP code item.  ZIP code may be invalid due to US ZIP code checksum.
        /// </summary>
        /// <param name="zipCodeItem">ZIP code item to check.</param>
        /// <returns>true if the US US ZIP code is possibly valid.</returns>
        public static bool MayBeZipCode(
            AddressItem zipCodeItem)
        {
            bool valid = false;

            if (zipCodeItem != null && zipCodeItem.Tokens != null && zipCodeItem.Tokens.Count > 0)
            {
                // The tokens of a ZIP code item are the five digits, then possibly the hyphen and
                // the four digits. Only the first token is tested for the category and for its
                // length.
                ISequentialToken token = zipCodeItem.Tokens[ZipCodeIndex];
                valid = token.HasCategory(UsAddress.UsAddressPostCodeCategories);
                // A null Text on the first token would throw here. Callers must pass tokens that
                // have text.
                if (!valid && token.Text.Length == Symenex.DocumentAnalysis.Core.Locations.AddressValidation.US.UsAddress.ZipCodeStandardLength)
                {
                    if (zipCodeItem.Tokens.Count == ZipCodeStandardTokenLength)
                    {
                        valid = true;
                    }
                    else if (zipCodeItem.Tokens.Count == ZipCodeExtendedTokenLength && zipCodeItem.Tokens[ZipCodeExtensionIndex].Text.Length == ZipCodeExtensionLength)
                    {
                        valid = true;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Determine if PO Box address.
        /// </summary>
        /// <returns>true if has PO Box.</returns>
        public bool IsPoBoxAddress()
        {
            // An address counts as a PO Box address as soon as any UsPoBox item is indexed in it.
            bool valid = false;

            List<int> itemIndexes = this.GetItemIndexes("UsPoBox");
            if (itemIndexes != null && itemIndexes.Count > 0)
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Determine other address for PO Box postal codes are valid.  (It doesn't matter
        /// how the address is written with a postal code for a PO Box, it matched to the
        /// correct postal code.  If there is no PO Box listed within the text, then it
        /// has to be invalid).
        /// </summary>
        /// <param name="zipCodeItem">ZIP code item.</param>
        /// <param name="addressItem">Other address item.</param>
        /// <returns>true if there isn't an issue with other address and PO Box ZIP code.</returns>
        public AddressValidationResult HasValidAddressForPoBoxZipCode(
            AddressItem zipCodeItem,
            AddressItem addressItem)
        {
            AddressValidationResult itemValidationResult = null;

            if (zipCodeItem != null && addressItem != null)
            {
                // The result starts as InvalidPostCodePoBox and becomes Valid only when the
                // address holds a PO Box item. With no PO Box the ZIP code cannot be used,
                // whatever the rest of the address says. The addressItem argument is only checked
                // for null.
                itemValidationResult = new AddressValidationResult(
                    zipCodeItem,
                    zipCodeItem,
                    AddressValidationResult.Results.InvalidPostCodePoBox);

                if (this.IsPoBoxAddress())
                {
                    itemValidationResult.Result = AddressValidationResult.Results.Valid;
                }
            }

            return itemValidationResult;
        }

        /// <summary>
        /// Process address items for State and City relative to  ZIP code and returns list
        /// of results found.
        /// </summary>
        /// <param name="addressItems">Address items to process.</param>
        /// <param name="zipCodeItem">ZIP code item.</param>
        /// <param name="usPostalCode">US Postal Code.</param>
        /// <returns>Address validation results of processing.</returns>
        private static List<AddressValidationResult> ProcessAddressItems(
            List<AddressItem> addressItems,
            AddressItem zipCodeItem,
            UsPostalCode usPostalCode)
        {
            List<AddressValidationResult> validationResults = null;

            // Returns null, not an empty list, when any argument is missing. The caller skips a
            // null result.
            if (addressItems != null && zipCodeItem != null && usPostalCode != null)
            {
                validationResults = new List<AddressValidationResult>();
                AddressValidationResult itemValidationResult = null;

                foreach (AddressItem addressItem in addressItems)
                {
                    if (addressItem != null)
                    {
                        itemValidationResult = null;

                        switch (addressItem.Item)
                        {
                            case "UsAddressState":
                                itemValidationResult = new AddressValidationResult(
                                    addressItem,
                                    zipCodeItem,
                                    AddressValidationResult.Results.Valid);

                                UsState state;
                                // When the ZIP code's state code is not in the state dictionary,
                                // the state stays Valid, because there is nothing to compare it
                                // with.
                                if (Shared.UsAddressStates.TryGetValue(usPostalCode.StateCode, out state))
                                {
                                    string addressStateText = addressItem.Text;
                                    // Any written form the state recognises counts as a match. For
                                    // example, a full name or a two-letter code may both pass,
                                    // depending on the forms UsState knows.
                                    if (state.GetFormType(addressStateText)
                                        == UsState.FormType.None)
                                    {
                                        itemValidationResult.Result =
                                            AddressValidationResult.Results.InvalidStateForPostCode;
                                    }
                                }

                                break;
                            case "UsAddressCity":
                                string addressCityText = addressItem.Text;

                                itemValidationResult = new AddressValidationResult(
                                    addressItem,
                                    zipCodeItem,
                                    AddressValidationResult.Results.Valid);
                                // A city matches when it is equal to the ZIP code's city, ignoring
                                // case, or when it ends with that city. For example, "North
                                // Springfield" is accepted for "Springfield".
                                if (string.Compare(
                                    addressCityText,
                                    usPostalCode.City,
                                    StringComparison.OrdinalIgnoreCase) != 0 &&
                                        !addressCityText.TrimEnd().ToLowerInvariant().
                                        EndsWith(usPostalCode.City.ToLowerInvariant()))
                                {
                                    // After that, the acceptable-city lookup uses the exact text
                                    // as written. It does not trim the text or ignore case the way
                                    // the checks above do.
                                    if (usPostalCode.AcceptableCities == null ||
                                        !usPostalCode.AcceptableCities.ContainsKey(addressCityText))
                                    {
                                        itemValidationResult.Result =
                                            AddressValidationResult.Results.InvalidCityForPostCode;
                                    }
                                }

                                break;
                        }

                        if (itemValidationResult != null)
                        {
                            validationResults.Add(itemValidationResult);
                        }
                    }

                    // Result 0 is tested as a raw number. The loop over this item list stops once
                    // an item gets a result with that value, so any later items in the list are
                    // not checked.
                    if (itemValidationResult != null &&
                        itemValidationResult.Result == 0)
                    {
                        break;
                    }
                }
            }

            return validationResults;
        }

        /// <summary>
        /// Determine other address items are valid (city and state for provided zip code).
        /// </summary>
        /// <param name="zipCodeItem">ZIP code item.</param>
        /// <param name="usPostalCode">US postal code.</param>
        /// <returns>true if there isn't an issue with other address and PO Box ZIP code.</returns>
        public List<AddressValidationResult> HasValidAddressForZipCode(
            AddressItem zipCodeItem,
            UsPostalCode usPostalCode)
        {
            List<AddressValidationResult> validationResults = null;

            if (zipCodeItem != null && usPostalCode != null)
            {
                validationResults = new List<AddressValidationResult>();

                // Each category's item list is processed on its own. Results from all lists are
                // joined into one list, in the order of the Items dictionary.
                foreach (List<AddressItem> addressItems in this.Items.Values)
                {
                    if (addressItems != null)
                    {
                        List<AddressValidationResult> addressItemResults =
                            UsAddress.ProcessAddressItems(addressItems, zipCodeItem, usPostalCode);

                        if (addressItemResults != null)
                        {
                            validationResults.AddRange(addressItemResults);
                        }
                    }
                }
            }

            return validationResults;
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// US Postal codes are up to 5 digits without hyphens (10 digits with hyphen)
        /// </summary>
        /// <param name="token">Potential postal code item.</param>
        /// <returns>true if postal code appears valid.</returns>
        protected override bool IsPotentialPostalCode(
            ISequentialToken token)
        {
            return UsAddress.IsUsPostalCode(token);
        }

        /// <summary>
        /// Determine if ZIP code item and return ZIP code dictionary item.
        /// </summary>
        /// <param name="postalCodeToken">Token.</param>
        /// <returns>UsPostalCode if ZIP code item found; otherwise, null.</returns>
        protected override PostalCode GetPostalCodeFromToken(
            ISequentialToken postalCodeToken)
        {
            if (postalCodeToken != null)
            {
                string zipCode = postalCodeToken.Text;
                // The extension of a "12345-6789" code is dropped, because the dictionary is keyed
                // by the first five characters only.
                if (zipCode.Length == UsAddress.ZipCodeExtendedLength)
                {
                    zipCode = postalCodeToken.Text.Substring(0, UsAddress.ZipCodeStandardLength);
                }

                UsPostalCode postalCode;
                // The shape check comes first, so that text that only looks like a code, such as
                // "abcde", is never looked up.
                if (UsAddress.IsUsPostalCode(postalCodeToken) &&
                    Shared.UsAddressPostalCodes.TryGetValue(zipCode, out postalCode))
                {
                    return postalCode;
                }
            }

            return null;
        }

        /// <summary>
        /// Add categories to postal code (if ZIP code item).
        /// </summary>
        /// <param name="postalCodeToken">Token that should be added postal code categories.</param> 
        protected override void AddPostalCodeCategoriesIfNeeded(
            ISequentialToken postalCodeToken)
        {
            // The lookup categories are added only when the token has no ZIP code category yet.
            // This keeps categories from being stacked on a token that is processed more than
            // once.
            if (postalCodeToken != null && !postalCodeToken.HasCategory(UsAddress.UsAddressPostCodeCategories))
            {
                // Add ZIP code categories (unique or PO Box) to ZIP code token.
                postalCodeToken.AddCategories(
                    UsAddressesSequenceMatchers.GetZipCategory(Shared.UsAddressPostalCodes, postalCodeToken));
            }
        }

        #endregion protected methods
     }
}
