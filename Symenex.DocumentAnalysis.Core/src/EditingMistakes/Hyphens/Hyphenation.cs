using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    /// <summary>
    /// Hyphenation: a set of tokens that might show hyphen inconsistency when grouped with other tokens
    /// </summary>
    public class Hyphenation
    {
        /// <summary>
        /// Source items that generated these hyphenation tokens.
        /// Optional.
        /// </summary>
        public IEnumerable<IToken> SourceTokens;

        /// <summary>
        /// In a compound that looks like there may have been a hyphen originally, this is the compound.
        /// </summary>
        public string Compound;

        public HyphenatedTokenCategory Category;

        /// <summary>
        /// How the tokens in this hyphenation group should match the preceding tokens to be considered
        /// </summary>
        public bool IsPrefix;

        public IEnumerable<IToken> Tokens { get; }

        public override string ToString()
        {
            // When source tokens were recorded, they are shown instead of the hyphenation tokens.
            if (SourceTokens != null && SourceTokens.Any())
                return TokenHelper.GetCombinedText(SourceTokens);
            return TokenHelper.GetCombinedText(Tokens);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hyphenation"/> class.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="isPrefix">if set to <c>true</c> [is prefix].</param>
        public Hyphenation(IEnumerable<IToken> tokens, Boolean isPrefix = false)
        {
            Tokens = tokens;
            IsPrefix = isPrefix;
        }

        /// <summary>
        /// Compares the Hyphenation to another
        /// </summary>
        /// <param name="other">The other.</param>
        public CompareResult CompareTo(Hyphenation other)
        {
            // Only the other side's tokens are used, so its IsPrefix, Category and Compound play
            // no part in the comparison.
            return CompareTo(other.Tokens);
        }

        /// <summary>
        /// Compares the and returns an Enum value to see if there either was no match, or there was exactly a match, or if the match was partial
        /// </summary>
        /// <param name="other">The other.</param>
        public virtual CompareResult CompareTo(IEnumerable<IToken> other)
        {
            int otherIndex = 0;
            CompareResult result = CompareResult.FullMatch;

            // The walk stops when either sequence runs out, so trailing extra tokens on either
            // side do not prevent a match.
            for (int i = 0; i < Tokens.Count() && otherIndex < other.Count(); i++)
            {
                IToken token = Tokens.ElementAt(i);
                string text1 = GetNormalizedString(token.Text);
                IToken otherToken = other.ElementAt(otherIndex);
                String otherText = GetNormalizedString(otherToken.Text);

                // A token that matches advances the other index. A hyphen on this side with no
                // match is skipped and marks the result Inconsistent. Any other mismatch ends with
                // NoMatch. For example, "well - known" against "well known" gives Inconsistent.
                if (text1.Equals(otherText, StringComparison.OrdinalIgnoreCase))
                    otherIndex++;
                else if (StringHelper.IsHyphen(text1))
                    result = CompareResult.Inconsistent;
                else
                    return CompareResult.NoMatch;
            }

            return result;
        }

        protected string GetNormalizedString(string source)
        {
            // Both sides are normalized the same way, so plurals and possessives of a phrase
            // compare as equal, ignoring case.
            var singularized = StringPluralization.RemovePossessivesAndSingularPlural(source);
            return StringPluralization.Singularize(singularized);
        }
    }
}
