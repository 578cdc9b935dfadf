using Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
  /// <summary>
  /// Matches a single 13-digit integer token that passes the NZBN check.
  /// </summary>
  class NewZealandBusinessNumberComparer : CustomComparerBase
  {
    private static readonly IntegerLengthComparer ThirteenDigitNumberComparer = new IntegerLengthComparer("Integer", false, 13);
    private readonly INewZealandBusinessNumberValidator _validator;

    internal NewZealandBusinessNumberComparer(string tokenCategory, INewZealandBusinessNumberValidator validator = null) : base(tokenCategory, false)
    {
      // Validator can be injected; if none is given, the shared prefix check is used.
      _validator = validator ?? DefaultValidator;
    }

    public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
    {
      var result = ThirteenDigitNumberComparer.EqualsPlus(searchContext, token);
      if (result == CompareResult.FullMatch)
      {
        // A null token text fails the check, so the result falls back to NoMatch.
        if (_validator.Validate(token?.Text) == false)
        {
          result = CompareResult.NoMatch;
        }
      }
      
      this.PushResultIfMatch(searchContext, result);
      return result;
    }

    private static readonly INewZealandBusinessNumberValidator DefaultValidator = new NewZealandBusinessNumberValidator();

    internal class NewZealandBusinessNumberValidator : INewZealandBusinessNumberValidator
    {
      public bool Validate(string nzbn)
      {
        // Checks the length, the prefix "94" and the GS1 check digit: with the digits weighted
        // 1, 3, 1, 3, ... from the left, the sum divides by 10. For example, 9429041234563
        // passes and 9429041234567 does not.
        int sum = 0;
        for (int i = 0; i < (nzbn?.Length ?? 0); i++)
          sum += (nzbn[i] - '0') * (i % 2 == 0 ? 1 : 3);
        return nzbn?.Length == 13 && nzbn[0] == '9' && nzbn[1] == '4' && sum % 10 == 0;
      }
    }
  }
}
