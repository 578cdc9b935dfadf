/*
 * Builds a StartComparer from the given term comparer and a shared Preposition category comparer,
 * with a repeat limit that defaults to 20. No following comparers are used.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.DocumentAnalysis.Core.Common.Comparers;
  using System.Collections.Generic;

  public class TermAdditionalNoFollowingComparer : StartComparer
  {
    private static readonly TokenComparerPlus PrepositionComparer = new TokenComparerPlus(false, "Preposition", false, false, false);

    public TermAdditionalNoFollowingComparer(TokenComparerPlus termComparer, int maxRepeats = 20)
      : base(new List<ITokenComparerPlus> { termComparer, PrepositionComparer }, maxRepeats)
    {
    }
  }
}
