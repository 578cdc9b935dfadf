/*
 * Matches measurements. It merges unit-of-measurement and magnitude-modifier triggers into the
 * trigger tree and lets MeasurementSequenceMatcher test token sequences. Each match becomes a
 * TokenResult carrying the measurement message, and its tokens are tagged with the "Measurement"
 * category.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Measurements
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
  internal class MeasurementPatternMatcher : PatternMatcherBase
  {
    #region Members
    private MeasurementSequenceMatcher _matchers;
    #endregion
    
    #region Properties
    protected override TextTreeNode TextTriggers { get; set; }

    protected override object LockingObject { get; } = new object();
    #endregion
    
    #region Private Subroutines (Methods)
    protected override void BuildTriggers()
    {
      var categories = new HashSet<string>();
      categories.Add("UnitOfMeasurement");
      // Unit triggers get the category "UnitOfMeasurement", which the measurement engine reads
      // later to find the trailing unit of a result.
      MergeTriggers(CacheVersion, "UnitOfMeasurement", Triggers, Shared.UnitsOfMeasurement, categories, false, true, true, false);
      // A fresh set keeps the magnitude modifiers from also being tagged as units of measurement.
      categories = new HashSet<string>();
      categories.Add("MagnitudeModifier");
      MergeTriggers(CacheVersion, "MeasurementMagnitudeModifier", Triggers, Shared.MeasurementMagnitudeModifier, categories);
    }

    protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
    {
      // The match is copied into a new list, so the searchResults list itself is not changed while
      // the same token objects go to the result and to AddCategory.
      var matchTokens = new List<ISequentialToken>(searchResults.Match);

      var result = new TokenResult(new List<IToken>(matchTokens), GroupNameId, null, Resources.MeasurementMessage);

      matchTokens.AddCategory(MatcherCategories);

      return result;
    }

    /// <summary>
    /// A new set is built on every access, so callers cannot alter a shared instance.
    /// </summary>
    protected override HashSet<string> MatcherCategories => new HashSet<string> { "Measurement" };

    protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new MeasurementSequenceMatcher());

    protected override SearchCriteria SearchCriteria => new SearchCriteria();
    #endregion
  }
}
