/*
 * Finds inline abbreviation definitions in a document and hands them to an abbreviation definition
 * aggregator. Before the base pattern search runs, single punctuation delimiters taken from the
 * configured delimiter templates are tagged on the document's tokens. Comma and semicolon are also
 * tagged as comment delimiters. Each match is then screened for abbreviations ignored unless
 * already defined, invalid document sections, ignored categories, existing definitions and
 * references with siblings. A match ending in a comment delimiter is reshaped before its
 * description is parsed. The trigger tree and the sequence matcher are static, so all instances
 * share them, and the static Lock object is handed to the base class.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using Categories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class InlineDefinitionMatcher : PatternMatcherBase
    {
        // static stuff
        private static readonly object Lock = new object();

        /// <summary>
        /// Shared by all instances. BuildTriggers puts an empty tree here when none exists, so
        /// matches come from the sequence patterns.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Created on the first access of SequenceMatchers and then reused by every instance.
        /// </summary>
        private static InlineAbbreviationSequenceMatcher _matchers;
        
        /// <summary>
        /// A match that contains any token with one of these categories is dropped in
        /// OnPatternMatch. This stops table of contents entries and text already marked as an
        /// abbreviation from being defined again.
        /// </summary>
        private static readonly HashSet<string> CategoriesIgnored = new HashSet<string>
        {
            Categories.Toc,
            Categories.TocTyped,
            Categories.Abbreviation,
            Categories.AbbreviationInstance,
            Categories.AbbreviationDescription,
            Categories.AbbreviationDescriptionInstance,
            Categories.AbbreviationDefinitionUsageInstance
        };

        private static readonly HashSet<string> DelimiterCategories = new HashSet<string>
        {
            Categories.InlineAbbreviationDelimiter
        };

        private static readonly HashSet<string> CommentDelimiterCategories = new HashSet<string>
        {
            Categories.InlineAbbreviationCommentDelimiter
        };
        
        /// <summary>
        /// Only delimiters with these texts also get the comment delimiter category. OnPatternMatch
        /// looks for that category on the last matched token to decide whether to try reformatting.
        /// </summary>
        private static readonly HashSet<string> CommentDelimiterCharacters = new HashSet<string>
        {
            ";",
            ","
        };

        /// <summary>
        /// Used to strip angle brackets around a delimiter taken from a template part. For example,
        /// a part '&lt;(&gt;' splits to the single piece '('.
        /// </summary>
        private static readonly char[] AbbreviationDelimiterEscapeCharacters = { '<', '>' };

        // instance stuff
        private IAbbreviationDefinitionAggregator AbbreviationDefinitionAggregator { get; }

        /// <summary>
        /// Optional. When null, OnPatternMatch skips the document section check.
        /// </summary>
        private Predicate<IToken> IsInvalidDocumentSectionToken { get; }

        /// <summary>
        /// The 'as' cast leaves this null when the document's engine data is missing or is of
        /// another type. OnPatternMatch then treats every match as having no reference.
        /// </summary>
        private ReferencesManager ReferencesManager { get; }

        public InlineDefinitionMatcher(IAbbreviationDefinitionAggregator abbreviationDefinitionAggregator, Predicate<IToken> isInvalidDocumentSectionToken, MicroEngineDocument<SequentialTokenPlus> document)
        {
            if (abbreviationDefinitionAggregator == null)
            {
                throw new ArgumentNullException(nameof(abbreviationDefinitionAggregator));
            }

            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            
            AbbreviationDefinitionAggregator = abbreviationDefinitionAggregator;
            IsInvalidDocumentSectionToken = isInvalidDocumentSectionToken;
            ReferencesManager = document.GetEngineData("MicroEngineReferences",
                "ReferencesManagerDataSet") as ReferencesManager;
        }
        
        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers
        {
            get => _textTriggers;
            set => _textTriggers = value;
        }

        protected override void BuildTriggers()
        {
            if (TextTriggers == null)
            {
                TextTriggers = new TextTreeNode();
            }
        }

        protected override SequenceMatcherBase SequenceMatchers => _matchers ??
                                                                   (_matchers = new InlineAbbreviationSequenceMatcher());

        protected override HashSet<string> MatcherCategories => null;

        protected override SearchCriteria SearchCriteria =>
            new SearchCriteria(null, true, null, false, new HashSet<string> {"."});

        public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory, ref int categoryId,
            HashSet<string> excludedFromAllResults)
        {
            // Delimiter tokens must be tagged before the base search runs. The
            // punctuation-tolerant comparers refuse tokens tagged as inline delimiters, and
            // OnPatternMatch reads the comment delimiter tag.
            CategorizeAbbreviationDelimiterTokens(Shared.AbbreviationDelimiters, seedDataSortByText);

            return base.ProcessTokens(seedDataSortByText, seedDataSortByCategory, ref categoryId,
                excludedFromAllResults);
        }

        /// <summary>
        /// This function:
        /// 1. Creates a definition: abbreviation, as well as result JSON data: ResultToken.
        /// </summary>
        /// <param name="searchResults">The search result including the definition.</param>
        /// <param name="searchContext">The search context where the search is performed.</param>
        /// <returns>The result of the successful match.</returns>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            if (searchResults.Match == null)
            {
                return null;
            }

            // The match is copied into a new list so that the later replacement and insertion do
            // not change searchResults.Match.
            var definitionTokens = new List<ISequentialToken>();
            definitionTokens.AddRange(searchResults.Match);

            var abbRaw = new AbbreviationDelimiterless(definitionTokens);
            var abbTokens = new List<ISequentialToken>();

            if (definitionTokens.Last().HasCategory(CommentDelimiterCategories))
            {
                // This check uses the abbreviation as first matched, before any reformatting
                // changes its tokens.
                if (Shared.AbbreviationsIgnoreUnlessInLoa.Contains(abbRaw.ToString()))
                {
                    // these should only be matched if they're in the LOA
                    if (!AbbreviationDefinitionAggregator.AbbreviationDefinitionExists(abbRaw))
                    {
                        return null;
                    }
                }

                // try transforming a definition where the delimiters are on the wrong side of the comment
                definitionTokens = ReformatDefinitionWithComment(definitionTokens, out abbTokens);
                // The abbreviation text is rebuilt from the reformatted tokens, so the checks
                // below compare the corrected form.
                abbRaw = new AbbreviationDelimiterless(definitionTokens);
            }

            // The first non-null token stands for the whole match when the section predicate is
            // asked.
            if (IsInvalidDocumentSectionToken != null &&
                IsInvalidDocumentSectionToken(definitionTokens.First(tok => tok != null)))
            {
                return null;
            }

            if (definitionTokens.Any(token => token.HasCategory(CategoriesIgnored)))
            {
                return null; // do not process matches that contain tokens that are in the ignored list
            }
            
            List<ISequentialToken> abbDescTokens = DescriptionParser<ISequentialToken>.Parse(definitionTokens);
            // A definition is added only when a description can be parsed from the tokens and the
            // aggregator does not already know this abbreviation.
            if (abbDescTokens != null && !AbbreviationDefinitionAggregator.AbbreviationDefinitionExists(abbRaw))
            {
                var reference = ReferencesManager
                    ?.GetReferenceFromToken(definitionTokens.FirstOrDefault());

                // The match is accepted when the first token has no reference, or when its
                // reference node has neither an older nor a younger sibling. A match on a
                // reference node that has siblings returns null.
                if (reference == null ||
                    (!reference.Node.HasOlderSibling(true) && !reference.Node.HasYoungerSibling(true)))
                {
                    // The extra tokens go just before the last token, ahead of the closing
                    // delimiter. The list is empty unless ReformatDefinitionWithComment found a
                    // trailing single letter.
                    definitionTokens.InsertRange(definitionTokens.Count() - 1, abbTokens);

                    // The aggregator's result is returned only when it is a TokenResult. Any other
                    // type, or null, makes this method return null.
                    return AbbreviationDefinitionAggregator.TryAddAbbreviationDefinition(definitionTokens, abbDescTokens,
                        out var _) as TokenResult;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Walks the comparers at the root of a matcher tree and passes each of their texts to
        /// PopulateTokensToProcess with the delimiter category.
        /// </summary>
        private static void CategorizeAbbreviationDelimiterTokens(MatcherTreeNode rootMatcherTreeNode,
            Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText)
        {
            if (rootMatcherTreeNode != null)
            {
                foreach (var textComparer in rootMatcherTreeNode.ComparersTexts.Values)
                {
                    foreach (var tokenText in textComparer.Texts)
                    {
                        TokenSequenceMatcherHelper.PopulateTokensToProcess(seedDataSortByText, tokenText,
                            DelimiterCategories, new List<ISequentialTokenPlus>());
                    }
                }
            }
        }
        
        /// <summary>
        /// Tags the first matched token as a delimiter, and also the last one when the match has at
        /// least two tokens. A one-token match is tagged once.
        /// </summary>
        private static void CategorizeAbbreviationDelimiterTokens(SearchResults searchResults)
        {
            var definitionTokens = searchResults.Match;

            if (definitionTokens.Count > 0)
            {
                definitionTokens[0].AddCategories(DelimiterCategories);
            }

            if (definitionTokens.Count > 1)
            {
                definitionTokens[definitionTokens.Count - 1].AddCategories(DelimiterCategories);
            }
        }

        private static void CategorizeAbbreviationDelimiterTokens(HashSet<string> abbreviationPatterns,
            Dictionary<string, List<ISequentialTokenPlus>> documentTokensByText)
        {
            if (abbreviationPatterns != null)
            {
                HashSet<string> processedAbbreviationDelimiterTemplates = new HashSet<string>();
                foreach (var abbreviationDelimiterTemplate in abbreviationPatterns)
                {
                    // Split() with no arguments splits on whitespace. A template needs at least
                    // two parts, and only its first and last parts are treated as delimiters.
                    var abbreviationDelimiterParts = abbreviationDelimiterTemplate.Split();
                    if (abbreviationDelimiterParts.Length > 1)
                    {
                        // Convert pattern: '<ABBREVIATION>' to: '<'        and            '>'
                        var possibleAbbreviationDelimiters = new[]
                            {abbreviationDelimiterParts[0], abbreviationDelimiterParts[abbreviationDelimiterParts.Length - 1]};
                        foreach (var abbreviationDelimiter in possibleAbbreviationDelimiters)
                        {
                            // The set is keyed by the raw part, so a delimiter shared by several
                            // templates is tagged only once.
                            if (!processedAbbreviationDelimiterTemplates.Contains(abbreviationDelimiter))
                            {
                                // Strip the escape characters surrounding the delimiter
                                var delimiterParts = abbreviationDelimiter.Split(AbbreviationDelimiterEscapeCharacters,
                                    StringSplitOptions.RemoveEmptyEntries);
                                // Only the first piece left after removing the angle brackets is
                                // passed on.
                                CategorizeAbbreviationDelimiter(delimiterParts[0], documentTokensByText);
                                processedAbbreviationDelimiterTemplates.Add(abbreviationDelimiter);
                            }
                        }
                    }
                }
            }
        }
        
        private static void CategorizeAbbreviationDelimiter(string delimiter,
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText)
        {
            // we are only interested in single character delimiters
            if (!string.IsNullOrWhiteSpace(delimiter) && delimiter.Length == 1 && char.IsPunctuation(delimiter[0]))
            {
                CategorizeDocumentTokensWithText(documentTokensByText, delimiter, DelimiterCategories);

                // A comma or semicolon delimiter gets both tags, so the same token counts as an
                // inline delimiter and as a comment delimiter.
                if (CommentDelimiterCharacters.Contains(delimiter))
                {
                    CategorizeDocumentTokensWithText(documentTokensByText, delimiter, CommentDelimiterCategories);
                }
            }
        }

        private static void CategorizeDocumentTokensWithText(
            IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText, string tokenText,
            IEnumerable<string> categoriesToApply)
        {
            // If the text does not occur in the document, or its list is null, no token is
            // changed.
            if (documentTokensByText.TryGetValue(tokenText, out var delimiterTokens) && delimiterTokens != null)
            {
                // converting to array for perf
                string[] categoriesToApplyAsArray = categoriesToApply as string[] ?? categoriesToApply.ToArray();
                foreach (var delimiterToken in delimiterTokens)
                {
                    delimiterToken.AddCategories(categoriesToApplyAsArray);
                }
            }
        }

        /// <summary>
        /// Handles abnormal situations where a definition has definition delimiters on the wrong side of a definition comment:
        /// Exmaple: Migration Engine; (ME) <== Reformat to ==> (ME); Migration Engine;
        /// </summary>
        /// <param name="tokens">Tokens which may have to be re-formated.</param>
        /// <param name="extraTokens">Extra tokens that shouldn't be included in the definition.</param>
        /// <returns>a list of correctly formatted tokens.</returns>
        private List<ISequentialToken> ReformatDefinitionWithComment(List<ISequentialToken> tokens, out List<ISequentialToken> extraTokens)
        {
            // extraTokens starts empty, so callers get an empty list on every path that does not
            // fill it.
            extraTokens = new List<ISequentialToken>();
            // The first token between the first and last tokens that is tagged as an inline
            // delimiter is taken as the opening delimiter. Its matching delimiter is then looked
            // up.
            var startInlineToken = SequentialTokenHelper.FindNextTokenWhere(
                (ISequentialToken x) => x.HasCategory(Categories.InlineAbbreviationDelimiter),
                tokens.First(), tokens.Last());
            var startCommentToken = SequentialTokenHelper.FindMatchingDelimiter(startInlineToken);

            // if the matching delimiter ends the abbreviation definition, then this abbreviation is normal
            if (startCommentToken != null && startCommentToken != tokens.Last())
            {
                var originalLastToken = tokens.Last();

                // check to see if the reformatted tokens include something already defined
                var inBetweenTokens = SequentialTokenHelper.GetTokensInBetween(startInlineToken, startCommentToken).ToList();

                var lastInBetweenToken = inBetweenTokens.Last();
                bool abbrevAlreadyExists = false;
                // The span is shortened from its end one token at a time, and a comment delimiter
                // that becomes last is dropped along with it. Each remaining span is checked
                // against the known abbreviations. The loop stops at the first known span or when
                // it reaches the opening delimiter.
                while (lastInBetweenToken != startInlineToken)
                {
                    // When there is a term defined at a lower level definition, that should be used instead
                    if (AbbreviationDefinitionAggregator.AbbreviationDefinitionExists(
                        new Abbreviation(inBetweenTokens, "Abbreviation")))
                    {
                        abbrevAlreadyExists = true;
                        break;
                    }

                    // When there are the comment tokens on the outside, use the abbreviation without the comment
                    inBetweenTokens.Remove(lastInBetweenToken);
                    lastInBetweenToken = lastInBetweenToken.Previous;

                    if (lastInBetweenToken.HasCategories(Categories.InlineAbbreviationCommentDelimiter)) // extra comma or semi colon make a diff
                    {
                        inBetweenTokens.Remove(lastInBetweenToken);
                        lastInBetweenToken = lastInBetweenToken.Previous;
                    }
                }

                // When no shorter span is already defined, the span is widened again to run up to
                // the original last token.
                if (!abbrevAlreadyExists)
                {
                    inBetweenTokens = SequentialTokenHelper.GetTokensInBetween(startInlineToken, originalLastToken)
                        .ToList();
                    var nextToken = originalLastToken.Next;
                    // A single-letter token right after the original end, itself followed by a
                    // delimiter or comment delimiter, makes the original last token and that
                    // letter extra tokens. OnPatternMatch reinserts them before the closing token.
                    if (nextToken.HasCategory(Categories.SingleLetter))
                    {
                        if (nextToken.Next.HasCategory(Categories.InlineAbbreviationDelimiter) ||
                            nextToken.Next.HasCategory(Categories.InlineAbbreviationCommentDelimiter))
                        {
                            extraTokens = new List<ISequentialToken> { originalLastToken, nextToken };
                        }
                    }
                }

                // The result is the opening delimiter, then the chosen span, then the matching
                // delimiter as the new closing token. When a shorter span was already defined,
                // that shorter span is the one used.
                tokens = new List<ISequentialToken> {startInlineToken};
                tokens.AddRange(inBetweenTokens); // abbreviation delimiter is removed
                tokens.Add(startCommentToken);
            }
            return tokens;
        }
    }
}
