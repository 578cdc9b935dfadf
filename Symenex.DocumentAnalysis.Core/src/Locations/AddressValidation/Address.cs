using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using Symenex.NaturalLanguageProcessor.Locations;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    /// <summary>
    /// Address with various possible items from the <code>Items</code> dictionary
    /// </summary>
    public abstract class Address
    {
        protected abstract HashSet<string> AddressRelevantCategories { get; }

        private SortedList<string, List<int>> _indexSequences;

        private SortedList<string, List<int>> _indexSequencesExtended;

        private SortedList<AddressValidationResult.Results, List<AddressValidationResult>> _invalidResults;

        private SortedList<string, List<AddressItem>> _items;

        protected SortedList<string, List<int>> IndexSequencesExtended
        {
            get
            {
                return _indexSequencesExtended ?? (_indexSequencesExtended = new SortedList<string, List<int>> ());
            }
        }

        public abstract SortedList<string, List<AddressValidationResult>> ValidResults { get; }

        /// <summary>
        /// Sequences (i.e. list of <code>ISequentialToken</code>) of the item type, unsorted i.e. some sequences may overlap
        /// in non-linear fashion
        /// </summary>
        protected SortedList<string, List<AddressItem>> Items
        {
            get
            {
                return _items ?? (_items = new SortedList<string, List<AddressItem>> ());
            }
        }

        private ItemIndexes<ITokenComparerPlus> ItemCategoryIndexes { get; }

        /// <summary>
        /// Sequences of tokens (for SequentialTokenComparer items) that match an item type category represented as a list of indexes into the tokens list, 
        /// unsorted i.e. some sequences may overlap in non-linear fashion
        /// </summary>
        private SortedList<string, List<int>> IndexSequences
        {
            get
            {
                return _indexSequences ?? (_indexSequences = new SortedList<string, List<int>> ());
            }
        }

        /// <summary>
        /// Invalid item types and results.  Does not contain valid item types.
        /// </summary>
        public SortedList<AddressValidationResult.Results, List<AddressValidationResult>> InvalidResults
        {
            get
            {
                return _invalidResults ?? (_invalidResults = new SortedList<AddressValidationResult.Results, List<AddressValidationResult>>());
            }
        }

        /// <summary>
        /// In general, all punctuation tokens should be ignored when checking token categories for sequences,
        /// as a missing comma in an address should not assume that sequential tokens just because they are
        /// all in the same sequence (B, PC...)
        /// </summary>
        private HashSet<string> PunctuationAllowed { get; }

        /// <summary>
        /// Address list (comparers) with the item (dictionary key) to count
        /// Passed in with the constructor and required to be non null.
        /// </summary>
        protected Address(List<ITokenComparerPlus> comparers, 
            HashSet<string> addressCategories, 
            HashSet<string> allowedPunctuation = null)
        {
            // The comparers are wrapped with the address categories so per-category required
            // counts and optional flags can be looked up later.
            ItemCategoryIndexes = new ItemIndexes<ITokenComparerPlus>(comparers, addressCategories);
            PunctuationAllowed = allowedPunctuation;
        }

        /// <summary>
        /// Address item category indexes constructor which must not be null and contains the index in the address of the category - as well as a flag
        /// which indicates if the item is optional (during address validation)
        /// </summary>
        protected Address(ItemIndexes<ITokenComparerPlus> itemCategoryIndexes, HashSet<string> allowedPunctuation = null)
        {
            // Every lookup of counts, comparers and optional flags goes through
            // ItemCategoryIndexes, so a null here would fail later rather than at construction.
            if (itemCategoryIndexes == null)
            {
                throw new ArgumentNullException("itemCategoryIndexes");
            }

            ItemCategoryIndexes = itemCategoryIndexes;
            PunctuationAllowed = allowedPunctuation;
        }

        /// <summary>
        /// GetItemIndexes for a specified category
        /// </summary>
        /// <param name="itemSequenceIndexes">IndexSequences</param>
        /// <param name="categoryToGet">Category to get</param>
        /// <param name="createIfNeeded">Create category entry if absent</param>
        /// <returns>Category indexes for the specified category</returns>
        private static List<int> GetItemIndexes(SortedList<string, List<int>> itemSequenceIndexes, string categoryToGet, bool createIfNeeded)
        {
            List<int> sequenceIndex = null;
            if (itemSequenceIndexes != null && !string.IsNullOrEmpty(categoryToGet))
            {
                // An existing entry is returned as is; with createIfNeeded false a missing
                // category yields null rather than an empty list.
                if (!itemSequenceIndexes.TryGetValue(categoryToGet, out sequenceIndex) &&
                    createIfNeeded)
                {
                    sequenceIndex = new List<int>();
                    itemSequenceIndexes.Add(categoryToGet, sequenceIndex);
                }
            }

            return sequenceIndex;
        } 

        /// <summary>
        /// GetItemIndexes for the specified inclusive list of categories
        /// </summary>
        /// <param name="itemSequenceIndexes">IndexSequences</param>
        /// <param name="relevantCategories">Categories to get</param>
        /// <param name="createIfNeeded">Create category entry if absent</param>
        /// <returns>Category indexes dictionary for the specified categories</returns>
        protected static Dictionary<string, List<int>> GetItemIndexes(SortedList<string, List<int>> itemSequenceIndexes, HashSet<string> relevantCategories, bool createIfNeeded)
        {
            Dictionary<string, List<int>> indexes = new Dictionary<string, List<int>>();
            if (itemSequenceIndexes != null && relevantCategories != null && relevantCategories.Count > 0)
            {
                foreach (var relevantCategory in relevantCategories)
                {
                    List<int> sequenceIndex;
                    // Categories that are absent and not created are left out of the result, so
                    // callers cannot assume every requested key is present.
                    if (!itemSequenceIndexes.TryGetValue(relevantCategory, out sequenceIndex) &&
                        createIfNeeded)
                    {
                        sequenceIndex = new List<int>();
                        itemSequenceIndexes.Add(relevantCategory, sequenceIndex);                        
                    }

                    if (sequenceIndex != null)
                    {
                        indexes[relevantCategory] = sequenceIndex;
                    }
                }
            }

            return indexes;
        }

        /// <summary>
        /// Generate item indexes for the tokens
        /// </summary>
        private void GenerateItemIndexes(List<ISequentialToken> tokens)
        {
            ITokenComparerPlus previousComparer = null;
            ISequentialToken previousToken = null;

            int index = 0;
            // Comparers and tokens are walked in step: the n-th non-null comparer is paired with
            // token n, and null comparers do not advance the token index.
            foreach (ITokenComparerPlus comparer in ItemCategoryIndexes.Comparers)
            {
                if (comparer != null)
                {
                    // More comparers than tokens simply stops indexing; the remaining comparers
                    // contribute nothing.
                    if (index >= tokens.Count)
                    {
                        return;
                    }

                    ISequentialToken token = tokens[index];
                    if (token != null)
                    {
                        // Find category to use: begin with category from category comparer
                        string categoryToUse = ItemIndexes<ITokenComparerPlus>.GetCategoryFromComparer(comparer, AddressRelevantCategories);

                        // A punctuation token with no category of its own inherits the category of
                        // the preceding categorised token, so "Main St, Springfield" keeps the
                        // comma inside the street item.
                        if (string.IsNullOrEmpty(categoryToUse) &&
                            StringHelper.IsPunctuation(token.Text) &&
                            previousToken != null)
                        {
                            // Try previous token (from which this one has been separated via punctuation) if no category
                            if (previousToken.CategoriesCount > 0)
                            {
                                // The previous token's own categories are preferred; the previous
                                // comparer's categories are the fallback when the token has none
                                // relevant.
                                categoryToUse = previousToken.Categories.Intersect(AddressRelevantCategories).FirstOrDefault();
                                if (categoryToUse == null)
                                {
                                    categoryToUse = previousComparer.Categories.Intersect(AddressRelevantCategories).FirstOrDefault();
                                }

                                // The punctuation comparer takes on the previous comparer's
                                // optional flag so it does not change whether its item is
                                // required.
                                comparer.Optional = previousComparer.Optional;
                            }
                        }

                        // Only categorised tokens update the previous state, so a run of
                        // uncategorised tokens still links back to the last categorised one.
                        if (!string.IsNullOrEmpty(categoryToUse))
                        {
                            GetItemIndexes(IndexSequences, categoryToUse, true).Add(index);
                            // Maintain our state 
                            previousComparer = comparer;
                            previousToken = token;
                        }
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Retrieve item token sequences
        /// </summary>
        private bool GenerateTokenSequences(List<ISequentialToken> tokens)
        {
            bool validItemCounts = false;

            if (tokens != null)
            {
                if (IndexSequences != null)
                {
                    // SortedList keys are ordered, so categories are processed alphabetically, not
                    // in document order.
                    for (int i = 0; i < IndexSequences.Count; i++)
                    {
                        // EG: ValueCategory.AddressUnitNoValue
                        string item = IndexSequences.Keys[i];

                        // EG: List of indexes into tokens, e.g. {0}, {3, 4}, {6}, {9, 10}, {12}, {15}
                        List<int> sequenceIndexes = IndexSequences.Values[i];
                        if (sequenceIndexes.Count > 0)
                        {
                            // EG: AddressItems.ItemCategory = ValueCategory.AddressUnitNoValue with count = 1 token
                            List<AddressItem> sequences = GetItems(item, true);
                            List<List<int>> addressSequencesOfIndexes = new List<List<int>>();
                            
                            // Sequence numbers are 1-based; e.g. indexes {0, 3, 4, 6} split into
                            // {0}, {3, 4}, {6} when the tokens between are not allowed
                            // punctuation.
                            int currentSequenceIndex = 1;
                            int previousToken = sequenceIndexes[0];

                            foreach (int currentTokenIndex in sequenceIndexes)
                            {
                                // Special case: If only tokens in between are allowed punctuation, then assume adjacency
                                if (previousToken + 1 < currentTokenIndex)
                                {
                                    if (PunctuationAllowed == null || Enumerable.Range(previousToken + 1, currentTokenIndex - previousToken - 1).Any(t => !PunctuationAllowed.Contains(tokens[t].Text))) // same sequence
                                    {
                                        currentSequenceIndex++;    // next sequence
                                    }
                                }

                                List<int> currentSequenceIndexes;

                                // Pads the list up to the current sequence number so the 1-based
                                // index below always exists.
                                for (int k = addressSequencesOfIndexes.Count; k < currentSequenceIndex; k++)
                                {
                                    addressSequencesOfIndexes.Insert(k, new List<int>());
                                }

                                currentSequenceIndexes = addressSequencesOfIndexes[currentSequenceIndex - 1];

                                if (currentTokenIndex >= 0 &&
                                    currentTokenIndex < tokens.Count) // punctuation not believed to be a concern here @ in adjacent sequence
                                {
                                    currentSequenceIndexes.Add(currentTokenIndex); // token indexes   
                                }                         
                                // Maintain state
                                previousToken = currentTokenIndex;
                            }

                            foreach (List<int> addressSequenceOfIndexes in addressSequencesOfIndexes)
                            {
                                AddressItem addressItem = new AddressItem(this, item);

                                // No space or comma between POBOX Box No and P O BOX with gap in middle as B already validated
                                if (addressSequenceOfIndexes != null &&
                                    addressSequenceOfIndexes.Count > 0)
                                {
                                    var first = addressSequenceOfIndexes.First();
                                    var last = addressSequenceOfIndexes.Last();
                                    // Every token from first to last index is taken, including
                                    // uncategorised ones in between, unless it is disallowed
                                    // punctuation without the item's category.
                                    for (int j = first; j <= last; j++)
                                    {
                                        if (tokens[j] != null)
                                        {
                                            if (tokens[j].HasCategory(item) ||
                                                !IsInvalidPunctuation(tokens[j], PunctuationAllowed))
                                            {
                                                addressItem.Add(tokens[j], j);
                                            }
                                        }
                                    }
                                }

                                // Avoid duplication of partial Address (AB CD EF being crossover duplicated as AB CD and CD EF)
                                if (!HasAddressItem(sequences, addressItem))
                                {
                                    sequences.Add(addressItem);
                                }
                            }
                        }
                    }

                    // Paranoia: Only return results when all sequence item values counts match required address counts
                    // This prevents false positives
                    validItemCounts = HasCorrectItemSequenceCounts();
                }
            }

            return validItemCounts;
        }

        /// <summary>
        /// Retrieves a <code>List> of <code>ITokenSequence<ISequentialToken></code> for a specific item type.
        /// </code>
        /// <param name="itemType">Item type that the <code>List> of <code>ITokenSequence<ISequentialToken></code> represents.</code></param>
        /// <returns>List if the item type exists otherwise null</returns>
        public List<AddressItem> GetItems(string itemType, bool createIfNecessary = false)
        {
            // Returns null for a null or empty type even when creation is requested.
            List<AddressItem> items = null;
            if (!string.IsNullOrEmpty(itemType))
            {
                if (!Items.TryGetValue(itemType, out items)
                && createIfNecessary)
                {
                    items = new List<AddressItem>();
                    Items.Add(itemType, items);
                }
            }

            return items;
        }

        /// <summary>
        /// Results from several types are concatenated into a new list; changing it does not change
        /// Items.
        /// </summary>
        public List<AddressItem> GetItems(HashSet<string> itemTypes, bool createIfNecessary = false)
        {
            List<AddressItem> items = new List<AddressItem>();
            if (itemTypes != null && itemTypes.Count > 0)
            {
                foreach (string itemType in itemTypes)
                {
                    List<AddressItem> itemsToAdd;
                    if (!Items.TryGetValue(itemType, out itemsToAdd)
                    && createIfNecessary)
                    {
                        itemsToAdd = new List<AddressItem>();
                        Items.Add(itemType, itemsToAdd);
                    }

                    if (itemsToAdd != null)
                    {
                        items.AddRange(itemsToAdd);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Removes tokens from the specified tokens, but
        /// only if they are at the end of the list so that indexes can be used 
        /// - and so that the call does not have to search the whole list.
        /// </summary>
        public static bool RemoveItemFromList(List<ISequentialToken> tokens, AddressItem itemToRemove)
        {
            bool removed = false;

            if (tokens != null)
            {
                if (itemToRemove != null &&
                    itemToRemove.TokenIndexes != null &&
                    itemToRemove.TokenIndexes.Count > 0)
                {
                    // Removes from the highest stored index downward so earlier removals do not
                    // shift the later indexes; this assumes TokenIndexes is ascending.
                    for (int k = (itemToRemove.TokenIndexes.Count - 1); k >= 0; k--)
                    {
                        int index = itemToRemove.TokenIndexes[k];
                        if (index >= 0 && index < tokens.Count)
                        {
                            tokens.RemoveAt(itemToRemove.TokenIndexes[k]);
                            removed = true;
                        }
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Takes all category tokens and collects for each category 
        /// sequences of tokens in AddressItems
        /// </summary>
        public bool ProcessTokens(List<ISequentialToken> tokens)
        {
            bool validItemCounts = false;

            if (tokens != null)
            {
                #region Token indexes
                // Identify on the zero based indexes of tokens which belong to particular item
                GenerateItemIndexes(tokens);

                // Retrieve individual words from index sequence and form item tokens into item sequences
                validItemCounts = GenerateTokenSequences(tokens);
                #endregion
            }

            return validItemCounts;
        }

        public void AddItemValidationResult(AddressValidationResult addressValidationResult)
        {
            if (addressValidationResult != null)
            {
                AddressValidationResult.Results result = addressValidationResult.Result;
                if (result == AddressValidationResult.Results.Valid)
                {
                    List<AddressValidationResult> validResult;
                    // A valid result is kept only when its item type already has a key in
                    // ValidResults; other valid results are dropped.
                    if (addressValidationResult.ItemToValidate != null &&
                        ValidResults.TryGetValue(addressValidationResult.ItemToValidate.Item, out validResult))
                    {
                        validResult.Add(addressValidationResult);
                    }
                }
                else
                {
                    List<AddressValidationResult> foundInvalidItem;
                    // Invalid results are grouped by result kind, creating the group on first use.
                    if (!InvalidResults.TryGetValue(addressValidationResult.Result, out foundInvalidItem))
                    {
                        foundInvalidItem = new List<AddressValidationResult>();
                        InvalidResults.Add(addressValidationResult.Result, foundInvalidItem);
                    }

                    foundInvalidItem.Add(addressValidationResult);
                }
            }
        }

        public void AddItemValidationResults(List<AddressValidationResult> itemValidationResults)
        {
            if (itemValidationResults != null)
            {
                foreach (AddressValidationResult newItem in itemValidationResults)
                {
                    AddItemValidationResult(newItem);
                }
            }
        }

        /// <summary>
        /// How many results (post code or post code/city/state) aren't valid
        /// </summary>
        public int GetItemErrorsCount()
        {
            int errorCount = 0;

            // When ValidResults is empty, zero errors are reported whatever InvalidResults holds.
            if (ValidResults.Count > 0)
            {
                foreach (List<AddressValidationResult> addressError in InvalidResults.Values)
                {
                    if (addressError != null && addressError.Count > 0)
                    {
                        errorCount += addressError.Count;
                    }
                }
            }

            return errorCount;
        }

        public int GetItemErrorsCount(AddressValidationResult.Results itemResult)
        {
            int errorCount = 0;

            List<AddressValidationResult> addressError;
            if (ValidResults.Count > 0 &&
                InvalidResults.TryGetValue(itemResult, out addressError) &&
                addressError != null && addressError.Count > 0)
            {
                errorCount += addressError.Count;
            }

            return errorCount;
        }

        public List<AddressValidationResult> GetInvalidItemResults(AddressValidationResult.Results itemResult)
        {
            List<AddressValidationResult> result;
            InvalidResults.TryGetValue(itemResult, out result);

            return result;
        }

        public bool IsValid()
        {
            // Only non-optional item types with a known requirement can fail; types absent from
            // ItemCount are ignored.
            foreach (var validResult in ValidResults)
            {
                ItemRequirements itemCount;
                if (ItemCategoryIndexes.ItemCount.TryGetValue(validResult.Key, out itemCount) && !itemCount.Optional)
                {
                    if (validResult.Value.Count == 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool IsPunctuation(ISequentialToken token)
        {
            if (token != null)
            {
                // A single non-letter, non-digit character counts as punctuation, which includes a
                // single space; multi-character tokens never do.
                if (token.Text.Length == 1 && !char.IsLetterOrDigit(token.Text[0]))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsInvalidPunctuation(ISequentialToken token, HashSet<string> punctuationAllowed = null)
        {
            if (IsPunctuation(token))
            {
                // With no allowed set, every punctuation token is treated as invalid.
                if (punctuationAllowed == null || !punctuationAllowed.Contains(token.Text))
                {
                    return true;
                }
            }

            return false;
        }

        protected List<int> GetItemIndexes(string itemType)
        {
            List<int> indexes = null;
            if (!string.IsNullOrEmpty(itemType))
            {
                IndexSequences.TryGetValue(itemType, out indexes);
            }

            return indexes;
        }

        private bool HasCorrectItemSequenceCounts()
        {
            bool countsMatch = false;

            if (Items != null && Items.Count > 0)
            {
                countsMatch = true;

                foreach (var item in Items)
                {
                    ItemRequirements requiredItem;
                    // Optional items and item types without a requirement never fail the count; a
                    // required type must have exactly the required number of sequences.
                    if (ItemCategoryIndexes.ItemCount.TryGetValue(item.Key, out requiredItem) &&
                        item.Value.Count != requiredItem.Sequences && !requiredItem.Optional)
                    {
                        countsMatch = false;
                        break;
                    }
                }
            }

            return countsMatch;
        }

        private bool HasAddressItem(List<AddressItem> addressItems, AddressItem addressItem)
        {
            bool hasAddressItem = false;
            foreach (AddressItem itemToMatch in addressItems)
            {
                if (itemToMatch != null)
                {
                    if (itemToMatch.HasSameSequence(addressItem))
                    {
                        hasAddressItem = true;
                        break;
                    }
                }
            }

            return hasAddressItem;
        }

        public string GetComparerAsString(HashSet<string> relevantCategories)
        {
            return TokenComparer.GetComparersAsString(ItemCategoryIndexes.Comparers, true, relevantCategories, "Irrelevant");
        }

        public bool IsItemIndexOptional(int itemIndex)
        {
            // With no category indexes every index is treated as optional.
            return ItemCategoryIndexes == null || ItemCategoryIndexes.IsItemIndexOptional(itemIndex);
        }

        public bool IsItemIndexOptional(List<int> itemIndexes)
        {
            // An empty or null list counts as optional; the first non-optional index makes the
            // whole list required.
            bool optional = true;
            if (itemIndexes != null && ItemCategoryIndexes != null)
            {
                foreach (int itemIndex in itemIndexes)
                {
                    optional = ItemCategoryIndexes.IsItemIndexOptional(itemIndex);
                    if (!optional)
                    {
                        break;
                    }
                }
            }

            return optional;
        }

        public PostalCode GetPostalCodeForToken(ISequentialToken postalCodeToken)
        {
            PostalCode postalCode = null;

            // Categories are added to the token only after a postal code has been parsed from it.
            if ((postalCodeToken != null && IsPotentialPostalCode(postalCodeToken)))            
            {
                postalCode = GetPostalCodeFromToken(postalCodeToken);

                if (postalCode != null)
                {
                    AddPostalCodeCategoriesIfNeeded(postalCodeToken);
                }
            }

            return postalCode;
        }

        protected abstract bool IsPotentialPostalCode(ISequentialToken token);
        protected abstract PostalCode GetPostalCodeFromToken(ISequentialToken postalCodeToken);
        protected abstract void AddPostalCodeCategoriesIfNeeded(ISequentialToken postalCodeToken);

        public bool IsPostCode(AddressItem postCodeItem, HashSet<string> postCodeCategories)
        {
            // True when any token of the item carries any of the given post code categories.
            return postCodeItem != null && Shared.HasAny(postCodeItem.Tokens, postCodeCategories);
        }
    }
}
