/*
 * Wraps a list of tokens as a token group and tests whether one token carries the
 * "ReferenceBroken" category.
 */
using System.Diagnostics;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  [DebuggerDisplay("{DescriptionFromTokens}")]
  public class ReferenceBroken : TokenGroup<ISequentialTokenPlus>
  {
    public ReferenceBroken(System.Collections.Generic.List<ISequentialTokenPlus> tokens) 
      : base(tokens)
    {}

    /// <summary>
    /// A null token yields false instead of throwing.
    /// </summary>
    public static bool IsReferenceBroken(ISequentialTokenPlus token)
    {
      if (token != null && token.HasCategories("ReferenceBroken"))
      {
        return true;
      }
      return false;
    }
  }
}
