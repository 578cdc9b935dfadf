/*
 * A comparer that adds a length window to the punctuation-tolerant category comparer. A FullMatch
 * from the base is downgraded to NoMatch when the token text is shorter than MinLength or longer
 * than MaxLength, and the search context's last result is overwritten to agree. Partial matches on
 * punctuation pass without a length check.
 */
using System;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    internal class TextLengthComparer : AnyPunctuationFollowedByCategory
    {
        internal int MinLength { get; private set; }

        internal int MaxLength { get; private set; }
        
        /// <summary>
        /// Here stackResults defaults to false, unlike the base default of true, and max defaults
        /// to int.MaxValue, which means no upper limit.
        /// </summary>
        public TextLengthComparer(string category, int min, int max = int.MaxValue, bool stackResults = false) : base(category, stackResults)
        {
            this.Initialize(min, max);
        }

        private void Initialize(int min, int max)
        {
            // The bounds are inclusive. For example, min 2 accepts 'AB' but rejects 'A'. Equal min
            // and max is allowed and a zero min is rejected; negative values are not checked.
            if (max < min)
            {
                throw new ArgumentException("Max value cannot be less than Min value.");
            }
            if (min == 0)
            {
                throw new ArgumentException("Zero token text lengths are not supported.");
            }

            this.MinLength = min;
            this.MaxLength = max;
        }

        public override CompareResult EqualsPlus(Common.SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult compareResult = base.EqualsPlus(searchContext, token);

            if (compareResult == CompareResult.FullMatch)
            {
                if (token.Text.Length < this.MinLength || this.MaxLength < token.Text.Length)
                {
                    compareResult = CompareResult.NoMatch;
                    // The context's last result is overwritten so that it agrees with the
                    // downgraded NoMatch rather than the base's FullMatch.
                    base.SetLastResult(searchContext, compareResult);
                }
            }

            return compareResult;
        }

        public override string ToString(bool ignoreOptional)
        {
            StringBuilder strRequiredOptional = new StringBuilder(base.ToString(true));
            // MaxLength defaults to int.MaxValue, so MAXTL is written even when no maximum was
            // given.
            if (this.MinLength > 0)
            {
                TokenComparer.GetCriteria(strRequiredOptional, this.MinLength.ToString(), "MINTL");
            }
            if (this.MaxLength > 0)
            {
                TokenComparer.GetCriteria(strRequiredOptional, this.MaxLength.ToString(), "MAXTL");
            }

            return base.ApplyOptionalFormattingIfRequired(strRequiredOptional, ignoreOptional);
        }
    }
}
