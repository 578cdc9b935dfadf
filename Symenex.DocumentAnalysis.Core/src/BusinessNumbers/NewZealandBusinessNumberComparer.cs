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
        // Checks only the length and the prefix "94"; no checksum is computed. For example,
        // 9429041234567 passes.
        return nzbn?.Length == 13 && nzbn[0] == '9' && nzbn[1] == '4';
      }
    }
  }
}
