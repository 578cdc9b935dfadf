/*
 * Finds words the document writes both hyphenated and as separate or joined words, and reports
 * each such inconsistency as a token result. GetResults works in a fixed order. First, built-in
 * patterns (compound numbers, fractions, directions) and dictionary prefixes are checked and
 * gathered into PatternHyphenations. Only then is the document aggregator created with that set,
 * fed the document's own hyphenated groups, and each group checked. Every check goes through
 * CheckHyphenation, which searches the seed token index for joined forms and uses
 * TryGetHyphenComparisonCandidate, with a per-hyphenation cache, to walk the document from each
 * starting token.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    public class EditingMistakesHyphenation
    {
        MicroEngineDocument<SequentialTokenPlus> Document;
        /// <summary>
        /// This set is handed to PatternHyphenationAggregator and later to the document aggregator,
        /// so pattern and prefix forms must be gathered before the document pass.
        /// </summary>
        HashSet<Hyphenation> PatternHyphenations;
        HyphenationAggregator PatternHyphenationAggregator;
        HashSet<Hyphenation> DocumentHyphenations;
        HyphenationAggregator DocumentHyphenationAggregator;
        /// <summary>
        /// Keyed by the document token a comparison starts from, so a token is only walked once
        /// per hyphenation; it is cleared for each hyphenation checked. A token whose walk failed
        /// is not cached and is walked again each time.
        /// </summary>
        Dictionary<IToken, List<ISequentialToken>> ComparisonCandidateCache;
        /// <summary>
        /// A comparison candidate containing any token with one of these categories is rejected.
        /// </summary>
        HashSet<string> CategoriesIgnored = new HashSet<string>(new string[] { "MissingOpening", "MissingClosing", "Toc", "TocTyped" });
        HashSet<TokenResult> Issues;
        HyphenationFactory HyphenationFactory;

        public EditingMistakesHyphenation(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Document = document;
            PatternHyphenations = new HashSet<Hyphenation>();
            DocumentHyphenations = new HashSet<Hyphenation>();
            ComparisonCandidateCache = new Dictionary<IToken, List<ISequentialToken>>();
            Issues = new HashSet<TokenResult>();
            HyphenationFactory = new HyphenationFactory();
        }

        /// <summary>
        /// Order matters here. Each aggregator is created in this method, so the methods using it
        /// must run afterwards, and the document aggregator receives PatternHyphenations only after
        /// both pattern passes have filled it.
        /// </summary>
        public void GetResults(List<TokenResult> results)
        {
            //Get Pattern Results
            PatternHyphenationAggregator = new HyphenationAggregator(PatternHyphenations, null);
            GetPatternResults();
            GetPrefixResults();

            //Get Document Results
            DocumentHyphenationAggregator = new HyphenationAggregator(DocumentHyphenations, PatternHyphenations);
            FindDocumentHyphenations();
            CheckDocumentHyphenations();

            results.AddRange(Issues);
        }

        /// <summary>
        /// Compound-number patterns are checked only if the document contains a cardinal number
        /// word with a non-negative value, and fraction patterns only if it contains such a
        /// fraction word. The break limits each kind to one check, while direction patterns are
        /// always checked.
        /// </summary>
        void GetPatternResults()
        {
            foreach (var number in MicroDictionaries.Shared.CardinalNumbers)
            {
                if (number.Value >= 0 && Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(number.Key, out _))
                {
                    GetPatternResult(HyphenationFactory.GetCompoundNumbers(), HyphenatedTokenCategory.Number);
                    break;
                }
            }
            foreach (var fraction in MicroDictionaries.Shared.CardinalFractions)
            {
                if (fraction.Value >= 0 && Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(fraction.Key, out _))
                {
                    GetPatternResult(HyphenationFactory.GetFractions(), HyphenatedTokenCategory.Fraction);
                    break;
                }
            }
            GetPatternResult(HyphenationFactory.GetDirections(), HyphenatedTokenCategory.Direction);
        }

        void FindDocumentHyphenations()
        {
            // Each standalone hyphen in the token-text index is a starting point; hyphens already
            // marked Hyphenated are skipped.
            if (Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue("-", out List<ISequentialTokenPlus> hyphens))
            {
                foreach (var hyphen in hyphens)
                {
                    if (!hyphen.HasCategory("Hyphenated"))
                    {
                        var hyphenation = hyphen.GetFullHyphenatedTokenGroup();
                        // A group wrapped in parentheses is stored in its stripped form, with
                        // SourceTokens keeping the original tokens. Any other group is stored as
                        // it is, but only when every parenthesis in it is balanced within the
                        // group.
                        if (TryGetNoParenForm(hyphenation, out List<ISequentialToken> noParenForm))
                        {
                            var savedHyphenation = DocumentHyphenationAggregator.TryAddHyphenation(noParenForm, HyphenatedTokenCategory.DocumentHyphenation);
                            // TryAddHyphenation can return null, so SourceTokens is set only on a
                            // hyphenation the aggregator returned.
                            if(savedHyphenation != null)
                            {
                                savedHyphenation.SourceTokens = hyphenation;
                            }
                        }
                        else if(ValidateParentheses(hyphenation))
                        {
                            DocumentHyphenationAggregator.TryAddHyphenation(hyphenation, HyphenatedTokenCategory.DocumentHyphenation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on a copy, removing a leading "(" and a trailing ")" together with their matching
        /// delimiters; a delimiter outside the group is not in the copy, so removing it has no
        /// effect. For "(", "well", "-", "known", ")" both branches remove the same pair and 3 of 5
        /// tokens remain, so the result is true. The result is false when nothing was removed or
        /// nothing is left.
        /// </summary>
        bool TryGetNoParenForm(IEnumerable<ISequentialToken> hyphenation, out List<ISequentialToken> noParenForm)
        {
            noParenForm = hyphenation.ToList();

            bool containsOpenParen = hyphenation.First().IsTextEqual("(");
            bool containsClosingParen = hyphenation.Last().IsTextEqual(")");
            if (containsOpenParen)
            {
                var openParen = hyphenation.First();
                var closingParen = openParen.FindMatchingDelimiter();
                noParenForm.Remove(openParen);
                noParenForm.Remove(closingParen);
            }
            if (containsClosingParen)
            {
                var closingParen = hyphenation.Last();
                var openParen = closingParen.FindMatchingDelimiter();
                noParenForm.Remove(openParen);
                noParenForm.Remove(closingParen);
            }
            return noParenForm.Any() && noParenForm.Count() < hyphenation.Count();
        }

        /// <summary>
        /// One builder collects every pattern of a category, so each category gives at most one
        /// result; each pattern is also registered with the pattern aggregator.
        /// </summary>
        void GetPatternResult(HashSet<Hyphenation> hyphenations, HyphenatedTokenCategory category, string titleText = "")
        {
            HyphenationECResultBuilder resultBuilder = new HyphenationECResultBuilder(category, titleText);
            foreach(var hyphenation in hyphenations)
            {
                PatternHyphenationAggregator.TryAddHyphenation(hyphenation.Tokens, category);
                CheckHyphenation(hyphenation, resultBuilder);
            }
            var result = resultBuilder.GetResult();
            if (result != null)
            {
                Issues.Add(result);
            }
        }

        void GetPrefixResults()
        {
            // Each prefix is checked as a two-token hyphenation, the prefix followed by a hyphen,
            // built from new tokens rather than document tokens.
            var hyphenToken = new Token("-", 0, 0);
            foreach (var prefix in MicroDictionaries.Shared.Prefix)
            {
                HyphenationECResultBuilder resultBuilder = new HyphenationECResultBuilder(HyphenatedTokenCategory.Prefix, prefix);
                var hyphenation = new Hyphenation(new List<Token>(new Token[] { new Token(prefix, 0, 0), hyphenToken }), true);
                CheckHyphenation(hyphenation, resultBuilder);
                var result = resultBuilder.GetResult();
                // A prefix result is kept only when the builder reports MultipleUniqueTexts. Its
                // instances are then registered as Prefix patterns, which the document aggregator
                // later receives.
                if (result != null && resultBuilder.MultipleUniqueTexts)
                {
                    foreach (var instance in resultBuilder.AllInstances)
                    {
                        PatternHyphenationAggregator.TryAddHyphenation(instance, HyphenatedTokenCategory.Prefix);
                    }
                    Issues.Add(result);
                }
            }
        }

        void CheckDocumentHyphenations()
        {
            foreach(var hyphenation in DocumentHyphenations)
            {
                HyphenationECResultBuilder resultBuilder = new HyphenationECResultBuilder(hyphenation.Category, "");
                CheckHyphenation(hyphenation, resultBuilder);
                var result = resultBuilder.GetResult();
                if(result != null)
                {
                    result.Text = hyphenation.ToString();
                    Issues.Add(result);
                }
            }
        }

        void CheckHyphenation(Hyphenation hyphenation, HyphenationECResultBuilder resultBuilder)
        {
            // The cache is keyed only by the starting token, while a candidate depends on the
            // hyphenation being matched, so entries left from the previous hyphenation must be
            // dropped.
            ComparisonCandidateCache.Clear();
            // Every plural and possessive variant of the joined form that appears as a token is
            // recorded as a Compound instance.
            if (!string.IsNullOrEmpty(hyphenation.Compound))
            {
                foreach (var text in new PluralPossessiveHelper(hyphenation.Compound, true, true, true, false))
                {
                    if (Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(text, out List<ISequentialTokenPlus> compoundCandidates))
                    {
                        foreach (var candidate in compoundCandidates)
                        {
                            resultBuilder.Instances[InstanceCategory.Compound].Add(new List<IToken>() { candidate });
                        }
                    }
                }
            }

            // Every document token matching a variant of the hyphenation's first word is a
            // starting point. The walked candidate is compared without its wrapping parentheses
            // when it has them. Inconsistent goes to Space and FullMatch goes to Hyphen; any other
            // result is dropped.
            foreach (var text in new PluralPossessiveHelper(hyphenation.Tokens.First().Text, true, true, true, false))
            {
                if (Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(text, out List<ISequentialTokenPlus> textCandidates))
                {
                    foreach (var candidate in textCandidates)
                    {
                        if (TryGetHyphenComparisonCandidate(hyphenation, candidate, out var comparisonCandidate))
                        {
                            CompareResult result;

                            if (TryGetNoParenForm(comparisonCandidate, out var noParenForm))
                            {
                                result = hyphenation.CompareTo(noParenForm);
                            }
                            else
                            {
                                result = hyphenation.CompareTo(comparisonCandidate);
                            }
                            
                            if (result == CompareResult.Inconsistent)
                            {
                                resultBuilder.Instances[InstanceCategory.Space].Add(comparisonCandidate);
                            }
                            else if (result == CompareResult.FullMatch)
                            {
                                resultBuilder.Instances[InstanceCategory.Hyphen].Add(comparisonCandidate);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks forward from the starting token, matching the hyphenation's tokens one by one.
        /// Both sides are compared ignoring case, after possessives and plurals are removed and the
        /// text is singularized. A document parenthesis missing from the pattern is taken in
        /// without advancing the pattern. A pattern hyphen or parenthesis missing from the document
        /// is skipped without advancing the document. For the pattern "well", "-", "known" and the
        /// text "well known", the hyphen is skipped and the candidate is "well", "known".
        /// </summary>
        bool TryGetHyphenComparisonCandidate(Hyphenation hyphenation, ISequentialToken startingDocumentToken, out List<ISequentialToken> fullCandidate)
        {
            if (ComparisonCandidateCache.TryGetValue(startingDocumentToken, out fullCandidate))
            {
                return true;
            }

            var iteratingToken = startingDocumentToken as ISequentialTokenPlus;
            var firstCandidateLine = iteratingToken.LineNumber;
            fullCandidate = new List<ISequentialToken>();
            for (int i = 0; i < hyphenation.Tokens.Count(); i++)
            {
                // Running out of document tokens before the pattern ends fails the walk.
                if (iteratingToken == null)
                {
                    return false;
                }

                // Every token must be on the starting token's line, and only the first one may
                // follow a line break.
                if (iteratingToken.LineNumber != firstCandidateLine || (iteratingToken != startingDocumentToken && iteratingToken.LineBreakBefore)) // There is no continuous group of words on the same line.
                {
                    fullCandidate = null;
                    return false;
                }

                var iteratingText = iteratingToken.Text.RemovePossessivesAndSingularPlural();
                iteratingText = iteratingText.Singularize();
                var hyphenText = hyphenation.Tokens.ElementAt(i).Text.RemovePossessivesAndSingularPlural();
                hyphenText = hyphenText.Singularize();
                if (hyphenText.Equals(iteratingText, StringComparison.OrdinalIgnoreCase))
                {
                    // A matched hyphen is rejected when the token before it exists and
                    // HasHyphenatedToken is false for that token.
                    if(StringHelper.IsHyphen(iteratingText) && iteratingToken.Previous != null && !iteratingToken.Previous.HasHyphenatedToken())
                    {
                        fullCandidate = null;
                        return false;
                    }
                    fullCandidate.Add(iteratingToken);
                    iteratingToken = iteratingToken.Next as ISequentialTokenPlus;
                }
                else if (iteratingText == "(" || iteratingText == ")")
                {
                    // Parentheses are not included in comparison lists, so since they exist here and not in the hyphenation token list, need to decrement over one token.
                    i--;
                    fullCandidate.Add(iteratingToken);
                    iteratingToken = iteratingToken.Next as ISequentialTokenPlus;
                }
                else if (hyphenText == "(" || hyphenText == ")" || StringHelper.IsHyphen(hyphenText)) // the document hyphen isn't a part of the compound.
                {
                }
                else
                {
                    fullCandidate = null;
                    return false; // We know for sure that one token is not equal, but we didn't recognize it as a parenthesis or a hyphen.
                }
            }

            // The neighbours just outside the walked span are taken before any prefix expansion,
            // for the parenthesis checks below.
            var possiblePreviousOpenParen = fullCandidate.First()?.Previous;
            var possibleSubsequentClosingParen = fullCandidate.Last()?.Next;

            // For a prefix, the candidate becomes the whole hyphenated group of its first token. A
            // one-token group also takes in the next token when that token is on the same line and
            // has whitespace between them. The space-joined text is then rejected if it is listed
            // in EditingCheckerPrefixesIgnored.
            if(hyphenation.IsPrefix)
            {
                fullCandidate = fullCandidate.First().GetFullHyphenatedTokenGroup().ToList();
                possibleSubsequentClosingParen = fullCandidate.Last()?.Next;
                if (fullCandidate.Count() == 1 && possibleSubsequentClosingParen != null)
                {
                    var lastInCandidate = fullCandidate.Last();
                    if(lastInCandidate.LineNumber == possibleSubsequentClosingParen.LineNumber && !possibleSubsequentClosingParen.LineBreakBefore)
                    {
                        if(lastInCandidate.HasWhiteSpaceAfter || possibleSubsequentClosingParen.HasWhiteSpaceBefore)
                        {
                            fullCandidate.Add(possibleSubsequentClosingParen);
                        }
                    }
                }
                var combinedText = TokenHelper.GetCombinedText(fullCandidate, " ", null, null, true, true); // Prefixes ignore all space variations
                if(MicroDictionaries.Shared.EditingCheckerPrefixesIgnored.Contains(combinedText))
                {
                    return false;
                }
            }

            // A surrounding parenthesis is added only when its partner is already inside the
            // candidate. For "(well)-known" walked from "well", an accepted walk gives "well",
            // ")", "-", "known", and the preceding "(" is inserted in front.
            if (possiblePreviousOpenParen != null && possiblePreviousOpenParen.IsTextEqual("("))
            {
                var closingParen = possiblePreviousOpenParen.FindMatchingDelimiter();
                if (fullCandidate.Contains(closingParen))
                {
                    fullCandidate.Insert(0, possiblePreviousOpenParen);
                }
            }
            if (possibleSubsequentClosingParen != null && possibleSubsequentClosingParen.IsTextEqual(")"))
            {
                var openParen = possibleSubsequentClosingParen.FindMatchingDelimiter();
                if (fullCandidate.Contains(openParen))
                {
                    fullCandidate.Add(possibleSubsequentClosingParen);
                }
            }

            // A candidate that ends in a comma, holds a token in CategoriesIgnored or has a
            // parenthesis whose partner lies outside it fails.
            if (fullCandidate.Last().IsTextEqual(",") 
                || fullCandidate.Any(t => t.HasCategory(CategoriesIgnored))
                || !ValidateParentheses(fullCandidate))
            {
                return false;
            }

            ComparisonCandidateCache.Add(startingDocumentToken, fullCandidate);
            return true;
        }

        /// <summary>
        /// Passes when every "(" or ")" in the sequence has its matching delimiter in the same
        /// sequence; a sequence without parentheses passes.
        /// </summary>
        bool ValidateParentheses(IEnumerable<ISequentialToken> tokens)
        {
            foreach (var token in tokens)
            {
                if (token.IsTextEqual("(") || token.IsTextEqual(")"))
                {
                    var matchingParen = token.FindMatchingDelimiter();
                    if (!tokens.Contains(matchingParen))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
