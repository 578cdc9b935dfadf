using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Minerex.Common.Data
{
  public static class CheckQuotesStructs
  {
    /// <summary>
    /// This enum contains a list of all the ways a call to FindDoc could fail as there are many.  
    /// </summary>
    public enum DocumentFindingErrors
    {
      /// <summary>
      /// NotAnError must stay first so that it stays the default value, zero.
      /// </summary>
      NotAnError,
      NoDocFoundSingleCite,
      MultipleDocsFoundSingleCite,
      NoSuggestionSingleCite,
      NoMatchInEither,
      NoSuggestionThisCite,
      MultipleDocsFoundThisCite,
      NoDocFoundThisCite,
      COULD_NOT_FIND_BOOKMARK
    }

    /// <summary>
    /// This configuration enum is only used now for legacy Check Quotes configurations to see if someone wishes to 
    /// override the IgnoreQuotesusedAsApostrophe rule we have built in.  By default we ignore any character considered 
    /// either straight single quote or a backtick.  Should someone want to not ignore this rule, they could add this config enum to config2.xml
    /// </summary>
    public enum IgnoreRulesForChars
    {
      IgnoreQuotesUsedAsApostrophes,
      NoRule
    }

    /// <summary>
    /// This structure contains the color response to return to the caller.
    /// The first item in the tuple is the actual input the user submitted that we compared against another source.
    /// The second item in the tuple is the expected suggestion provided, or the case where we found the correct citation from the document (correct quote),
    /// so it will contain the text from the other source.
    /// 
    /// Colors:
    /// In either string Red or orange means ellipsis used as a replacement for actual user text
    /// In the second tuple item Yellow means we found the match where you provided the ellipses.
    /// Green means correct in either string.
    /// Red means incorrect.
    /// Orange means we provided an ellipsis instead of user text to demonstrate what should be present there.
    /// </summary>
    [DataContract]
    public struct ColorCodingsForQuote
    {
      [DataMember]
      public List<LevStructs.ColorCodedResult> ccrSuggest;

      [DataMember]
      public List<LevStructs.ColorCodedResult> ccrCaseText;

      [DataMember]
      public List<LevStructs.ColorCodedResult> ccrUser;

      /// <summary>
      /// The argument order is user, caseText, suggest, which differs from the field order.
      /// </summary>
      public ColorCodingsForQuote(List<LevStructs.ColorCodedResult> user, List<LevStructs.ColorCodedResult> caseText, List<LevStructs.ColorCodedResult> suggest)
      {
        ccrSuggest = suggest;
        ccrUser = user;
        ccrCaseText = caseText;
      }
    }
  }
}
