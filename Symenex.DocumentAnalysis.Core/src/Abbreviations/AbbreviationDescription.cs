/*
 * Holds the tokens of an abbreviation's description in a Subject and forwards token access,
 * equality, hashing and text to it. The constructor first tags the given tokens with a category. A
 * static helper gives a size limit for a description from the abbreviation's tokens.
 */
using System.Linq;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class AbbreviationDescription : IAbbreviationDescription
    {
        public AbbreviationDescription(IEnumerable<IToken> descriptionTokens, string categoryToApply = "InlineAbbreviationDescription")
        {
            // A null or empty category skips tagging; the tokens themselves are changed, so the
            // category stays on them wherever else they are used.
            if (!string.IsNullOrEmpty(categoryToApply))
            {
                if (descriptionTokens != null)
                {
                    foreach (IToken token in descriptionTokens)
                        token.AddCategories(categoryToApply);
                }
            }

            // Null tokens become an empty array, so the Subject is always given a sequence.
            SubjectTokens = new Subject(descriptionTokens ?? new Token[0]);
        }

        /// <summary>
        /// Based paradigm, limiting lowercase words which do not start descriptions
        /// </summary>
        public const int MaxDescriptionWordsNotRepresentedInAbbreviation = 5;

        protected Subject SubjectTokens { get; }
        public IEnumerable<IToken> Tokens => SubjectTokens.Tokens;
        public IEnumerable<IToken> FindFormat => SubjectTokens.FindFormat;
        public IToken FirstToken => SubjectTokens.FirstToken;
        public int LowestTokenId => SubjectTokens.LowestTokenId;
        public bool Equals(IAbbreviationDescription other) => SubjectTokens.Equals(other);
        public override int GetHashCode() => SubjectTokens.GetHashCode();
        public bool Equals(ISubject other) => SubjectTokens.Equals(other);
        public override string ToString() => SubjectTokens.ToString();

        /// <summary>
        /// Returns the summed text length of the non-null tokens plus
        /// MaxDescriptionWordsNotRepresentedInAbbreviation, or -1 for a null list; tokens "AB" and
        /// "C" give 2 + 1 + 5 = 8, and an empty list gives 5.
        /// </summary>
        public static int GetMaxDescriptionCount<T>(List<T> abbreviationTokens) where T : class, ISequentialToken
        {
            if (abbreviationTokens == null)
                return -1;

            int numberOfChars = 0;
            foreach (T token in abbreviationTokens.Where(token => token != null))
            {
                numberOfChars += token.Text.Length;
            }
            numberOfChars += MaxDescriptionWordsNotRepresentedInAbbreviation;
            return numberOfChars;
        }
    }
}
