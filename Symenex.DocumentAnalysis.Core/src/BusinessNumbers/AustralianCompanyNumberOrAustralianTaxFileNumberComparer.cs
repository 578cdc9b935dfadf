/*
 * Recognises a run of three three-digit integers as one number. A counter kept per search context
 * tracks consecutive three-digit matches. The first two are reported as PartialMatch so the
 * sequence can continue, and the third completes it. The third is rejected when another number
 * follows on the same line. Any result that is not partial resets the counter, and a NoMatch also
 * drops the results gathered so far.
 */
using Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
  class AustralianCompanyNumberOrAustralianTaxFileNumberComparer : CustomComparerBase
  {
    internal AustralianCompanyNumberOrAustralianTaxFileNumberComparer(string tokenCategory) : base(tokenCategory, true)
    {

    }

    public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
    {
      // The counter lives in per-search state, so parallel searches over different contexts do not
      // share it.
      var state = this.GetState<State>(searchContext);

      CompareResult result = ThreeDigitNumberComparer.EqualsPlus(searchContext, token);

      if (result == CompareResult.FullMatch)
      {
        state.PreviousThreeDigitNumbers++;
        // The first two groups are held back as partial; the third completes the match.
        if (state.PreviousThreeDigitNumbers < 3)
        {
          result = CompareResult.PartialMatch;
        }
        else if (token != null && token.Next?.HasCategory("MathNumber") == true && token.Next?.LineNumber == token.LineNumber)
        {
          // A further number on the same line means the digits belong to something longer than
          // three groups, so the whole run is refused.
          result = CompareResult.NoMatch;
        }
      }

      if (result != CompareResult.PartialMatch)
      {
        // Reset after the third group or after a miss, so the next run starts counting from one
        // again.
        state.PreviousThreeDigitNumbers = 0;
        if (result == CompareResult.NoMatch)
        {
          // Drops the partial groups already pushed, so a failed run leaves no half-matched tokens
          // behind.
          this.ReleaseAllResults(searchContext);
        }
      }

      this.PushResultIfMatch(searchContext, result);
      return result;
    }

    private static readonly IntegerLengthComparer ThreeDigitNumberComparer = new IntegerLengthComparer("Integer", false, 3);

    /// <summary>
    /// Per-search state holding how many three-digit groups in a row have matched so far.
    /// </summary>
    private class State
    {
      public int PreviousThreeDigitNumbers;
      public State()
      {
        PreviousThreeDigitNumbers = 0;
      }
    }
  }
}
