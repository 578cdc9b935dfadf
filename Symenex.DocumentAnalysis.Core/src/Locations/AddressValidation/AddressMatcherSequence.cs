using System;
using System.Linq;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    /// <summary>
    /// Rebuilds the comparer list of each matched sequence so it lines up with the token list,
    /// putting punctuation back, then returns the comparer lists for validation.
    /// </summary>
    public static class AddressMatcherSequence
    {
        /// <summary>
        /// Walks backwards from the comparer at index and returns the first comparer's relevant
        /// categories only when they reduce to exactly one; returns null when no comparers exist or
        /// none gives a single category.
        /// </summary>
        private static HashSet<string> GetUniqueCategoryFromComparers(MatchedSequence matchedSequence, int index, HashSet<string> addressRelevantCategories)
        {
            HashSet<string> toReturn = null;
            if (matchedSequence?.Comparers != null && matchedSequence.Comparers.Count > 0)
            {
                // Check the error sequence (comparer sequence) and get the appropriate type for this token to be added to the 
                // Token Sequence (Matched Sequence). This is needed when matching correct tokens with invalid sequences
                toReturn = new HashSet<string>();
                int startIndex = index;

                // The token index can run past the comparer list, so the search starts from the
                // last comparer instead.
                if (startIndex >= matchedSequence.Comparers.Count)
                {
                    startIndex = matchedSequence.Comparers.Count - 1;
                }
                for (int startIndexFrom = startIndex; startIndexFrom >= 0; startIndexFrom--)
                {
                    ITokenComparerPlus comparer = matchedSequence.Comparers[startIndexFrom];
                    if (comparer?.Categories != null)
                    {
                        toReturn.UnionWith(comparer.Categories.Intersect(addressRelevantCategories));
                        if (toReturn.Count == 1)
                        {
                            break;
                        }
                        // A comparer with zero or several relevant categories is ambiguous, so it
                        // is discarded and the walk moves to the previous comparer.
                        toReturn.Clear();
                    }
                }
                if (toReturn.Count != 1)
                {
                    toReturn = null;
                }
            }
            return toReturn;
        }

        /// <summary>
        /// A punctuation token counts as covered by the comparer when that comparer ignores
        /// punctuation but lists this text as an exception, or when the comparison did not return
        /// NoMatch.
        /// </summary>
        private static bool PunctuationTokenHasComparer(CompareResult comparerResult, ITokenComparerPlus matchedComparer, IToken token, SearchContext searchContextFromPriorSearch)
        {
            bool toReturn = false;
            if (matchedComparer != null)
            {
                TokenSelectionCriteria selectionCriteria = matchedComparer.GetTokenSelectionCriteria(searchContextFromPriorSearch);
                if (selectionCriteria != null && selectionCriteria.PunctuationIgnored && selectionCriteria.PunctuationIgnoredExeptionsContains(token.Text))
                {
                    toReturn = true;
                }
                else if (comparerResult != CompareResult.NoMatch)
                {
                    toReturn = true;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Returns the token's address-relevant categories; when there are several, the nearest
        /// comparer with a single category decides. Returns an empty set when the token has no
        /// relevant category, never null.
        /// </summary>
        private static HashSet<string> GetUniqueRelevantCategories(MatchedSequence matchedSequence, int comparerIndex, ISequentialToken token, HashSet<string> addressRelevantCategories)
        {
            HashSet<string> toReturn = new HashSet<string>();

            if (token.HasCategory(addressRelevantCategories) && token.CategoriesCount > 0)
            {
                toReturn.UnionWith(token.Categories.Intersect(addressRelevantCategories));

                if (toReturn.Count > 1)
                {
                    HashSet<string> categories = AddressMatcherSequence.GetUniqueCategoryFromComparers(matchedSequence, comparerIndex, addressRelevantCategories);

                    if (categories != null)
                    {
                        toReturn.Clear();
                        // The comparer result replaces the set, so the ambiguous categories are
                        // kept only when no comparer resolves them.
                        toReturn = categories;
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Returns true only for a punctuation token that has a comparer at the same index which
        /// covers it; a non-punctuation token or an index outside the comparer list gives false.
        /// </summary>
        private static bool SynchronizeComparisonSearchContext(SearchContext searchContext, MatchedSequence matchedSequence, ISequentialTokenPlus token, int index, SearchContext searchContextFromMatch)
        {
            if (index >= 0 && index < matchedSequence.Comparers.Count)
            {
                ITokenComparerPlus matchedComparer = matchedSequence.Comparers[index];

                if (matchedComparer != null)
                {
                    // The comparison runs on the shared search context before the punctuation
                    // check, so it updates that context for every token that has a comparer.
                    CompareResult comparerResult = matchedComparer.EqualsPlus(searchContext, token);
                    if (Address.IsPunctuation(token))
                    {
                        return PunctuationTokenHasComparer(comparerResult, matchedComparer, token, searchContextFromMatch);
                    }
                }
            }
            return false;
        }
        private static void RestorePunctuationForComparers(SearchContext searchContextFromMatch, List<MatchedSequence> matchedSequences, List<ISequentialToken> tokens, HashSet<string> punctuationAllowed, string addressPunctuation, HashSet<string> addressRelevantCategories)
        {
            // Restore punctuation to comparers
            if (matchedSequences != null && matchedSequences.Count > 0 && tokens != null && !string.IsNullOrEmpty(addressPunctuation))
            {
                foreach (MatchedSequence matchedSequence in matchedSequences)
                {
                    // The matchedSequence.Comparers can be around four items/comparers before the restoration, see example:
                    // 1. [D Originale] [U 3 G. 2] [P ,] [D Italia]
                    // 2. [D Comun di Fonte del Garda] [P ,] [U 25014] [P ,] [D Comune di Sirmione] [G 030089] [L (] [P ,] [D Desenzano] [P ,] [P ,] [L NY] [P ,] [L )] [P ,] [L .] [P ,] [P ,] [P ,] [P ,] [F S.P.A] [P ,] [M 12345678901]
                    if (matchedSequence?.Comparers != null && matchedSequence.Comparers.Count != tokens.Count)
                    {
                        // One fresh context per sequence, shared across all its tokens, so
                        // comparisons carry state from token to token.
                        SearchContext searchContext = new SearchContext();

                        // Comparers are inserted or appended while looping, so index i is compared
                        // against a list that grows as the loop runs.
                        for (int i = 0; i < tokens.Count; i++)
                        {
                            ISequentialTokenPlus token = tokens[i] as ISequentialTokenPlus;

                            if (token != null)
                            {
                                bool validCompare = SynchronizeComparisonSearchContext(searchContext, matchedSequence, token, i, searchContextFromMatch);

                                if (Address.IsPunctuation(token))
                                {
                                    // When this punctuation is not part of the sequence(does not have an equal comparer)
                                    // I really don't need to know which category it belongs to as I can rely on the thg context to determine this

                                    HashSet<string> relevantCategories = GetUniqueRelevantCategories(matchedSequence, i, token, addressRelevantCategories);

                                    // Every punctuation category set also gets the address
                                    // punctuation category.
                                    relevantCategories?.Add(addressPunctuation);

                                    // Check allowable addition
                                    if (Address.IsInvalidPunctuation(token, punctuationAllowed))
                                    {
                                        // Disallowed punctuation that no comparer covers is
                                        // inserted at i (or appended when i is past the end), in
                                        // both comparers and tokens, so later indexes stay aligned;
                                        // when it is covered, nothing is inserted.
                                        if (!validCompare)
                                        {
                                            // Invalid punctuation
                                            if (i <= matchedSequence.Comparers.Count)
                                            {
                                                matchedSequence.Comparers.Insert(i, new TokenComparerPlus(relevantCategories, false));
                                            }
                                            else
                                            {
                                                matchedSequence.Comparers.Add(new TokenComparerPlus(relevantCategories, false));
                                            }
                                            if (i <= matchedSequence.Tokens.Count)
                                            {
                                                matchedSequence.Tokens.Insert(i, token);
                                            }
                                            else
                                            {
                                                matchedSequence.Tokens.Add(token);
                                            }
                                        }
                                        // Else delete the token as it has no content or value
                                    }
                                    else
                                    {
                                        // Needed this condition: for example:
                                        // [P ,] [P ,] [P ,] [P ,] [F S.P.A] [P ,] [M 12345678901]
                                        // [P ,] [P ,] [P ,] is punctuation with no valid counterpart
                                        if (i < matchedSequence.Comparers.Count)
                                        {
                                            matchedSequence.Comparers[i].AddCategories(relevantCategories);
                                        }
                                        else
                                        {
                                            matchedSequence.Comparers.Add(new TokenComparerPlus(relevantCategories, false));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the comparer lists of the non-null sequences; with returnUnique, sequences whose
        /// comparers render to the same string over the relevant categories are kept once, the
        /// first one winning.
        /// </summary>
        private static List<List<ITokenComparerPlus>> GetRelevantComparers(List<MatchedSequence> matchedSequences, HashSet<string> addressRelevantCategories, bool returnUnique = true)
        {
            // Filter unique or duplicate category relation for categories for ALL categories 
            // The address categories can be duplicates just for validation as all address structures(sequence) will be checked
            List<List<ITokenComparerPlus>> toReturn = new List<List<ITokenComparerPlus>>();
            HashSet<string> uniqueSequences = null;

            if (returnUnique)
            {
                uniqueSequences = new HashSet<string>();
            }
            if (matchedSequences != null && matchedSequences.Count > 0)
            {
                foreach (MatchedSequence matchedSequence in matchedSequences)
                {
                    if (matchedSequence != null)
                    {
                        bool validSequence = true;
                        if (returnUnique)
                        {
                            string stringComparerSequence = TokenComparer.GetComparersAsString(matchedSequence.Comparers, true, addressRelevantCategories, "Irrelevant");

                            if (uniqueSequences.Contains(stringComparerSequence))
                            {
                                validSequence = false;
                            }
                            else
                            {
                                uniqueSequences.Add(stringComparerSequence);
                            }
                        }
                        if (validSequence)
                        {
                            toReturn.Add(matchedSequence.Comparers);
                        }
                    }
                }
            }
            return toReturn;
        }
        public static List<List<ITokenComparerPlus>> GetCategoryComparers(SearchContext searchContext, List<MatchedSequence> matchedSequences, List<ISequentialToken> tokens, HashSet<string> punctuationAllowed, string addressPunctuation, HashSet<string> addressRelevantCategories, bool returnUnique = true)
        {
            // Punctuation has to be restored before the uniqueness test, because the test reads
            // the rebuilt comparers.
            RestorePunctuationForComparers(searchContext, matchedSequences, tokens, punctuationAllowed, addressPunctuation, addressRelevantCategories);

            return GetRelevantComparers(matchedSequences, addressRelevantCategories, returnUnique);
        }
    }
}
