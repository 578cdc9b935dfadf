/*
 * Matches an Australian business number written as four integer tokens, two digits followed by
 * three groups of three (NN NNN NNN NNN). It collects the digits in a per-search list of ints, and
 * the list length tells which group is expected next. The middle groups return PartialMatch, and
 * the last group returns FullMatch only if the injected validator accepts all eleven digits. Any
 * NoMatch clears the list, so the next attempt starts again from the two-digit group.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber;
using System.Collections.Generic;


namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
    //NN NNN NNN NNN

    internal class AustralianBusinessNumberComparer : CustomComparerBase
    {
        private IAustralianBusinessNumberValidator _validator;

        internal AustralianBusinessNumberComparer(string tokenCategory, IAustralianBusinessNumberValidator validator)
            : base(tokenCategory, true)
        {
            _validator = validator;
        }


        private static readonly IntegerLengthComparer TwoDigitNumberComparer = new IntegerLengthComparer("Integer", false, 2);
        private static readonly IntegerLengthComparer ThreeDigitNumberComparer = new IntegerLengthComparer("Integer", false, 3);
        
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult result;
            // Digits gathered so far: a length of 0 expects the two-digit group, 2 and 5 expect a
            // middle group, and 8 expects the last group.
            var state = GetState<List<int>>(searchContext);

            //detect mismatch on step
            if ((GetCompareResult(searchContext) == CompareResult.NoMatch) &&               
                state.Count > 0)
            {
                state.Clear();
            }
            if (state.Count == 0)
            {
                result = TwoDigitNumberComparer.EqualsPlus(searchContext, token);
                if (result == CompareResult.FullMatch)
                {
                    int num = int.Parse(token.Text);

                    // Splits the group into digits: '12' adds 1 and 2, and a later group '345'
                    // adds 3, 4 and 5.
                    state.Add(num / 10);
                    state.Add(num % 10);
                    result = CompareResult.PartialMatch;
                }
            }
            else if (state.Count == 2 || state.Count == 5)
            {
                result = ThreeDigitNumberComparer.EqualsPlus(searchContext, token);
                if (result == CompareResult.FullMatch)
                {
                    int num = int.Parse(token.Text);
                    state.Add(num / 10 / 10);
                    state.Add((num / 10) % 10);
                    state.Add(num % 10);
                    result = CompareResult.PartialMatch;
                }
            }
            else if (state.Count == 8)
            {
                result = ThreeDigitNumberComparer.EqualsPlus(searchContext, token);
                if (result == CompareResult.FullMatch)
                {
                    int num = int.Parse(token.Text);
                    state.Add(num / 10 / 10);
                    state.Add((num / 10) % 10);
                    state.Add(num % 10);

                    // The validator sees the full list of eleven digits; the list is cleared
                    // afterwards whether or not it passes.
                    if (!_validator.Validate(state))
                    {
                        result = CompareResult.NoMatch;
                    }

                    state.Clear();
                    
                }
            }
            else
            {
                result = CompareResult.NoMatch;
            }

            if (result == CompareResult.NoMatch)
            {
                state.Clear();
            }

            PushResultIfMatch(searchContext, result);

            return result;
        }
    }
}
