/*
 * Holds shared quote-checking constants: the correct-quotation message, a (-1,-1) invalid pair,
 * and a timing tag.
 */
using System.Collections.Generic;

namespace Minerex.Common.Data
{
  public static class CheckQuotesConstants
  {
    public const string CORRECT_QUOTE_TEXT = "Correct quotation (No suggestions)";
    public static readonly KeyValuePair<int,int> InvalidKeyValueIntIntPair = new KeyValuePair<int, int>(-1,-1);
    public const string INCLUDE_TIMING_FOR_QUOTATIONS_TAG = "<IncludeTiming/>";
  }
}
