/*
 * Holds shared address-matching logic for pattern matchers, mainly the tagging of postcode tokens.
 * PopulatePostCodeTokens scans tokens already given a letter-led category. It recognises either an
 * outward-plus-inward pair on one line, optionally hyphenated, or a single merged token, and tags
 * the matches in place. Each match takes the current categoryGroupId, which AddGroupSequence
 * stores on the tokens with their position in the group. The counter then advances through the ref
 * parameter, so ids stay unique across calls.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations
{
    public abstract class AddressMatcherBase : PatternMatcherBase
    {
        #region private and protected fields and constants

        /// <summary>
        /// Number of tokens in a split postcode (outward plus inward part); sizes the group
        /// sequence list used for pairs.
        /// </summary>
        private const int PostCodeTokensLength = 2;
        protected static readonly HashSet<string> BaseMatchCategories =
            new HashSet<string>
            {
                "Address"
            };

        #endregion private and protected fields and constants

        #region public methods, properties, and constructors

        #region SearchCriteria

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // A new SearchCriteria is built on every access rather than cached.
                return new SearchCriteria
                    (
                        null,
                        false,
                        null,
                        true
                    );
            }
        }

        #endregion SearchCriteria

        #endregion public methods, properties, and constructors

        #region protected methods

        protected List<ISequentialTokenPlus> PopulatePostCodeTokens(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, int outwardMaxLength, int outwardMinLength, int inwardLength, string postCodeCategory, string mergedPostCodeCategory, ref int categoryGroupId)
        {
            #region code

            var postCodeTokens = new List<ISequentialTokenPlus>();

            // Null input yields an empty list rather than an exception.
            if (sortedTokensByCategory == null)
            {
                return postCodeTokens;
            }

            List<ISequentialTokenPlus> letterFollowedTokens;
            // Only tokens already in this category are candidates; a missing key or null list
            // means nothing is tagged.
            if (sortedTokensByCategory.TryGetValue("LetterFollowedByDigitsAndLetters", out letterFollowedTokens)
                && letterFollowedTokens != null)
            {
                var addedCategories = new HashSet<string> {"AddressPostCode", postCodeCategory};
                List<GroupSequence> groupSequence1 = TextTreeNode.GetGroupSequenceList(PostCodeTokensLength);
                List<GroupSequence> groupSequence2 = TextTreeNode.GetGroupSequenceList(1);
                // Length bounds for a postcode written as one token, e.g. outward 2–4 and inward 3
                // give 5–7.
                int maxLength = outwardMaxLength + inwardLength;
                int minLength = outwardMinLength + inwardLength;

                foreach (ISequentialTokenPlus letterToken in letterFollowedTokens)
                {
                    if (letterToken == null || letterToken.Text == null)
                    {
                        continue;
                    }

                    // Because of the else-if, a token within outward bounds is tried only as the
                    // first half of a pair and is never retried as a merged code.
                    if (letterToken.Text.Length <= outwardMaxLength && letterToken.Text.Length >= outwardMinLength)
                    {
                        var digitToken = letterToken.Next as ISequentialTokenPlus;

                        //Allow hypthenated postal code
                        if (digitToken != null && StringHelper.HyphenStrings.Contains(digitToken.Text))
                        {
                            // Skips one hyphen so hyphenated forms match; the hyphen token itself
                            // gets no categories or group.
                            digitToken = digitToken.Next as ISequentialTokenPlus;
                        }

                        // The inward part needs exactly inwardLength characters, the same line and
                        // the digit-led category.
                        if (digitToken != null && digitToken.Text != null && digitToken.Text.Length == inwardLength
                            && digitToken.LineNumber == letterToken.LineNumber
                            && digitToken.HasCategory("DigitFollowedByLettersAndDigits"))
                        {
                            // Only the first token of a pair is returned; the second is linked
                            // through its categories and the shared group id.
                            postCodeTokens.Add(letterToken);
                            letterToken.AddCategories(addedCategories);
                            digitToken.AddCategories(addedCategories);
                            AddGroupSequence(letterToken, categoryGroupId, groupSequence1[0], postCodeCategory);
                            AddGroupSequence(digitToken, categoryGroupId, groupSequence1[1], postCodeCategory);
                            // Gives the next match a fresh id; the ref parameter carries the count
                            // back to the caller.
                            categoryGroupId++;
                        }
                    }
                    else if (letterToken.Text.Length <= maxLength && letterToken.Text.Length >= minLength)
                    {
                        postCodeTokens.Add(letterToken);
                        letterToken.AddCategories(addedCategories);
                        // The extra category marks that the outward and inward parts share one
                        // token.
                        letterToken.AddCategories(mergedPostCodeCategory);
                        AddGroupSequence(letterToken, categoryGroupId, groupSequence2[0], postCodeCategory);
                        categoryGroupId++;
                    }
                }
            }

            return postCodeTokens;

            #endregion code
        }

        protected static void AddGroupSequence(ISequentialTokenPlus token, int categoryGroupId, GroupSequence groupSequence, string category)
        {
            #region code

            // Dictionaries are created lazily, so a token that was never grouped keeps null here.
            if (token.GroupIds == null)
            {
                token.GroupIds = new Dictionary<string, HashSet<int>>();
            }

            HashSet<int> groupIdSet;
            if (!token.GroupIds.TryGetValue(category, out groupIdSet))
            {
                groupIdSet = new HashSet<int>();
                token.GroupIds[category] = groupIdSet;
            }
            // A token can hold several group ids per category; the set ignores duplicates.
            groupIdSet.Add(categoryGroupId);

            if (token.GroupPosition == null)
            {
                token.GroupPosition = new Dictionary<int, GroupSequence>();
            }
            // Positions are keyed by group id alone, so a later call with the same id overwrites
            // this entry even under another category.
            token.GroupPosition[categoryGroupId] = groupSequence;

            #endregion code
        }

        #endregion protected methods
    }
}
