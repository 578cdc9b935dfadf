/*
 * Finds Oxford comma suggestions. Process first drops comma tokens that fail the sentence-start
 * checks and then hands the rest to the base processing with the shared suggestion sequence
 * matcher. OnPatternMatch trims or rejects matches that run into a following OCH token, tags the
 * kept tokens "OCS" and marks the token before the last OCT token in each text source.
 * ApplySecondaryLogic keeps results that are not directly followed on the same line by another OCS
 * token. The lock and the sequence matcher are static, so all instances share them.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
  public class OxfordCommaMatcherSuggestions : OxfordCommaMatcherBase
  {
    #region Members
    private static readonly object Lock = new object();
    private static OxfordCommaSequenceMatchersSuggestions _matchers;
    private static readonly HashSet<string> MatchCategories = new HashSet<string> { "OCS" };
    #endregion

    #region Properties
    protected override object LockingObject => Lock;

    protected override SequenceMatcherBase SequenceMatchers => _matchers ?? (_matchers = new OxfordCommaSequenceMatchersSuggestions());

    protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
    {
      var matchTokens = new List<ISequentialToken>(searchResults.Match);

      #region Logic to prevent OCU from occurring on the first part; only the second part
      // Trimming applies only when the token after the match is OCH. A match ending on a non-OCH
      // token there is rejected, and one ending on OCH loses trailing OCH tokens until one is
      // preceded by an OCT token. Example: for a, b(OCH), c(OCH) followed by an OCH token, with no
      // OCT before b or c, both are removed, one token is left and null is returned.
      if (matchTokens.Count > 0 && matchTokens[matchTokens.Count - 1].Next != null && matchTokens[matchTokens.Count - 1].Next.HasCategory("OCH"))
      {
        if (matchTokens[matchTokens.Count - 1].HasCategory("OCH"))
        {
          while (matchTokens.Count > 1 && matchTokens[matchTokens.Count - 1].HasCategory("OCH") && !matchTokens[matchTokens.Count - 1].Previous.HasCategory("OCT"))
          {
            matchTokens.RemoveAt(matchTokens.Count - 1);
          }

          if (matchTokens.Count <= 1)
          {
            return null;
          }
        }
        else
        {
          return null;
        }
      }
      #endregion
      
      var result = new TokenResult(new List<IToken>(matchTokens), GroupNameId, null, Resources.OxfordCommaSuggestionMessage)
      {
        GroupName = MicroEngineGroupNames.GroupsByGroup[EGroupName.OxfordComma].GroupName
      };

      matchTokens.AddCategory(MatcherCategories);

      // The mark and the fixed Oxford comma text are set only when the result has text sources.
      if (result.TextSources != null)
      {
        SetMarkProperty(result);
        result.Text = Resources.OxfordCommaText;
      }

      return result;
    }

    /// <summary>
    /// For each text source with at least two tokens, scans from the end. The first OCT token found
    /// arms the search, and the next non-OCT token before it becomes Mark. Example: x, y, t(OCT), z
    /// scans z (ignored, since nothing is armed), then t (armed), then sets Mark to y. Sources with
    /// no OCT token, or whose OCT tokens reach the start, keep their Mark.
    /// </summary>
    private static void SetMarkProperty(TokenResult result)
    {
      foreach (var tokenResult in result.TextSources)
      {
        var secondaryFound = false;
        var tokens = tokenResult.Tokens;
        if (tokens != null && tokens.Count > 1)
        {
          for (int i = tokens.Count - 1; i >= 0; i--)
          {
            if (tokens[i].HasCategory("OCT"))
            {
              if (!secondaryFound)
              {
                secondaryFound = true;
              }
            }
            else if (secondaryFound)
            {
              tokenResult.Mark = tokens[i];
              break;
            }
          }
        }
      }
    }

    protected override HashSet<string> MatcherCategories => MatchCategories;
    #endregion

    #region Subroutines (Methods)
    public override List<TokenResult> ApplySecondaryLogic(List<TokenResult> results)
    {
      var list = new List<TokenResult>();

      foreach (var result in results)
      {
        // Only the last token of the first text source is checked. Results without one, or whose
        // last token is not a SequentialToken or has no next token, are dropped.
        if (result.TextSources != null && result.TextSources.Count > 0 && result.TextSources[0].Tokens != null && result.TextSources[0].Tokens.Count > 0)
        {
          var token = result.TextSources[0].Tokens[result.TextSources[0].Tokens.Count - 1] as SequentialToken;
          if (token != null && token.Next != null)
          {
            // A result is kept when the next token is not part of another suggestion match (OCS)
            // or lies on a different line.
            if (!token.Next.HasCategory("OCS") || token.LineNumber != token.Next.LineNumber)
            {
              list.Add(result);
            }
          }
        }
      }

      return list;
    }

    protected override HashSet<string> CanNotContainsCategories => SpecializedTokenCategories.ExcludedFromOxfordCommaTriggers;

    protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
    {
      var theTokens = new List<ISequentialTokenPlus>();

      foreach (var token in tokens)
      {
        var text = token.Text;
        // Non-comma tokens always pass. A comma passes only if the trigger logic accepts it, so
        // rejected commas are absent from the base matching.
        if (text != Characters.Coma.ToString() || CheckOxfordCommaCommaTriggerLogic(token))
        {
          theTokens.Add(token);
        }
      }

      return base.Process(theTokens);
    }
    #endregion

    #region Checks to confine the Oxford Comma results displayed
    private bool CheckOxfordCommaCommaTriggerLogic(ISequentialTokenPlus token)
    {
      // A comma with no token before or after it is never a trigger.
      if (token == null || token.Previous == null || token.Next == null)
      {
        return false;
      }

      // Passing the comma's own text makes the search stop at an earlier comma in the sentence.
      // Null then comes back and the comma is accepted, so only the first comma of a sentence
      // faces the start-word exclusions. Example: in "Apples, pears, and plums" the second comma
      // meets the first and passes.
      var firstTokenInSentence = StartOfSentenceOrBreakToken(token, token.Text);
      if (firstTokenInSentence == null)
      {
        return true;
      }

      // Exclusions apply only when the sentence's first token has the CapitalizedUppercase
      // category. An OCET start word excludes the comma if the next token is OCEWT or has the
      // shared exclusion trigger category, and an OCE start word always excludes it.
      if (firstTokenInSentence.HasCategory(SpecializedTokenCategories.CapitalizedUppercase))
      {
        if (firstTokenInSentence.HasCategory("OCET"))
        {
          if (token.Next.HasCategory("OCEWT") ||
              token.Next.HasCategory(Shared.OxfordCommaSentenceStartExclusionCategoryTrigger)
            )
          {
            return false;
          }
        }

        if (firstTokenInSentence.HasCategory("OCE"))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Walks back through Previous while tokens stay in the same sentence and their word numbers
    /// keep falling, and returns the earliest such token. It returns null if a token with
    /// breakTokenText is met. A token at word 1 or less is returned as it is, and a null token
    /// gives null.
    /// </summary>
    private static ISequentialToken StartOfSentenceOrBreakToken(ISequentialToken token, string breakTokenText = null)
    {
      var nextToken = token;
      if (nextToken != null && nextToken.WordNumber > 1)
      {
        var sentenceNumber = nextToken.SentenceNumber;
        var wordNumber = nextToken.WordNumber;
        var previousToken = nextToken.Previous;
        while (previousToken != null && previousToken.SentenceNumber == sentenceNumber && previousToken.WordNumber < wordNumber)
        {
          if (breakTokenText != null && previousToken.Text == breakTokenText)
          {
            nextToken = null;
            break;
          }

          nextToken = previousToken;
          wordNumber = nextToken.WordNumber;
          previousToken = nextToken.Previous;
        }
      }

      return nextToken;
    }
    #endregion
  }
}
