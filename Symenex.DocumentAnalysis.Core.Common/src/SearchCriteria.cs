/*
 * Holds the rules a search applies between tokens: a map of required categories and a
 * TokenSelectionCriteria for stepping to the next token. MatcherTreeNode.FindMatch uses
 * HasRequiredCategories and MeetsLineRequirements to accept or reject a compared token, and uses
 * SelectNextToken to advance. SelectNextToken skips punctuation or ignored-category tokens and can
 * refuse to cross a line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class SearchCriteria
    {
        public readonly TokenSelectionCriteria TokenSelectionCriteria;

        /// <summary>
        /// Each key is a category. When both the comparer and the token have that category, the
        /// token is tested with HasCategory against the key's value list.
        /// </summary>
        public Dictionary<string, List<string>> CategoriesRequired { get; private set; }

        public SearchCriteria() : this(null, false, null, false)
        { }

        /// <summary>
        /// searchCriteria must not be null. The category map and both hash sets are passed on as
        /// the same references, not copied.
        /// </summary>
        public SearchCriteria(SearchCriteria searchCriteria) :
            this(searchCriteria.CategoriesRequired, searchCriteria.TokenSelectionCriteria.SingleLineRestriction, searchCriteria.TokenSelectionCriteria.CategoriesIgnored, searchCriteria.TokenSelectionCriteria.PunctuationIgnored, searchCriteria.TokenSelectionCriteria.PunctuationIgnoredExceptions)
        { }

        public SearchCriteria(Dictionary<string, List<string>> categoriesRequired, bool singleLineRestriction, HashSet<string> categoriesIgnored = null, bool punctuationIgnored = false, HashSet<string> punctuationIgnoredExceptions = null)
        {
            TokenSelectionCriteria = new TokenSelectionCriteria(categoriesIgnored, singleLineRestriction, punctuationIgnored, punctuationIgnoredExceptions);
            CategoriesRequired = categoriesRequired;
        }

        /// <summary>
        /// Determines whether [has required categories] [the specified matcher tree node].
        /// </summary>
        /// <param name="matcherTreeNode">The matcher tree node.</param>
        /// <param name="token">The token.</param>
        public bool HasRequiredCategories(MatcherTreeNode matcherTreeNode, ISequentialTokenPlus token)
        {
            // Returns false for a null token or node. Returns true when there are no required
            // categories or the comparer has no categories. Example: with {"Date": ["Month"]}, a
            // comparer listing "Date" and a token having "Date", the result is
            // token.HasCategory(["Month"]). The first key that fails ends the loop with false.
            if (token == null || matcherTreeNode == null)
            {
                return false;
            }
            var hasRequiredCategories = true;

            if (CategoriesRequired != null && CategoriesRequired.Count > 0 && matcherTreeNode.Comparer != null && matcherTreeNode.Comparer.Categories != null && matcherTreeNode.Comparer.Categories.Count > 0)
            {
                foreach (var categoryRequired in CategoriesRequired.Keys)
                {
                    if (string.IsNullOrEmpty(categoryRequired) == false &&
                        matcherTreeNode.Comparer.Categories.Contains(categoryRequired) &&
                        token.HasCategory(categoryRequired))
                    { 
                        hasRequiredCategories = token.HasCategory(CategoriesRequired[categoryRequired]);
                        if (hasRequiredCategories == false)
                        {
                            break;
                        }
                    }
                }
            }
            
            return hasRequiredCategories;
        }

        /// <summary>
        /// The first token of a match has a count of zero and always passes. Later tokens are
        /// checked against the single-line rule.
        /// </summary>
        public bool MeetsLineRequirements(ISequentialToken token, int numberOfMatches)
        {
            bool result;
            if (numberOfMatches <= 0)
            {
                result = true;
            }
            else
            {
                result = MeetsLineRequirements(TokenSelectionCriteria.SingleLineRestriction, token);
            }

            return result;
        }

        /// <summary>
        /// A null token fails. The token is compared with its linked Previous token, not with the
        /// last matched token, so skipped tokens also count toward staying on one line.
        /// </summary>
        private static bool MeetsLineRequirements(bool singleLineOnly, ISequentialToken tokenNext)
        {
            bool result;
            if (tokenNext == null)
            {
                result = false;
            }
            else if (singleLineOnly == false || tokenNext.Previous == null)
            {
                result = true;
            }
            else
            {
                result = tokenNext.LineNumber == tokenNext.Previous.LineNumber;
            }

            return result;
        }

        public ISequentialTokenPlus SelectNextToken(ISequentialTokenPlus token)
        {
            var sequentialToken = SelectNextToken(token, TokenSelectionCriteria);

            return sequentialToken;
        }

        public static ISequentialTokenPlus SelectNextToken(ISequentialTokenPlus token, TokenSelectionCriteria tokenSelectionCriteria)
        {
            var sequentialToken = SelectNextToken(token, tokenSelectionCriteria.SingleLineRestriction, tokenSelectionCriteria.PunctuationIgnored, tokenSelectionCriteria.PunctuationIgnoredExceptions, tokenSelectionCriteria.CategoriesIgnored);

            return sequentialToken;
        }

        /// <summary>
        /// Example: for the tokens "Smith", ",", "John" with ignorePunctuation set and no
        /// exceptions, "," is skipped and "John" is returned. Without ignorePunctuation, the loop
        /// stops at "," and returns it. When the walk runs off the end of the chain, null is
        /// returned.
        /// </summary>
        public static ISequentialTokenPlus SelectNextToken(ISequentialTokenPlus token, bool singleLineOnly, bool ignorePunctuation,
                HashSet<string> punctuationIgnoredExceptions = null, HashSet<string> categoriesIgnored = null)
        {
            var next = token.Next;
            // With a non-empty ignored-category set the loop also looks at word tokens: it skips
            // those in an ignored category and stops at any other.
            while ((next != null && next.Text.Length == 1 && char.IsLetterOrDigit(next.Text[0]) == false) ||
                (categoriesIgnored != null && categoriesIgnored.Count > 0))
            {
                // Every candidate, including each skipped one, must meet the line rule. Otherwise
                // the walk gives up and returns null.
                if (MeetsLineRequirements(singleLineOnly, next) == false)
                {
                    return null;
                }
                if (categoriesIgnored != null && next.HasCategory(categoriesIgnored))
                {
                    next = next.Next;
                }
                else if (punctuationIgnoredExceptions != null && punctuationIgnoredExceptions.Contains(next.Text))
                {
                    if (ignorePunctuation)
                    {
                        break;
                    }
                    next = next.Next;
                }
                else if (ignorePunctuation && next.Text.Length == 1 && char.IsLetterOrDigit(next.Text[0]) == false)
                {
                    next = next.Next;
                }
                else
                {
                    break;
                }
            }
            if (MeetsLineRequirements(singleLineOnly, next) == false)
            {
                return null;
            }

            // The cast returns null if the token found is not an ISequentialTokenPlus.
            return next as ISequentialTokenPlus;
        }
    }
}
