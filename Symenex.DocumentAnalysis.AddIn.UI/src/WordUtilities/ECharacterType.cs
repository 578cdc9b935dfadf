/*
 * Two enums: character categories, and a normalized or not-normalized choice.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
  public enum ECharacterType
  {
    Control,
    Content,
    Unknown,
    Punctuation,
    Space,
    Symbol
  }

  public enum CharacterNormalizeOption
  {
    Normalized,
    NotNormalized
  }
}
