/*
 * Supplies the fraction pattern matcher. It has an empty trigger tree, the single category
 * "Fraction" and a FractionSequenceMatcher that is created on first use and whose patterns drive
 * the match.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Measurements.Fractions
{
  internal class FractionPatternMatcher : PatternMatcherBase
  {
    #region Members
    private FractionSequenceMatcher _matchers;
    #endregion
    
    #region Properties
    protected override TextTreeNode TextTriggers { get; set; }

    protected override object LockingObject { get; } = new object();
    #endregion

    #region Private Subroutines (Methods)
    protected override void BuildTriggers()
    {
      // Triggers are built only once per instance, and later calls keep the existing tree. Nothing
      // is merged into it here, so the tree stays empty.
      if (TextTriggers == null)
      {
        TextTriggers = new TextTreeNode();
      }
    }

    protected override HashSet<string> MatcherCategories => new HashSet<string> { "Fraction" };

    protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new FractionSequenceMatcher());

    protected override SearchCriteria SearchCriteria => new SearchCriteria();
    #endregion
  }
}
