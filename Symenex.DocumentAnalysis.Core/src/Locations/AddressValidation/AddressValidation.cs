/*
 * Checks address matches from a text search and turns the outcome into one TokenResult.
 * GetAddressBook builds candidate addresses from each matcher's matched sequences, and subclasses
 * create and check them. ValidateAddressMatchResults then tests each address, first against its
 * post code items and then against its state items, and stops at the first one that passes. If
 * none passes, ProcessAddressValidationResults picks one error category in a fixed priority order
 * and writes its warning, mark and Error severity into the result. It may then drop an optional
 * trailing post code on its own line and clear that error, and the result always receives the
 * remaining match tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    /// <summary>
    /// Base for region-specific address checking. Subclasses supply the category sets, build
    /// Address objects and do the actual post code, state and warning work, while this class
    /// handles ordering, filtering and result assembly.
    /// </summary>
    public abstract class AddressValidation
    {
        /// <summary>
        /// Category name passed to GetCategoryComparers as the punctuation category when splitting
        /// matched sequences into comparer lists.
        /// </summary>
        private const String AddressPunctuationCategoryString = "Punctuation";

        /// <summary>
        /// Used to find post code items within an address, to keep only post code items in
        /// GetUniquePostCodeItems, and as the category set applied to a post code item once it
        /// validates an address.
        /// </summary>
        protected abstract HashSet<String> AddressPostCodeCategories { get; }

        protected abstract HashSet<String> AddressPostCodeValidationCategories { get; }

        /// <summary>
        /// Used by IsAddressValid to find state items after the post code check.
        /// </summary>
        protected abstract HashSet<String> AddressStateCategories { get; }

        protected abstract HashSet<String> AddressStateValidationCategories { get; }

        protected abstract HashSet<String> AddressCityCategories { get; }

        /// <summary>
        /// Passed to CreateAddress for every candidate address built in GetAddressBook.
        /// </summary>
        protected abstract HashSet<String> AddressPunctuationAllowed { get; }

        /// <summary>
        /// Used only when trimming the end of the match: trailing punctuation invalid under this
        /// set is removed.
        /// </summary>
        protected abstract HashSet<String> AddressPunctuationFollowingAllowed { get; }

        /// <summary>
        /// Filters comparers when building category lists and item indexes, is passed to
        /// AddressBook.Add, and decides whether trailing punctuation carries a relevant category
        /// and is kept.
        /// </summary>
        protected abstract HashSet<String> AddressRelevantCategories { get; }

        /// <summary>
        /// Called once for each candidate comparer list whose item counts match its matcher's. The
        /// returned address is kept only if its ProcessTokens call succeeds on the match.
        /// </summary>
        protected abstract Address CreateAddress(ItemIndexes<ITokenComparerPlus> itemCategoryIndexes, HashSet<String> allowedPunctuation = null);

        /// <summary>
        /// Consulted only for InvalidPostCodePoBox results; returning true drops that result from
        /// GetItemResults.
        /// </summary>
        protected abstract Boolean IsInvalidPostCodePoBoxResult(AddressBook addressBook);

        /// <summary>
        /// Result keys for which this returns true are left out of the valid-token set, so post
        /// code results never shield city or state errors.
        /// </summary>
        protected abstract Boolean IsResultPostalCodeItemType(String itemType);

        /// <summary>
        /// Returning false lets ProcessAddressValidationResults move on to the next error category.
        /// For the two PO box categories it may receive an empty list.
        /// </summary>
        protected abstract Boolean ProcessPostCodeErrors(TokenResult tokenResult, List<AddressValidationResult> invalidPostCodes, AddressValidationResult.Results errors);

        /// <summary>
        /// Appends to a builder that already holds any earlier message of the result followed by a
        /// space.
        /// </summary>
        protected abstract void SetSpecificWarningForInvalidItemResult(StringBuilder warningString, AddressValidationResult addressValidationResult, AddressValidationResult.Results resultType);

        /// <summary>
        /// Used instead of the specific warning when no postal code can be read from the compared
        /// token or a needed item text is empty.
        /// </summary>
        protected abstract void SetGenericWarningForInvalidItemResult(StringBuilder warningString, List<AddressValidationResult> invalidValidationResults, AddressValidationResult invalidValidationResult, AddressValidationResult.Results resultType);

        /// <summary>
        /// A null return marks post code results as lacking the information needed for a specific
        /// warning.
        /// </summary>
        protected abstract PostalCode GetPostalCodeFromToken(ISequentialToken postCodeToken);

        /// <summary>
        /// The return value is not read by the callers here; they read the outcome from
        /// address.IsValid() afterwards.
        /// </summary>
        protected abstract Boolean ValidateAddressByPostalCode(Address address, AddressItem postCodeItem, List<ISequentialToken> tokens);

        /// <summary>
        /// As with the post code check, callers read the outcome from address.IsValid() rather than
        /// from this return value.
        /// </summary>
        protected abstract Boolean ValidateAddressByState(Address address, AddressItem addressItem);

        /// <summary>
        /// Turns search results into an address book. For each matcher, each candidate
        /// categorization of its matched sequences becomes an Address only if its per-item counts
        /// match the matcher's own comparers and the address accepts the match tokens. Null search
        /// results give an empty book.
        /// </summary>
        private AddressBook GetAddressBook(SearchResults searchResults, HashSet<String> punctuationAllowed, Boolean storeUniqueOnly, SearchContext searchContext)
        {
            AddressBook addressBook = new AddressBook(storeUniqueOnly);

            if (searchResults != null)
            {
                Dictionary<TokenSequenceMatcherPlus, List<MatchedSequence>>.Enumerator sequenceMatcherEnumerator = searchResults.GetSequenceMatcherEnumerator();
                while (sequenceMatcherEnumerator.MoveNext())
                {
                    KeyValuePair<TokenSequenceMatcherPlus, List<MatchedSequence>> matchedSequence = sequenceMatcherEnumerator.Current;
                    TokenSequenceMatcherPlus matcher = matchedSequence.Key;
                    if (matcher != null)
                    {
                        // Each inner list is one way of assigning relevant categories to the
                        // comparers that matched; several lists may come back for one matcher.
                        List<List<ITokenComparerPlus>> categoryComparerLists = AddressMatcherSequence.GetCategoryComparers(searchContext, matchedSequence.Value,
                                                                                                                           searchResults.Match, null,
                                                                                                                           AddressPunctuationCategoryString,
                                                                                                                           AddressRelevantCategories, true);
                        if ((categoryComparerLists != null) && (categoryComparerLists.Count > 0))
                        {
                            // Index of the matcher's own comparers, built once per matcher and
                            // used as the reference shape for every candidate list of that
                            // matcher.
                            ItemIndexes<ITokenComparer> matchedSequenceIndexes = new ItemIndexes<ITokenComparer>(((TokenSequenceMatcher)matcher).Comparers, AddressRelevantCategories);

                            foreach (List<ITokenComparerPlus> categoryComparers in categoryComparerLists)
                            {
                                if (categoryComparers != null)
                                {
                                    ItemIndexes<ITokenComparerPlus> itemCategoryIndexes = new ItemIndexes<ITokenComparerPlus>(categoryComparers, AddressRelevantCategories);

                                    // A candidate whose item sequence counts differ from the
                                    // matcher's pattern is dropped without creating an address.
                                    if (matchedSequenceIndexes.HasCorrectItemSequenceCounts<ITokenComparerPlus>(itemCategoryIndexes))
                                    {
                                        Address address = CreateAddress(itemCategoryIndexes, punctuationAllowed);
                                        if (address.ProcessTokens(searchResults.Match))
                                        {
                                            addressBook.Add(matcher, address, AddressRelevantCategories);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return addressBook;
        }

        /// <summary>
        /// Maps each item's combined token text to its AddressItem. Items with null or empty text
        /// are skipped, and when two items share a text the later one wins. The list itself must
        /// not be null.
        /// </summary>
        protected Dictionary<String, AddressItem> GetUniqueAddressText(List<AddressValidationResult> itemValidationResults)
        {
            Dictionary<String, AddressItem> uniqueItemValidationResults = new Dictionary<String, AddressItem>();
            foreach (AddressValidationResult itemValidationResult in itemValidationResults)
            {
                AddressItem addressItem = itemValidationResult?.ItemToValidate;
                if (addressItem != null)
                {
                    String tokenText = addressItem.Tokens.GetCombinedText();
                    if (!String.IsNullOrEmpty(tokenText))
                    {
                        uniqueItemValidationResults[tokenText] = addressItem;
                    }
                }
            }
            return uniqueItemValidationResults;
        }

        /// <summary>
        /// Same keying as GetUniqueAddressText but keeps the whole result. For example, results for
        /// "Springfield", "Springfield" yield one entry holding the second result. A null list
        /// gives an empty dictionary.
        /// </summary>
        protected Dictionary<String, AddressValidationResult> GetUniqueInvalidResults(List<AddressValidationResult> itemValidationResults)
        {
            Dictionary<String, AddressValidationResult> uniqueItemValidationResults = new Dictionary<String, AddressValidationResult>();

            if (itemValidationResults != null)
            {
                foreach (AddressValidationResult itemValidationResult in itemValidationResults)
                {
                    AddressItem addressItem = itemValidationResult?.ItemToValidate;
                    if (addressItem != null)
                    {
                        String tokenText = addressItem.Tokens.GetCombinedText();
                        if (!String.IsNullOrEmpty(tokenText))
                        {
                            uniqueItemValidationResults[tokenText] = itemValidationResult;
                        }
                    }
                }
            }
            return uniqueItemValidationResults;
        }

        /// <summary>
        /// USA, UK and CANADA are supported; any other type makes GetUniquePostCodeItems return an
        /// empty set.
        /// </summary>
        protected virtual Boolean IsPostCodeTypeSupported(PostalCode.Type postCodetype)
        {
            switch (postCodetype)
            {
                case PostalCode.Type.USA:
                case PostalCode.Type.UK:
                case PostalCode.Type.CANADA:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Collects every token of every valid result across all addresses, except results under
        /// post code item types. GetItemResults uses this set to ignore city and state errors whose
        /// tokens already form a valid item elsewhere. A null list gives an empty set.
        /// </summary>
        protected HashSet<ISequentialToken> GetValidTokens(List<Address> addresses)
        {
            HashSet<ISequentialToken> validTokens = new HashSet<ISequentialToken>();
            if (addresses == null)
            {
                return validTokens;
            }

            foreach (Address address in addresses)
            {
                foreach (KeyValuePair<String, List<AddressValidationResult>> itemResults in address.ValidResults)
                {
                    if (!IsResultPostalCodeItemType(itemResults.Key))
                    {
                        foreach (AddressValidationResult validationResult in itemResults.Value)
                        {
                            if (validationResult?.ItemToValidate?.Tokens != null)
                            {
                                foreach (ISequentialToken token in validationResult.ItemToValidate.Tokens)
                                {
                                    if (!validTokens.Contains(token))
                                    {
                                        validTokens.Add(token);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return validTokens;
        }

        /// <summary>
        /// Treats the item as occupying the last tokenIndexes.Count positions and reads the line of
        /// the token just before them. For example, with 10 tokens and item indexes {8, 9}, token 7
        /// is that boundary, and the result is true if token 8 or 9 lies on another line. The
        /// method does not confirm that the indexes really are the last ones.
        /// </summary>
        protected Boolean IsAtEndAndOnDifferentLine(List<ISequentialToken> tokens, List<Int32> tokenIndexes)
        {
            Boolean result = false;

            if ((tokens != null) && (tokens.Count > 0) && (tokenIndexes != null) && (tokenIndexes.Count > 0))
            {
                Int32 punctuationBoundary = tokens.Count - tokenIndexes.Count - 1;
                // A boundary of 0 or less gives false; for example, 3 tokens with a 2-token item
                // gives boundary 0.
                if (punctuationBoundary > 0)
                {
                    Int32 punctuationLineNumber = tokens[punctuationBoundary].LineNumber;
                    for (Int32 i = tokenIndexes.Count - 1; i >= 0; i--)
                    {
                        Int32 tokenIndex = tokenIndexes[i];
                        // Out-of-range indexes and index 0 are ignored rather than compared.
                        if ((tokenIndex > 0) && (tokenIndex < tokens.Count) && (tokens[tokenIndex].LineNumber != punctuationLineNumber))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks back from the end of the match and removes punctuation that is either not allowed
        /// as following punctuation or has no relevant category. It stops at the first token that
        /// is kept, so punctuation inside the match is never touched.
        /// </summary>
        protected void RemoveTrailingInvalidPunctuation(SearchResults searchResults)
        {
            for (Int32 i = searchResults.Match.Count - 1; i >= 0; i--)
            {
                ISequentialToken token = searchResults.Match[i];
                if (Address.IsPunctuation(token) && (Address.IsInvalidPunctuation(token, AddressPunctuationFollowingAllowed) || !token.HasCategory(AddressRelevantCategories)))
                {
                    searchResults.Match.RemoveAt(i);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Runs only when an error has already been reported. It looks for the first optional,
        /// non-empty post code item across the addresses that sits at the end on a different line
        /// from the token before it. It removes that item's tokens from the match, trims the
        /// punctuation left behind and clears the error, then stops.
        /// </summary>
        protected void RemovePostCodeItemIfInvalid(SearchResults searchResults, List<Address> addresses, TokenResult tokenResult)
        {
            Boolean itemRemoved = false;

            if ((searchResults?.Match != null) && (addresses != null) && (addresses.Count > 0) && (tokenResult != null) && (tokenResult.Severity != TokenResultSeverity.None))
            {
                for (Int32 addressIndex = 0; addressIndex < addresses.Count && !itemRemoved; addressIndex++)
                {
                    Address address = addresses[addressIndex];

                    List<AddressItem> items = address.GetItems(AddressPostCodeCategories, false);
                    if ((items != null) && (items.Count > 0))
                    {
                        foreach (AddressItem item in items)
                        {
                            if ((item != null) && (item.Count > 0))
                            {
                                Int32 itemFirstTokenIndex = item.TokenIndexes[0];

                                if (address.IsItemIndexOptional(item.TokenIndexes))
                                {
                                    // Check for the post code being on a subsequent line after being separated by punctuation.
                                    // Remove if that's the case.
                                    if (IsAtEndAndOnDifferentLine(searchResults.Match, item.TokenIndexes))
                                    {
                                        // Taken before removal, because removing the item changes
                                        // which token sits at that index.
                                        ISequentialToken firstToken = searchResults.Match[itemFirstTokenIndex];
                                        Address.RemoveItemFromList(searchResults.Match, item);
                                        RemoveTrailingInvalidPunctuation(searchResults);

                                        // Clear tag on first token of post code item
                                        if (firstToken.Tag as String == tokenResult.Message)
                                        {
                                            firstToken.Tag = null;
                                        }

                                        // Dropping the post code resets the whole result to no
                                        // error, including the mark and message written by the
                                        // error step.
                                        tokenResult.Severity = TokenResultSeverity.None;
                                        tokenResult.TextSources[0].Mark = null;
                                        tokenResult.Message = null;
                                        itemRemoved = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the post code items that results were compared against, keyed by item text.
        /// Unlike GetUniqueInvalidResults, the first item for a text wins. An unsupported post code
        /// type returns an empty set without reading the list.
        /// </summary>
        protected virtual HashSet<AddressItem> GetUniquePostCodeItems(List<AddressValidationResult> itemResults, PostalCode.Type postCodeType)
        {
            Dictionary<String, AddressItem> uniquePostCodeItemResults = new Dictionary<String, AddressItem>();

            if (IsPostCodeTypeSupported(postCodeType))
            {
                foreach (AddressValidationResult itemResult in itemResults)
                {
                    AddressItem postCodeItem = itemResult?.ItemToValidateAgainst;
                    if ((postCodeItem != null) && AddressPostCodeCategories.Contains(postCodeItem.Item))
                    {
                        String postCodeText = postCodeItem.Text;
                        if (!String.IsNullOrEmpty(postCodeText) && !uniquePostCodeItemResults.ContainsKey(postCodeText))
                        {
                            uniquePostCodeItemResults.Add(postCodeText, postCodeItem);
                        }
                    }
                }
            }

            return new HashSet<AddressItem>(uniquePostCodeItemResults.Values);
        }

        /// <summary>
        /// Collects results of one invalid type from every address's InvalidResults. A result is
        /// skipped if its tokens overlap validAddressItemTokens, or if it is a PO box result that
        /// IsInvalidPostCodePoBoxResult rejects. A null book or address list gives an empty list.
        /// </summary>
        protected List<AddressValidationResult> GetItemResults(AddressBook addressBook, List<Address> addresses, AddressValidationResult.Results resultType,
                                                               HashSet<ISequentialToken> validAddressItemTokens = null)
        {
            List<AddressValidationResult> itemResults = new List<AddressValidationResult>();

            if ((addressBook != null) && (addresses != null))
            {
                foreach (Address address in addresses)
                {
                    if (address != null && address.InvalidResults.TryGetValue(resultType, out List<AddressValidationResult> addressValidationResults) && (addressValidationResults != null))
                    {
                        foreach (AddressValidationResult itemResult in addressValidationResults)
                        {
                            if (itemResult?.ItemToValidate != null)
                            {
                                // isInvalidPostCode serves as the skip flag for both the overlap
                                // check and the PO box check.
                                Boolean isInvalidPostCode = false;
                                // Skip the result if its tokens already belong to a valid address item
                                if (validAddressItemTokens != null)
                                {
                                    isInvalidPostCode = validAddressItemTokens.Overlaps(itemResult.ItemToValidate.Tokens);
                                }

                                if (!isInvalidPostCode)
                                {
                                    AddressValidationResult.Results itemResultType = itemResult.Result;
                                    if (itemResultType == AddressValidationResult.Results.InvalidPostCodePoBox)
                                    {
                                        isInvalidPostCode = IsInvalidPostCodePoBoxResult(addressBook);
                                    }

                                    if (!isInvalidPostCode)
                                    {
                                        itemResults.Add(itemResult);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return itemResults;
        }

        /// <summary>
        /// Returns a result only when all results with non-empty text share one text, and then it
        /// is the last such result. "Boston", "Boston" returns the second; "Boston", "Austin"
        /// returns null, and no warning is written.
        /// </summary>
        private AddressValidationResult GetFirstUniqueInvalidResult(List<AddressValidationResult> invalidValidationResults)
        {
            Dictionary<String, AddressValidationResult> invalidResults = GetUniqueInvalidResults(invalidValidationResults);
            if (invalidResults?.Count == 1)
            {
                return invalidResults.Values.First();
            }
            return null;
        }

        /// <summary>
        /// The post code family needs a postal code readable from the compared token and a
        /// non-empty validated text. InvalidCityForState needs both the validated and the compared
        /// item text. Any other result type always passes.
        /// </summary>
        protected Boolean HasRequiredInformationForSpecificResultType(AddressValidationResult addressValidationResult, AddressValidationResult.Results resultType)
        {
            switch (resultType)
            {
                case AddressValidationResult.Results.InvalidPostCode:
                case AddressValidationResult.Results.InvalidPostCodePoBox:
                case AddressValidationResult.Results.InvalidPostCodePoBoxNot:
                case AddressValidationResult.Results.InvalidCityForPostCode:
                case AddressValidationResult.Results.InvalidStateForPostCode:
                    {
                        if ((GetPostalCodeFromToken(addressValidationResult.ItemToValidateAgainstFirstToken) == null) || String.IsNullOrEmpty(addressValidationResult.ItemToValidate.Text))
                        {
                            return false;
                        }
                    }
                    break;

                case AddressValidationResult.Results.InvalidCityForState:
                    {
                        if ((addressValidationResult == null) || String.IsNullOrEmpty(addressValidationResult.ItemToValidate.Text) || String.IsNullOrEmpty(addressValidationResult.ItemToValidateAgainst.Text))
                        {
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Keeps the existing message and adds a space before new text, so successive calls
        /// concatenate warnings. Nothing changes unless GetFirstUniqueInvalidResult finds a single
        /// result. A specific warning also marks the compared token, while a generic one leaves the
        /// mark as it was. Either way the severity becomes Error.
        /// </summary>
        protected virtual Boolean ProcessAddressItemErrors(ITokenResult tokenResult, List<AddressValidationResult> invalidValidationResults, AddressValidationResult.Results resultType)
        {
            Boolean isProcessed = false;

            if ((tokenResult != null) && (invalidValidationResults != null))
            {
                StringBuilder warningString = new StringBuilder(tokenResult.Message);
                if (warningString.Length > 0)
                {
                    warningString.Append(" ");
                }

                AddressValidationResult addressValidationResult = GetFirstUniqueInvalidResult(invalidValidationResults);
                if (addressValidationResult != null)
                {
                    if (!HasRequiredInformationForSpecificResultType(addressValidationResult, resultType))
                    {
                        SetGenericWarningForInvalidItemResult(warningString, invalidValidationResults, addressValidationResult, resultType);
                    }
                    else
                    {
                        SetSpecificWarningForInvalidItemResult(warningString, addressValidationResult, resultType);

                        ISequentialToken tokenForMark = addressValidationResult.ItemToValidateAgainstFirstToken;
                        if (tokenForMark != null)
                        {
                            tokenResult.TextSources[0].Mark = tokenForMark;
                            // The tag holds the message including this call's text; the post
                            // code removal step compares against that stored text.
                            tokenForMark.Tag = warningString.ToString();
                        }
                    }
                    tokenResult.Severity = TokenResultSeverity.Error;
                    tokenResult.Message = warningString.ToString();
                    isProcessed = true;
                }
            }

            return isProcessed;
        }

        /// <summary>
        /// Both lists are processed, so a city warning and a state warning can both appear, states
        /// after cities. The result is true if either call wrote a warning.
        /// </summary>
        protected Boolean ProcessPostCodeCityAndStateErrors(ITokenResult tokenResult, List<AddressValidationResult> invalidCities, List<AddressValidationResult> invalidStates)
        {
            Boolean isProcessed = false;

            if (tokenResult != null)
            {
                if ((invalidCities != null) && (invalidCities.Count > 0))
                {
                    isProcessed = ProcessAddressItemErrors(tokenResult, invalidCities, AddressValidationResult.Results.InvalidCityForPostCode);
                }

                if ((invalidStates != null) && (invalidStates.Count > 0))
                {
                    if (ProcessAddressItemErrors(tokenResult, invalidStates, AddressValidationResult.Results.InvalidStateForPostCode))
                    {
                        isProcessed = true;
                    }
                }
            }

            return isProcessed;
        }

        /// <summary>
        /// Writes the city-for-state warning when there are such results; false means nothing was
        /// written.
        /// </summary>
        protected Boolean ProcessStateCityErrors(ITokenResult tokenResult, List<AddressValidationResult> invalidCities)
        {
            Boolean isProcessed = false;

            if ((tokenResult != null) && (invalidCities != null) && (invalidCities.Count > 0))
            {
                isProcessed = ProcessAddressItemErrors(tokenResult, invalidCities, AddressValidationResult.Results.InvalidCityForState);
            }

            return isProcessed;
        }

        /// <summary>
        /// Builds the returned result. When no address passed, error categories are tried in order
        /// until one writes a warning: invalid post code, PO box, non PO box, city or state against
        /// post code, then city against state. Only the first three can stop the chain through
        /// ProcessPostCodeErrors. Match tokens are added last, so a post code removed by
        /// RemovePostCodeItemIfInvalid is absent from the output.
        /// </summary>
        protected virtual TokenResult ProcessAddressValidationResults(SearchResults searchResults, AddressBook addressBook, List<Address> addresses, String resultGroup, Boolean validAddressFound)
        {
            TokenResult tokenResult = new TokenResult(new List<IToken>(), resultGroup, null, null, TokenResultSeverity.None) { Severity = TokenResultSeverity.None };

            if (!validAddressFound)
            {
                Boolean isItemProcessed = false;

                List<AddressValidationResult> invalidPostCodeItems = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidPostCode);
                if ((invalidPostCodeItems != null) && (invalidPostCodeItems.Count > 0))
                {
                    isItemProcessed = ProcessPostCodeErrors(tokenResult, invalidPostCodeItems, AddressValidationResult.Results.InvalidPostCode);
                }

                if (!isItemProcessed)
                {
                    invalidPostCodeItems = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidPostCodePoBox);
                    isItemProcessed = ProcessPostCodeErrors(tokenResult, invalidPostCodeItems, AddressValidationResult.Results.InvalidPostCodePoBox);
                }

                if (!isItemProcessed)
                {
                    invalidPostCodeItems = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidPostCodePoBoxNot);
                    isItemProcessed = ProcessPostCodeErrors(tokenResult, invalidPostCodeItems, AddressValidationResult.Results.InvalidPostCodePoBoxNot);
                }

                if (!isItemProcessed)
                {
                    HashSet<ISequentialToken> validAddressItemTokens = GetValidTokens(addresses);

                    // Here the valid-token filter applies: for example, a city that validated as
                    // part of some item is not reported as wrong for the post code.
                    List<AddressValidationResult> invalidCities = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidCityForPostCode, validAddressItemTokens);
                    List<AddressValidationResult> invalidStates = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidStateForPostCode, validAddressItemTokens);

                    isItemProcessed = ProcessPostCodeCityAndStateErrors(tokenResult, invalidCities, invalidStates);
                }

                if (!isItemProcessed)
                {
                    HashSet<ISequentialToken> validAddressItemTokens = GetValidTokens(addresses);

                    List<AddressValidationResult> invalidCities = GetItemResults(addressBook, addresses, AddressValidationResult.Results.InvalidCityForState, validAddressItemTokens);
                    
                    // Last step in the chain, so its return value is not needed.
                    ProcessStateCityErrors(tokenResult, invalidCities);
                }

                RemovePostCodeItemIfInvalid(searchResults, addresses, tokenResult);
            }

            if (searchResults?.Match != null)
            {
                tokenResult.TextSources[0].Tokens.AddRange(searchResults.Match);
            }

            return tokenResult;
        }

        /// <summary>
        /// Tries post code items in order until the address becomes valid. The item that made it
        /// valid has its token categories set to the post code categories. Validity is read again
        /// after the loop, so with no usable items the address's current state is returned.
        /// </summary>
        protected virtual Boolean ValidateAddressUsingPostCodeItems(SearchResults searchResults, Address address, List<AddressItem> postCodeItems)
        {
            Boolean addressValid = false;

            if ((searchResults != null) && (address != null))
            {
                if ((postCodeItems != null) && (postCodeItems.Count > 0))
                {
                    for (Int32 itemIndex = 0; (itemIndex < postCodeItems.Count) && !addressValid; itemIndex++)
                    {
                        AddressItem postCodeItem = postCodeItems[itemIndex];
                        if ((postCodeItem != null) && (postCodeItem.Count > 0))
                        {
                            ValidateAddressByPostalCode(address, postCodeItem, searchResults.Match);

                            addressValid = address.IsValid();
                            if (addressValid)
                            {
                                postCodeItem.HomogenizeTokenCategories(AddressPostCodeCategories);
                            }
                        }
                    }
                }
                addressValid = address.IsValid();
            }

            return addressValid;
        }

        /// <summary>
        /// Same loop as the post code version, using state items and without changing categories.
        /// </summary>
        protected virtual Boolean ValidateAddressUsingStateItems(SearchResults searchResults, Address address, List<AddressItem> stateItems)
        {
            Boolean addressValid = false;

            if ((searchResults != null) && (address != null))
            {
                if ((stateItems != null) && (stateItems.Count > 0))
                {
                    for (Int32 itemIndex = 0; (itemIndex < stateItems.Count) && !addressValid; itemIndex++)
                    {
                        AddressItem stateItem = stateItems[itemIndex];
                        if ((stateItem != null) && (stateItem.Count > 0))
                        {
                            ValidateAddressByState(address, stateItem);

                            addressValid = address.IsValid();
                        }
                    }
                }
                addressValid = address.IsValid();
            }

            return addressValid;
        }

        /// <summary>
        /// Post code items are checked first, then state items. Each stage fails only if the
        /// address is invalid and has recorded invalid results; an invalid address with none
        /// recorded moves on. An address with neither item type counts as valid, and null arguments
        /// give false.
        /// </summary>
        protected virtual Boolean IsAddressValid(SearchResults searchResults, Address address)
        {
            if ((searchResults != null) && (address != null))
            {
                List<AddressItem> postCodeItems = address.GetItems(AddressPostCodeCategories, false);
                if (postCodeItems?.Count > 0)
                {
                    ValidateAddressUsingPostCodeItems(searchResults, address, postCodeItems);
                    if (!address.IsValid() && (address.InvalidResults.Count > 0))
                    {
                        return false;
                    }
                }

                List<AddressItem> stateItems = address.GetItems(AddressStateCategories, false);
                if (stateItems?.Count > 0)
                {
                    ValidateAddressUsingStateItems(searchResults, address, stateItems);
                    if (!address.IsValid() && (address.InvalidResults.Count > 0))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Entry point: validates addresses in book order until one passes, then builds the result.
        /// The finally block builds the result even if validation throws, but the exception still
        /// propagates and that result is not returned.
        /// </summary>
        public TokenResult ValidateAddressMatchResults(SearchResults searchResults, String resultGroup, SearchContext searchContext)
        {
            TokenResult tokenResult;

            AddressBook addressBook = null;
            List<Address> addresses = null;
            Boolean validAddressFound = false;

            try
            {
                // Get match results
                if (searchResults != null)
                {
                    addressBook = GetAddressBook(searchResults, AddressPunctuationAllowed, true, searchContext);
                    addresses = addressBook.GetAddresses();
                    if ((addresses != null) && (addresses.Count > 0))
                    {
                        for (Int32 addressIndex = 0; (addressIndex < addresses.Count) && !validAddressFound; addressIndex++)
                        {
                            Address address = addresses[addressIndex];
                            validAddressFound = IsAddressValid(searchResults, address);
                        }
                    }
                }
            }
            finally
            {
                tokenResult = ProcessAddressValidationResults(searchResults, addressBook, addresses, resultGroup, validAddressFound);
            }

            return tokenResult;
        }
    }
}
