/*
 * Finds currency expressions using a shared trigger tree built from currency codes, names and
 * symbols plus ordinal and cardinal number words. The base matcher gets search criteria that skip
 * punctuation (except hyphens and the underscore) and skip tokens carrying "Field". ProcessResults
 * then scans backward from each result's first token and forward from its last, looking for bare
 * numbers in the same sentence. Each run it finds is reported as a missing-currency-symbol
 * warning. The trigger tree, the sequence matchers and the lock are static, so every instance
 * shares them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Properties;

namespace Symenex.DocumentAnalysis.Core.Currency
{
  internal class CurrencyMatcher : PatternMatcherBase
  {
    private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>
    {
      "CurrencyName",
    };

    private static readonly HashSet<string> CurrencySequenceSeparators = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {"and", "or", ","};


    private static readonly object Lock = new object();

    protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;
    protected override HashSet<string> GroupSequenceExcludedPunctuations => PunctuationIgnoredExceptions;
    protected override object LockingObject => Lock;

    private static readonly HashSet<string> MatchCategories = new HashSet<string>()
    {
      "Currency",
    };

    /// <summary>
    /// The same set is the punctuation kept during search and the punctuation excluded from group
    /// sequences.
    /// </summary>
    protected static readonly HashSet<string> PunctuationIgnoredExceptions = new HashSet<string>(StringHelper.HyphenStrings)
    {
      "_",
    };

    private static TextTreeNode _textTriggers;
    protected override TextTreeNode TextTriggers { get => _textTriggers; set => _textTriggers = value; }

    private static CurrencySequenceMatchers _matchers;
    /// <summary>
    /// Created on first access, then cached in the static field for all instances.
    /// </summary>
    protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new CurrencySequenceMatchers());

    private static readonly HashSet<string> IgnoredHavingCategories = new HashSet<string>
    {
      "Field",
    };

    protected override HashSet<string> MatcherCategories => MatchCategories;

    protected override void BuildTriggers()
    {
      var categoriesExceptions = new HashSet<string>
      {
        "CurrencyCode",
      };

      var categoriesExceptionsLong = new HashSet<string>
      {
        "CurrencyName",
      };

      var categoriesExceptionsSymbol = new HashSet<string>
      {
        "CurrencySymbol",
      };      

      // Each call adds one dictionary's entries to the shared TextTriggers tree under the given
      // name, with the category set built just above.
      MergeTriggers(CacheVersion, "CurrencyCode", TextTriggers, MicroDictionaries.Shared.Currencies, categoriesExceptions, keyOrValue: EValueToList.Code, singularizeText: false);
      MergeTriggers(CacheVersion, "CurrencyName", TextTriggers, MicroDictionaries.Shared.Currencies, categoriesExceptionsLong, true, true, true, true, true, false, EValueToList.Name, false);
      MergeTriggers(CacheVersion, "CurrencySymbol", TextTriggers, MicroDictionaries.Shared.Currencies, categoriesExceptionsSymbol, keyOrValue: EValueToList.Symbol, singularizeText: false);

      categoriesExceptions = new HashSet<string>
      {
        "OrdinalNumber",
      };
      MergeTriggers(CacheVersion, "OrdinaryNumbers", TextTriggers, MicroDictionaries.Shared.OrdinalNumbers, categoriesExceptions, singularizeText: false);

      categoriesExceptions = new HashSet<string>
      {
        "CardinalNumber",
      };
      MergeTriggers(CacheVersion, "CardinalNumbers", TextTriggers, MicroDictionaries.Shared.CardinalNumbers, categoriesExceptions, singularizeText: false);

    }

    protected override SearchCriteria SearchCriteria => new SearchCriteria(
      categoriesRequired:null,
      punctuationIgnored: true,
      categoriesIgnored: IgnoredHavingCategories,
      singleLineRestriction:false,
      punctuationIgnoredExceptions: PunctuationIgnoredExceptions
      );

    /// <summary>
    /// New results go into a separate list and are appended after the loop, because adding to
    /// results while enumerating it would throw. A single-token result is only scanned backward;
    /// longer ones are scanned backward from the first token and forward from the last.
    /// </summary>
    public void ProcessResults(List<TokenResult> results)
    {
      if (results==null||results.Count<=0) return;

      var newResults = new List<TokenResult>();

      foreach (var matchResult in results)
      {
        if (matchResult?.Tokens == null) continue;

        var tokensCount = matchResult.Tokens.Count;
        if (tokensCount > 0)
        {
          var matchToken = matchResult.Tokens[0];

          FindNearByCurrencies(matchToken, false, newResults);

          if (tokensCount > 1)
          {
            matchToken = matchResult.Tokens[tokensCount - 1];

            FindNearByCurrencies(matchToken, true, newResults);
          }
        }
      }

      results.AddRange(newResults);
    }

    /// <summary>
    /// Walks away from matchToken one token at a time, collecting numbers into runs split by "and",
    /// "or" and ",". Forward example: ", 20 and 30 ." — the comma has nothing to flush, 20 is
    /// collected, "and" flushes [20], 30 is collected, "." stops the walk, and [30] is flushed at
    /// the end.
    /// </summary>
    private void FindNearByCurrencies(ISequentialToken matchToken, bool forward, List<TokenResult> results)
    {
      if (matchToken == null) return;

      var currencyToken = forward ? matchToken.Next : matchToken.Previous;

      var tokens = new List<IToken>();
      var isPreviousCurrencyConnector = false;

      while (currencyToken != null)
      {
        // A sentence boundary, or a token already tagged Currency (including one tagged by an
        // earlier scan), ends the walk.
        if (currencyToken.SentenceNumber != matchToken.SentenceNumber || currencyToken.HasCategory("Currency")) break;

        if (CurrencySequenceSeparators.Contains(currencyToken.Text))
        {
          isPreviousCurrencyConnector = true;

          if (tokens.Count > 0)
          {
            AddTokenResult(results, tokens, forward);
            tokens = new List<IToken>();
          }
        }
        else if (currencyToken.HasCategory("Negotiable") || (!currencyToken.HasCategory("CardinalNumber") && !(currencyToken.HasCategory("MathNumber") && isPreviousCurrencyConnector))) 
          break;
        else
        {
          // Reached only for a non-Negotiable CardinalNumber, or a MathNumber right after a
          // separator; anything else has already stopped the walk.
          tokens.Add(currencyToken);
          isPreviousCurrencyConnector = false;
        }

        currencyToken = forward ? currencyToken.Next : currencyToken.Previous;
      }

      // Flushes the run open when the walk stopped or ran out of tokens; an empty run adds
      // nothing.
      AddTokenResult(results, tokens, forward);
    }

    private void AddTokenResult(List<TokenResult> results, List<IToken> tokens, bool forward)
    {
      if (tokens != null && tokens.Count > 0)
      {
        // A backward walk collects tokens in reverse order, so they are flipped back to reading
        // order.
        if (!forward) tokens.Reverse();

        results.Add(new TokenResult(tokens, string.Empty, Resources.WarningMessageTitle, Resources.CurrencySymbolMissingMessage,  TokenResultSeverity.Warning));
        // Tagging them "Currency" makes later walks stop at these tokens instead of reporting them
        // again.
        Token.AddCategory(tokens, MatcherCategories);
      }
    }
  }
}
