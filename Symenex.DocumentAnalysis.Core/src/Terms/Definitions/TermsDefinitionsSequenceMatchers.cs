/*
 * Turns textual term-definition patterns into token comparers by overriding SequenceMatcherBase's
 * parsing hooks. Control tokens prefixed with "^" switch Optional, EnforceText and font-style
 * state on or off. These flags, with the quote and delimiter flags, apply to every comparer built
 * after them in the same pattern. Each remaining token becomes a delimiter, term, preposition or
 * literal comparer. Once the matchers exist, any TERMADDITIONAL placeholder is replaced by a
 * comparer built around the term comparer before it.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Common.Comparers;
  using Symenex.DocumentAnalysis.Core.Common.Plus;
  using Symenex.NaturalLanguageProcessor;
  using System.Collections.Generic;

  public class TermsDefinitionsSequenceMatchers : SequenceMatcherBase
  {
    /// <summary>
    /// The case categories a TERM pattern token must carry. Its first category found here becomes
    /// the term comparer's base category.
    /// </summary>
    private static readonly HashSet<string> CategoriesToDetect = new HashSet<string>
                                                                 {
                                                                   "Uppercase", "MixedCase", "Capitalized", "Lowercase"
                                                                 };
    /// <summary>
    /// Marker category on the TERMADDITIONAL placeholder, used to find it again in
    /// InitializeAdditionalTermComparer.
    /// </summary>
    private const string AdditionalTermComparerSpecialCategory = "TERMADDITIONALCOMPARER";
    private readonly HashSet<string> _patterns;
    private bool _additionalTerm;
    /// <summary>
    /// Toggles on each straight double quote, so the quotes in a pattern alternate between opening
    /// and closing sets.
    /// </summary>
    private bool _quoteOpen;
    /// <summary>
    /// Set once a delimiter comparer has been built. TERM comparers created afterwards accept more
    /// categories, such as lowercase, integers and single letters.
    /// </summary>
    private bool _usedDelimiters;
    private bool _specialTrigger;
    private bool _styleTrigger;

    internal TermsDefinitionsSequenceMatchers(HashSet<string> patterns)
    {
      _patterns = new HashSet<string>(patterns);
    }

    protected override IEnumerable<string> Patterns
    {
      get { return _patterns; }
    }

    /// <summary>
    /// Clears the per-pattern flags so state from one pattern does not leak into the next.
    /// </summary>
    protected override void OnStartOfPatternParsing()
    {
      _additionalTerm = false;
      _quoteOpen = false;
      _usedDelimiters = false;
      _styleTrigger = false;
      _specialTrigger = false;
      base.OnStartOfPatternParsing();
    }

    protected override bool IsSpecialToken(ISequentialToken patternToken)
    {
      if (_styleTrigger)
      {
        switch (patternToken.Text)
        {
          case "B":
            PatternFontStyle = PatternFontStyle | EFontStyle.Bold;
            return true;
          case "I":
            PatternFontStyle = PatternFontStyle | EFontStyle.Italic;
            return true;
          // Regular is recorded but adds no enforced category in
          // GetEnforcedCategoriesBasedOnPattern.
          case "R":
            PatternFontStyle = PatternFontStyle | EFontStyle.Regular;
            return true;
          case "U":
            PatternUnderlineStyle = EFontUnderlineStyle.Single;
            return true;
          case "}":
            _styleTrigger = false;
            _specialTrigger = false;
            return true;
        }
      }

      // A second "^" turns the trigger off and is not consumed here, so "^ ^" leaves the second
      // caret to be handled as an ordinary token.
      if (patternToken.Text == "^")
      {
        _specialTrigger = !_specialTrigger;

        if(_specialTrigger)
          return true;
      }

      // Only category-less tokens count as control characters, and the trigger is cleared before
      // checking, so it applies to just one token.
      if (_specialTrigger && patternToken.CategoriesCount == 0)
      {
        _specialTrigger = false;

        switch (patternToken.Text)
        {
          case "[":
            Optional = true;
            return true;
          case "]":
            Optional = false;
            return true;
          case "<":
            EnforceText = true;
            return true;
          case ">":
            EnforceText = false;
            return true;
          case "{":
            _styleTrigger = true;
            return true;
        }
      }

      // Any other token ends a pending "^" and is treated as an ordinary pattern token.
      _specialTrigger = false;
      return false;
    }

    /// <summary>
    /// An enforced-text comparer also requires the whitespace the pattern token had before or after
    /// it.
    /// </summary>
    protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
    {
      var result = base.GetEnforcedTextComparer(token);

      if(token.HasWhiteSpaceAfter)
        result.MustHaveWhiteSpaceAfter();

      if(token.HasWhiteSpaceBefore)
        result.MustHaveWhiteSpaceBefore();

      return result;
    }

    /// <summary>
    /// Chooses the comparer by checking branches in order. Single quotes, the straight double
    /// quote, open and close quote sets, and brackets come before the TERM, TERMINPARENTHESES,
    /// TERMADDITIONAL and AND keywords. Anything else becomes a literal match.
    /// </summary>
    protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
    {
      ITokenComparerPlus tokenComparer;

      // Any character from the single-quote set matches, not only the one written in the pattern.
      if (patternToken.Text.Length == 1 && Characters.TermDelimitersSingleQuote.Contains(patternToken.Text))
      {
        tokenComparer = new TokenComparerPlus(true, Characters.TermDelimitersSingleQuote, false) { TextComparison = System.StringComparison.Ordinal};
        _usedDelimiters = true;
      }
      else if (patternToken.Text.Length == 1 && patternToken.Text == "\"")
      {
        //Get it to oscillate quote open/close

        if (_quoteOpen)
        {
          // The straight double-quote branch is checked before the open and close sets. In a
          // pattern such as " TERM ", the first quote accepts opening quotes and the second
          // accepts closing quotes.
          _quoteOpen = false;
          tokenComparer = new TokenComparerPlus(true, Characters.TermDelimitersDoubleQuoteClose, false) { TextComparison = System.StringComparison.Ordinal };
        }
        else
        {
          _quoteOpen = true;
          tokenComparer = new TokenComparerPlus(true, Characters.TermDelimitersDoubleQuoteOpen, false) { TextComparison = System.StringComparison.Ordinal };
        }
        _usedDelimiters = true;
      }
      else if (patternToken.Text.Length == 1 && Characters.TermDelimitersDoubleQuoteOpen.Contains(patternToken.Text))
      {
        tokenComparer = new TokenComparerPlus(true, Characters.TermDelimitersDoubleQuoteOpen, false) { TextComparison = System.StringComparison.Ordinal };
        _usedDelimiters = true;
      }
      else if (patternToken.Text.Length == 1 && Characters.TermDelimitersDoubleQuoteClose.Contains(patternToken.Text))
      {
        tokenComparer = new TokenComparerPlus(true, Characters.TermDelimitersDoubleQuoteClose, false) { TextComparison = System.StringComparison.Ordinal };
        _usedDelimiters = true;
      }
      else if (patternToken.Text.Length == 1 && Characters.TermDelimitersBrackets.Contains(patternToken.Text))
      {
        // Brackets match exactly the character written, with ordinal comparison.
        tokenComparer = new TokenComparerPlus(true, patternToken.Text, false, false, false) { TextComparison = System.StringComparison.Ordinal };
        _usedDelimiters = true;
      }
      else if (patternToken.Text.ToUpper() == "TERM" && patternToken.HasCategory(CategoriesToDetect))
      {
        // Keywords are compared after ToUpper, so "term" also works. A TERM without one of the
        // case categories falls through to a literal text match.
        tokenComparer = PrepareTermComparer(patternToken, comparerCount);
      }
      else if (patternToken.Text.ToUpper() == "TERMINPARENTHESES" && patternToken.HasCategory(CategoriesToDetect))
      {
        // The flag is forced on so the inner term gets the delimiter-relaxed categories the
        // parentheses justify. It is then restored so later tokens are not affected.
        var oldUsedDelimiters = _usedDelimiters; 
        _usedDelimiters = true;
        tokenComparer = TermInParenthesesComparer.Initialize(PrepareTermComparer(patternToken, comparerCount), Optional);
        _usedDelimiters = oldUsedDelimiters;
      }
      else if (patternToken.Text.ToUpper() == "TERMADDITIONAL")
      {
        // This placeholder is replaced in OnEndOfPatternParsing once the whole matcher exists.
        // _additionalTerm triggers that pass.
        _additionalTerm = true;
        tokenComparer = new TokenComparerPlus(AdditionalTermComparerSpecialCategory, false){Optional = Optional};
        AddEnforcedCategoriesForFormatting(tokenComparer);
      }
      else if (patternToken.Text.ToUpper() == "AND")
      {
        // AND matches a Preposition category token, not the literal word.
        tokenComparer = new TokenComparerPlus(false, "Preposition", Optional, false, false);
        AddEnforcedCategoriesForFormatting(tokenComparer);
      }
      else
      {
        // Literal tokens match case-sensitively with ordinal comparison.
        tokenComparer = new TokenComparerPlus(patternToken.Text, System.StringComparison.Ordinal, Optional, false);
      }

      return tokenComparer;
    }

    /// <summary>
    /// Builds the term comparer from the token's case category, then widens or narrows its accepted
    /// categories based on the delimiter state and position. Formatting enforcement is added last,
    /// so it covers every category added here.
    /// </summary>
    private ITokenComparerPlus PrepareTermComparer(ISequentialToken patternToken, int comparerCount)
    {
      // The caller has already checked HasCategory, so a category is normally found. The set's
      // enumeration order decides which one if several match.
      var termCategory = GetFromTheListOneCategory(CategoriesToDetect, patternToken);
      var tokenComparer = new TokenComparerPlus(false, termCategory, Optional, false, false);

      // Capitalized or mixed-case terms also accept uppercase, conditionally cased tokens and
      // integers. Lowercase words are accepted only when a delimiter came earlier.
      if (tokenComparer.Categories.Contains("MixedCase") || tokenComparer.Categories.Contains("Capitalized"))
      {
        tokenComparer.Categories.Add("Capitalized");
        tokenComparer.Categories.Add("MixedCase");
        tokenComparer.Categories.Add("Uppercase");
        tokenComparer.Categories.Add("ConditionallyCapitalized");
        tokenComparer.Categories.Add("ConditionallyMixedCase");
        tokenComparer.Categories.Add("ConditionallyUppercase");
        
        if (_usedDelimiters)
        {
          tokenComparer.Categories.Add("Lowercase");
        }

        tokenComparer.Categories.Add("Integer");
        tokenComparer.Categories.Add("IntegerWithCommas");
      }
      else if (tokenComparer.Categories.Contains("Uppercase"))
      {
        tokenComparer.Categories.Add("ConditionallyUppercase");
      }

      tokenComparer.Categories.Add("MixedLettersAndDigits");

      // Inside delimiters, numbers and single letters can be terms, and SuggestedCategories lists
      // the categories the term is expected to carry.
      if (_usedDelimiters)
      {
        tokenComparer.Categories.Add("Integer");
        tokenComparer.Categories.Add("IntegerWithCommas");
        tokenComparer.Categories.Add("SingleLetter");

        if (termCategory == "MixedCase" || termCategory == "Capitalized")
        {
          tokenComparer.SuggestedCategories = new HashSet<string>
                                              {
                                                "Capitalized", "MixedCase", "Uppercase",
                                                "Integer", "IntegerWithCommas", "MixedLettersAndDigits",
                                                "SingleLetter",
                                                "ConditionallyCapitalized", "ConditionallyMixedCase", "ConditionallyUppercase"
                                              };
        }
        else
        {
          tokenComparer.SuggestedCategories = new HashSet<string>
                                              {
                                                termCategory,
                                                "Integer", "IntegerWithCommas", "MixedLettersAndDigits", "SingleLetter"
                                              };
        }
      }
      else if (comparerCount == 0)
      {
        if (tokenComparer.NotCategories == null)
        {
          tokenComparer.NotCategories = new HashSet<string>();
        }

        tokenComparer.NotCategories.Add("Currency");
        tokenComparer.NotCategories.Add("NumberingTyped");
        tokenComparer.NotCategories.Add("NumberingList");
        tokenComparer.NotCategories.Add("ReferenceList");
        tokenComparer.NotCategories.Add("ListnumList");
        tokenComparer.NotCategories.Add("ListnumTyped");
        tokenComparer.NotCategories.Add("TermDefinitionIgnore");
        tokenComparer.NotCategories.Add("TermDefinitionIgnoreTriggerComma");
      }

      AddEnforcedCategoriesForFormatting(tokenComparer);
      return tokenComparer;
    }

    /// <summary>
    /// Does nothing when the comparer has no categories or the pattern sets no enforcing style.
    /// Otherwise it replaces any existing EnforcedCategories.
    /// </summary>
    private void AddEnforcedCategoriesForFormatting(ITokenComparerPlus comparer)
    {
      if (comparer != null && comparer.Categories?.Count > 0)
      {
        var enforcedCategories = GetEnforcedCategoriesBasedOnPattern();

        if (enforcedCategories.Count == 0)
          return;

        comparer.EnforcedCategories = new Dictionary<string, HashSet<string>>();

        foreach (var category in comparer.Categories)
        {
          // Every category key shares the same HashSet instance. After "^ { B }", each category of
          // a TERM comparer maps to {"Bold"}.
          comparer.EnforcedCategories[category] = enforcedCategories;
        }
      }
    }

    private HashSet<string> GetEnforcedCategoriesBasedOnPattern()
    {
      var result = new HashSet<string>();

      if((PatternFontStyle & EFontStyle.Bold) == EFontStyle.Bold)
        result.Add("Bold");

      if((PatternFontStyle & EFontStyle.Italic) == EFontStyle.Italic)
        result.Add("Italic");

      // Words underline style is excluded and adds no Underlined requirement.
      if(PatternUnderlineStyle != EFontUnderlineStyle.None && PatternUnderlineStyle != EFontUnderlineStyle.Words)
        result.Add("Underlined");

      //Other Cases not handled, because of various characteristic of a documewnt;
      //strikethrough, underlines with decorations, colour, highlight

      return result;
    }

    /// <summary>
    /// The base call must run first, because the rewrite works on the matchers it produces.
    /// </summary>
    protected override void OnEndOfPatternParsing(List<TokenSequenceMatcherPlus> patternMatchers, string pattern, int patternLineNumber)
    {
      base.OnEndOfPatternParsing(patternMatchers, pattern, patternLineNumber);
      if (_additionalTerm)
      {
        InitializeAdditionalTermComparer(patternMatchers);
      }
    }

    /// <summary>
    /// For each matcher, the term comparer is the last TokenComparerPlus before the first
    /// placeholder. Every TokenComparerPlus after the placeholder is collected as a follower, and
    /// entries of other types are skipped. For [TERM, TERMADDITIONAL, "means"], the placeholder
    /// becomes TermAdditionalComparer(TERM, ["means"]). For [TERM, TERMADDITIONAL], it becomes the
    /// no-following variant.
    /// </summary>
    private void InitializeAdditionalTermComparer(List<TokenSequenceMatcherPlus> matchers)
    {
      if (matchers != null)
      {
        var additionalTermComparerPos = -1;
        foreach (var matcher in matchers)
        {
          if (matcher != null && matcher.Comparers != null)
          {
            TokenComparerPlus termComparer = null;
            TokenComparerPlus additionalTermComparer = null;
            var tempCategoriesAfter = new List<ITokenComparerPlus>();
            for (int i = 0; i < matcher.Comparers.Count; i++)
            {
              var comparer = matcher.Comparers[i] as TokenComparerPlus;

              if (comparer != null)
              {
                if (additionalTermComparer == null)
                {
                  if (comparer.Categories != null &&
                      comparer.Categories.Contains(AdditionalTermComparerSpecialCategory))
                  {
                    additionalTermComparer = comparer;
                    // The recorded position is reassigned per matcher and only read when this
                    // matcher has a placeholder.
                    additionalTermComparerPos = i;
                  }

                  if (additionalTermComparer == null)
                  {
                    termComparer = comparer;
                  }
                }
                else
                {
                  tempCategoriesAfter.Add(comparer);
                }
              }
            }

            // A placeholder with no earlier TokenComparerPlus is left unchanged.
            if (additionalTermComparer != null && termComparer != null)
            {
              ITokenComparerPlus newAdditionalTermComparer = null;
              if (tempCategoriesAfter.Count > 0)
              {
                newAdditionalTermComparer = new TermAdditionalComparer(termComparer, tempCategoriesAfter){Optional = additionalTermComparer.Optional};
              }
              else if (matcher.Comparers.Count == 2)
              {
                // With no followers, replacement happens only when the matcher holds exactly two
                // comparers. Longer lists such as [quote, TERM, TERMADDITIONAL] keep the
                // placeholder.
                newAdditionalTermComparer = new TermAdditionalNoFollowingComparer(termComparer){ Optional = additionalTermComparer.Optional };
              }

              if (newAdditionalTermComparer != null)
              {
                AddEnforcedCategoriesForFormatting(newAdditionalTermComparer);
                // Only the placeholder slot is replaced. The term and follower comparers stay at
                // their own positions in the list.
                matcher.Comparers[additionalTermComparerPos] = newAdditionalTermComparer;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the first category in enumeration order that the token has, or an empty string when
    /// none match.
    /// </summary>
    private static string GetFromTheListOneCategory(IEnumerable<string> categoriesToDetect, ISequentialToken tokenCondition)
    {
      string foundCategory = string.Empty;
      foreach (var category in categoriesToDetect)
      {
        if (tokenCondition.HasCategory(category))
        {
          foundCategory = category;
          break;
        }
      }
      return foundCategory;
    }
  }
}
