/*
 * Turns a parsed document's text map into one linked list of sequential tokens. Maps of up to 100
 * entries are tokenized as one Main-story chunk. Larger maps are split into chunks of 100,
 * tokenized in a Parallel.For and stored by chunk index. PopulateTokens then joins them in chunk
 * order and corrects story line numbers carried over from earlier chunks. Each chunk goes through
 * the same ordered pipeline of character matchers, merges and checks, which is shortened when
 * simpleMatchersOnly is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;

namespace Symenex.DocumentAnalysis.Core
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Functions for tokenizing the text of parsed documents.
    /// </summary>
    public static class TokenizerPlus
    {
        public static TokenLinkedList GetSequentialTokens(XmlParserData source, bool simpleMatchersOnly = false)
        {
            var sequentialTokens = new TokenLinkedList();
            if (source.MapText.Count <= 100)
            {
                // The single chunk covers map entries 0 through Count - 1 and is always tagged
                // Main.
                sequentialTokens.Concatenate(GetSequentialTokensSingleThread(new XmlParserChunk(source, new XmlParserChunkData(EStoryType.Main, 0, source.MapText.Count - 1)), simpleMatchersOnly));
            }
            else
            {
                // Chunks here come from the source's own chunk map and may carry story types other
                // than Main, which PopulateTokens reads.
                var chunkDataList = source.GetChunkMap(100);
                var cacheResults = new Dictionary<int, TokenLinkedList>();
                Parallel.For(
                    0,
                    chunkDataList.Count,
                    i =>
                    {
                        // The lock serializes the Dictionary writes. Because it also covers the
                        // tokenizing call, chunks are tokenized one at a time. The index keys keep
                        // their order whichever thread finishes first.
                        lock (cacheResults)
                        {
                            cacheResults[i] = GetSequentialTokensSingleThread(new XmlParserChunk(source, chunkDataList[i]), simpleMatchersOnly);
                        }
                    });
                PopulateTokens(chunkDataList, cacheResults, sequentialTokens);
            }
            return sequentialTokens;
        }

        private static TokenLinkedList GetSequentialTokensSingleThread(XmlParserChunk source, bool simpleMatchersOnly = false)
        {
            // Matchers are created per call, so per-match state such as the whitespace matcher's
            // LineCount is not shared between chunks.
            var mainMatchers = new List<TokenMatcher>
            {
                new TokenMatcherNumber(),
                new TokenMatcherWhiteSpaceWithLineCounterPlus(),
                new TokenMatcherLetter {CheckForRoman = true, AllowUnderscore = true},
                new TokenMatcherUnderscoreField()
            };

            var result = new TokenLinkedList();
            var metaTokenize = new PlusMetaTokenizer(source);
            metaTokenize.SimpleMatchersOnly = simpleMatchersOnly;
            // Each later pass runs on the list left by the one before, so apostrophe and
            // punctuated merges are in place before the date, dot-number and sequence checks see
            // the tokens.
            Tokenizer.MetaTokenize(result, metaTokenize, mainMatchers);
            Tokenizer.MergeApostropheAtEnd(result);

            var mp = new List<TokenSequenceMatcher> { new PunctuatedTokenSequenceMatcher(Shared.Punctuated) };
            Tokenizer.Merge(result, mp, true);

            // simpleMatchersOnly skips the date check here, the email, identification number,
            // phone and URI matchers below, and the three closing passes. The percentage and
            // singular/plural matchers and the dot-number check always run.
            if (!simpleMatchersOnly)
            {
                Tokenizer.CheckForDates(result);
            }
            Tokenizer.CheckForDotNumbers(result, new List<string> { "InTable" }, false);

            var matchers = new List<TokenSequenceMatcher>
            {
                new PercentageTokenSequenceMatcher(),
                new SingularAndPluralCapitalizedTokenSequenceMatcher(),
                new SingularAndPluralLowercaseTokenSequenceMatcher(),
                new SingularAndPluralCapitalizedTokenSequenceMatcherSqrBrackets(),
                new SingularAndPluralLowercaseTokenSequenceMatcherSqrBrackets(),
            };
            if (!simpleMatchersOnly)
            {
                matchers.Add(new EmailSimpleTokenSequenceMatcher());
                matchers.Add(new CreditCardTokenSequenceMatcher());
                matchers.Add(new FederalEmployerIdentificationNumberTokenSequenceMatcher());
                matchers.Add(new SocialSecurityTokenSequenceMatcher());
                matchers.Add(new NationalInsuranceNumberTokenSequenceMatcher());
                matchers.Add(new NationalInsuranceNumberNoSpacesTokenSequenceMatcher());
                matchers.Add(new SocialInsuranceNumberTokenSequenceMatcher());
                matchers.Add(new SocialInsuranceNumberNoSpacesTokenSequenceMatcher());
                matchers.Add(new PhoneTokenSequenceMatcher());
                matchers.Add(new UriTokenSequenceMatcher(15));
            }
            Tokenizer.Merge(result, matchers, true);
            if (!simpleMatchersOnly)
            {
                Tokenizer.CheckForParenthesisNumbering(result);
                Tokenizer.CheckForMeasurementUnits(result);
                PlusMetaTokenizer.MarkLineSentenceIndex(result);
            }
            return result;
        }

        /// <summary>
        /// Concatenates chunk results in chunk order. runnerNumberAdjust sums the
        /// StoryTypeParagraphDelta of earlier chunks in the same run of one story type and resets
        /// to 0 when the type changes. E.g. three Main chunks whose first two deltas are 40 and 35
        /// get adjustments 0, 40 and 75, so a chunk-2 token at StoryLineNumber 80 becomes 5.
        /// </summary>
        private static void PopulateTokens(List<XmlParserChunkData> chunkDataList, Dictionary<int, TokenLinkedList> cacheResults, TokenLinkedList tokens)
        {
            var lastStoryType = EStoryType.Main;
            var runnerNumberAdjust = 0;
            for (var i = 0; i < chunkDataList.Count; i++)
            {
                var chunkData = chunkDataList[i];
                if (lastStoryType != chunkData.StoryType)
                {
                    lastStoryType = chunkData.StoryType;
                    runnerNumberAdjust = 0;
                }
                else if (i > 0)
                {
                    runnerNumberAdjust += chunkDataList[i - 1].StoryTypeParagraphDelta;  
                }
                // A chunk index with no stored result adds no tokens but still counts toward the
                // adjustment of the chunks after it.
                if (cacheResults.ContainsKey(i))
                {
                    if (runnerNumberAdjust != 0)
                    {
                        // shift the story line numbers by the paragraphs of the earlier chunks of the same story
                        foreach (var thisToken in cacheResults[i])
                        {
                            // Tokens that are not ISequentialTokenPlus keep their numbers.
                            var token = thisToken as ISequentialTokenPlus;
                            if (token != null)
                            {
                                token.StoryLineNumber -= runnerNumberAdjust;
                                token.StoryLineNumberEnd -= runnerNumberAdjust;
                            }
                        }                        
                    }
                    var unmergedNextTokens = cacheResults[i];
                    tokens.Concatenate(unmergedNextTokens);
                }
            }
        }

    }
}
