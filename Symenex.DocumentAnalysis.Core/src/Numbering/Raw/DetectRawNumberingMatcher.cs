/*
 * Finds numbering and reference expressions in a document's tokens and turns them into token
 * results. The pattern matcher builds a shared trigger tree from the keyword, ordinal and cardinal
 * word lists and hands pattern comparison to DetectRawNumberingSequenceMatchers. OnPatternMatch
 * then labels each match as numbering or as a reference, based on where the match sits on its
 * line. ProcessTokensListInfo is a separate static pass that takes tokens already tagged as
 * numbering, listnum or reference list items and wraps each one in its own result. The lock, the
 * trigger tree and the sequence matchers are static, so every instance shares them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Numbering.Raw
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectRawNumberingMatcher : PatternMatcherBase
    {
        /// <summary>
        /// The base class gets this object through LockingObject; because it is static, all
        /// instances use the same object, just as they share the static trigger tree beside it.
        /// </summary>
        private static readonly object Lock = new object();
        private static TextTreeNode _textTriggers;
        /// <summary>
        /// Created on the first read of SequenceMatchers and reused after that by every instance.
        /// </summary>
        private static DetectRawNumberingSequenceMatchers _matchers;
        /// <summary>
        /// Group id that OnPatternMatch gives to matches it keeps as numbering.
        /// </summary>
        private static readonly string NumberingGroupName = MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceTyped].GroupNameId;
        /// <summary>
        /// Group id that OnPatternMatch gives to matches it turns into references.
        /// </summary>
        private static readonly string ReferenceGroupName = MicroEngineGroupNames.GroupsByGroup[EGroupName.NUMBERING_REFERENCE_LIST_TYPED].GroupNameId;


        protected override object LockingObject
        {
            get { return (Lock); }
        }

        protected override TextTreeNode TextTriggers
        {
            get { return (_textTriggers); }
            set { _textTriggers = value; }
        }

        /// <summary>
        /// Fills the shared trigger tree from four word lists, giving each list its own category:
        /// NumberingKeyWord, ReferenceKeyWord, OrdinalNumber and CardinalNumber. GetComparer in
        /// DetectRawNumberingSequenceMatchers looks for the first two of these by name.
        /// </summary>
        protected override void BuildTriggers()
        {
            var supportedCategories =
                "NumberingKeyWord"
                    .ToCategoryHashSet();

            foreach (var numberingKeyWord in Shared.NumberingKeyWords)
            {
                MergeTriggers(TextTriggers, numberingKeyWord,
                              supportedCategories, true);
            }

            // supportedCategories is replaced, not added to, so reference keywords carry only
            // ReferenceKeyWord.
            supportedCategories = "ReferenceKeyWord".ToCategoryHashSet();

            foreach (var numberingKeyWord in Shared.ReferenceKeyWords)
            {
                MergeTriggers(TextTriggers, numberingKeyWord,
                              supportedCategories, true);
            }

            supportedCategories = "OrdinalNumber".ToCategoryHashSet();

            // Ordinal and cardinal sources are key/value collections; only each entry's key is
            // merged as trigger text.
            foreach (var numberingKeyWord in Shared.OrdinalNumbers)
            {
                MergeTriggers(TextTriggers, numberingKeyWord.Key,
                              supportedCategories, true);
            }

            supportedCategories = "CardinalNumber".ToCategoryHashSet();

            foreach (var numberingKeyWord in Shared.CardinalNumbers)
            {
                MergeTriggers(TextTriggers, numberingKeyWord.Key,
                              supportedCategories, true);
            }


        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                if (_matchers == null)
                {
                    _matchers = new DetectRawNumberingSequenceMatchers();
                }

                return (_matchers);
            }
        }

        /// <summary>
        /// A new default SearchCriteria is returned on every read.
        /// </summary>
        protected override SearchCriteria SearchCriteria { get { return (new SearchCriteria()); } }

        /// <summary>
        /// Null here, while the time zone matcher returns a fixed set; numbering matches get their
        /// category in OnPatternMatch.
        /// </summary>
        protected override HashSet<string> MatcherCategories { get { return (null); } }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            ISequentialToken tokenPlus = searchResults.Match[0];
            string grouNameId = NumberingGroupName;
            string fixCat = "NumberingTyped";
            if (!CheckIfFirstNoWhiteSpace(tokenPlus))
            {
                if (!CheckThatFolllowsByNymbering(tokenPlus))
                {
                    grouNameId = ReferenceGroupName;
                    fixCat = "ReferenceTyped";
                }
            }
            // The chosen category is added through the Match collection; NumberingTyped is one of
            // the categories CheckThatFolllowsByNymbering looks for on a preceding token.
            searchResults.Match.AddCategory(fixCat);

            // The result gets a new list copied from the matched tokens, not the Match collection
            // itself, and its severity is Success.
            return (new TokenResult(new List<IToken>(searchResults.Match), grouNameId, null, null,TokenResultSeverity.Success));
        }

        /// <summary>
        /// Collects tokens tagged NumberingList, ListnumList or ReferenceList into one
        /// SortedDictionary keyed by int. SpecializedTokenCategories.ExcludedFromResults is passed
        /// to each of the three calls. A token picked up by more than one call still occupies a
        /// single key. Each collected token then becomes one result under the group that matches
        /// its category.
        /// </summary>
        public static List<TokenResult> ProcessTokensListInfo(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, ref int categoryId)
        {
            var results = new List<TokenResult>();

            var allTokensWithCategories = new SortedDictionary<int, ISequentialTokenPlus>();

            TokenSequenceMatcherPlus.SelectUniqueTokensWithExistingCategories(
                sortedTokensByCategory, "NumberingList", null,
                SpecializedTokenCategories.ExcludedFromResults, null, allTokensWithCategories);

            TokenSequenceMatcherPlus.SelectUniqueTokensWithExistingCategories(
                sortedTokensByCategory, "ListnumList", null,
                SpecializedTokenCategories.ExcludedFromResults, null, allTokensWithCategories);

            TokenSequenceMatcherPlus.SelectUniqueTokensWithExistingCategories(
                sortedTokensByCategory, "ReferenceList", null,
                SpecializedTokenCategories.ExcludedFromResults, null, allTokensWithCategories);

            // Declared outside the loop, so a token with none of the three categories reuses the
            // group chosen for the token before it; for the first token that value is the empty
            // string.
            var groupNameId = string.Empty;

            // ToList takes a snapshot of the values, which come out in ascending key order.
            foreach (var token in allTokensWithCategories.Values.ToList())
            {
                // The checks run in this order, so a token tagged both NumberingList and
                // ReferenceList is grouped as NumberingList.
                if (token.HasCategory("NumberingList"))
                {
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingList].GroupNameId;
                }
                else if (token.HasCategory("ListnumList"))
                {
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.ListnumList].GroupNameId;
                }
                else if (token.HasCategory("ReferenceList"))
                {
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceList].GroupNameId;
                }

                TokenResult tokenResult = null;

                // If the token is part of a reference list, then we go with that grouping
                if (groupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceList].GroupNameId)
                {
                    // A reference list item needs a ReferenceElement; without one, tokenResult
                    // stays null and the token produces no result.
                    if (token.ReferenceElement != null)
                    {
                        tokenResult = Symenex.DocumentAnalysis.Core.Common.Shared.GetReferenceListTokenResult(token, groupNameId);
                    }
                }
                else
                {
                    // Numbering and listnum items become single-token results, with the token's
                    // text copied onto the result.
                    tokenResult = new TokenResult(new List<IToken> { token }, groupNameId, null, null,TokenResultSeverity.Success)
                        {
                            Text = token.Text
                        };
                }

                if (tokenResult != null)
                {
                    results.Add(tokenResult);
                }
            }

            return (results);
        }

        /// <summary>
        /// Returns true only when a previous token exists, lies on the same line, and passes
        /// HasCategory for NumberingTyped and NumberingList. OnPatternMatch calls it only after
        /// CheckIfFirstNoWhiteSpace has returned false.
        /// </summary>
        private static bool CheckThatFolllowsByNymbering(ISequentialToken tokenPlus)
        {
            // True if previous for the same line is Numbering
            var previousToken = tokenPlus.Previous;
            return
                previousToken != null 
                && previousToken.LineNumber == tokenPlus.LineNumber
                && previousToken.HasCategory("NumberingTyped", "NumberingList");
        }

        private static bool CheckIfFirstNoWhiteSpace(ISequentialToken tokenPlus)
        {

            var currentLineNumber = tokenPlus.LineNumber;

            // True when there is no previous token at all, or when the previous token is on
            // another line, so the token is the first on its line.
            return (tokenPlus.Previous == null) ||
                   (tokenPlus.Previous.LineNumber != currentLineNumber);
        }
    }
}
