/*
 * Collects runs of tokens by walking the Previous/Next chain of linked tokens, treating tokens
 * with the same LineNumber as one paragraph. GetFollowingTokensUpTo is the core forward walk: it
 * stops at a limit token, an ending text, a line change, a token count, the end of the chain, or a
 * change of font or underline style, and records in Method which of these stopped it.
 * GetDescription picks the endings and the style test from the first token and hands them to that
 * walk. The other static helpers find line bounds, surrounding tokens and the token that opens a
 * table row. The instance methods test the collected texts against keyword sets or skip
 * punctuation.
 */
using Symenex.Common;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  /// <summary>
  /// A token list that also records, in Method, why the retrieval that built it stopped.
  /// </summary>
  public class RetrievedTokens : List<ISequentialToken>
  {
    public enum RetrievalMethod
    {
      Unknown,
      EndOfParagraph,
      EnclosingPunctuation,
      FontStyle,
      Punctuation,
      Underlined
    }

    /// <summary>
    /// Every constructor except the copy constructor leaves this at Unknown. GetFollowingTokensUpTo
    /// also leaves it Unknown when it stops on the count or on the limit token.
    /// </summary>
    public RetrievedTokens.RetrievalMethod Method { get; set; }

    public RetrievedTokens()
    {
    }

    public RetrievedTokens(List<ISequentialToken> tokens)
    {
      if (tokens != null)
      {
        AddRange(tokens);
      }
    }

    public RetrievedTokens(List<ISequentialTokenPlus> tokens)
    {
      if (tokens != null)
      {
        AddRange(tokens);
      }
    }

    /// <summary>
    /// Copies both the tokens and Method, so the copy reports the same stop reason.
    /// </summary>
    public RetrievedTokens(RetrievedTokens retrievedTokens)
    {
      if (retrievedTokens != null)
      {
        AddRange(retrievedTokens);
        Method = retrievedTokens.Method;
      }
    }

    /// <summary>
    /// Tests exact equality, not a flag: when the required style is Bold, a Bold|Italic token
    /// fails.
    /// </summary>
    public static bool TokenHasFontStyle(ISequentialTokenPlus tokenPlus, EFontStyle eFontStyle)
    {
      return tokenPlus != null && tokenPlus.FontStyle == eFontStyle;
    }

    public static bool TokenHasFontUnderlineStyle(ISequentialTokenPlus tokenPlus, EFontUnderlineStyle eFontUnderlineStyle)
    {
      return tokenPlus != null && tokenPlus.FontUnderlineStyle == eFontUnderlineStyle;
    }

    /// <summary>
    /// Notes: Does not include the tokenLimit
    /// </summary>
    public static RetrievedTokens 
    GetFollowingTokensUpTo(ISequentialToken tokenStart, ISequentialToken tokenLimit, 
                           HashSet<string> endingText, 
                           bool ignoreEndingCheckIfAbbreviation,
                           bool allowNextLineSearch,
                           int maximumNumberOfTokensToGet = 30, 
                           ReferenceCommon.FontStyleRequirementsMet fontStyleRequirementsMet = null, 
                           EFontStyle fontStyleRequired = EFontStyle.None,
                           ReferenceCommon.EFontUnderlineStyleRequirementsMet fontUnderlineStyleRequirementsMet = null,
                           EFontUnderlineStyle eFontUnderlineStyleRequired = EFontUnderlineStyle.None)
    {
      // A null start returns an empty list, not null, with Method Unknown. A start that is not an
      // ISequentialTokenPlus does the same.
      var retrievedTokens = new RetrievedTokens();

      if (tokenStart != null)
      {
        int lineNumber = tokenStart.LineNumber;

        var nextToken = tokenStart as ISequentialTokenPlus;

        if (nextToken != null)
        {
          // Note: it is assumed that if there is not punctuation, we are looking for a style boundary: FontStyle/FontUnderlined.
          for (int index = 0; index < maximumNumberOfTokensToGet; index++)
          {
            // Checked before adding, so tokenLimit and anything at or past its adjusted id are
            // left out. A limit at or before the start gives an empty list.
            if (tokenLimit != null && nextToken.Id.GetAdjustedId() >= tokenLimit.Id.GetAdjustedId())
            {
              break;
            }

            // Each pass adds exactly one token, so the result never exceeds
            // maximumNumberOfTokensToGet. With the default 30 and no stop condition, the result
            // holds 30 tokens and Method stays Unknown.
            retrievedTokens.Add(nextToken);

            // The start token's own text never ends the walk; endings are looked for from the
            // second token on. An ending that is found is kept in the result.
            if (nextToken.Id != tokenStart.Id && endingText != null && endingText.Contains(nextToken.Text))
            {
              // When IsNotPeriodOrIsProbablyEndOfSentence returns false, the token is kept as
              // ordinary text and the walk goes on.
              if (!ignoreEndingCheckIfAbbreviation || nextToken.IsNotPeriodOrIsProbablyEndOfSentence())
              {
                retrievedTokens.Method = RetrievedTokens.RetrievalMethod.Punctuation;
                break;
              }
            }
            // Reaching the end of the chain is reported as EndOfParagraph, and the last token is
            // already in the result.
            nextToken = nextToken.Next as ISequentialTokenPlus;
            if (nextToken == null)
            {
              retrievedTokens.Method = RetrievedTokens.RetrievalMethod.EndOfParagraph;
              break;
            }

            if (allowNextLineSearch && nextToken.LineNumber > lineNumber)
            {
              allowNextLineSearch = false;
            }

            // lineNumber is still the start token's line, so once the flag is off, any token on
            // another line ends the walk with EndOfParagraph before that token is added.
            if (!allowNextLineSearch && nextToken.LineNumber != lineNumber)
            {
              retrievedTokens.Method = RetrievedTokens.RetrievalMethod.EndOfParagraph;
              break;
            }
            
            // The style tests run on the next token before it is added. Failing one stops the walk
            // without that token.
            if (fontStyleRequirementsMet != null && !fontStyleRequirementsMet(nextToken, fontStyleRequired))
            {
              // The last word's punctuation of a non conforming fontStyle could be included if the ending qualifier is just the brackets for the character's markings. This may need to be changed.
              if (endingText != null && endingText.Contains(nextToken.Text))
              {
                // An ending text in the wrong style is still taken. continue skips the underline
                // test, the next pass adds the token, and the ending check then stops the walk.
                // Example: an italic run followed by a roman token listed in endingText returns
                // the run plus that token with Method Punctuation, provided the ending check
                // accepts it.
                continue;
              }
              retrievedTokens.Method = RetrievedTokens.RetrievalMethod.FontStyle;
              break;
            }

            // A non-conforming token that is an ending text is let through here too, so it is
            // added and checked on the next pass.
            if (fontUnderlineStyleRequirementsMet != null && !fontUnderlineStyleRequirementsMet(nextToken, eFontUnderlineStyleRequired))
            {
              // The last word's punctuation of a non conforming fontStyle could be included if the ending qualifier is just the brackets for the character's markings. This may need to be changed.
              if (endingText == null || !endingText.Contains(nextToken.Text))
              {
                retrievedTokens.Method = RetrievedTokens.RetrievalMethod.Underlined;
                break;
              }
            }
          }
        }
      }
      
      return retrievedTokens;
    }

    public static RetrievedTokens 
    GetDescription(ISequentialToken tokenStart, 
                    ISequentialToken tokenLimit, 
                    HashSet<string> categoriesToIgnoreEnclosingPunctuation, 
                    HashSet<string> endingPunctuationStylized, 
                    HashSet<string> endingPunctuation,
                    bool allowNextLineSearch,
                    int maximumNumberOfTokensToGet = 30)
    {
      // Stays null, not empty, when the start is not an ISequentialTokenPlus or when an opening
      // mark has no matching end.
      RetrievedTokens retrievedTokens = null;

      var nextToken = tokenStart as ISequentialTokenPlus;
      if (nextToken != null)
      {
        // Only the first case that applies runs, in this order: opening punctuation, bold or
        // italic, underline, plain. An opening mark whose token has a category in
        // categoriesToIgnoreEnclosingPunctuation falls through to the style cases.
        if (StringHelper.GetEnclosingPunctuationType(nextToken.Text) == StringHelper.EnclosingPunctuationType.Start &&
            !nextToken.HasCategory(categoriesToIgnoreEnclosingPunctuation))
        {

          string punctuatationEnd = StringHelper.GetMatchingPunctuatation(nextToken.Text);
          if (!string.IsNullOrEmpty(punctuatationEnd))
          {
            var  tokenEndings = new HashSet<string>() { punctuatationEnd };

            // The matching end is the only ending, so the run stops at its first later occurrence
            // and includes it, within the limit, line and count.
            retrievedTokens = GetFollowingTokensUpTo(tokenStart, tokenLimit, tokenEndings, true, allowNextLineSearch, maximumNumberOfTokensToGet);
          }
        }
        else if ((nextToken.FontStyle & (EFontStyle.Bold | EFontStyle.Italic)) != EFontStyle.None)
        {
          // The start's whole style is required on every following token. A Bold start therefore
          // stops at a Bold|Italic token with Method FontStyle.
          EFontStyle eFontStyle = nextToken.FontStyle;
          retrievedTokens = GetFollowingTokensUpTo(tokenStart, tokenLimit, endingPunctuationStylized, true, allowNextLineSearch, maximumNumberOfTokensToGet, TokenHasFontStyle, eFontStyle);
        }
        else if (nextToken.FontUnderlineStyle != EFontUnderlineStyle.None)
        {
          // Reached only when the start is neither bold nor italic, so no font test is passed. The
          // walk stops at the first token whose underline style differs from the start's, with
          // Method Underlined.
          EFontUnderlineStyle eFontUnderlineStyle = nextToken.FontUnderlineStyle;
          retrievedTokens = GetFollowingTokensUpTo(tokenStart, tokenLimit, endingPunctuationStylized, true, allowNextLineSearch, maximumNumberOfTokensToGet, null, EFontStyle.None, TokenHasFontUnderlineStyle, eFontUnderlineStyle);
        }
        else
        {
          retrievedTokens = GetFollowingTokensUpTo(tokenStart, tokenLimit, endingPunctuation, true, allowNextLineSearch, maximumNumberOfTokensToGet);
        }
      }
      return retrievedTokens;
    }

    public static List<ISequentialToken> GetTokens(ISequentialToken tokenStart, bool allowNextLineSearch, int maximumNumberOfTokensToGet = 30)
    {
      // With no limit and no endings, this stops only on the count, a line change or the end of
      // the chain.
      return GetFollowingTokensUpTo(tokenStart, null, null, true, allowNextLineSearch, maximumNumberOfTokensToGet);
    }

    public static List<ISequentialToken> GetExtendedRangeTokens(ISequentialToken tokenStart, ISequentialToken tokenEnd, int numberOfTokensToExtend = 10, bool singleLineRestriction = false)
    {
      List<ISequentialToken> tokensExtended = new List<ISequentialToken>();

      if (tokenStart != null && tokenEnd != null)
      {
        int lineNumber = tokenStart.LineNumber;

        // The backward loop runs while index <= numberOfTokensToExtend, so it takes at most
        // numberOfTokensToExtend + 1 steps. It stops early at the chain start or, with
        // singleLineRestriction, at a token off tokenStart's line.
        var tokenTraverser = tokenStart;

        for (int index = 0; tokenTraverser.Previous != null && index <= numberOfTokensToExtend; index++)
        {
          var previousToken = tokenTraverser.Previous;

          if(previousToken == null || (singleLineRestriction && lineNumber != previousToken.LineNumber))
          {
            break;
          }

          tokenTraverser = previousToken;
        }

        // The forward walk checks lines against tokenEnd's line, not tokenStart's.
        lineNumber = tokenEnd.LineNumber;

        var nextTokenTraverser = tokenEnd;
        for (int index = 0; nextTokenTraverser.Next != null && index <= numberOfTokensToExtend; index++)
        {
          var nextToken = nextTokenTraverser.Next;
          if (nextToken == null || (singleLineRestriction && lineNumber != nextToken.LineNumber))
          {
            break;
          }
          nextTokenTraverser = nextToken;
        }

        // The token the forward walk stopped on is left out. With the default 10 and enough tokens
        // on both sides, the result runs from 11 tokens before tokenStart to 10 tokens after
        // tokenEnd.
        for (var token = tokenTraverser; token != null && token.Id != nextTokenTraverser.Id; token = token.Next)
        {
          tokensExtended.Add(token);
        }
      }
      return tokensExtended;
    }

    public static List<ISequentialTokenPlus> GetPrecedingTokensInSameParagraph(ISequentialTokenPlus tokenStart, int maximumNumberOfTokensToGet = 20)
    {
      List<ISequentialTokenPlus> tokens = new List<ISequentialTokenPlus>();
      if (tokenStart != null)
      {
        var prevToken = tokenStart.Previous as ISequentialTokenPlus;

        // Returns an empty list when the previous token is on another line. tokenStart itself is
        // never included.
        if (prevToken != null && prevToken.LineNumber == tokenStart.LineNumber)
        {
          int tokenLine = tokenStart.LineNumber;

          for (int index = 0; index < maximumNumberOfTokensToGet; index++)
          {
            // Tokens are added nearest first, so the list is in reverse document order. With the
            // default 20 it holds at most 20 tokens.
            tokens.Add(prevToken);
            prevToken = prevToken.Previous as ISequentialTokenPlus;
            if (prevToken == null || prevToken.LineNumber != tokenLine)
            {
              break;
            }
          }
        }
      }
      return tokens;
    }

    public static TableCell GetTableCell(ISequentialTokenPlus tokenStart)
    {
      // The cell is read from the token returned by Shared.FindFirstTokenInLine, not from
      // tokenStart. The result is null when that call returns null.
      ISequentialTokenPlus firstTokenInLine = Shared.FindFirstTokenInLine(tokenStart);
      if (firstTokenInLine != null)
      {
        return firstTokenInLine.TableCell;
      }
      return null;
    }

    public static List<ISequentialToken> GetTokensAsList(ISequentialToken tokenStart, ISequentialToken tokenEnd)
    {
      List<ISequentialToken> tokens = new List<ISequentialToken>();

      if (tokenStart != null && tokenEnd != null)
      {
        // tokenStart is added without being tested against tokenEnd, so with both non-null the
        // list has at least one token. Later tokens are taken while their Id, compared directly
        // rather than through GetAdjustedId, is at most tokenEnd's, so tokenEnd is included.
        tokens.Add(tokenStart);
        for (var token = tokenStart.Next; token != null && token.Id <= tokenEnd.Id; token = token.Next)
        {
          tokens.Add(token);
        }
      }
      return tokens;
    }

    public static List<ISequentialTokenPlus> GetFollowingTokensInSameParagraph(ISequentialTokenPlus tokenStart, int numberOfTokensToGet)
    {
      List<ISequentialTokenPlus> tokens = new List<ISequentialTokenPlus>();
      if (tokenStart != null)
      {
        // Mirrors GetPrecedingTokensInSameParagraph: the tokens after tokenStart on its line, in
        // document order, excluding tokenStart, at most numberOfTokensToGet.
        var nextToken = tokenStart.Next as ISequentialTokenPlus;
        if (nextToken != null && nextToken.LineNumber == tokenStart.LineNumber)
        {
          int tokenLine = tokenStart.LineNumber;

          for (int index = 0; index < numberOfTokensToGet; index++)
          {
            tokens.Add(nextToken);
            nextToken = nextToken.Next as ISequentialTokenPlus;
            if (nextToken == null || nextToken.LineNumber != tokenLine)
            {
              break;
            }
          }
        }
      }
      return tokens;
    }

    public static ISequentialTokenPlus GetFirstTokenInSameParagraph(ISequentialTokenPlus tokenStart)
    {
      // Starting from tokenStart means a token already first on its line, or null, is returned
      // unchanged.
      ISequentialTokenPlus firstToken = tokenStart;

      if (tokenStart != null)
      {
        var prevToken = tokenStart.Previous as ISequentialTokenPlus;
        int tokenLine = tokenStart.LineNumber;

        while (prevToken != null)
        {
          if (prevToken.LineNumber != tokenLine)
          {
            break;
          }
          firstToken = prevToken;
          prevToken = prevToken.Previous as ISequentialTokenPlus;
        }
      }
      return firstToken;
    }

    public static ISequentialTokenPlus GetLastTokenInSameParagraph(ISequentialTokenPlus tokenStart)
    {
      ISequentialTokenPlus lastToken = tokenStart;

      if (tokenStart != null)
      {
        var nextToken = tokenStart.Next as ISequentialTokenPlus;
        int tokenLine = tokenStart.LineNumber;

        while (nextToken != null)
        {
          if (nextToken.LineNumber != tokenLine)
          {
            break;
          }
          lastToken = nextToken;
          nextToken = nextToken.Next as ISequentialTokenPlus;
        }
      }
      return lastToken;
    }


    /// <summary>
    /// This function's intent is to find the first token in a table cell that starts a row. It does not necessarily give you the first token of the cell
    /// </summary>
    public static ISequentialTokenPlus GetFirstTokenInSameRow(ISequentialTokenPlus tokenStart)
    {
      // tokenStart is returned unchanged when it has no cell, is already in column 0, or the walk
      // finds no column 0 token of the same table and row.
      ISequentialTokenPlus firstToken = tokenStart;

      if (tokenStart != null && tokenStart.TableCell != null && tokenStart.TableCell.Column > 0)
      {
        var prevToken = tokenStart.Previous as ISequentialTokenPlus;

        if (prevToken != null)
        {
          int rowInitial = tokenStart.TableCell.Row;
          string tableId = tokenStart.TableCell.TableId;

          while (prevToken != null)
          {
            // A token with no cell is replaced by the first token on its line, and that token's
            // cell is tested instead. If it also has no cell, the walk stops.
            if (prevToken.TableCell == null)
            {
              // Get the first token in the paragraph.
              prevToken = GetFirstTokenInSameParagraph(prevToken);
            }

            if (prevToken != null)
            {
              // Leaving the table, or reaching an earlier row, ends the search with tokenStart as
              // the result.
              if (prevToken.TableCell == null || prevToken.TableCell.TableId != tableId || prevToken.TableCell.Row < rowInitial)
              {
                break;
              }
              // The nearest column 0 token met while walking back is returned, which is why the
              // result need not be the first token of that cell.
              if (prevToken.TableCell.Column == 0)
              {
                firstToken = prevToken;
                break;
              }
              prevToken = prevToken.Previous as ISequentialTokenPlus;
            }
          }
        }
      }
      return firstToken;
    }

    /// <summary>
    /// This function's intent is to find the last token of the cell that starts the row.
    /// </summary>
    public static ISequentialTokenPlus GetLastTokenOfFirstCellInSameRow(ISequentialTokenPlus tokenStart)
    {
      ISequentialTokenPlus lastToken = tokenStart;
      // lastToken keeps the caller's token as the fallback before tokenStart moves to the first
      // token of its line. That first token's cell decides whether a search runs at all.
      tokenStart = GetFirstTokenInSameParagraph(tokenStart);
      
      if (tokenStart != null && tokenStart.TableCell != null && tokenStart.TableCell.Column > 0)
      {
        var prevToken = tokenStart.Previous as ISequentialTokenPlus;
        
        if(prevToken != null)
        {
          int rowInitial = tokenStart.TableCell.Row;
          string tableId = tokenStart.TableCell.TableId;

          while (prevToken != null)
          {
            // When prevToken has no cell, its line is tested through the line's first token, but
            // the result is still prevToken. Example: column 0 holds line A B and column 1 holds
            // line C D. From D, the start moves to C and prevToken is B; the test finds column 0,
            // so B is returned.
            ISequentialTokenPlus tablePrevToken = prevToken;
            if (prevToken.TableCell == null)
            {
              // Get the first token in the paragraph.
              tablePrevToken = GetFirstTokenInSameParagraph(prevToken);
            }

            if (tablePrevToken != null)
            {
              if (tablePrevToken.TableCell == null || tablePrevToken.TableCell.TableId != tableId || tablePrevToken.TableCell.Row < rowInitial)
              {
                break;
              }
              if (tablePrevToken.TableCell.Column == 0)
              {
                lastToken = prevToken;
                break;
              }
              // Continues from the tested token's predecessor, skipping the rest of that line.
              prevToken = tablePrevToken.Previous as ISequentialTokenPlus;
            }
          }
        }
      }
      return lastToken;
    }

    public bool HasAny(HashSet<string> keywords)
    {
      // Null tokens are skipped. A null keywords set gives false.
      if (keywords != null)
      {
        foreach (var token in this)
        {
          if (token != null && keywords.Contains(token.Text))
          {
            return true;
          }
        }
      }
      return false;
    }

    public bool HasAll(HashSet<string> keywords)
    {
      // Null tokens are skipped, so with a non-null keywords set an empty list gives true. A null
      // keywords set gives false.
      if (keywords != null)
      {
        foreach (var token in this)
        {
          if (token != null && !keywords.Contains(token.Text))
          {
            return false;
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns null for an empty list or when IsPunctuation is true for every token's Text.
    /// GetLastNonPunctuationToken does the same scan from the end.
    /// </summary>
    public ISequentialToken GetFirstNonPunctuationToken()
    {
      if (Count > 0)
      {
        for (int index = 0; index < Count; index++)
        {
          if (!this[index].Text.IsPunctuation())
          {
            return this[index];
          }
        }
      }
      return null;
    }
    public ISequentialToken GetLastNonPunctuationToken()
    {
      if (Count > 0)
      {
        for (int index = Count - 1; index >= 0; index--)
        {
          if (!this[index].Text.IsPunctuation())
          {
            return this[index];
          }
        }
      }
      return null;
    }
  }
}
