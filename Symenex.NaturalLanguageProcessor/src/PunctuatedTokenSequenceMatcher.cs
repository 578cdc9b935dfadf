/*
 * Merges a run of adjacent tokens into one Punctuated token when their texts form a path in a
 * dictionary tree of punctuated terms. Matches walks the tree from the current token, keeps the
 * longest acceptable leaf and stores that node in _matchingNode. Merge relies on Matches having
 * just run on the same instance: it merges the tokens, re-categorizes a letters-and-digits form of
 * the merged text, and adds the suggested categories of the stored node.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class PunctuatedTokenSequenceMatcher : TokenSequenceMatcher
    {
        private readonly DictionaryStringTreeNode _punctuatedDictionaryRoot;
        /// <summary>
        /// Set by Matches and read by the Merge that follows; Matches resets it to null at the
        /// start of every call.
        /// </summary>
        private DictionaryStringTreeNode _matchingNode = null;

        /// <summary>
        /// When true, a leaf is accepted only if no letter or digit is glued to its last token, so
        /// a term is not matched inside a longer word.
        /// </summary>
        public bool MustNotBeFollowedByLetterOrDigit = true;

        public TokenMatcher RecatagorizeAfterMerge = new TokenMatcherLetter()
        {
            CheckForRoman = true,
            AllowUnderscore = true
        };

        public PunctuatedTokenSequenceMatcher(DictionaryStringTreeNode punctuatedDictionaryRoot = null)
        {
            // A null argument falls back to the shared punctuated dictionary.
            _punctuatedDictionaryRoot = punctuatedDictionaryRoot ?? MicroDictionaries.Shared.Punctuated;

            KeepExistingCategories = false;
            KeepExistingCategoriesExceptions = new HashSet<string>() { "InTable" };

            ReplacementCategories = new HashSet<string>() { "Punctuated" };
        } // End of constructor

        /// <summary>
        /// Returns false only when the check is on and the next token, glued to this one on the
        /// same line and in the same sentence, starts with a letter or digit. It returns true in
        /// every other case, including at the end of the collection.
        /// </summary>
        private bool NotImmediatelyFollowedByLetterOrDigit(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            if (MustNotBeFollowedByLetterOrDigit && tokens != null && token != null && !token.HasWhiteSpaceAfter)
            {
                ISequentialToken nextToken = tokens.Next(token);
                if (nextToken != null && nextToken.SentenceNumber == token.SentenceNumber && nextToken.LineNumber == token.LineNumber && nextToken.Text.Length > 0)
                {
                    char nextChar = nextToken.Text[0];
                    if (char.IsLetter(nextChar) || char.IsDigit(nextChar))
                    {
                        return false;
                    }
                }
            }
            return true;
        } // End of NotImmediatelyFollowedByLetterOrDigit method

        public override int Matches(ISequentialTokenCollection tokens, ISequentialToken token, bool isStartOfSentence)
        {
            _matchingNode = null;

            int numberOfMatches = 0;
            DictionaryStringTreeNode node = _punctuatedDictionaryRoot;
            // A token followed by white space never starts a match, and the root must contain the
            // first token's text.
            if (token != null && node.Contains(token.Text) && tokens != null && !token.HasWhiteSpaceAfter) // Quick check
            {
                int lineNumber = token.LineNumber;
                bool claimed = token.IsClaimed;
                ISequentialToken matchingToken = token;
                int count = 0;
                // Every token must share the first token's line and claimed state and be glued to
                // the one before it; only the first token may have white space before it.
                while (matchingToken != null && matchingToken.IsClaimed == claimed && matchingToken.LineNumber == lineNumber && (!matchingToken.HasWhiteSpaceBefore || matchingToken == token))
                {
                    count++;
                    DictionaryStringTreeNode child;
                    if (!node.TryGetChild(matchingToken.Text, out child) || child == null)
                    {
                        break;
                    }

                    // Any longer acceptable leaf found later in the walk overwrites a shorter one.
                    // Example: if both A - B and A - B - were leaves and the text were A-B-C, the
                    // four-token leaf would fail the letter check at C, and the three-token match
                    // would be kept.
                    if (child.IsValidAsLeaf)
                    {
                        if ((matchingToken.HasWhiteSpaceAfter || NotImmediatelyFollowedByLetterOrDigit(tokens, matchingToken)))
                        {
                            numberOfMatches = count;
                            _matchingNode = child;
                        }
                    }
                    node = child;
                    matchingToken = tokens.Next(matchingToken);
                }
            }
            MergeThisMany = numberOfMatches;
            return numberOfMatches;
        } // End of Matches method

        public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            base.Merge(tokens, token);

            if (RecatagorizeAfterMerge != null)
            {
                string initialText = token.Text;
                string candidateText = string.Empty;
                bool foundApostrophe = false;
                bool foundHyphen = false;

                // Builds the candidate from letters and digits, keeps only the first apostrophe,
                // and drops hyphens and all other marks; a hyphen sets foundHyphen, so A-1 gives
                // A1 and marks the token Hyphenated.
                foreach (char c in initialText)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        candidateText += c.ToString();
                        continue;
                    }
                    if (c.IsHyphen())
                    {
                        foundHyphen = true;
                        continue;
                    }
                    if (c.IsApostrophe())
                    {
                        if (!foundApostrophe)
                        {
                            candidateText += c.ToString();
                        }
                        foundApostrophe = true;
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(candidateText))
                {
                    // The text is swapped only for the Recategorize call and restored right after,
                    // so the categories come from the cleaned form while the token keeps its
                    // original text.
                    token.Text = candidateText;
                    Tokenizer.Recategorize(token, RecatagorizeAfterMerge, false);
                    token.Text = initialText;
                    if (foundHyphen)
                    {
                        token.AddCategories("Hyphenated");
                        if (token.HasCategory("MixedLettersAndDigits"))
                        {
                            token.AddCategories("MixedLettersAndDigitsHyphenated");
                        }
                    }
                }
            }
            
            // Adds the categories attached to the dictionary leaf that the last Matches call
            // found.
            if (_matchingNode != null && token != null && _matchingNode.Suggestions != null)
            {
                token.AddCategories(_matchingNode.Suggestions);
            }
        } // End of Merge method

    } // End of PunctuatedTokenSequenceMatcher class
} // End of namespace
