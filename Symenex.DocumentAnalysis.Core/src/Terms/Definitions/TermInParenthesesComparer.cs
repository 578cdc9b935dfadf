/*
 * Wraps a term comparer in a group of three comparers: a literal "(", the term, and a literal ")".
 * The private constructor means instances come only from Initialize, which passes the optional
 * flag to GroupComparer.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.DocumentAnalysis.Core.Common.Comparers;
  using System.Collections.Generic;

  internal class TermInParenthesesComparer : GroupComparer
  {
    /// <summary>
    /// The parentheses are matched as text with OrdinalIgnoreCase.
    /// </summary>
    private static readonly TokenComparerPlus OpenParenthesisTextComparer = new TokenComparerPlus("(", System.StringComparison.OrdinalIgnoreCase, false, false);
    private static readonly TokenComparerPlus CloseParenthesisTextComparer = new TokenComparerPlus(")", System.StringComparison.OrdinalIgnoreCase, false, false);

    private TermInParenthesesComparer(List<ITokenComparerPlus> comparers, bool optional)
      : base(comparers, optional)
    {
    }

    public static TermInParenthesesComparer Initialize(ITokenComparerPlus termComparer, bool optional)
    {
      return new TermInParenthesesComparer(new List<ITokenComparerPlus> { OpenParenthesisTextComparer, termComparer, CloseParenthesisTextComparer }, optional);
    }
  }
}
