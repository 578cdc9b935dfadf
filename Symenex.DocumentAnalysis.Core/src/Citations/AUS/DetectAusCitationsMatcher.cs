/*
 * Finds Australian citations. Trigger texts for act names, courts, reporters, regnal years and
 * parenthetical clauses are loaded under the categories the Australian sequence matchers ask for.
 * The matcher then runs those patterns and turns each match that holds an author-and-title part
 * into a result tagged AusCitation and Citation. The trigger tree, the sequence matchers and the
 * lock are static, so all instances share them.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using Resources = Symenex.DocumentAnalysis.Core.Properties.Resources;

namespace Symenex.DocumentAnalysis.Core.Citations.AUS
  {
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
  internal class DetectAusCitationsMatcher: PatternMatcherBase
    {
    private static readonly object Lock = new object();
    private static readonly HashSet<string> MatchCategories = new HashSet<string>
      {
        "AusCitation",
        "Citation"
      };

    private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.CitationReferencesAus].GroupNameId;

    /// <summary>
    /// Static storage behind TextTriggers; BuildTriggers merges into this single shared tree.
    /// </summary>
    private static TextTreeNode _textTriggers;
    private static DetectAusCitationSequenceMatchers _matchers;

    protected override object LockingObject => Lock;

    protected override TextTreeNode TextTriggers
      {
      get { return _textTriggers; }
      set { _textTriggers = value; }
      }

    /// <summary>
    /// Each category merged here must match one that a comparer in
    /// DetectAusCitationSequenceMatchers asks for, or that placeholder finds no tokens.
    /// </summary>
    protected override void BuildTriggers()
      {
      var aliasCategories = new HashSet<string> { "AusLegislationNameOfAct" };
      MergeTriggers(CacheVersion, "AusLegislationActs", TextTriggers, Shared.AusLegislationActs, aliasCategories, true, false);

      var alias = new HashSet<string> { "AusCourtAbbreviation" };
      var aliasAppend = new HashSet<string> { "AusCourtName" };
      // Court keys are merged one by one as AusCourtAbbreviation. The whole AusCourtNames
      // dictionary is then merged again as AusCourtName with EValueToList.Append. The reporter
      // block below repeats this pattern.
      foreach (var aCourt in Shared.AusCourtNames)
        {
        MergeTriggers(TextTriggers, aCourt.Key, alias, true, false);
        }
      MergeTriggers(CacheVersion, "AusCourtNames", TextTriggers, Shared.AusCourtNames, aliasAppend, true, false, true, true, true, false, EValueToList.Append, false);


      var alias2 = new HashSet<string> { "AusReporterAbbreviation" };
      var alias3 = new HashSet<string> { "AusReporterName" };
      foreach (var aAbb in Shared.AusReporterAbbreviations)
        {
        MergeTriggers(TextTriggers, aAbb.Key, alias2, true, false);
        }
      MergeTriggers(CacheVersion, "AusReporterNames", TextTriggers, Shared.AusReporterAbbreviations, alias3, true, false, true, true, true, false, EValueToList.Append, false);


      var aliasCategories2 = new HashSet<string> { "UkRegnalYear" };
      MergeTriggers(CacheVersion, "UkRegnalYears", TextTriggers, Shared.UkRegnalYears, aliasCategories2, true, false);

      var aliasCategories3 = new HashSet<string> { "AusParentheticalClause" };
      MergeTriggers(CacheVersion, "AusParentheticalClauses", TextTriggers, Shared.AusParentheticalClauses, aliasCategories3, true, false);
      }

    protected override SequenceMatcherBase SequenceMatchers
      {
      get
        {
        // Created on first use and kept in a static field, so every instance shares one set of
        // sequence matchers.
        if (_matchers == null)
          {
          _matchers = new DetectAusCitationSequenceMatchers();
          }
        return _matchers;
        }
      }

    protected override SearchCriteria SearchCriteria => new SearchCriteria();

    protected override HashSet<string> MatcherCategories => MatchCategories;

    protected override string GroupNameId => GrpName;


    /// <summary>
    /// Works on a copy of searchResults.Match, so trimming the end leaves the list held by
    /// searchResults unchanged. It returns null when no author-and-title span is found, so that
    /// match yields no citation.
    /// </summary>
    protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
      {
      TokenResult result = null;
      var matches = searchResults.GetSequenceMatchers();

      var match = new List<ISequentialToken>(searchResults.Match);
      if (DetectCitationsMatcher.TryToFindAuthorAndTitle(matches, match, "AusAuthorAndLegislationTitle"))
        {
        DetectCitationsMatcher.RemoveUnnecessaryTokenFromTheEnd(match,matches);
        Token.AddCategory(match, MatcherCategories);
        result = new TokenResult(new List<IToken>(match), GroupNameId, message: Resources.CitationMessage);
        }
      return result;
      }

    /// <summary>
    /// The base fills the list first. The case-name extension and the "(" lookup then add to that
    /// same list and share categoryId by reference.
    /// </summary>
    protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
      {
      base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
      DetectCitationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
      TokenSequenceMatcherHelper.PopulateTokensToProcess(sortedTokensByText,"(",null,tokens);

      }

    }
  }
