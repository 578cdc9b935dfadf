namespace Minerex.Common.Data
{
  public static class LevConstants
  {
    /// <summary>
    /// We now support both UNICODE and Non-UNICODE quotation marks.  On windows these tend to be thinner than normal and have the same
    /// appearance as an apostrophe.
    /// but we want to ignore the difference for purposes of comparison.
    /// </summary>
    public static char[] ARRAY_OF_DOUBLE_QUOTE_CHARS = new char[] { '"', '\u0093', '\u0094', '“', '”', '‟', '″' };
  }
}
