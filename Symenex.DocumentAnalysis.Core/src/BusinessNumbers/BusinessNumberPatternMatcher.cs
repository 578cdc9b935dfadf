/*
 * Turns matched business-number sequences into token results. The sequences come from the lazily
 * created sequence matcher, and no text triggers are built. For each match, the matched tokens are
 * copied into a TokenResult, tagged with the category AustralianBusinessNumber and labelled with
 * helper text. The label is chosen from the comparer types in the first matched sequence, which
 * can be ABN, NZBN or ACN/TFN. Every kind of number receives the same category; only the helper
 * text tells them apart.
 */
using Symenex.DocumentAnalysis.Core.Citations.US.DocketNumber;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
  class BusinessNumberPatternMatcher : PatternMatcherBase
  {
    public BusinessNumberPatternMatcher()
    { }

    /// <summary>
    /// Each instance creates its own lock object.
    /// </summary>
    protected override object LockingObject { get; } = new Object();

    protected override TextTreeNode TextTriggers { get; set; }

    /// <summary>
    /// Left empty: matching is driven by the sequence matchers rather than by trigger words.
    /// </summary>
    protected override void BuildTriggers()
    { }

    protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
    {
      // The matched tokens are copied into a new list so the result does not share the search's
      // own collection.
      var members = new List<ISequentialToken>(searchResults.Match);
      var helperText = GetTokenResultHelperText(searchResults);

      var tokenResult = new TokenResult(
        new List<IToken>(members),
        GroupNameId,
        null,
        helperText);

      // Tags the member tokens themselves, so later matchers can see them as part of a business
      // number.
      Token.AddCategory(members, MatcherCategories);

      return tokenResult;
    }

    /// <summary>
    /// A new set is built on every access.
    /// </summary>
    protected override HashSet<string> MatcherCategories => new HashSet<string> { "AustralianBusinessNumber" };

    private BusinessNumberSequenceMatcher _matchers;
    /// <summary>
    /// Created on first access and reused by this instance afterwards.
    /// </summary>
    protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new BusinessNumberSequenceMatcher());

    protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null, false, null);

    private static string GetTokenResultHelperText(SearchResults searchResults)
    {
      string helperText = string.Empty;
      // Only the first matched sequence is inspected. A null searchResults leaves the matcher
      // null, and the text stays empty.
      TokenSequenceMatcherPlus tokenSequenceMatcher = searchResults?.MatchedSequences.FirstOrDefault().Key;
      if (tokenSequenceMatcher != null && tokenSequenceMatcher.Comparers?.Count > 0)
      {
        // The first comparer of a recognised type decides the label. If no comparer is recognised,
        // the helper text remains the empty string.
        foreach (var comparer in tokenSequenceMatcher.Comparers)
        {
          if (comparer != null)
          {
            if (comparer is AustralianBusinessNumberComparer)
            {
              helperText = "Australian Business Number (ABN)";
              break;
            }
            else if (comparer is NewZealandBusinessNumberComparer)
            {
              helperText = "New Zealand Business Number (NZBN)";
              break;
            }
            else if (comparer is AustralianCompanyNumberOrAustralianTaxFileNumberComparer)
            {
              helperText = "Australian Company Number (ACN) or Australian Tax File Number (TFN)";
              break;
            }
          }
        }
      }

      return helperText;
    }
  }
}
