/*
 * Classifies bookmark names by prefix using StartsWith, which is case- and culture-sensitive; only
 * the unmanaged check looks past the prefix.
 */
using System;

namespace Minerex.Common.Utilities
{
  public static class WordHelper
  {
    public static bool IsCitrusBookmark(string bmName)
    {
      return bmName.StartsWith("CITRUS_BOOKMARK");
    }

    public static bool IsCitrusIgnoreBookmark(string bmName)
    {
      return bmName.StartsWith("CITRUS_IGNORE_BOOKMARK") || bmName.StartsWith("Ignore_This");
    }

    /// <summary>
    /// True only when the text after CITRUS_BOOKMARK parses as an int from 1000000000 to
    /// 2147483647, e.g. CITRUS_BOOKMARK1000000005. Empty, non-numeric or overflowing suffixes land
    /// in the catch and give false.
    /// </summary>
    public static bool IsCitrusUnmanagedBookmark(string bmName)
    {
      if (!IsCitrusBookmark(bmName))
        return false;
      string digits = bmName.Substring("CITRUS_BOOKMARK".Length);
      bool rtrn = false;
      try
      {
        int ival = Convert.ToInt32(digits);
        if (ival >= 1000000000)
        {
          rtrn = true;
        }
      }
      catch
      {
        rtrn = false;
      }
      return rtrn;      
    }

    public static bool IsKeyboardTempBookmark(string bmName)
    {
      return bmName.StartsWith("CITRUS_KEYBOARD_TMP");
    }

    public static bool IsPsychBookmark(string bmName)
    {
      return bmName.StartsWith("Psych_Cite");
    }
  }
}
