using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Extensions
{
  /// <summary>
  /// Extension checks on a token run: whether it is underlined or italic, either by itself or
  /// together with the rest of the tokens sharing its first and last lines.
  /// </summary>
  public static class ListISequentialTokenPlusExtensions
  {
    /////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Returns true if all tokens are underlined otherwise it returns false
    /// </summary>
    /// <param name="tokenList"></param>
    /// <returns>true or false</returns>
    /////////////////////////////////////////////////////////////////////
    public static bool TokensAreUnderlined(this List<ISequentialTokenPlus> tokenList, int percentage = 100)
    {
      int nonUnderlined = 0;

      foreach (var token in tokenList)
      {
        if (token.FontUnderlineStyle != EFontUnderlineStyle.Single)
          nonUnderlined++;
      }

      if (nonUnderlined == 0)
        return true;

      // At the default of 100, a single non-underlined token is enough to fail, so the ratio is
      // only computed for lower thresholds.
      if (percentage == 100)
        return false;

      // Integer division rounds down, so 2 of 3 underlined gives 66, and a percentage of 67 fails.
      // An empty list returns true earlier and never reaches this division.
      int percentageOfTokensUnderlined = (tokenList.Count - nonUnderlined) * 100 / tokenList.Count;

      if (percentageOfTokensUnderlined >= percentage)
        return true;

      return false;
    }

    /////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Returns true if all tokens are italics otherwise it returns false
    /// </summary>
    /// <param name="tokenList"></param>
    /// <returns>true or false</returns>
    /////////////////////////////////////////////////////////////////////
    public static bool TokensAreItalic(this List<ISequentialTokenPlus> tokenList, int percentage = 100)
    {
      int nonItalics = 0;

      foreach (var token in tokenList)
        if (((int)token.FontStyle & (int)EFontStyle.Italic) != (int)EFontStyle.Italic)
          nonItalics++;

      if (nonItalics == 0)
        return true;

      if (percentage == 100)
        return false;

      // Same rounding as the underline check: 2 of 3 italic gives 66. An empty list has already
      // returned true.
      int percentageOfTokensItalics = (tokenList.Count - nonItalics) * 100 / tokenList.Count;

      if (percentageOfTokensItalics >= percentage)
        return true;

      return false;
    }

    // This checks tokens before and after a range of tokens to see if those other tokens have 
    // as much underlining, if not the we know that this range of tokens has additional underlining
    // outside of any paragraph meta data, like bullet points
    /////////////////////////////////////////////////////////////////////
    public static bool ParagraphsDeltaIsUnderlined(this List<ISequentialTokenPlus> tokenList, int percentage = 100)
    {
      if (tokenList == null || tokenList.Count == 0)
        return false;

      int numberOfTokenChecked = 0;
      int numberOfNonUnderlined = 0;

      // Walks back only while tokens stay on the first token's line and carry no NumberingElement.
      // Bullet or number tokens therefore never count against the run.
      for (var token = tokenList[0].Previous as ISequentialTokenPlus;
                token != null && token.LineNumber == tokenList[0].LineNumber && token.NumberingElement == null;
                token = token.Previous as ISequentialTokenPlus)
      {
        numberOfTokenChecked++;
        if (token.FontUnderlineStyle != EFontUnderlineStyle.Single)
          numberOfNonUnderlined++;
      }

      // Forward tokens are taken from the last token's line, which may differ from the first
      // token's line when the run wraps.
      int nextLineNumber = tokenList[tokenList.Count - 1].LineNumber;
      for (var token = tokenList[tokenList.Count - 1].Next as ISequentialTokenPlus;
                token != null && token.LineNumber == nextLineNumber;
                token = token.Next as ISequentialTokenPlus)
      {
        numberOfTokenChecked++;

        if (token.FontUnderlineStyle != EFontUnderlineStyle.Single)
          numberOfNonUnderlined++;
      }

      // When no neighbouring tokens exist, nothing is checked and the result is true. This also
      // keeps the ratio below from dividing by zero.
      if (numberOfNonUnderlined == 0)
        return true;

      if (percentage == 100)
        return false;


      // Despite the name, this is the underlined share. For example, 3 checked with 1 not
      // underlined gives 66.67.
      double percentageOfTokensNotUnderlined = (numberOfTokenChecked - numberOfNonUnderlined) * 100.0 / numberOfTokenChecked;

      return percentageOfTokensNotUnderlined >= percentage;
    }

    // This checks tokens before and after a range of tokens to see if those other tokens have 
    // as much italics, if not the we know that this range of tokens has additional italics
    // outside of any paragraph meta data, like bullet points
    /////////////////////////////////////////////////////////////////////
    public static bool ParagraphsDeltaIsItalic(this List<ISequentialTokenPlus> tokenList, int percentage = 100)
    {
      if (tokenList == null || tokenList.Count == 0)
        return false;

      int numberOfTokenChecked = 0;
      int numberOfNonItalics = 0;

      for (var token = tokenList[0].Previous as ISequentialTokenPlus;
                token != null && token.LineNumber == tokenList[0].LineNumber && token.NumberingElement == null;
                token = token.Previous as ISequentialTokenPlus)
      {
        numberOfTokenChecked++;

        if (((int)token.FontStyle & (int)EFontStyle.Italic) != (int)EFontStyle.Italic)
        {
          numberOfNonItalics++;

          // At 100 the outcome is settled by the first non-italic token, so the walk stops early.
          // The counts are only used when the percentage is below 100.
          if (percentage == 100)
            break;
        }
      }

      int nextLineNumber = tokenList[tokenList.Count - 1].LineNumber;
      for (var token = tokenList[tokenList.Count - 1].Next as ISequentialTokenPlus;
                token != null && token.LineNumber == nextLineNumber;
                token = token.Next as ISequentialTokenPlus)
      {
        numberOfTokenChecked++;
        if (((int)token.FontStyle & (int)EFontStyle.Italic) != (int)EFontStyle.Italic)
        {
          numberOfNonItalics++;
          if (percentage == 100)
            break;
        }
      }

      if (numberOfNonItalics == 0)
        return true;

      if (percentage == 100)
        return false;

      // Despite the name, this is the italic share of the neighbouring tokens checked.
      double percentageOfTokensNotItalics = (numberOfTokenChecked - numberOfNonItalics) * 100.0 / numberOfTokenChecked;
      return percentageOfTokensNotItalics >= percentage;
    }
  }
}
