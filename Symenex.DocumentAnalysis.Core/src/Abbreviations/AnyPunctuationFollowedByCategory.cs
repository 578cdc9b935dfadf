/*
 * Accepts a token that has the given category, as the base comparer judges it. Failing that, it
 * lets a punctuation token through as a partial match, unless that punctuation is tagged as an
 * inline abbreviation delimiter. This means a delimiter still ends or splits a sequence, while
 * other punctuation inside an abbreviation does not.
 */
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    internal class AnyPunctuationFollowedByCategory : CustomComparerBase
    {
        public AnyPunctuationFollowedByCategory(string category, bool stackResults = true) : base(category, stackResults)
        {}

        public override CompareResult EqualsPlus(Common.SearchContext searchContext, ISequentialTokenPlus token)
        {
            // The base comparer decides the category match first, and only a NoMatch from it
            // reaches the punctuation fallback. A FullMatch is returned as the base produced it.
            CompareResult compareResult = base.EqualsPlus(searchContext, token);

            if (compareResult == CompareResult.NoMatch)
            {
                if (token.Text.IsPunctuation() && !token.HasCategory(TokenCategory.InlineAbbreviationDelimiter))
                {
                    // PartialMatch lets the punctuation be taken without counting as a real match,
                    // and the result is pushed so the sequence keeps going.
                    compareResult = CompareResult.PartialMatch;
                }

                // The push happens only on the path where the base reported NoMatch. At this point
                // compareResult is either still NoMatch or has been raised to PartialMatch for
                // plain punctuation.
                base.PushResultIfMatch(searchContext, compareResult);
            }

            return compareResult;
        }
        
        
        public override string ToString(bool ignoreOptional)
        {
            StringBuilder strRequiredOptional = new StringBuilder(base.ToString(true));
            // The description is built from the base's text, taken with optional markers ignored,
            // plus an ANYPUNC marker. Optional formatting is applied afterwards according to the
            // caller's flag.
            TokenComparer.GetCriteria(strRequiredOptional, "ANYPUNC", string.Empty);

            return base.ApplyOptionalFormattingIfRequired(strRequiredOptional, ignoreOptional);
        }
    }
}
