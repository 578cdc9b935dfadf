/*
 * Adds span helpers on TokenResult that use the Ids of its first and last tokens. They also extend
 * a result's text with above/below reference keywords that follow it on the same line.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Extensions
{
  public static class TokenResultExtensions
  {
    /// <summary>
    /// The space character is cached as a string for use as the separator in Append.
    /// </summary>
    private static string SPACE = Characters.Space.ToString();

    /////////////////////////////////////////////////////////////////////
    public static bool Contains(this TokenResult tokenContaining, TokenResult tokenContained)
    {
      // Containment compares only the Id range: a result spanning tokens 5..9 contains one
      // spanning 6..9. An empty or null Tokens list on either side gives false.
      if ((tokenContaining.Tokens != null) && (tokenContained.Tokens != null) && 
          (tokenContaining.Tokens.Count > 0) && (tokenContained.Tokens.Count > 0) &&
          (tokenContaining.FirstTokenId() <= tokenContained.FirstTokenId()) &&
          (tokenContaining.LastTokenId() >= tokenContained.LastTokenId()))
        return true;

      return false;
    }

    /////////////////////////////////////////////////////////////////////
    public static int FirstTokenId(this TokenResult tokenResult)
    {
      // -1 is returned when there are no tokens.
      if ((tokenResult.Tokens != null) && (tokenResult.Tokens.Count > 0))
        return tokenResult.Tokens[0].Id;

      return -1;
    }

    /////////////////////////////////////////////////////////////////////
    public static int LastTokenId(this TokenResult tokenResult)
    {
      if ((tokenResult.Tokens != null) && (tokenResult.Tokens.Count > 0))
        return tokenResult.Tokens[tokenResult.Tokens.Count - 1].Id;

      return -1;
    }

    /////////////////////////////////////////////////////////////////////
    public static void ApplyAboveBelowLogic(this List<TokenResult> tokenResults)
    {
      if (tokenResults == null)
        return;

      // Results with no tokens are skipped because they have no last token to walk from.
      foreach (var tokenResult in tokenResults)
      {
        if ((tokenResult.Tokens == null) || (tokenResult.Tokens.Count == 0))
          continue;

        var lastTokenInTokenResult = tokenResult.Tokens.Last();
        // The walk goes forward from the last token and stops at the end of that token's line.
        for (var token = lastTokenInTokenResult.Next;
              (token != null) && (token.LineNumber == lastTokenInTokenResult.LineNumber);
              token = token.Next)
        {
          // Appending stops at the first token that is in neither the above set nor the below set.
          if (!MicroDictionaries.Shared.ReferenceDirectionDependentAboveKeywords.Contains(token.Text) && 
              !MicroDictionaries.Shared.ReferenceDirectionDependentBelowKeywords.Contains(token.Text))
            break;

          // If the text already ends with the token, for example "see below" followed by "below",
          // the walk stops rather than repeat it.
          if (tokenResult.Text.EndsWith(token.Text))
            break;

          tokenResult.Text = tokenResult.Text.Append(token.Text, SPACE);
        }
      }
    }
  }
}
