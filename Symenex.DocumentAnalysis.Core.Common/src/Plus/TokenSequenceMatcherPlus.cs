/*
 * Extends the base sequence matcher with pattern text, confidence, enforced categories and font
 * flags, and adds static helpers that pick candidate tokens. Matches walks the comparers in order
 * against consecutive tokens from a start token, advancing only on a match and skipping listed
 * texts. The static helpers gather tokens from dictionaries keyed by text or by category, and mark
 * trigger matches through a text tree under a shared counter. PurgeDuplicatesSortByPosition then
 * dedupes and orders what was gathered. Other helpers clone matchers and report which categories
 * the comparers cover.
 */
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    public class TokenSequenceMatcherPlus : TokenSequenceMatcher
    {
        public string Pattern { get; set; }
        public int Confidence { get; set; }
        public HashSet<string> EnforcedCategories { get; set; }
        public EFontStyle FontStyle;
        public EFontUnderlineStyle FontUnderlineStyle;

        /// <summary>
        /// Returns the tokens taken by the matching comparers, or an empty list when the sequence
        /// fails. A failing optional comparer leaves the token in place for the next one. Example:
        /// comparers A, optional B and C against tokens t1 and t2, where t1 fits A and t2 fits C,
        /// gives t1 t2. The tokens argument is only checked for null.
        /// </summary>
        public List<ISequentialToken> Matches(List<ISequentialToken> tokens, ISequentialToken token, HashSet<string> textToSkeepForNext = null, bool enforceLineChange = true)
        {
            if (textToSkeepForNext == null)
            {
                textToSkeepForNext = new HashSet<string>();
            }
            var foundTokens = new List<ISequentialToken>();
            if (tokens != null && token != null && Comparers.Count > 0)
            {
                // The start line is captured so that, when enforceLineChange is set, a sequence
                // that crosses onto another line is rejected.
                var lineNumber = token.LineNumber;
                for (var comparerIndex = 0; comparerIndex < Comparers.Count; comparerIndex++)
                {
                    var comparer = Comparers[comparerIndex];
                    // Since && binds tighter than ||, the result is empty in three cases: the
                    // tokens ran out; the line changed under enforceLineChange; or enforced
                    // categories are set, the comparer has no texts, its first enumerated category
                    // is neither NamePrefix nor NameSuffix, and
                    // token.HasCategory(EnforcedCategories) is false.
                    if (token == null || EnforcedCategories != null &&
                        (comparer.Categories == null || !(comparer.Categories.Count > 0 &&
                                                          (comparer.Categories.ToArray()[0] == "NamePrefix" ||
                                                           comparer.Categories.ToArray()[0] == "NameSuffix"))) &&
                        (comparer.Texts == null || comparer.Texts.Count == 0) && !token.HasCategory(EnforcedCategories) ||
                        enforceLineChange && token.LineNumber != lineNumber)
                    {
                        foundTokens.Clear();
                        return foundTokens;
                    }
                    if (comparer.Equals(token))
                    {
                        foundTokens.Add(token);
                    }
                    else if (!comparer.Optional)
                    {
                        foundTokens.Clear();
                        break;
                    }
                    else if (comparer.Optional)
                    {
                        continue;
                    }
                    // After a match, move on to the next token, skipping any whose non-empty text
                    // is in textToSkeepForNext, so those texts can sit between matched tokens.
                    token = token.Next;
                    while (token != null && !string.IsNullOrEmpty(token.Text) && textToSkeepForNext.Contains(token.Text))
                    {
                        token = token.Next;
                    }
                }
            }
            return foundTokens;
        }


        /// <summary>
        /// Appends a non-null comparer and sets MergeThisMany to the new comparer count; null is
        /// ignored and returned as is.
        /// </summary>
        public ITokenComparerPlus AddComparerCategorized(ITokenComparerPlus comparer)
        {
            if (comparer != null)
            {
                Comparers.Add(comparer);
                MergeThisMany = Comparers.Count;
            }
            return comparer;
        }

        /// <summary>
        /// These Categorized overloads wrap the given categories or texts in a TokenComparerPlus
        /// and append it through AddComparerCategorized.
        /// </summary>
        public ITokenComparerPlus AddCategoryComparerCategorized(params string[] categories)
        {
            return AddComparerCategorized(new TokenComparerPlus(categories, false));
        }


        public ITokenComparerPlus AddCategoryComparerCategorized(HashSet<string> categories)
        {
            return AddComparerCategorized(new TokenComparerPlus(categories, false));
        }

        /// <summary>
        /// Passes true as the first constructor argument, unlike the category overloads.
        /// </summary>
        public ITokenComparerPlus AddTextComparerCategorized(params string[] categories)
        {
            return AddComparerCategorized(new TokenComparerPlus(true, categories, false));
        }

        public ITokenComparerPlus AddCategoryComparerCategorized(string category)
        {
            return AddComparerCategorized(new TokenComparerPlus(category, false));
        }

        public ITokenComparerPlus AddTextComparerCategorized(string category)
        {
            return AddComparerCategorized(new TokenComparerPlus(true, category, false, false, false));
        }

        /// <summary>
        /// For each text bucket, appends to tokens the entries for which HasCategory(categories)
        /// holds. The whole bucket is added to the returned trigger list when its text is a direct
        /// child of the trigger tree root.
        /// </summary>
        public static List<ISequentialTokenPlus> PopulateTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, TextTreeNode triggers, HashSet<string> categories, List<ISequentialTokenPlus> tokens)
        {
            var triggerTokens = new List<ISequentialTokenPlus>();
            foreach (var kvp in sortedTokensByText)
            {
                var category = kvp.Value;
                tokens.AddRange(PopulateTokens(category, categories));
                if (triggers.Children.ContainsKey(kvp.Key))
                {
                    triggerTokens.AddRange(category);
                }
            }
            return triggerTokens;
        }

        /// <summary>
        /// A trigger token whose text starts a branch of the tree, and for which
        /// HasCategory(addTokensWithoutTheseCategories) is false, is checked by MarkMatches from
        /// that branch; if it matches, it is added when it passes addTokensWithTheseCategoriesOnly.
        /// </summary>
        public static void MarkTriggersAndPopulateTokens(List<ISequentialTokenPlus> triggerTokens, TextTreeNode triggers, List<ISequentialTokenPlus> tokens, bool ignorePunctuation, ref int categoryId, HashSet<string> addTokensWithTheseCategoriesOnly = null, HashSet<string> addGroupSequenceForTheseCategories = null, HashSet<string> excludedPunctuationFromGroupSequence = null, HashSet<string> addTokensWithoutTheseCategories = null)
        {
            if (triggerTokens == null || triggers?.Children == null)
            {
                return;
            }
            foreach (var token in triggerTokens)
            {
                if (token != null && triggers.Children.TryGetValue(token.Text, out var childText))
                {
                    if (addTokensWithoutTheseCategories == null || !token.HasCategory(addTokensWithoutTheseCategories))
                    {
                        if (TextTreeNode.MarkMatches(childText, token, ignorePunctuation, ref categoryId, null, 0, true, addGroupSequenceForTheseCategories, excludedPunctuationFromGroupSequence))
                        {
                            if (addTokensWithTheseCategoriesOnly == null || token.HasCategory(addTokensWithTheseCategoriesOnly))
                            {
                                tokens.Add(token);
                            }
                        }
                        // The counter moves on after every attempt, matched or not, and is passed
                        // by ref so numbering continues across calls; if MarkMatches leaves it
                        // alone, starting at 5 with three eligible tokens ends at 8.
                        categoryId++;
                    }
                }
            }

        }

        public static List<ISequentialTokenPlus> PopulateTokens(List<ISequentialTokenPlus> tokens, HashSet<string> categories)
        {
            var result = new List<ISequentialTokenPlus>();
            // Null tokens, or null or empty categories, give a new empty list rather than null.
            if (tokens == null || categories == null || categories.Count == 0)
            {
                return result;
            }
            foreach (var token in tokens)
            {
                if (token != null && token.HasCategory(categories))
                {
                    result.Add(token);
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the bucket for primaryCategory, or does nothing if there is none. Each token that
        /// passes the secondary filter (all of them when that filter is null or empty) gets
        /// newCategories and is appended, even if it is already in the list.
        /// </summary>
        public static void SelectTokensWithExistingCategories(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, string primaryCategory, HashSet<string> secondaryCategories, HashSet<string> newCategories, List<ISequentialTokenPlus> tokens)
        {
            if (sortedTokensByCategory.TryGetValue(primaryCategory, out var category))
            {
                foreach (var token in category)
                {
                    if (secondaryCategories != null && secondaryCategories.Count > 0)
                    {
                        if (token.HasCategory(secondaryCategories))
                        {
                            token.AddCategories(newCategories);
                            tokens.Add(token);
                        }
                    }
                    else
                    {
                        token.AddCategories(newCategories);
                        tokens.Add(token);
                    }
                }
            }
        }
        public static void SelectUniqueTokensWithExistingCategories(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, string withCategory, HashSet<string> additionalCategories, HashSet<string> excludedCategories, HashSet<string> newCategories, SortedDictionary<int, ISequentialTokenPlus> tokens)
        {
            if (sortedTokensByCategory.TryGetValue(withCategory, out var category))
            {
                foreach (var token in category)
                {
                    if (additionalCategories == null || additionalCategories.Count == 0 || token.HasCategory(additionalCategories))
                    {
                        // New categories are added before the exclusion check, so a token is
                        // changed even when it is then left out, and any new category that is also
                        // excluded keeps the token out.
                        token.AddCategories(newCategories);
                        if (!token.HasCategory(excludedCategories))
                        {
                            // Keying by Id lets a repeated token overwrite its entry, and the
                            // sorted dictionary keeps the result in Id order.
                            tokens[token.Id] = token;
                        }
                    }
                }
            }
        }


        public static void PurgeDuplicatesSortByPosition(List<ISequentialTokenPlus> tokens, HashSet<string> exludedCategories)
        {
            var processed = new HashSet<long>();
            var newTokens = new List<ISequentialTokenPlus>();
            foreach (var token in tokens)
            {
                if (token.HasCategory(exludedCategories))
                {
                    continue;
                }

                // Puts DocumentId+1 above bit 26 and Id below it: DocumentId 2 and Id 10 give (3
                // << 26) | 10 = 201326602; keys stay distinct while Id is below 67108864.
                var id = ((long)(token.DocumentId + 1) << 26) | token.Id;
                // The first occurrence of each key is kept; tokens with an excluded category were
                // already skipped above.
                if (processed.Add(id))
                {
                    newTokens.Add(token);
                }
            }
            newTokens.Sort(Comparisons.GetCompareISequentialTokenPlusPosition());
            // The caller's list is rewritten in place rather than returned.
            tokens.Clear();
            tokens.AddRange(newTokens);
        }

        /// <summary>
        /// Joins the comparers with " | ", then appends font flags in braces, so bold and
        /// underlined give {BU}; nothing is appended when both font fields are None.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var tokenComparer in Comparers)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" | ");
                }
                var comparer = tokenComparer as ITokenComparerPlus;
                sb.Append(comparer ?? tokenComparer);
            }
            if (FontStyle != EFontStyle.None || FontUnderlineStyle != EFontUnderlineStyle.None)
            {
                sb.Append(" {");
                if ((FontStyle & EFontStyle.Bold) == EFontStyle.Bold)
                {
                    sb.Append("B");
                }
                if ((FontStyle & EFontStyle.Italic) == EFontStyle.Italic)
                {
                    sb.Append("I");
                }
                if ((FontStyle & EFontStyle.Regular) == EFontStyle.Regular)
                {
                    sb.Append("R");
                }
                if (FontUnderlineStyle != EFontUnderlineStyle.None)
                {
                    sb.Append("U");
                }
                sb.Append("}");
            }
            return sb.ToString();
        }

        public static IEnumerable<TokenSequenceMatcherPlus> GenerateCopySequenceMatchers(List<TokenSequenceMatcherPlus> tmpSequenceMatchers, ITokenComparerPlus tokenComparer = null)
        {
            var sequenceMatchers = new List<TokenSequenceMatcherPlus>();
            // With no source matchers, one matcher is returned, holding a clone of tokenComparer
            // or no comparers at all.
            if (tmpSequenceMatchers.Count == 0)
            {
                var matcher = new TokenSequenceMatcherPlus();
                if (tokenComparer != null)
                {
                    matcher.AddComparer(tokenComparer.Clone() as ITokenComparer);
                }
                sequenceMatchers.Add(matcher);
            }
            else
            {
                foreach (var seqMatch in tmpSequenceMatchers)
                {
                    // Each copy gets the Pattern and clones of every comparer, with tokenComparer
                    // cloned onto the end. Confidence, EnforcedCategories and the font fields keep
                    // their defaults. Comparers go through the base AddComparer, not
                    // AddComparerCategorized.
                    var matcher = new TokenSequenceMatcherPlus();
                    matcher.Pattern = seqMatch.Pattern;
                    for (var pos = 0; pos < seqMatch.Comparers.Count; pos++)
                    {
                        var comparer = seqMatch.Comparers[pos];
                        matcher.AddComparer(comparer.Clone() as ITokenComparer);
                    }
                    if (tokenComparer != null)
                    {
                        matcher.AddComparer(tokenComparer.Clone() as ITokenComparer);
                    }
                    sequenceMatchers.Add(matcher);
                }
            }
            return sequenceMatchers;
        }

        public HashSet<string> GetCategoriesMatchedByComparers(HashSet<string> categoriesToMatch)
        {
            // Returns null, not an empty set, when categoriesToMatch or Comparers is null or
            // empty; otherwise returns the union of each comparer's categories that appear in
            // categoriesToMatch, which may be empty.
            HashSet<string> foundCategories = null;
            if (categoriesToMatch != null && categoriesToMatch.Count > 0 && Comparers!= null && Comparers.Count > 0)
            {
                foundCategories = new HashSet<string>();
                foreach (var comparer in Comparers)
                {
                    if (comparer?.Categories != null)
                    {
                        foundCategories.UnionWith(comparer.Categories.Intersect(categoriesToMatch));
                    }
                }
            }
            return foundCategories;
        }
    }
}
