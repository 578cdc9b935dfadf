/*
 * Picks the tokens to process from tokens grouped by text. It either matches them against a
 * trigger tree or forces categories onto all tokens of one text.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Helpers
{
  public static class TokenSequenceMatcherHelper
  {
    /// <summary>
    /// A text key missing from the trigger's children is retried with plural and possessive endings
    /// removed, and skipped if that also fails. Tokens accepted by MarkMatches are added, filtered
    /// by addTokensWithTheseCategoriesOnly when it is given.
    /// </summary>
    public static void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, TextTreeNode triggers,
      List<ISequentialTokenPlus> tokens, bool ignorePunctuation, ref int categoryId,
      HashSet<string> addTokensWithTheseCategoriesOnly = null, HashSet<string> addGroupSequenceForTheseCategories = null,
      HashSet<string> excludedPunctuationFromGroupSequence = null
      )
    {

      foreach (var kvp in sortedTokensByText)
      {
        var key = kvp.Key;

        if (!triggers.Children.TryGetValue(key, out var trigger))
        {
          key = NaturalWordHelper.RemovePluralAndPossessive(key);

          if (!triggers.Children.TryGetValue(key, out trigger)) continue;
        }

        foreach (var token in kvp.Value)
        {
          if (TextTreeNode.MarkMatches(trigger, token, ignorePunctuation, ref categoryId, null, 0, true, addGroupSequenceForTheseCategories, excludedPunctuationFromGroupSequence))
          {
            if (addTokensWithTheseCategoriesOnly == null || token.HasCategory(addTokensWithTheseCategoriesOnly))
              tokens.Add(token);
          }

          // Incremented for every token, matched or not, and passed by reference so the caller's
          // counter keeps advancing across calls.
          categoryId++;
        }
      }
    }

    /// <summary>
    /// Uses the same key fallback; every token under the key gets forcedTokenCategories with no
    /// further test. Nothing is added when neither form of the key is present.
    /// </summary>
    public static void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, string key, HashSet<string> forcedTokenCategories, List<ISequentialTokenPlus> tokens)
    {
      if (!sortedTokensByText.TryGetValue(key, out var textAllTokens))
      {
        key = NaturalWordHelper.RemovePluralAndPossessive(key);

        if (!sortedTokensByText.TryGetValue(key, out textAllTokens))
          return;
      }

      foreach (var token in textAllTokens)
      {
        token.AddCategories(forcedTokenCategories);
        tokens.Add(token);
      }
    }
  }
}
