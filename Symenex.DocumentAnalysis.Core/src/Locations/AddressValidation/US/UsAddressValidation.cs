namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation.US
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Locations.US;
    using Symenex.DocumentAnalysis.Core.Common.Comparers;
    using Symenex.Common;
    using Symenex.NaturalLanguageProcessor;
    using Symenex.NaturalLanguageProcessor.Locations;
    using Symenex.NaturalLanguageProcessor.Locations.US;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    #endregion using directives

    /// <summary>
    /// US Address Validation.
    /// </summary>
    public class UsAddressValidation : AddressValidation
    {
        #region member variables

        #region property variables

        /// <summary>
        /// Address categories allowed at the start of an address.  If another address
        /// category is encountered (not in this list), the address group ends.  This may
        /// need to be overwritten by derived classes.
        /// </summary>
        private static HashSet<string> _addressPostCodeCategories;

        /// <summary>
        /// Address ZIP code validation categories.  These are the ZIP code categories
        /// separated out from AddressStateCategories that are to be validated.
        /// </summary>
        private static HashSet<string> _addressPostCodeValidationCategories;

        /// <summary>
        /// Address state categories to process.  This may
        /// need to be overwritten by derived classes.
        /// </summary>
        private static HashSet<string> _addressStateCategories;

        /// <summary>
        /// Address state validation categories.  These are the state categories
        /// separated out from AddressStateCategories that are to be validated.
        /// </summary>
        private static HashSet<string> _addressStateValidationCategories;

        /// <summary>
        /// Address state categories to process.  This may
        /// need to be overwritten by derived classes.
        /// </summary>
        private static HashSet<string> _addressCityCategories;

        /// <summary>
        /// Address relevant categories (not all categories processed are relevant in the address block).
        /// </summary>
        private static HashSet<string> _addressRelevantCategories;

        /// <summary>
        /// Punctuation previous and following allowed in address group within token sequence.
        /// </summary>
        private static HashSet<string> _addressPunctuationAllowed;

        /// <summary>
        /// Punctuation following allowed in address group within token sequence.
        /// </summary>
        private static HashSet<string> _addressPunctuationFollowingAllowed;
        #endregion property variables

        #endregion member variables

        #region protected variables
        #endregion protected variables

        #region protected properties

        /// <summary>
        /// Address postal codes allowed in the address validation.  These are the US zip codes.
        /// </summary>
        protected override HashSet<string> AddressPostCodeCategories
        {
            get
            {
                if (_addressPostCodeCategories == null)
                {
                    _addressPostCodeCategories = new HashSet<string>();
                    _addressPostCodeCategories.Add("UsZipCode");
                    _addressPostCodeCategories.Add("UsZipMilitary");
                    _addressPostCodeCategories.Add("UsZipPoBox");
                    _addressPostCodeCategories.Add("UsZipStandard");
                    _addressPostCodeCategories.Add("UsZipUnique");
                }

                return _addressPostCodeCategories;
            }
        }

        /// <summary>
        /// Address postal codes allowed in the address validation.  These are the US zip codes.
        /// </summary>
        protected override HashSet<string> AddressPostCodeValidationCategories
        {
            get
            {
                // Built as a copy of the postal code categories, so that changing one set later
                // does not change the other.
                return _addressPostCodeValidationCategories ??
                    (_addressPostCodeValidationCategories = new HashSet<string>(this.AddressPostCodeCategories));
            }
        }

        /// <summary>
        /// Address States allowed in the address validation.  These are the United States.
        /// </summary>
        protected override HashSet<string> AddressStateCategories
        {
            get
            {
                if (_addressStateCategories == null)
                {
                    _addressStateCategories = new HashSet<string>();
                    _addressStateCategories.Add("UsAddressState");
                }

                return _addressStateCategories;
            }
        }

        /// <summary>
        /// Address states and cities allowed in the address validation.  These are the US Cities and States.
        /// </summary>
        protected override HashSet<string> AddressStateValidationCategories
        {
            get
            {
                if (_addressStateValidationCategories == null)
                {
                    _addressStateValidationCategories = new HashSet<string>();
                    _addressStateValidationCategories.Add("UsAddressCity");
                    _addressStateValidationCategories.Add("UsAddressState");
                }

                return _addressStateValidationCategories;
            }
        }

        /// <summary>
        /// Address state categories to process.  This is the US Cities.
        /// </summary>
        protected override HashSet<string> AddressCityCategories
        {
            get
            {
                if (_addressCityCategories == null)
                {
                    _addressCityCategories = new HashSet<string>();
                    _addressCityCategories.Add("UsAddressCity");
                }

                return _addressCityCategories;
            }
        }

        /// <summary>
        /// Address relevant categories (not all categories processed are relevant in the address block).
        /// New York - City, State, Zip.  ZIP code is optional.
        /// </summary>
        protected override HashSet<string> AddressRelevantCategories
        {
            get
            {
                if (_addressRelevantCategories == null)
                {
                    _addressRelevantCategories = new HashSet<string>();
                    _addressRelevantCategories.Add("UsPoBox");
                    _addressRelevantCategories.Add("UsAddressCity");
                    _addressRelevantCategories.Add("UsAddressState");
                    _addressRelevantCategories.Add("UsZipCode");
                }

                return _addressRelevantCategories;
            }
        }

        /// <summary>
        /// Punctuation previous and following allowed in address group within token sequence.
        /// </summary>
        protected override HashSet<string> AddressPunctuationAllowed
        {
            get
            {
                if (_addressPunctuationAllowed == null)
                {
                    // Like UsAddress.UsAddressPunctuationAllowed, this allows the hyphen strings
                    // and the period. Keep the two sets the same.
                    _addressPunctuationAllowed =
                        new HashSet<string>(StringHelper.HyphenStrings);
                    _addressPunctuationAllowed.Add(".");
                }

                return _addressPunctuationAllowed;
            }
        }

        /// <summary>
        /// Punctuation following allowed in address group within token sequence.
        /// </summary>
        protected override HashSet<string> AddressPunctuationFollowingAllowed
        {
            get
            {
                if (_addressPunctuationFollowingAllowed == null)
                {
                    _addressPunctuationFollowingAllowed = new HashSet<string>();
                    _addressPunctuationFollowingAllowed.Add(".");
                }

                return _addressPunctuationFollowingAllowed;
            }
        }
        #endregion protected properties

        #region public properties
        #endregion public properties

        #region constructors

        #endregion constructors

        #region public methods

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Create address.
        /// </summary>
        /// <param name="itemCategoryIndexes">Item category indexes.</param>
        /// <param name="allowedPunctuation">Punctuation hash set.</param>
        /// <returns>Address.</returns>
        protected override Address CreateAddress(
            ItemIndexes<ITokenComparerPlus> itemCategoryIndexes,
            HashSet<string> allowedPunctuation = null)
        {
            return new UsAddress(
                itemCategoryIndexes,
                allowedPunctuation);
        }

        /// <summary>
        /// Specific test for invalid postal code for PO Box being invalid because PO Box not present.
        /// </summary>
        /// <param name="addressBook">Address book.</param>
        /// <returns>true if the addressBook has an invalid PO Box ZIP code.</returns>
        protected override bool IsInvalidPostCodePoBoxResult(
            AddressBook addressBook)
        {
            // Despite the name, this returns true when the address book has a PO Box category.
            return addressBook.HasCategory("UsPoBox");
        }

        /// <summary>
        /// Determine if result type is valid Postal code item.
        /// </summary>
        /// <param name="itemType">Item type to check.</param>
        /// <returns>true if the itemType is a valid postal code type.</returns>
        protected override bool IsResultPostalCodeItemType(
            string itemType)
        {
            bool valid = false;

            if (!string.IsNullOrEmpty(itemType) &&
                UsAddress.UsAddressPostCodeCategories.Contains(itemType))
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Get state text from US postal code and address text.
        /// </summary>
        /// <param name="usPostalCode">US postal code item.</param>
        /// <param name="addressText">Address text.</param>
        /// <param name="stateText">State text found.</param>
        /// <returns>Invalid state type.</returns>
        private string GetStateText(
            UsPostalCode usPostalCode,
            string addressText,
            out string stateText)
        {
            // With no postal code, the state text is left as the address text and the full-name
            // message is used.
            stateText = addressText;
            string invalidStateType = Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidStateTypeName;

            if (usPostalCode != null)
            {
                stateText = usPostalCode.StateCode;
                invalidStateType = Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidStateTypeCode;
                // A two-letter text is taken to be a state code, so it is compared with the ZIP
                // code's state code. Any other length is compared with the state's full name. The
                // full name is used only if the state is found and has a name; otherwise the code
                // stays in place.
                if (!string.IsNullOrEmpty(addressText) && addressText.Length != 2)
                {
                    invalidStateType = Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidStateTypeName;
                    UsState state = null;
                    if (MicroDictionaries.Shared.UsAddressStates.TryGetValue(usPostalCode.StateCode, out state) &&
                        !string.IsNullOrEmpty(state.Name))
                    {
                        stateText = state.Name;
                    }
                }
            }

            return invalidStateType;
        }

        /// <summary>
        /// Set specific warning for invalid item result.
        /// </summary>
        /// <param name="warningString">Warning string.</param>
        /// <param name="addressValidationResult">Address validation result.</param>
        /// <param name="resultType">Result type.</param>
        protected override void SetSpecificWarningForInvalidItemResult(
            StringBuilder warningString,
            AddressValidationResult addressValidationResult,
            AddressValidationResult.Results resultType)
        {
            bool creatingWarning = false;

            if (addressValidationResult != null)
            {
                UsPostalCode usPostalCode =
                    this.GetPostalCodeFromToken(
                    addressValidationResult.ItemToValidateAgainstFirstToken) as UsPostalCode;
                string addressText = addressValidationResult.ItemToValidate.Text;

                if (usPostalCode != null)
                {
                    switch (resultType)
                    {
                        case AddressValidationResult.Results.InvalidCityForPostCode:
                            warningString.AppendFormat(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidCityForZipCode,
                                usPostalCode.Code,
                                usPostalCode.City,
                                addressText);
                            creatingWarning = true;

                            break;
                        case AddressValidationResult.Results.InvalidStateForPostCode:
                            string stateText;
                            string invalidItem = this.GetStateText(
                                usPostalCode, addressText, out stateText);

                            warningString.AppendFormat(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidStateForZipCode,
                                invalidItem,
                                usPostalCode.Code,
                                stateText,
                                addressText);
                            creatingWarning = true;

                            break;
                    }

                    // The warning-punctuation resource is appended only when the quoted text does
                    // not already end with a period. For example, "St." gets nothing added.
                    if (creatingWarning && !addressText.EndsWith("."))
                    {
                        warningString.Append(
                            Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsWarningPunctuation);
                    }
                }
            }
        }

        /// <summary>
        /// Determine if ZIP code item and return ZIP code dictionary item.
        /// </summary>
        /// <param name="postCodeToken">Token.</param>
        /// <returns>UsPostalCode if ZIP code item found; otherwise, null.</returns>
        protected override PostalCode GetPostalCodeFromToken(
            ISequentialToken postCodeToken)
        {
            UsPostalCode postalCode = null;
            if (postCodeToken != null)
            {
                string zipCode = postCodeToken.Text;
                if (zipCode.Length == UsAddress.ZipCodeExtendedLength)
                {
                    zipCode = postCodeToken.Text.Substring(0, UsAddress.ZipCodeStandardLength);
                }

                if (UsAddress.IsUsPostalCode(postCodeToken))
                {
                    // TryGetValue leaves postalCode null when the code is not found, so unknown
                    // codes return null.
                    MicroDictionaries.Shared.UsAddressPostalCodes.TryGetValue(zipCode, out postalCode);
                }
            }

            return postalCode;
        }

        /// <summary>
        /// Set generic warning for invalid item result.
        /// </summary>
        /// <param name="warningString">Warning string.</param>
        /// <param name="invalidValidationResults">Invalid validation results.</param>
        /// <param name="invalidValidationResult">Invalid validation result.</param>
        /// <param name="resultType">Result type.</param>
        protected override void SetGenericWarningForInvalidItemResult(
            StringBuilder warningString,
            List<AddressValidationResult> invalidValidationResults,
            AddressValidationResult invalidValidationResult,
            AddressValidationResult.Results resultType)
        {
            UsPostalCode usPostalCode = null;
            // A specific postal code is named only when exactly one distinct standard ZIP code
            // item is involved. With none, or two or more, the general plural message is used.
            HashSet<AddressItem> postCodeItems = this.GetUniquePostCodeItems(
                invalidValidationResults, PostalCode.Type.Standard);
            AddressItem postCodeItem = null;
            if (postCodeItems.Count == 1)
            {
                postCodeItem = postCodeItems.First();

                if (postCodeItem != null)
                {
                    usPostalCode = this.GetPostalCodeFromToken(
                        postCodeItem.GetTokenAtIndex(UsAddress.ZipCodeIndex)) as UsPostalCode;
                }
            }

            switch (resultType)
            {
                case AddressValidationResult.Results.InvalidCityForPostCode:
                    if (usPostalCode == null)
                    {
                        warningString.Append(
                            Symenex.DocumentAnalysis.Core.Properties.Resources.
                                AddressUsInvalidCitiesForZipCodesGeneral);
                    }
                    else
                    {
                        warningString.AppendFormat(
                            Symenex.DocumentAnalysis.Core.Properties.Resources.
                                AddressUsInvalidCityForZipCodeGeneral,
                            postCodeItem.Text,
                            usPostalCode.City);
                        if (!usPostalCode.City.EndsWith("."))
                        {
                            warningString.Append(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsWarningPunctuation);
                        }
                    }

                    break;
                case AddressValidationResult.Results.InvalidStateForPostCode:
                    if (usPostalCode == null)
                    {
                        warningString.Append(
                            Symenex.DocumentAnalysis.Core.Properties.Resources.
                                AddressUsInvalidStatesForZipCodesGeneral);
                    }
                    else
                    {
                        Dictionary<string, AddressItem> addressItems = GetUniqueAddressText(invalidValidationResults);

                        string addressText = string.Empty;
                        if (addressItems != null && addressItems.Count == 1)
                        {
                            // The actual state text appears in the message only when every invalid
                            // result shares one text. Otherwise an empty string is passed, and
                            // GetStateText then uses the state code.
                            addressText = addressItems.First().Key;
                        }

                        string stateText;
                        string invalidItem = this.GetStateText(
                            usPostalCode, addressText, out stateText);

                        warningString.AppendFormat(
                            Symenex.DocumentAnalysis.Core.Properties.Resources.
                                AddressUsInvalidStateForZipCodeGeneral,
                            invalidItem,
                            postCodeItem.Text,
                            stateText);

                        // This checks the city's ending even though the message ends with the
                        // state text.
                        if (!usPostalCode.City.EndsWith("."))
                        {
                            warningString.Append(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsWarningPunctuation);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Process postcode errors and add to Token Result.
        /// </summary>
        /// <param name="tokenResult">Token Result.</param>
        /// <param name="invalidPostCodes">Invalid Post Code AddressValidationResults list.</param>
        /// <param name="errors">Result type.</param>
        /// <returns>true if preCodeErrors.</returns>
        protected override bool ProcessPostCodeErrors(
            TokenResult tokenResult,
            List<AddressValidationResult> invalidPostCodes,
            AddressValidationResult.Results errors)
        {
            bool returnResult = false;

            if (tokenResult != null && invalidPostCodes != null && invalidPostCodes.Count > 0)
            {
                HashSet<AddressItem> postCodeItems =
                    this.GetUniquePostCodeItems(
                    invalidPostCodes, PostalCode.Type.Standard);

                // Zero or several distinct ZIP code items give a message with a count. Exactly one
                // gives a message naming that code, and only then is the token marked.
                if (postCodeItems.Count != 1)
                {
                    switch (errors)
                    {
                        case AddressValidationResult.Results.InvalidPostCode:
                            tokenResult.Severity = TokenResultSeverity.Warning;
                            tokenResult.Message = string.Format(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidZipCodes,
                                postCodeItems.Count);

                            break;
                        case AddressValidationResult.Results.InvalidPostCodePoBox:
                            tokenResult.Severity = TokenResultSeverity.Warning;
                            tokenResult.Message = string.Format(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.
                                    AddressUsInvalidZipCodesPoBox,
                                postCodeItems.Count);

                            break;
                        case AddressValidationResult.Results.InvalidPostCodePoBoxNot:
                            tokenResult.Severity = TokenResultSeverity.Warning;
                            tokenResult.Message = string.Format(
                                Symenex.DocumentAnalysis.Core.Properties.Resources.
                                    AddressUsInvalidZipCodesPoBoxNot,
                                postCodeItems.Count);

                            break;
                    }
                }
                else
                {
                    AddressItem postCodeItem = postCodeItems.First();
                    if (postCodeItem != null)
                    {
                        switch (errors)
                        {
                            case AddressValidationResult.Results.InvalidPostCode:
                                tokenResult.Severity = TokenResultSeverity.Warning;
                                tokenResult.Message = string.Format(
                                    Symenex.DocumentAnalysis.Core.Properties.Resources.AddressUsInvalidZipCode,
                                    postCodeItem.Text);

                                break;
                            case AddressValidationResult.Results.InvalidPostCodePoBox:
                                tokenResult.Severity = TokenResultSeverity.Warning;
                                tokenResult.Message = string.Format(
                                    Symenex.DocumentAnalysis.Core.Properties.Resources.
                                        AddressUsInvalidZipCodePoBox,
                                    postCodeItem.Text);

                                break;
                            case AddressValidationResult.Results.InvalidPostCodePoBoxNot:
                                tokenResult.Severity = TokenResultSeverity.Warning;
                                tokenResult.Message = string.Format(
                                    Symenex.DocumentAnalysis.Core.Properties.Resources.
                                        AddressUsInvalidZipCodePoBoxNot,
                                    postCodeItem.Text);

                                break;
                        }

                        ISequentialToken token = postCodeItem.GetTokenAtIndex(UsAddress.ZipCodeIndex);
                        if (token != null)
                        {
                            // The first ZIP code token is marked in the first text source and
                            // tagged with the message, so the reviewer sees the warning on that
                            // token.
                            tokenResult.TextSources[0].Mark = token;
                            token.Tag = tokenResult.Message;
                        }
                    }
                }

                // True whenever the list is non-empty, even if the error type matched no case.
                // This stops later, lower-priority checks in ProcessAddressValidationResults.
                returnResult = true;
            }

            return returnResult;
        }

        /// <summary>
        /// Process address validation results.
        /// </summary>
        /// <param name="searchResults">Search Results.</param>
        /// <param name="addressBook">Address book.</param>
        /// <param name="addresses">Addresses lsit.</param>
        /// <param name="resultGroup">Result Group.</param>
        /// <param name="validAddressFound">true if we found a valid address and don't
        /// need to check for addresses .</param>
        /// <returns>Token Result.</returns>
        protected override TokenResult ProcessAddressValidationResults(
            SearchResults searchResults,
            AddressBook addressBook,
            List<Address> addresses,
            string resultGroup,
            bool validAddressFound)
        {
            // The result starts with no severity. It stays that way when a valid address was found
            // or no error branch sets it.
            TokenResult tokenResult = new TokenResult(
                    new List<IToken>(),
                    resultGroup,
                    null,
                    null,
                    TokenResultSeverity.None)
                {
                    Severity = TokenResultSeverity.None
                };

            if (!validAddressFound)
            {
                bool invalidItemProcessed = false;

                // Make sure that we don't have recoverable errors first.
                // First, determine if any postal codes are identified as having the incorrect checksum.
                List<AddressValidationResult> invalidPostCodes = this.GetItemResults(
                        addressBook, addresses, AddressValidationResult.Results.InvalidPostCode, null);
                // Errors are checked in priority order: an unknown ZIP code, then a PO Box-only
                // ZIP code without a PO Box, then a street ZIP code with a PO Box, and last a city
                // or state mismatch. Only the first kind found is reported.
                if (invalidPostCodes != null && invalidPostCodes.Count > 0)
                {
                    invalidItemProcessed = this.ProcessPostCodeErrors(
                        tokenResult, invalidPostCodes, AddressValidationResult.Results.InvalidPostCode);
                }

                // Determine if any postal codes are identified as having a matching checksum, but are only for PO Box
                // addresses (and there is no PO Box identified in the address).
                if (!invalidItemProcessed)
                {
                    invalidPostCodes = this.GetItemResults(
                        addressBook, addresses, AddressValidationResult.Results.InvalidPostCodePoBox, null);
                    invalidItemProcessed = this.ProcessPostCodeErrors(
                        tokenResult, invalidPostCodes, AddressValidationResult.Results.InvalidPostCodePoBox);
                }

                // Determine if any postal codes are identified as having a matching checksum, but are not for PO Box
                // addresses (so a PO Box is identified in the address).
                if (!invalidItemProcessed)
                {
                    invalidPostCodes = this.GetItemResults(
                        addressBook, addresses, AddressValidationResult.Results.InvalidPostCodePoBoxNot, null);
                    invalidItemProcessed = this.ProcessPostCodeErrors(
                        tokenResult, invalidPostCodes, AddressValidationResult.Results.InvalidPostCodePoBoxNot);
                }

                // Now we need to process any postal code checksum match errors (which is where the postal code
                // failed checksum by mistake or the context matches with mistaken postal code (so the postal
                // code has to have been a mistake)).
                if (!invalidItemProcessed)
                {
                    // Get valid tokens to determine if there are multiple valid tokens with invalid postal code
                    // matches.
                    HashSet<ISequentialToken> validTokens = this.GetValidTokens(addresses);

                    List<AddressValidationResult> invalidCities = this.GetItemResults(
                        addressBook, addresses,
                        AddressValidationResult.Results.InvalidCityForPostCode, validTokens);
                    List<AddressValidationResult> invalidStates = this.GetItemResults(
                        addressBook, addresses,
                        AddressValidationResult.Results.InvalidStateForPostCode, validTokens);

                    this.ProcessPostCodeCityAndStateErrors(
                        tokenResult, invalidCities, invalidStates);
                }

                // Finally, because we couldn't make an adjustment to this postal code token,
                // we have to remove it.
                this.RemovePostCodeItemIfInvalid(searchResults, addresses, tokenResult);
            }

            // The matched tokens are attached whether or not a problem was found.
            if (searchResults?.Match != null)
            {
                tokenResult.TextSources[0].Tokens.AddRange(searchResults.Match);
            }

            return tokenResult;
        }

        /// <summary>
        /// Validate address with zip code.
        /// UsZip --> UsAddress
        /// </summary>
        /// <param name="address">Address to validate ZIP code.</param>
        /// <param name="postCodeItem">ZIP code item.</param>
        /// <param name="tokens">List of tokens to use.</param>
        /// <returns>true if ZIP code item validated.</returns>
        protected override bool ValidateAddressByPostalCode(
            Address address,
            AddressItem postCodeItem,
            List<ISequentialToken> tokens)
        {
            bool validAddress = false;

            UsAddress usAddress = address as UsAddress;
            if (usAddress != null && postCodeItem != null)
            {
                // Only the first token, the five digits, identifies the ZIP code. The extension is
                // not checked against the dictionary.
                ISequentialToken usZipToken = postCodeItem.Tokens[0];

                UsPostalCode zipCode =
                    usAddress.GetPostalCodeForToken(usZipToken) as UsPostalCode;
                AddressValidationResult itemValidationResult = new AddressValidationResult(
                    postCodeItem,
                    postCodeItem,
                    AddressValidationResult.Results.Valid);
                // An unknown code is recorded as InvalidPostCode, and the city and state are not
                // checked, since there is nothing to compare them with.
                if (zipCode == null)
                {
                    itemValidationResult.Result = AddressValidationResult.Results.InvalidPostCode;
                }

                address.AddItemValidationResult(itemValidationResult);

                if (zipCode != null)
                {
                    List<AddressValidationResult> validationResults;
                    switch (zipCode.CodeType)
                    {
                        case PostalCode.Type.PoBox:
                            // The same item is passed for both arguments. The PO Box rule depends
                            // only on whether the address holds a PO Box. City and state are still
                            // checked.
                            itemValidationResult = usAddress.HasValidAddressForPoBoxZipCode(
                                postCodeItem, postCodeItem);
                            address.AddItemValidationResult(itemValidationResult);

                            validationResults =
                                usAddress.HasValidAddressForZipCode(postCodeItem, zipCode);
                            address.AddItemValidationResults(validationResults);

                            break;
                        case PostalCode.Type.Standard:
                        case PostalCode.Type.Unique:
                            // A standard or unique ZIP code in an address with a PO Box is flagged
                            // as InvalidPostCodePoBoxNot, and city and state are not checked.
                            // Other code types add no further results.
                            if (usAddress.IsPoBoxAddress())
                            {
                                itemValidationResult = new AddressValidationResult(
                                    postCodeItem,
                                    postCodeItem,
                                    AddressValidationResult.Results.InvalidPostCodePoBoxNot);
                                address.AddItemValidationResult(itemValidationResult);
                            }
                            else
                            {
                                validationResults =
                                    usAddress.HasValidAddressForZipCode(postCodeItem, zipCode);
                                address.AddItemValidationResults(validationResults);
                            }

                            break;
                    }
                }

                // True whenever there is a US address and a ZIP code item, even when the code was
                // invalid. The outcome is carried by the results that were added.
                validAddress = true;
            }

            return validAddress;
        }

        /// <summary>
        /// Validate address with state.
        /// UsState --> Address.
        /// </summary>
        /// <param name="address">Address to validate State.</param>
        /// <param name="stateItem">State item.</param>
        /// <returns>true if State item validated.</returns>
        protected override bool ValidateAddressByState(
            Address address,
            AddressItem stateItem)
        {
            // Validation by state alone adds no results here, so state is checked only against a
            // ZIP code.
            return false;
        }
        #endregion protected methods
    }
}
