/*
 * Scans a document's token list for signs of unfinished text and reports each finding as a
 * TokenResult. It looks for placeholder fields (underscore runs, repeated X or question marks,
 * wide gaps of spaces, 19xx/20xx year stubs), bracketed placeholders, stray bullets, parenthesized
 * question stubs, and highlighted, struck-through or off-color text. GetResults is the entry
 * point: it first finds the dominant text color and font size, then walks the tokens once, pairing
 * brackets with stacks and moving the cursor past runs it has already consumed. Every finding
 * passes through AddResult, which builds a short title with nearby context, stores the result,
 * indexes it by token and, when marking is on, tags the tokens with categories. Per-run state sits
 * in instance fields set when GetResults starts; the already-reported sets are cleared before
 * results are merged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;
using FontEffect = Symenex.DocumentAnalysis.Core.Common.EFontEffect;

namespace Symenex.DocumentAnalysis.Core.IncompleteItems
{
  public class IncompleteItems
  {
    ////////////////////////////////////////////////////////////////////////////////
    // Constructors
    public IncompleteItems()
    {

    }

    ////////////////////////////////////////////////////////////////////////////////
    // Groups

    public static readonly string IncompleteFieldUnderscoreGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemFieldUnderscore].GroupNameId;
    public static readonly string IncompleteFieldSpacesGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemFieldSpaces].GroupNameId;
    public static readonly string IncompleteFieldXGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemFieldX].GroupNameId;
    public static readonly string IncompleteFieldQuestionMarkGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemFieldQuestionMark].GroupNameId;
    public static readonly string IncompleteHighlightGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemHighlight].GroupNameId;
    public static readonly string IncompleteColorGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemColoredText].GroupNameId;
    public static readonly string IncompleteStrikethoughGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemStrikethrough].GroupNameId;
    public static readonly string IncompleteBulletGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemBullet].GroupNameId;
    public static readonly string IncompleteBracketGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteItemBracketed].GroupNameId;
    public static readonly string IncompleteMultipleGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteMultipleGroup].GroupNameId;
    public static readonly string IncompleteQuestionGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.IncompleteQuestionGroup].GroupNameId;
    /// <summary>
    /// Display names keyed by group id, compared case-insensitively; GroupToString reads from here,
    /// and the order of entries is the display order noted below.
    /// </summary>
    public static readonly Dictionary<string, string> GroupAsString = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
      // Keep Displayed in the same order they are listed below:
      { IncompleteFieldUnderscoreGroup, "Underscores" },
      { IncompleteFieldSpacesGroup, "Repeated spaces" },
      { IncompleteFieldXGroup, "Repeated letter X" },
      { IncompleteFieldQuestionMarkGroup, "Repeated question mark" },
      { IncompleteHighlightGroup, "Highlight color" },
      { IncompleteColorGroup, "Text color" },
      { IncompleteStrikethoughGroup, "Strikethrough" },
      { IncompleteBulletGroup, "Bullet" },
      { IncompleteBracketGroup, "Brackets" },
      { IncompleteMultipleGroup, "Multiple" },
      { IncompleteQuestionGroup, "Question" }
    };

    // Not hyperlink but should generally be ignored
    public HashSet<string> ExtraWhiteSpacesAfterThisIsNotAField = new HashSet<string>() { ".", "!", "?" };
    /// <summary>
    /// Token categories after which extra whitespace is not treated as a blank field, so list
    /// numbering followed by spaces is not reported.
    /// </summary>
    public HashSet<string> ExtraWhiteSpacesAfterThisCategoryIsNotAField = new HashSet<string>() { "NumberingList", "ListnumList", "ListnumTyped", "NumberingTyped" };
    /// <summary>
    /// Categories (plus a literal "$") that GetParenthesesQuestion treats as part of an amount
    /// before "?)".
    /// </summary>
    private static readonly HashSet<string> Currency = new HashSet<string>() { "Currency", "CurrencySymbol", "CurrencyName", "CurrencyCode", "MathNumber" };
    /// <summary>
    /// Texts that skip a colored-text report even when the token carries no Email or Uri category.
    /// </summary>
    private static readonly HashSet<string> Urls = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "www", "ftp", "http", "https" };
    /// <summary>
    /// Tokens already covered by a reported run of highlight, colored text or strikethrough; the
    /// matching standard rejects them, so the later tokens of a run are not reported again. Cleared
    /// at the end of each GetResults call.
    /// </summary>
    private readonly HashSet<ISequentialTokenPlus> _alreadyReportedHighlights = new HashSet<ISequentialTokenPlus>();
    private readonly HashSet<ISequentialTokenPlus> _alreadyReportedColoredText = new HashSet<ISequentialTokenPlus>();
    private readonly HashSet<ISequentialTokenPlus> _alreadyReportedStrikethrough = new HashSet<ISequentialTokenPlus>();
    /// <summary>
    /// Results indexed by the tokens they cover, filled by AddResult and handed to
    /// IncompleteItemResult.MergeResults.
    /// </summary>
    private readonly Dictionary<IToken, List<IncompleteItemResult>> _resultsByToken = new Dictionary<IToken, List<IncompleteItemResult>>();
    private TokenLinkedList _tokens;
    private List<TokenResult> _results;
    private bool _shouldMark;
    /// <summary>
    /// Dominant text color of the document, or null when no color reaches 75% of all tokens;
    /// colored-text detection skips tokens in this color.
    /// </summary>
    private string _ignoreThisTextColor;
    /// <summary>
    /// Dominant font size; GetResults replaces a missing value with int.MaxValue so the size test
    /// in the colored-text check always passes.
    /// </summary>
    private int _mostCommonFontSize;
    /// <summary>
    /// Set when the dominant color is missing, black or "auto"; exact black text is then not
    /// reported as colored, and near-black gets a descriptive message.
    /// </summary>
    private bool _ignoreBlackTextColor;
    /// <summary>
    /// Titles at least this long (and space gaps at least this wide) are cut or padded to
    /// StandardMessageTitleLength characters, so "_______" (7) becomes ten underscores while "xxx"
    /// stays as is.
    /// </summary>
    private const int StandardMessageTitleWhenThisLengthOrGreater = 5;
    private const int StandardMessageTitleLength = 10;

    ////////////////////////////////////////////////////////////////////////////////
    // Static methods
    public static string GroupToString(string group, bool ignoreMultiple)
    {
      // Stays null when the group is unknown or is skipped, so an empty string is returned in both
      // cases.
      string text = null;

      // With ignoreMultiple set, the Multiple group gets no display name.
      if (ignoreMultiple == false || group != IncompleteMultipleGroup)
      {
        GroupAsString.TryGetValue(group, out text);
      }

      return text ?? string.Empty;
    }

    /// <summary>
    /// Needs a token list and either a results list or marking turned on; with results null the
    /// pass only tags tokens. The dominant color and size must be computed before the loop, since
    /// the colored-text standard reads them.
    /// </summary>
    public void GetResults(TokenLinkedList tokens, List<TokenResult> results, bool shouldMark = true)
    {
      if (tokens != null && (results != null || shouldMark))
      {
        _tokens = tokens;
        _results = results;
        _shouldMark = shouldMark;
        // 0.75 means a color or size must cover at least three quarters of all tokens to count as
        // dominant.
        CalculateMostCommonTextColorAndSize(tokens, 0.75, out _ignoreThisTextColor, out _mostCommonFontSize);

        if (_mostCommonFontSize <= 0)
        {
          // -1 means no dominant size, so no token is excluded by size later.
          _mostCommonFontSize = int.MaxValue;
        }

        if (string.IsNullOrEmpty(_ignoreThisTextColor) || IsThisBlack(_ignoreThisTextColor) || _ignoreThisTextColor.Equals("auto", StringComparison.OrdinalIgnoreCase))
        {
          _ignoreBlackTextColor = true;
        }

        // "[" and "«" share one stack; a closer is paired only with a matching opener on top, so
        // "«a]" is left unpaired and the stack is unchanged.
        var openingSquareBrackets = new Stack<ISequentialTokenPlus>();
        var openingAngleBrackets = new Stack<ISequentialTokenPlus>();

        // The cursor can be moved forward inside the loop body (past a second angle bracket, a
        // bullet run or a question-mark run), so those tokens are not examined a second time.
        for (var iTokenPlus = tokens.First as ISequentialTokenPlus; iTokenPlus != null; iTokenPlus = tokens.Next(iTokenPlus) as ISequentialTokenPlus)
        {
          // Text checks are skipped for empty tokens, footnote/endnote tokens and tokens that
          // belong to automatic numbering; the format checks further down still run for them.
          if (iTokenPlus != null &&
            string.IsNullOrEmpty(iTokenPlus.Text) == false &&
            iTokenPlus.HasCategory("FootnoteEndnote") == false && Symenex.DocumentAnalysis.Core.Common.Shared.ShouldBePartOfAutoNumbering(iTokenPlus) == false)
          {
            // Set only by the two-character year and underscore branches, which then suppress the
            // generic trailing-space and tab check below.
            bool foundSomething = false;

            if (iTokenPlus.Text.Length == 1)
            {
              switch (iTokenPlus.Text)
              {
                case "[":
                case "«":
                  openingSquareBrackets.Push(iTokenPlus);
                  break;

                // Only a doubled "<<" opens an angle placeholder; the first "<" is pushed and the
                // cursor skips the second so it is not read as another opener.
                case "<":
                {
                  var anotherOpeningAngle = tokens.Next(iTokenPlus) as ISequentialTokenPlus;

                  if (anotherOpeningAngle != null && string.Equals(anotherOpeningAngle.Text, "<"))
                  {
                    openingAngleBrackets.Push(iTokenPlus);
                    iTokenPlus = anotherOpeningAngle;
                  }
                }

                  break;

                case "]":
                case "»":
                {
                  // Nested pairs work because the innermost opener is on top: in "[a [b] c]" the
                  // "[b]" pair is reported first, then the outer one.
                  if (openingSquareBrackets.Count > 0)
                  {
                    var peek = openingSquareBrackets.Peek();

                    if ((peek.Text == "[" && iTokenPlus.Text == "]") || // [one word]
                        (peek.Text == "«" && iTokenPlus.Text == "»")) // «one word»
                    {
                      openingSquareBrackets.Pop();
                      AddBracketedResult(tokens, new List<ISequentialTokenPlus>() { peek }, new List<ISequentialTokenPlus>() { iTokenPlus });
                    }
                  }
                }

                  break;

                case ">":
                {
                  if (openingAngleBrackets.Count > 0)
                  {
                    var anotherClosingAngle = tokens.Next(iTokenPlus) as ISequentialTokenPlus;

                    // The closing pair is "> >" and the result spans both opening and both closing
                    // tokens, so "<<name>>" is reported as one range.
                    if (anotherClosingAngle != null && string.Equals(anotherClosingAngle.Text, ">")) // <<one word>> // Peek must be not null because count > 0
                    {
                      var openAngle = openingAngleBrackets.Pop();

                      AddBracketedResult(tokens, new List<ISequentialTokenPlus>() { openAngle, openAngle.Next as ISequentialTokenPlus },
                        new List<ISequentialTokenPlus>() { iTokenPlus, iTokenPlus.Next as ISequentialTokenPlus });

                      iTokenPlus = anotherClosingAngle;
                    }
                  }
                }

                  break;

                default:
                  // Single characters below '?' in code order (digits and most ASCII punctuation)
                  // are never bullets or question marks, so they skip these checks.
                  if (iTokenPlus.Text[0] >= '?')
                  {
                    if (ShouldBeIncompleteBullet(tokens, iTokenPlus))
                    {
                      string message;
                      ISequentialTokenPlus tokenPlus = GetBulletMessageTitle(iTokenPlus, out message);
                      // The reported range runs from this bullet to the last one of the
                      // consecutive run, and the message joins each bullet's substitute text.
                      AddResult(iTokenPlus, IncompleteBulletGroup, message, "Bullet", null, tokenPlus);

                      if (tokenPlus != null)
                      {
                        iTokenPlus = tokenPlus;
                      }
                    }
                    else if (iTokenPlus.Text == "?" && iTokenPlus.Symbol == null)
                    {
                      // Requires at least two "?" tokens in a row; the result range ends at the
                      // last one and the cursor jumps there, so "???" becomes one field.
                      var repeatedQuestionMark = IsRepeated(tokens, iTokenPlus, 2, StringComparison.CurrentCulture);

                      if (repeatedQuestionMark != null)
                      {
                        AddResult(iTokenPlus, IncompleteFieldQuestionMarkGroup, null, "Field", "FieldQuestionMark", repeatedQuestionMark);
                        iTokenPlus = repeatedQuestionMark;
                      }
                      else
                      {
                        // A lone "?" followed by ")" may close a question stub such as "(Ask J.?)"
                        // or "(50%?)"; the range reported runs from the stub's first word to the
                        // "?".
                        var next = _tokens.NextRestrictive(iTokenPlus);

                        if (next != null && next.Text == ")")
                        {
                          var addResult = GetParenthesesQuestion(iTokenPlus);

                          if (addResult != null)
                          {
                            AddResult(addResult, IncompleteQuestionGroup, null, "IncompleteQuestion", null, iTokenPlus);
                          }
                        }
                      }
                    }
                  }

                  break;
              }
            }
            else
            {
              var iTokenFirstCharacter = iTokenPlus.Text[0];

              switch (iTokenFirstCharacter)
              {
                case 'X':
                case 'x':
                  // A single "x" is a word, not a field. Runs of two or three (for example "xx")
                  // are still skipped when they look like a section reference; four or more are
                  // always reported.
                  if (iTokenPlus.Text.Length > 1 &&
                    NaturalWordHelper.IsAllTheSameCharacter(iTokenPlus.Text, false) &&
                    ((iTokenPlus.Text.Length > 3) || IsLikelyASectionReference(tokens, iTokenPlus) == false))
                  {
                    var messageTitle = StandardizeRepeatedCharacterTitles(iTokenPlus.Text);
                    AddResult(iTokenPlus, IncompleteFieldXGroup, messageTitle, "Field", "FieldX");
                  }

                  break;

                case '2':
                case '1':
                  // Four-character year stubs: characters 3 and 4 must be the same placeholder,
                  // "?" (with no symbol font) or x/X. "20xx" and "20??" are reported plainly;
                  // "19xx" is reported with a note that the century should be 20.
                  if (iTokenPlus.Text.Length == 4)
                  {
                    var previousDigit = iTokenPlus.Text[2];

                    if (iTokenPlus.Text[3] == previousDigit)
                    {
                      bool isQuestionMark = (previousDigit == '?' && iTokenPlus.Symbol == null);

                      if (isQuestionMark || previousDigit == 'x' || previousDigit == 'X')
                      {
                        string group, category;

                        if (isQuestionMark)
                        {
                          group = IncompleteFieldQuestionMarkGroup;
                          category = "FieldQuestionMark";
                        }
                        else
                        {
                          group = IncompleteFieldXGroup;
                          category = "FieldX";
                        }

                        if (iTokenFirstCharacter == '1')
                        {
                          if (iTokenPlus.Text[1] == '9')
                          {
                            AddResult(iTokenPlus, group, iTokenPlus.Text, "Field", category, null, "The century portion of the year should be 20, not 19.");
                          }
                        }
                        else // iTokenFirstCharacter == '2'
                        {
                          if (iTokenPlus.Text[1] == '0')
                          {
                            AddResult(iTokenPlus, group, iTokenPlus.Text, "Field", category);
                          }
                        }
                      }
                    }
                  }
                  else if (iTokenPlus.Text.Length == 2 && iTokenPlus.WhiteSpaceAfterCount >= 2)
                  {
                    if (iTokenFirstCharacter == '1')
                    {
                      if (iTokenPlus.Text[1] == '9')
                      {
                        foundSomething = true;

                        if (iTokenPlus.HasCategory(ExtraWhiteSpacesAfterThisCategoryIsNotAField) == false)
                        {
                          AddResult(iTokenPlus, IncompleteFieldSpacesGroup, ConvertSpacesIntoText(iTokenPlus), "Field", "FieldSpaces", null, "The century portion of the year should be 20, not 19.");
                        }
                      }
                    }
                    else if (iTokenPlus.Text[1] == '0')
                    {
                      foundSomething = true;

                      if (iTokenPlus.HasCategory(ExtraWhiteSpacesAfterThisCategoryIsNotAField) == false)
                      {
                        AddResult(iTokenPlus, IncompleteFieldSpacesGroup, ConvertSpacesIntoText(iTokenPlus), "Field", "FieldSpaces");
                      }
                    }
                  }

                  break;

                case '_':
                  if (iTokenPlus.Text.Length > 1 && NaturalWordHelper.IsAllTheSameCharacter(iTokenPlus.Text, false))
                  {
                    var before = _tokens.PreviousRestrictive(iTokenPlus);
                    var after = _tokens.NextRestrictive(iTokenPlus);

                    // The run is skipped only when nothing follows it on the same line and it
                    // either starts the text or follows a ":", as in a signature line "Signature:
                    // ______".
                    if (((after != null) && (after.LineBreakBefore == false)) || ((before != null) && (before.Text != ":")))
                    {
                      var messageTitle = StandardizeRepeatedCharacterTitles(iTokenPlus.Text);
                      AddResult(iTokenPlus, IncompleteFieldUnderscoreGroup, messageTitle, "Field", "FieldUnderscore");
                      foundSomething = true;
                    }
                  }

                  break;
              }
            }

            if (foundSomething == false)
            {
              // A gap of three or more whitespace characters after any token is a possible blank,
              // unless ExtraSpacesAreNotLikelyAField rules it out.
              if (iTokenPlus.WhiteSpaceAfterCount > 2)
              {
                if (ExtraSpacesAreNotLikelyAField(tokens, iTokenPlus) == false)
                {
                  AddResult(iTokenPlus, IncompleteFieldSpacesGroup, ConvertSpacesIntoText(iTokenPlus), "Field", "FieldSpaces");
                }
              }
              else
              {
                // A tab drawn with an underline counts as a blank underscore field; passing a null
                // title makes AddResult show ten underscores.
                if (iTokenPlus.HasTabAfter && iTokenPlus.HasCategory("TabUnderlineAfter"))
                {
                  if (ExtraSpacesAreNotLikelyAField(tokens, iTokenPlus) == false)
                  {
                    AddResult(iTokenPlus, IncompleteFieldUnderscoreGroup, null, "Field", "FieldUnderscore");
                  }
                }
              }
            }
          }

          // The format checks run for every token, whatever the text checks found. Each run is
          // reported once from its first token because AddResult records the whole run as already
          // reported.
          if (MeetsIncompleteItemHighlightStandard(iTokenPlus))
          {
            var finalToken = GetFinalTokenMeetingStandard(iTokenPlus, MeetsIncompleteItemHighlightStandard);
            AddResult(iTokenPlus, IncompleteHighlightGroup, messageTitle: null, markCategory: "Highlight", endingTokenPlus: finalToken);
          }

          if (MeetsIncompleteItemStrikethroughStandard(iTokenPlus))
          {
            var finalToken = GetFinalTokenMeetingStandard(iTokenPlus, MeetsIncompleteItemStrikethroughStandard);
            AddResult(iTokenPlus, IncompleteStrikethoughGroup, messageTitle: null, markCategory: "Strikethrough", endingTokenPlus: finalToken);
          }

          if (MeetsIncompleteItemColoredTextStandard(iTokenPlus))
          {
            var finalToken = GetFinalTokenMeetingStandard(iTokenPlus, MeetsIncompleteItemColoredTextStandard);
            // Null unless the color is near black; in that case the message describes how dark it
            // is.
            var message = NotQuiteBlackMessage(iTokenPlus.FontColor);
            AddResult(iTokenPlus, IncompleteColorGroup, messageTitle: null, markCategory: "ColoredText", endingTokenPlus: finalToken, message: message);
          }
        }
      }

      // Clearing here lets the same instance run again without earlier runs hiding new ones.
      _alreadyReportedHighlights.Clear();
      _alreadyReportedColoredText.Clear();
      _alreadyReportedStrikethrough.Clear();

      IncompleteItemResult.MergeResults(_resultsByToken, results);
    }

    /// <summary>
    /// Reports a bracket pair only if the content is short enough, the opener has no field codes,
    /// and either the pair fills its line or neither end is a citation.
    /// </summary>
    private void AddBracketedResult(TokenLinkedList tokens, List<ISequentialTokenPlus> openingBracket, List<ISequentialTokenPlus> closingBracket)
    {
      bool meetsEditingMistakesRequirements;
      string messageTitle = GetBracketMessageTitle(openingBracket, closingBracket, out meetsEditingMistakesRequirements);
      var bracketStart = openingBracket.First();
      var bracketEnd = closingBracket.Last();

      if (meetsEditingMistakesRequirements)
      {
        if (bracketStart.FieldCodes == null || bracketStart.FieldCodes.Count == 0)
        {
          // A bracket pair that fills a whole line is reported even when tagged Citation.
          if (IsAtStartAndEndOfLine(tokens, bracketStart, bracketEnd))
          {
            AddResult(bracketStart, IncompleteBracketGroup, messageTitle, "Bracketed", endingTokenPlus: bracketEnd);
          }
          else
          {
            if (bracketEnd.HasCategory("Citation") == false && bracketStart.HasCategory("Citation") == false)
            {
              AddResult(bracketStart, IncompleteBracketGroup, messageTitle, "Bracketed", endingTokenPlus: bracketEnd);
            }
          }
        }
      }
    }

    /// <summary>
    /// A bullet in the middle of a line is always incomplete; a bullet at the start of a line
    /// counts only when nothing follows it on that line, so a normal list item like "• text" is not
    /// reported.
    /// </summary>
    public static bool ShouldBeIncompleteBullet(TokenLinkedList tokens, ISequentialTokenPlus tokenPlus)
    {
      bool shouldBe = false;

      if (IsBullet(tokenPlus))
      {
        var previous = tokens.PreviousSameLine(tokenPlus);
        var next = tokens.NextSameLine(tokenPlus);

        if (previous == null || tokenPlus.LineBreakBefore)
        {
          shouldBe = next == null || next.LineBreakBefore;
        }
        else
        {
          shouldBe = true;
        }
      }

      return shouldBe;
    }

    /// <summary>
    /// Gaps are not fields after sentence-ending punctuation, after list numbering, before the end
    /// of the document or line (trailing spaces), or after ";" and ":".
    /// </summary>
    private bool ExtraSpacesAreNotLikelyAField(TokenLinkedList tokens, ISequentialTokenPlus token)
    {
      bool no = false;

      if (token != null)
      {
        no = ExtraWhiteSpacesAfterThisIsNotAField.Contains(token.Text);

        if (no == false)
        {
          no = token.HasCategory(ExtraWhiteSpacesAfterThisCategoryIsNotAField);
        }

        if (no == false)
        {
          if (tokens != null)
          {
            var next = tokens.Next(token);

            // Checks both LineBreakBefore and LineNumber, so a gap followed by a token on another
            // line is treated as trailing whitespace.
            if (next == null || next.LineBreakBefore || (next.LineNumber != token.LineNumber))
            {
              no = true;
            }
            else if (token.Text == ";" || token.Text == ":")
            {
              no = true;
            }
          }
        }
      }

      return no;
    }

    /// <summary>
    /// Walks backward from the token before "?" (the parameter is the "?" whose next token is ")")
    /// and returns the first token of a recognized stub after "(", or null. It tries three shapes
    /// in turn: an optional "Ask" with a capitalized word and/or single letter with optional
    /// period, a number followed by "%", and a run of currency tokens.
    /// </summary>
    private ISequentialTokenPlus GetParenthesesQuestion(ISequentialTokenPlus tokenPlus)
    {
      bool maybe = false;
      var after = _tokens.PreviousRestrictive(tokenPlus) as ISequentialTokenPlus;

      if (after != null)
      {
        var closeParentheses = after;

        // Behind or between may be a .
        if (after.Text == ".")
        {
          after = _tokens.PreviousRestrictive(after) as ISequentialTokenPlus;

          if (after != null && after.HasCategory("SingleLetter"))
          {
            maybe = true;
          }
          else
          {
            // A period not preceded by a single letter ends the name shape; the later shapes
            // restart from the saved token.
            after = null;
          }
        }

        if (maybe == false && after != null && after.HasCategory("Capitalized", "SingleLetter"))
        {
          maybe = true;
        }

        // If there was a . or a single letter, now may be Ask
        if (maybe)
        {
          var preAfter = _tokens.PreviousRestrictive(after);

          if (preAfter != null && preAfter.HasCategory("Capitalized"))
          {
            after = preAfter as ISequentialTokenPlus;
          }
        }

        if (after != null)
        {
          var preAfter = _tokens.PreviousRestrictive(after);

          // An "Ask" is taken into the range, so for "(Ask J.?)" the result starts at "Ask" once
          // the "(" is found behind it.
          if (preAfter != null && preAfter.Text.Equals("Ask", StringComparison.OrdinalIgnoreCase))
          {
            after = preAfter as ISequentialTokenPlus;
            preAfter = _tokens.PreviousRestrictive(after);
          }

          if (preAfter != null && preAfter.Text == "(")
          {
            return after;
          }
        }

        after = closeParentheses;

        // Behind or between may be a %
        if (after.Text == "%")
        {
          after = _tokens.PreviousRestrictive(after) as ISequentialTokenPlus;

          if (after != null && after.HasCategory("MathNumber"))
          {
            var before = _tokens.PreviousRestrictive(after);

            if (before != null && before.Text == "(")
            {
              return after;
            }
          }
        }

        after = closeParentheses;

        if (after.HasCategory(Currency) || after.Text == "$")
        {
          var pre = after;

          // Extends backward over consecutive currency tokens, so "(USD $?)" returns the first
          // currency token when "(" comes right before it.
          while (pre != null && (pre.HasCategory(Currency) || pre.Text == "$"))
          {
            after = pre;
            pre = _tokens.PreviousRestrictive(pre) as ISequentialTokenPlus;
          }

          if (pre != null && pre.Text == "(")
          {
            return after;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// True when a short x-run is likely a label rather than a blank: at the start of a line
    /// followed by "." or ")", after a word found in the references dictionary, or enclosed as
    /// "(xx)". Neighbors on other lines are treated as absent.
    /// </summary>
    private static bool IsLikelyASectionReference(TokenLinkedList tokens, ISequentialTokenPlus tokenPlus)
    {
      if (tokens != null && tokenPlus != null)
      {
        var before = tokens.Previous(tokenPlus);
        var after = tokens.Next(tokenPlus);

        if (before != null && before.LineNumber != tokenPlus.LineNumber)
        {
          before = null;
        }

        if (after != null && after.LineNumber != tokenPlus.LineNumber)
        {
          after = null;
        }

        if (before == null)
        {
          if (after != null && (after.Text == "." || after.Text == ")"))
          {
            return true;
          }
        }
        else
        {
          if (Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.References.ContainsKey(before.Text))
          {
            return true;
          }

          if (before.Text == "(" && after != null && after.Text == ")")
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Returns null for a repeated x/X/?/_ run, so context gathering in AddResult never uses
    /// another placeholder as a neighbor.
    /// </summary>
    private static ISequentialToken EliminateRepeatingField(ISequentialToken token)
    {
      if (token != null && token.Text.Length > 1 && NaturalWordHelper.IsAllTheSameCharacter(token.Text, false))
      {
        char c = token.Text[0];

        if (c == 'x' || c == 'X' || c == '?' || c == '_')
        {
          token = null;
        }
      }

      return token;
    }

    private ISequentialToken PreviousRestrictiveNoField(ISequentialToken token)
    {
      token = _tokens.PreviousRestrictive(token);

      token = EliminateRepeatingField(token);
      return token;
    }

    private ISequentialToken NextRestrictiveNoField(ISequentialToken token)
    {
      token = _tokens.NextRestrictive(token);

      token = EliminateRepeatingField(token);
      return token;
    }

    /// <summary>
    /// Central sink for every finding. Returns early if the subclass hook rejects it; otherwise
    /// records run membership for format groups, builds the title and message, stores the result
    /// and tags the tokens if marking is on.
    /// </summary>
    private void AddResult(ISequentialTokenPlus tokenPlus, string group, string messageTitle, string markCategory = null, string markCategory2 = null,
      ISequentialTokenPlus endingTokenPlus = null, string message = null)
    {
      if (_tokens != null && tokenPlus != null && IncludeResult(group, tokenPlus))
      {
        List<IToken> tokens;

        if (endingTokenPlus == null)
        {
          tokens = new List<IToken>() { tokenPlus };
        }
        else
        {
          // With an ending token the result covers the whole range from tokenPlus to
          // endingTokenPlus.
          tokens = TokenLinkedList.ToITokenList(tokenPlus, endingTokenPlus);
        }

        // Remember reported Highlights (so you don't get multiple reports for the same token)
        HashSet<ISequentialTokenPlus> alreadyReported = null;

        if (group == IncompleteHighlightGroup)
        {
          alreadyReported = _alreadyReportedHighlights;
        }
        else if (group == IncompleteColorGroup)
        {
          alreadyReported = _alreadyReportedColoredText;
        }
        else if (group == IncompleteStrikethoughGroup)
        {
          alreadyReported = _alreadyReportedStrikethrough;
        }

        // Membership is recorded before the skip check below, so a colored URL or e-mail run is
        // still remembered and is not reported again from a later token.
        if (alreadyReported != null)
        {
          foreach (var iToken in tokens)
          {
            var iTokenPlus = iToken as ISequentialTokenPlus;

            if (iTokenPlus != null)
            {
              alreadyReported.Add(iTokenPlus);
            }
          }
        }

        bool skip = false;

        if (group == IncompleteColorGroup)
        {
          skip = tokenPlus.HasCategory("Email", "Uri") || Urls.Contains(tokenPlus.Text);
        }

        if (skip == false)
        {
          if (_results != null)
          {
            // For space gaps and default underscore titles, context is taken from the field token
            // itself (the word the gap follows) rather than from the token before it.
            bool spacesOnLeftSpacesOnRight = (markCategory2 == "FieldSpaces");

            if (string.IsNullOrEmpty(messageTitle))
            {
              if (markCategory2 == "FieldUnderscore")
              {
                messageTitle = new string('_', StandardMessageTitleLength);
                spacesOnLeftSpacesOnRight = true;
              }
              else
              {
                // Multi-token titles are joined with spaces, with each repeated-character field
                // token shortened through GetTokenTextForMessageTitle.
                messageTitle = TokenHelper.GetCombinedText(tokens, " ", null, null, true, true, GetTokenTextForMessageTitle);
              }
            }

            // Adds up to three neighboring tokens for context, stepping over at most two
            // punctuation tokens. Preceding context is preferred; following context is used only
            // when none precedes. For a gap after "20", the title "__" becomes "20 __".
            if (markCategory == "Field" || markCategory == "Bullet")
            {
              // Moves left from the field itself only when spacesOnLeftSpacesOnRight is false;
              // when it is true the field token is the first of the context.
              var pre = (spacesOnLeftSpacesOnRight == false) ? PreviousRestrictiveNoField(tokenPlus) : tokenPlus; // first token's within of repeats
              var preFirst = pre;

              if (pre != null && StringHelper.IsPunctuation(pre.Text))
              {
                pre = PreviousRestrictiveNoField(pre);
              }

              if (pre != null && StringHelper.IsPunctuation(pre.Text))
              {
                pre = PreviousRestrictiveNoField(pre);
              }

              if (pre != null && preFirst != null)
              {
                string prepend = TokenHelper.GetCombinedText(TokenLinkedList.ToITokenList(pre, preFirst), " ", null, null, true, true);

                if (preFirst.HasWhiteSpaceAfter)
                {
                  prepend += " ";
                }

                messageTitle = prepend + messageTitle;
              }
              else
              {
                var post = NextRestrictiveNoField(endingTokenPlus ?? tokenPlus); // last token's within of repeats
                var postLast = post;

                if (post != null && StringHelper.IsPunctuation(post.Text))
                {
                  post = NextRestrictiveNoField(post);
                }

                if (post != null && StringHelper.IsPunctuation(post.Text))
                {
                  post = NextRestrictiveNoField(post);
                }

                if (post != null && postLast != null)
                {
                  if (postLast.HasWhiteSpaceBefore)
                  {
                    messageTitle += " ";
                  }

                  messageTitle += TokenHelper.GetCombinedText(TokenLinkedList.ToITokenList(postLast, post), " ", null, null, true, true);
                }
              }
            }

            if (string.IsNullOrEmpty(message) == false)
            {
              // The message is used as a format string with the token text as argument {0}.
              message = string.Format(message, tokenPlus.Text);
            }
            else
            {
              message = string.Empty;
            }

            // The title is also copied to Text when non-empty; RememberResult then indexes the
            // result under each token it covers.
            var tokenResult = new TokenResult(tokens, group, messageTitle, message);

            if (string.IsNullOrEmpty(messageTitle) == false)
            {
              tokenResult.Text = messageTitle;
            }

            _results.Add(tokenResult);
            IncompleteItemResult.RememberResult(_resultsByToken, tokenResult, tokens);
          }

          if (_shouldMark)
          {
            // Add the IncompleteItem/Field mark identifiers if not already done
            Token.AddCategoriesToTokens(tokens, start: null, end: null, all: "IncompleteItem");

            if (string.IsNullOrEmpty(markCategory) == false)
            {
              Token.AddCategoriesToTokens(tokens, start: null, end: null, all: markCategory);
            }

            if (string.IsNullOrEmpty(markCategory2) == false)
            {
              Token.AddCategoriesToTokens(tokens, start: null, end: null, all: markCategory2);
            }
          }
        }
      }
    }

    /// <summary>
    /// Hook for derived classes to veto a result by group and starting token; returning false drops
    /// both the report and the tagging.
    /// </summary>
    protected virtual bool IncludeResult(string group, ISequentialTokenPlus token)
    {
      return true;
    }

    private static string GetTokenTextForMessageTitle(IToken token)
    {
      if (token.HasCategory("Field"))
      {
        if (NaturalWordHelper.IsAllTheSameCharacter(token.Text, false))
        {
          return StandardizeRepeatedCharacterTitles(token.Text);
        }
      }

      return token.Text;
    }

    /// <summary>
    /// The starting token counts as the first occurrence, so the count is reduced by one before
    /// scanning. Equal tokens that follow each reduce it again. Returns the last equal token once
    /// the count reaches zero, otherwise null; with the default of 2, "? ?" returns the second "?".
    /// </summary>
    public static ISequentialTokenPlus IsRepeated(TokenLinkedList tokens, ISequentialTokenPlus token, int atLeastThisManyInARow = 2, StringComparison comparison = StringComparison.CurrentCulture)
    {
      ISequentialTokenPlus returnThisToken = null;

      if (tokens != null && token != null)
      {
        atLeastThisManyInARow--;

        for (var next = tokens.NextRestrictive(token) as ISequentialTokenPlus; next != null; next = tokens.NextRestrictive(next) as ISequentialTokenPlus)
        {
          if (next.Text.Equals(token.Text, comparison) == false)
          {
            break;
          }

          returnThisToken = next;
          --atLeastThisManyInARow;
        }
      }

      return (atLeastThisManyInARow <= 0) ? returnThisToken : null;
    }

    private static string StandardizeRepeatedCharacterTitles(string messageTitle)
    {
      messageTitle = messageTitle ?? string.Empty;

      if (messageTitle.Length >= StandardMessageTitleWhenThisLengthOrGreater)
      {
        messageTitle = new string(messageTitle[0], StandardMessageTitleLength);
      }

      return messageTitle;
    }

    /// <summary>
    /// Turns a whitespace gap into underscores of the same width: 3 spaces become "___", 5 or more
    /// become ten underscores, and no whitespace gives an empty string.
    /// </summary>
    private static string ConvertSpacesIntoText(ISequentialTokenPlus tokenPlus)
    {
      string text = string.Empty;

      if (tokenPlus != null)
      {
        int whiteSpaceAfter = tokenPlus.WhiteSpaceAfterCount;

        if (whiteSpaceAfter > 0)
        {
          if (whiteSpaceAfter >= StandardMessageTitleWhenThisLengthOrGreater)
          {
            whiteSpaceAfter = StandardMessageTitleLength;
          }

          text = new string('_', whiteSpaceAfter);
        }
      }

      return text;
    }

    /// <summary>
    /// Builds a title from the opening bracket, content up to howManyWords counted tokens (Word,
    /// MathNumber or MixedLettersAndDigits), "..." if more content follows, and the closing
    /// bracket. Non-counted tokens are kept while the budget lasts. Sets the out flag false when
    /// the content passes both 200 tokens and 11 lines.
    /// </summary>
    private string GetBracketMessageTitle(List<ISequentialTokenPlus> openingBracket, List<ISequentialTokenPlus> closingBracket,
      out bool meetsEditingMistakesRequirements, int howManyWords = 3)
    {
      string title = string.Empty;
      meetsEditingMistakesRequirements = true;

      if (_tokens != null && openingBracket != null && openingBracket.Count > 0 && closingBracket != null && closingBracket.Count > 0)
      {
        var inBetweenBracketsIToken = new List<IToken>();

        var previous = openingBracket.Last();
        ISequentialToken token = previous.Next; // first internal token.
        int lineNumber = previous.LineNumber;
        var lastToken = closingBracket.First();
        int tokenCount = 0;
        int lineCount = 1;
        bool hasMore = false;

        while (token != null && token != lastToken)
        {
          if (howManyWords > 0)
          {
            inBetweenBracketsIToken.Add(token);

            if (token.HasCategory("Word", "MathNumber", "MixedLettersAndDigits"))
            {
              --howManyWords;
            }
          }
          else
          {
            hasMore = true;
          }

          ++tokenCount;

          if (lineNumber != token.LineNumber)
          {
            lineNumber = token.LineNumber;
            ++lineCount;
          }

          // Both limits must be passed before the pair is rejected, so a 300-token bracket on 5
          // lines still qualifies.
          meetsEditingMistakesRequirements = tokenCount <= 200 || lineCount <= 11;

          if (meetsEditingMistakesRequirements == false)
          {
            break;
          }

          token = _tokens.Next(token) as ISequentialTokenPlus;

          // Stops once the walk passes the closing bracket's line, so an unexpected order cannot
          // run on to the end of the document.
          if (token != null && token.LineNumber > lastToken.LineNumber)
          {
            break;
          }
        }

        title = TokenHelper.GetCombinedText(openingBracket) + TokenHelper.GetCombinedText(inBetweenBracketsIToken);

        if (hasMore)
        {
          title += "...";
        }

        title += TokenHelper.GetCombinedText(closingBracket);
      }

      return title;
    }

    /// <summary>
    /// True when nothing comes before start on its line and nothing comes after end on its line.
    /// The left side uses Previous while the right side uses NextRestrictive.
    /// </summary>
    public static bool IsAtStartAndEndOfLine(TokenLinkedList tokens, ISequentialTokenPlus start, ISequentialTokenPlus end)
    {
      if (tokens != null && start != null && end != null)
      {
        var before = tokens.Previous(start);

        if (before == null || before.LineNumber != start.LineNumber)
        {
          var after = tokens.NextRestrictive(end);

          if (after == null || after.LineNumber != end.LineNumber)
          {
            return true;
          }
        }
      }

      return false;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // Is incomplete functions
    private delegate bool MeetsStandard(ISequentialTokenPlus tokenPlus);

    /// <summary>
    /// Any non-empty highlight other than "White" qualifies unless the token is already in a
    /// reported highlight run.
    /// </summary>
    private bool MeetsIncompleteItemHighlightStandard(ISequentialTokenPlus tokenPlus)
    {
      if (tokenPlus != null && string.IsNullOrEmpty(tokenPlus.FontHighlight) == false && tokenPlus.FontHighlight != "White" && _alreadyReportedHighlights.Contains(tokenPlus) == false)
      {
        return true;
      }

      return false;
    }

    protected string AdditionalIgnoreColor { get; set; }

    /// <summary>
    /// Builds a message only when black text is being ignored and the color is a 6-digit RRGGBB
    /// value whose channel sum is between 1 and 109. "0A0A0A" sums to 30 and gives "Very dark gray,
    /// but not completely black (10, 10, 10)"; sums under 10 give the "Almost black" wording. Hex
    /// parse errors are swallowed and give null.
    /// </summary>
    private string NotQuiteBlackMessage(string color)
    {
      string message = null;

      if (_ignoreBlackTextColor && IsThisBlack(color) == false)
      {
        if (color != null && color.Length == 6)
        {
          // RRGGBB
          try
          {
            byte red = byte.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
            byte green = byte.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
            byte blue = byte.Parse(color.Substring(4, 2), NumberStyles.HexNumber);

            int sum = red + green + blue;

            if (sum > 0 && sum < 110)
            {
              // It's black at a point but not exact
              string rgb = string.Format("({0}, {1}, {2})", red, green, blue);

              // The title-length constant of 10 is reused here as the "almost black" threshold on
              // the channel sum.
              if (sum < StandardMessageTitleLength)
              {
                message = "Almost black, but not completely " + rgb;
              }
              else
              {
                string short1 = (sum > 75) ? "Fairly dark" : (sum > 50) ? "Dark" : (sum > 25) ? "Very dark" : "Extremely dark";
                string color2;

                // Names a hue only for a pure gray or a single non-zero channel; every other mix
                // is called "color".
                if (red == green && green == blue)
                {
                  color2 = "gray";
                }
                else if (red == 0 && green == 0)
                {
                  color2 = "blue";
                }
                else if (green == 0 && blue == 0)
                {
                  color2 = "red";
                }
                else if (red == 0 && blue == 0)
                {
                  color2 = "green";
                }
                else
                {
                  color2 = "color";
                }

                message = string.Format("{0} {1}, but not completely black {2}", short1, color2, rgb);
              }

              message += " The difference may be noticeable on a printout, projector, or automated comparison.";
            }
          }
          catch (Exception)
          {
          }
        }
      }

      return message;
    }

    private static bool IsThisBlack(string color)
    {
      if (string.IsNullOrEmpty(color) == false && color == "000000")
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// A token qualifies when its color is set, differs from the dominant color, from
    /// AdditionalIgnoreColor and from "auto", is not black while black is ignored, is no larger
    /// than the dominant font size, is not yet reported, and is not a Uri, Email, Toc or hyperlink.
    /// </summary>
    private bool MeetsIncompleteItemColoredTextStandard(ISequentialTokenPlus tokenPlus)
    {
      if (tokenPlus != null && string.IsNullOrEmpty(tokenPlus.FontColor) == false && tokenPlus.FontColor != _ignoreThisTextColor  &&
        tokenPlus.FontColor != AdditionalIgnoreColor && tokenPlus.FontColor.Equals("auto", StringComparison.OrdinalIgnoreCase) == false)
      {
        if (_ignoreBlackTextColor == false || IsThisBlack(tokenPlus.FontColor) == false)
        {
          if (tokenPlus.FontSize <= _mostCommonFontSize)
          {
            if (_alreadyReportedColoredText.Contains(tokenPlus) == false)
            {
              if (IsTokenNotAbleToBeColored(tokenPlus))
              {
                // A list number with no tab after it, directly followed on its line by a link,
                // Uri, Email or Toc token, takes its color from that token and is not reported.
                if (tokenPlus.HasCategories("NumberingList", "ReferenceNumbering") && tokenPlus.HasTabAfter == false)
                {
                  var next = tokenPlus.Next as ISequentialTokenPlus;

                  if (next != null && next.LineNumber == tokenPlus.LineNumber && IsTokenNotAbleToBeColored(next) == false)
                  {
                    return false;
                  }
                }

                return true;
              }
            }
          }
        }
      }

      return false;
    }

    private bool IsTokenNotAbleToBeColored(ISequentialTokenPlus token)
    {
      // Returns true when the token can be reported as colored, which means it is not a Uri, Email
      // or Toc and not a hyperlink.
      return (token.HasCategory("Uri", "Email", "Toc") == false) && (token.IsHyperlink == false);
    }

    private bool MeetsIncompleteItemStrikethroughStandard(ISequentialTokenPlus tokenPlus)
    {
      if (tokenPlus != null)
      {
        // Either single or double strikethrough qualifies.
        if ((tokenPlus.FontEffect & (FontEffect.Strikethrough | FontEffect.DoubleStrikethrough)) != 0)
        {
          if (_alreadyReportedStrikethrough.Contains(tokenPlus) == false)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <param name="color">becomes null if nothing has the required number of occurrences.</param>
    /// <param name="fontSize">becomes -1 if nothing has the required number of occurrences.</param>
    public void CalculateMostCommonTextColorAndSize(TokenLinkedList tokens, double thisPercentOrBetter, out string color, out int fontSize)
    {
      color = null;
      fontSize = -1;

      if (tokens != null)
      {
        int tokenCount = 0;
        var counterByColor = new Dictionary<string, int>();
        var counterByFontSize = new Dictionary<int, int>();

        foreach (var token in tokens)
        {
          var tokenPlus = token as ISequentialTokenPlus;

          if (tokenPlus != null)
          {

            if (string.IsNullOrEmpty(tokenPlus.FontColor) == false)
            {
              int occurrences;
              counterByColor.TryGetValue(tokenPlus.FontColor, out occurrences);
              counterByColor[tokenPlus.FontColor] = occurrences + 1;
            }

            int occurrences2;
            counterByFontSize.TryGetValue(tokenPlus.FontSize, out occurrences2);
            counterByFontSize[tokenPlus.FontSize] = occurrences2 + 1;
          }

          ++tokenCount;
        }

        if (counterByColor.Count > 0)
        {
          var list = new List<KeyValuePair<string, int>>(counterByColor);
          // Sorting by descending count puts the most frequent entry at index 0.
          list.Sort(ByLargestCount);
          var max = list[0];

          if (((double)max.Value / tokenCount) >= thisPercentOrBetter)
          {
            color = max.Key;
          }
        }

        if (counterByFontSize.Count > 0)
        {
          var list = new List<KeyValuePair<int, int>>(counterByFontSize);
          list.Sort(ByLargestCount);
          var max = list[0];

          if (((double)max.Value / tokenCount) >= thisPercentOrBetter)
          {
            fontSize = max.Key;
          }
        }
      }
    }

    private static int ByLargestCount(KeyValuePair<string, int> alpha, KeyValuePair<string, int> beta)
    {
      return (alpha.Value.CompareTo(beta.Value) * -1);
    }

    private static int ByLargestCount(KeyValuePair<int, int> alpha, KeyValuePair<int, int> beta)
    {
      return (alpha.Value.CompareTo(beta.Value) * -1);
    }

    /// <summary>
    /// Extends from tokenPlus over consecutive restrictive neighbors while the standard holds;
    /// returns the last one that met it, or null if tokenPlus itself fails.
    /// </summary>
    private ISequentialTokenPlus GetFinalTokenMeetingStandard(ISequentialTokenPlus tokenPlus, MeetsStandard standard)
    {
      ISequentialTokenPlus finalToken = null;

      if (_tokens != null && tokenPlus != null && standard != null)
      {
        while (true)
        {
          if (standard(tokenPlus) == false)
          {
            break;
          }

          finalToken = tokenPlus;
          tokenPlus = _tokens.NextRestrictive(tokenPlus) as ISequentialTokenPlus;

          if (tokenPlus == null)
          {
            break;
          }
        }
      }

      return finalToken;
    }

    /// <summary>
    /// Like GetFinalTokenMeetingStandard for bullets, and also joins each bullet's substitute text
    /// into the message.
    /// </summary>
    private ISequentialTokenPlus GetBulletMessageTitle(ISequentialTokenPlus tokenPlus, out string message)
    {
      ISequentialTokenPlus finalToken = null;
      message = string.Empty;

      if (_tokens != null && tokenPlus != null)
      {
        while (true)
        {
          string substitution;

          if (IsBullet(tokenPlus, out substitution) == false)
          {
            break;
          }

          message += substitution;
          finalToken = tokenPlus;
          tokenPlus = _tokens.NextRestrictive(tokenPlus) as ISequentialTokenPlus;

          if (tokenPlus == null)
          {
            break;
          }
        }
      }

      return finalToken;
    }

    private static bool IsBullet(ISequentialTokenPlus tokenPlus)
    {
      string substitute;
      return IsBullet(tokenPlus, out substitute);
    }

    /// <summary>
    /// Looks up the token text in the general bullet table first. For tokens with a symbol font, it
    /// then tries that font's table by text and by the character built from the symbol's hex value.
    /// Lookup or conversion failures are swallowed and count as not a bullet.
    /// </summary>
    private static bool IsBullet(ISequentialTokenPlus tokenPlus, out string substitute)
    {
      substitute = string.Empty;

      if (tokenPlus != null)
      {
        if (Characters.Bullets.TryGetValue(tokenPlus.Text, out substitute))
        {
          return true;
        }

        if (tokenPlus.Symbol != null)
        {
          string fontName = tokenPlus.Symbol.Font;
          Dictionary<string, string> byFont;

          if (Characters.BulletsByFont.TryGetValue(fontName, out byFont) && byFont != null)
          {
            if (byFont.TryGetValue(tokenPlus.Text, out substitute))
            {
              return true;
            }

            try
            {
              string tokenText = Convert.ToString(Convert.ToChar(Convert.ToInt32(tokenPlus.Symbol.HexValue, 16)));

              if (byFont.TryGetValue(tokenText, out substitute))
              {
                return true;
              }
            }
            catch (Exception)
            {
            }
          }
        }
      }

      return false;
    }
  }
}
