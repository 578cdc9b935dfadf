/*
 * Tracks one kind of paired mark, such as brackets or quotes, across a token stream and reports
 * each unpaired one as an "EditingMistakesMissing" error. PrepareToCheck binds the token list and
 * result list and resets state. Check is then fed tokens in order: it pushes openings onto a
 * stack, pops one for each closing, and reports a closing that finds nothing to pop.
 * EndOfASentenceOrDocument reports the openings still left and remembers the last one, so that a
 * closing on a later line can withdraw that error when both sit at line edges close together.
 * SuppressConsecutiveClosingErrors runs afterwards and withdraws clusters of missing-opening
 * errors.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
  /// <summary>
  /// EditingMistakeChecker is for finding editing mistakes that can be explained from a single token's point of view
  /// without needing to know the entire story or context of the editing mistake. For example, if "(" without a ")" is seen,
  /// there's no way to know much about it, other than the owner of the parentheses need's a ")" after it.
  /// </summary>
  public class EditingMistakeChecker
  {
    /// <summary>
    /// Openings seen but not yet closed, with the most recent on top; a closing pops the top entry
    /// without checking which opening it pairs with.
    /// </summary>
    private readonly Stack<ISequentialToken> _openingTokens = new Stack<ISequentialToken>();
    /// <summary>
    /// Every missing-opening result recorded while suppression is on, in the order found, for
    /// SuppressConsecutiveClosingErrors to group into runs.
    /// </summary>
    private readonly List<TokenResult> _closingResults = new List<TokenResult>();
    private readonly string _openingText;
    private readonly string _closingText;
    private readonly bool _matchingOpeningAndClosingText;
    private readonly bool _mightBeNumbering;
    private readonly bool _lookoutForApostrophes;
    /// <summary>
    /// Categories of the token before a ")" that make it read as list numbering, as in "2)", rather
    /// than a stray closing.
    /// </summary>
    private static readonly HashSet<string> Numbery = new HashSet<string> { "MathNumber", "HyphenatedNumber", "DotNumber", "DotXNumber", "RomanNumeral", "SingleLetter", "DoubleLowercaseLetters" };
    private static readonly HashSet<string> StartOfLinePunctuation = new HashSet<string> { ".", "-", ":" };
    /// <summary>
    /// Categories of one token that may sit between a closing and the end of its line when the
    /// closing is matched to an opening on an earlier line.
    /// </summary>
    private static readonly HashSet<string> FootNoteCategories = new HashSet<string> { "FootnoteEndnote", "DigitFollowedByLettersAndDigits", "LetterFollowedByDigitsAndLetters", "MathNumber", "Numbering", "ReferenceTyped" };
    /// <summary>
    /// These limits are passed to Tokens.IsWithinThisManyLinesOrTokens in IsMatchFromPriorLine.
    /// </summary>
    public const int HowManyLinesCanWeStillMatchAnOpeningToAClosing = 11;
    public const int HowManyTokensCanWeStillMatchAnOpeningToAClosing = 200;
    public EditingMistakeChecker Related;
    /// <summary>
    /// Set by EndOfASentenceOrDocument to the last result it adds. Because the stack empties from
    /// the top, that is the bottom-most, earliest opening. It is cleared when a closing is matched
    /// to it or reported as missing.
    /// </summary>
    public TokenResult LastOpeningResultWithNoMatchSince;
    public ISequentialToken LastOpeningResultWithNoMatchSinceToken;
    public bool DisregardOpeningTextOnRightSideOfMathToken;
    private readonly bool _closingSuppression;
    public bool ShouldMark;
    private readonly EditingMistakes.IsMatchingStory _isMatchingStory;
    public bool CouldBeApostrophe;
    /// <summary>
    /// Suffixes that, after a closing single quote, make the quote count as an apostrophe rather
    /// than a closing quote.
    /// </summary>
    private readonly HashSet<string> _followedByS = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "s", "es", "ies", "ves" };
    public TokenLinkedList Tokens;
    public List<TokenResult> Results;
    public EditingMistakeChecker(string openingText, string closingText, bool shouldMark = true, bool closingSuppression = false,
      EditingMistakes.IsMatchingStory isMatchingStory = null)
    {
      _openingText = openingText ?? string.Empty; 
      _closingText = closingText ?? string.Empty;
      ShouldMark = shouldMark;
      if (openingText == "\"" || openingText == "'") // only straight quotes and straight apostrophes, not typographical stuff
        // Do this for things like 12" because that's 12 inches, not a " mark and another number
        DisregardOpeningTextOnRightSideOfMathToken = true; 
      _mightBeNumbering = _closingText == ")"; // true if we should check for 2)
      _matchingOpeningAndClosingText = _openingText == _closingText; // true if a " requires a " to finish it, rather than ( requiring a )
      _lookoutForApostrophes = StringHelper.IsSingleQuote(_closingText);
      _closingSuppression = closingSuppression; // true if we should suppress consecutive closing problems
      _isMatchingStory = isMatchingStory; // if provided, is a story that has to agree to a match before we'll consider it's a match
    }

    public string ClosingText { get { return _closingText; } }

    public string OpeningText { get { return _openingText; } }

    public void Clear()
    {
      _openingTokens.Clear();
      ClearLastOpeningResultWithNoMatchSince();
    }

    public void ClearLastOpeningResultWithNoMatchSince()
    {
      LastOpeningResultWithNoMatchSince = null;
      LastOpeningResultWithNoMatchSinceToken = null;
    }

    /// <summary>
    /// Must run before Check so that Tokens and Results are set; several checks are skipped while
    /// Tokens is null. It also empties the suppression list, so SuppressConsecutiveClosingErrors
    /// only sees results from this run.
    /// </summary>
    public void PrepareToCheck(TokenLinkedList tokens, List<TokenResult> results)
    {
      Tokens = tokens;
      Results = results;
      Clear();
      _closingResults.Clear();
    }

    public void Check(ISequentialToken token, string tokenText)
    {
      if (string.IsNullOrEmpty(tokenText) || token == null)
        return;

      // An unspaced opening token right after a MathNumber (like 12") is disregarded
      if (DisregardOpeningTextOnRightSideOfMathToken && tokenText == _openingText && Tokens != null && !token.HasWhiteSpaceBefore)
        if (tokenText != _closingText || _openingTokens.Count == 0)
        {
          // Reached only when the mark cannot close an open pair, that is, when the texts differ
          // or the stack is empty. A quote ending a quotation right after a number therefore still
          // closes it.
          var previous = Tokens.PreviousRestrictive(token);
          if (previous != null && previous.HasCategory("MathNumber"))
            return;
        }

      // When the opening and closing text are the same, the token's role is guessed. It opens when
      // nothing is open or CanNotBeClosingToken is true; otherwise it pops the top entry. Example:
      // in a "b" c, the first quote opens because the stack is empty, and the second, with no
      // space before it, pops it. Every such token returns inside this block, so the closing
      // branch below runs only for distinct pairs.
      if (_matchingOpeningAndClosingText)
      {
        if (tokenText == _openingText)
        {
          if (_openingTokens.Count == 0 || CanNotBeClosingToken(token))
          {
            _openingTokens.Push(token);
            return;
          }
          _openingTokens.Pop();

          return;
        }
      }
      else
      {
        if (tokenText == _openingText)
        {
          _openingTokens.Push(token);
          return;
        }

      }
      // A closing is tried against several fallbacks in this order: apostrophe, open pair,
      // prior-line match, numbering, then a right single quote before a short math number. An
      // error is reported only if all of them fail.
      if (tokenText == _closingText)
      {
        // CouldBeApostrophe is a public switch set outside this class. When it is on, a closing
        // that is followed by an "s"-style suffix and not preceded by a single quote is passed
        // over.
        if (CouldBeApostrophe && IsFollowedBySAndNotQuoted(token))
          return;

        if (_openingTokens.Count > 0)
        {
          _openingTokens.Pop();
          return;
        }

        // With nothing open, the closing may still pair with an opening already reported as
        // missing on an earlier line; when it does, that earlier error has already been withdrawn.
        if (IsMatchFromPriorLine(token))
        {
          ClearLastOpeningResultWithNoMatchSince();
          return;
        }

        // For ")" checkers, "2)" or "a)" style numbering is not an error. Either the token itself
        // carries a numbering or reference category, or the token before it has a number-like
        // category.
        if (_mightBeNumbering)
        {
          if (token.HasCategory("Numbering", "ReferenceTyped"))
            return;

          if (Tokens != null)
          {
            var previous = Tokens.PreviousRestrictive(token);
            if (previous != null && previous.HasCategory(Numbery))
              return;
          }
        }

        // A right single quote joined, with no space, to a 2 or 3 character MathNumber is treated
        // as part of that number, not as a closing.
        if (_closingText == "’" && !token.HasWhiteSpaceAfter && Tokens != null) // is there a number after this? Is that number marked as a math number already?
        {
          var next = Tokens.NextRestrictive(token);
          if (next != null)
          {
            if (next.Text.Length == 2 || next.Text.Length == 3)
            {
              if (next.HasCategory("MathNumber"))
                return;
            }
          }
        }
        if (ShouldMark)
          token.AddCategories("MissingOpening");
        string description = string.Format("Missing {0}", _openingText);
        string detail = string.Format("Found closing {0} without opening {1}", _closingText, _openingText);
        var result = new TokenResult(new List<IToken> { token }, "EditingMistakesMissing", description, detail, TokenResultSeverity.Error);
        EditingMistakes.AddOrRejectResult(Results, result);
        if (_closingSuppression)
          _closingResults.Add(result);

        // After an unmatched closing is reported, no later closing can pair with an opening that
        // was reported before it.
        ClearLastOpeningResultWithNoMatchSince();
      }
    }

    private static ISequentialToken FirstResultToken(TokenResult result)
    {
      return result != null && result.Tokens != null && result.Tokens.Count > 0 ? result.Tokens[0] : null;
    }

    /// <summary>
    /// Returns true only when at least minimumCount results are given and each one's token starts a
    /// line or, failing that, ends one. A single token in mid-line returns false at once. With the
    /// default of 2, a single result never qualifies.
    /// </summary>
    private bool TheseAllStartOrEndLines(List<TokenResult> results, int minimumCount = 2)
    {
      int lineMatches = 0;
      if (results != null && results.Count >= minimumCount)
        foreach (var item in results)
        {
          var token = FirstResultToken(item);
          if (token != null)
          {
            var previous = Tokens.Previous(token);
            if (token.LineBreakBefore || previous == null || previous.LineNumber != token.LineNumber)
              lineMatches++;
            else
            {
              var next = Tokens.Next(token);
              if (next == null || next.LineBreakBefore || next.LineNumber != token.LineNumber)
                lineMatches++;
              else // neither side is the start or end of a line
                return false;
            }
          }
        }
      return lineMatches >= minimumCount;
    }

    public void SuppressConsecutiveClosingErrors(int howManyInARow = 3)
    {
      if (_closingSuppression && _closingResults.Count >= howManyInARow)
      {
        var resultsToRemove = new HashSet<TokenResult>();
        var fragmentsAndNonFragments = new List<TokenResult>();
        ISequentialToken lastTokenSeen = null;
        foreach (var result in _closingResults)
        {
          if (result == null)
            continue;
          var token = FirstResultToken(result);
          if (token == null)
            continue;

          if (lastTokenSeen != null && token.LineNumber != lastTokenSeen.LineNumber && token.LineNumber != lastTokenSeen.LineNumber + 1 && token.Previous != lastTokenSeen)
          {
            if (fragmentsAndNonFragments.Count >= howManyInARow || TheseAllStartOrEndLines(fragmentsAndNonFragments))
              resultsToRemove.UnionWith(fragmentsAndNonFragments);
            fragmentsAndNonFragments.Clear();
          }

          fragmentsAndNonFragments.Add(result);
          lastTokenSeen = token;
        }
        if (fragmentsAndNonFragments.Count >= howManyInARow || TheseAllStartOrEndLines(fragmentsAndNonFragments))
          resultsToRemove.UnionWith(fragmentsAndNonFragments);
        fragmentsAndNonFragments.Clear();

        // Walks Results backwards so that RemoveAt does not shift entries not yet visited, and
        // takes back the MissingOpening category added in Check.
        if (resultsToRemove.Count > 0 && Results != null && Results.Count > 0)
          for (int i = Results.Count - 1; i >= 0; i--)
          {
            var test = Results[i];
            if (test == null)
              continue;
            if (resultsToRemove.Contains(test))
            {
              Results.RemoveAt(i);

              if (ShouldMark)
              {
                var mark = FirstResultToken(test);
                if (mark != null)
                  mark.RemoveCategories("MissingOpening");
              }
            }
          }
      }
    }

    /// <summary>
    /// A "(" or "[" between the quote and the suffix is stepped over, so both "'s" and "'(s)"
    /// count.
    /// </summary>
    private bool IsFollowedBySAndNotQuoted(ISequentialToken token)
    {
      if (token != null && Tokens != null)
      {
        var tokenNext = Tokens.NextRestrictive(token);
        if (tokenNext != null)
        {
          if (tokenNext.Text == "(" || tokenNext.Text == "[")
            tokenNext = Tokens.NextRestrictive(tokenNext);

          if (tokenNext != null && _followedByS.Contains(tokenNext.Text))
          {
            var tokenPrevious = Tokens.PreviousRestrictive(token);
            if (tokenPrevious == null || !StringHelper.IsSingleQuote(tokenPrevious.Text))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Pairs the token with the remembered unmatched opening only when all of these hold: the story
    /// agrees, if one was given; the opening begins its line; the closing ends its line; and both
    /// are within 11 lines or 200 tokens. On success it removes the earlier missing-closing result
    /// and category. It returns true even when only the token was remembered and there is no result
    /// to remove.
    /// </summary>
    private bool IsMatchFromPriorLine(ISequentialToken token)
    {
      if (token != null && LastOpeningResultWithNoMatchSinceToken != null && Tokens != null)
      {
        if (_isMatchingStory == null || _isMatchingStory(token, LastOpeningResultWithNoMatchSinceToken))
        {
          var tokenBeforeOpening = Tokens.PreviousRestrictive(LastOpeningResultWithNoMatchSinceToken);
          bool skippedNumberingOrPunctuation = false;
          // Numbering and the marks ".", "-" and ":" before the opening are stepped over, so an
          // opening after "1." at the start of a line still counts as beginning that line.
          while (tokenBeforeOpening != null && (tokenBeforeOpening.HasCategory(TokenLinkedList.StartOfSentenceNumbering) || StartOfLinePunctuation.Contains(tokenBeforeOpening.Text)))
          {
            skippedNumberingOrPunctuation = true;
            tokenBeforeOpening = Tokens.PreviousRestrictive(tokenBeforeOpening);
          }
          // After such a skip, one more token whose text is in the shared References dictionary is
          // also stepped over.
          if (skippedNumberingOrPunctuation && tokenBeforeOpening != null && MicroDictionaries.Shared.References.ContainsKey(tokenBeforeOpening.Text))
            tokenBeforeOpening = Tokens.PreviousRestrictive(tokenBeforeOpening);
          if (tokenBeforeOpening == null || tokenBeforeOpening.LineNumber != LastOpeningResultWithNoMatchSinceToken.LineNumber)
          {
            var tokenAfter = Tokens.NextRestrictive(token);
            // One footnote-like token may sit between the closing and the end of its line.
            if (tokenAfter != null && tokenAfter.HasCategory(FootNoteCategories))
              tokenAfter = Tokens.NextRestrictive(tokenAfter);
            if (tokenAfter == null || tokenAfter.LineNumber != token.LineNumber)
              if (Tokens.IsWithinThisManyLinesOrTokens(LastOpeningResultWithNoMatchSinceToken, token, HowManyLinesCanWeStillMatchAnOpeningToAClosing, HowManyTokensCanWeStillMatchAnOpeningToAClosing))
              {
                if (LastOpeningResultWithNoMatchSince != null)
                {
                  if (Results != null)
                    Results.Remove(LastOpeningResultWithNoMatchSince);
                  LastOpeningResultWithNoMatchSinceToken.RemoveCategories("MissingClosing");
                }
                return true;
              }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Call this at each sentence end and at the document end. A single open mark of a same-text
    /// pair that pairs with an earlier line's unmatched opening is dropped without a report.
    /// Otherwise every open entry is reported, except a single quote joined to a 2 or 3 character
    /// math number.
    /// </summary>
    public void EndOfASentenceOrDocument()
    {
      if (_matchingOpeningAndClosingText && _openingTokens.Count == 1 && IsMatchFromPriorLine(_openingTokens.Peek()))
        _openingTokens.Pop();
      else
        while (_openingTokens.Count > 0)
        {
          var token = _openingTokens.Pop();
          if (token == null)
            continue;

          if (_lookoutForApostrophes && !token.HasWhiteSpaceAfter)
          {
            var next = Tokens.NextRestrictive(token);
            if (next != null)
            {
              if (next.Text.Length == 2 || next.Text.Length == 3)
              {
                if (next.HasCategory("MathNumber"))
                  continue;
              }
            }
          }
          if (ShouldMark)
            token.AddCategories("MissingClosing");
          string description = string.Format("Missing {0}", _closingText);
          string detail;
          if (_openingText == _closingText)
            detail = string.Format("Found {0} without a partner", _openingText);
          else
            detail = string.Format("Found opening {0} without closing {1}", _openingText, _closingText);
          var result = new TokenResult(new List<IToken> { token }, "EditingMistakesMissing", description, detail, TokenResultSeverity.Error);
          EditingMistakes.AddOrRejectResult(Results, result);
          LastOpeningResultWithNoMatchSince = result;
          LastOpeningResultWithNoMatchSinceToken = token;
        }
    }

    /// <summary>
    /// Returns false for the second of two adjacent identical marks, so that one closes. Otherwise
    /// a mark with a space or tab before it is taken as an opening, and one with neither as a
    /// closing.
    /// </summary>
    private bool CanNotBeClosingToken(ISequentialToken token)
    {
      var previousToken = token.Previous;
      if (previousToken != null && previousToken.Text == token.Text)
        return false;
      return token.HasWhiteSpaceBefore || token.HasTabBefore;
    }
  }
}
