/*
 * Base matcher for multi-token numeric patterns, which a derived class loads as
 * NumericTokenSequence lists into AllSequences and DefaultSequences. Matches picks the candidate
 * list from the start token's text. PerformMatches keeps the longest pattern that matches and
 * passes FinalApproval, drops it if it reads as arithmetic, and asks the derived class for extra
 * tokens to claim. PerformMatches leaves the merge count, the pattern's categories and the
 * extension length in instance fields, and the following Merge reads them. Merge must therefore
 * come after a successful match on the same instance.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class NumericSequenceMatcher : TokenSequenceMatcher
    {
        #region "Variables"

        protected Dictionary<string, List<NumericTokenSequence>> AllSequences;
        protected List<NumericTokenSequence> DefaultSequences;

        /// <summary>
        /// Categories of the last chosen pattern, kept from PerformMatches until Merge adds them to
        /// the merged token.
        /// </summary>
        private HashSet<string> _additionalCategories;
        /// <summary>
        /// Number of tokens after the merged run to tag with ExtensionCategory. Merge counts it
        /// down to 0.
        /// </summary>
        protected int ExtensionLength;
        protected string ExtensionCategory = string.Empty;

        #endregion

        #region "Routines"

        /// <summary>
        /// Only tokens that are whole numbers, or whose text is a starting key in AllSequences, can
        /// begin a pattern. The result is the number of tokens consumed, or 0 for no match.
        /// </summary>
        public override int Matches(ISequentialTokenCollection tokens, ISequentialToken token, bool isStartOfSentence)
        {
            if( token.HasCategory( "WholeNumber") || AllSequences.ContainsKey(token.Text))
            {
                return PerformMatches(tokens, token);
            }
            return 0;
        }

        // Looks like math only if there are no letters, or only whole numbers and - symbols
        private static bool DoesNotLookLikeMath(List<IToken> candidateTokens)
        {
            if( candidateTokens != null)
            {
                bool lastTokenWasWholeNumberAndNotHyphen = false;
                foreach( IToken token in candidateTokens)
                {
                    if( token !=null)
                    {
                        if( token.HasCategory("Word", "MixedLettersAndDigits"))
                        {
                            return true;
                        }
                        if( token.HasCategory("WholeNumber"))
                        {
                            if( lastTokenWasWholeNumberAndNotHyphen)
                            {
                                return true;
                            }
                            lastTokenWasWholeNumberAndNotHyphen = true;
                        }
                        else
                        {
                            lastTokenWasWholeNumberAndNotHyphen = false;
                        } 
                    }
                }
                return false;
            }
            return true;
        }

        //Set in CreditCard .. "6" cant be a CreditCard nor ATM or Wire rout number
        protected virtual bool RejectShortMatch(ISequentialTokenCollection tokens, ISequentialToken token, List<IToken> candidateTokens, string candidateAsText)
        {
            // Hook for derived classes. Returning true makes PerformMatches report no match.
            return false;
        }

        // Return length of matched tokens
        // - Order is important here, do the longer sequences first (Phone numbers are longer than Years)
        private int PerformMatches(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            ISequentialToken endToken = null;
            NumericTokenSequence sequence = null;
            if (tokens != null && token != null)
            {
                List<NumericTokenSequence> sequencesToIterate;
                // A token whose text is not a key falls back to DefaultSequences, the patterns
                // with an empty starting key. Only one list is ever tried per start token.
                if (!AllSequences.TryGetValue(token.Text, out sequencesToIterate) || sequencesToIterate == null) // not starting with a specific zip code, having two digits..
                {
                    sequencesToIterate = DefaultSequences;
                }

                sequence = GetLongestSequence(tokens, token, sequencesToIterate, out endToken);
                if (sequence != null)
                {
                    List<IToken> candidateTokens = TokenLinkedList.ToITokenList(token, endToken);
                    string candidateAsText = TokenHelper.GetCombinedText(candidateTokens, " ", null, null);
                    // The rejection checks below run when the candidate looks like math or holds
                    // no letters. A candidate that has letters and does not look like math skips
                    // them.
                    if (!DoesNotLookLikeMath(candidateTokens) || !candidateAsText.ContainsAny(char.IsLetter))
                    {
                        if (RejectShortMatch(tokens, token, candidateTokens, candidateAsText))
                        {
                            return 0;
                        }

                        // ... 288.9999998)^365.25) - 1.0; // Start is a MathNumber or Openning paren of sorts
                        if( token.HasCategory("MathNumber") || token.Text == "." || token.Text == "(") 
                        {
                            // A start that is a math number, '.' or '(' is rejected when a math
                            // symbol or math text sits just before it or just after endToken.
                            if( TokenDatePatterns.IsPreviousMathSymbolOrMathText(tokens, token, true, false) || TokenDatePatterns.IsNextMathSymbolOrMathText(tokens, endToken, true, false))
                            {
                                return 0;
                            }
                        }
                        
                        // If we must skip over a paren, or end with a closing paren.. and we see math, we dont want to match as a number...

                        if (TokenDatePatterns.IsMathSymbol(token))
                        {
                            // When the start is a math symbol, any parentheses after it are
                            // skipped. If a MathNumber follows, the match is rejected.
                            ISequentialToken nextToken = TokenDatePatterns.SkipParentheses(tokens, token, true, true);
                            if (nextToken != null && nextToken.HasCategory("MathNumber"))
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
            if (sequence == null)
            {
                return 0;
            }

            // Reset before counting so that a failed or shorter match does not keep an extension
            // from an earlier call.
            ExtensionLength = 0;
            var matchLength = sequence.Length;
            if (matchLength > 0)
            {
                matchLength = HowManyMatched(tokens, token, matchLength);
                if (matchLength > 0)
                {
                    _additionalCategories = sequence.AdditionalCategories;
                    ExtensionLength = AdditionalExtensionsButThatShouldNotBeMerged(tokens, token, endToken, sequence);
                }
            }
            // Only the pattern's own tokens are merged. The extension is added to the returned
            // length, so Merge consumes and claims those tokens but leaves them as separate
            // tokens.
            MergeThisMany = matchLength;
            matchLength += ExtensionLength;
            return matchLength;
        }

        protected virtual int AdditionalExtensionsButThatShouldNotBeMerged(ISequentialTokenCollection tokens, ISequentialToken startingToken, ISequentialToken endingToken, 
                                                                                                NumericTokenSequence sequence)
        {
            return 0;
        }

        /// <summary>
        /// Tries every pattern in the list and keeps the longest one that matches from token and
        /// passes FinalApproval. On equal lengths the earlier pattern stays. FinalApproval is only
        /// asked about a pattern longer than the current best. endToken is the last token of the
        /// kept pattern.
        /// </summary>
        private NumericTokenSequence GetLongestSequence(ISequentialTokenCollection tokens, ISequentialToken token, List<NumericTokenSequence> sequences, out ISequentialToken endToken)
        {
            NumericTokenSequence best = null;
            endToken = null;
            if (tokens != null && token != null && sequences != null)
            {
                foreach (NumericTokenSequence sequence in sequences) // ill filter the ones we care about!
                {
                    ISequentialToken testEndToken;
                    if (sequence != null && sequence.IsMatch(tokens, token, CanOverideClaimed, out testEndToken))
                    {
                        if (best == null || sequence.Length > best.Length)
                        {
                            if (FinalApproval(tokens, token, testEndToken, sequence))
                            {
                                best = sequence;
                                endToken = testEndToken;
                            }
                        }
                    }
                }
            }
            return best;
        }

        protected virtual bool FinalApproval(ISequentialTokenCollection tokens, ISequentialToken token, ISequentialToken endToken, NumericTokenSequence sequence)
        {
            return true;
        }

        /// <summary>
        /// After the base merge, the start token is claimed and given the pattern's extra
        /// categories. Then up to ExtensionLength following tokens get ExtensionCategory and are
        /// claimed, stopping early at the end of the list.
        /// </summary>
        public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            base.Merge(tokens, token);

            if( token != null )
            {
                token.IsClaimed = true;

                // Possible additional setup
                if( _additionalCategories != null && _additionalCategories.Count > 0 ) // add once complete
                {
                    token.AddCategories( _additionalCategories ); // add the matched categories
                }

                // Mark Additional Extension length
                if( ! string.IsNullOrEmpty( ExtensionCategory ) ) //Added this last, to give the card an extension
                {
                    for(ISequentialToken next = tokens.Next(token); next != null && ExtensionLength > 0; next = tokens.Next(next))
                    {
                        ExtensionLength--; 
                        next.AddCategories(ExtensionCategory);
                        next.IsClaimed = true;
                    }
                }
            }
        }

        #endregion
    }
}
