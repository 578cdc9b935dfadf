/*
 * Checks an Australian Business Number given as a list of digits: it copies the digits into a
 * working list, weights the first eleven positions, sums them and returns true only when the
 * weighted sum divides evenly by 89. The caller's list is not changed.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
  internal class AustralianBusinessNumberValidator : IAustralianBusinessNumberValidator
  {
    // source: https://www.ato.gov.au/General/ABN/How-to-check-if-an-existing-ABN-is-valid/
    public bool Validate(List<int> digits)
    {
      var weightedNumbers = new List<int>();
      foreach (int d in digits)
        weightedNumbers.Add(d);

      // Needs at least eleven digits, or the indexer throws. The first digit becomes (d - 1) * 10,
      // and index 1 keeps weight 1. For example, 10000001004 gives 0 + 1*13 + 4*19 = 89, which
      // passes.
      weightedNumbers[0] = weightedNumbers[0] - 1;
      weightedNumbers[0] = weightedNumbers[0] * 10;
      weightedNumbers[2] = weightedNumbers[2] * 3;
      weightedNumbers[3] = weightedNumbers[3] * 5;
      weightedNumbers[4] = weightedNumbers[4] * 7;
      weightedNumbers[5] = weightedNumbers[5] * 9;
      weightedNumbers[6] = weightedNumbers[6] * 11;
      weightedNumbers[7] = weightedNumbers[7] * 13;
      weightedNumbers[8] = weightedNumbers[8] * 15;
      weightedNumbers[9] = weightedNumbers[9] * 17;
      weightedNumbers[10] = weightedNumbers[10] * 19;

      int weightedSum = 0;
      for (int i = 0; i < 11; i++)
        weightedSum = weightedSum + weightedNumbers[i];

      return (weightedSum % 89) == 0;
    }
  }
}
