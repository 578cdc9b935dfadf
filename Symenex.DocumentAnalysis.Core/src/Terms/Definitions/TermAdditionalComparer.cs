/*
 * Builds a StartAndFollowedByComparer whose starting comparers are the given term comparer
 * followed by a shared Preposition category comparer. It passes on the following comparers and a
 * repeat limit that defaults to 20.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.DocumentAnalysis.Core.Common.Comparers;
  using System.Collections.Generic;

  public class TermAdditionalComparer : StartAndFollowedByComparer
  {
    private static readonly TokenComparerPlus PrepositionComparer = new TokenComparerPlus(false, "Preposition", false, false, false);

    public TermAdditionalComparer(TokenComparerPlus termComparer, List<ITokenComparerPlus> followingComparers, int maxRepeats = 20)
      : base(new List<ITokenComparerPlus> { termComparer, PrepositionComparer }, followingComparers, maxRepeats)
    {
    }
  }
}
