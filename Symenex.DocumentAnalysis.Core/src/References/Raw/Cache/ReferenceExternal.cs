using System.Diagnostics;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  [DebuggerDisplay("{DescriptionFromTokens}")]
  public class ReferenceExternal : TokenGroup<ISequentialTokenPlus>
  {
    public ReferenceExternal(System.Collections.Generic.List<ISequentialTokenPlus> tokens) 
      : base(tokens)
    {}

    /// <summary>
    /// True only when the single given token carries the category; a multi-token external reference
    /// is flagged per token.
    /// </summary>
    public static bool IsReferenceExternal(ISequentialTokenPlus token)
    {
      // NOTE: It is possible for  this to be incorrect. A reference to a secondary source could be setup with more than one token. This may not be a problem though.
      if (token != null && token.HasCategories("ReferenceExternal"))
      {
        return true;
      }
      return false;
    }
  }
}
