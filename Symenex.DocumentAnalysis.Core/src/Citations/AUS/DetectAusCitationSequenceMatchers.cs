/*
 * Translates the placeholder names used in the Australian citation patterns into token comparers,
 * which the base sequence matcher then runs over a document's tokens. Most placeholders become a
 * TokenComparerPlus that looks for a token category such as AusCourtName. Those category names
 * must agree with the ones DetectAusCitationsMatcher attaches when it builds its triggers. Page
 * and paragraph placeholders use the small comparers declared below. Two of them match a fixed
 * sequence as a group. The other two read how many results the search context already holds to
 * decide which token they expect next.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Legislations;
using Symenex.DocumentAnalysis.Core.Legislations.AUS;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS  
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
  /// <summary>
  /// Pattern source and placeholder lookup for Australian citations; any text not handled here goes
  /// to CitationSequenceMatcherBase.
  /// </summary>
  internal class DetectAusCitationSequenceMatchers: CitationSequenceMatcherBase
  {
    /// <summary>
    /// Expression-bodied, so ReplaceQuotes runs over Shared.AusCitationPatterns on every access.
    /// </summary>
    protected override IEnumerable<string> Patterns => ReplaceQuotes(Shared.AusCitationPatterns);

    /// <summary>
    /// Matches tokenCondition.Text against each placeholder with an ordinal, case-insensitive
    /// comparison, so "courtname" and "CourtName" select the same comparer, and the first branch
    /// that matches wins. Each call builds a new comparer, and comparerCount is used only by the
    /// base fallback.
    /// </summary>
    protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
      {
      ITokenComparerPlus comparer;
      if (String.Compare(tokenCondition.Text, "NameOfAct", StringComparison.OrdinalIgnoreCase) == 0)
        {
        // Unlike the other category branches, this one passes false where they pass Optional, so
        // the pattern's Optional setting never reaches the act-name comparer.
        comparer = new TokenComparerPlus(false, "AusLegislationNameOfAct", false, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "CourtAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TokenComparerPlus(false, "AusCourtAbbreviation", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "CourtName", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TokenComparerPlus(false, "AusCourtName", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "ReporterAbbreviation", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TokenComparerPlus(false, "AusReporterAbbreviation", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "ReporterName", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TokenComparerPlus(false, "AusReporterName", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "RegnalYear", StringComparison.OrdinalIgnoreCase) == 0)
        {
        // Reuses the UkRegnalYear category, which DetectAusCitationsMatcher also uses when it
        // merges Shared.UkRegnalYears, so both names must stay in step.
        comparer = new TokenComparerPlus(false, "UkRegnalYear", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "StartingPageWithParagraphMark", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new Legislations.AUS.StartingPageWithParagraphMarkComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "AdditionToStartingPage", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new Legislations.AUS.AdditionToStartingPageComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "PinpointPages", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new Legislations.AUS.PinpointPagesComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "PinpointParagraphs", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new Legislations.AUS.PinpointParagraphsComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "PinpointReference", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new PinpointReferenceComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "TextBeforeDate", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TextBeforeDateComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "CourtOfAppealInParentheses", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new CourtOfAppealInParenthesesComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "AusParentheticalClause", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new TokenComparerPlus(false, "AusParentheticalClause", Optional, true, false);
        }
      else if (String.Compare(tokenCondition.Text, "CourtNameInParentheses", StringComparison.OrdinalIgnoreCase) == 0)
        {
        comparer = new CourtNameInParenthesesComparer(Optional);
        }
      else if (String.Compare(tokenCondition.Text, "AuthorAndLegislationTitle", StringComparison.OrdinalIgnoreCase) == 0)
        {
        // Uses the four-argument overload and passes false where the other category branches pass
        // true. OnPatternMatch later searches the match for this same AusAuthorAndLegislationTitle
        // category.
        comparer = new TokenComparerPlus(false, "AusAuthorAndLegislationTitle", Optional,false);
        }
      else
        {

        // New placeholders must be added as a branch before this fallback, or the base resolves
        // them.
        comparer = base.GetComparer(tokenCondition, comparerCount);
        }
      return comparer;

      }
    }

  /// <summary>
  /// Matches a paragraph sign, an integer, a hyphen and another integer, in that order, as one
  /// group.
  /// </summary>
  internal class StartingPageWithParagraphMarkComparer: GroupComparer
    {
    private static readonly TokenComparerPlus ParagraphSignTextComparer = new TokenComparerPlus(Characters.ParagraphSign.ToString(), StringComparison.OrdinalIgnoreCase, false, false);

    private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false);
    
    private static readonly ITokenComparerPlus HyphenTextComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);

    /// <summary>
    /// Static and shared by every instance; NumberComparer appears twice, so both integer positions
    /// use the same object.
    /// </summary>
    private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
        {
        ParagraphSignTextComparer,
        NumberComparer,
        HyphenTextComparer,
        NumberComparer
        };

    public StartingPageWithParagraphMarkComparer(bool optional)
      : base(Comparers, optional)
      {
      }
    }

  /// <summary>
  /// Matches a comma followed by two integers as one group, built the same way as the comparer
  /// above.
  /// </summary>
  internal class AdditionToStartingPageComparer: GroupComparer
    {
    private static readonly ITokenComparerPlus CommaTextComparer = LegislationSequenceMatcherBase.GetCommaTextComparer(false);

    private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false);

    private static readonly List<ITokenComparerPlus> Comparers = new List<ITokenComparerPlus>
        {
        CommaTextComparer,
        NumberComparer,
        NumberComparer
        };

    public AdditionToStartingPageComparer(bool optional)
      : base(Comparers, optional)
      {
      }
    }

  /// <summary>
  /// Matches one page number or a page range such as 12-15, one token per call.
  /// </summary>
  internal class PinpointPagesComparer: CustomComparerBase
    {
    private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false);
    private static readonly ITokenComparerPlus HyphenComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);
    internal PinpointPagesComparer(bool optional) : base("Integer", true)
      {
      Optional = optional;
      }

    /// <summary>
    /// The step comes from GetResultsCount, and every result is handed to PushResultIfMatch so the
    /// count can advance. Traced on "12-15": "12" at step 0 gives FullMatch|PartialMatch, "-" gives
    /// PartialMatch, and "15" gives FullMatch. Step 3 and later, or a token of the wrong kind, give
    /// NoMatch.
    /// </summary>
    public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
      {
      var result = CompareResult.NoMatch;
      switch (GetResultsCount(searchContext))
        {
        case 0:
          if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            // Both flags let a lone number count as a complete pinpoint while still leaving room
            // for a hyphen and a second number.
            result = (CompareResult.FullMatch | CompareResult.PartialMatch);
            }
          break;

        case 1:
          if (HyphenComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;

        case 2:
          if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result =  CompareResult.FullMatch;
            }
          break;
        }
      PushResultIfMatch(searchContext, result);
      return result;
      }
    }

  /// <summary>
  /// Matches a bracketed paragraph such as [12] or a range such as [12]-[15], using the same
  /// result-count stepping as PinpointPagesComparer.
  /// </summary>
  internal class PinpointParagraphsComparer: CustomComparerBase
    {
    private static readonly TokenComparerPlus NumberComparer = new TokenComparerPlus(false, "Integer", false, false);
    private static readonly ITokenComparerPlus HyphenComparer = LegislationSequenceMatcherBase.GetHyphenTextComparer(false);

    private static readonly TokenComparerPlus OpenBracketTextComparer = new TokenComparerPlus("[", StringComparison.OrdinalIgnoreCase, false);
    private static readonly TokenComparerPlus CloseBracketTextComparer = new TokenComparerPlus("]", StringComparison.OrdinalIgnoreCase, false);
    internal PinpointParagraphsComparer(bool optional)
      : base(true, OpenBracketTextComparer.Texts,
      true)
      {
      Optional = optional;
      }

    /// <summary>
    /// Steps 0 to 2 expect "[", an integer and "]"; steps 3 to 6 expect "-", "[", an integer and
    /// "]". Traced on "[12]-[15]": "[" and "12" give PartialMatch, "]" gives
    /// FullMatch|PartialMatch, then "-", "[" and "15" give PartialMatch and the last "]" gives
    /// FullMatch.
    /// </summary>
    public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
      {
      var result = CompareResult.NoMatch;
      switch (GetResultsCount(searchContext))
        {
        case 0:
          if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;

        case 1:
          if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;
        case 2:
          if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            // Closing the first bracket completes a single-paragraph pinpoint but keeps the match
            // open for a range.
            result = (CompareResult.FullMatch | CompareResult.PartialMatch);
            }
          break;

        case 3:
          if (HyphenComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;
        case 4:
          if (OpenBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;

        case 5:
          if (NumberComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.PartialMatch;
            }
          break;
        case 6:
          if (CloseBracketTextComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
            result = CompareResult.FullMatch;
            }
          break;
        }
      PushResultIfMatch(searchContext, result);
      return result;
      }
    }
}
